/*
 * On Awake, loads each default resource's icon from Resources under icons/resources, indexes the
 * resources by name, and registers itself as activeLoader for static lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameItemLoader : MonoBehaviour
{
    [System.Serializable]
    public class Resource {
        public string resourceName;
        public string resourceIconPath;
        public int maxStackSize;
        public int basePriceBronzeCoins;
        public Sprite icon;
    }

    public Resource[] defaultResources;

    public void InitResource (Resource r) {
        // A missing icon leaves icon null and is only logged; the resource is still registered.
        r.icon = Resources.Load<Sprite>("icons/resources/" + r.resourceIconPath);
        if( r.icon == null) {
            Debug.Log("Failed to load resource:" + r.resourceIconPath);
        }
    }
    public void InitResources () {
        possibleResources = new List<Resource>();
        resourceDictionary = new Dictionary<string, Resource>();
        for(int i = 0; i < defaultResources.Length; i++) {
            InitResource(defaultResources[i]);
            // Dictionary.Add throws on a repeated resourceName.
            resourceDictionary.Add(defaultResources[i].resourceName, defaultResources[i]);
        }
    }    
    void Awake()
    {
        InitResources();
        activeLoader = this;
    }

    public static InGameItemLoader activeLoader;
    public Dictionary<string, Resource> resourceDictionary;

    private List<Resource> possibleResources;
    /// <summary>
    /// Throws KeyNotFoundException for an unknown key, whereas GetStackSize returns 999.
    /// </summary>
    public Resource GetResource(string key) => resourceDictionary[key];
    public static int GetMaxStackSize(string key) {
        // Returns 0 before any loader has woken.
        return activeLoader != null ? activeLoader.GetStackSize(key) : 0;
    }
    public int GetStackSize(string key) {
        return resourceDictionary.ContainsKey(key) ? resourceDictionary[key].maxStackSize : 999;
    }
}
