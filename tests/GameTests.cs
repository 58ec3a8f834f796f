/*
 * Plays the game end to end through a small harness and checks what the player sees, hears and
 * keeps. Launch points Console output at the test's own StringWriter, clears PlayerPrefs unless
 * told not to, builds the scene, seeds Random, runs an optional hook and runs one engine frame.
 * Play then feeds typed command lines to Program.Do. Assertions read the static GameManager.game,
 * objects found by name and the captured log. Tests share Console output, PlayerPrefs and static
 * game fields, so parallel runs are turned off and every test must call Launch before Play.
 */
using System;
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test launches the scene as the start program builds it, from cleared PlayerPrefs and a seeded
// Random, plays it with the player's typed lines and checks what the player gets.
public class GameTests
{
    /// <summary>
    /// Output from every Launch in one test piles up here, so a test that checks only later output
    /// must clear the builder first. xUnit builds a new class instance for each test, so each test
    /// starts with an empty writer.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Pass clear as false to keep PlayerPrefs the test has just set. Random is seeded after
    /// Scene.Build, so only what runs from the first frame on follows the seed. The hook runs
    /// before that first frame, which is how a test sets purchase prices the first frame then
    /// shows.
    /// </summary>
    void Launch(bool clear = true, int seed = 8, Action beforeFirstFrame = null)
    {
        // Launch is called again within a test, so the writer is attached again each time.
        Console.SetOut(log);
        if (clear) PlayerPrefs.DeleteAll();
        Scene.Build();
        UnityEngine.Random.InitState(seed);
        if (beforeFirstFrame != null) beforeFirstFrame();
        Engine.Frame();
    }

    // Plays the typed lines; no script may throw on the way.
    void Play(params string[] lines)
    {
        foreach (string line in lines) Program.Do(line);
        // The whole log is searched, so an exception logged by an earlier step also fails every
        // later Play in the test.
        Assert.DoesNotContain("Exception:", Log);
    }

    static GameManager Game { get { return GameManager.game; } }
    /// <summary>
    /// Text looks the object up the same way and throws if nothing by that name is found.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }
    static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
    string Log { get { return log.ToString(); } }

    // Lets the game run, a tenth of a second at a time, until it is done, for at most a minute.
    void RunUntil(Func<bool> done)
    {
        // 600 steps of 0.1 s give at most 60 s of game time. The Assert after the loop fails the
        // test if the condition never became true.
        for (int i = 0; i < 600 && !done(); i++) Play("wait 0.1");
        Assert.True(done());
    }

    void RunUntilDeath()
    {
        // Game.Ball tests false once the ball is gone, so this waits for the ball's death.
        RunUntil(() => !Game.Ball);
    }

    // Starts a round, lets the ball die and waits for the over board.
    void DieInARound()
    {
        Play("click start");
        RunUntilDeath();
        Play("wait 2");
    }

    // The ads are fetched again, yet the game-over ad shows none.
    void AssertInterstitialsStayHidden()
    {
        // The log is cleared first so that "shows" can only come from the ad call below.
        log.GetStringBuilder().Clear();
        // After 1.1 s the ads are available again, as the launch test checks, so the check below
        // is not passing only because nothing was loaded.
        Play("wait 1.1");
        AdManage.instance.ShowNoRewardAd(false);
        Assert.DoesNotContain("shows", Log);
    }

    [Fact]
    public void LaunchShowsTheStartScreenWithSavedCoinsABallAndTheBanner()
    {
        PlayerPrefs.DeleteAll();
        // The coin count is set before a Launch that keeps PlayerPrefs, so the start screen must
        // show this saved value.
        PlayerPrefs.SetInt("coin", 7);
        Launch(false);
        Assert.True(Shown("start"));
        Assert.Equal("7", Text("coinText"));
        Assert.True(Game.Ball);
        Assert.Contains("AppsFlyer: 601001 = 1", Log);
        Assert.Contains("Heyzap: banner shows at the bottom", Log);
        Play("wait 1.1");
        Assert.True(HZVideoAd.IsAvailable() && HZInterstitialAd.IsAvailable() && HZIncentivizedAd.IsAvailable());

        // The second launch keeps the coins and adds the flag, so only the flag explains the
        // missing banner and button.
        PlayerPrefs.SetInt("ADSREMOVED", 1);
        log.GetStringBuilder().Clear();
        Launch(false);
        Assert.DoesNotContain("banner shows", Log);
        Assert.False(Shown("noads"));
    }

