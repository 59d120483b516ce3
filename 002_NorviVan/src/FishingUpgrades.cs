/*
 * Holds upgrade definitions, each paired with a Rules modifier. CalculateEffectiveConfig copies
 * the default rules and applies Modify for each owned upgrade, in array order, so a later owned
 * barSize overrides an earlier one. An id lookup map is built lazily.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FishUpgrade
{
    public UpgradeDescription upgrade;
    public FishingProcess.Rules ruleModification;
}

[CreateAssetMenu(fileName = "FishingUpgrades", menuName = "ScriptableObjects/FishingUpgrades")]
public class FishingUpgrades : ScriptableObject
{
    public FishUpgrade[] upgrades;
    
    private Dictionary<string, FishUpgrade> mapping;
    /// <summary>
    /// A duplicate upgrade id makes Dictionary.Add throw.
    /// </summary>
    public Dictionary<string, FishUpgrade> MakeUpgradeMapping()
    {
        Dictionary<string, FishUpgrade> mapping = new Dictionary<string, FishUpgrade>();
        foreach (var upgrade in upgrades)
        {
            mapping.Add(upgrade.upgrade.id, upgrade);
        }
        return mapping;
    }

    [HideInInspector]
    public Dictionary<string, FishUpgrade> UpgradeMapping
    {
        get 
        {
            // Rebuilt when the array length no longer matches the cached map.
            if (mapping == null || mapping.Count != upgrades.Length)
            {
                mapping = MakeUpgradeMapping();
            }
            return mapping;
        }
    }

    public FishUpgrade ById(string id)
    {
        // Returns null for an unknown id.
        FishUpgrade fish = null;
        UpgradeMapping.TryGetValue(id, out fish);
        return fish;
    }

    public FishingProcess.Rules CalculateEffectiveConfig(NorviVan.UpgradeCollection upgradeState)
    {
        FishingProcess.Rules rules = FishingProcess.Rules.DEFAULT_RULES.Copy();

        foreach (var fishUpgrade in upgrades)
        {
            if (upgradeState.HasUpgrade(fishUpgrade.upgrade.id))
            {
                rules.Modify(fishUpgrade.ruleModification);
            }
        }
        return rules;
    }
}
