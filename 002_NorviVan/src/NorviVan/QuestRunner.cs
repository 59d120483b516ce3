using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace NorviVan
{
    /// <summary>
    /// Runs the level's quests (a QuestList XML asset) against the session's quest states: keeps
    /// flags and nested progress up to date, announces finished steps, and keeps one activity per
    /// active step of every started quest. A quest starts at its defaultState; an unlocked one is
    /// started when the player talks to its character, and any quest is finished with its steps.
    /// </summary>
    public class QuestRunner : MonoBehaviour, DialogActionProvider
    {
        public static QuestRunner current;

        public TextAsset questData;
        public CharacterDescriptions characterDescriptions;

        private Quest[] quests = new Quest[0];
        private readonly Dictionary<QuestStep, QuestActivity> activities = new Dictionary<QuestStep, QuestActivity>();
        private readonly List<DialogActionProvider> dialogProviders = new List<DialogActionProvider>();
        private bool syncing;
        private bool syncAgain;

        public IEnumerable<Quest> Quests => quests;

        public QuestStates States => Profile.GetSession().questStates;

        private void Awake()
        {
            current = this;
            if (questData != null)
            {
                // Every step class that XML can create, so a step array can hold any of them.
                var stepTypes = typeof(QuestStep).Assembly.GetTypes()
                    .Where(t => typeof(QuestStep).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    .ToArray();
                var list = (QuestList)new XmlSerializer(typeof(QuestList), stepTypes).Deserialize(new StringReader(questData.text));
                quests = list.quests ?? quests;
            }
            foreach (var quest in quests)
                Quest.GenerateStepId(quest);
            ObserverEngine.instance.AddListener<QuestCharacterInteraction>(OnCharacterInteraction);
            ObserverEngine.instance.AddListener<EarlyCleanupEvent>(OnEarlyCleanup);
        }

        private void Start()
        {
            // Saved flags may already finish parents that were not updated when they were saved.
            foreach (var quest in quests)
            {
                var state = States.GetOrAddQuestState(quest);
                UpdateQuest(quest, state, FinishedSteps(quest, state));
            }
            SyncActivities(false);
        }

        private void OnDestroy()
        {
            ObserverEngine.instance?.RemoveListener<QuestCharacterInteraction>(OnCharacterInteraction);
            ObserverEngine.instance?.RemoveListener<EarlyCleanupEvent>(OnEarlyCleanup);
            if (current == this)
                current = null;
        }

        /// <summary>
        /// Activities are cleaned up while the scene objects they use still exist.
        /// </summary>
        private void OnEarlyCleanup(object o, EarlyCleanupEvent ev)
        {
            foreach (var activity in activities.Values.ToArray())
                activity?.OnCleanup();
            activities.Clear();
        }

        public Quest GetQuest(string questId)
        {
            return quests.FirstOrDefault(q => q.id == questId);
        }

        public void SetFlag(Quest q, string stepId, long value)
        {
            var state = States.GetOrAddQuestState(q);
            var wasFinished = FinishedSteps(q, state);
            state.SetFlag(stepId, value);
            UpdateQuest(q, state, wasFinished);
            SyncActivities(true);
        }

        public void SetPendingFlag(Quest q, QuestState s, string stepId, long value)
        {
            s.SetPendingFlag(stepId, value);
            ObserverEngine.SendEventG(this, new QuestFlagsUdated() { quest = q });
        }

        private HashSet<QuestStep> FinishedSteps(Quest quest, QuestState state)
        {
            var finished = new HashSet<QuestStep>();
            quest.steps.Traverse(step => { if (step.IsFinished(state)) finished.Add(step); });
            return finished;
        }

        /// <summary>
        /// Recomputes nested progress, sends QuestStepFinished for every step that is finished now
        /// but was not before, and finishes the quest when its root step is done.
        /// </summary>
        private void UpdateQuest(Quest quest, QuestState state, HashSet<QuestStep> wasFinished)
        {
            var finishedNow = new List<QuestStep>();
            quest.steps.UpdateNestedProgress(state);
            quest.steps.Traverse(step => { if (!wasFinished.Contains(step) && step.IsFinished(state)) finishedNow.Add(step); });

            if (quest.steps.IsFinished(state))
                state.progress = QuestState.State.Finished;

            // Backwards through the pre-order, so a step is announced before its parents.
            for (var i = finishedNow.Count - 1; i >= 0; i--)
                ObserverEngine.SendEventG(this, new QuestStepFinished() { quest = quest, step = finishedNow[i] });
            ObserverEngine.SendEventG(this, new QuestFlagsUdated() { quest = quest });
        }

        /// <summary>
        /// Talking to a character starts its unlocked quests.
        /// </summary>
        private void OnCharacterInteraction(object o, QuestCharacterInteraction ev)
        {
            var started = false;
            foreach (var quest in quests)
            {
                var state = States.GetOrAddQuestState(quest);
                if (quest.character == ev.target.character && state.progress == QuestState.State.Unlocked)
                {
                    state.progress = QuestState.State.Started;
                    ObserverEngine.SendEventG(this, new QuestFlagsUdated() { quest = quest });
                    started = true;
                }
            }
            if (started)
                SyncActivities(true);
        }

        /// <summary>
        /// Cleans up activities of steps no longer active and creates those of newly active steps.
        /// An activity that sets a flag while being activated makes the pass start over.
        /// </summary>
        private void SyncActivities(bool previousDone)
        {
            if (syncing)
            {
                syncAgain = true;
                return;
            }
            syncing = true;
            do
            {
                syncAgain = false;
                var active = new List<ActiveStepDescription>();
                foreach (var quest in quests)
                {
                    var state = States.GetOrAddQuestState(quest);
                    if (state.progress == QuestState.State.Started)
                        quest.steps.GetActiveChildSteps(active, quest, state, 0);
                }

                var activeSteps = new HashSet<QuestStep>(active.Select(a => a.step));
                foreach (var entry in activities.ToArray())
                {
                    if (!activeSteps.Contains(entry.Key))
                    {
                        activities.Remove(entry.Key);
                        entry.Value?.OnCleanup();
                    }
                }

                foreach (var description in active)
                {
                    if (syncAgain)
                        break;
                    if (activities.ContainsKey(description.step))
                        continue;
                    var activity = description.step.CreateActivity(this, description);
                    activities.Add(description.step, activity);
                    activity?.OnActivated(previousDone);
                }
            } while (syncAgain);
            syncing = false;
        }

        /// <summary>
        /// Per quest that is neither locked nor finished: the quest's root step (depth 0, no
        /// parent), then its active steps.
        /// </summary>
        public void GetActiveSteps(List<ActiveStepDescription> output, bool visibilityBasedDepth)
        {
            foreach (var quest in quests)
            {
                var state = States.GetOrAddQuestState(quest);
                if (state.progress == QuestState.State.Locked || state.progress == QuestState.State.Finished)
                    continue;
                output.Add(new ActiveStepDescription() { quest = quest, parrent = null, step = quest.steps, depth = 0 });
                var depth = visibilityBasedDepth && !quest.steps.visible ? 0 : 1;
                quest.steps.GetActiveChildSteps(output, quest, state, depth, visibilityBasedDepth);
            }
        }

        public void AddDialogProvider(DialogActionProvider provider)
        {
            dialogProviders.Add(provider);
        }

        public void RemoveDialogProvider(DialogActionProvider provider)
        {
            dialogProviders.Remove(provider);
        }

        /// <summary>
        /// Gathers the actions of every registered provider for the character.
        /// </summary>
        public void GetDialogActions(string character, DialogActions result)
        {
            foreach (var provider in dialogProviders.ToArray())
                provider.GetDialogActions(character, result);
        }
    }
}
