using System;
using System.IO;

namespace NorviVan
{
    /// <summary>
    /// Keys for upgrades referred to by name in code.
    /// </summary>
    public static class UPGRADE_IDS
    {
        public const string FISHING_ENABLED = "fishing_enabled";
        public const string BUILDING_ENABLED = "building_enabled";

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
        /// Reads back the same three fields, in the same order Write puts them. saveVer is not used
        /// yet.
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
}
