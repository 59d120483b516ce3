/*
 * Shows an obtained item's icon and translated name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace NorviVan.UI {
    public class ItemObtained : MonoBehaviour
    {
        public Image itemIcon;
        public Image frame;
        public TMP_Text text;
        public GameObject movingPart;

        public void SetData(ItemDescription item) {
            itemIcon.sprite = item.sprite;
            text.text = TranslationHandler.Translate(item.id);
        }

        void Update() {
            // Copied every frame, so any tint or fade applied to the icon also shows on the frame.
            frame.color = itemIcon.color;
        }
    }
}
