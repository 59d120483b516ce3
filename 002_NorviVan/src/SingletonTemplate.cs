using UnityEngine;

/* Singeton, generic class that allows you to create singletons through static functions 
 * OBS. This class is highly recommended to be subscribed to the singleton execution order on unity so it is initialized before
 * all other scripts thus returning a NONE null value.
 */

public class SingletonTemplate<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T currentInstance;
    private static bool isQuitting;
    public static T instance
    {
        get 
        {
            // Null during shutdown or outside play mode so nothing new is created then.
            if (isQuitting || !Application.isPlaying)
            {
                return null;
            }

            if (currentInstance == null)
            {
                // Uses an existing scene instance before creating a new GameObject for it.
                currentInstance = FindObjectOfType<T>();
                if (currentInstance == null)
                {
                    currentInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return currentInstance;
        }
    }
    protected virtual void Awake()
    {
        if (currentInstance == null)
        {
            currentInstance = this as T;
        }
        // A second copy destroys itself so only the first instance remains.
        if (currentInstance != null && this != currentInstance)
        {
            var go = gameObject;
            Destroy(this);
            Destroy(go);
        }
    }

    protected virtual void OnDestroy()
    {
        if (this == currentInstance)
        {
            currentInstance = null;
        }
    }
    protected virtual void OnApplicationQuit()
    {
        isQuitting = true;
    }
}
