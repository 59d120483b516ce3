// Starts the fishing game: plays the engine's part (data folder, scenes, frame loop, input).
using System;
using System.Globalization;
using System.IO;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static NorviVan.Host.Menus;

namespace NorviVan.Host
{
    public static class Program
    {
        public const string BootScene = "Boot";
        // Game time that runs after each input line.
        const int FramesPerLine = 120;

        // The movement axis or the actions held by the last line, and the game time after the line.
        static string[] held = new string[0];
        static int frames = FramesPerLine;
        // The object the pointer is on, after the last click.
        static GameObject hovered;
        // The object last clicked, when, and the clicks counted on it; a click within this time counts on.
        static GameObject clicked;
        static float clickTime;
        static int clicks;
        const float DoubleClickTime = 0.3f;

        /// <summary>
        /// Argument: the data folder (default: a folder under the user's local app data). Each line
        /// of standard input is a key (KeyCode name) or an action name pressed for one frame, a
        /// movement axis pushed or actions held until the next line, a move of the UI selection, a
        /// click or double click on a named object, or text typed into the selected input field; an
        /// empty line only lets time run.
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NorviVan"));
            var shown = "";
            while (true)
            {
                EngineHost.RunFrames(frames);
                // The scene, and what takes the input: the player, the boat or the open menu.
                var focus = InputFocusManager.currentManager != null ? InputFocusManager.currentManager.getCurrentMenu() : null;
                var now = "[scene " + SceneManager.GetActiveScene().name + (focus != null ? ", " + focus.GetId() : "") + "]";
                if (now != shown)
                    Console.WriteLine(shown = now);
                if (EngineHost.QuitRequested)
                    break;
                var line = Console.ReadLine();
                if (line == null)
                    break;
                Press(line.Trim());
            }
        }

        /// <summary>
        /// A clean engine with the game's scenes, loading the boot scene on the next frame.
        /// </summary>
        public static void Start(string dataPath)
        {
            Reset(dataPath);
            EngineHost.RegisterScene(BootScene, BuildBootScene);
            EngineHost.RegisterScene("MainMenu", BuildMainMenuScene);
            EngineHost.RegisterScene(GameLevel.Name, () => GameLevel.Build());
            SceneManager.LoadScene(BootScene);
        }

        /// <summary>
        /// A clean engine with no scenes, this data folder and the game's input actions.
        /// </summary>
        public static void Reset(string dataPath)
        {
            EngineHost.Reset();
            EngineHost.DataPath = dataPath;
            foreach (var field in typeof(RewiredConsts.Action).GetFields())
                EngineHost.DefineAction((int)field.GetValue(null), field.Name);
        }

