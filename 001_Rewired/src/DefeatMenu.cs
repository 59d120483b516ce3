/*
 * Presents the defeat overlay with a message chosen by the outcome, then either returns to the
 * main menu or simply closes. Show records whether this is a full game over, and BackToMenu later
 * reads that to choose between ending the session and dismissing the overlay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DefeatMenu : MonoBehaviour
{
    public Canvas canvas;
    private bool isGameOver;

    public GamepadMultiRowMenu defeatMenu;
    public GameObject defeatMenuContainer;
    public TextMeshProUGUI defeatMessage;

    public void Show(bool _isGameOver, int bail)
    {
        MenuManager.OpenWithOverlay(gameObject, defeatMenuContainer, defeatMenu, new Vector2(0f, -1500f), delegate
        {
            defeatMenu.selectionIndicator.gameObject.SetActive(true);
            defeatMenu.RefreshIndicator();
        });
        isGameOver = _isGameOver;
        // The indicator stays hidden during the slide-in and is re-enabled and repositioned by the
        // open callback.
        defeatMenu.selectionIndicator.gameObject.SetActive(false);
        if (_isGameOver)
        {
            defeatMessage.text = TranslationHandler.Translate("defeat_message");
        }
        else
        {
            // Without a game over, a positive bail fills the loan message with that amount. Zero
            // or a negative value shows the no-loan message instead.
            if (bail > 0)
            {
                defeatMessage.text = string.Format(TranslationHandler.TranslateRichText("defeat_message_bank_loan"), bail);
            }
            else
            {
                defeatMessage.text = string.Format(TranslationHandler.Translate("defeat_message_bank_loan_ok"), new object[0]);
            }
        }
    }

    public void BackToMenu()
    {
        UnityEvent fadeToMenuEvent = new UnityEvent();
        if (isGameOver)
        {
            SingletonTemplate<Fader>.instance.SetColor(Color.black);
            // This runs when the fader invokes the event. The session is marked as not started and
            // saved before the main menu scene replaces this one.
            fadeToMenuEvent.AddListener(delegate
            {
                Profile.getInstance().activeSession.gameStarted = false;
                Profile.getInstance().Save(true);
                LoadingIndicator.Show(TranslationHandler.Translate("saving"));
                SceneManager.LoadScene("MainMenuScene", LoadSceneMode.Single);
            });

            MusicHandler.currentHandler.FadeOutMusic(0.5f);
            SingletonTemplate<Fader>.instance.Fade((RectTransform)canvas.transform, 0f, 1f, 1f, true, fadeToMenuEvent);
        }
        else
        {
            MenuManager.CloseWithOverlay(gameObject, defeatMenuContainer, defeatMenu, new Vector2(0f, -1500f), null, 0.33f, true, true);
        }
    }
}
