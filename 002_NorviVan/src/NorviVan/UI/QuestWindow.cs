/*
 * Controls a quest journal with three display modes: hidden, a small side list, and a full window
 * opened as a menu. On menu open it collects the characters that have quests. Refresh then builds
 * rows for the current character by walking the step tree of each of that character's quests
 * through FillSteps, and hands the rows to a DataItemContainer. Update polls the first Rewired
 * player, turning pages with the tab inputs and hiding the journal with SelectTab, and cancel
 * cycles through the modes.
 */
using System;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

namespace NorviVan.UI
{
    public class QuestWindow : MonoBehaviour, IMenuEventHandler, ICancelHandler
    {
        public enum DisplayMode
        {
            None,
            Small,
            Window
        }

        /// <summary>
        /// Setting goes through SetDisplayMode, which opens or closes the menu and small view;
        /// OnMenuEvent writes the field directly instead.
        /// </summary>
        public DisplayMode CurrentDisplayMode
        {
            get => currentDisplayMode;
            set => SetDisplayMode(value);
        }

        private DisplayMode currentDisplayMode = DisplayMode.Small;

        public Image portrait;
        public TextMeshProUGUI name;
        public DataItemContainer itemList;

        public bool showAll;

        private Player inputHandler;

        private void Start()
        {
        }

        private void OnEnable()
        {
            inputHandler = ReInput.players.GetPlayer(0);
        }

        private void Update()
        {
            if (inputHandler.GetButtonDown((int) DefinedInputs.SelectTab))
            {
                SetDisplayMode(DisplayMode.None);
            }

            // Page inputs are ignored until OnOpen has filled characterOrder with at least one
            // character, since the page methods divide by its length.
            if (characterOrder == null || characterOrder.Length == 0)
            {
                return;
            }

            if (inputHandler.GetButtonDown((int) DefinedInputs.TabRight))
            {
                NextPage();
            }

            if (inputHandler.GetButtonDown((int) DefinedInputs.TabLeft))
            {
                PrevPage();
            }
        }

        private CharacterDescription[] characterOrder;
        private int currentCharacterIndex;

        public void NextPage()
        {
            // Wraps around: with 3 characters, index 2 goes to 0.
            currentCharacterIndex = (currentCharacterIndex + 1) % characterOrder.Length;
            Refresh();
        }
        public void PrevPage()
        {
            // Adding Length before subtracting keeps the value non-negative: with 3 characters,
            // index 0 gives (0 + 3 - 1) % 3 = 2.
            currentCharacterIndex = (currentCharacterIndex + characterOrder.Length - 1) % characterOrder.Length;
            Refresh();
        }

        public void Toggle()
        {
            switch (currentDisplayMode)
            {
                case DisplayMode.None:
                    SetDisplayMode(DisplayMode.Small);
                    break;
                case DisplayMode.Small:
                    SetDisplayMode(DisplayMode.Window);
                    break;
                case DisplayMode.Window:
                    SetDisplayMode(DisplayMode.None);
                    break;
            }
        }


        private void InitCharacters()
        {
            var runner = QuestRunner.current;

            var questCount = new Dictionary<string, int>();
            // Counts quests per character id; below, only whether a count is above zero matters.
            foreach (var quest in runner.Quests)
            {
                int count = 0;
                if (questCount.TryGetValue(quest.character, out count))
                {
                    questCount[quest.character] = count + 1;
                }
                else
                {
                    questCount.Add(quest.character, 1);
                }

                questCount[quest.character] += 1;
            }

            characterOrder = runner.characterDescriptions.items.Where(character =>
            {
                int c = 0;
                return questCount.TryGetValue(character.id, out c) && c > 0;
            }).ToArray();
        }

