/*
 * Defines inventory item descriptions and an asset-backed database that looks them up by id.
 * InitCache builds the id map and links each Fish item to its FishDescription from FishDB by the
 * same id. The map is rebuilt on demand when missing or when its size differs from the array.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ItemDescription 
{
    public enum Type 
    {
        Other,
        Fish,
        // Matches every item type.
        Any,
    }

    public string id;
    
    [Range(0, 1000)]
    public float weight;

    [PreviewSprite]
    public Sprite sprite;

    public Type itemType = Type.Other;

    public int baseValue = 0;
    /// <summary>
    /// Holds the linked FishDescription for Fish items; setting type clears it.
    /// </summary>
    private object data = null;

    public Type type {
        get { return itemType; }
        set 
        {
            data = null;
            itemType = value;
        }    
    }
    /// <summary>
    /// Returns null unless the type is Fish; the setter forces the type to Fish.
    /// </summary>
    public FishDescription AsFish 
    {
        get {
            if (itemType == Type.Fish) 
            {
                return (FishDescription)data;
            }
            return null;
        }
        set {
            itemType = Type.Fish;
            data = value;
        }
    }
}

[CreateAssetMenu(fileName = "ItemDB", menuName = "ScriptableObjects/ItemDB")]
public class ItemDB : ScriptableObject
{
    public FishDB fishDB;
    public ItemDescription[] items;

    private Dictionary<string, ItemDescription> itemMapping = null;

    /// <summary>
    /// A duplicate item id makes Dictionary.Add throw.
    /// </summary>
    public Dictionary<string, ItemDescription> MakeItemMap()
    {
        Dictionary<string, ItemDescription> itemMapping = new Dictionary<string, ItemDescription>();
        foreach (var item in items)
        {
            itemMapping.Add(item.id, item);
        }
        return itemMapping;
    }

    public void InitCache(bool force = false)
    {
        // Does nothing once built, unless force is set.
        if (itemMapping != null && force == false) 
        { 
            return;
        }

        itemMapping = MakeItemMap();
        foreach (var item in items) 
        {
            if (item.type == ItemDescription.Type.Fish)
            {
                item.AsFish = fishDB.FishById(item.id);
            }
        }
    }

    [HideInInspector]
    public Dictionary<string, ItemDescription> ItemMapping
    {
        get 
        {
            // A rebuild here also relinks the fish data.
            if (itemMapping == null || itemMapping.Count != items.Length)
            {
                InitCache(true);
            }
            return itemMapping;
        }
    }

    /// <summary>
    /// Returns null when the id is not in the map.
    /// </summary>
    public ItemDescription GetItem(string id)
    {
        ItemDescription fish = null;
        ItemMapping.TryGetValue(id, out fish);
        return fish;
    }

    public ItemDescription GetItem(FishDescription fish)
    {
        return GetItem(fish.id);
    }
}
