/*
 * Reuses GameObjects made from Prefab. Instantiate takes the oldest queued object when one is
 * waiting and otherwise creates a new one; Recycle deactivates an object, parents it under the
 * pool and queues it. Awake must run before any other member, because it creates the queue.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An object pool that recycles instances of a prefab.
/// </summary>
public partial class ObjectPool : MonoBehaviour
{
    private System.Collections.Generic.Queue<GameObject> pool;
    private GameObject prefab;

    public GameObject Prefab
    {
        get
        {
            return prefab;
        }
        set
        {
            prefab = value;
        }
    }

    public int Count
    {
        get
        {
            return pool.Count;
        }
    }

    public void Awake()
    {
        pool = new Queue<GameObject>();
    }

    public GameObject Instantiate(Vector3 position, Quaternion rotation)
    {
        GameObject go;
        // An empty pool falls back to a fresh copy of the prefab, so the pool never refuses a
        // request.
        if (pool.Count < 1)
        {
            go = Object.Instantiate(prefab, position, rotation) as GameObject;
        }
        else
        {
            go = pool.Dequeue();
            go.transform.parent = null;

            go.transform.position = position;
            go.transform.rotation = rotation;

            go.SetActiveRecursively(true);
            // Reused objects get a Start message so their components can reset; newly created ones
            // get Start from Unity itself.
            go.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
        }

        return go;
    }

    public void Recycle(GameObject obj)
    {
        obj.active = false;
        obj.transform.parent = gameObject.transform;

        pool.Enqueue(obj);
    }
}
