// Stand-in for NGUI's UICamera (the UI event camera and the objects under the touch) and UIEventListener (delegates fired by UI messages).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The object under the touch; the drop target of a drag when it ends.</summary>
    public static GameObject hoveredObject;
    /// <summary>The object last pressed.</summary>
    public static GameObject selectedObject;

    /// <summary>The Camera of the first enabled UICamera in the scene.</summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in FindObjectsOfType<UICamera>())
                if (c.enabled && c.GetComponent<Camera>() != null) return c.GetComponent<Camera>();
            return null;
        }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

    /// <summary>The listener on go, added when missing.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}