    [Fact]
    public void EndlessRunScrollsRecyclesAndHardensEveryTenthHelix()
    {
        Launch();
        Play("click start");
        Assert.False(Shown("startUI"));
        // A run starts with five helixes.
        Assert.Equal(5, Game.Helixes.transform.childCount);
        Vector3 lastpos = Game.lastpos;
        Play("wait 1.2");
        Assert.InRange(Game.Tube.transform.position.z, 0f, 20f);
        Play("wait 1.3");
        Transform newest = Game.Helixes.transform.GetChild(Game.Helixes.transform.childCount - 1);
        // The newest helix is placed no more than 5 units behind the position recorded when the
        // run started.
        Assert.InRange(newest.localPosition.z, lastpos.z - 5, lastpos.z);
        Assert.Equal(0f, GameManager.helixRotateSpeed);
        Assert.False(GameObject.Find("icoin"));
        // At 12 s of play, from 1.2 + 1.3 + 9.5, there are still five helixes, so passed ones are
        // moved forward rather than added. By then a coin has appeared and the helixes turn at
        // 0.3.
        Play("wait 9.5");
        Assert.Equal(5, Game.Helixes.transform.childCount);
        Assert.True(GameObject.Find("icoin"));
        Assert.Equal(0.3f, GameManager.helixRotateSpeed, 3);
        // The recycle distance has dropped from 35, as the checks after the next two starts show,
        // to 33.
        Assert.Equal(33f, Game.helixDis);

        // The next run and a level start again from the first recycle distance.
        RunUntilDeath();
        Play("wait 2", "click replay", "click start");
        Assert.Equal(35f, Game.helixDis);
        // The distance falls back to 33 during the second run as well.
        RunUntil(() => Game.helixDis == 33f);
        RunUntilDeath();
        Play("wait 2", "click replay", "click levels", "click 1");
        Assert.Equal(35f, Game.helixDis);
    }

    [Fact]
    public void EachHelixPassedScoresEveryTenthSpeedsUpAndAHundredIsTracked()
    {
        Launch();
        Play("click start");
        // With seed 8 the spawn time reads 36 at a score of 8 and 37 at a score of 9.
        RunUntil(() => Game.score == 8);
        Assert.Equal("8", Text("scoreText"));
        Assert.Equal(36f, Game.timeSpawn);
        RunUntil(() => Game.score == 9);
        Assert.Equal(37f, Game.timeSpawn);
        // Setting the score just under 100 lets one more helix pass reach 100 and send the
        // score_100 event.
        Game.score = 99;
        Play("wait 1.2");
        Assert.Equal("100", Text("scoreText"));
        Assert.Contains("AppsFlyer: score_100 = 1", Log);
    }

    [Fact]
    public void TheSpeedButtonsChangeTheSpeedAndASwipeTurnsTheBallAroundTheTube()
    {
        Launch();
        controlball control = GameObject.Find("controlball").GetComponent<controlball>();
        // A screen 1080 wide starts at (2793 - 1080) / 786 radians a second for a unit of "Mouse X".
        Assert.Equal((2793f - 1080) / 786, control.speed, 4);
        // Two presses add 0.1, so each press of speed+ adds 0.05 and each press of speed- takes
        // 0.05 away.
        Play("click speed+", "click speed+");
        Assert.Equal((2793f - 1080) / 786 + 0.1f, control.speed, 4);
        // The label shows the speed's own ToString text.
        Assert.Equal(control.speed.ToString(), Text("speed"));
        Play("click speed-");
        Assert.Equal((2793f - 1080) / 786 + 0.05f, control.speed, 4);

        Play("click start", "drag 1 0.5");
        Vector3 p = Game.Ball.transform.position;
        // The finger is down 15 frames; the first only starts the swipe.
        Assert.Equal(14 * control.speed * 180 / Math.PI / 30, Math.Atan2(p.x, -p.y) * 180 / Math.PI, 1);
        // The swipe keeps the ball on a circle of radius 3 around the tube's axis, whatever angle
        // it turns.
        Assert.Equal(3f, Math.Sqrt(p.x * p.x + p.y * p.y), 3);
    }

