using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace NorviVan.UI
{
    [RequireComponent(typeof(SimpleMenu))]
    public class MessageWindow : MonoBehaviour, ICancelHandler, ISubmitHandler
    {
        public SimpleMenu menu;
        public TextMeshProUGUI label;

        public void OnCancel(BaseEventData eventData)
        {
            menu.Close();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            menu.Close();
        }

        /// <summary>
        /// Inspector references take priority. The fallbacks fill only what is left unset.
        /// </summary>
        private void Awake()
        {
            if (menu == null)
            {
                menu = GetComponent<SimpleMenu>();
            }
            if (label == null)
            {
                label = GetComponentInChildren<TextMeshProUGUI>();
            }
        }

        public void SetLabel(string txt)
        {
            label.text = txt;
        }

        public void Show(string message)
        {
            SetLabel(message);
            // The menu is fetched again here in case Show runs before Awake.
            menu = GetComponent<SimpleMenu>();
            menu.Open();
        }
    }
}
