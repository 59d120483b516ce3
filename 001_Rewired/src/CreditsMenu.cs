/*
 * Opens a credits overlay and, once the open animation has finished, scrolls the credits text
 * upward. The text loops back to its start position after it passes its own height.
 */
using UnityEngine;
using TMPro;

public class CreditsMenu : MonoBehaviour
{
    public GamepadMultiRowMenu creditMenu;
    public TextMeshProUGUI creditsText;

    private bool isOpen; // whether or not the credits are being shown.

    public void Open()
    {
        MenuManager.OpenWithOverlay(gameObject, creditMenu.gameObject, creditMenu, new Vector2(0f, -1500f), delegate
        {
            isOpen = true;
        });
        isOpen = false;
        creditsText.rectTransform.anchoredPosition = new Vector2(0f, BASE_CREDITS_POS);
    }

    public void Close()
    {
        MenuManager.CloseWithOverlay(gameObject, creditMenu.gameObject, creditMenu, new Vector2(0f, -1500f), null, 0.33f, true, true);
    }

    private const float BASE_CREDITS_POS = -100f;
    private const float SCROLL_SPEED = 30f;

    public void Update()
    {
        if (isOpen)
        {
            // Unscaled time keeps the scrolling independent of Time.timeScale. At 30 units per
            // second, a 0.5 s frame moves the text 15 units.
            creditsText.rectTransform.anchoredPosition += new Vector2(0, SCROLL_SPEED * Time.unscaledDeltaTime);

            if (creditsText.rectTransform.anchoredPosition.y > creditsText.rectTransform.sizeDelta.y)
            {
                creditsText.rectTransform.anchoredPosition = new Vector2(0f, BASE_CREDITS_POS);
            }
        }
    }
}
