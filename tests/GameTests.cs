/*
 * Drives the game end to end: each test writes PlayerPrefs, starts the host, sends named button
 * and input lines through Host.Do, and advances simulated time with Engine.Step. It then checks UI
 * texts, scene objects and saved PlayerPrefs. The engine world, the static Random seed, Screen
 * size, the FB share answer and the PlayerPrefs file are static state shared by every test, so the
 * constructor resets all of them first. Tests run one at a time because they share that state.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean world, with empty PlayerPrefs in a folder of its own, loads Main as the host
/// does and plays through Host.Do. Random is seeded, so each run plays the same game.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // Clear the world before seeding, so no leftover object from an earlier test acts on the
        // new game.
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        // The folder name is the same for every test. Deleting it is only sound because the
        // assembly attribute stops tests from running in parallel.
        string folder = Path.Combine(Path.GetTempPath(), "ball-game-tests");
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        // Points PlayerPrefs at a file that no longer exists, so every key starts unset.
        PlayerPrefs.path = Path.Combine(folder, "prefs.txt");
        Screen.width = 1080;
        Screen.height = 1920;
        // A null answer is what FinishedSharePaysOnceAndStaysHidden relies on to have the share
        // complete and pay.
        FB.shareAnswer = null;
    }

    /// <summary>
    /// Prefs are written before Host.Start so the menu reads them when it loads.
    /// </summary>
    static void Open(params (string key, int value)[] prefs)
    {
        foreach ((string key, int value) in prefs)
        {
            PlayerPrefs.SetInt(key, value);
        }
        Host.Start();
    }

    /// <summary>A new run of the game, on the PlayerPrefs read back from their file.</summary>
    static void NextRun()
    {
        Engine.Reset();
        // Assigning the path reloads the file and drops in-memory values, so only what the game
        // saved reaches the next run.
        PlayerPrefs.path = PlayerPrefs.path;
        Host.Start();
    }

    static void Do(params string[] lines) => lines.ToList().ForEach(Host.Do);
    /// <summary>
    /// Returns null when the object is not in the scene, for example a hidden panel.
    /// </summary>
    static string Read(string name) => GameObject.Find(name)?.GetComponent<Text>().text;
    static bool Shown(string name) => GameObject.Find(name) != null;
    static float Aim => GameObject.Find("Shooter").transform.eulerAngles.z;
    static Obstacle[] Blocks => UnityEngine.Object.FindObjectsOfType<Obstacle>();
    /// <summary>
    /// Only instantiated balls are counted, which leaves out the ball prefab and any other body.
    /// </summary>
    static Rigidbody2D[] Balls => UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.gameObject.name == "Ball(Clone)").ToArray();

    /// <summary>
    /// Steps at most seconds / Host.Dt frames and stops early once done holds. The final check also
    /// counts a condition met on the very last step.
    /// </summary>
    static bool Until(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds / Host.Dt && !done(); i++)
        {
            Engine.Step(Host.Dt);
        }
        return done();
    }

    [Fact]
    public void MenuOpensWithSavedProgress()
    {
        Open(("coinCount", 120), ("highScore", 33), ("ballLevel", 3), ("fireSpeed", 7));
        string[] texts = { "Coins", "HighScore", "BallLevel", "NextBallLevel", "BallLevelCost", "FireSpeed", "NextFireSpeed", "FireSpeedCost" };
        // The expected costs come to 50 times the current level: ball level 3 costs 150 and fire
        // speed 7 costs 350. Fire speed level 7 reads as 0.7.
        Assert.Equal(new[] { "120", "33", "3", "4", "150", "0.7", "0.6", "350" }, texts.Select(Read));
        Assert.True(Shown("Share"));
    }

    [Fact]
    public void UpgradeBallDamageSpendsCoinsUpToLevelTen()
    {
        Open(("coinCount", 850), ("ballLevel", 8));
        Do("UpgradeBallDamage");
        // Level 8 costs 400, so 850 leaves 450. Level 9 then costs 450, which the second upgrade
        // spends down to 0 while reaching the level-10 cap.
        Assert.Equal(new[] { "450", "9", "10", "450" }, new[] { "Coins", "BallLevel", "NextBallLevel", "BallLevelCost" }.Select(Read));
        PlayerPrefs.path = PlayerPrefs.path; // read back from the file
        Assert.Equal((450, 9), (PlayerPrefs.GetInt("coinCount"), PlayerPrefs.GetInt("ballLevel")));
        Do("UpgradeBallDamage");
        Assert.Equal("0", Read("Coins"));
        Assert.False(Shown("UpgradeBallDamage"));
    }

    [Fact]
    public void UpgradeFireSpeedDownToLevelTwo()
    {
        Open(("coinCount", 150), ("fireSpeed", 3));
        Do("UpgradeFireTime");
        // At fire speed level 3 the cost is 150, which spends every coin. Level 2 is the floor, so
        // the button hides.
        Assert.Equal(("0", "0.2"), (Read("Coins"), Read("FireSpeed")));
        Assert.Equal(2, PlayerPrefs.GetInt("fireSpeed"));
        Assert.False(Shown("UpgradeFireTime"));
    }

    [Fact]
    public void UpgradeButtonsHideAtTheirLimitsOnLoad()
    {
        Open(("ballLevel", 10), ("fireSpeed", 2));
        Assert.False(Shown("UpgradeBallDamage"));
        Assert.False(Shown("UpgradeFireTime"));
    }

    [Fact]
    public void BrowseSkinsBothWaysWrappingRound()
    {
        Open(("ball1", 1));
        // PrevBall from index 0 wraps to the last skin. That skin is unowned, so Play is hidden
        // and ballIndex stays 0.
        Do("PrevBall");
        Assert.Equal("ball2", GameObject.Find("BallImage").GetComponent<Image>().sprite.name);
        Assert.Equal("300", Read("SkinCost"));
        Assert.False(Shown("PlayGame"));
        Assert.Equal(0, PlayerPrefs.GetInt("ballIndex"));
        // The two steps go from the last skin round to skin 0 and then to the owned skin 1, which
        // gets selected and saved.
        Do("NextBall", "NextBall");
        Assert.True(Shown("PlayGame"));
        Assert.False(Shown("BuyBall"));
        Assert.Equal(1, PlayerPrefs.GetInt("ballIndex"));
    }

    [Fact]
    public void BuySkinSpendsCoinsAndSelectsIt()
    {
        Open(("coinCount", 150));
        Do("NextBall", "BuyBall");
        // The expected 50 left from 150 puts skin 1 at 100 coins.
        Assert.Equal("50", Read("Coins"));
        Assert.Equal((50, 1, 1), (PlayerPrefs.GetInt("coinCount"), PlayerPrefs.GetInt("ball1"), PlayerPrefs.GetInt("ballIndex")));
        Assert.True(Shown("PlayGame"));
    }

    [Fact]
    public void TooFewCoinsBuyNothing()
    {
        Open(("coinCount", 40));
        Do("UpgradeBallDamage", "UpgradeFireTime", "NextBall", "BuyBall");
        Assert.Equal(new[] { "40", "1", "1" }, new[] { "Coins", "BallLevel", "FireSpeed" }.Select(Read));
        Assert.Equal(0, PlayerPrefs.GetInt("ball1"));
        Assert.True(Shown("BuyBall"));
    }

    [Fact]
    public void DailyBonusVideoPaysTwentyCoins()
    {
        Open();
        // The second click finds the button already hidden, so the payout stays at 20 rather than
        // 40.
        Do("OnDailyBonusButtonClicked", "OnDailyBonusButtonClicked");
        Assert.Equal("20", Read("Coins"));
        Assert.False(Shown("OnDailyBonusButtonClicked"));
        Assert.Equal(1, PlayerPrefs.GetInt("dailyBonusTaken"));
        Assert.True(DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("videoBonusTakenDate")) < TimeSpan.FromMinutes(1));
    }

    [Theory]
    [InlineData(0, 1, false)]
    [InlineData(0, 0, true)]
    [InlineData(-2, 1, true)]
    public void DailyBonusShowsWhenADayPassedOrNotTaken(int days, int taken, bool shown)
    {
        // Set after the constructor has cleared the prefs, so the date is on file when the menu
        // loads.
        PlayerPrefs.SetString("videoBonusTakenDate", DateTime.Now.AddDays(days).ToString());
        Open(("dailyBonusTaken", taken));
        Assert.Equal(shown, Shown("OnDailyBonusButtonClicked"));
    }

    [Fact]
    public void FinishedSharePaysOnceAndStaysHidden()
    {
        Open();
        Do("Share");
        Assert.Equal("200", Read("Coins"));
        Assert.False(Shown("Share"));
        // Escape ends the run, and NextRun then proves that both the coins and the hidden share
        // button came from saved prefs.
        Do("escape");
        NextRun();
        Assert.Equal("200", Read("Coins"));
        Assert.False(Shown("Share"));
    }

    [Fact]
    public void CancelledFailedOrPostedSharePaysNothing()
    {
        Open();
        // A cancel, an error, and a result that carries a post id are each expected to pay nothing
        // and leave the button in place.
        foreach (ShareResult answer in new[] { new ShareResult { Cancelled = true }, new ShareResult { Error = "offline" }, new ShareResult { PostId = "1" } })
        {
            FB.shareAnswer = answer;
            Do("Share");
            Assert.Equal("0", Read("Coins"));
            Assert.True(Shown("Share"));
        }
    }

    [Fact]
    public void PlayOpensTheGameWithTheSavedSetup()
    {
        Screen.width = 1125;
        Screen.height = 2436;
        Open(("coinCount", 70), ("ballLevel", 3), ("fireSpeed", 5), ("ball1", 1), ("ballIndex", 1));
        Do("PlayGame", "wait 0.2");
        Assert.Equal("70", Read("Coins"));
        Assert.Equal(3, BallSpawner.ballDamage);
        // A saved fire speed of 5 is expected to become a spawn interval of 0.05 seconds.
        Assert.Equal(0.05f, GameObject.Find("BallSpawner").GetComponent<BallSpawner>().spawnDuration);
        Assert.Equal("ball1", Balls[0].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(6.09f, Camera.main.orthographicSize);
    }

    [Fact]
    public void BallsFireFromThePoolAndReturnToIt()
    {
        Open();
        Do("PlayGame", "wait 0.5");
        Transform pool = GameObject.Find("Balls").transform;
        Assert.Equal(4, Balls.Length);
        // A child of the pool means a ball has come back, and it must be inactive while it waits
        // there.
        Assert.True(Until(() => pool.childCount > 0, 1));
        Assert.False(pool.GetChild(0).gameObject.activeSelf);
        Do("wait 3");
        // Fewer than ten balls after three more seconds shows that shots reuse pooled balls
        // instead of creating a new one each time.
        Assert.True(Balls.Length + pool.childCount < 10);
    }

    [Fact]
    public void DragTurnsTheShooterAtMostThirtyDegreesAFrame()
    {
        Open();
        Do("PlayGame", "drag 200");
        Assert.Equal(31.25, Aim, 1);
        Assert.False(Shown("TutorialHand"));
        Do("drag -2000");
        // The -2000 drag is expected to turn the shooter back by 150 degrees from the 31.25
        // reached by the first drag.
        Assert.Equal(31.25 - 150, Aim, 1);
    }

    [Fact]
    public void BlocksRiseAndBreakUnderHits()
    {
        Open();
        Do("PlayGame");
        Assert.True(Until(() => Blocks.Length > 0, 10));
        Obstacle block = Blocks[0];
        float y = block.transform.position.y;
        Assert.Contains(block.transform.position.x, new[] { -1.4f, 1.4f });
        var before = Blocks.ToDictionary(b => b, b => int.Parse(b.text.text));
        // Aims toward the side of the first block, whose x is either -1.4 or 1.4.
        Do(block.transform.position.x > 0 ? "drag 200" : "drag -200");
        Assert.True(Until(() => Read("Score") == "1", 10));
        // The hit block is the one whose number dropped by exactly one. Single fails if no block
        // or more than one matches.
        Obstacle hit = before.Single(p => p.Key.text.text == (p.Value - 1).ToString()).Key;
        Assert.True(block.transform.position.y > y);

        Transform root = hit.transform.parent;
        // A broken block's root is deactivated and put back under the pool object named after its
        // type.
        Assert.True(Until(() => !root.gameObject.activeSelf, 20));
        Assert.Equal("Obstacles" + root.GetComponent<TypeObstacles>().type, root.parent.gameObject.name);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ParticleSystem>(true), p => p.gameObject.name == "Particle(Clone)" && p.isPlaying);
        // maxHP is expected to grow to 55 as play goes on.
        Assert.True(Until(() => ObstacleSpawner.instance.maxHP == 55, 20));
    }

    [Fact]
    public void StarShotDownPaysACoinAndReturnsToItsPool()
    {
        Open();
        Do("PlayGame");
        Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<Star>().Length > 0, 30));
        Star star = UnityEngine.Object.FindObjectsOfType<Star>()[0];
        Do(star.transform.position.x > 0 ? "drag 200" : "drag -200");
        // The star is expected to pay its coin once its hp falls to 1 or below, and the coin is
        // saved at once.
        Assert.True(Until(() => star.hp <= 1, 30));
        Assert.Equal("1", Read("Coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("coinCount"));
        Transform root = star.transform.parent.parent;
        // The star's root flies to the coin icon and is reparented under the Stars pool within
        // about a second.
        Assert.True(Until(() => root.parent == GameObject.Find("Stars").transform, 1.1f));
        Vector3 icon = GameObject.Find("CoinIcon").transform.position;
        Assert.Equal((Math.Round(icon.x, 3), Math.Round(icon.y, 3)), (Math.Round(root.position.x, 3), Math.Round(root.position.y, 3)));
    }

    [Fact]
    public void GameOverCountsDownToThePanelAndSavesTheHighScore()
    {
        Open();
        Do("PlayGame", "drag 200");
        Assert.True(Until(() => Shown("ContPanel"), 60));
        // The continue panel freezes time, and no block has yet risen above y = 3.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Blocks.Max(b => b.transform.position.y) < 3);
        // Four seconds of waiting runs the countdown from the continue panel to the game-over
        // panel.
        Do("wait 4");
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal((Read("Score"), Read("Coins")), (Read("FinalScore"), Read("FinalCoins")));
        int best = int.Parse(Read("Score"));
        Assert.True(best > 0);
        Assert.Equal(best, PlayerPrefs.GetInt("highScore"));

        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Captures console output to see the interstitial log line. Console.Out is restored before
        // the asserts so that later output is not swallowed.
        Console.SetOut(log);
        Do("PlayButtonClicked", "PlayGame");
        Assert.True(Until(() => Shown("GameOverPanel"), 70));
        Console.SetOut(console);
        Assert.Contains("InterstitialAd shown", log.ToString());
        // The second game runs without aiming and scores lower, so the high score stays at the
        // first game's best.
        Assert.True(int.Parse(Read("FinalScore")) < best);
        Assert.Equal(best, PlayerPrefs.GetInt("highScore"));
    }

    [Fact]
    public void ContinueVideoClearsTheBlocksOnce()
    {
        Open();
        Do("PlayGame");
        Assert.True(Until(() => Shown("ContPanel"), 60));
        // The second tap must do nothing: the panel is already closed and the blocks are cleared
        // only once.
        Do("WatchAdToCont", "WatchAdToCont");
        Assert.False(Shown("ContPanel"));
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(Blocks);
        // The next loss is expected to go straight to the game-over panel, because the continue
        // was already used.
        Assert.True(Until(() => Shown("ContPanel") || Shown("GameOverPanel"), 60));
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal(int.Parse(Read("FinalScore")), PlayerPrefs.GetInt("highScore"));
    }

    [Fact]
    public void PauseStopsTimeAndAiming()
    {
        Open();
        Do("PlayGame", "Pause", "drag 200");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shown("PausePanel"));
        // A drag while paused must not turn the shooter.
        Assert.Equal(0, Aim);
        Do("Cont", "drag 200");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("PausePanel"));
        Assert.NotEqual(0, Aim);
    }

    [Fact]
    public void LeaveKeepsCoinsAndEscapeQuitsWithProgressSaved()
    {
        Open(("coinCount", 5), ("highScore", 9));
        Do("PlayGame", "Pause", "PlayButtonClicked");
        Assert.Equal(("5", "9"), (Read("Coins"), Read("HighScore")));
        Do("escape");
        // Escape from the menu sets the engine's quit flag instead of stopping the test process.
        Assert.True(Engine.quit);
        NextRun();
        Assert.Equal(("5", "9"), (Read("Coins"), Read("HighScore")));
    }
}
