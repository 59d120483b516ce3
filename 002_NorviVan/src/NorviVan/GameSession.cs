/*
 * Holds a whole playthrough's state and serializes it: scene, player and boat positions, boat
 * inventory, upgrades, controlled character, money, buildings, item totals, quest states, cleared
 * debris and fishing tutorial progress. Save writes every field in a fixed order. Load reads the
 * same order but gates each later field by the file's version, so older saves load and newer
 * fields keep their defaults. Write and Read adapt Save and Load to IIxnenexSerializable.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


namespace NorviVan
{
    public class GameSession : IIxnenexSerializable
    {
        public enum ActiveControl
        {
            /// <summary>
            /// Min and Max bound the valid stored values for Load's range check; Player shares 0
            /// with Min and Boat shares 1 with Max.
            /// </summary>
            Min = 0,
            Player = 0,

            Boat = 1,
            Max = 1
        }

        public enum FishInteractionProgress
        {
            None,
            SelectionShowed,
            FishCaught
        }

        /// <summary>
        /// While true, GameSessionLoader.Start does not apply this session to the scene.
        /// </summary>
        public bool empty = true;
        public string levelScene = "";

        public Vector2 playerPos;

        public Vector2 boatPos;
        public ItemContainer boatItems = new ItemContainer(int.MaxValue);
        public UpgradeCollection upgrades = new UpgradeCollection();
        public ActiveControl activeControl;
        public long money;

        public BuildingState[] buildings = new BuildingState[0];

        public Dictionary<string, int> totalItemsCollected = new Dictionary<string, int>();
        public QuestStates questStates = new QuestStates();
        public HashSet<string> removedDebris = new HashSet<string>();

        public FishInteractionProgress fishTutorialState;

        public void Save(BinaryWriter writer)
        {
            writer.Write(empty);
            writer.Write(levelScene);

            writer.Write(playerPos.x);
            writer.Write(playerPos.y);

            writer.Write(boatPos.x);
            writer.Write(boatPos.y);
            boatItems.Save(writer);

            upgrades.Write(writer);

            writer.Write((int)activeControl);
            writer.Write(money);

            // nullEmpty is true, so a null buildings array is written as count 0 and reads back as
            // an empty array.
            writer.WriteSerializableArray(buildings, true);
            writer.WriteDict(totalItemsCollected);
            questStates.Write(writer);
            writer.WriteSimpleArray(removedDebris.ToArray());
            writer.Write((int)fishTutorialState);
        }

        private Vector2 ReadVector2(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            return new Vector2(x, y);
        }

        public void Load(BinaryReader reader, int version)
        {
            empty = reader.ReadBoolean();
            levelScene = reader.ReadString();

            playerPos = ReadVector2(reader);
            boatPos = ReadVector2(reader);
            // Saves older than version 1 have no boat inventory and keep the default container.
            if (version >= 1)
                boatItems = new ItemContainer(reader, version);

            if (version >= 4)
                upgrades.Read(reader, version);

            int iControl = reader.ReadInt32();
            // An out-of-range stored value leaves activeControl unchanged.
            if (iControl >= (int)ActiveControl.Min && iControl <= (int)ActiveControl.Max)
                activeControl = (ActiveControl)iControl;

            if (version >= 3)
                money = reader.ReadInt64();

            // A stored count of -1 would make buildings null; Save itself never writes -1 here.
            if (version >= 5)
                buildings = reader.ReadSerializableArray<BuildingState>(version);

            if (version >= 7)
                totalItemsCollected = reader.ReadDict<string, int>();

            if (version >= 11)
                questStates.Read(reader, version);

            if (version >= 12)
            {
                var debrisArr = reader.ReadSimpleArray<string>(version);
                removedDebris = debrisArr != null ? new HashSet<string>(debrisArr) : new HashSet<string>();
                // Only version 13 files need their debris ids rewritten to the newer form.
                if (version == 13)
                    removedDebris = UpgradeIds13To14(removedDebris);
            }
            if (version >= 13)
            {
                // Stored values outside None..FishCaught fall back to None.
                fishTutorialState = reader.ReadEnum(FishInteractionProgress.None, FishInteractionProgress.None, FishInteractionProgress.FishCaught);
            }
        }

        public void Write(BinaryWriter writer)
        {
            Save(writer);
        }

        public void Read(BinaryReader reader, int saveVer)
        {
            Load(reader, saveVer);
        }

        /// <summary>
        /// Adds to the running total, for example 3 already collected plus 2 gives 5; unknown ids
        /// start at count.
        /// </summary>
        public void AddItemCollectedHistory(string id, int count)
        {
            int was = 0;
            if (totalItemsCollected.TryGetValue(id, out was))
            {
                totalItemsCollected[id] = was + count;
            }
            else
            {
                totalItemsCollected.Add(id, count);
            }
        }

        /**
         * Removes "-0" suffix from debris ids
         */
        private HashSet<string> UpgradeIds13To14(HashSet<string> ids)
        {
            var result = new HashSet<string>();
            foreach(var id in ids)
            {
                // For example "crate-3-0" becomes "crate-3"; because the result is a set, ids that
                // become equal after stripping merge into one.
                if (id.EndsWith("-0")) result.Add(id.Remove(id.Length - 2)); 
                else result.Add(id);
            }
            return result;
        }
    }
}
