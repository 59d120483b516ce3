/*
 * Reuses GameObjects instead of instantiating new ones, keyed by the prefab's instance id. Create
 * takes an inactive object from that prefab's queue, or instantiates one under the pool's
 * transform, and records which prefab it came from. Return looks that record up, deactivates the
 * object and queues it again. Return refuses objects that Create did not hand out. After TurnOff,
 * Create returns null and Return returns false.
 */
using System.Collections.Generic;
using UnityEngine;

public class IxnenexPoolManager : SingletonTemplate<IxnenexPoolManager> 
{
    public static IxnenexPoolManager activePool => instance;

    private bool turnedOn = true;

    private Dictionary<int, Queue<GameObject>> pooledObjects = new Dictionary<int, Queue<GameObject>>();
    /// <summary>
    /// An entry exists only between an object's Create and its Return.
    /// </summary>
    private Dictionary<int, int> retrievedObjectKeys = new Dictionary<int, int>();  //retrieved object, prefab.InstanceId
    

    public static T Create<T>(T prefab, Vector3 position, Quaternion rotation)  where T: MonoBehaviour 
    {
        if (prefab.gameObject != null) 
        {
            var result = Create(prefab.gameObject, position, rotation);
            // GetComponent looks only on the root object, so T must sit on the prefab's root or
            // the result is null.
            return result != null ? result.GetComponent<T>() : null;          
        } 

        return null;

    }

    public static void TurnOff() 
    {
        activePool.turnedOn = false;
    }

    public static GameObject CreateAndRescale(GameObject prefab, Vector3 position, Quaternion rotation) 
    {
        var result = Create(prefab, position, rotation);
        if (result != null) 
        {
            // Create resets only position and rotation, so this also forces scale back to one.
            result.transform.localScale = Vector3.one;
        }
        return result;
    }

    public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {

        if (!activePool.turnedOn) 
        {
            return null;
        }

        int key = prefab.GetInstanceID();
        GameObject result = null;
        if (activePool.pooledObjects.ContainsKey(key))
        {
            var tempQueue = activePool.pooledObjects[key];
            if (tempQueue.Count > 0)
            {
                result = tempQueue.Dequeue();
                result.SetActive(true);
            }
            else 
            {
               
                result = MonoBehaviour.Instantiate(prefab, activePool.transform);
            }
            
        }
        else 
        {
            activePool.pooledObjects.Add(key, new Queue<GameObject>());
            result = MonoBehaviour.Instantiate(prefab, activePool.transform);
            
        }       
        activePool.retrievedObjectKeys.Add(result.GetInstanceID(), key); 
       
        // Other state left from a previous use is not reset here.
        result.transform.position = position;
        result.transform.rotation = rotation;

        return result;
    }

    public static bool Return(GameObject obj)
    {
        if (activePool == null || !activePool.turnedOn) {
            return false;
        }
        var objectKey = obj.GetInstanceID();
        if (activePool.retrievedObjectKeys.ContainsKey(objectKey)) 
        {
            int storedKey = activePool.retrievedObjectKeys[objectKey];
            
            activePool.retrievedObjectKeys.Remove(objectKey);
            activePool.pooledObjects[storedKey].Enqueue(obj);
            obj.SetActive(false);

            
            return true;
        }

        return false;
    }

    private static void Clear()
    {
        foreach(var queue in activePool.pooledObjects)
        {
            queue.Value.Clear();
        }

        activePool.pooledObjects.Clear();
    }
}