    [Fact]
    public void ACoinTheBallMeetsIsCountedAndSavedAndOneItMissesIsNot()
    {
        Launch();
        Play("click start");
        // With seed 8 the ball meets a coin, the coin sound plays, and the count is saved at once.
        RunUntil(() => Log.Contains("sound: coin"));
        Assert.Equal(1, GameManager.coin);
        Assert.Equal(1, PlayerPrefs.GetInt("coin"));
        Assert.False(GameObject.Find("icoin"));

        // Launch clears PlayerPrefs by default, so the saved count of 0 below comes only from this
        // seeded run.
        Launch(seed: 1);
        Play("click start", "wait 13");
        // With seed 1 a coin is on the track at 13 s.
        Assert.True(GameObject.Find("icoin"));
        Play("wait 2.5");
        Assert.True(Game.Ball);
        // The coin has gone 2.5 s later while the ball is still alive, so it passed by without
        // being counted.
        Assert.False(GameObject.Find("icoin"));
        Assert.Equal(0, PlayerPrefs.GetInt("coin"));
    }

    [Fact]
    public void GameOverShowsTheBoardKeepsTheBestAndEveryThirdShowsAnInterstitialFirst()
    {
        // README's round: helixes pass and score, a coin is picked up, a swipe into an obstacle.
        Launch();
        // Seed 8 and 15.5 s of play reach the same single coin as the earlier test.
        Play("click start", "wait 15.5");
        Assert.Equal(1, GameManager.coin);
        // A 5-unit swipe turns the ball into an obstacle.
        Play("drag 5 0.5");
        Assert.False(Game.Ball);
        Assert.Contains("sound: dead", Log);
        Assert.True(GameObject.Find("deadPart(Clone)"));
        // The camera is moved off its resting depth of -10 while the ball dies, and it is back at
        // -10 once the board shows.
        Assert.NotEqual(-10f, Game.camTransform.localPosition.z);
        // The board appears between 1.8 and 2.0 s after the death.
        Play("wait 1.8");
        Assert.False(Shown("OverUI"));
        Play("wait 0.2");
        int score = Game.score;
        Assert.True(score > 0);
        Assert.Equal(score.ToString(), Text("scoreOV"));
        Assert.Equal(score.ToString(), Text("best"));
        Assert.Equal(score, PlayerPrefs.GetInt("Best"));
        Assert.Equal(-10f, Game.camTransform.localPosition.z);
        Assert.False(GameObject.Find("deadPart(Clone)"));
        // The over board counts down from 10 and goes back to the start screen after 10 s.
        Assert.Equal("10", Text("count"));
        Play("wait 5");
        Assert.Equal("5", Text("count"));
        Play("wait 5");
        Assert.True(Shown("startUI"));

        // A stored best higher than any score this round can reach must survive the round
        // unchanged.
        PlayerPrefs.SetInt("Best", 1000);
        DieInARound();
        Assert.Equal("1000", Text("best"));
        Assert.Equal(1000, PlayerPrefs.GetInt("Best"));
        Play("click replay");

        // This is the third death since Launch. An interstitial shows first and its event is sent,
        // and the countdown appears 2 s later.
        DieInARound();
        Assert.Contains("Heyzap: HZInterstitialAd shows", Log);
        Assert.Contains("AppsFlyer: 601007 = 1", Log);
        Assert.False(Shown("count"));
        Play("wait 2");
        Assert.Equal("10", Text("count"));
    }

