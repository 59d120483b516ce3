/*
 * Data for dialog content: text steps that map to XML with the speaker as an attribute and the
 * line as element text, and an action collection a dialog can run. DialogActions keeps forced
 * actions apart from menu actions, each pairing dialog lines with a callback and a flag to keep
 * the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NorviVan
{
    [System.Serializable]
    public class DialogTextStep
    {
        [XmlAttribute]
        public string character;

        [XmlText]
        public string text = "";
    }

    public class DialogActions
    {
        public struct DialogAction
        {
            public DialogTextStep[] dialog;
            /// <summary>
            /// if message != null shows that instead of first line of dialog
            /// </summary>
            public string message;
            public UnityAction action;
            public bool keepOpened;

            /// <summary>
            /// Only set by callers of the AddMenuAction overload taking a whole DialogAction; both
            /// other helpers leave it false.
            /// </summary>
            public bool isExplicit;
        }
        public List<DialogAction> forcedActions = new List<DialogAction>();
        public List<DialogAction> menuActions = new List<DialogAction>();

        public void AddForcedAction(DialogTextStep[] dialog, UnityAction action, bool keepOpened = false)
        {
            // Forced actions carry no message, so nothing replaces their first dialog line.
            forcedActions.Add(new DialogAction() { dialog = dialog, action = action, keepOpened = keepOpened });
        }

        public void AddMenuAction(string message, DialogTextStep[] dialog, UnityAction action, bool keepOpened = false)
        {
            menuActions.Add(new DialogAction() { dialog = dialog, message = message, action = action, keepOpened = keepOpened, isExplicit = false });
        }

        public void AddMenuAction(DialogActions.DialogAction action)
        {
            menuActions.Add(action);
        }
    }
}
