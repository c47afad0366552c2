using UnityEngine;

/// <summary>
/// Marks an obstacle's root with its pool: 1 to 3 are blocks, 4 is a star.
/// </summary>
public class TypeObstacles : MonoBehaviour
{
    public int type;
}
