/*
 * Pools GameObjects, keyed by the instance ID of the prefab they were made from. Create takes an
 * inactive object from that prefab's queue, or instantiates a new one under the pool's transform.
 * It then records which prefab each handed-out object belongs to. Return uses that record to put
 * the object back in the right queue and deactivate it. TurnOff makes Create return null and
 * Return return false from then on.
 */
using System.Collections.Generic;
using UnityEngine;

public class IxnenexPoolManager : SingletonTemplate<IxnenexPoolManager>
{
    #region parameters
    bool turnedOn = true;
    /// <summary>
    /// Maps a prefab's instance ID to a queue of inactive objects waiting for reuse.
    /// </summary>
    Dictionary<int, Queue<GameObject>> pooledObjects = new Dictionary<int, Queue<GameObject>>();
    /// <summary>
    /// Maps the instance ID of each object currently handed out to the ID of its prefab. An entry
    /// exists only between Create and Return.
    /// </summary>
    Dictionary<int, int> retrievedObjectKeys = new Dictionary<int, int>();
    #endregion
    public static IxnenexPoolManager activePool
    {
        get
        {
            return instance;
        }
    }
    #region helpers
    /// <summary>
    /// Returns the T component of the pooled copy, or null when the pool is turned off.
    /// </summary>
    public static T Create<T>(T prefab, Vector3 position, Quaternion rotation) where T: MonoBehaviour
    {
        if(prefab.gameObject != null)
        {
            GameObject result = Create(prefab.gameObject, position, rotation);
            return result != null ? result.GetComponent<T>() : null;
        }
        return null;
    }
    public static void TurnOff()
    {
        activePool.turnedOn = false;
    }
    /// <summary>
    /// Resets local scale to one after creation, because objects are parented under the pool's
    /// transform. A null result from a turned-off pool is passed through unchanged.
    /// </summary>
    public static GameObject CreateAndRescale(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var t = Create(prefab, position, rotation);
        if(t != null)
        {
            t.transform.localScale = Vector3.one;
        }
        return t;
    }
    public static GameObject Create(GameObject prefab)
    {
        return Create(prefab, Vector3.zero, Quaternion.identity);
    }
    public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (!activePool.turnedOn)
        {
            return null;
        }
        // The key is the prefab asset's ID, so each distinct prefab gets its own queue.
        int prefabInstanceId = prefab.GetInstanceID();
        GameObject r = null;
        if (activePool.pooledObjects.ContainsKey(prefabInstanceId))
        {
            Queue<GameObject> pool = activePool.pooledObjects[prefabInstanceId];
            if (pool.Count > 0)
            {
                r = pool.Dequeue();
                // Objects in the queue were deactivated by Return, so they must be reactivated
                // before being handed out.
                r.SetActive(true);
            }
            else
            {
                r = Instantiate(prefab, activePool.transform);
            }
        }
        else
        {
            // The first request for a prefab creates its empty queue, which Return later enqueues
            // into.
            activePool.pooledObjects.Add(prefabInstanceId, new Queue<GameObject>());
            r = Instantiate(prefab, activePool.transform);
        }
        activePool.retrievedObjectKeys.Add(r.GetInstanceID(), prefabInstanceId);
        r.transform.position = position;
        r.transform.rotation = rotation;
        return r;
    }
    /// <summary>
    /// Returns false when the object was not handed out by Create, or when the pool is absent or
    /// off. The caller must then dispose of the object another way.
    /// </summary>
    public static bool Return(GameObject obj)
    {
        if(activePool == null || !activePool.turnedOn)
        {
            return false;
        }
        int instanceId = obj.GetInstanceID();
        if (activePool.retrievedObjectKeys.ContainsKey(instanceId))
        {
            int prefabObjectID = SingletonTemplate<IxnenexPoolManager>.instance.retrievedObjectKeys[instanceId];
            activePool.retrievedObjectKeys.Remove(instanceId);
            activePool.pooledObjects[prefabObjectID].Enqueue(obj);
            obj.SetActive(false);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Empties every queue and drops the queues without destroying the objects in them. It is
    /// private and not called here.
    /// </summary>
    static void Clear()
    {
        foreach (var pool in activePool.pooledObjects)
        {
            pool.Value.Clear();
        }
        activePool.pooledObjects.Clear();
    }
    #endregion
}
