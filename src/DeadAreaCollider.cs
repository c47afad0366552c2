/*
 * Sends any ball that touches this area back to the spawner's pool.
 */
using UnityEngine;

public class DeadAreaCollider : MonoBehaviour
{
    public BallSpawner ballSpawner;
	public void OnCollisionEnter2D(Collision2D coll)
    {
        ballSpawner.ReParentBall(coll.gameObject);
    }
}
