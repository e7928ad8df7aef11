using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Physics 2D/Detect Collider 2D")]
[RequireComponent(typeof(PolygonCollider2D))]
public class DetectCollider2D : MonoBehaviour
{
    private Vector2 origin;
    private Vector2 center;
    private int offsetRotation;

    public ColliderType colliderType;

    private List<Vector2> points = new List<Vector2>();
    private PolygonCollider2D polygonCollider;
    private int smoothness = 20;

    public Transform originTr;

    [SerializeField, Range(1f, 50f)]
    private float radiusX;

    [SerializeField, Range(1f, 50f)]
    private float radiusY;

    [SerializeField, Range(10f, 360f)]
    private int totalAngle;

    private bool flipX = false;

    public float RadiusX => radiusX;

    public float RadiusY => radiusY;

    void Awake()
    {
        polygonCollider = GetComponent<PolygonCollider2D>();
        originTr = transform;
    }

    public Collider2D Collider
    {
        get
        {
            return polygonCollider;
        }
    }

    public Vector2 Origin
    {
        get
        {
            return originTr.position;
        }
    }

    /// <summary>
    /// Sized for the longest outline: a cone's 21 arc points plus two center points make 23. Every
    /// call returns this same array.
    /// </summary>
    private Vector2[] pointArray = new Vector2[23];

    public Vector2[] getPoints(Vector2 off)
    {
        points.Clear();
        origin = transform.localPosition;
        center = origin + off;
        float angle = 0;

        if (colliderType == ColliderType.Circle || colliderType == ColliderType.Ellipse)
        {
            // This radiusY is 0.3 of radiusX, e.g. half-axes 10 and 3; 21 points at 18° steps, the
            // last repeating the first. SetEllipse draws the same outline.
            float radiusY = radiusX * 0.3f;
            for (int i = 0; i <= smoothness; i++)
            {
                float rad = angle * Mathf.Deg2Rad;
                float x = center.x + radiusX * Mathf.Cos(rad) * 1f - radiusY * Mathf.Sin(rad) * 0f;
                float y = center.y + radiusX * Mathf.Cos(rad) * 0f - radiusY * Mathf.Sin(rad) * 1f;
                points.Add(new Vector2(x, y));
                angle += 360f / smoothness;
            }
        }
        else if (colliderType == ColliderType.Cone)
        {
            // The arc is centred on +x, or -x when flipped: totalAngle 40 sweeps 340° to 380°, or
            // 160° to 200°.
            angle = flipX ? 180 - totalAngle * 0.5f : 360 - totalAngle * 0.5f;
            // At a full 360° the center is left out, giving a closed ring instead of a wedge.
            if (totalAngle % 360 != 0)
            {
                points.Add(center);
            }
            for (int i = 0; i <= smoothness; i++)
            {
                float x = center.x + radiusX * Mathf.Cos((angle) * Mathf.Deg2Rad);
                float y = center.y + radiusX * Mathf.Sin((angle) * Mathf.Deg2Rad);
                points.Add(new Vector2(x, y));
                angle += totalAngle / (float)smoothness;
            }
            if (totalAngle % 360 != 0)
            {
                points.Add(center);
            }
        }
        else if(colliderType == ColliderType.Trapzoid)
        {
            // Fixed local points, ignoring center and offset: 3 units tall at x 0, 16 units tall
            // at x = radiusX.
            points.Add(new Vector2(0f, 1.5f));
            points.Add(new Vector2(0f, -1.5f));
            points.Add(new Vector2(flipX ? -radiusX : radiusX, -8f));
            points.Add(new Vector2(flipX ? -radiusX : radiusX, 8f));
            points.Add(new Vector2(0f, 1.5f));
        }
        else if (colliderType == ColliderType.Rectangle)
        {
            points.Add(new Vector2(0f, radiusY));
            points.Add(new Vector2(0f, -radiusY));
            points.Add(new Vector2(flipX ? -radiusX : radiusX, -radiusY));
            points.Add(new Vector2(flipX ? -radiusX : radiusX, radiusY));
            points.Add(new Vector2(0f, radiusY));
        }

        for (int i = 0; i < pointArray.Length; i++)
        {
            if (i <= points.Count - 1)
            {
                pointArray[i] = points[i];
            }
            else
            {
                // 포인트가 23개 이하일 경우 0, 0 데이터로 고정
                pointArray[i] = Vector2.zero;
            }
        }

        return pointArray;
    }

    public void SetRange(float radius)
    {
        switch (colliderType)
        {
            case ColliderType.Circle:
                break;
            case ColliderType.Ellipse:
                SetEllipse(radius);
                break;
            case ColliderType.Trapzoid:
                SetTrapezoid(radius);
                break;
            case ColliderType.Cone:
                // Cones set through here always get a 40° spread.
                SetCone(radius, 40);
                break;
            default:
                break;
        }
    }

    public void SetEllipse(float radius)
    {
        colliderType = ColliderType.Ellipse;
        radiusX = radius;
        polygonCollider.points = getPoints(polygonCollider.offset);
    }

    public void SetCone(float radius, int angle)
    {
        colliderType = ColliderType.Cone;
        radiusX = radius;
        totalAngle = angle;
        polygonCollider.points = getPoints(polygonCollider.offset);
    }

    public void SetTrapezoid(float radius)
    {
        colliderType = ColliderType.Trapzoid;
        radiusX = radius;
        polygonCollider.points = getPoints(polygonCollider.offset);
    }

    /// <summary>
    /// Rebuilds the outline for the current type; Awake must have cached the collider first.
    /// </summary>
    public void FlipX(bool isFlip)
    {
        flipX = isFlip;
        polygonCollider.points = getPoints(polygonCollider.offset);
    }
}
