// Stand-in for NGUI's NGUITools: adding children under a UI parent and switching objects on and off.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Instantiates prefab under parent, named like the prefab (no "(Clone)"), with a reset local transform and the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null) return null;
        GameObject go = parent != null
            ? Object.Instantiate(prefab, parent.transform, false)
            : Object.Instantiate(prefab);
        go.name = prefab.name;
        Reset(go, parent);
        return go;
    }

    /// <summary>Adds an empty child under parent.</summary>
    public static GameObject AddChild(GameObject parent, bool undo)
    {
        GameObject go = new GameObject("GameObject");
        if (parent != null) go.transform.SetParent(parent.transform, false);
        Reset(go, parent);
        return go;
    }

    static void Reset(GameObject go, GameObject parent)
    {
        Transform t = go.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        if (parent != null) go.layer = parent.layer;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }
}
