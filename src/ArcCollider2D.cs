using UnityEngine;

/// <summary>
/// Holds only fields and no Unity callbacks, so it does nothing by itself.
/// </summary>
public class ArcCollider2D : MonoBehaviour
{
    public float radius;
    /// <summary>
    /// An int, so only whole-number angles can be set here.
    /// </summary>
    public int totalAngle;
    public int offsetRotation;
}
