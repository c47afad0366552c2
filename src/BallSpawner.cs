/*
 * Spawns balls at a fixed interval from a reusable pool and pushes them downward. The children of
 * the balls object form the idle pool, and DeadAreaCollider returns balls to it through
 * ReParentBall. Damage, spawn interval and sprite come from values saved by the main scene's
 * upgrade and ball-selection screens.
 */
using UnityEngine;

public class BallSpawner : MonoBehaviour
{
    public Transform spawnPositionForBall;
    public GameObject prefabBall;
    public GameObject balls;

    public float forceMagnetitude;
    public float spawnDuration;

    float timer;

    /// <summary>
    /// Static so Obstacle can subtract it on every hit without holding a reference to the spawner.
    /// </summary>
    public static float ballDamage;
    int ballCount;

    int ballIndex;
    public SpriteRenderer[] ballSprites;

    // Use this for initialization
    void Start ()
    {
        ballDamage = PlayerPrefs.GetInt("ballLevel", 1);
        ballCount = balls.transform.childCount;

        Debug.Log("ball damage: " + ballDamage);


        // The saved fire-speed level is converted to seconds between balls: the default 10 gives
        // 0.1 s and the lowest level, 2, gives 0.02 s.
        int speedLevel = PlayerPrefs.GetInt("fireSpeed", 10);
        spawnDuration = speedLevel / 100f;

        Debug.Log("spawn duration: " + spawnDuration);

        ballIndex = PlayerPrefs.GetInt("ballIndex", 0);

    }

    // Update is called once per frame
    void Update ()
    {
        timer += Time.deltaTime;

		// The timer is reset to zero rather than reduced by the interval, so at most one ball
		// spawns per frame.
		if(timer > spawnDuration)
        {
            timer = 0;
            SpawnBall();
        }
        

	}


    void SpawnBall()
    {
        // When the pool is empty, a new inactive ball is added as a child so that GetChild(0)
        // below has something to take.
        if (balls.transform.childCount == 0)
        {
            GameObject b = Instantiate(prefabBall, balls.transform);
            b.SetActive(false);
            ballCount++;
        }

        GameObject ball = balls.transform.GetChild(0).gameObject;
       
        ball.GetComponent<SpriteRenderer>().sprite = ballSprites[ballIndex].sprite;

        ball.transform.position = spawnPositionForBall.position;
        // Detaching takes the ball out of the pool, so the next spawn picks a different child.
        ball.transform.parent = null;
        ball.SetActive(true);
        ball.GetComponent<Rigidbody2D>().AddForce(Vector2.down * forceMagnetitude);

    }

    public void ReParentBall(GameObject ball)
    {
        ball.SetActive(false);
        ball.GetComponent<Rigidbody2D>().Sleep();
        ball.transform.parent = balls.transform;
    }
}
