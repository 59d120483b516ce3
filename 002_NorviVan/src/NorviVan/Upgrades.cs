/*
 * Tracks upgrade levels per game session by id and saves them in binary form. Each UpgradeState
 * writes its id, current level and max level in a fixed order that Read follows. The collection
 * starts with the named upgrades at level 0 and sets levels from upgrade descriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NorviVan
{
    public static class UPGRADE_IDS
    {
        public const string FISHING_ENABLED = "fishing_enabled";
        public const string BUILDING_ENABLED = "building_enabled";

        /// <summary>
        /// Each id listed here gets an entry at level 0 when a collection is built.
        /// </summary>
        public static string[] NAMED_UPGRADES = new string[]{
            FISHING_ENABLED,
            BUILDING_ENABLED,
        };
    }

    [Serializable]
    public class UpgradeState : IIxnenexSerializable
    {
        public string id;
        public int currentValue;
        public int maxValue = 1;

        /// <summary>
        /// saveVer is not used, so every version reads the same three fields.
        /// </summary>
        public void Read(BinaryReader reader, int saveVer)
        {
            id = reader.ReadString();
            currentValue = reader.ReadInt32();
            maxValue = reader.ReadInt32();
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write(currentValue);
            writer.Write(maxValue);
        }
    }

    /// <summary>
    /// The session's upgrade levels by id; the named upgrades are there from the start at level 0,
    /// any other is added when first set. An unknown id has level 0.
    /// </summary>
    public class UpgradeCollection : IIxnenexSerializable
    {
        private Dictionary<string, UpgradeState> upgrades = new Dictionary<string, UpgradeState>();

        public UpgradeCollection()
        {
            foreach (var id in UPGRADE_IDS.NAMED_UPGRADES)
                upgrades.Add(id, new UpgradeState() { id = id });
        }

        public int CurrentUpgradeLevel(string id)
        {
            UpgradeState state;
            return upgrades.TryGetValue(id, out state) ? state.currentValue : 0;
        }

        public bool HasUpgrade(string id)
        {
            return CurrentUpgradeLevel(id) > 0;
        }

        /// <summary>
        /// Adds a missing entry on first use. Each call copies the description's maxValue over the
        /// stored one. The level itself is stored as given, without any limit.
        /// </summary>
        public void SetUpgrade(UpgradeDescription d, int level)
        {
            UpgradeState state;
            if (!upgrades.TryGetValue(d.id, out state))
            {
                state = new UpgradeState() { id = d.id };
                upgrades.Add(d.id, state);
            }
            state.maxValue = d.maxValue;
            state.currentValue = level;
        }

        /// <summary>
        /// One level up, never past the description's maxValue.
        /// </summary>
        public void IncreaseUpgrade(UpgradeDescription d)
        {
            SetUpgrade(d, Math.Min(CurrentUpgradeLevel(d.id) + 1, d.maxValue));
        }

        public void Write(BinaryWriter writer)
        {
            writer.WriteDict(upgrades);
        }

        public void Read(BinaryReader reader, int saveVer)
        {
            // Replaces the whole dictionary, so named entries that are not in the file are gone
            // afterwards and report level 0.
            upgrades = reader.ReadSerializableDict<string, UpgradeState>(saveVer);
        }
    }
}
