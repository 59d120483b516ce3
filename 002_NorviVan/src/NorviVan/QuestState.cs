using System.Collections.Generic;
using System.IO;

namespace NorviVan
{
    /// <summary>
    /// Flags of one quest: a value per step id (leaf steps count up to CountNeeded, nested steps
    /// hold their progress), the pending counts shown before a hand-over, and where the quest stands.
    /// </summary>
    public class QuestState : IIxnenexSerializable
    {
        public enum State
        {
            Locked,
            Unlocked,
            Started,
            Finished
        }

        public State progress;
        private Dictionary<string, long> flags = new Dictionary<string, long>();
        // Not saved: an active step recomputes it from the inventory.
        private Dictionary<string, long> pendingFlags = new Dictionary<string, long>();

        public long GetFlag(string stepId)
        {
            long value;
            flags.TryGetValue(stepId, out value);
            return value;
        }

        public long GetFlag(QuestStep step)
        {
            return GetFlag(step.stepId);
        }

        public void SetFlag(string stepId, long value)
        {
            flags[stepId] = value;
        }

        public long GetPendingFlag(string stepId)
        {
            long value;
            pendingFlags.TryGetValue(stepId, out value);
            return value;
        }

        public void SetPendingFlag(string stepId, long value)
        {
            pendingFlags[stepId] = value;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write((int)progress);
            writer.WriteDict(flags);
        }

        public void Read(BinaryReader reader, int saveVer)
        {
            progress = reader.ReadEnum(State.Locked, State.Locked, State.Finished);
            flags = reader.ReadDict<string, long>();
        }
    }

    /// <summary>
    /// The session's quest states by quest id. A quest gets its state the first time it is asked
    /// for, starting at the quest's defaultState.
    /// </summary>
    public class QuestStates
    {
        private Dictionary<string, QuestState> states = new Dictionary<string, QuestState>();

        public QuestState GetState(string questId)
        {
            QuestState state;
            states.TryGetValue(questId, out state);
            return state;
        }

        public QuestState GetOrAddQuestState(Quest quest)
        {
            var state = GetState(quest.id);
            if (state == null)
            {
                state = new QuestState() { progress = quest.defaultState };
                states.Add(quest.id, state);
            }
            return state;
        }

        /// <summary>
        /// 0 for a quest or step without a flag.
        /// </summary>
        public long GetFlag(string questId, string stepId)
        {
            var state = GetState(questId);
            return state != null ? state.GetFlag(stepId) : 0;
        }

        public void Write(BinaryWriter writer)
        {
            writer.WriteDict(states);
        }

        public void Read(BinaryReader reader, int version)
        {
            states = reader.ReadSerializableDict<string, QuestState>(version);
        }
    }
}
