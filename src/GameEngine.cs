/*
 * Runs each round of the game. startGame hides the main menu, resets the score, drops one ball and
 * starts checkBalls, which adds another ball every five seconds while fewer than three objects
 * tagged "ball" exist. Balls report hits and coins back through the static singleton. hitTheEnemy
 * ends the round: it stops the spawner, clears every ball and bullet, saves the best score and the
 * coin total to PlayerPrefs, and shows the menu again. singleton stays null until Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using AppodealAds.Unity.Api;
using GameAnalyticsSDK;
using System;

public class GameEngine : MonoBehaviour {
    IEnumerator coroutine;
    public bool playingGame;
    //обьет menu
    public GameObject mainMenu;
    //обьект points
    public GameObject pointsMenu;
    //счетчик points
    public TextMeshProUGUI pointsLabel;
    //счетчик bestpoints
    public TextMeshProUGUI bestLabel;
    //счетчик coincoins
    public TextMeshProUGUI coinText;
    public static GameEngine singleton;
    public GameObject ball;
    //section privats
    int points, coincounter,failCounter;
    //saved number of coins
    public int coins {
        // Each get reads PlayerPrefs again and falls back to 0 when the key is missing; each set
        // writes it back.
        get {return PlayerPrefs.GetInt("coins", 0); ; }
        set {PlayerPrefs.SetInt("coins", value);  }
    }
    //bestpoints
    public int bestpoints {
        get { return PlayerPrefs.GetInt("bestpoints", 0); ; }
        set { PlayerPrefs.SetInt("bestpoints", value); }

    }
    void Start () {
        singleton = this;
        //Appodeal main initialize
        string appKey = "YOUR_APPODEAL_APP_KEY";
        AppodealAds.Unity.Api.Appodeal.disableLocationPermissionCheck();
        AppodealAds.Unity.Api.Appodeal.initialize(appKey, 135);
        AppodealAds.Unity.Api.Appodeal.show(4);
        //GameAnalitics main initialize
        GameAnalytics.Initialize();
        bestLabel.SetText("Best:" + bestpoints);
        // coincounter is the working balance. getcoin changes only this copy, so the stored value
        // is updated only when purchase or hitTheEnemy assigns coins.
        coincounter = coins;
        coinText.SetText(coincounter.ToString());

    }
	
	void Update () {
		
	}
    //monet exchange
    public void purchase(int cost) {
        // The new balance is saved straight away, unlike coins picked up during a round.
        coincounter -= cost; 
        coins = coincounter;
        coinText.SetText(coincounter.ToString());
    }
    //start game 
    public void startGame() {
        mainMenu.SetActive(false);
        pointsMenu.SetActive(true);
        points = 0;
        pointsLabel.SetText(points.ToString());
        playingGame = true;
        giveBall();
        coroutine=checkBalls(5f);
        StartCoroutine(coroutine);
    }
    //get monet
    public void getcoin() {
        coincounter+=1;
        coinText.SetText(coincounter.ToString());
    }
    //update points
    public void updatepoints() {
        points+=1;
        pointsLabel.SetText(points.ToString());
    }
    //give ball on field
    public void giveBall() {
        GameObject obj=Instantiate(ball);
        // The integer Range excludes its maximum, so side is 0 or 1. That puts the ball at x = -3
        // or x = 3, and forceSide tells the ball which way to push once it falls.
        int side = UnityEngine.Random.Range(0, 2);
        obj.transform.position = new Vector3(-3+side*6,2, 0);
        obj.GetComponent<ball>().forceSide = side;
        obj.GetComponent<ball>().spawnAction();
    }
    //task fail
    public void hitTheEnemy() {
        playingGame = false;
        // Stopping the coroutine here keeps it from spawning a ball after the field has been
        // cleared.
        StopCoroutine(coroutine);
        if (points>bestpoints) {
            bestpoints = points;
            bestLabel.SetText("Best:" + bestpoints);
        }
        GameObject[] balls = GameObject.FindGameObjectsWithTag("ball");
        foreach (GameObject ball in balls)
        {
            Destroy(ball);
        }
        GameObject[] bullets = GameObject.FindGameObjectsWithTag("bullet");
        foreach (GameObject bullet in bullets)
        {
            Destroy(bullet);
        }
        coins = coincounter;
        mainMenu.SetActive(true);
        pointsMenu.SetActive(false);
        failCounter++;
        // failCounter counts every lost round, so an interstitial is shown only on even-numbered
        // losses, and only if one has loaded.
        if (Appodeal.isLoaded(Appodeal.INTERSTITIAL)&& failCounter%2==0) {
        AppodealAds.Unity.Api.Appodeal.show(Appodeal.INTERSTITIAL);
        }
    }
    //spawn a new ball periodically while fewer than three are on the field
    IEnumerator checkBalls(float time) {
        do
        {
            if (playingGame == false) {
                break;
            }
            yield return new WaitForSeconds(time);
        // playingGame is checked again after the wait because the round may have ended during
        // those five seconds.
        if (playingGame == true&& GameObject.FindGameObjectsWithTag("ball").Length<3) {
            giveBall();
        }
        }while (playingGame==true);
    }
}