    [Fact]
    public void ReviveBringsANewBallOnceARunUnlessTheVideoIsClosedEarly()
    {
        Launch();
        DieInARound();
        Play("click revive");
        Assert.Contains("Heyzap: HZIncentivizedAd shows", Log);
        Assert.True(Game.Ball);
        // The revived run starts with a spawn time of 36.
        Assert.Equal(36f, Game.timeSpawn);
        Assert.False(Shown("OverUI"));
        RunUntilDeath();
        Play("wait 2");
        // After a second death in the same run, the revive button is gone.
        Assert.False(Shown("revive"));

        // Replay starts a new run, so revive is offered again.
        Play("click replay");
        DieInARound();
        // The next rewarded video ends early, so the result is logged as incomplete, no ball comes
        // back and the board stays.
        HZIncentivizedAd.CloseNextEarly();
        Play("click revive");
        Assert.Contains("incentivized_result_incomplete", Log);
        Assert.False(Game.Ball);
        Assert.True(Shown("OverUI"));
    }

    [Fact]
    public void ReplayReturnsToTheStartScreenWithTheCoins()
    {
        Launch();
        DieInARound();
        Play("click replay");
        Assert.True(Shown("startUI"));
        Assert.False(Shown("OverUI"));
        Assert.Equal(GameManager.coin.ToString(), Text("coinText"));
        // Replay removes every helix and puts a ball back on the start screen.
        Assert.Equal(0, Game.Helixes.transform.childCount);
        Assert.True(Game.Ball);
    }

    [Fact]
    public void PauseFreezesTheGameAndTheBoardsDelayAndASecondTapResumes()
    {
        Launch();
        Play("click start", "wait 1", "click pause");
        Assert.True(Shown("pauseText"));
        Assert.Equal("continue", Game.pauseBtn.GetComponent<Image>().sprite.name);
        float z = Game.Tube.transform.position.z;
        Play("wait 2");
        // The tube does not move while the game is paused.
        Assert.Equal(z, Game.Tube.transform.position.z);
        Play("click pause", "wait 0.1");
        Assert.Equal("pause", Game.pauseBtn.GetComponent<Image>().sprite.name);
        Assert.NotEqual(z, Game.Tube.transform.position.z);

        RunUntilDeath();
        // Pausing during the delay after a death holds off the board for as long as the pause
        // lasts. After resuming, 2 s bring it up.
        Play("click pause", "wait 5");
        Assert.False(Shown("OverUI"));
        Play("click pause", "wait 2");
        Assert.True(Shown("OverUI"));
    }

    [Fact]
    public void TheSoundToggleMutesAndUnmutes()
    {
        Launch();
        AudioSource audio = GameObject.Find("sound").GetComponent<AudioSource>();
        Play("click soundBtn");
        Assert.True(audio.mute);
        log.GetStringBuilder().Clear();
        // While muted, button clicks log no click sound.
        Play("click shop", "click closeShop");
        Assert.DoesNotContain("sound: click", Log);
        Play("click soundBtn");
        Assert.False(audio.mute);
        Play("click shop");
        Assert.Contains("sound: click", Log);
    }

    [Fact]
    public void EscapeOnAMenuOpensTheExitDialogNoClosesItYesQuits()
    {
        Launch();
        // Escape during a round opens no dialog, because it acts only on a menu.
        Play("click start", "key escape");
        Assert.False(Shown("exitUI"));

        Launch();
        Play("key escape");
        Assert.True(Shown("exitUI"));
        Play("click no");
        Assert.False(Shown("exitUI"));
        Play("key escape", "click yes");
        Assert.True(Application.quitting);
    }

