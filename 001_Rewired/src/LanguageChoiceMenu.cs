using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Language picker: one button per language code, one per row. The choice is stored in
/// Profile.preliminaryLanguage, where the loading scene waits for it and the profile load and the
/// main menu apply it. It is silent: in the loading scene no settings are loaded yet, so the music
/// handler is not connected.
/// </summary>
public class LanguageChoiceMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    public Button[] languageButtons;
    // Same order as languageButtons, e.g. "en".
    public string[] languageCodes;

    private MenuManager.OnActionCallback onClosed;
    private bool buttonsConnected;

    public void Show(MenuManager.OnActionCallback _onClosed = null)
    {
        onClosed = _onClosed;
        menu.ClearButtons();
        for (int i = 0; i < languageButtons.Length; i++)
        {
            menu.Add(languageButtons[i], i);
            if (!buttonsConnected)
            {
                int languageIdx = i;
                languageButtons[i].onClick.AddListener(() => Choose(languageIdx));
            }
        }
        buttonsConnected = true;
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0f, -1500f), delegate
        {
            menu.RefreshIndicator();
        }, Vector2.zero, true, false);
    }

    public void Choose(int languageIdx)
    {
        Profile.preliminaryLanguage = languageCodes[languageIdx];
        TranslationHandler.getInstance().SetLanguage(Profile.preliminaryLanguage);
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0f, -1500f), delegate
        {
            if (onClosed != null)
            {
                onClosed();
            }
        }, 0.33f, true, false);
    }
}
