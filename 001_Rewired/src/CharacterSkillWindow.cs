/*
 * Shows the talent-point window for the active captain and keeps its spare-points label current.
 * Show fills the labels, resets the one-shot actionTaken guard and opens the overlay. The
 * selection indicator stays scaled to zero until the opening animation finishes. Awake subscribes
 * to EXP_GAINED, so Receive refreshes the label while the window exists. Close runs once per Show,
 * whether it comes from the Y special button in Update or from a direct call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// The menu for spending talent points in the game.
/// </summary>
public class CharacterSkillWindow : MonoBehaviour, ObserverEngine.ObserverListener
{
    public GamepadMultiRowMenu characterMenu;
    public TextMeshProUGUI spareKnwoledgePoints;
    public Image levelProgress;

    private Rewired.Player inputHandler;
    /// <summary>
    /// Close sets this and Show clears it. While it is true, Update ignores input and Close does
    /// nothing, so the close animation starts only once.
    /// </summary>
    private bool actionTaken;

    static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);

    /// <summary>
    /// Presents the talent menu window.
    /// </summary>
    public void Show(bool visitingGiants)
    {
        gameObject.SetActive(true);
        spareKnwoledgePoints.text = string.Format(TranslationHandler.Translate("talent_points_remaining"), Profile.getInstance().activeSession.captain.GetSparePoints());
        levelProgress.fillAmount = Profile.getInstance().activeSession.captain.captainExp.getLevelProgress();
        inputHandler = Rewired.ReInput.players.GetPlayer(0);
        actionTaken = false;
        Profile.getInstance();
        // The indicator is hidden here and restored to full scale in the open callback, so it is
        // not seen during the slide-in.
        characterMenu.selectionIndicator.transform.localScale = Vector3.zero;

        MenuManager.OpenWithOverlay(gameObject, characterMenu.gameObject, characterMenu, HiddenPos,
        delegate {
            characterMenu.selectionIndicator.transform.localScale = Vector3.one;


        }, new Vector2(0f, -10f));

        SkillUpgradeButton[] activeButtons = GetComponentsInChildren<SkillUpgradeButton>();
        Debug.Log("Showing skill window. Amount of buttons found?" + activeButtons.Length);
        // Each SkillUpgradeButton under this window is told whether giants are being visited. The
        // default GetComponentsInChildren call skips inactive children, so buttons on those are
        // not initialised.
        for (int i = 0; i < activeButtons.Length; i++)
        {
            Debug.Log("Showing buttons..." + visitingGiants.ToString());
            activeButtons[i].Init(visitingGiants);
        }
    }

    /// <summary>
    /// Get triggered by observer system.
    /// </summary>
    private void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("EXP_GAINED", this);
    }

    private void Update()
    {
        if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
        {
            Close();
        }
    }

    public void Close()
    {
        if (!actionTaken)
        {
            // no longer able to interact after choosing
            HideHint();
            characterMenu.interactable = false;
            actionTaken = true;
            characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
            MenuManager.CloseWithOverlay(gameObject, characterMenu.gameObject, characterMenu, HiddenPos, null, 0.33f, true, true);
        }
    }

    public void HideHint()
    {
        EffectDirector.activeDirector.HideHint();
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        spareKnwoledgePoints.text = string.Format(TranslationHandler.Translate("talent_points_remaining"), Profile.getInstance().activeSession.captain.GetSparePoints());
    }
}
