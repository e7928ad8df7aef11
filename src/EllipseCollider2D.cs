using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Physics 2D/Ellipse Collider 2D")]
[RequireComponent(typeof(PolygonCollider2D))]
public class EllipseCollider2D : MonoBehaviour
{
    [Range(0, 180)] public int rotation;
    [Range(1, 25)] public float radiusX = 1f;
    [Range(1, 25)] public float radiusY = 2f;
    [Range(10, 90)] public int smoothness = 30;
    private Vector2 origin;
    private Vector2 center;

    public Vector2[] getPoints(Vector2 off)
    {
        List<Vector2> points = new List<Vector2>();
        origin = Vector2.zero;
        center = origin + off;
        float angle = 0;

        float rot = rotation * Mathf.Deg2Rad;
        for (int i = 0; i <= smoothness; i++)
        {
            float rad = angle * Mathf.Deg2Rad;
            float x = center.x + radiusX * Mathf.Cos(rad) * Mathf.Cos(rot) - radiusY * Mathf.Sin(rad) * Mathf.Sin(rot);
            float y = center.y - radiusX * Mathf.Cos(rad) * Mathf.Sin(rot) - radiusY * Mathf.Sin(rad) * Mathf.Cos(rot);
            points.Add(new Vector2(x, y));
            angle += 360f / smoothness;
        }

        return points.ToArray();
    }
}
