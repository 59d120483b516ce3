/*
 * Holds the data for one mansion tile image: its sprite, cost list, side and line placement,
 * subgroup index, an optional required flag and an optional alternative prefab.
 */
using UnityEngine;

public class MansionTileImage
{
    public string name;
    public Sprite tileSprite;
    public readonly ResourceCostHint.ResourceCostRecord[] costs;
        public string requiredFlag = "";
    public GameObject alternativePrefab;
    public bool hasPrefab;
    public bool isOnLeftSide;
    public bool newLine;
    public string subGroupIndex;

    public MansionTileImage(string _name, Sprite sprite, ResourceCostHint.ResourceCostRecord[] _costs, GameObject _alternativePrefab, bool isLeftSide,bool newline, string groupIdx, string _flag = "")
    {
        name = _name;
        tileSprite = sprite;
        costs = _costs;
        requiredFlag = _flag;
        alternativePrefab = _alternativePrefab;
        // Computed once here, so assigning alternativePrefab later does not update it.
        hasPrefab = alternativePrefab!=null;
        isOnLeftSide = isLeftSide;
        subGroupIndex = groupIdx;
        newLine = newline;
    }
}