    [Fact]
    public void TheBallShopSellsBallsForFiftyCoinsAndKeepsTheChosenOne()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("coin", 60);
        Launch(false);
        Play("click shop");
        Assert.False(Game.Ball);
        Transform tags = Game.ballUI.transform.GetChild(2).GetChild(0);
        Assert.Equal(10, tags.childCount);
        Assert.Equal("Ball 3", tags.GetChild(3).GetChild(1).GetComponent<Text>().text);
        // Ball 0 is owned from the start, so it has no buy button.
        Assert.False(Shown("0/buy"));
        // Buying ball 1 costs 50 of the 60 coins and saves the owned list as {0, 1}.
        Play("click 1/buy");
        Assert.Equal("10", Text("coinText"));
        Assert.Equal(10, PlayerPrefs.GetInt("coin"));
        Assert.Equal(new[] { 0, 1 }, PlayerPrefsX.GetIntArray("balls"));
        Assert.False(tags.GetChild(1).GetChild(3).gameObject.activeSelf);
        // With only 10 coins left ball 2 is not bought, and its tag's fourth child stays active.
        Play("click 2/buy");
        Assert.Equal("10", Text("coinText"));
        Assert.True(tags.GetChild(2).GetChild(3).gameObject.activeSelf);
        Play("click 1/select");
        Assert.False(Shown("ballUI"));
        Assert.Equal("ball1(Clone)", Game.Ball.name);

