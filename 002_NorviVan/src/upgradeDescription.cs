/*
 * Editor asset describing an upgrade: an id, a cost that grows linearly with level, a hidden flag
 * and a maximum value.
 */
using UnityEngine;
using NorviVan;

[CreateAssetMenu(fileName = "Upgrade", menuName = "ScriptableObjects/UpgradeDescription")]
public class UpgradeDescription : ScriptableObject, IObjectWithId {
    public string id;
    public int baseCost, levelCost;
    public bool hidden;
    public string ID { get { return id; } }
    /// <summary>
    /// Linear cost: baseCost 100 and levelCost 50 give 100 + 3 × 50 = 250 at level 3.
    /// </summary>
    public int GetCost(int level) => baseCost + level * levelCost;
    public int maxValue = 1;
}
