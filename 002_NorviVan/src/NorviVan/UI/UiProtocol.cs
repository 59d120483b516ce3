/*
 * Plain data records handed to UI display components through the untyped SetData and GetData of
 * IDataItemDisplay, together with the style used to show quest progress.
 */
using RewiredConsts;
using UnityEngine;
using UnityEngine.UI;

namespace NorviVan.UI {
    
    public struct QuestListData {
        public Quest quest;
        public QuestStep step;
        public QuestState state;
        public int depth;
        public QuestProgressDisplayStyle progressStyle;
    }
    
    public enum QuestProgressDisplayStyle {
        Check,
        Count,
        None,
        /// <summary>
        /// OnlyCheckMark and Progress are aliases that share the values of Check and Count, so they
        /// compare equal and cannot appear as separate case labels in the same switch.
        /// </summary>
        OnlyCheckMark = Check,
        Progress = Count,
    }
    public struct ProfileDisplayData {
        public int index;
        public GameSession session;
    }
    
    public struct UpgradeDisplayData {
        public UpgradeDescription item;
        public int currentLevel;
    }

    public struct InventoryDisplayItem {
        public ItemDescription item;
        public int count;
    }

    public interface IDataItemDisplay {
        void SetData(object data);
        object GetData();
    }
}
