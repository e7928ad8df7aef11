/*
 * Shows one range indicator at a time under a caster: an ellipse or rectangle scaled from the
 * range, or a cone or trapezoid mesh built in code. Each Draw method first hides all shapes and
 * detaches drawTr, then enables its own shape and parents drawTr to the caster at local zero. The
 * cone and trapezoid share one Mesh that is cleared and rebuilt on every draw.
 */
using UnityEngine;
using Spine.Unity;

public class RangeDraw : MonoBehaviour
{
    public Transform drawTr;
    public GameObject ellipse;
    public GameObject rectangle;
    public GameObject cone;
    public GameObject trapezoid;

    public SpriteRenderer circleRenderer;

    public Transform ellipseTr;
    public SpriteRenderer rectangleRange;
    public Transform rectangleTr;

    Mesh mesh;

    public MeshFilter coneMeshFilter;
    public MeshRenderer coneRenderer;
    public MeshFilter trapezoidMeshFilter;
    public MeshRenderer trapezoidRenderer;
    void Awake()
    {
        mesh = new Mesh();
        // Mesh renderers go on the BattleCharacter sorting layer at order -1, which draws them
        // behind that layer's order-0 renderers.
        coneRenderer.sortingLayerID = SortingLayer.NameToID("BattleCharacter");
        coneRenderer.sortingOrder = -1;

        trapezoidRenderer.sortingLayerID = SortingLayer.NameToID("BattleCharacter");
        trapezoidRenderer.sortingOrder = -1;

    }

    public void DrawEllipse(Transform castTr, float range)
    {
        RangeSetActive(false);
        ellipse.gameObject.SetActive(true);
        drawTr.SetParent(castTr);
        drawTr.localPosition = Vector3.zero;

        // Example: range 5 gives a 10 by 4 ellipse, whose width is the full diameter and whose
        // height is 40% of it.
        float x = range * 2;
        float y = x * 0.4f;
        ellipseTr.localScale = new Vector2(x, y);
    }
    public void DrawRectangle(Transform castTr, float rangeX, float rangeY)
    {
        RangeSetActive(false);
        rectangle.gameObject.SetActive(true);
        drawTr.SetParent(castTr);
        drawTr.localPosition = Vector3.zero;

        // rangeY is doubled and rangeX is used as given, so (3, 2) scales the rectangle to 3 by 4.
        rectangleTr.localScale = new Vector2(rangeX, rangeY * 2);
    }

    public void DrawCone(Transform castTr, float range)
    {
        RangeSetActive(false);
        cone.gameObject.SetActive(true);

        drawTr.SetParent(castTr);
        drawTr.localPosition = Vector3.zero;

        // The cone is a fixed 80° wide and its length equals range. The variable named radius is
        // the 5° angle step. Rotating up about Vector3.back by a gives (sin a, cos a): 50° gives
        // (0.77, 0.64), 90° gives (1, 0) and 130° gives (0.77, -0.64), so the cone opens along +X.
        float fromAngle = 50;
        float toAngle = 130;

        float radius = 5;
        float distance = range;
        var dt = Mathf.Abs(fromAngle - toAngle);
        if (dt > 180)
        {
            if (fromAngle < 180)
            {
                fromAngle += 360;
            }
            if (toAngle < 180)
            {
                toAngle += 360;
            }
        }

        if (fromAngle > toAngle)
        {
            var temp = fromAngle;
            fromAngle = toAngle;
            toAngle = temp;
        }

        // ceil(80 / 5) = 16 segments, which need 18 vertices (the apex plus 17 rim points) and 48
        // triangle indices. Mathf.Min keeps the last rim point at toAngle when the span is not a
        // multiple of the step.
        var startVertexCount = (int)Mathf.Ceil((toAngle - fromAngle) / radius);
        var vertices = new Vector3[startVertexCount + 1 + 1];
        var triangles = new int[startVertexCount * 3];
        vertices[0] = Vector3.zero;
        for (var i = 0; i < startVertexCount + 1; i++)
        {
            var angle = fromAngle + i * radius;
            angle = Mathf.Min(angle, toAngle);
            // The cone is built in the XY plane by rotating about the view axis.
            vertices[1 + i] = Quaternion.AngleAxis(angle, Vector3.back) * Vector3.up * distance;
        }

        for (var i = 0; i < startVertexCount; i++)
        {
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            triangles[i * 3 + 2] = i + 2;
        }

        // Clear comes before the new vertices because the shared mesh may still hold triangles
        // that index a different vertex count.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        coneMeshFilter.mesh = mesh;
    }

    public void DrawTrapezoid(Transform castTr, float range)
    {
        RangeSetActive(false);

        drawTr.SetParent(castTr);
        drawTr.localPosition = Vector3.zero;

        trapezoid.gameObject.SetActive(true);
        // The mesh is four separate triangles of three vertices each, indexed 0 to 11 in order.
        // Together they cover a trapezoid that runs from half-height 1.5 at x 0 to half-height 8
        // at x range: an outer triangle above y 1.5, two triangles filling the band |y| <= 1.5,
        // and an outer triangle below y -1.5.
        Vector3[] vertices = new Vector3[12];
        int[] triangles = new int[12];


        Vector2 startBot = new Vector2(0, 1.5f);
        Vector2 startTop = new Vector2(0, -1.5f);
        Vector2 botCorner = new Vector2(range, 8);
        Vector2 topCorner = new Vector2(range, -8);

        vertices[0] = botCorner;
        vertices[1] = startBot;
        vertices[2] = new Vector2(botCorner.x, startBot.y);

        vertices[3] = startBot;
        vertices[4] = new Vector2(botCorner.x, startBot.y);
        vertices[5] = startTop;

        vertices[6] = startTop;
        vertices[7] = new Vector2(botCorner.x, startBot.y);
        vertices[8] = new Vector2(topCorner.x, startTop.y);

        vertices[9] = startTop;
        vertices[10] = new Vector2(topCorner.x, startTop.y);
        vertices[11] = topCorner;

        for (int i = 0; i < triangles.Length; ++i)
        {
            triangles[i] = i;
        }

        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        trapezoidMeshFilter.mesh = mesh;
    }

    public void RangeSetActive(bool flag)
    {
        // 생성된 곳에 놔두지 않는이상 없어질 수 없음.
        drawTr.SetParent(null);
        ellipse.SetActive(flag);
        rectangle.SetActive(flag);
        cone.gameObject.SetActive(flag);
        trapezoid.gameObject.SetActive(flag);
    }
}
