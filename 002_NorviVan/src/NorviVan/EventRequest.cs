/*
 * Shared declarations used by other systems, with no logic of their own. Plain structs carry event
 * data such as quest progress, items given, upgrade levels and missing money. Interfaces set out
 * binary read and write, variant-map save data, id lookup and the supply of dialog actions. A few
 * enums and bit constants round it out. What each type means comes from the code that raises or
 * handles it.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.IO;
using NorviVan.UI;

namespace NorviVan {
    public interface IIxnenexSerializable {
        void Write(BinaryWriter writer);
        /// <summary>
        /// Read takes an extra int beside the reader, and Write has no counterpart for it, so
        /// implementers get it only from the caller of Read.
        /// </summary>
        void Read(BinaryReader reader, int saveVer);
    }

    public interface ICustomSaveData {
        void ReadSave(VariantMap data);
        void WriteSaveData(VariantMap data);
    }

    public interface IObjectWithId {
        string ID { get; }
    }

    internal struct ItemGivenEvent {
        public string itemId;
        public int count;
        public string character;
        public Quest quest;
    }

    /// <summary>
    /// Sent before a scene switch and on quit, while scene objects still exist.
    /// </summary>
    public struct EarlyCleanupEvent {
    }

    public struct QuestStepFinished {
        public Quest quest;
        public QuestStep step;
    }

    public struct QuestCharacterInteraction {
        public QuestCharacter target;
    }
    public struct QuestFlagsUdated {
        public Quest quest;
    }

    public struct QuestEvent {
        public Type eventType;
        public Quest quest;
        public enum Type {
            Finished
        }
    }

    public struct ActiveStepDescription {
        public Quest quest;
        public NestedQuestStep parrent;
        public QuestStep step;
        public int depth;
    }

    internal struct HelperAddEvent {
        public HelperBoat helper;
        /// <summary>
        /// One struct covers both directions; removed set to true marks the helper as going away
        /// rather than being added.
        /// </summary>
        public bool removed;
    }

    internal struct HarvestableBuildingAddEvent {
        /// <summary>
        /// Same add-or-remove pattern as HelperAddEvent, applied to harvestable buildings.
        /// </summary>
        public HarvestableBuilding building;
        public bool removed;
    }

    public struct UpgradeChanged {
        public string upgradeId;
        public int level;
    }

    public struct NoMoneyEvent {
        public long moneyRequired;
    }

    public interface DialogActionProvider {
        void GetDialogActions(string character, DialogActions result);
    }

    internal enum HelperState {
        Moving,
        Gathering,
        Waiting
    }

    public enum BuildingLayer {
        Water,
        Island1,
    }

    internal static class InteractableConstants {
        /// <summary>
        /// Each constant is a distinct single bit (GROUND 1, WATER_PLAYER 2, WATER_HELPER 4), so
        /// values can be combined with | and tested with &amp;.
        /// </summary>
        public const int GROUND = 1 << 0;
        public const int WATER_PLAYER = 1 << 1;
        public const int WATER_HELPER = 1 << 2;
    }

}
