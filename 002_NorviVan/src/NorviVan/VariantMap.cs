/*
 * Keeps int values under string keys and saves them as one dictionary. ReadNew builds a map
 * straight from a save, and Read replaces whatever the map held before.
 */
using System.Collections.Generic;
using System.IO;

namespace NorviVan
{
    /// <summary>
    /// Named values a building keeps in its saved state.
    /// </summary>
    public class VariantMap : IIxnenexSerializable
    {
        private Dictionary<string, int> intValues = new Dictionary<string, int>();

        public int GetValue(string key, int defaultValue)
        {
            int value;
            // A missing key gives the caller's default without storing it; for example,
            // GetValue("x", 3) on an empty map returns 3.
            return intValues.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void SetIntValue(string key, int value)
        {
            intValues[key] = value;
        }

        public static VariantMap ReadNew(BinaryReader reader, int saveVer)
        {
            var map = new VariantMap();
            map.Read(reader, saveVer);
            return map;
        }

        public void Read(BinaryReader reader, int saveVer)
        {
            intValues = reader.ReadDict<string, int>();
        }

        public void Write(BinaryWriter writer)
        {
            writer.WriteDict(intValues);
        }
    }
}
