using System.Collections.Generic;
using MonsterLove.Collections;
using UnityEngine;

/// <summary>
/// String-keyed object pool of the battle scene. Each PoolPrefab entry (tag, prefab, size) gets
/// size copies on Awake, kept inactive under this object. SpawnObject hands out a free copy, or
/// makes one more when all are in use, then places and activates it; ReleaseObject deactivates it
/// and returns it to its pool. PeekObject gives the copy the next spawn would hand out, without
/// taking it, so a caller can read its components.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
    [SerializeField]
    private List<PoolPrefab> poolPrefabList = new List<PoolPrefab>();

    private Dictionary<string, GameObject> prefabLookup;
    private Dictionary<string, List<ObjectPoolContainer<GameObject>>> poolLookup;
    private Dictionary<GameObject, ObjectPoolContainer<GameObject>> instanceLookup;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Runs once, on Awake or on the first use if another object asks before that.
    /// </summary>
    private void Init()
    {
        if (poolLookup != null)
            return;

        prefabLookup = new Dictionary<string, GameObject>();
        poolLookup = new Dictionary<string, List<ObjectPoolContainer<GameObject>>>();
        instanceLookup = new Dictionary<GameObject, ObjectPoolContainer<GameObject>>();

        for (int i = 0; i < poolPrefabList.Count; i++)
        {
            PoolPrefab poolPrefab = poolPrefabList[i];
            prefabLookup.Add(poolPrefab.tag, poolPrefab.prefab);
            poolLookup.Add(poolPrefab.tag, new List<ObjectPoolContainer<GameObject>>());
            for (int j = 0; j < poolPrefab.size; j++)
            {
                CreateContainer(poolPrefab.tag);
            }
        }
    }

    /// <summary>
    /// The copy wakes as it is made and then waits inactive until it is spawned.
    /// </summary>
    private ObjectPoolContainer<GameObject> CreateContainer(string key)
    {
        GameObject clone = Instantiate(prefabLookup[key]);
        clone.transform.SetParent(transform);
        clone.SetActive(false);

        ObjectPoolContainer<GameObject> container = new ObjectPoolContainer<GameObject>();
        container.Item = clone;
        poolLookup[key].Add(container);
        instanceLookup.Add(clone, container);
        return container;
    }

    private ObjectPoolContainer<GameObject> GetFreeContainer(string key)
    {
        Init();

        List<ObjectPoolContainer<GameObject>> pool;
        if (key == null || !poolLookup.TryGetValue(key, out pool))
        {
            Debug.LogError("PoolManager: no pool named " + key);
            return null;
        }

        for (int i = 0; i < pool.Count; i++)
        {
            // A copy destroyed along with an object it was moved under leaves its pool.
            if (pool[i].Item == null)
            {
                pool.RemoveAt(i--);
                continue;
            }

            if (!pool[i].Used)
                return pool[i];
        }

        return CreateContainer(key);
    }

    public GameObject spawnObject(string key, Vector3 position, Quaternion rotation)
    {
        ObjectPoolContainer<GameObject> container = GetFreeContainer(key);
        if (container == null)
            return null;

        container.Consume();
        GameObject clone = container.Item;
        // Callers move spawned copies under units and effects, so each spawn starts under the pool.
        clone.transform.SetParent(transform);
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        clone.SetActive(true);
        return clone;
    }

    private void releaseObject(GameObject clone)
    {
        Init();

        ObjectPoolContainer<GameObject> container;
        if (instanceLookup.TryGetValue(clone, out container))
        {
            container.Release();
            clone.SetActive(false);
        }
        else
        {
            Debug.LogWarning("PoolManager: no pool holds " + clone.name);
        }
    }

    private GameObject peekObject(string key)
    {
        ObjectPoolContainer<GameObject> container = GetFreeContainer(key);
        return container == null ? null : container.Item;
    }

    public static GameObject SpawnObject(string key, Vector3 position, Quaternion rotation)
    {
        return Instance.spawnObject(key, position, rotation);
    }

    public static void ReleaseObject(GameObject clone)
    {
        Instance.releaseObject(clone);
    }

    public static GameObject PeekObject(string key)
    {
        return Instance.peekObject(key);
    }
}
