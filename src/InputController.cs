/*
 * Rotates the target object while the mouse button or a touch is held. The turn follows the
 * horizontal drag since the previous frame.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
    public GameObject obj;
    Vector2 startPosition;
    Vector2 currentPos;

    public GameManager mng;

    private void Awake()
    {
        mng = GetComponent<GameManager>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            mng.tutorialHand.SetActive(false);  
            startPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            currentPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 dir = (currentPos - startPosition);
            if (dir != Vector2.zero)
            {
                // Clamping limits each frame's turn to 30 degrees. For example, a 0.5-unit drag to
                // the right gives cdir.x of 0.5 and a 15-degree turn.
                Vector2 cdir = Vector2.ClampMagnitude(dir, 1);

                obj.transform.Rotate(transform.forward, cdir.x * 30);

            }

            // Moving the start point every frame makes the drag a per-frame delta rather than a
            // distance from the press point.
            startPosition = currentPos;
        }
        else if (Input.GetMouseButtonUp(0))
        {        
        }
    }
}
