/*
 * Runs the game scene's score, coins, pause and game-over flow. Obstacles report hits through
 * UpdateScore, and obstacle contact with the bottom checker calls GameOver. GameOver freezes time
 * and offers one ad-funded continuation with a four-second countdown. When the countdown runs out,
 * or the continuation was already used, the game-over panel appears and the high score is saved.
 * Watching the ad leads AdManager to call ContToPlay, which clears the active obstacles and
 * resumes play.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Fabric.Answers;

public class GameManager : MonoBehaviour
{
    public int coinCount;
    public int currentScore;
    public Text coinText;
    public Text scoreText;


    public Transform coinLerpTransform;

    bool gameOver;

    public GameObject gameOverPanel;
    public GameObject contPanel;

    public bool videoAdWatched;

    public Text gameOverScore;
    public Text gameOverCoin;

    public Image contLerpImage;

    public GameObject tutorialHand;
    public GameObject pausePanel;
    public GameObject particle;

    public Transform p1;
    public Transform p2;

    int gameOverCount;

    public void Awake()

    {
        // Reads the flag that MainSceneManager.Awake sets. It stays false if the main scene has
        // not run in this session.
        if (MainSceneManager.isIPhoneX)
        {
            Camera.main.orthographicSize = 6.09f;
        }
    }

    // Use this for initialization
    void Start ()
    {
        coinCount = PlayerPrefs.GetInt("coinCount", 0);
        coinText.text = coinCount.ToString();

        currentScore = 0;
        scoreText.text = currentScore.ToString();


        // timeScale carries across scene loads, and a game over or pause may have left it at 0.
        Time.timeScale = 1;
	}
	


    public void UpdateCoinCount()
    {
        coinCount++;
        coinText.text = coinCount.ToString();
        // Saving on every pickup means the main scene sees the new total even if the game ends
        // abruptly.
        PlayerPrefs.SetInt("coinCount", coinCount);
    }

    public void AnimateCoin(GameObject coin)
    {
        // Both tweens last one second. The coin goes back to the obstacle pool only when the scale
        // tween finishes.
        coin.transform.DOMove(coinLerpTransform.position, 1);
        coin.transform.DOScale(coinLerpTransform.lossyScale, 1).OnComplete(()=> 
        {      
            ObstacleSpawner.instance.ReParentObstacle(coin);
        });
    }

    public void UpdateScore()
    {
        currentScore++;
        scoreText.text = currentScore.ToString();


    }

    public void GameOver()
    {
        // The flag ensures repeated collisions during the same loss run this block only once.
        if (!gameOver)
        {
            GetComponent<InputController>().enabled = false;
            gameOver = true;
            Time.timeScale = 0;

            if (!videoAdWatched)
            {
                // SetUpdate(true) runs the countdown on unscaled time, because timeScale is 0
                // here.
                contLerpImage.DOFillAmount(0,4).SetUpdate(true).OnComplete(()=> 
                {
                    ShowGameOverPanel();
                });

                contPanel.SetActive(true);
            }
            else
            {
                ShowGameOverPanel();
            }



        }
    }
    
    public void ShowGameOverPanel()
    {
    
        
        Debug.Log(1);
        gameOverScore.text = currentScore.ToString();
        gameOverCoin.text = coinCount.ToString();

        contPanel.SetActive(false);
        gameOverPanel.SetActive(true);


        gameOverCount++;

        // No interstitial is shown for a game that was continued with a rewarded video.
        if (!videoAdWatched)
        {
            AdManager.instance.ShowInterstitialAd();
        }

        int highscore = PlayerPrefs.GetInt("highScore", 0);
        if (currentScore > highscore)
        {
            PlayerPrefs.SetInt("highScore", currentScore);
        }

    }

    public void WatchAdToCont()
    {
        // The countdown is stopped first so the game-over panel cannot appear while the video
        // plays.
        contLerpImage.DOKill();
        AdManager.instance.ShowVideoAd(1);
    }

    public void ContToPlay()
    {
        contPanel.SetActive(false);
        GetComponent<InputController>().enabled = true;


        // The count is taken once and index 0 is read on each pass. The list is emptied only if
        // ReParentObstacle removes each obstacle from activeObstacles.
        int obsCount = ObstacleSpawner.instance.activeObstacles.Count;
        for (int i = 0; i < obsCount; i++)
        {
            ObstacleSpawner.instance.activeObstacles[0].transform.DOKill();
            ObstacleSpawner.instance.ReParentObstacle(ObstacleSpawner.instance.activeObstacles[0]);
        }
        // Marks the single continuation as used, so the next GameOver goes straight to the panel.
        videoAdWatched = true;
        gameOver = false;
        Time.timeScale = 1;
    }

    public void WatchExtraCoinAd()
    {

    }

    public void PlayButtonClicked()
    {
        SceneManager.LoadScene("Main");
    }

    public void Pause()
    {
        Time.timeScale = 0;
        pausePanel.SetActive(true);
        GetComponent<InputController>().enabled = false;
    }

    public void Cont()
    {
        Time.timeScale = 1;
        GetComponent<InputController>().enabled = true;

        pausePanel.SetActive(false);
    }

    public void PlayParticle(Vector2 pos,Color color)
    {
        GameObject p = Instantiate(particle);
        p.transform.position = pos;
        p.GetComponent<ParticleSystem>().startColor = color; 
        p.GetComponent<ParticleSystem>().Play();

    }


    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {

            Application.Quit();
        }
    }

}
