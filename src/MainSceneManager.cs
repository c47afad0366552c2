/*
 * Drives the main menu. It loads saved coins, high score, upgrade levels and ball choice from
 * PlayerPrefs. The player can spend coins on ball damage, fire speed and new ball skins, and can
 * earn coins from a daily rewarded video and a one-time share. Each purchase writes the coin total
 * and new level back to PlayerPrefs, where the game scene's BallSpawner and GameManager read them.
 * The daily bonus starts in OnDailyBonusButtonClicked, passes through AdManager, and ends in
 * GetTheDailyBonus when the reward event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;
using Facebook.Unity;


public class MainSceneManager : MonoBehaviour
{
    public int ballLevel;
    public int fireSpeedLevel;

    public GameObject ballLevelButton;
    public GameObject fireSpeedButton;
    public GameObject facebookButton;

    public Text costTextBallLevel;
    public Text costTextFireSpeedLevel;
    public Text nextBallLevelText;
    public Text nextFireSpeedLevelText;
    public Text currentBallLevelText;
    public Text currentFireSpeedLevelText;
    public Text coinText;
    public Text highscoreText;

    /// <summary>
    /// Ball damage rises from 1 up to its cap of 10, while fire speed falls from 10 down to its cap
    /// of 2. The two limits work in opposite directions.
    /// </summary>
    int ballLevelLimit = 10;
    int fireSpeedLimit = 2;

    int coinCount;
    int highscore;

    int costOfNewLevelForBallLevel;
    int costOfNewLevelForFireSpeed;

    public GameObject dailyBonusButton;
    public GameObject dailyBonusButtonImage;

    public Image ballImage;
    public GameObject[] balls;
    public int[] ballCosts;

    int ballIndex;
    public GameObject playButton;
    public GameObject buyButton;
    public Text costText;

    /// <summary>
    /// Static so the game scene's GameManager can still read it after this scene unloads. It is set
    /// only when the screen is exactly 1125 by 2436 pixels.
    /// </summary>
    public static bool isIPhoneX;
    // Use this for initialization
    void Awake()
    {
        if(Screen.width == 1125 && Screen.height == 2436)
        {
            isIPhoneX = true;
        }
        else
        {
            isIPhoneX = false;
        }
        coinCount = PlayerPrefs.GetInt("coinCount", 0);
        coinText.text = coinCount.ToString();

        highscore = PlayerPrefs.GetInt("highScore", 0);
        highscoreText.text = highscore.ToString();

        ballLevel = PlayerPrefs.GetInt("ballLevel", 1);
        // The default of 10 matches BallSpawner's default, giving a 0.1 s spawn interval.
        fireSpeedLevel = PlayerPrefs.GetInt("fireSpeed", 10);


        currentBallLevelText.text = ballLevel.ToString();
        // The level is shown divided by ten, so 10 appears as 1 and each upgrade lowers the shown
        // value by 0.1.
        currentFireSpeedLevelText.text = (fireSpeedLevel / 10f).ToString();


        // At the cap the button is hidden and no cost is computed, so the cost field stays at 0.
        if (ballLevel == ballLevelLimit)
        {
            ballLevelButton.SetActive(false);
        }
        else
        {
            // The cost grows linearly: level 1 costs 50 to reach level 2, and level 9 costs 450 to
            // reach the cap.
            costOfNewLevelForBallLevel = ballLevel * 50;
            costTextBallLevel.text = costOfNewLevelForBallLevel.ToString();

            nextBallLevelText.text = (ballLevel+1).ToString();
        }

        if (fireSpeedLevel == fireSpeedLimit)
        {
            fireSpeedButton.SetActive(false);
        }
        else
        {
            // This cost shrinks with each upgrade because the level counts down: 500 at level 10,
            // 150 at level 3.
            costOfNewLevelForFireSpeed = fireSpeedLevel * 50;
            costTextFireSpeedLevel.text = costOfNewLevelForFireSpeed.ToString();

            nextFireSpeedLevelText.text = ((fireSpeedLevel - 1) / 10f).ToString();
        }




        // The first ball is marked unlocked on every launch so a usable default always exists.
        PlayerPrefs.SetInt("ball0", 1);
  
        // BallSpawner also reads the saved index to pick from its ballSprites, so both arrays must
        // list the balls in the same order.
        ballIndex = PlayerPrefs.GetInt("ballIndex", 0);
        ballImage.sprite = balls[ballIndex].GetComponent<Image>().sprite;

        int facebookSharedStatus = PlayerPrefs.GetInt("facebookShared", 0);
        if (facebookSharedStatus == 0)
        {
            facebookButton.SetActive(true);
            // SetLoops(-1) repeats the shake without end.
            facebookButton.transform.DOShakeRotation(0.5f, Vector3.one * 2, 10, 90, true).SetLoops(-1);
        }
        else
        {
            facebookButton.SetActive(false);
        }


    }

    void Start()
    {
        CheckDailyBonus();
    }


    /// <summary>
    /// Moves to the next ball, wrapping from the last to the first. The choice is saved only when
    /// the ball is unlocked. Browsing a locked ball leaves the saved ball unchanged and shows the
    /// buy button with its price instead.
    /// </summary>
    public void NextBall()
    {
        if(ballIndex == balls.Length-1)
        {
            ballIndex = 0;
        }
        else
        {
            ballIndex++;
        }




        if (IsBallUnlocked(ballIndex))
        {
            PlayerPrefs.SetInt("ballIndex", ballIndex);
            playButton.SetActive(true);
            buyButton.SetActive(false);
        }
        else
        {
            costText.text = ballCosts[ballIndex].ToString();
            playButton.SetActive(false);
            buyButton.SetActive(true);
        }

        ballImage.sprite = balls[ballIndex].GetComponent<Image>().sprite;



    }

  


    /// <summary>
    /// Works like NextBall in the opposite direction, wrapping from the first ball to the last.
    /// </summary>
    public void PrevBall()
    {

        if (ballIndex == 0)
        {
            ballIndex = balls.Length - 1;
        }
        else
        {
            ballIndex--;
        }



        if (IsBallUnlocked(ballIndex))
        {
            PlayerPrefs.SetInt("ballIndex", ballIndex);
            playButton.SetActive(true);
            buyButton.SetActive(false);
        }
        else
        {
            costText.text = ballCosts[ballIndex].ToString();
            playButton.SetActive(false);
            buyButton.SetActive(true);
        }

        ballImage.sprite = balls[ballIndex].GetComponent<Image>().sprite;
    }

    /// <summary>
    /// A ball counts as unlocked when its "ball" plus index key holds a non-zero value. Missing
    /// keys read as 0, so balls that were never bought are locked.
    /// </summary>
    public bool IsBallUnlocked(int ballIndex)
    {
        if (PlayerPrefs.GetInt("ball"+ballIndex) == 0)
            return false;
        else
            return true;
    }

    public void BuyBall()
    {
        // With too few coins, nothing happens and no message is shown.
        if (coinCount >= ballCosts[ballIndex])
        {
            coinCount -= ballCosts[ballIndex];
            coinText.text = coinCount.ToString();
            PlayerPrefs.SetInt("coinCount", coinCount);
            PlayerPrefs.SetInt("ball" + ballIndex, 1);
            playButton.SetActive(true);
            buyButton.SetActive(false);


            PlayerPrefs.SetInt("ballIndex", ballIndex);
        }
        else
        {

        }


    }

    public void UpgradeBallDamage()
    {
        // Coins are deducted and saved and the level is raised before the next cost is computed
        // from the new level.
        if (coinCount >= costOfNewLevelForBallLevel)
        {
            coinCount -= costOfNewLevelForBallLevel;
            coinText.text = coinCount.ToString();
            PlayerPrefs.SetInt("coinCount", coinCount);
            ballLevel++;
            PlayerPrefs.SetInt("ballLevel", ballLevel);


            currentBallLevelText.text = ballLevel.ToString();

            if (ballLevel == ballLevelLimit)
            {
                ballLevelButton.SetActive(false);             
            }
            else
            {
                costOfNewLevelForBallLevel = ballLevel * 50;
                costTextBallLevel.text = costOfNewLevelForBallLevel.ToString();

                nextBallLevelText.text = (ballLevel + 1).ToString();
            }

            // Writes all PlayerPrefs changes to disk, including the coin total set above.
            PlayerPrefs.Save();

        }
        else
        {
            Debug.Log(1);
        }
    }

    public void UpgradeFireTime()
    {
        if (coinCount >= costOfNewLevelForFireSpeed)
        {
            coinCount -= costOfNewLevelForFireSpeed;
            coinText.text = coinCount.ToString();
            PlayerPrefs.SetInt("coinCount", coinCount);
            // A lower fire-speed level means a shorter spawn interval in BallSpawner, so an
            // upgrade decrements it.
            fireSpeedLevel--;
            PlayerPrefs.SetInt("fireSpeed", fireSpeedLevel);



            currentFireSpeedLevelText.text = (fireSpeedLevel / 10f).ToString();

            if (fireSpeedLevel == fireSpeedLimit)
            {
                fireSpeedButton.SetActive(false);
            }
            else
            {
                costOfNewLevelForFireSpeed = fireSpeedLevel * 50;
                costTextFireSpeedLevel.text = costOfNewLevelForFireSpeed.ToString();

                nextFireSpeedLevelText.text = ((fireSpeedLevel - 1) / 10f).ToString();
            }
            
            PlayerPrefs.Save();
        }
        else
        {

        }
    }

    /// <summary>
    /// Shows the bonus button in two cases: at least one whole day has passed since the bonus was
    /// last taken, or the bonus has not yet been taken in the current window.
    /// </summary>
    public void CheckDailyBonus()
    {
        if (!PlayerPrefs.HasKey("videoBonusTakenDate"))
        {
            // On the first run the saved date is set to one day ago, so the difference below is at
            // least 1 and the bonus is offered immediately.
            PlayerPrefs.SetString("videoBonusTakenDate", System.DateTime.Now.AddDays(-1).ToString());
        }

        DateTime currentDate = System.DateTime.Now;
        var savedDate = PlayerPrefs.GetString("videoBonusTakenDate", System.DateTime.Now.ToString());
        DateTime oldDate = Convert.ToDateTime(savedDate);
        // TotalDays is truncated, so 23 hours gives 0 and 25 hours gives 1.
        int diffInDays = (int)currentDate.Subtract(oldDate).TotalDays;

        if (diffInDays > 0)
        {
            // A new day clears the taken flag. If the app restarts before the video is watched,
            // the else branch still offers the bonus.
            PlayerPrefs.SetInt("dailyBonusTaken", 0);
            dailyBonusButton.SetActive(true);
            dailyBonusButtonImage.transform.DOShakeRotation(0.5f, Vector3.one * 10, 10, 90, true).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            int dailyBonusTaken = PlayerPrefs.GetInt("dailyBonusTaken", 0);
            if(dailyBonusTaken == 0)
            {
                dailyBonusButton.SetActive(true);
                dailyBonusButtonImage.transform.DOShakeRotation(0.5f, Vector3.one * 10, 10, 90, true).SetLoops(-1, LoopType.Yoyo);
            }
    
        }
    }

    /// <summary>
    /// The reward arrives later through AdManager's reward handler, which calls GetTheDailyBonus on
    /// the Managers object.
    /// </summary>
    public void OnDailyBonusButtonClicked()
    {
        AdManager.instance.ShowVideoAd(0);
    }

    public void GetTheDailyBonus()
    {
        // Storing the current time starts a new full-day wait before CheckDailyBonus offers the
        // bonus again.
        PlayerPrefs.SetString("videoBonusTakenDate", System.DateTime.Now.ToString());
        PlayerPrefs.SetInt("dailyBonusTaken", 1);
        coinCount+=20;
        coinText.text = coinCount.ToString();
        PlayerPrefs.SetInt("coinCount", coinCount);
        dailyBonusButton.SetActive(false);
    }

    public void FacebookShareCompleted()
    {
        // The saved flag hides the share button on later launches, so this 200-coin reward is
        // granted once.
        PlayerPrefs.SetInt("facebookShared", 1);
        facebookButton.SetActive(false);
        coinCount += 200;
        coinText.text = coinCount.ToString();
        PlayerPrefs.SetInt("coinCount", coinCount);
    }

    public void PlayGame()
    {
        SceneManager.LoadScene("Game");
    }


    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            
            Application.Quit();
        }
    }
}