        /// <summary>
        /// Appends rows for one step and, recursively, for its child steps to output. Quests that
        /// are locked, unlocked or finished get a single row with no step and stop there. A step
        /// gets its own row when showAll is set, or when it is visible and either finished or
        /// active. The active flag marks the path of steps currently in progress.
        /// </summary>
        private void FillSteps(List<object> output, Quest quest, QuestState state, QuestStep step, int depth, bool active)
        {
            if (state.progress == QuestState.State.Locked || state.progress == QuestState.State.Unlocked ||
                state.progress == QuestState.State.Finished)
            {
                var item = new QuestListData()
                {
                    quest = quest,
                    step = null,
                    state = state,
                    depth = depth,
                    progressStyle = QuestProgressDisplayStyle.Check
                };
                output.Add(item);
                return;
            }

            var isfinished = step.IsFinished(state);
            if (showAll || (step.visible && (isfinished || active)))
            {
                var item = new QuestListData()
                {
                    quest = quest,
                    step = step,
                    state = state,
                    depth = depth,
                };

                // A step needing more than one count shows progress, a SerialQuestStep shows a
                // check, and an explicit override wins over both.
                item.progressStyle =
                    step.CountNeeded > 1 ? QuestProgressDisplayStyle.Progress : QuestProgressDisplayStyle.Check;
                if (step is SerialQuestStep)
                {
                    item.progressStyle = QuestProgressDisplayStyle.Check;
                }

                if (step.displayStyleOverride.HasValue)
                {
                    item.progressStyle = step.displayStyleOverride.Value;
                }

                output.Add(item);
            }

            // start marks where child rows begin, so an unchanged Count after the loop means no
            // child added a row.
            var start = output.Count;

            var childSteps = step.ChildSteps;
            if (childSteps != null)
            {
                var currentFlag = state.GetFlag(step);
                var index = 0;
                var isSerial = step is SerialQuestStep;
                foreach (var childStep in childSteps)
                {
                    bool childActive = false;
                    // Children are active only under an unfinished active step. In a serial step
                    // only the child whose index equals the step's flag is active; in any other
                    // step all of them are.
                    if (!isfinished && active)
                    {
                        childActive = isSerial && index == currentFlag || !isSerial;
                    }

                    // A hidden step passes its own depth down, so its children are not indented
                    // under a row that is not shown.
                    FillSteps(output, quest, state, childStep, step.visible ? depth + 1 : depth, childActive);
                    index++;
                }
            }

            // For a visible, unfinished top-level step whose children added no rows, the last row
            // in output is replaced by a quest row with no step and a check style.
            if (depth == 0 && !showAll)
            {
                if (step.visible)
                {
                    if (!isfinished)
                    {
                        if (output.Count == start)
                        {
                            output.RemoveAt(output.Count - 1);
                            var item = new QuestListData()
                            {
                                quest = quest,
                                step = null,
                                state = state,
                                depth = depth,
                                progressStyle = QuestProgressDisplayStyle.Check
                            };
                            output.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows for the current character; needs characterOrder filled and the index
        /// in range. An empty characterOrder shows no rows.
        /// </summary>
        public void Refresh()
        {
            if (characterOrder.Length == 0)
            {
                itemList.SetData(new List<object>());
                return;
            }

            // The portrait and the translated header come from the character, and rows are
            // gathered only from quests whose character matches its id.
            var charData = characterOrder[currentCharacterIndex];
            portrait.sprite = charData.portrait;
            name.text = TranslationHandler.Translate("character.header." + charData.id);

            var items = new List<object>();

            var runner = QuestRunner.current;
            foreach (var quest in QuestRunner.current.Quests)
            {
                if (quest.character != charData.id)
                {
                    continue;
                }

                var state = runner.States.GetOrAddQuestState(quest);
                // Each quest starts at its root step with depth 0 and active true, which turns on
                // the depth-0 handling in FillSteps.
                FillSteps(items, quest, state, quest.steps, 0, true);
            }
            itemList.SetData(items);
        }

        private void OnOpen()
        {
            // Characters are collected again on every open, so quests added since the last open
            // get pages.
            InitCharacters();
            Refresh();
        }

        public void OnMenuEvent(MenuEvent ev)
        {
            switch (ev.type)
            {
                case MenuEvent.Type.Open:
                    OnOpen();
                    break;
                case MenuEvent.Type.Closed:
                    // Only the field is reset here, not through SetDisplayMode, so the small view
                    // is not collapsed and Close is not called on the menu that has just closed.
                    currentDisplayMode = DisplayMode.None;
                    break;
            }
        }

        public SmallQuestList smallView;
        private void SetDisplayMode(DisplayMode mode)
        {
            if (mode == currentDisplayMode)
            {
                return;
            }

            // Leaving Window mode closes the menu before the new mode is stored and applied.
            if (currentDisplayMode == DisplayMode.Window)
            {
                GetComponent<IMenu>().Close();
            }

            currentDisplayMode = mode;

            switch (currentDisplayMode)
            {
                case DisplayMode.None:
                    smallView.Expand(false);
                    break;
                case DisplayMode.Window:
                    GetComponent<IMenu>().Open();
                    break;
                case DisplayMode.Small:
                    smallView.Expand(true);
                    break;
            }
        }

        public void OnCancel(BaseEventData eventData)
        {
            Toggle();
        }
    }
}
