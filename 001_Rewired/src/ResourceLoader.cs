/*
 * Holds the resource definitions set in the inspector. Awake loads each icon sprite from Resources
 * under icons/resources/ and indexes the definitions by resourceName, then exposes the loader
 * through activeLoader for static lookups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes all resource loading possible via filepaths.
/// </summary>
public class ResourceLoader : MonoBehaviour {

	// Resources are stored based on, well, resource name
    public Resource[] defaultResources;

    public static ResourceLoader activeLoader;

	public Dictionary<string, Resource> resourceDictionary;

	List<Resource> possibleResources;

	[System.Serializable]
	public class Resource {

		public string resourceName;
		public string resourceIconPath;
		public int maxStackSize;
		public int basePriceBronzeCoins;

		public Sprite icon;
	}

	// Look up icon
	public void InitResource(Resource r) {
		// A missing sprite is only logged and leaves icon null.
		r.icon = Resources.Load<Sprite>("icons/resources/" + r.resourceIconPath);

		if (r.icon == null) {
			Debug.Log("Failed to load resource:" + r.resourceIconPath);
		}
	}

    public void InitResources() {
		possibleResources = new List<Resource>();

        resourceDictionary = new Dictionary<string, Resource>();

		for (int i = 0 ; i < defaultResources.Length; i ++) {
            InitResource(defaultResources[i]);
            // Dictionary.Add throws when a resourceName repeats.
            resourceDictionary.Add(defaultResources[i].resourceName, defaultResources[i]);
		}
    }

    void Awake() {
		InitResources();
        activeLoader = this;
    }

    public Resource GetResource(string key) {
        // An unknown key throws KeyNotFoundException instead of returning null.
        return resourceDictionary[key];
    }

    public static int GetMaxStackSize(string key) {
        // With no active loader the stack size is 0.
        if (activeLoader != null)
            return activeLoader.GetStackSize(key);
        else
            return 0;
    }

    public int GetStackSize(string key) {
        if (!resourceDictionary.ContainsKey(key)) {
            // A key with no definition gets a stack size of 999.
            return 999;
        } else
            return resourceDictionary[key].maxStackSize;

    }
}
