/*
 * Keeps a timed stream of falling obstacles and stars coming down two lanes, drawing them from
 * pools held as the children of four container objects. Update tries a spawn in each lane every
 * spawnDuration seconds and, every 20 seconds, raises the ceiling on random hit points.
 * SpawnObstacle takes a pooled object, detaches it, gives it hit points, a label and the game
 * manager, then tweens it down over 40 seconds. A star that finishes its fall goes back to its
 * pool through ReParentObstacle, while any other obstacle that finishes its fall calls GameOver.
 * activeObstacles lists the objects currently out of their pools.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObstacleSpawner : MonoBehaviour
{
    public static ObstacleSpawner instance;
    
    [Header("Obstacle Spawn Options")] public float minHP;
    public float maxHP;
    public float limitHP;
    public float spawnDuration;
    private float timer;
    private float globalTimer;
    public int spawnLuck;

    [Header("Areas")] 
    public GameObject stars;
    public GameObject obstacle1;
    public GameObject obstacle2;
    public GameObject obstacle3;
    public GameObject obstacle4;
    public Transform s1;
    public Transform s2;
    public Transform e1;
    public Transform e2;
    
    [Header("Obstacle Colors")] public Color[] colors;
    private Color col;
    private int randomInt;
    
    [Header("GameManager")] public GameManager gameManager;
    
    public List<GameObject> activeObstacles;
    private void Awake()
    {
        // The starting HP ceiling grows with the saved ball level, which defaults to 1: level 3
        // gives maxHP = 35 * 3 = 105.
        int ballLevel = PlayerPrefs.GetInt("ballLevel", 1);
        instance = this;
        minHP = 10f;
        maxHP = 35f * ballLevel;
        limitHP = 999999f;
        activeObstacles = new List<GameObject>();
    }

    private void Update()
    {
        timer += Time.deltaTime;
        globalTimer += Time.deltaTime;
        // Both lanes share one timer, so they roll at the same moments, but each one rolls its own
        // spawn chance.
        if (timer > spawnDuration)
        {
            timer = 0;
            SpawnObstacle(s1.position, e1.position);
            SpawnObstacle(s2.position, e2.position);
        }

        // Every 20 seconds maxHP grows by 20, so later obstacles can roll higher hit points.
        if (globalTimer > 20 && maxHP < limitHP)
        {
            globalTimer = 0;
            maxHP += 20;
        }
    }
    
    private bool ShouldSpawn()
    {
        // The integer Range excludes its maximum, so it draws 0 to 94: with spawnLuck 47, 48 of
        // the 95 values pass.
        if (UnityEngine.Random.Range(0, 95) <= spawnLuck)
            return true;
        else
            return false;
    }
    
    private void SpawnObstacle(Vector2 startPos, Vector2 endPos)
    {
        if (!ShouldSpawn())
            return;
        
        GameObject obstacleToSpawn = GetObstacle();
        if (obstacleToSpawn == null)
            return;
        
        activeObstacles.Add(obstacleToSpawn);
        
        // Clearing the parent takes the object out of its pool container, so the next GetChild(0)
        // on that pool returns a different object.
        obstacleToSpawn.transform.position = startPos;
        obstacleToSpawn.transform.parent = null;
        obstacleToSpawn.SetActive(true);
        
        
        // The float Range can return either bound, and the label truncates: 23.8 hit points shows
        // as "23".
        float randomHP = UnityEngine.Random.Range(minHP, maxHP);
        
        if (obstacleToSpawn.GetComponent<TypeObstacles>().type == 4) // yildizsa
        {
            obstacleToSpawn.transform.localScale = Vector3.one;
            // A pooled star still spins from its last spawn, so that loop is killed first.
            obstacleToSpawn.transform.GetChild(0).GetChild(1).DOKill();
            obstacleToSpawn.transform.GetChild(0).GetChild(1).DORotate(Vector3.forward, 0.1f).SetLoops(-1, LoopType.Incremental);
            obstacleToSpawn.transform.GetChild(0).GetChild(1).GetComponent<Star>().hp = randomHP;
            obstacleToSpawn.transform.GetChild(0).GetChild(1).GetComponent<Star>().text.text = ((int)randomHP).ToString();
            obstacleToSpawn.transform.GetChild(0).GetChild(1).GetComponent<Star>().gameManager = gameManager;
            // The star is handed back to its pool only after the full 40-second fall completes.
            obstacleToSpawn.transform.DOMoveY(endPos.y, 40, false).SetEase(Ease.Linear).OnComplete(() => ReParentObstacle(obstacleToSpawn));
        }
        else // engel ise
        {
            col = colors[UnityEngine.Random.Range(0, colors.Length)];
            obstacleToSpawn.transform.GetChild(0).GetComponent<SpriteRenderer>().color = col;
            obstacleToSpawn.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = col;
                    
            obstacleToSpawn.transform.GetChild(0).GetComponent<Obstacle>().hp = randomHP;
            obstacleToSpawn.transform.GetChild(0).GetComponent<Obstacle>().text.text = ((int)randomHP).ToString();
            obstacleToSpawn.transform.GetChild(0).GetComponent<Obstacle>().gameManager = gameManager;

            obstacleToSpawn.transform.DOMoveY(endPos.y, 40, false).SetEase(Ease.Linear).OnComplete(() => gameManager.GameOver());
            
        }

        

    }

    /// <summary>
    /// The roll picks the pool from 0 to 100: for example, 60 passes the first two checks and lands
    /// on obstacle3.
    /// </summary>
    private GameObject GetObstacle()
    {
        randomInt = UnityEngine.Random.Range(0, 101);
        if (randomInt <= 25) // 25% 
        {
            // An empty pool returns null rather than trying another pool, so that roll spawns
            // nothing.
            if (obstacle1.transform.childCount > 0)
                return obstacle1.transform.GetChild(0).gameObject;
            else
                return null;
        }
        if (randomInt <= 50) // 25%
        {
            if (obstacle2.transform.childCount > 0)
                return obstacle2.transform.GetChild(0).gameObject;
            else
                return null;
        }
        if (randomInt <= 85) // 35%
        {
            if (obstacle3.transform.childCount > 0)
                return obstacle3.transform.GetChild(0).gameObject;
            else
                return null;
        }
        if (randomInt <= 101) // 15 % 
        {
            if (stars.transform.childCount > 0)
                return stars.transform.GetChild(0).gameObject;
            else
                return null;
        }

        return null;
    }
    
    /// <summary>
    /// Returns a finished object to the container that matches its type, hides it and drops it from
    /// activeObstacles. A type outside 1 to 4 leaves the parent unchanged but still hides the
    /// object and drops it from the list.
    /// </summary>
    public void ReParentObstacle(GameObject obstacle)
    {
        int type = obstacle.transform.GetComponent<TypeObstacles>().type;
        if (type == 1)
        {
            obstacle.transform.parent = obstacle1.transform;
        }
        else if (type == 2)
        {
            obstacle.transform.parent = obstacle2.transform;
        }
        else if (type == 3)
        {
            obstacle.transform.parent = obstacle3.transform;
        }
        else if (type == 4)
        {
            obstacle.transform.parent = stars.transform;
        }
        obstacle.SetActive(false);
        activeObstacles.Remove(obstacle);
    }
}
