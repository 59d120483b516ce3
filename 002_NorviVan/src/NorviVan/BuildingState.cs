/*
 * Serializable save record for one building: whether it was spawned at runtime, its description
 * id, position, scene object id and custom data. Read and Write keep the field order dynamic,
 * position, buildingId, objectId, data.
 */
using System;
using System.IO;
using UnityEngine;


namespace NorviVan
{
    [Serializable]
    public class BuildingState : IIxnenexSerializable
    {
        public bool dynamic = false;
        public string buildingId;
        public Vector3 position;
        public string objectId = "";
        public VariantMap data = new VariantMap();

        public void Read(BinaryReader reader, int saveVer)
        {
            dynamic = reader.ReadBoolean();
            position = reader.ReadVector3();
            buildingId = reader.ReadString();

            // In version 5 files the slot after buildingId holds an Int64 that is read and
            // discarded, leaving objectId at its default; all other versions store the object id
            // string there.
            if (saveVer == 5)
                reader.ReadInt64();
            else
                objectId = reader.ReadString();

            data = VariantMap.ReadNew(reader, saveVer);
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(dynamic);
            writer.Write(position);
            writer.Write(buildingId);
            writer.Write(objectId);
            data.Write(writer);
        }

        /// <summary>
        /// The comparison ignores data, and position uses Unity's Vector3 ==, which compares
        /// approximately rather than exactly.
        /// </summary>
        public bool Equals(BuildingState other)
        {
            return other != null
                && this.dynamic == other.dynamic
                && this.position == other.position
                && this.buildingId == other.buildingId
                && this.objectId == other.objectId;
        }
    }
}
