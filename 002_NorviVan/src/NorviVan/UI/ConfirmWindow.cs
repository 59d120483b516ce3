/*
 * Shows a yes/no prompt on a SimpleMenu and reports the answer as a bool to whoever asked.
 * Question sets the text, installs the caller's listener and opens the menu. Submit or cancel
 * input then goes to Accept or Cancel, which record the answer, close the menu and invoke
 * onResult.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using NorviVan.UI;

namespace NorviVan.UI
{
    /// <summary>
    /// Serializable so the bool event can be shown and wired up in the Inspector.
    /// </summary>
    [System.Serializable]
    public class ConfirmResultEvent : UnityEvent<bool>
    {
    }

    [RequireComponent(typeof(SimpleMenu))]
    public class ConfirmWindow : MonoBehaviour, ICancelHandler, ISubmitHandler
    {
        private SimpleMenu menu;
        public ConfirmResultEvent onResult = new ConfirmResultEvent();
        public TextMeshProUGUI label;

        private bool result = false;

        private bool Result
        {
            get { return result; }
        }

        public void OnCancel(BaseEventData eventData)
        {
            Cancel();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            Accept();
        }

        private void SignalResult()
        {
            onResult.Invoke(result);
        }

        public void Accept()
        {
            result = true;
            // Close is called before the listener runs, so a listener that opens another menu does
            // so after this one's close.
            menu.Close();
            SignalResult();
        }

        public void Cancel()
        {
            result = false;
            menu.Close();
            SignalResult();
        }

        private void Awake()
        {
            menu = GetComponent<SimpleMenu>();
        }

        public void SetLabel(string text)
        {
            label.text = text;
        }

        public void Question(string message, UnityAction<bool> onResult)
        {
            SetLabel(message);
            // Clearing first keeps each question to a single callback, so handlers from an earlier
            // Question call don't also receive this answer.
            this.onResult.RemoveAllListeners();
            this.onResult.AddListener(onResult);
            menu = GetComponent<SimpleMenu>();
            menu.Open();
        }
    }
}
