using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button for purchasing a ship module.
/// </summary>
public class UpgradePartButton : MonoBehaviour
{
    /// <summary>
    /// Looked up in Init, so the component must sit on the same object before Init runs.
    /// </summary>
    MultirowMenuButton button;

    [HideInInspector]
    public ShipData.SHIP_ADDON upgrade_key;
    public TextMeshProUGUI upgradeName;
    public Image upgradeImage;

    public delegate void OnUpgradeRequest(ShipData.SHIP_ADDON addon);
    private OnUpgradeRequest onUpgradeRequest;


    /// <summary>
    /// Must be called before the button is selected or pressed; the key indexes
    /// MODULE_PURCHASE_REQUIREMENTS, so it must be present in that table.
    /// </summary>
    public void Init(ShipData.SHIP_ADDON _upgrade_key, OnUpgradeRequest _upgradeRequest, Sprite buttonSprite)
    {
        button = GetComponent<MultirowMenuButton>();
        upgrade_key = _upgrade_key;
        onUpgradeRequest = _upgradeRequest;

        upgradeName.text = TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[upgrade_key].name);
        upgradeImage.sprite = buttonSprite;
    }

    public void OnSelect()
    {
        Debug.Log("Upgrade part button selected");

        // The CONTROL entry gets a taller hint (0.75 instead of 0.6 of the height), as its text
        // differs from a normal module description.
        GameObject newHint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab,
                                                                    (RectTransform)transform.parent,
                                                                    transform.position, "", "", true,
                                                                    new Vector2(1f, upgrade_key == ShipData.SHIP_ADDON.CONTROL ? 0.75f : 0.6f),
                                                                    (RectTransform)transform.parent.transform.parent,
                                                                    new Vector2(0f, 0f), true);

        string addonDesc = string.Format(TranslationHandler.Translate("install_module"),
                                            TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[upgrade_key].name),
                                            TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[upgrade_key].name + "_desc"));

        // CONTROL is not a purchasable module, so its text replaces the formatted install
        // description built above.
        if (upgrade_key == ShipData.SHIP_ADDON.CONTROL)
        {
            addonDesc = TranslationHandler.Translate("modules_go_back");
        }

        GameSession session = Profile.getInstance().activeSession;

        // With the "FM" flag set, every button shows the CONTROL costs instead of the module's own
        // costs.
        newHint.GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[upgrade_key].name), addonDesc,
                                                       session.hasFlag("FM") ? ShipData.MODULE_PURCHASE_REQUIREMENTS[ShipData.SHIP_ADDON.CONTROL].costs : ShipData.MODULE_PURCHASE_REQUIREMENTS[upgrade_key].costs,
                                                       Profile.getInstance().activeSession.resources,
                                                       Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }

    public void OnPress()
    {
        // Throws if Init was never called, because the callback is only assigned there.
        onUpgradeRequest(upgrade_key);
    }
}

public class CampaignVictoryMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu; // The menu
    public Image targetImage; // Image object to handle background images
    public GraduallyFillingText fillText; // The text object for the ending quotes
    public Sprite[] endingSprites; // The sprites storyboarded after defeating the game
    public string[] endingTextQuotes; // Quotes to accompany when the images change in the story.
    public AudioClip endingMusic; // Ending music
    private Rewired.Player inputHandler;

    private GraduallyFillingText activeText; // Internal storage for the text being animated
    private const float NEXT_FRAME_DELAY = 5f; // Timer for the next frame to pop up after animations.
    private int frame = -1; // The current frame we're on.
    /// <summary>
    /// Holding cancel runs the whole slideshow, tweens and delays included, at triple speed;
    /// releasing it restores normal speed.
    /// </summary>
    private void Update()
    {
        if(inputHandler.GetButton(PlayerInputAxes.GetCancelButtonName()))
        {
            Time.timeScale = 3f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }
    // Every time we get to the next frame, update and after a delay, continue
    void NextFrame()
    {
        // Starts at -1, so the first call shows frame 0. The number of quotes decides how many
        // frames there are; sprites may be fewer.
        frame++;
        
        if (frame >= endingTextQuotes.Length)
        {
            // after the last frame, return to the menu
            MusicHandler.currentHandler.FadeOutMusic(4f);
            FadeUtil.FadeOutBg(this.gameObject, 0.25f, 1f, 0.8f, null);
            // The 4 second wait matches the music fade-out, so the scene change happens after it
            // ends.
            DOTween.Sequence().AppendInterval(4f).AppendCallback(() => { BackToMenu(); });
            return;
        }
        // if only we have a sprite for this segment, transition it.
        // Just a silly little image transition fade.
        if (frame < endingSprites.Length && endingSprites[frame] != null)
        {
            // The sprite changes only once the image is fully faded out, so the swap is never
            // visible.
            targetImage.DOFade(0f, 0.5f).OnComplete(delegate
            {
                targetImage.sprite = endingSprites[frame];
                targetImage.DOFade(1f, 0.5f);
            });
        }
        else
        {
            // With no sprite for this frame the image stays hidden and the text moves up 240 units
            // to fill the space.
            targetImage.DOFade(0f, 0.5f);
            ((RectTransform)fillText.transform).DOAnchorPosY(((RectTransform)fillText.transform).anchoredPosition.y + 240f, 0.5f);
        }
        // Each frame chains the next: 3 seconds after the text finishes filling, NextFrame runs
        // again until the quotes run out.
        fillText.Init(TranslationHandler.Translate(endingTextQuotes[frame]), false, delegate ()
             {
                 DOTween.Sequence().AppendInterval(3f).AppendCallback(delegate
                {
                    NextFrame();
                });
             }, (0.05f / 1.2f));
    }

    /// <summary>
    /// Shows the campaign ending menu.
    /// </summary>
    public void Show()
    {
        // Must be set before Update reads it; Update will throw if it runs before Show.
        inputHandler = Rewired.ReInput.players.GetPlayer(0);
        // Fancy overlay appearance
        GameObject.Find("BottomMenu").SetActive(false);
        GameObject.Find("ResourceHolder").SetActive(false);
        MenuManager.OpenWithOverlay(this.gameObject, menu.gameObject, menu, new Vector2(0f, -1500f), delegate ()
                 {
                     MusicHandler.currentHandler.PlayMusic(endingMusic,1f,true,1.5f);
                     FadeUtil.FadeOutBg(this.gameObject, 1.5f, 0.9f, 0.5f, delegate ()
                     {
                         NextFrame();
                     }
                     );
                 }, new Vector2(0f, 0f), true, false, false);
    }

    /// <summary>
    /// Exits back to the main menu.
    /// </summary>
    public void BackToMenu()
    {
        // The win condition is marked triggered before the save, so the saved profile records the
        // campaign as finished.
        Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition.triggered = true;
        Profile.getInstance().Save(true);
        LoadingIndicator.Show(TranslationHandler.Translate("saving"));
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenuScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
        MusicHandler.currentHandler.FadeOutMusic(0.5f);
    }
}
