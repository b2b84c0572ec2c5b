/*
 * A numbered ball the player shoots down. A ball holds a hit count, shows it on a label and picks
 * its sprite from it. A newly spawned ball slides kinematically to x = 0 over 1.5 s, then falls
 * and is pushed sideways. Each bullet that enters its trigger subtracts Upgrades.singleton.firePw
 * and scores a point. When the count reaches zero or less, the ball may split into two children
 * prepared by activateInstant, and it may drop a coin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class ball : MonoBehaviour {
    public TextMeshPro Tcount;
    int count;
    Rigidbody2D rb;
    public bool willDivide;
    public GameObject ballpref;
    public int forceSide;
    public List<Sprite> sprites;
    public GameObject coin;
    
    void Start () {
		
	}
	
	void Update () {
		
	}
    //активируеться при деление мяча
    public void activateInstant() {
        rb = GetComponent<Rigidbody2D>();
        // The integer Range excludes its maximum, so with firePw 1 a split child gets 3 to 9. A
        // spawned ball gets 3 to 12 from the formula below.
        count = Random.Range(3, 5+ Upgrades.singleton.firePw * 5);
        Tcount.SetText(count.ToString());
        // Children split again only 15% of the time, against 90% for spawned balls, so a chain of
        // splits dies out quickly.
        willDivide = Random.Range(0, 100) < 15;
        checkColor();
        transform.localScale *= Random.Range(1f, 1.5f);
    }
    //активируеться при спавне мяча
    public void spawnAction() {
        rb = GetComponent<Rigidbody2D>();
        rb.isKinematic = true;
        transform.DOMoveX(0, 1.5f);
        StartCoroutine(fall(1.5f));
        count = Random.Range(3, 5+Upgrades.singleton.firePw*8);
        Tcount.SetText(count.ToString());
        willDivide = Random.Range(0, 100) < 90;
        checkColor();
    }
    //тут мы проверяем цвет мяча по его count
    void checkColor() {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        // With count 12 the sprite is sprites[1]; the list needs at least six entries.
        if (count < 5)
        {
            sr.sprite = sprites[0];
          
        }
        else if (count < 15)
        {
            sr.sprite = sprites[1];
           
        }
        else if (count < 25)
        {
            sr.sprite = sprites[2];
     
        }
        else if (count < 40)
        {
            sr.sprite = sprites[3];
     
        }
        else if (count < 60) {
            sr.sprite = sprites[4];

        }
        else {
            sr.sprite = sprites[5];

        }

    }
    private void OnTriggerEnter2D(Collider2D other) {
        // The count > 0 guard makes a ball that is already at zero ignore further bullets until
        // its destruction takes effect.
        if (count > 0 && other.tag == "bullet") { 
            // The count can go below zero, for example 2 - 3 = -1, and the label shows that value.
            count -= Upgrades.singleton.firePw;
            Tcount.SetText(count.ToString());
            Destroy(other.gameObject);
            if (count <= 0) {
                divideOrDestory();
            }
            // A point is scored for every hit, including the one that finishes the ball.
            GameEngine.singleton.updatepoints();
        } 
        

    }
    private void OnCollisionEnter2D(Collision2D other) {
        if (other.gameObject.tag == "sides") {
            rb.velocity = new Vector2(0f, rb.velocity.y);
            // A contact left of x = 0 means the left wall, so the ball is pushed right; otherwise
            // it is pushed left.
            if (other.contacts[0].point.x < 0)
            {
                rb.AddForce(new Vector2(Random.Range(50, 70), 0));
            }
            else {
                rb.AddForce(new Vector2(-Random.Range(50, 70), 0));
            }

        }


    }

    IEnumerator fall(float time) {
        yield return new WaitForSeconds(time);
        rb.isKinematic = false;
        if (forceSide == 0)
        {
            rb.AddForce(new Vector2(Random.Range(50, 70), 0));
        }
        else
        {
            rb.AddForce(new Vector2(-Random.Range(50, 70), 0));
        }
    }
    
    void  divideOrDestory () {
        if (willDivide) {
            GameObject obj1 = Instantiate(ballpref);
            obj1.transform.position = this.transform.position;
            obj1.GetComponent<ball>().activateInstant();
            obj1.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(50, 70), 180));

            GameObject obj2 = Instantiate(ballpref);
            obj2.transform.position = this.transform.position;
            obj2.GetComponent<ball>().activateInstant();
            obj2.GetComponent<Rigidbody2D>().AddForce(new Vector2(-Random.Range(50, 70), 180));
        }
        // Destroy takes effect at the end of the frame, so the ball's position can still be read
        // below when the coin is placed.
        Destroy(gameObject);
        //выпадения монеты
        if (Random.Range(0, 100) < 60 + Upgrades.singleton.coinC * 2) {
            GameObject cob=Instantiate(coin);
            cob.transform.position = this.transform.position;
        }
    }
}
