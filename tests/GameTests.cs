// Tests of what the game does when played through the start, then of the rules it rests on, each on a new scene.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so each one starts from the constructor's empty prefs
/// file, seed 1 and a new scene; parallel runs are off because Engine, Time, Input, Console and
/// PlayerPrefs.path are static and shared.
/// </summary>
public class GameTests : System.IDisposable
{
    Game game;
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // A new empty temp file, so every saved value starts at its default and no test sees
        // another test's saves.
        PlayerPrefs.path = Path.GetTempFileName();
        Random.InitState(1);
        // Captures what the service stubs and Bench print, for the assertions on output.
        System.Console.SetOut(output);
        Restart();
    }

    public void Dispose() => File.Delete(PlayerPrefs.path);

    // A new start of the program, whose first frame loads the saved values.
    void Restart()
    {
        // Build clears the scene but not the prefs file, which is how the restart tests carry
        // progress across.
        game = Game.Build();
        Engine.Step(Game.frame);
    }

    void Play(params string[] commands)
    {
        foreach (string command in commands) game.Command(command);
    }

    static GameObject[] Field(string tag) => Game.Field(tag);

    /// <summary>
    /// The first active ball; fails when no ball is on the field.
    /// </summary>
    static ball Ball() => Field("ball")[0].GetComponent<ball>();

    static int Count(ball ball) => int.Parse(ball.Tcount.text);

    [Fact]
    public void LaunchStartsTheServicesAndShowsDefaults()
    {
        // Printed during the constructor's first frame, when the Start or Update calls reach the
        // service stubs, which print each call in order.
        Assert.Contains("Appodeal: initialized with YOUR_APPODEAL_APP_KEY, types 135\nAppodeal: show 4\nGameAnalytics: initialized", output.ToString());
        Assert.Equal("Best:0", game.engine.bestLabel.text);
        Assert.Equal("0", game.engine.coinText.text);
        Assert.Equal("Fire speed lv:1", game.upgrades.header.text);
        Assert.Equal("5", game.upgrades.costTxt.text);
    }

    [Fact]
    public void StartShowsThePointsScreenAndSpawnsBallsEveryFiveSeconds()
    {
        // After start, 4.9 s more leaves one ball and 0.2 s more leaves two, which brackets the
        // five-second spawn gap.
        Play("wait 1", "start");
        Assert.False(game.engine.mainMenu.activeSelf);
        Assert.True(game.engine.pointsMenu.activeSelf);
        Assert.Equal("0", game.engine.pointsLabel.text);
        Play("wait 4.9");
        Assert.Single(Field("ball"));
        Play("wait 0.2");
        Assert.Equal(2, Field("ball").Length);
    }

    [Fact]
    public void BallSlidesToTheMiddleThenFallsTowardTheFarSide()
    {
        // Set before start, so the accepted count range for the spawned ball is 3 to 4 + 3 × 8 =
        // 28.
        game.upgrades.firePw = 3;
        Play("wait 1", "start");
        ball ball = Ball();
        Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
        float startX = ball.transform.position.x;
        Assert.InRange(System.Math.Abs(startX), 2.95f, 3f);
        Assert.InRange(Count(ball), 3, 4 + 3 * 8);
        // About 36 frames take the ball from near ±3 to near ±1.5 while it stays kinematic; 40
        // more leave it at exactly 0, free and moving toward the side it did not start on.
        Play("wait 0.73");
        Assert.InRange(System.Math.Abs(ball.transform.position.x), 1.45f, 1.55f);
        Assert.True(body.isKinematic);
        Play("wait 0.8");
        Assert.Equal(0, ball.transform.position.x);
        Assert.False(body.isKinematic);
        Assert.Equal(-System.Math.Sign(startX), System.Math.Sign(body.velocity.x));
    }

    [Fact]
    public void TankFiresAtItsLevelOnlyDuringARun()
    {
        game.upgrades.fireSp = 5;
        // No bullets appear in the menu; in 0.98 s of a run, 1 + 49 frames, fire speed 5 gives
        // three bullets, each starting 0.5 above the tank and moving up.
        Play("wait 1");
        Assert.Empty(Field("bullet"));
        Play("start", "wait 0.98");
        GameObject[] bullets = Field("bullet");
        Assert.Equal(3, bullets.Length);
        Assert.Equal(game.tank.transform.position.y + 0.5f, bullets[0].transform.position.y);
        Assert.True(bullets[0].GetComponent<Rigidbody2D>().velocity.y > 0);
    }

    [Fact]
    public void DraggingMovesTheTankOnlyDuringARun()
    {
        // Pointer input in the menu leaves the tank at 0; in a run the net drag of 100 px moves it
        // 1 unit, and a drag after release does nothing.
        Play("press 100", "drag 200", "release");
        Assert.Equal(0, game.tank.transform.position.x);
        Play("start", "press 100", "drag 150", "drag 200", "release", "drag 300");
        Assert.Equal(1, game.tank.transform.position.x, 3);
    }

    [Fact]
    public void HitsLowerTheCountAndSplitTheBallAtZero()
    {
        Play("start", "wait 0.5");
        ball ball = Ball();
        int count = Count(ball);
        // Kept to check that the hit destroyed it by the end of the command's frame.
        GameObject bullet = Field("bullet")[0];
        Play("hit");
        Assert.Equal(count - 1, Count(ball));
        Assert.Equal("1", game.engine.pointsLabel.text);
        Assert.DoesNotContain(bullet, Engine.scene);

        // With fire power equal to the old count, the next hit takes the count past zero; the test
        // sets willDivide and a coin chance of 20, then expects two children and one coin.
        ball.willDivide = true;
        game.upgrades.firePw = count;
        game.upgrades.coinC = 20;
        // The wait lets the tank fire a new bullet, because `hit` needs one and the first was
        // destroyed.
        Play("wait 0.4", "hit");
        Assert.DoesNotContain(ball.gameObject, Engine.scene);
        ball[] parts = Field("ball").Select(g => g.GetComponent<ball>()).ToArray();
        Assert.Equal(2, parts.Length);
        Assert.All(parts, part =>
        {
            Assert.InRange(Count(part), 3, 4 + count * 5);
            Assert.InRange(part.transform.localScale.x, 1, 1.5f);
            Assert.True(part.GetComponent<Rigidbody2D>().velocity.y > 0);
        });
        Assert.True(parts[0].GetComponent<Rigidbody2D>().velocity.x > 0 && parts[1].GetComponent<Rigidbody2D>().velocity.x < 0);
        Assert.Single(Field("coin"));
    }

    [Fact]
    public void WallHitPushesTheBallAwayFromThatWall()
    {
        Play("start", "wait 2");
        Rigidbody2D body = Ball().GetComponent<Rigidbody2D>();
        // A push of 50 to 70 over one 0.02 s step.
        Play("wall left");
        Assert.InRange(body.velocity.x, 1, 1.4f);
        Play("wall right");
        Assert.InRange(body.velocity.x, -1.4f, -1);
    }

    [Fact]
    public void CoinPickedUpInTheMenuCounts()
    {
        // Copying the prefab puts a coin in the scene, where `pickup` can find it; no run is
        // needed.
        Object.Instantiate(game.coinPrefab);
        Play("pickup");
        Assert.Equal("1", game.engine.coinText.text);
        Assert.Empty(Field("coin"));
    }

    [Fact]
    public void BallReachingTheTankEndsTheRunAndSaves()
    {
        // One hit scores 1 point; the coin and the crash then check that best, coins and a cleared
        // field are saved and shown.
        Play("start", "wait 0.5", "hit");
        Object.Instantiate(game.coinPrefab);
        Play("pickup", "crash");
        Assert.Equal("Best:1", game.engine.bestLabel.text);
        Assert.Equal(1, PlayerPrefs.GetInt("bestpoints", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("coins", 0));
        Assert.Empty(Field("ball"));
        Assert.Empty(Field("bullet"));
        Assert.True(game.engine.mainMenu.activeSelf);
        Assert.False(game.engine.pointsMenu.activeSelf);
    }

    [Fact]
    public void TabsSelectTheStatAndUpgradeBuysALevel()
    {
        // Saved before Restart because saved values are read on the first frame; 12 coins less the
        // cost of 5 leaves the 7 asserted below.
        PlayerPrefs.SetInt("coins", 12);
        Restart();
        Play("tab coins");
        Assert.Equal("Coins lv:1", game.upgrades.header.text);
        // The offline tab is matched by its map key, though its object is Untagged.
        Play("tab offline");
        Assert.Equal("Offline earnings lv:1", game.upgrades.header.text);
        Play("tab firepower", "upgrade");
        Assert.Equal("7", game.engine.coinText.text);
        Assert.Equal(2, PlayerPrefs.GetInt("powerlevel", 1));
        Assert.Equal("Fire power lv:2", game.upgrades.header.text);
        Assert.Equal("10", game.upgrades.costTxt.text);
    }

    [Fact]
    public void RegainedFocusResumesAds()
    {
        // Sent directly because the `focus` command only sends true; losing focus must not resume
        // ads.
        game.tank.gameObject.SendMessage("OnApplicationFocus", false);
        Assert.DoesNotContain("resumed", output.ToString());
        Play("focus");
        Assert.Contains("Appodeal: resumed", output.ToString());
    }

    [Fact]
    public void BenchmarkSpawnsEitherKindOfText()
    {
        // Spawn type 0 gives TextMeshPro texts and 1 gives TextMesh ones; the material named is
        // the one Bench gives the font.
        Play("bench 0 5", "bench 1 3");
        Assert.Contains("5 TextMeshPro texts at 0,0, one: \"@\" size 96 colour 255,255,0,255 Center", output.ToString());
        Assert.Contains("3 TextMesh texts at 0,0, one: \"@\" size 96 colour 255,255,0,255 MiddleCenter, drawn with font material", output.ToString());
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        // 6 coins less the upgrade's 5 leave 1, and the pickup makes 2; after the second restart
        // these, best 1 and fire speed level 2 come back from the prefs file.
        PlayerPrefs.SetInt("coins", 6);
        Restart();
        Play("upgrade", "start", "wait 0.5", "hit");
        Object.Instantiate(game.coinPrefab);
        Play("pickup", "crash");
        Restart();
        Assert.Equal("Best:1", game.engine.bestLabel.text);
        Assert.Equal("2", game.engine.coinText.text);
        Assert.Equal("Fire speed lv:2", game.upgrades.header.text);
    }

    [Fact]
    public void UpgradeWithTooFewSavedCoinsChangesNothing()
    {
        // 4 coins are one short of the cost of 5.
        PlayerPrefs.SetInt("coins", 4);
        Restart();
        Play("upgrade");
        Assert.Equal("4", game.engine.coinText.text);
        Assert.Equal("Fire speed lv:1", game.upgrades.header.text);
        Assert.Equal("5", game.upgrades.costTxt.text);
    }

    [Fact]
    public void BestOnlyRisesAndTheInterstitialComesOnEverySecondEnd()
    {
        // The second run scores 0, so best stays 1; only the second end shows the interstitial.
        Play("start", "wait 0.5", "hit", "crash");
        Assert.DoesNotContain("show 3", output.ToString());
        Play("start", "crash");
        Assert.Equal("Best:1", game.engine.bestLabel.text);
        Assert.Contains("Appodeal: show 3", output.ToString());
    }

    [Fact]
    public void SpawningStopsAtThreeBallsAndWhenTheRunEnds()
    {
        // 16 s covers more than three spawn gaps, yet only three balls stay; after the crash, 11 s
        // spawn none.
        Play("start", "wait 16");
        Assert.Equal(3, Field("ball").Length);
        Play("crash", "wait 11");
        Assert.Empty(Field("ball"));
    }

    [Fact]
    public void TankSnapsBackToTwoAndAHalfPastThree()
    {
        // A 350 px drag would pass 3 at 100 px per unit; the tank is put at 2.5, and on the other
        // side at -2.5.
        Play("start", "press 0", "drag 350");
        Assert.Equal(2.5f, game.tank.transform.position.x);
        Play("drag -250");
        Assert.Equal(-2.5f, game.tank.transform.position.x);
    }

    [Fact]
    public void BallSpriteFollowsItsCountAcrossEachThreshold()
    {
        // Each threshold is checked on both sides: 4 gives sprite 0, 5 to 14 sprite 1, 15 to 24
        // sprite 2, 25 to 39 sprite 3, 40 to 59 sprite 4, and 60 sprite 5.
        Dictionary<int, string> expected = new Dictionary<int, string>
            { [4] = "0", [5] = "1", [14] = "1", [15] = "2", [24] = "2", [25] = "3", [39] = "3", [40] = "4", [59] = "4", [60] = "5" };
        Dictionary<int, string> seen = new Dictionary<int, string>();
        game.upgrades.firePw = 10;
        // Spawns up to 2000 balls at fire power 10 until every listed count has turned up; the new
        // ball is the last object in the scene because each copy is appended.
        for (int i = 0; i < 2000 && seen.Count < expected.Count; i++)
        {
            game.engine.giveBall();
            ball ball = Engine.scene.Last().GetComponent<ball>();
            if (expected.ContainsKey(Count(ball))) seen[Count(ball)] = ball.GetComponent<SpriteRenderer>().sprite.name;
        }
        Assert.Equal(expected, seen);
    }

    [Fact]
    public void BallsThatAreNotToDivideLeaveNoChildrenAndNoCoinAtZeroChance()
    {
        Play("start");
        // A negative coin chance, so no hit may leave a coin.
        game.upgrades.coinC = -30;
        for (int i = 0; i < 10; i++)
        {
            // Spawned at fire power 1, a ball counts 12 at most, so one hit at 12 ends it.
            Ball().willDivide = false;
            game.upgrades.firePw = 12;
            // A bullet copied from the tank's prefab, so `hit` has one to use.
            Object.Instantiate(game.tank.bullets);
            Play("hit");
            Assert.Empty(Field("ball"));
            Assert.Empty(Field("coin"));
            game.upgrades.firePw = 1;
            // Power goes back to 1 before the next ball spawns, so its count stays within one hit
            // at 12.
            game.engine.giveBall();
        }
    }
}
