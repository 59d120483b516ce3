/*
 * Builds and runs the bottom bar of action buttons that a gamepad menu steps through. Refresh
 * picks the buttons to show from map mode, island ownership, caravans and build permission. It
 * adds them to row 0 of bottomMenu in a fixed order, counts them in btnCount and sizes the bar to
 * match. Show opens the menu with the cursor on the last of them, and each Show...Hint method pops
 * a translated hint over one button. Hide closes the menu after a short delay and sets closing
 * until that delay has passed.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using Rewired;
using Random = UnityEngine.Random;

public class BottomActionMenu : MonoBehaviour
{
    public Sprite manageIslandSprite;
    public Sprite manageIslandSpritePressed;
    public Sprite buyIslandSprite;

    public Button addCaravanButton;
    public Button pauseButton;
    public Button characterPerkButton;
    public Button travelButton;
    public Button manageIslandButton;
    public Button questButton;
    public Button priceTableButton;

    public GamepadMultiRowMenu bottomMenu;
    /// <summary>
    /// Set by Hide and cleared once its delayed close has run, 0.05 seconds later.
    /// </summary>
    public bool closing = false;

    /// <summary>
    /// Only Refresh sets this, and only for an unowned island or one the player owns; in map mode
    /// or for any other ownership it keeps the value from an earlier call. ShowPurchaseManageHint
    /// reads it to choose between purchase and manage text.
    /// </summary>
    bool ownsIsland = false;
    /// <summary>
    /// Number of buttons the last Refresh put into the menu; it sets the bar width and the column
    /// that Show and Refresh select.
    /// </summary>
    int btnCount;

    /// <summary>
    /// Does nothing while the component is inactive, for example after Refresh(false, ...), so a
    /// hidden bar plays no sound and opens no menu.
    /// </summary>
    public void Show()
    {
        if (isActiveAndEnabled)
        {
            MusicHolder.instance.PlayButtonConfirm();
            MenuManager.AttemptOpen(bottomMenu, true);
            // btnCount - 1 equals the position of the last button Refresh added to row 0, e.g. 5
            // for a six-button island bar.
            bottomMenu.SetX(btnCount - 1);
        }
    }
    /// <summary>
    /// Rebuilds the bar on every call: the menu's buttons are cleared first so repeated calls never
    /// stack duplicates, and pause is always added first. With showMenu false only the object is
    /// hidden, and btnCount and the button list keep their last values.
    /// </summary>
    public void Refresh(bool showMenu, IslandMapStruct.Ownership ownership, bool mapMode, bool hasCaravans, bool canAddBuildings, bool pauseOnly = false)
    {
        if (showMenu)
        {
            gameObject.SetActive(true);

            bottomMenu.ClearButtons(false, false);
            bottomMenu.Add(pauseButton,0);

            if (!pauseOnly)
            {
                if (mapMode)
                {
                    // The four are pause, perks, prices and journal; the journal button is added
                    // below.
                    btnCount = 4;
                    if (hasCaravans)
                    {
                        addCaravanButton.gameObject.SetActive(true);
                        btnCount += 1;
                        bottomMenu.Add(addCaravanButton, 0);
                    }
                    else
                    {
                        addCaravanButton.gameObject.SetActive(false);
                    }

                }
                else
                {
                    // The island view counts pause, perks, prices, journal and travel here,
                    // because travel is added further down without changing btnCount.
                    btnCount = 5;
                    addCaravanButton.gameObject.SetActive(false);
                }

                bottomMenu.Add(characterPerkButton, 0);
                bottomMenu.Add(priceTableButton, 0);
                questButton.gameObject.SetActive(true);
                bottomMenu.Add(questButton, 0);

                if (!mapMode)
                {
                    switch (ownership)
                    {
                        case IslandMapStruct.Ownership.None:
                            ownsIsland = false;
                            manageIslandButton.gameObject.SetActive(true);
                            manageIslandButton.GetComponent<Image>().sprite = buyIslandSprite;
                            break;
                        case IslandMapStruct.Ownership.ByPlayer:
                            ownsIsland = true;
                            // Without permission to add buildings the manage button is hidden even
                            // on an owned island, so the bar is one button shorter.
                            if (canAddBuildings)
                            {
                                manageIslandButton.gameObject.SetActive(true);
                                manageIslandButton.GetComponent<Image>().sprite = manageIslandSprite;
                                // SpriteState is a struct, so the copy is edited and then assigned
                                // back, because editing the copy alone would not change the
                                // button. The pressed and disabled states both get the pressed
                                // sprite.
                                SpriteState spriteState = manageIslandButton.GetComponent<Button>().spriteState;
                                spriteState.pressedSprite = manageIslandSpritePressed;
                                spriteState.disabledSprite = manageIslandSpritePressed;
                                manageIslandButton.GetComponent<Button>().spriteState = spriteState;
                            }
                            else
                            {
                                manageIslandButton.gameObject.SetActive(false);
                            }
                            break;
                        default:
                            manageIslandButton.gameObject.SetActive(false);
                            break;
                    }
                }
                else
                {
                    manageIslandButton.gameObject.SetActive(false);
                }

                // Checking the button's active state keeps the count in step with the switch
                // above. Only the None branch and the permitted ByPlayer branch leave it active,
                // so only those add one to btnCount.
                if (manageIslandButton.gameObject.activeInHierarchy)
                {
                    bottomMenu.Add(manageIslandButton, 0);
                    btnCount += 1;
                }

                if (!mapMode)
                {
                    travelButton.gameObject.SetActive(true);
                    bottomMenu.Add(travelButton, 0);
                }
                else
                {
                    travelButton.gameObject.SetActive(false);
                }
            }
            else
            {
                // Pause-only mode hides every other button so none stays visible from an earlier
                // refresh.
                btnCount = 1;
                addCaravanButton.gameObject.SetActive(false);
                characterPerkButton.gameObject.SetActive(false);
                travelButton.gameObject.SetActive(false);
                manageIslandButton.gameObject.SetActive(false);
                questButton.gameObject.SetActive(false);
                priceTableButton.gameObject.SetActive(false);
            }

            (bottomMenu.transform as RectTransform).sizeDelta = new Vector2(68 * btnCount, 64);
            // The width set just above is 68 per button with a height of 64: six buttons give 408
            // by 64 and pause-only gives 68 by 64. The cursor then moves to the last button.
            bottomMenu.SetX(btnCount -1);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Each hint method passes the same layout arguments to EffectDirector.ShowHint and differs
    /// only in the button it attaches to and the translation keys for title and body.
    /// </summary>
    public void ShowTravelHint()
    {
        EffectDirector.activeDirector.ShowHint(
                            EffectDirector.activeDirector.errorHintPrefab,
                            travelButton.transform.transform as RectTransform,
                            travelButton.transform.position,
                            TranslationHandler.Translate("fly_somewhere_else"),
                            TranslationHandler.Translate("fly_somewhere_else_explanation"),
                            true,
                            new Vector2(1, 0),
                            travelButton.transform as RectTransform,
                            new Vector2(0.5f, 1.5f),
                            false
        );
    }
    public void ShowPurchaseManageHint()
    {
        // ownsIsland comes from the last Refresh, so title and body switch between purchase and
        // manage wording together.
        EffectDirector.activeDirector.ShowHint(
                            EffectDirector.activeDirector.errorHintPrefab,
                            manageIslandButton.transform as RectTransform,
                            manageIslandButton.transform.position,
                            ownsIsland ? TranslationHandler.Translate("manage_island") : TranslationHandler.Translate("purchase_island"),
                            ownsIsland ? TranslationHandler.Translate("manage_island_desc") : TranslationHandler.Translate("purchase_island_desc"),
                            true,
                            new Vector2(1, 0),
                            manageIslandButton.transform as RectTransform,
                            new Vector2(0.5f, 1.5f),
                            false
        );
    }
    public void ShowPriceTableHint()
    {
        EffectDirector.activeDirector.ShowHint(
                            EffectDirector.activeDirector.errorHintPrefab,
                            priceTableButton.transform as RectTransform,
                            priceTableButton.transform.position,
                            TranslationHandler.Translate("view_known_prices"),
                            TranslationHandler.Translate("view_known_prices_desc"),
                            true,
                            new Vector2(1, 0),
                            priceTableButton.transform as RectTransform,
                            new Vector2(0.5f, 1.5f),
                            false
        );
    }
    public void ShowPerkButtonHint()
    {
       
        EffectDirector.activeDirector.ShowHint(
                            EffectDirector.activeDirector.errorHintPrefab,
                            characterPerkButton.transform as RectTransform,
                            characterPerkButton.transform.position,
                            TranslationHandler.Translate("view_skills_and_perks"),
                            TranslationHandler.Translate("view_skills_and_perks_desc"),
                            true,
                            new Vector2(1, 0),
                            characterPerkButton.transform as RectTransform,
                            new Vector2(0.5f, 1.5f),
                            false
        );
    }
    public void ShowPauseButtonHint()
    {

        EffectDirector.activeDirector.ShowHint(
                            EffectDirector.activeDirector.errorHintPrefab,
                            pauseButton.transform as RectTransform,
                            pauseButton.transform.position,
                            TranslationHandler.Translate("pause_menu"),
                            TranslationHandler.Translate("pause_menu_desc"),
                            true,
                            new Vector2(1, 0),
                            pauseButton.transform as RectTransform,
                            new Vector2(0.5f, 1.5f),
                            false
        );
    }
    public void ShowCaravanButtonHint()
    {
       
        EffectDirector.activeDirector.ShowHint(
                            EffectDirector.activeDirector.errorHintPrefab,
                            addCaravanButton.transform as RectTransform,
                            addCaravanButton.transform.position,
                            TranslationHandler.Translate("start_new_caravan"),
                            TranslationHandler.Translate("start_new_caravan_desc"),
                            true,
                            new Vector2(1, 0),
                            addCaravanButton.transform as RectTransform,
                            new Vector2(0.5f, 1.5f),
                            false
        );
    }
    public void ShowQuestHint()
    {
        
        EffectDirector.activeDirector.ShowHint(
                            EffectDirector.activeDirector.errorHintPrefab,
                            questButton.transform as RectTransform,
                            questButton.transform.position,
                            TranslationHandler.Translate("journal"),
                            TranslationHandler.Translate("journal_desc"),
                            true,
                            new Vector2(1, 0),
                            questButton.transform as RectTransform,
                            new Vector2(0.5f, 1.5f),
                            false
        );
    }

    /// <summary>
    /// Passes no button to the active EffectDirector, so any of the Show...Hint methods above is
    /// undone by this one call.
    /// </summary>
    public void HideHint()
    {
        EffectDirector.activeDirector.HideHint();
    }
    /// <summary>
    /// The hint is removed first so it does not outlive the bar. Without instant the close waits
    /// for a 0.05 second DOTween interval. With instant the menu closes at once and the delayed
    /// step still runs, so AttemptClose is called twice. closing stays true until the delayed step
    /// finishes.
    /// </summary>
    public void Hide(bool instant)
    {
        HideHint();
        if (instant)
        {
            MenuManager.AttemptClose(bottomMenu);
        }
        closing = true;
        DOTween.Sequence()
            .AppendInterval(0.05f)
            .OnComplete(() =>
            {
                MenuManager.AttemptClose(bottomMenu);
                closing = false;
            });
    }
}
