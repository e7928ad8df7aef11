/*
 * Serializable 2D point with a canMove flag, which the constructor sets to true.
 */
using UnityEngine;

/// <summary>
/// 범위 오브젝트.
/// </summary>
[System.Serializable]
public struct BounderyPoint
{
    public Vector2 point;
    public bool canMove;

    public BounderyPoint(Vector2 point)
    {
        this.point = point;
        canMove = true;
    }
}
