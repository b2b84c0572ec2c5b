/*
 * Controls the player tank. While GameEngine reports a game in progress, it fires bullets upward
 * at an interval that shrinks with the fire speed upgrade. While the mouse or touch is held, it
 * slides sideways with the pointer. Trigger contacts report ball hits and collect coins through
 * the GameEngine singleton. It needs both GameEngine.singleton and Upgrades.singleton to be set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class tank : MonoBehaviour
{
    public GameObject bullets;

    float sinceLastShot = 0;

    bool move = false;
    Vector3 click;

    // Start is called before the first frame update
    void Start()
    {

    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            // When the app regains focus, the ad SDK is told to resume.
            AppodealAds.Unity.Api.Appodeal.onResume();
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (GameEngine.singleton.playingGame == false)
        {
            return;
        }
        sinceLastShot += Time.deltaTime;
        // The firing interval is 0.425 - 0.025 * fireSp seconds: 0.4 s at level 1 and 0.175 s at
        // level 10. From level 17 on, the interval is zero or below, so a bullet fires every
        // frame.
        if (sinceLastShot > (0.425f - (Upgrades.singleton.fireSp * 0.025f)))
        {
            sinceLastShot = 0;
            GameObject g = Instantiate(bullets);
            g.transform.position = transform.position + new Vector3(0, 0.5f, 0);
            // The bullets prefab must carry a Rigidbody2D, and the shot is pushed straight up.
            g.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, 350));
        }

        if (Input.GetMouseButtonDown(0))
        {
            move = true;
            click = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            move = false;
        }

        Vector3 dif = Vector3.zero;
        if (move)
        {
            // Only the pointer's movement since the last frame is applied, so the tank moves
            // relative to the drag rather than jumping to the pointer. A drag of 100 pixels moves
            // it 1 unit.
            dif = Input.mousePosition - click;
            click = Input.mousePosition;
            transform.position += new Vector3(dif.x * 0.01f, 0, 0);
            // Once past ±3, the tank is snapped back inside to ±2.5.
            if (transform.position.x < -3)
            {
                transform.position = new Vector3(-2.5f, transform.position.y, 0);
            }
            if (transform.position.x > 3)
            {
                transform.position = new Vector3(2.5f, transform.position.y, 0);
            }
        }

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (GameEngine.singleton.playingGame && other.tag == "ball")
        {
            GameEngine.singleton.hitTheEnemy();
        }

        // Coins are collected even when no game is in progress, unlike ball hits.
        if (other.gameObject.tag == "coin")
        {
            GameEngine.singleton.getcoin();
            Destroy(other.gameObject);
        }
    }

    IEnumerator create()
    {
        yield return new WaitForSeconds(0.5f);
    }

}
