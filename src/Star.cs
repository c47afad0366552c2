using UnityEngine;
using DG.Tweening;
using TMPro;

public class Star : MonoBehaviour
{
    public GameManager gameManager;
    public float hp;

    public TextMeshPro text;

    /// <summary>
    /// Hit like an Obstacle, without score. At hp 1 or below the star is collected once: one coin, and its
    /// root flies to the coin counter and back to the stars pool.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D coll)
    {
        // Already collected and on its way to the counter.
        if (hp <= 1)
        {
            return;
        }

        hp -= BallSpawner.ballDamage;
        if (hp > 1)
        {
            text.text = ((int)hp).ToString();
        }
        else
        {
            // The root's move tween is stopped so it does not pull the star away from the counter.
            transform.parent.parent.DOKill();
            gameManager.UpdateCoinCount();
            gameManager.AnimateCoin(transform.parent.parent.gameObject);
        }
    }
}
