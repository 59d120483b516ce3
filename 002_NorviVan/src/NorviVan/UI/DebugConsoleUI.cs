/*
 * An in-game debug console. F11 shows or hides the panel and pushes it onto or removes it from the
 * input focus stack. Submit runs the input text: it is split at ';' into parts, each part is split
 * at spaces, and the first token picks the command. Commands change money, upgrades, quest flags
 * or the boat's inventory and send the matching events. Output is appended to the text and the
 * view is scrolled to the bottom.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;
using TMPro;
using System;

namespace NorviVan.UI
{
    public class DebugConsoleUI : MonoBehaviour, InputFocusManager.IInputConsumer
    {
        public TMP_Text text;
        public TMP_InputField input;
        public RectTransform uiRoot;
        public ScrollRect scrollView;

        void Start()
        {

        }

        /// <summary>
        /// While the panel is open the console holds input focus, and the input field is selected
        /// so typing goes straight into it.
        /// </summary>
        void Toggle() {
            uiRoot.gameObject.SetActive(!uiRoot.gameObject.activeSelf);
            if (uiRoot.gameObject.activeSelf) {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(input.gameObject);
                InputFocusManager.currentManager.Push(this);
            } else {
                InputFocusManager.currentManager.Remove(this);
            }
        }

        public void Submit() {
            ProcessCommandText(input.text);
            // The field is cleared after the line has run, whatever the outcome.
            input.text = "";
        }

        private void ProcessCommandText(string line)
        {
            if (line.Length == 0) return;
            var parts = line.Split(';');
            foreach(var part in parts)
            {
                // Only leading spaces are trimmed. Doubled or trailing spaces leave empty tokens
                // in args, which change the counts that the commands check.
                var args = part.TrimStart().Split(' ');
                if (args.Length < 1) continue;
                var command = args[0];
                HandleCommand(command, args, part);
                // Clearing the selection and selecting the field again gives focus back to the
                // input. The check skips this when a command such as exit has just closed the
                // panel.
                if (uiRoot.gameObject.activeSelf) {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(input.gameObject);
                }
            }
        }

        private void HandleCommand(string command, string[] args, string fullLine)
        {
            switch(command)
            {
                case "echo":
                    // Echoes the whole part, with the word "echo" included.
                    AddOutput(fullLine);
                    break;
                case "gold":
                    // With no amount given, 1234 is added. A non-numeric amount throws from
                    // int.Parse.
                    int valueToGive = 1234;
                    if (args.Length >= 2) {
                        valueToGive = int.Parse(args[1]);
                    }
                    long oldGold = Profile.GetSession().money;
                    Profile.GetSession().money += valueToGive;
                    // The event carries the amount before the change and the amount added.
                    ObserverEngine.SendEventG(this, new MoneyChangeEvent(oldGold, valueToGive));
                    break;
                case "upgrade":
                    // Needs exactly three tokens: the command, the upgrade id and the level. The
                    // level is set as given, without any limit.
                    if (args.Length == 3)
                    {
                        string id = args[1];
                        int value = int.Parse(args[2]);
                        var upgrade = LevelData.current.upgades.ItemById(id);
                        if (upgrade == null) {
                            AddOutput("Upgrade " + id + " not recognized");
                            break;
                        }
                        Profile.GetSession().upgrades.SetUpgrade(upgrade, value);
                        ObserverEngine.SendEventG(null, new UpgradeChanged() {
                            upgradeId = id,
                            level = value,
                        });
                    } else {
                        AddOutput("Arg format 'upgrade id N'");
                    }
                    break;
                case "get_upgrade":
                    if (args.Length == 2)
                    {
                        string id = args[1];
                        int value = Profile.GetSession().upgrades.CurrentUpgradeLevel(id);
                        // An unknown id reports 0, because CurrentUpgradeLevel falls back to 0.
                        AddOutput(string.Format("Upgrad {0} currently {1}", id, value));
                    } else {
                        AddOutput("Arg format 'get_upgrade id'");
                    }
                    break;
                case "set_quest":
                    if (args.Length >= 3)
                    {
                        var quest = QuestRunner.current.GetQuest(args[1]);
                        if (quest == null)
                        {
                            AddOutput("Quest '" + args[1] + "' not found");
                            break;
                        }
                        // The flag value defaults to 1 when no fourth token is given.
                        QuestRunner.current.SetFlag(quest, args[2], args.Length >= 4 ? int.Parse(args[3]) : 1);
                    } else {
                        AddOutput("Arg format 'set_quest questId stepId [value]'");
                    }
                    break;
                case "give_item":
                    if (args.Length >= 2) {
                        // The count defaults to 1, and the item goes into the boat's inventory.
                        var value = args.Length >= 3 ? int.Parse(args[2]) : 1;
                        if (LevelData.current.items.GetItem(args[1]) == null) {
                            AddOutput("Item '" + args[1] + "' not recognized");
                        } else {
                            var inventory = SceneControls.current.boat.GetComponent<Inventory>();
                            var added = inventory.items.AddAsMuchAsPossible(LevelData.current.items.GetItem(args[1]), value);
                            // AddAsMuchAsPossible returns how many items were added. The full
                            // event fires when that count is below the requested count.
                            if (added < value) {
                                ObserverEngine.SendEventG<InventoryFullEvent>(null, null);
                            }
                        }
                    } else {
                        AddOutput("Arg format 'give_item_u itemId [count=1]'");
                    }
                    break;
                case "exit":
                    Toggle();
                    break;
                case "clear":
                    text.text = "";
                    break;
                default:
                    AddOutput("Command '" + command + "' not recognized.");
                    break;
            }
        }

        private void AddOutput(string line)
        {
            text.text += line + "\n";
            // The scroll reset is deferred through Util.RunNext so it runs after the text change;
            // normalizedPosition (0,0) is the bottom of the view.
            Util.RunNext(this, () => {
                scrollView.normalizedPosition = new Vector2(0, 0);
            });
        }

        void Update()
        {
            if (ReInput.controllers.Keyboard.GetKeyDown(KeyCode.F11)) {
                Toggle();
            }
        }

        public string GetId()
        {
            return "debugConsole";
        }

        /// <summary>
        /// Called by the input focus manager when the console gets focus back, and it selects the
        /// input field again.
        /// </summary>
        public void InputEnable(bool firstTime)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(input.gameObject);
        }

        public void InputDisable()
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
