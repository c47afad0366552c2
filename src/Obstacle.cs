/*
 * Handles ball hits on a breakable obstacle. Each hit subtracts the current ball damage and adds a
 * point. The obstacle then either shows its remaining health or returns its parent to the spawner.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class Obstacle : MonoBehaviour
{
    public GameManager gameManager;
    public float hp;

    public TextMeshPro text;
    public void OnCollisionEnter2D(Collision2D coll)
    {
        hp-= BallSpawner.ballDamage;
        gameManager.UpdateScore();
        // Health at or below 1 counts as destroyed. With hp 5 and damage 2, the first hit shows 3
        // and the second removes the obstacle.
        if(hp> 1)
        {
            text.text = ((int)hp).ToString();

            if (!gameObject.transform.parent.GetChild(1).GetComponent<ParticleSystem>().isPlaying)
            {
               gameObject.transform.parent.GetChild(1).GetComponent<ParticleSystem>().Play();
            }
        }
        else
        {
            gameManager.PlayParticle(transform.position, GetComponent<SpriteRenderer>().color);

            // Tweens on the parent are stopped before it goes back to the pool.
            transform.parent.DOKill();
            ObstacleSpawner.instance.ReParentObstacle(gameObject.transform.parent.gameObject);
        }
    }
}
