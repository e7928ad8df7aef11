/*
 * Holds a rectangle in the XY plane, set by center and size, and draws it in the editor as a red
 * outline; the same values give callers vertical bounds. Instance only searches the scene, so it
 * logs and returns null when no object has this component.
 */
using UnityEngine;

public class GameSettingValue : MonoBehaviour
{
    #region Singleton
    private static GameSettingValue instance;
    public static GameSettingValue Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<GameSettingValue>();

                if (!instance)
                {
                    Debug.Log("GameSettingValue 찾을 수 없음");
                }
            }

            return instance;
        }
    }

    public Vector3 center;

    public Vector2 size;
    #endregion

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        // Edges run top-left, top-right, bottom-right, bottom-left and back, all at depth
        // center.z.
        Gizmos.DrawLine(new Vector3(center.x - size.x * 0.5f, center.y + size.y * 0.5f, center.z),
            new Vector3(center.x + size.x * 0.5f, center.y + size.y * 0.5f, center.z));
        Gizmos.DrawLine(new Vector3(center.x + size.x * 0.5f, center.y + size.y * 0.5f, center.z),
            new Vector3(center.x + size.x * 0.5f, center.y - size.y * 0.5f, center.z));
        Gizmos.DrawLine(new Vector3(center.x + size.x * 0.5f, center.y - size.y * 0.5f, center.z),
            new Vector3(center.x - size.x * 0.5f, center.y - size.y * 0.5f, center.z));
        Gizmos.DrawLine(new Vector3(center.x - size.x * 0.5f, center.y - size.y * 0.5f, center.z),
            new Vector3(center.x - size.x * 0.5f, center.y + size.y * 0.5f, center.z));
    }

    public Vector2 ViewRange()
    {
        // x is the lower edge and y the upper; center.y 2 with size.y 6 gives (-1, 5).
        return new Vector2(center.y - size.y * 0.5f, center.y + size.y * 0.5f);
    }

    public Vector3 MinPosition()
    {
        // x is fixed at 0, so only height and depth carry meaning here and in MaxPosition.
        return new Vector3(0, center.y - size.y * 0.5f, center.z);
    }

    public Vector3 MaxPosition()
    {
        return new Vector3(0, center.y + size.y * 0.5f, center.z);
    }
}
