/*
 * Gives each subclass one instance, found or created on first access, kept unique by Awake and
 * cleared on destroy.
 */
using UnityEngine;

public class SingletonTemplate<T> : MonoBehaviour where T : MonoBehaviour {
	static T currentInstance;
	static bool isQuitting = false;

	public static T instance {
		get {
			// Returns null outside play mode and during quitting, so no object is created while
			// the application shuts down.
			if (isQuitting || !Application.isPlaying) {
				return null;
			}

			if (currentInstance == null) {
				currentInstance = FindObjectOfType<T>();
				if (currentInstance == null) {
					currentInstance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}

			return currentInstance;
		}
	}

	protected virtual void Awake() {
		if (currentInstance == null) {
			currentInstance = this as T;
		}
		// A later copy destroys itself along with its whole GameObject.
		if (currentInstance != null && this != currentInstance) {
			GameObject tempGo = gameObject;
			Destroy(this);
			Destroy(tempGo);
		}
	}

	protected virtual void OnDestroy() {
		if (this == currentInstance) {
			currentInstance = null;
		}
	}

	protected virtual void OnApplicationQuit() {
		isQuitting = true;
	}
}
