/*
 * Loads the sprites for the inspector-set default ships when the component wakes. Each sprite is
 * loaded from Resources under "ships/" plus the struct's path, and each failure is logged.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipLoader : MonoBehaviour
{
    [System.Serializable]
    public class ShipStruct
    {
        
        public string shipName;
        public string shipSpritePath;
        public Sprite shipSprite;
    }

    public void InitResource(ShipStruct r)
    {
        // Leaves shipSprite null when nothing exists at that path.
        r.shipSprite = Resources.Load<Sprite>("ships/" + r.shipSpritePath);
        if (r.shipSprite == null)
        {
            Debug.Log("Failed to load ship:" + r.shipSpritePath);
        }
    }

    public ShipStruct[] defaultShips;
    
    /// <summary>
    /// this loads the sprites of the default ships
    /// </summary>
    public void InitShips()
    {
        // Starts possibleResources as an empty list; the loop below only fills sprites.
        possibleResources = new List<ShipStruct>();
        for (int i = 0; i < defaultShips.Length; i++)
        {
            InitResource(defaultShips[i]);
        }

        
    }

    void Awake()
    {
        InitShips();
    }

    List<ShipStruct> possibleResources;


}
