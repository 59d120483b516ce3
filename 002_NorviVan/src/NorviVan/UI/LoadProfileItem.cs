/*
 * Renders one save slot as either an empty profile or a numbered profile with its money. It can
 * also erase its own session and redraw itself from the refreshed profile data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NorviVan.UI;

namespace NorviVan.UI
{
    public class LoadProfileItem : MonoBehaviour, IDataItemDisplay
    {
        public TextMeshProUGUI label;
        public TextMeshProUGUI moneyLabel;
        public Image moneyIcon;
        private ProfileDisplayData data;

        public void SetData(object obj)
        {
            data = (ProfileDisplayData)obj;
            bool isEmpty = data.session.empty;
            moneyLabel.gameObject.SetActive(!isEmpty);
            moneyIcon.enabled = !isEmpty;
            if (isEmpty)
            {
                label.text = string.Format(TranslationHandler.Translate("Empty profile"));
            }
            else
            {
                // Slots are shown one-based, so index 0 reads as Profile 1.
                label.text = string.Format(TranslationHandler.Translate("Profile {0}"), data.index + 1);
            }
            moneyLabel.text = string.Format("{0}", data.session.money);
        }

        public ProfileDisplayData GetItem()
        {
            return data;
        }

        public object GetData()
        {
            return data;
        }

        public void EraseThis()
        {
            Profile.GetData().ClearSession(data.index);
            // Re-reads the slot after clearing, so the display uses the session object the profile
            // now holds. It then redraws through SetData.
            data.session = Profile.GetData().sessions[data.index];
            SetData(data);
        }
    }
}