        // The chosen ball is kept across a launch that keeps PlayerPrefs.
        Launch(false);
        Assert.Equal("ball1(Clone)", Game.Ball.name);
        Play("click shop");
        Assert.False(tags.GetChild(1).GetChild(3).gameObject.activeSelf);
        Play("click closeShop");
        Assert.False(Shown("ballUI"));
        Assert.Equal("ball1(Clone)", Game.Ball.name);
    }

    [Fact]
    public void TheLevelListUnlocksLevelsForAHundredCoins()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("coin", 150);
        Launch(false);
        Play("click levels");
        Assert.Equal(39, Game.challengeUI.transform.GetChild(2).GetChild(0).childCount);
        // Level 3 is locked, so the unlock dialog opens and shows the number with two digits.
        Play("click 3");
        Assert.True(Shown("unlockUI"));
        Assert.Equal("03", Text("level"));
        // Unlocking costs 100 coins, 150 to 50, and the saved list becomes {1, 3} while the list
        // keeps its 39 entries.
        Play("click unlock", "wait 0.1");
        Assert.Equal(50, PlayerPrefs.GetInt("coin"));
        Assert.Equal(new[] { 1, 3 }, PlayerPrefsX.GetIntArray("levels"));
        Assert.False(Shown("unlockUI"));
        Assert.Equal(39, Game.challengeUI.transform.GetChild(2).GetChild(0).childCount);
        // With 50 coins, level 2 cannot be unlocked and the dialog stays open.
        Play("click 2", "click unlock");
        Assert.True(Shown("unlockUI"));
        Assert.Equal(50, PlayerPrefs.GetInt("coin"));
        Play("click closeUnlock", "click closeLevels");
        Assert.True(Shown("startUI"));
        Assert.Equal("50", Text("coinText"));

        // A cleared launch has only level 1 open, and picking it starts level 1.
        Launch();
        Play("click levels", "click 2");
        Assert.True(Shown("unlockUI"));
        Play("click closeUnlock", "click 1");
        Assert.False(Shown("challengeUI"));
        Assert.Equal(1, GameManager.level);
    }

    [Fact]
    public void ALevelPlaysItsRowToTheFinishLineAndUnlocksTheNext()
    {
        Launch();
        // A level played without obstacles, to reach its finish line.
        foreach (GameObject h in Game.HelixPrefabs) h.transform.GetChild(0).gameObject.SetActive(false);
        Play("click levels", "click 1", "wait 0.6");
        Assert.Equal("LEVEL 01", Text("scoreText"));
        // Level 1 spawns only helix5 to helix9.
        Assert.All(Game.Helixes.transform.Cast<Transform>(), h => Assert.Contains(h.name, new[] { "helix5(Clone)", "helix6(Clone)", "helix7(Clone)", "helix8(Clone)", "helix9(Clone)" }));
        Play("wait 3");
        // After 3.6 s of level 1 the helixes turn at 1.5.
        Assert.Equal(1.5f, GameManager.helixRotateSpeed);
        RunUntil(() => GameObject.Find("finishLine(Clone)"));
        // Level 1 counts 25 recycled helixes: the 25th brings the finish line instead of a helix.
        Assert.Equal(5 + 24, Game.score + Game.Helixes.transform.childCount - 1);
        RunUntil(() => Game.win);
        Assert.Contains("sound: finish", Log);
        // Finishing level 1 unlocks level 2.
        Assert.Equal(new[] { 1, 2 }, PlayerPrefsX.GetIntArray("levels"));
        Play("wait 1.6");
        Assert.True(Shown("challengeUI"));

        // Obstacles come back for level 2. A death in a level returns to the level list after 1.6
        // s, not to the over board.
        foreach (GameObject h in Game.HelixPrefabs) h.transform.GetChild(0).gameObject.SetActive(true);
        Play("click 2");
        RunUntilDeath();
        Play("wait 1.6");
        Assert.True(Shown("challengeUI"));
        Assert.False(Shown("OverUI"));
    }

    [Fact]
    public void CoinPacksShowTheirPricesAndAddCoinsAndRemoveAdsOnlyWhenPaid()
    {
        // The price is set before the first frame, which writes it into price2.
        Launch(beforeFirstFrame: () => UnityPurchasing.prices[Purchaser.BUY700COINS] = "$1.99");
        Assert.Equal("$1.99", Text("price2"));
        Play("click buy700");
        // The first purchase is declined, and no coins are added.
        Assert.Contains("PaymentDeclined", Log);
        Assert.Equal("0", Text("coinText"));
        // Only the next purchase goes through.
        UnityPurchasing.LetNextPurchaseThrough();
        Play("click buy700");
        Assert.Equal("700", Text("coinText"));
        Assert.Equal(700, PlayerPrefs.GetInt("coin"));
        // Buying coins also leaves game-over interstitials hidden.
        AssertInterstitialsStayHidden();
    }

    [Fact]
    public void RemoveAdsHidesTheBannerAndTheButtonOnlyWhenPaid()
    {
        Launch();
        Play("click noads");
        // A declined purchase leaves the button shown.
        Assert.Contains("PaymentDeclined", Log);
        Assert.True(Shown("noads"));
        UnityPurchasing.LetNextPurchaseThrough();
        Play("click noads");
        Assert.False(Shown("noads"));
        Assert.Contains("Heyzap: banner hidden", Log);
        Assert.Equal(1, PlayerPrefs.GetInt("ADSREMOVED"));
        AssertInterstitialsStayHidden();
    }

    [Fact]
    public void RestoreRateAndTheGameLinkAnswerOnThisPlatform()
    {
        Launch();
        Play("click restore", "click rate", "click game");
        // Splitting on the message gives one piece more than its count. Restore and rate each log
        // it, so there are two.
        Assert.Equal(2, Log.Split("RestorePurchases FAIL. Not supported on this platform").Length - 1);
        // The rate button opens an App Store app link.
        Assert.Contains("OpenURL: itms-apps://itunes.apple.com/app/", Log);
        // The game link opens an empty URL, so a newline follows straight after "OpenURL: ".
        Assert.Contains("OpenURL: " + Environment.NewLine, Log);
    }

    [Fact]
    public void TheBloomRunsBothPassesEachFrameAndReleasesItsTexture()
    {
        Launch();
        Play("wait 0.1");
        // The screen is drawn with pass 1 and the bloom texture with pass 0.
        Assert.Equal(1, Engine.screen.pass);
        RenderTexture bloom = (RenderTexture)Engine.screen.material.GetTexture("_BloomTex");
        Assert.Equal(0, bloom.pass);
        // The bloom texture is half the screen's width.
        Assert.Equal(Screen.width / 2, bloom.width);
        // No temporary render textures remain after the frame.
        Assert.Equal(0, RenderTexture.temporaries);
    }
}
