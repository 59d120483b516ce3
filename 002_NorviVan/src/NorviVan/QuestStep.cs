/*
 * Defines the quest step tree and how progress is read from it. Each step's progress is a number
 * in QuestState looked up by the step or its id; a plain step is finished at 1, a nested step once
 * its flag reaches its child count. SerialQuestStep advances through children one at a time,
 * ParallelQuestStep counts finished children, and both refresh their own flag from children in
 * UpdateNestedProgress, while GetActiveChildSteps lists the steps currently in play with their
 * display depth.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace NorviVan
{
    [System.Serializable]
    public class QuestStep
    {
        [XmlAttribute]
        public string stepId;
        public string shortDescription;
        public string longDescription;
        [XmlAttribute]
        public bool visible = true;

        /// <summary>
        /// Has to be a Nullable, when not present does not override
        /// whatever default a Quest uses
        /// </summary>
        public NorviVan.UI.QuestProgressDisplayStyle? displayStyleOverride = null;

        /// <summary>
        /// Plain steps have no children; the setter ignores assignments.
        /// </summary>
        public virtual QuestStep[] ChildSteps
        {
            get
            {
                return null;
            }
            set
            {
                return;
            }
        }

        public QuestStep()
        {
        }

        public QuestStep(string id)
        {
            stepId = id;
        }

        /// <summary>
        /// output stays sorted in increasing depth order
        /// </summary>
        /// <param name="visibilityBasedDepth">do not increase depth counter when step is not displayed</param>
        public virtual void GetActiveChildSteps(
            List<ActiveStepDescription> output, Quest quest, QuestState state,
            int depth, bool visibilityBasedDepth = false)
        {
        }

        /// <summary>
        /// Returns true if any of the sub steps progress changed
        /// </summary>
        public virtual bool UpdateNestedProgress(QuestState state)
        {
            return false;
        }

        public virtual long CountNeeded
        {
            get { return 1; }
        }

        /// <summary>
        /// Reads the flag stored under stepId, so steps sharing an id share progress.
        /// </summary>
        public virtual bool IsFinished(QuestState state)
        {
            return state.GetFlag(stepId) >= CountNeeded;
        }

        public virtual QuestActivity CreateActivity(QuestRunner runner, ActiveStepDescription activeStepConfig)
        {
            return null;
        }

        public virtual string ShortDescription
        {
            get
            {
                // The untranslated fallback is the runtime class name, e.g. SerialQuestStep.
                if (shortDescription != null)
                    return TranslationHandler.Translate(shortDescription);
                else
                    return GetType().Name;
            }
        }

        public virtual string LongDescription
        {
            get
            {
                if (longDescription != null)
                    return TranslationHandler.Translate(longDescription);
                else
                    return GetType().Name;
            }
        }

        // visits children recursivly
        public delegate void QuestStepVisitor(QuestStep step);
        public void Traverse(QuestStepVisitor visitor)
        {
            // Pre-order: a step is visited before its children, depth first.
            visitor(this);
            var childSteps = ChildSteps;
            if (childSteps != null)
                foreach (var childStep in childSteps)
                    childStep.Traverse(visitor);
        }
    }

    [System.Serializable]
    public class NestedQuestStep : QuestStep
    {
        /// <summary>
        /// Empty by default, so a nested step without children has CountNeeded 0 and counts as
        /// finished for any flag of 0 or more.
        /// </summary>
        protected QuestStep[] childSteps = new QuestStep[] { };

        public NestedQuestStep() : base()
        {
        }

        public NestedQuestStep(QuestStep[] steps)
        {
            childSteps = steps;
        }

        public override QuestStep[] ChildSteps
        {
            get
            {
                return childSteps;
            }
            set
            {
                childSteps = value;
            }
        }

        public override long CountNeeded
        {
            // Nested steps count as finished once their flag reaches the number of children.
            get { return childSteps.Length; }
        }
    }

    /// <summary>
    /// Evaluates to steps sequntially depending on progress
    /// </summary>
    [System.Serializable]
    public class SerialQuestStep : NestedQuestStep
    {
        public SerialQuestStep() : base()
        { }

        public SerialQuestStep(QuestStep[] steps) : base(steps)
        { }

        public SerialQuestStep(string id, QuestStep[] steps)
            : this(steps)
        {
            stepId = id;
        }

        public override bool UpdateNestedProgress(QuestState state)
        {
            // Progress here is one past the highest finished child, not a count: with three
            // children where 0 and 2 are finished and 1 is not, it becomes 3 and the serial step
            // is finished.
            var oldProgress = state.GetFlag(this);
            var progress = oldProgress;
            bool anyChanged = false;
            for (long i = 0; i < childSteps.Length; ++i)
            {
                // Children update first so nested steps have fresh flags before IsFinished reads
                // them.
                anyChanged |= childSteps[i].UpdateNestedProgress(state);
                if (childSteps[i].IsFinished(state))
                {
                    progress = i + 1;
                }
            }
            // Only raised, never lowered, so a child that later reads as unfinished does not move
            // the step back.
            if (progress > oldProgress)
            {
                state.SetFlag(stepId, progress);
                anyChanged = true;
            }
            return anyChanged;
        }

        public override void GetActiveChildSteps(
            List<ActiveStepDescription> output, Quest quest, QuestState state,
            int depth, bool visibilityBasedDepth = false)
        {
            long flag = state.GetFlag(this);
            // The flag is the index of the current child: 0 lists the first child, and a finished
            // step (flag equal to child count) lists nothing.
            if (flag >= 0 && flag < childSteps.Length)
            {
                output.Add(new ActiveStepDescription
                {
                    quest = quest,
                    parrent = this,
                    step = childSteps[flag],
                    depth = depth
                });
                // An invisible step with visibilityBasedDepth set keeps its children at its own
                // depth, so hidden grouping steps add no depth level.
                var newDepth = depth + 1;
                if (visibilityBasedDepth && !visible)
                    newDepth = depth;
                childSteps[flag].GetActiveChildSteps(output, quest, state, newDepth, visibilityBasedDepth);
            }
        }
    }

    /// <summary>
    /// Evaluates to all unfinished steps in parrallel.
    /// </summary>
    [System.Serializable]
    public class ParallelQuestStep : NestedQuestStep
    {
        public ParallelQuestStep() : base()
        {
            // Parallel steps are hidden by default, which matters for visibility-based depth.
            this.visible = false;
        }

        public ParallelQuestStep(string id, QuestStep[] steps)
            : base(steps)
        {
            stepId = id;
            this.visible = false;
        }

        public override bool UpdateNestedProgress(QuestState state)
        {
            var oldProgress = state.GetFlag(this);
            // Counts finished children in any order: two of three finished gives 2, and the step
            // is finished at 3.
            int progress = 0;
            bool anyChanged = false;
            for (long i = 0; i < childSteps.Length; ++i)
            {
                anyChanged |= childSteps[i].UpdateNestedProgress(state);
                if (childSteps[i].IsFinished(state))
                {
                    ++progress;
                }
            }
            if (progress > oldProgress)
            {
                state.SetFlag(stepId, progress);
                anyChanged = true;
            }
            return anyChanged;
        }

        public override void GetActiveChildSteps(
            List<ActiveStepDescription> output, Quest quest, QuestState state,
            int depth, bool visibilityBasedDepth = false)
        {
            long flag = state.GetFlag(this);
            // Once every child is finished (flag equal to child count) nothing is listed;
            // otherwise each unfinished child is listed followed by its own active steps.
            if (flag < ChildSteps.Length)
                foreach (var step in childSteps)
                {
                    if (!step.IsFinished(state))
                    {
                        output.Add(new ActiveStepDescription
                        {
                            quest = quest,
                            parrent = this,
                            step = step,
                            depth = depth
                        });
                        var newDepth = depth + 1;
                        if (visibilityBasedDepth && !visible)
                            newDepth = depth;
                        step.GetActiveChildSteps(output, quest, state, newDepth, visibilityBasedDepth: false);
                    }
                }
        }
    }

    [System.Serializable]
    public class CallbackQuestStep : QuestStep
    {
        /// <summary>
        /// finished is optional and may stay null.
        /// </summary>
        private CallbackQuestActivity.ActivatedDelegate activated;
        private CallbackQuestActivity.FinishedDelegate finished;

        public CallbackQuestStep(CallbackQuestActivity.ActivatedDelegate activated, CallbackQuestActivity.FinishedDelegate finished = null)
        {
            this.activated = activated;
            this.finished = finished;
        }

        public override QuestActivity CreateActivity(QuestRunner runner, ActiveStepDescription activeStepConfig)
        {
            // Each activation builds a new CallbackQuestActivity around the stored delegates.
            return new CallbackQuestActivity(runner, activeStepConfig, activated, finished, false);
        }
    }

    [System.Serializable]
    public class QuestList
    {
        /// <summary>
        /// Serializable holder for a quest array.
        /// </summary>
        public Quest[] quests;
    }
}
