/*
 * Caches GetComponent results per GameObject, keyed by the object's hash code, so objects spawned
 * again skip the lookup. Each key holds an array of the components already requested for that
 * object. A type seen for the first time on a known object is fetched, and the array is rebuilt
 * one entry longer.
 */
using System.Collections.Generic;
using UnityEngine;
public class ComponentPool : MonoBehaviour
{
    private static ComponentPool instance;
    public static ComponentPool Instance
    {
        get
        {
            if(!instance)
            {
                instance = FindObjectOfType(typeof(ComponentPool)) as ComponentPool;
                if(instance == null)
                {
                    Debug.Log("ComponentPool 찾을 수 없음");
                }
            }

            return instance;
        }
    }

    private Dictionary<int, object[]> componentPool = new();
    /// <summary>
    /// Scratch buffer shared by every call; ToArray copies it, so the stored arrays do not share
    /// it.
    /// </summary>
    private List<object> tempList = new();
    private void Awake()
    {
        instance = this;
    }

    public T TryGetComponent<T>(GameObject targetObject)
    {
        // 기존에 가지고 있는 오브젝트라면
        if(componentPool.TryGetValue(targetObject.GetHashCode(), out object[] components))
        {
            foreach(object comp in components)
            {
                // The stored object's runtime type has to equal T exactly. Null entries, left when
                // GetComponent found nothing, never match, so such types are fetched and appended
                // again on later calls.
                if(comp != null && comp.GetType().Equals(typeof(T)))
                {
                    return (T)comp;
                }
            }
            T newComp = targetObject.GetComponent<T>();
            tempList.Clear();
            tempList.AddRange(components);
            tempList.Add(newComp);
            components = tempList.ToArray();
            componentPool[targetObject.GetHashCode()] = components;
            return newComp;
        }
        else
        {
            tempList.Clear();
            T comp = targetObject.GetComponent<T>();
            tempList.Add(comp);
            componentPool.Add(targetObject.GetHashCode(), tempList.ToArray());
            return comp;
        }
    }
}
