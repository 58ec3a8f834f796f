/*
 * Runs a helix-tube runner in Unity with two modes, selected by the static level field: level 0 is
 * endless, and levels 1 to 39 are fixed challenges. Update scrolls the tube and replaces each
 * helix that has passed behind the camera with a new one at lastpos. Endless mode ramps up
 * difficulty every tenth replacement, while level mode counts down scoreLevel and then places a
 * finish line. Coins, best score, the selected ball, owned balls and unlocked levels persist
 * through PlayerPrefs and PlayerPrefsX, and the menus (start, ball shop, level list, unlock, game
 * over) are toggled here. Coroutines and Invoke add the delays between dying, the over board,
 * replay and the next level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Security.Cryptography;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Static handle to the live instance, assigned in Awake so that other scripts can reach it.
    /// </summary>
    public static GameManager game = null;

    public GameObject Helixes, Ball, Tube, deadPart, OverUI, rebornBtn, pauseText, pauseBtn, coinUI, startUI, soundBtn,
        replayBtn, ballUI, challengeUI, unlockUI, levelBtn, finishLine, exitUI, buyTag, icoin, promoAds;

    public Transform camTransform;

    private Vector3 camLocalPos;

    /// <summary>
    /// Cycles through small ranges: 1 to 7 in endless mode and 1 to 4 in level mode, advancing as
    /// helixes are replaced.
    /// </summary>
    public int helixCount
    {
        get;
        set;
    }

    /// <summary>
    /// Radius of the random camera offset while a shake runs.
    /// </summary>
    public float shakeAmount = 0.7f;
    /// <summary>
    /// Scales how fast shakeTime runs down; with 1.0, the 0.5 s set by GameOver lasts half a second
    /// of game time.
    /// </summary>
    public float decreaseFactor = 1.0f;

    /// <summary>
    /// Holds the tube collider's centre x and y, paired with the ball's z, filled in Start.
    /// </summary>
    public Vector3 center;
    public Vector3 lastpos;
    private Vector3 startpos;
    /// <summary>
    /// timeSpawn is the tube's backward speed in units per second, and 0 stops it. helixDis is how
    /// far behind the origin a helix may go before it is replaced. pos is the running z offset used
    /// when laying out the first helixes.
    /// </summary>
    public float timeSpawn, speed, helixDis = 35f, pos;
    public int score, best;

    public Text coinText, scoreText, scoreOVText, bestText, price1Text, price2Text, price3Text, countText;
    public GameObject[] HelixPrefabs, Balls;
    /// <summary>
    /// firstHelix and helixNumb bound the random prefab range in endless mode. nextHelix counts
    /// replacements toward the next step, nextSpeed counts SetScoreText calls, and scoreLevel is
    /// how many helixes are left in the current level.
    /// </summary>
    int firstHelix, nextHelix, nextSpeed, scoreLevel;

    private float shakeTime;

    /// <summary>
    /// Static, so these values persist across scene reloads; level 0 means endless mode.
    /// </summary>
    public static int level, coin, noads;
    public bool start, win;

    public static float helixRotateSpeed;

    bool pause, shop, finished, exit;
    public Material[] tubeMaterials;
    int[,] leveldata;
    public Sprite[] BallImages;

    public Sprite PauseImg;
    public Sprite ContinueImg;

    /// <summary>
    /// Used as Application.targetFrameRate in Awake.
    /// </summary>
    public int Frame = 30;

    float lastTime;
    bool isClickReplay;
    /// <summary>
    /// Counts games started; ShowOverBoard shows an interstitial ad when it reaches 3 and then
    /// resets it.
    /// </summary>
    public static int playCount;
    public Purchaser purchase;
    public Text NoAdsText;

    void Awake()
    {
        game = this;

        // Without a saved value, the static coin keeps whatever it already held.
        if (PlayerPrefs.HasKey("coin"))
        {
            coin = PlayerPrefs.GetInt("coin");
        }
        
        Application.targetFrameRate = Frame;
    }

    void Start()
    {
        // The listener ignores the toggle's new value and only toggles mute.
        soundBtn.GetComponent<Toggle>().onValueChanged.AddListener(a =>
        {
            sound.sd.MuteSound();
        });
        camLocalPos = camTransform.localPosition;
        SpawnBall();
        SetCoinUI();
        startpos = Tube.transform.position;
        // Only x and y come from the tube; z is taken from the ball, so the ball must exist, which
        // the SpawnBall call above ensures.
        center = new Vector3(Tube.GetComponent<MeshCollider>().bounds.center.x, Tube.GetComponent<MeshCollider>().bounds.center.y, Ball.transform.position.z);
        helixCount = 1;
        // When an ad reports that it finished, canShowOverBoard opens the game-over board 2 s
        // later.
        AdManage.SetAdsFinishedListener(canShowOverBoard);
        AdManage.instance.ShowAdBanner();
    }
    void Update()
    {

        // Movement only runs during play and stops after a win; once the ball is gone, the else
        // branch zeroes the speed.
        if (Ball && start && !win)
        {
            //Tube Position
            Tube.transform.position += Vector3.back * timeSpawn * Time.deltaTime;
            // Wraps the tube back to z 20 after it passes z -40, a 60-unit loop, so it scrolls
            // endlessly.
            if (Tube.transform.position.z <= -40f)
            {
                Tube.transform.position = new Vector3(Tube.transform.position.x, Tube.transform.position.y, 20);
            }

            //Helixes Position
            foreach (Transform helix in Helixes.transform)
            {
                if (helix.localPosition.z <= -helixDis)
                {
                    Destroy(helix.gameObject);
                    //Endless
                    if (level == 0)
                    {
                        nextHelix++;
                        // Random.Range with ints excludes the upper bound, so the prefab index is
                        // in [firstHelix, helixNumb - 1]: 0 to 4 at start, and up to 17 to 21 at
                        // most.
                        GameObject go = Instantiate(HelixPrefabs[UnityEngine.Random.Range(firstHelix, helixNumb)], Helixes.transform);
                        go.transform.localPosition = lastpos;
                        // Every tenth replacement spawns a coin pickup and tightens the
                        // difficulty.
                        if (nextHelix == 10)
                        {
                            // This local coin is the spawned pickup object and hides the static
                            // coin counter inside this block.
                            GameObject coin = Instantiate(icoin);
                            coin.name = "icoin";
                            nextHelix = 0;
                            // Steps of 0.3 from 0 stop once the value is no longer below 2, so the
                            // speed tops out at 2.1 after seven steps.
                            if (helixRotateSpeed < 2)
                            {
                                helixRotateSpeed += 0.3f;
                            }
                            if (firstHelix < 17)
                            {
                                firstHelix += 1;
                            }
                            if (helixNumb < 22)
                            {
                                helixNumb += 1;
                            }
                            helixCount += 1;
                            if (helixCount == 8)
                            {
                                helixCount = 1;
                            }
                            // Shrinks 35, 33, … 15, then 13 and stops, so helixes are replaced
                            // earlier as the run goes on.
                            if (helixDis > 14)
                            {
                                helixDis -= 2f;
                            }
                        }
                    }
                    //Play Level
                    else if (level > 0 && !finished)
                    {
                        // Each replacement uses up one of the level's helixes; at 0, the finish
                        // line is placed instead of a helix.
                        scoreLevel -= 1;
                        helixRotateSpeed = 1.5f;
                        if (scoreLevel > 0)
                        {
                            nextHelix++;
                            // Every fifth helix in a level advances helixCount, which wraps back
                            // to 1 after 4.
                            if (nextHelix == 5)
                            {
                                nextHelix = 0;
                                helixCount += 1;

                                if (helixCount == 5)
                                {
                                    helixCount = 1;
                                }
                            }

                            // Picks one of the five columns in this level's row of leveldata and
                            // uses the number found there as the prefab index.
                            GameObject go = Instantiate(HelixPrefabs[leveldata[level, UnityEngine.Random.Range(0, leveldata.GetLength(1))]], Helixes.transform);
                            go.transform.localPosition = lastpos;
                        }
                        else
                        {
                            GameObject go = Instantiate(finishLine, Helixes.transform);
                            go.transform.localPosition = lastpos;
                            // Blocks any further spawning for this level, so only one finish line
                            // is ever placed.
                            finished = true;
                        }
                    }
                }
            }
        }
        else if (!Ball)
        {
            timeSpawn = 0;
        }

        // Escape only toggles the exit dialog on the menu, not during play or after a win.
        if (!start && !win && Input.GetKeyDown(KeyCode.Escape))
        {
            ShowCloseExit();
        }

        if (shakeTime > 0)
        {
            // Each frame jitters the camera to a fresh random point within shakeAmount of its rest
            // position, then restores it once time runs out.
            camTransform.localPosition = camLocalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
            shakeTime -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            camTransform.localPosition = camLocalPos;
        }
    }

    public void ShowCloseExit()
    {
        sound.sd.PlayClickSd();
        // Toggles, so calling again closes the dialog.
        exit = !exit;
        exitUI.SetActive(exit);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void PauseGame()
    {
        sound.sd.PlayClickSd();
        pause = !pause;
        pauseText.SetActive(pause);
        if (ContinueImg && PauseImg)
        {
            pauseBtn.GetComponent<Button>().image.sprite = pause ? ContinueImg : PauseImg;
        }
        // A timeScale of 0 zeroes Time.deltaTime, which freezes the tube, the helix scrolling and
        // the shake timer.
        Time.timeScale = pause ? 0 : 1;
    }

    void SpawnBall()
    {
        // Only creates a ball when the Ball reference is empty, including after the ball has been
        // destroyed, so repeated calls never add a second ball.
        if (!Ball)
        {
            if (PlayerPrefs.HasKey("selectball"))
            {
                // The saved index must be within the Balls array.
                Ball = Instantiate(Balls[PlayerPrefs.GetInt("selectball")]);
            }
            else
            {
                Ball = Instantiate(Balls[0]);
            }
        }
    }
    void SpawnHelixes()
    {
        //Endless
        if (level == 0)
        {
            List<GameObject> gos = new List<GameObject>();
            // Five helixes land at the prefab's z plus 50, 85, 120, 155 and 190. lastpos is the
            // fourth one less 15; with a prefab z of 0, that is (0, 0, 140).
            pos = 15f;
            for (int i = 0; i < 5; i++)
            {
                GameObject go = Instantiate(HelixPrefabs[UnityEngine.Random.Range(0, 5)], Helixes.transform);
                pos += 35;
                go.transform.localPosition = new Vector3(0, 0, go.transform.localPosition.z + pos);
                gos.Add(go);
            }

            lastpos = gos[3].transform.localPosition + Vector3.back * 15f;
        }
        //Play level
        else
        {
            List<GameObject> gos = new List<GameObject>();
            for (int i = 0; i < 5; i++)
            {
                // The level path does not reset pos itself; PlayLevel sets it to 0 first, giving z
                // offsets 35, 70, 105, 140 and 175 with lastpos at the fourth, 140.
                GameObject go = Instantiate(HelixPrefabs[leveldata[level, UnityEngine.Random.Range(0, 5)]], Helixes.transform);
                pos += 35f;
                go.transform.localPosition = new Vector3(0, 0, go.transform.localPosition.z + pos);
                gos.Add(go);
            }
            lastpos = gos[3].transform.localPosition;
        }
    }
    // Show Coin
    public void SetCoinUI()
    {
        coinText.text = coin.ToString();
    }

    /// <summary>
    /// Resets every endless-mode value before SpawnHelixes runs, because SpawnHelixes reads level
    /// and leaves lastpos ready for Update.
    /// </summary>
    public void StartGame()
    {
        sound.sd.PlayLoginSd();
        score = 0;
        level = 0;
        helixRotateSpeed = 0;
        pos = 0;
        firstHelix = 0;
        helixNumb = 5;
        helixCount = 1;
        nextHelix = 0;
        helixDis = 35f;
        win = false;
        isReborn = false;
        startUI.SetActive(false);
        scoreText.gameObject.SetActive(true);
        pauseBtn.SetActive(true);
        start = true;
        // The starting tube speed; SetScoreText raises it during endless play.
        timeSpawn = 36;
        SpawnHelixes();
        coinUI.SetActive(false);
        SetScoreText();
        playCount++;
    }
    //Collect Coin
    public void CollectCoin(int num = 1)
    {
        coin += num;
        PlayerPrefs.SetInt("coin", coin);
        PlayerPrefs.Save();
    }

    //Score Track
    public void Scored()
    {
        sound.sd.PlayScoreSd();
        score++;
        SetScoreText();
    }

    /// <summary>
    /// Sends a tracking event only when the score is exactly 100, 120, 150, 175 or 200; any other
    /// score does nothing.
    /// </summary>
    public void ScoreTrack()
    {
        switch (score)
        {
            case 100:
                AppsflyerMgr.instance.TrackEvent("score_100", "1");
                Debug.Log(score);
                break;
            case 120:
                AppsflyerMgr.instance.TrackEvent("score_120", "1");
                Debug.Log(score);
                break;
            case 150:
                AppsflyerMgr.instance.TrackEvent("score_150", "1");
                Debug.Log(score);
                break;
            case 175:
                AppsflyerMgr.instance.TrackEvent("score_175", "1");
                Debug.Log(score);
                break;
            case 200:
                AppsflyerMgr.instance.TrackEvent("score_200", "1");
                Debug.Log(score);
                break;
        }
    }

    /// <summary>
    /// In endless mode, every tenth call adds 1 to timeSpawn. For example, the call from StartGame
    /// plus nine calls from Scored takes the speed from 36 to 37. In level mode, the label is a
    /// zero-padded level such as "LEVEL 05".
    /// </summary>
    public void SetScoreText()
    {
        if (level == 0)
        {
            scoreText.text = score.ToString();
            nextSpeed += 1;
            if (nextSpeed >= 10)
            {
                timeSpawn += 1f;
                nextSpeed = 0;
            }
        }
        else
        {
            scoreText.text = "LEVEL " + level.ToString("00");
        }
    }

    /// <summary>
    /// Spawns the death effect at the ball's position with its material, removes it after 2 s and
    /// shakes the camera for 0.5 s. A challenge level then returns to the level list, while endless
    /// mode opens the over board after 2 s.
    /// </summary>
    public void GameOver(Vector3 pos, Material mate)
    {

        GameObject go = Instantiate(deadPart);
        go.GetComponent<Renderer>().material = mate;
        go.transform.position = pos;
        // Clears the flag so that the countdown started by ShowOverBoard can run.
        isClickReplay = false;
        shakeTime = 0.5f;
        Destroy(go, 2f);
        if (level > 0)
        {
            StartCoroutine(NextLevel());
        }
        else
        {
            // Invoke looks up the method by name, so renaming ShowOverBoard would silently stop
            // this call.
            Invoke("ShowOverBoard", 2);
        }
    }
    /// <summary>
    /// Registered in Start as the ad-finished listener; a false value leaves the board closed.
    /// </summary>
    void canShowOverBoard(bool isAdsFinished)
    {
        Debug.Log("canShowOverBoard");
        if (isAdsFinished)
            Invoke("ShowOverBoard", 2);
    }
    private static UnityAction<bool> dr;

    IEnumerator ShowAds()
    {
        Debug.Log("DoShowAds");
        // Only shows the ad if one is ready, so no ad is shown when none has loaded.
        if (AdManage.instance.isNoRewardAdReady())
        {
            AdManage.instance.ShowNoRewardAd(false);
        }
        yield return null;
    }

    int helixNumb = 5;

    public void ShowOverBoard()
    {
        scoreText.gameObject.SetActive(false);
        pauseBtn.SetActive(false);
        OverUI.SetActive(true);
        // A continue is offered only once per run, because Reborn and PlayAdsBtnClick set
        // isReborn.
        rebornBtn.SetActive(!isReborn);
        countText.gameObject.SetActive(false);
        // Every third game ends with an ad instead of the auto-replay countdown.
        if (playCount == 3)
        {
            playCount = 0;
            countText.gameObject.SetActive(false);
            StartCoroutine(ShowAds());
        }
        else
        {
            countText.gameObject.SetActive(!isReborn);
            StartCoroutine("Countdown");
        }
        replayBtn.SetActive(true);
        scoreOVText.text = score.ToString();
        if (PlayerPrefs.HasKey("Best"))
        {
            best = PlayerPrefs.GetInt("Best");

            // A stored best that is strictly higher is kept; otherwise the current score is saved
            // as the new best, which rewrites the same value on a tie.
            if (best > score)
            {
                bestText.text = best.ToString();
            }
            else
            {
                best = score;
                bestText.text = best.ToString();
                PlayerPrefs.SetInt("Best", best);
            }
        }
        else
        {
            best = score;
            bestText.text = best.ToString();
            PlayerPrefs.SetInt("Best", best);
        }

        PlayerPrefs.Save();
    }


    /// <summary>
    /// Continues the current run: it gets a ball back and restarts the tube without clearing the
    /// helixes or the score.
    /// </summary>
    public void Reborn()
    {
        Debug.Log("Reborn");
        
        // Also makes Countdown exit on its next check.
        isReborn = true;
        OverUI.SetActive(false);
        SpawnBall();
        start = true;
        timeSpawn = 36;
        scoreText.gameObject.SetActive(true);
    }

    bool isReborn = false;
    public void PlayAdsBtnClick()
    {
        // Set before asking for a life, so the running countdown stops instead of replaying.
        isReborn = true;
        StartUI.instance.GetLifeByPlayAds();
    }
    public void Replay()
    {
        // Destroy is deferred to the end of the frame, so the loop sees every child.
        foreach (Transform child in Helixes.transform)
        {
            Destroy(child.gameObject);
        }

        sound.sd.PlayClickSd();
        StartCoroutine(RestartGame());
        timeSpawn = 0;
        score = 0;
        // Stops any countdown still running from the over board.
        isClickReplay = true;
    }
    IEnumerator Countdown()
    {
        int count = 10;

        for (count = 10; count > 0;)
        {
            // Checks the flags before each tick, so a replay or reborn stops it within one second.
            if (isClickReplay || isReborn) yield break;
            countText.text = count.ToString();
            // WaitForSeconds uses scaled time, so a timeScale of 0 holds the countdown.
            yield return new WaitForSeconds(1f);
            count -= 1;
        }
        // The loop only ends without yield break when count reaches 0, so the game then replays
        // itself after 10 seconds.
        if (count == 0)
        {
            Replay();
        }
    }
    IEnumerator RestartGame()
    {
        SpawnBall();
        // Setting start to false stops Update from moving the tube; the UI is swapped one frame
        // later.
        start = false;
        yield return new WaitForEndOfFrame();
        OverUI.SetActive(false);
        startUI.SetActive(true);
        coinUI.SetActive(true);
        SetCoinUI();
    }

    /// <summary>
    /// Child 2, then 0, of ballUI holds the shop tags. On each tag, child 0 is the image, child 1
    /// the label, child 2 the select button and child 3 the buy button.
    /// </summary>
    public void ShowBallUI()
    {
        sound.sd.PlayClickSd();
        if (Ball)
        {
            ball.instance.DestroyBall();
        }
        ballUI.SetActive(true);

        List<GameObject> gos = new List<GameObject>();

        // Tags are built only when the container is empty. Because gos stays empty when they
        // already exist, the listener loops below only wire buttons on this first build.
        if (ballUI.transform.GetChild(2).GetChild(0).transform.childCount <= 0)
        {
            for (int i = 0; i < 10; i++)
            {
                GameObject go = Instantiate(buyTag, ballUI.transform.GetChild(2).GetChild(0).transform);
                // The tag name stores the ball index, and the listeners parse it back from the
                // name.
                go.name = i.ToString();

                string text = go.transform.GetChild(1).GetComponent<Text>().text;
                go.transform.GetChild(0).GetComponent<Image>().sprite = BallImages[i];
                if (Application.systemLanguage == SystemLanguage.Arabic)
                {
                    // For Arabic, the index is put in front of the label's existing text instead
                    // of using "Ball N".
                    go.transform.GetChild(1).GetComponent<Text>().text = i.ToString() + text;
                }
                else
                {
                    go.transform.GetChild(1).GetComponent<Text>().text = "Ball " + i.ToString();
                }
                gos.Add(go);
            }

        }


        if (PlayerPrefs.HasKey("balls"))
        {
            int[] balls = PlayerPrefsX.GetIntArray("balls");
            foreach (GameObject go in gos)
            {
                // Owned balls have their buy button hidden; unowned balls get a buy action.
                if (balls.Contains(Int32.Parse(go.name)))
                {
                    go.transform.GetChild(3).gameObject.SetActive(false);
                }
                else
                {
                    go.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => BuyBall(Int32.Parse(go.name), go));
                }
                go.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => SelectBall(Int32.Parse(go.name)));
            }
        }
        else
        {
            foreach (GameObject go in gos)
            {
                // With no saved list, only ball 0 counts as owned.
                if (Int32.Parse(go.name) == 0)
                {
                    go.transform.GetChild(3).gameObject.SetActive(false);
                }
                else
                {
                    go.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => BuyBall(Int32.Parse(go.name), go));
                }
                go.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => SelectBall(Int32.Parse(go.name)));
            }
        }
    }
    void SelectBall(int i)
    {
        sound.sd.PlayClickSd();
        // SpawnBall does nothing if a ball still exists, so the new choice appears only once Ball
        // is empty.
        PlayerPrefs.SetInt("selectball", i);
        ballUI.SetActive(false);
        SpawnBall();
    }
    /// <summary>
    /// Costs 50 coins; with fewer than 50 coins, nothing changes.
    /// </summary>
    void BuyBall(int i, GameObject b)
    {
        if (coin >= 50)
        {
            sound.sd.PlayCoinSd();
            coin -= 50;
            PlayerPrefs.SetInt("coin", coin);
            SetCoinUI();
            if (PlayerPrefs.HasKey("balls"))
            {
                List<int> balls = PlayerPrefsX.GetIntArray("balls").ToList();
                balls.Add(i);
                PlayerPrefsX.SetIntArray("balls", balls.ToArray());
            }
            else
            {
                // The first purchase saves ball 0 together with the new one, so the default ball
                // stays owned.
                List<int> balls = new List<int>();
                balls.Add(0);
                balls.Add(i);
                PlayerPrefsX.SetIntArray("balls", balls.ToArray());
            }
            b.transform.GetChild(3).gameObject.SetActive(false);
        }

    }
    public void CloseBallUI()
    {
        sound.sd.PlayClickSd();
        ballUI.SetActive(false);
        SpawnBall();
    }

    public void ShowChallengeLevels()
    {
        sound.sd.PlayClickSd();
        challengeUI.SetActive(true);
        startUI.SetActive(false);
        coinUI.SetActive(true);
        StartCoroutine(SpawnButtons());
    }

    /// <summary>
    /// Rebuilds the level grid each time it opens. Waiting until the end of the frame lets the
    /// deferred Destroy calls finish first.
    /// </summary>
    IEnumerator SpawnButtons()
    {
        foreach (Transform child in challengeUI.transform.GetChild(2).GetChild(0).transform)
        {
            Destroy(child.gameObject);
        }

        yield return new WaitForEndOfFrame();
        List<GameObject> gos = new List<GameObject>();
        // Creates 39 buttons labelled "01" to "39" and named 1 to 39, so the name gives the level
        // number.
        for (int i = 0; i < 39; i++)
        {
            GameObject go = Instantiate(levelBtn, challengeUI.transform.GetChild(2).GetChild(0).transform);
            go.transform.GetChild(0).GetComponent<Text>().text = (i + 1).ToString("00");
            go.name = (i + 1).ToString();
            gos.Add(go);
        }

        foreach (GameObject go in gos)
        {
            if (PlayerPrefs.HasKey("levels"))
            {
                int[] loaded = PlayerPrefsX.GetIntArray("levels");
                // Unlocked levels below the highest one are yellow, and the highest unlocked level
                // gets the reddish colour.
                int max = loaded.Max();
                if (loaded.Contains(Int32.Parse(go.name)))
                {
                    go.AddComponent<Button>().onClick.AddListener(() =>
                    {
                        level = Int32.Parse(go.name);
                        PlayLevel();
                    });
                    if (Int32.Parse(go.name) < max)
                    {
                        go.transform.GetChild(0).GetComponent<Text>().color = Color.yellow;
                    }
                    else
                    {
                        go.transform.GetChild(0).GetComponent<Text>().color = new Color32(240, 97, 97, 255);
                    }
                }
                else
                {
                    // Locked levels open the unlock dialog instead of starting.
                    go.AddComponent<Button>().onClick.AddListener(() =>
                    {
                        ShowUnlockUI(Int32.Parse(go.name));
                    });
                }
            }
            else
            {
                // With no saved list, only level 1 is playable.
                if (Int32.Parse(go.name) == 1)
                {
                    go.AddComponent<Button>().onClick.AddListener(() =>
                    {
                        level = Int32.Parse(go.name);
                        PlayLevel();
                    });
                    go.transform.GetChild(0).GetComponent<Text>().color = Color.yellow;
                }
                else
                {
                    go.AddComponent<Button>().onClick.AddListener(() =>
                    {
                        ShowUnlockUI(Int32.Parse(go.name));
                    });
                }
            }
        }
    }

    /// <summary>
    /// Expects level to be set already, which the button listeners do. levelData must run before
    /// SpawnHelixes because SpawnHelixes reads leveldata.
    /// </summary>
    void PlayLevel()
    {
        score = 0;
        levelData();
        coinUI.SetActive(false);
        challengeUI.SetActive(false);
        SpawnBall();
        foreach (Transform child in Helixes.transform)
        {
            Destroy(child.gameObject);
        }
        // SpawnHelixes adds to pos in level mode, so it has to start from 0 here.
        pos = 0;
        helixCount = 1;
        nextHelix = 0;
        helixDis = 35f;
        SpawnHelixes();

        StartCoroutine(StartLevel());
        sound.sd.PlayLoginSd();
    }

    IEnumerator StartLevel()
    {
        win = false;
        finished = false;
        scoreText.gameObject.SetActive(true);
        pauseBtn.SetActive(true);
        SetScoreText();
        // The tube and helixes stay still for half a second before play starts.
        yield return new WaitForSeconds(0.5f);
        Helixes.SetActive(true);
        start = true;
        timeSpawn = 36;
    }

    void ShowUnlockUI(int i)
    {
        challengeUI.SetActive(false);
        unlockUI.SetActive(true);
        unlockUI.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = i.ToString("00");
        Button unlockBtn = unlockUI.transform.GetChild(0).GetChild(2).GetComponent<Button>();
        // Clearing the listeners first means that only the level currently shown gets unlocked.
        unlockBtn.onClick.RemoveAllListeners();
        unlockBtn.onClick.AddListener(() =>
        {
            sound.sd.PlayClickSd();
            UnlockLevel(i);
        });
    }

    /// <summary>
    /// Costs 100 coins. Without enough coins, the dialog stays open and nothing is saved.
    /// </summary>
    void UnlockLevel(int i)
    {
        challengeUI.SetActive(false);
        unlockUI.SetActive(true);
        if (coin >= 100)
        {
            sound.sd.PlayCoinSd();
            coin -= 100;
            SetCoinUI();
            PlayerPrefs.SetInt("coin", coin);

            if (PlayerPrefs.HasKey("levels"))
            {
                List<int> levels = PlayerPrefsX.GetIntArray("levels").ToList();
                levels.Add(i);
                PlayerPrefsX.SetIntArray("levels", levels.ToArray());
            }
            else
            {
                // The first unlock saves level 1 together with the new level, so level 1 stays
                // open.
                List<int> levels = new List<int>();
                levels.Add(1);
                levels.Add(i);
                PlayerPrefsX.SetIntArray("levels", levels.ToArray());
            }
            unlockUI.SetActive(false);
            ShowChallengeLevels();
        }

        PlayerPrefs.Save();
    }

    public void CloseUnlockUI()
    {
        sound.sd.PlayClickSd();
        challengeUI.SetActive(true);
        unlockUI.SetActive(false);
    }

    public void CloseChallengeUI()
    {
        sound.sd.PlayClickSd();
        startUI.SetActive(true);
        challengeUI.SetActive(false);
        coinUI.SetActive(true);
        SetCoinUI();
    }

    /// <summary>
    /// Unlocks the next level by appending level + 1. The first completion with no saved list
    /// stores 1 and 2. Repeat completions can append duplicates, which the Contains and Max checks
    /// in SpawnButtons are not affected by.
    /// </summary>
    public void LevelCompleted()
    {
        if (PlayerPrefs.HasKey("levels"))
        {
            List<int> levels = PlayerPrefsX.GetIntArray("levels").ToList();
            levels.Add(level + 1);
            PlayerPrefsX.SetIntArray("levels", levels.ToArray());
        }
        else
        {
            List<int> levels = new List<int>();
            levels.Add(1);
            levels.Add(2);
            PlayerPrefsX.SetIntArray("levels", levels.ToArray());
        }
        StartCoroutine(NextLevel());
    }

    /// <summary>
    /// Waits 1.5 s after the HUD is hidden, then clears the ball and helixes and shows the level
    /// list. Setting start to false stops Update from scrolling.
    /// </summary>
    IEnumerator NextLevel()
    {
        scoreText.gameObject.SetActive(false);
        pauseBtn.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        Destroy(Ball);
        foreach (Transform child in Helixes.transform)
        {
            Destroy(child.gameObject);
        }
        ShowChallengeLevels();
        start = false;
    }

    public void GotoGameUrl()
    {
        Application.OpenURL("");
    }

    //lebel Track
    public void levelTrack()
    {
        switch (level)
        {
            case 20:
                AppsflyerMgr.instance.TrackEvent("level_20", "1");
                Debug.Log(level);
                break;
            case 25:
                AppsflyerMgr.instance.TrackEvent("level_25", "1");
                Debug.Log(level);
                break;
            case 30:
                AppsflyerMgr.instance.TrackEvent("level_30", "1");
                Debug.Log(level);
                break;
            default:
                Debug.Log(level);
                break;
        }
    }


    void levelData()
    {

        // Levels 1 to 13 have 25 helixes, 14 to 28 have 35, and anything else has 55.
        if (level > 0 && level <= 13)
        {
            scoreLevel = 25;
        }
        else if (level > 13 && level <= 28)
        {
            scoreLevel = 35;
        }
        else
        {
            scoreLevel = 55;
        }
        // Indexed by level number, with 40 rows of 5 prefab indices each. Values go up to 23, so
        // HelixPrefabs must hold at least 24 prefabs.
        leveldata = new int[,] {{0,1,2,3,23},
            {5,6,7,8,9},
            {0,1,5,7,9},
            {2,3,4,12,1},
            {0,6,16,16,17},
            { 0,1,2,14,15},
            { 15,16,17,18,19},
            { 0,7,11,13,14 },
            {15,16,15,16,15},
            {13,14,14,13,14},
            {17,18,19,17,19},
            {14,15,14,15,14},
            {19,20,21,22,18},
            {20,21,22,21,20 },
            {10,10,11,11,17 },
            {0,10,11,14,13 },
            {4,12,4,4,12 },
            {2,3,13,14,4 },
            {11,11,11,14,14 },
            {13,13,20,21,22 },
            {15,16,20,21,14 },
            { 10,11,13,14,17 },
            {19,20,19,20,23 },
            {23,23,23,23,22 },
            { 13,14,14,13,18 },
            {11,11,11,11,11 },
            {12,13,14,14,12 },
            {13,14,15,16,17 },
            {21,21,21,21,18 },
            {6,7,8,19,18 },
            { 9,9,10,10,10 },
            {19,19,19,15,15 },
            {15,7,8,9,10 },
            {14,13,20,21,22 },
            {19,19,19,22,22 },
            { 18,18,22,22,22 },
            {16,15,15,16,23 },
            { 21,21,21,21,18},
            {16,16,18,19,19 },
            { 21,23,23,21,23 }
        };
    }

}
