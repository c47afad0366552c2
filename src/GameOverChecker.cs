/*
 * Ends the game when an obstacle reaches this collider, using that obstacle's own GameManager
 * reference.
 */
using UnityEngine;

public class GameOverChecker : MonoBehaviour
{
    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.GetComponent<Obstacle>())
        {
            coll.gameObject.GetComponent<Obstacle>().gameManager.GameOver();
        }
    }
}