        public static void Press(string input)
        {
            KeyCode key;
            float seconds;
            foreach (var name in held)
                EngineHost.SetAxis(name, 0);
            held = new string[0];
            frames = FramesPerLine;
            var words = input.Split(' ');
            var axis = words[0].TrimStart('-');
            var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            if (input.Length == 0)
                return;
            if (axis == "Move_Horizontal" || axis == "Move_Vertical")
                // Pushed all the way, or as far as the number after the name (0 to 1) says.
                EngineHost.SetAxis((held = new[] { axis })[0], (axis == words[0] ? 1 : -1) * (words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1));
            else if (words[0] == "hold")
            {
                // "hold NAME... [SECONDS]": the actions held down until the next line, which comes after
                // two seconds or the seconds given.
                var timed = float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                if (timed)
                    frames = Mathf.RoundToInt(seconds * FramesPerLine / 2);
                held = new string[words.Length - (timed ? 2 : 1)];
                Array.Copy(words, 1, held, 0, held.Length);
                foreach (var name in held)
                    EngineHost.Hold(name);
            }
            else if (input.StartsWith("type "))
            {
                // Typed on the keyboard: the text goes to the end of the selected input field.
                var field = selected ? selected.GetComponent<TMP_InputField>() : null;
                if (field != null)
                    field.text += input.Substring(5);
            }
            else if (input.StartsWith("Click ") || input.StartsWith("DoubleClick "))
            {
                // Nothing is drawn, so the pointer is aimed at an object by its name (or path), or at the N-th
                // of several so named, counted from 0 ("Click NAME N"); moving onto it, the pointer leaves the
                // object it was on and enters this one. Each click presses and lets go of the button on it.
                int nth;
                var target = GameObject.Find(input.Substring(input.IndexOf(' ') + 1));
                if (target == null && words.Length == 3 && int.TryParse(words[2], out nth))
                {
                    var named = Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == words[1]);
                    target = nth < named.Length ? named[nth].gameObject : null;
                }
                var pointer = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = target } };
                if (target != hovered)
                {
                    ExecuteEvents.Execute(hovered, pointer, ExecuteEvents.pointerExitHandler);
                    ExecuteEvents.Execute(hovered = target, pointer, ExecuteEvents.pointerEnterHandler);
                }
                for (int i = input[0] == 'D' ? 2 : 1; i > 0; i--)
                {
                    pointer.clickCount = clicks = target == clicked && Time.realtimeSinceStartup - clickTime < DoubleClickTime ? clicks + 1 : 1;
                    clicked = target;
                    clickTime = Time.realtimeSinceStartup;
                    ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
                    ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
                    ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
                }
            }
            else if (input == "Pad" || input == "Keyboard")
            {
                // The player takes up a pad (plugged in at the first use) or the keyboard again; the
                // actions of later lines come from it.
                if (input == "Pad" && Rewired.ReInput.controllers.Joysticks.Count == 0)
                    Scenery.Pad();
                EngineHost.InputDevice = input == "Pad" ? Rewired.ControllerType.Joystick : Rewired.ControllerType.Keyboard;
            }
            else if (Enum.TryParse(input, true, out key))
                EngineHost.PressKey(key);
            else if (axis != "UIHorizontal" && axis != "UIVertical")
                EngineHost.Press(input);
            // The event system's input module: moves, submit and cancel (pressed or held) go to the selected object.
            if (axis == "UIHorizontal" || axis == "UIVertical")
            {
                var sign = axis == words[0] ? 1 : -1;
                var move = new AxisEventData(EventSystem.current);
                move.moveVector = axis == "UIHorizontal" ? new Vector2(sign, 0) : new Vector2(0, sign);
                ExecuteEvents.Execute(selected, move, ExecuteEvents.moveHandler);
            }
            else if (input == "UISubmit" || Array.IndexOf(held, "UISubmit") >= 0)
                ExecuteEvents.Execute(selected, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
            else if (input == "UICancel" || Array.IndexOf(held, "UICancel") >= 0)
                ExecuteEvents.Execute(selected, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);
        }

        /// <summary>
        /// The boot scene: a canvas with the loading bar and the hidden "press any button" panel.
        /// </summary>
        static void BuildBootScene()
        {
            var canvas = Hidden("Canvas", null, typeof(RectTransform), typeof(Canvas));
            var loadingPanel = Part("Loading", canvas.transform);
            var anyButtonPanel = Hidden("PressAnyButton", canvas.transform);
            var loading = canvas.AddComponent<LoadingScene>();
            loading.progressBarFront = Part("ProgressBarFront", loadingPanel.transform, typeof(Image)).GetComponent<Image>();
            loading.loadingPanel = loadingPanel;
            loading.anyButtonPanel = anyButtonPanel;
            loading.mainCanvas = canvas.GetComponent<Canvas>();
            canvas.SetActive(true);
        }

        /// <summary>
        /// The main menu scene: music, event system, and a canvas whose menu manager opens the main
        /// menu with its start/continue and load buttons.
        /// </summary>
        static void BuildMainMenuScene()
        {
            GameLevel.Music();

            new GameObject("EventSystem", typeof(EventSystem));

            var canvas = Hidden("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(NorviVan.InputFocusManager), typeof(MenuManager));
            var menuObject = Part("MainMenu", canvas.transform, typeof(SimpleMenu), typeof(SelectedChildTracker));
            var startContinue = Part("StartContinue", menuObject.transform, typeof(Button));
            Part("Text", startContinue.transform, typeof(TextMeshProUGUI));
            var mainMenu = menuObject.AddComponent<MainMenu>();
            mainMenu.startContinueButton = startContinue;
            mainMenu.loadButton = Part("Load", menuObject.transform, typeof(Button));
            menuObject.GetComponent<SimpleMenu>().firstSelected = startContinue;
            canvas.GetComponent<MenuManager>().initialMenu = menuObject;
            Menus.FillMainMenu(mainMenu, canvas.transform);
            Scenery.MainMenu(canvas.transform);
            canvas.SetActive(true);
        }
    }
}
