using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one ObjectPool per prefab and remembers which pool each handed-out copy came from, so
/// copies can be recycled through the static calls instead of being created and destroyed.
/// </summary>
public partial class ObjectPoolManager : MonoBehaviour
{
    private static ObjectPoolManager _instance;

    private Dictionary<GameObject, ObjectPool> poolsByPrefab = new Dictionary<GameObject, ObjectPool>();
    private Dictionary<GameObject, ObjectPool> poolsByInstance = new Dictionary<GameObject, ObjectPool>();
    private HashSet<GameObject> recycled = new HashSet<GameObject>();

    /// <summary>
    /// Lazy singleton: it reuses one in the scene or else creates a GameObject to host it, so it
    /// never returns null.
    /// </summary>
    public static ObjectPoolManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ObjectPoolManager>();
            }
            if (_instance == null)
            {
                GameObject manager = new GameObject("ObjectPoolManager");
                _instance = manager.AddComponent<ObjectPoolManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns a copy of the prefab at the given pose: an inactive copy from the prefab's pool if
    /// there is one, else a new one. A null prefab gives null.
    /// </summary>
    public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (prefab == null)
        {
            return null;
        }
        return Instance.Create(prefab, position, rotation);
    }

    /// <summary>
    /// Deactivates a copy made by CreatePooled and keeps it for reuse. An object that did not come
    /// from a pool is destroyed; one that is already back in its pool is left alone.
    /// </summary>
    public static void DestroyPooled(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        Instance.Recycle(obj);
    }

    private GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        ObjectPool pool;
        if (!poolsByPrefab.TryGetValue(prefab, out pool) || pool == null)
        {
            GameObject poolObject = new GameObject(string.Format("Pool ({0})", prefab.name));
            poolObject.transform.SetParent(transform, false);
            pool = poolObject.AddComponent<ObjectPool>();
            pool.Prefab = prefab;
            poolsByPrefab[prefab] = pool;
        }

        GameObject go = pool.Instantiate(position, rotation);
        if (go != null)
        {
            recycled.Remove(go);
            poolsByInstance[go] = pool;
        }
        return go;
    }

    private void Recycle(GameObject obj)
    {
        if (recycled.Contains(obj))
        {
            // Queuing a copy twice would hand it out twice.
            return;
        }

        ObjectPool pool;
        if (poolsByInstance.TryGetValue(obj, out pool) && pool != null)
        {
            recycled.Add(obj);
            pool.Recycle(obj);
        }
        else
        {
            poolsByInstance.Remove(obj);
            Destroy(obj);
        }
    }

    /// <summary>
    /// Destroys every pool with the inactive copies it holds and forgets all copies handed out.
    /// Copies still in use stay where they are; recycling one later destroys it.
    /// </summary>
    public void Purge()
    {
        foreach (ObjectPool pool in poolsByPrefab.Values)
        {
            if (pool != null)
            {
                Destroy(pool.gameObject);
            }
        }
        poolsByPrefab.Clear();
        poolsByInstance.Clear();
        recycled.Clear();
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
