/*
 * Asset listing UpgradeDescription entries, creatable from Unity's asset menu.
 */
using UnityEngine;

namespace NorviVan
{
    [CreateAssetMenu(fileName = "Upgrades", menuName = "ScriptableObjects/UpgradeDescriptions")]
    public class UpgradeDescriptions : ObjectDB<UpgradeDescription>
    {

    }
}
