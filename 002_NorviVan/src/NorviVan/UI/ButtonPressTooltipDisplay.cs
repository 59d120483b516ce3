/*
 * Draws a button hint on this object's Image and a text field in one of three modes: nothing, a
 * keyboard key sprite with the key name as text, or a controller sprite alone. Visibility is kept
 * separately as canvas alpha. ShowHideElements combines it with the mode, and each setter calls it
 * after changing state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorviVan.UI
{
    public class ButtonPressTooltipDisplay : MonoBehaviour
    {
        public int pNum;
        private Image img;
        public TextMeshProUGUI textHint;
        public CanvasGroup canvasGroup;
        public bool currentlyVisible = true;

        public Sprite keyboardSprite;
        public Sprite currentSprite;

        enum Mode { None, Keyboard, Sprite }

        private Mode mode;

        private void Awake()
        {
            // Awake must run before any Set call, since every setter ends in ShowHideElements,
            // which uses img.
            img = GetComponent<Image>();
        }

        private void ShowHideElements()
        {
            if (!currentlyVisible || mode == Mode.None)
            {
                img.enabled = false;
                textHint.enabled = false;
                return;
            }

            img.enabled = true;

            textHint.enabled = mode == Mode.Keyboard;
        }

        public void SetVisible(bool visible)
        {
            // Returning early on an unchanged value keeps the per-frame calls from the tooltip
            // from redoing the alpha and element toggles.
            if (currentlyVisible == visible)
            {
                return;
            }
            currentlyVisible = visible;
            canvasGroup.alpha = visible ? 1 : 0;
            ShowHideElements();
        }

        public void ShowNone()
        {
            mode = Mode.None;
            ShowHideElements();
        }

        public void SetKeyWithText(string text)
        {
            mode = Mode.Keyboard;
            img.sprite = keyboardSprite;
            textHint.text = text;
            ShowHideElements();
        }

        public void SetKey(int keyCode, string text)
        {
            SetKeyWithText(text);
        }

        public void SetControllerButton(Sprite sprite)
        {
            mode = Mode.Sprite;
            currentSprite = sprite;
            img.sprite = sprite;
            ShowHideElements();
        }
    }
}
