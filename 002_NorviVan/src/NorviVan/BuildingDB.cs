/*
 * Asset type listing BuildingDescription entries, looked up by their id through ObjectDB.
 */
using UnityEngine;

namespace NorviVan
{
    [CreateAssetMenu(fileName = "BuildingDB", menuName = "ScriptableObjects/BuildingDB")]
    public class BuildingDB : ObjectDB<BuildingDescription>
    {
    }
}
