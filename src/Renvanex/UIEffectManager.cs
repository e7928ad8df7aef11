/*
 * Pools effect objects by name. GetEffect reuses a queued object or instantiates the Resources
 * prefab Effect/<name> under the manager. ReturnEffect deactivates an object, parents it to the
 * manager and queues it under its GameObject name. The manager is a lazily created singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class UIEffectManager : MonoBehaviour
    {
        static UIEffectManager instance;
        Dictionary<string, Queue<GameObject>> effectDictionary = new Dictionary<string, Queue<GameObject>>();

        public static UIEffectManager Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject MiniMap = new GameObject { name = "UIEffectManager" };
                    instance = MiniMap.AddComponent<UIEffectManager>();
                    // Keeping the manager through scene loads also keeps its pooled child effects.
                    DontDestroyOnLoad(MiniMap);
                    if (!instance)
                    {
                        Debug.Log("UIEffectManager 찾을 수 없음");
                    }
                }
                return instance;
            }
        }

        public GameObject GetEffect(string effectName)
        {
            if (!effectDictionary.ContainsKey(effectName))
            {
                effectDictionary.Add(effectName, new Queue<GameObject>());
            }

            GameObject effectObject;

            // A reused object keeps its parent and position from ReturnEffect, so callers reparent
            // and place it, as RoomManager does.
            if (effectDictionary[effectName].Count > 0)
            {
                effectObject = effectDictionary[effectName].Dequeue();
                effectObject.SetActive(true);
            }
            else
            {
                effectObject = NGUITools.AddChild(gameObject, Resources.Load("Effect/" + effectName) as GameObject).gameObject;
            }
            return effectObject;
        }

        public void ReturnEffect(GameObject effectGameObejct)
        {
            if (effectGameObejct != null)
            {
                effectGameObejct.gameObject.SetActive(false);
                effectGameObejct.transform.SetParent(transform);
                // The pool key is the object's current name, so it must match a key GetEffect
                // added, such as roomUpgradeEffect, or the indexer throws KeyNotFoundException. A
                // null argument is ignored.
                effectDictionary[effectGameObejct.name].Enqueue(effectGameObejct);
            }
        }
    }
}
