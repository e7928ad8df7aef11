using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Physics 2D/Arc Collider 2D")]
[RequireComponent(typeof(PolygonCollider2D))]
public class ArcCollider2D : MonoBehaviour
{
    [Range(1, 25)] public float radius = 3f;
    [Range(10, 360)] public int totalAngle = 360;
    [Range(0, 360)] public int offsetRotation;
    [Range(10, 90)] public int smoothness = 24;
    private Vector2 origin;
    private Vector2 center;

    /// <summary>
    /// The wedge from offsetRotation over totalAngle degrees; a full circle leaves out the center.
    /// </summary>
    public Vector2[] getPoints(Vector2 off)
    {
        List<Vector2> points = new List<Vector2>();
        origin = transform.localPosition;
        center = origin + off;
        float angle = offsetRotation;

        if (totalAngle % 360 != 0)
            points.Add(center);
        for (int i = 0; i <= smoothness; i++)
        {
            float rad = angle * Mathf.Deg2Rad;
            points.Add(new Vector2(center.x + radius * Mathf.Cos(rad), center.y + radius * Mathf.Sin(rad)));
            angle += totalAngle / (float)smoothness;
        }

        return points.ToArray();
    }
}
