/*
 * Scene-wide store of UI assets, reached through the static instance set in Awake: module and
 * special-item sprites, colors, a cursor and a prefab. Both getters scan their arrays linearly and
 * return the first match's sprite, or null when nothing matches.
 */
using UnityEngine;

public class UILookup : MonoBehaviour {

    public static UILookup instance;

    [System.Serializable]
    public struct ShipModuleSprite
    {
        public ShipData.SHIP_ADDON addon;
        public Sprite sprite;
    }

    [System.Serializable]
    public struct SpecialItemSprite
    {
        public string spriteFlag;
        public Sprite sprite;
    }

    public ShipModuleSprite[] moduleSprites;

    public Color[] caravanColors;
    public Sprite[] caravanSprites, daySprites;
    public Texture2D customMouseCursor;
    public Sprite goldCoinResource, ticketResource;
    public GameObject glowPrefab;

    public Sprite sheetSpriteGiants;
    public Sprite sheetSpriteStatues3;
    public Sprite sheetSpriteFourthStatue;
    public Sprite sheetBotanical;

    public SpecialItemSprite[] mainGoalItems;

    public Sprite GetModuleIcon(ShipData.SHIP_ADDON addon)
    {
        for (int i = 0; i < moduleSprites.Length; i++)
            if (moduleSprites[i].addon == addon)
                return moduleSprites[i].sprite;
        return null;
    }

    public Sprite GetSpecialItemSprite(string spriteFlag)
    {
        for (int i = 0; i < mainGoalItems.Length; i++)
            if (mainGoalItems[i].spriteFlag == spriteFlag)
                return mainGoalItems[i].sprite;
        return null;
    }

    private void Awake()
    {
        // Each Awake overwrites the static reference, so with several instances the last one to
        // wake wins.
        instance = this;
    }

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
