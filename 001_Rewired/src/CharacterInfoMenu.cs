/*
 * Shows the captain's level and experience in a panel that MenuManager slides in with an overlay,
 * and closes it when player 0 presses the Y special button. Show must run before Update, because
 * Update reads the Rewired player that Show fetches. The actionTaken flag lets Close start its
 * animation only once per opening, and Show resets it. The selection indicator stays at scale zero
 * while the panel moves and is restored only when the open animation's callback fires.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using Rewired;

public class CharacterInfoMenu : MonoBehaviour
{
    public GamepadMultiRowMenu characterMenu;
    public CharacterSkillWindow characterSkillWindow;
    public TextMeshProUGUI expTextExplanation;
    public TextMeshProUGUI levelIndicatorText;
    private Player inputHandler;
    private bool actionTaken;
    /// <summary>
    /// Off-screen anchor that the panel moves in from when opening and back to when closing.
    /// </summary>
    private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);
    public void Show()
    {
        gameObject.SetActive(true);
        inputHandler = ReInput.players.GetPlayer(0);
        actionTaken = false;

        GameSession session = Profile.getInstance().activeSession;

        levelIndicatorText.text = string.Format(TranslationHandler.Translate("level_header"), session.captain.captainExp.getLevel());

        // Experience is shown as current over the max-level amount in whole numbers. For example,
        // 1234.7 and 5000 display as "1234/5000", because the casts truncate rather than round.
        expTextExplanation.text = (int)(session.captain.captainExp.getExp()) + "/" + (int)session.captain.captainExp.getMaxLevelExp();

        characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.OpenWithOverlay(
            gameObject,
            characterMenu.gameObject,
            characterMenu,
            HiddenPos,
            new MenuManager.OnActionCallback(() =>
            {
                characterMenu.selectionIndicator.transform.localScale = Vector3.one;
            })
        );
    }

    private void Update()
    {
        if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
        {
            Close();
        }
    }
    public void ShowSkillWindow()
    {
        characterSkillWindow.Show(false);
    }
    public void Close()
    {
        if (!actionTaken)
        {
            characterMenu.interactable = false;
            actionTaken = true;
            characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
            MenuManager.CloseWithOverlay(
                gameObject,
                characterMenu.gameObject,
                characterMenu,
                HiddenPos,
                null,
                0.33f,
                true,
                true
            );
        }
    }
}
