/*
 * Serializable quest definition: an id, a default state, a character and a root SerialQuestStep
 * holding the step tree. GenerateStepId fills in missing step ids so progress flags keyed by step
 * id have keys.
 */
using System;
using Xml = System.Xml.Serialization;

namespace NorviVan
{
    [Serializable]
    public class Quest
    {
        [Xml::XmlAttribute] public string id;
        [Xml::XmlAttribute] public QuestState.State defaultState;
        public SerialQuestStep steps;
        public string character;

        public Quest()
        {
            // The parameterless constructor leaves the root step without an id until InitDefaults
            // sets "root".
            this.steps = new SerialQuestStep();
        }

        public Quest(string id) : this()
        {
            this.id = id;
        }

        public Quest(string id, QuestStep[] steps) : this(id)
        {
            this.steps = new SerialQuestStep("root", steps);
        }

        /// <summary>
        /// Initializes all quest steps without quest step ids to have valid quest step ids.
        /// </summary>
        /// <param name="quest">The quest to process.</param>
        public static void GenerateStepId(Quest quest)
        {
            quest.InitDefaults();

            GenerateStepIdRecursively(0, quest.steps);
        }

        private static int GenerateStepIdRecursively(int nextIndex, QuestStep step)
        {
            // Ids are numbered in pre-order and the counter advances only for steps it names: a
            // root with children A (no id, child B without id), C (id set) and D (no id) gives A
            // Step_0, B Step_1, D Step_2.
            if (step.stepId == "" || step.stepId == null)
            {
                step.stepId = $"Step_{nextIndex}";
                ++nextIndex;
            }

            foreach (var child in step.ChildSteps ?? Array.Empty<QuestStep>())
            {
                nextIndex = GenerateStepIdRecursively(nextIndex, child);
            }

            return nextIndex;
        }

        public void InitDefaults()
        {
            if (steps.stepId == null)
            {
                steps.stepId = "root";
            }
        }
    }
}
