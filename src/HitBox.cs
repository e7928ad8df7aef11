using UnityEngine;

/// <summary>
/// An axis-aligned box around the transform plus an offset. Sizes are full widths that are halved
/// in Awake.
/// </summary>
public class HitBox : MonoBehaviour
{
    public Transform myTr;
    public Vector2 centerOffset;
    public float rangeX;
    public float rangeY;
    float halfRangeX;
    float halfRangeY;

    // Center의 위치를 return한다. Entity의 hitBox->Center->MinX,MaxX MinY..등 의 처리를 통해 최종적인 hitbox 좌표를 처리한다.
    public Vector2 Center
    {
        get
        {
            return new Vector2(myTr.position.x, myTr.position.y) + centerOffset;
        }
    }

    // 오브젝트의 피벗을 return
    public Vector2 Pivot
    {
        get
        {
            return myTr.position;
        }
    }

    // 오브젝트 피벗의 y좌표를 최하단으로한다.
    public Vector2 BottomPivot
    {
        get
        {
            return new Vector2(myTr.position.x, MinY);
        }
    }

    // center의 MinX에 hitbox의 크기의 절반을 뺀 value를 return
    public float MinX
    {
        get
        {
            return Center.x - halfRangeX;
        }
    }

    // center의 MaxX에 hitbox의 크기의 절반을 더한 value를 return
    public float MaxX
    {
        get
        {
            return Center.x + halfRangeX;
        }
    }

    // center의 MinY에 hitbox의 크기의 절반을 뺀 value를 return
    public float MinY
    {
        get
        {
            return Center.y - halfRangeY;
        }
    }

    // center의 MaxY에 hitbox의 크기의 절반을 더한 value를 return
    public float MaxY
    {
        get
        {
            return Center.y + halfRangeY;
        }
    }

    // hitbox 범위 안의 임의 좌표 return
    public Vector2 RandomHitPos
    {
        get
        {
            float x = Random.Range(MinX, MaxX);
            float y = Random.Range(MinY, MaxY);
            return new Vector2(x, y);
        }
    }

    /// <summary>
    /// Returns the half sizes, not the full sizes.
    /// </summary>
    public Vector2 HitSize
    {
        get
        {
            return new Vector2(halfRangeX, halfRangeY);
        }
    }

    private void Awake()
    {
        myTr = transform;
        // Half ranges are cached once, so later changes to rangeX or rangeY are not picked up.
        halfRangeX = rangeX / 2;
        halfRangeY = rangeY / 2;
    }
}
