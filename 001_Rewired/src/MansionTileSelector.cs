/*
 * Runs the mansion tile picker: five tabs, one per mansion layer, each listing that layer's tiles
 * grouped by subgroup in a scrollable, gamepad-navigable grid. Show must come first, as it stores
 * the MansionDisplay the other methods use. SetStage builds tileGroups from the layer's tileset
 * and Refresh turns them into buttons. Picking a tile or the eraser hands control to
 * MansionDisplay, with Refocus passed along to re-enable the menu. Closing checks for changes and
 * offers a modal; scene controls stay disabled from Show until the close animation ends.
 */
using DG.Tweening;
using Rewired;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MansionTileSelector : MonoBehaviour
{
    /// <summary>
    /// Preview image sized by ShowPart; Show clears it to no sprite and zero size.
    /// </summary>
    public Image activePartTarget;

    public Button eraserButton;
    /// <summary>
    /// eraserDown is shown while removal is active, eraserUp otherwise.
    /// </summary>
    public Sprite eraserDown;
    public Sprite eraserUp;

    MansionTileStruct.MansionLayer currentStage;

    /// <summary>
    /// Indexed by the same 0–4 set number as sampleImages in SetStage: 0 structure, 1 columns, 2
    /// facade, 3 decorations, 4 ground.
    /// </summary>
    public Button[] modeButtons;

    public Image referenceImage;

    public Sprite[] sampleImages;

    bool basePosSet;
    /// <summary>
    /// The menu's resting position, captured once on the first Show. Opening and closing slide the
    /// menu between it and 250 units to its left.
    /// </summary>
    Vector2 basePos;

    public TextMeshProUGUI header;
    public ResourceCostDisplays blockPriceHint;
    public RectTransform listContainer;

    public GamepadMultiRowMenu menu;

    public GameObject tileButtonPrefab;
    public GameObject sectionPrefab;

    bool adjustable;

    /// <summary>
    /// Tiles of the current layer keyed by subGroupIndex, then by tile id. SetStage rebuilds it and
    /// Refresh reads it.
    /// </summary>
    public Dictionary<string, Dictionary<int, MansionTileImage>> tileGroups;

    public Dictionary<int, MansionTileImage> currentSelectedTileset;
    /// <summary>
    /// Also the column count in Refresh, where a tile's gamepad row is its counter / 5.
    /// </summary>
    public const int TILES_PER_ROW = 5;
    const int Y_TILE_DISTANCE = 27;
    const int GROUP_HEADER_HEIGHT = 44;

    const float BASE_X = 0f;
    const float ISLAND_X = 15f;
    const float CITY_X = 31f;

    const float CITY_DISTANCE_X = 147f;

    /// <summary>
    /// Sum of section heights from the last Refresh, compared with baseHeight to size the scroll
    /// content.
    /// </summary>
    float totalHeight;

    const float SCROLL_SPEED = .5f;
    const float SCROLL_DELAY = .2f;

    public UnityEngine.UI.ScrollRect scrollableRect;

    public MansionCostsWindow mansionCostWindow;

    /// <summary>
    /// Re-shows the full costs and is handed to MansionDisplay as a callback.
    /// </summary>
    public void ShowMansionCosts()
    {
        mansionCostWindow.Show(mansionDisplay.mansionCosts, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, mansionDisplay.mansion.inventory);
    }

    /// <summary>
    /// The list container's height on its first enable, taken as the visible area. A value under 1
    /// marks it as not yet captured, so OnEnable tries again.
    /// </summary>
    float baseHeight;

    Rewired.Player inputHandler;

    MansionDisplay mansionDisplay;

    private void OnEnable()
    {
        // Rewired player 0 supplies the gamepad buttons polled in Update.
        inputHandler = ReInput.players.GetPlayer(0);
        if (baseHeight < 1f)
        {
            baseHeight = listContainer.rect.height;
        }
    }

    public void Show(MansionDisplay _display, bool reset)
    {
        // Scene controls stay off until CloseWithCallback's slide-out completes.
        LocalMapScene.instance.sceneControls.disableControls = true;

        activePartTarget.sprite = null;
        activePartTarget.rectTransform.sizeDelta = Vector2.zero;

        mansionDisplay = _display;

        mansionCostWindow.Show(mansionDisplay.mansionCosts, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, mansionDisplay.mansion.inventory);

        MusicHolder.instance.PlayButtonConfirm();
        if(!basePosSet)
        {
            basePosSet = true;
            basePos = (menu.transform as RectTransform).anchoredPosition;
        }

        // Without reset the previous tab and its tileGroups are kept. Refresh needs tileGroups, so
        // the first Show must pass reset true.
        if(reset)
        {
            SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
        }

        // The selection indicator stays hidden during the slide-in. The completion callback shows
        // it only when the tab has tiles, then calls the cost window with null costs, which leaves
        // it open but empty.
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250f, 0f), () => {
            if (currentSelectedTileset.Count > 0)
            {
                menu.selectionIndicator.transform.localScale = Vector3.one;
                menu.RefreshIndicator();

                mansionCostWindow.Show(null, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, mansionDisplay.mansion.inventory);
            }
        }, basePos, true, true, true);

        Refresh();
    }

    /// <summary>
    /// Moves one tab up in the order basics, columns, facade, decorations, ground. The switch sets
    /// that order, and a stage with no case only refreshes.
    /// </summary>
    public void SwapModeUp()
    {
        if ((int)currentStage > 0)
        {
            switch (currentStage)
            {
                case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
                    SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
                    break;
                case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
                    SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
                    break;
                case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
                    SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
                    break;
                case MansionTileStruct.MansionLayer.GROUND_DECOR:
                    SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
                    break;
            }

            Refresh();
        }
    }

    /// <summary>
    /// The mirror of SwapModeUp, one tab down; here too the switch, not the enum's numbers, decides
    /// the next tab.
    /// </summary>
    public void SwapModeDown()
    {
        if ((int)currentStage < 4)
        {
            switch (currentStage)
            {
                case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
                    SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
                    break;
                case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
                    SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
                    break;
                case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
                    SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
                    break;
                case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
                    SetStage(MansionTileStruct.MansionLayer.GROUND_DECOR);
                    break;
            }

            Refresh();
        }
    }

    public void SetStage(MansionTileStruct.MansionLayer newStage)
    {
        // spriteSet indexes both modeButtons and sampleImages and stays 0 for a stage no case
        // handles. Each button is stopped with DOKill and put back at x 45, so a half-finished
        // slide from a quick tab change can't leave it offset; only the chosen one then slides to
        // x 60 over .4 s.
        int spriteSet = 0;

        //Reset the buttons to default positions;
        for (int i = 0; i < modeButtons.Length; i++) {
            (modeButtons[i].transform as RectTransform).DOKill();
            (modeButtons[i].transform as RectTransform).anchoredPosition =
                new Vector2(45f, (modeButtons[i].transform as RectTransform).anchoredPosition.y);
        }

        currentStage = newStage;
        
        switch(newStage)
        {
            case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
                spriteSet = 0;
                currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.structTileImages;
                header.text = TranslationHandler.Translate("tab_structure");
                break;

            case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
                spriteSet = 3;
                currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.structureDecorTileImages;
                header.text = TranslationHandler.Translate("tab_decorations");
                break;

            case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
                spriteSet = 2;
                currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.facadeTileImages;
                header.text = TranslationHandler.Translate("tab_facade");
                break;

            case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
                spriteSet = 1;
                currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.columnTileImages;
                header.text = TranslationHandler.Translate("tab_columns");
                break;

            case MansionTileStruct.MansionLayer.GROUND_DECOR:
                spriteSet = 4;
                currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.groundDecorImages;
                header.text = TranslationHandler.Translate("tab_ground");
                break;
        }

        (modeButtons[spriteSet].transform as RectTransform).DOAnchorPosX(60f, .4f);

        referenceImage.sprite = sampleImages[spriteSet];

        // Groups keep the tileset's enumeration order, and tile ids stay unique within a group
        // because they are the tileset's own keys.
        tileGroups = new Dictionary<string, Dictionary<int, MansionTileImage>>();
        
        foreach (var p in currentSelectedTileset) {
            if (!tileGroups.ContainsKey(p.Value.subGroupIndex))
            {
                tileGroups.Add(p.Value.subGroupIndex, new Dictionary<int, MansionTileImage>());
            }

            tileGroups[p.Value.subGroupIndex].Add(p.Key, p.Value);
        }

        // If the eraser is active, removal restarts for the new layer so erasing follows the tab
        // change.
        if (mansionDisplay.getCurrentCursorMode() == MansionDisplay.CURSOR_MODE.REMOVAL)
        {
            mansionDisplay.StartRemoval(currentStage, Refocus, ShowMansionCosts);
            eraserButton.image.sprite = eraserDown;

        } else
        {
            eraserButton.image.sprite = eraserUp;
        }
    }

    /// <summary>
    /// Called when a tile or the eraser is picked; Refocus calls FadeOutBg again with .5 in place
    /// of the first 0.
    /// </summary>
    public void HideOverlay()
    {
        FadeUtil.FadeOutBg(gameObject, 0.25f, 0f, 0f);
    }

    /// <summary>
    /// Reopens the menu, then switches the tab and rebuilds the list; the four methods below do the
    /// same for the other layers.
    /// </summary>
    public void SwitchToStructureSelection()
    {
        MenuManager.AttemptOpen(menu, true);
        SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
        Refresh();
    }

    public void SwitchToFacadeSelection()
    {
        MenuManager.AttemptOpen(menu, true);
        SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
        Refresh();
    }

    public void SwitchToStructureDecorSelection()
    {
        MenuManager.AttemptOpen(menu, true);
        SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
        Refresh();
    }

    public void SwitchToStairColumnSelection()
    {
        MenuManager.AttemptOpen(menu, true);
        SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
        Refresh();
    }

    public void SwitchToGroundDecorSelection()
    {
        MenuManager.AttemptOpen(menu, true);
        SetStage(MansionTileStruct.MansionLayer.GROUND_DECOR);
        Refresh();
    }

    public void Close()
    {
        Close(null);
    }

    /// <summary>
    /// With no changes the window closes and the callback runs after the slide-out. With changes
    /// the cost window is refreshed and the callback is dropped on every path. If affordable, yes
    /// pays, approves and closes, and no discards and closes. If unaffordable, the left choice gets
    /// no callback, so only Discard closes the panel.
    /// </summary>
    public void Close(Util.VoidCallback callback)
    {
        if (mansionDisplay.HasMadeChanges())
        {
            mansionCostWindow.Show(mansionDisplay.mansionCosts, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, mansionDisplay.mansion.inventory);
            if (mansionDisplay.CanAfford(Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, mansionDisplay.mansion.inventory))
            {
                ModalMenu.currentMenu.Show(TranslationHandler.Translate("mansion_changed_confirm_purchase"),
                    TranslationHandler.Translate("mansion_yes"), TranslationHandler.Translate("mansion_no"),
                    () => //left, a, YES
                {
                    mansionDisplay.Purchase(Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, mansionDisplay.mansion.inventory);
                    mansionDisplay.ApproveRedesign();

                    CloseWithCallback(null);
                }, () => //right, b, NO
                {
                    //Discard
                    mansionDisplay.CancelRedesign();

                    CloseWithCallback(null);
                },
                true);
            } else
            {
                ModalMenu.currentMenu.Show(TranslationHandler.Translate("mansion_not_enough_resources"),
                    TranslationHandler.Translate("mansion_go_back"), TranslationHandler.Translate("mansion_discard"),
                    null, () => //right, b, Discard
                {
                    //Discard
                    mansionDisplay.CancelRedesign();

                    CloseWithCallback(null);
                },
                true);
            }
        } else
        {
            CloseWithCallback(callback);
        }
     }

    /// <summary>
    /// Finalizes the design, hides the costs and slides the menu out. Only once that animation
    /// completes are scene controls re-enabled and the callback, if any, invoked.
    /// </summary>
    public void CloseWithCallback(Util.VoidCallback callback)
    {
        mansionDisplay.FinalizeDesign();
        mansionCostWindow.Hide();
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250f, 0f), () => {       
        LocalMapScene.instance.sceneControls.disableControls = false;
            if (callback != null)
            {
                callback.Invoke();
            }
        },
        0.33f, true, true);
    }

    private void Update()
    {
        if(menu.interactable)
        {
            // R1 and R2 are held buttons and scroll every frame; R1 passes -1, which moves toward
            // the top. The others use GetButtonDown, so one press acts once, and the else-if chain
            // takes at most one per frame.
            if (inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName()))
            {
                ScrollGamepad(-1f);
            }
            else if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName()))
            {
                ScrollGamepad(1f);
            }

            // L1 and L2 switch to the tab above and below, X picks the eraser and Y leaves the
            // designer.
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetL1SpecialName()))
            {
                SwapModeUp();
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetL2SpecialName()))
            {
                SwapModeDown();
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
            {
                EnableDeleteMode();
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
            {
                Close();
            }
        }

    }

    public void ScrollDown(float amount = .1f)
    {
        // Both scroll methods clamp normalized y to 0..1 and pin x to 0; from .05, ScrollDown(.1)
        // lands at 0.
        scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Max(0f, scrollableRect.normalizedPosition.y - amount));
    }

    public void ScrollUp(float amount = .1f)
    {
        scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Min(1f, scrollableRect.normalizedPosition.y + amount));
    }

    Vector2 getLinepos(int lineIdx)
    {
        return new Vector2(0f, -30 * lineIdx - 1);
    }

    private void Refresh()
    {
        // The selection indicator lives in listContainer but is moved out first, so
        // ReturnAllChildren doesn't take it with the tiles, and then put back.
        menu.selectionIndicator.transform.SetParent(transform);
        Util.ReturnAllChildren(listContainer);
        menu.selectionIndicator.transform.SetParent(listContainer);

        totalHeight = 0f;
        menu.ClearButtons(false, false);

        // tileCntr counts grid cells including padding, so tileCntr % 5 is the column. rowsUsed
        // counts tile rows above the current point, and extraRows counts groups already placed,
        // each adding one header height.
        int tileCntr = 0;
        int rowsUsed = 0;
        int extraRows = 0;

        foreach(var p in tileGroups)
        {
            int groupRowsUsed = 0;
            GameObject newSectionObj = IxnenexPoolManager.Create(sectionPrefab, Vector3.zero, Quaternion.identity);
            newSectionObj.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(p.Key);
            newSectionObj.transform.SetParent(listContainer);
            newSectionObj.transform.localScale = Vector3.one;
            RectTransform sectionRect = newSectionObj.transform as RectTransform;
            // A header's top is the rows above times 27 plus the headers above times 44. For
            // example, a first group of 7 tiles fills rows 0 and 1, pads to 10 and leaves rowsUsed
            // at 2, so the second header sits at -(1+2)×27 - 44 = -125.
            sectionRect.anchoredPosition = new Vector2(0f, -(extraRows+rowsUsed) * Y_TILE_DISTANCE - GROUP_HEADER_HEIGHT * (extraRows));

            foreach (var tilePair in p.Value)
            {
                var perkObj = IxnenexPoolManager.Create(tileButtonPrefab, Vector3.zero, Quaternion.identity);
                perkObj.transform.SetParent(listContainer);
                perkObj.transform.localScale = Vector3.one;
                // Tiles sit 36 apart from x 25, one header height below their own group's header.
                // In that first group, tiles 0–4 are at y -44 and tiles 5–6 at y -71.
                perkObj.GetComponent<Image>().sprite = tilePair.Value.tileSprite;
                (perkObj.transform as RectTransform).anchoredPosition = new Vector2(25 + 36 * (tileCntr % 5), 
                    -(extraRows + rowsUsed) * Y_TILE_DISTANCE - GROUP_HEADER_HEIGHT * (extraRows+1));

                Button perkButton = perkObj.GetComponent<Button>();
                // Gamepad rows follow grid rows, tileCntr / 5.
                menu.Add(perkButton, tileCntr / TILES_PER_ROW);

                tileCntr++;

                // tileCntr was just incremented, so % 5 == 1 means this tile opened a row.
                // groupRowsUsed sizes the section; 7 plain tiles give 2.
                if (tileCntr % TILES_PER_ROW == 1 || tilePair.Value.newLine)
                {
                    groupRowsUsed++;
                }

                //Add a new row if it fills up the existing one or we explicitly enter new row
                if (tileCntr % TILES_PER_ROW == 0 || tilePair.Value.newLine)
                {
                    rowsUsed++;
                }

                // A fresh click event and cleared triggers leave the button with only this tile's
                // listeners, even if the pooled object arrives with earlier ones.
                Button.ButtonClickedEvent cEvent = new Button.ButtonClickedEvent();
                cEvent.AddListener(() => {
                    menu.MenuDisable(true);
                    HideOverlay();
                        
                    eraserButton.image.sprite = eraserUp;
                    // MansionDisplay gets the tile's id, sprite and the current layer, with
                    // Refocus and ShowMansionCosts as callbacks into this panel.
                    mansionDisplay.StartDesign(tilePair.Key, tilePair.Value.tileSprite, currentStage, () => {
                        Refocus();
                    }, ShowMansionCosts);
                });

                perkButton.onClick = cEvent;

                EventTrigger eventTrigger = perkButton.GetComponent<EventTrigger>();
                Util.VoidCallback EnlargeCallback = () => {
                    blockPriceHint.Init(TranslationHandler.Translate("mansion_block_cost"), tilePair.Value.costs);
                    ShowPart(tilePair.Value.tileSprite);
                };

                eventTrigger.triggers.Clear();

                // Select covers gamepad navigation and PointerEnter covers the mouse; both show
                // the tile's cost and preview.
                Util.AddEventTriggerListener(eventTrigger, EventTriggerType.Select, EnlargeCallback);
                Util.AddEventTriggerListener(eventTrigger, EventTriggerType.PointerEnter, EnlargeCallback);

                // A newLine tile pads the counter to the next multiple of 5 so the following tile
                // starts at column 0; a counter of 3 becomes 5.
                if(tilePair.Value.newLine && tileCntr % TILES_PER_ROW != 0)
                {
                    tileCntr += (5-tileCntr % TILES_PER_ROW);
                }
            }

            // Section height is the header, 27 per row and 14 of padding; 2 rows give 44 + 54 + 14
            // = 112.
            sectionRect.sizeDelta = new Vector2(sectionRect.sizeDelta.x, GROUP_HEADER_HEIGHT + groupRowsUsed * Y_TILE_DISTANCE + 14);
            
            totalHeight += sectionRect.sizeDelta.y;
            extraRows++;

            // A partly filled last row hasn't bumped rowsUsed yet, so it is counted here and the
            // counter padded, which starts the next group at column 0.
            if(tileCntr % 5 != 0)
            {
                tileCntr += 5 - tileCntr % 5;
                rowsUsed++;
            }
        }

        // Only the height beyond baseHeight is added to the container's sizeDelta. At or under it
        // the list fits, and AdjustElement won't scroll.
        if(totalHeight > baseHeight)
        {
            adjustable = true;
            listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, totalHeight - baseHeight);
        }
        else
        {
            adjustable = false;
            listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, 0f);
        }
        // Each rebuild returns to the top, and the indicator is moved last so it draws over the
        // tiles.
        scrollableRect.normalizedPosition = new Vector2(0f, 1f);

        menu.selectionIndicator.transform.SetAsLastSibling();
    }

    public void ScrollGamepad(float scrollDir)
    {
        // Moves half the normalized range per second, scaled by frame time and clamped to 0..1; at
        // 60 fps one frame moves about .008. A direction of -1 raises y, and ScrollRect's
        // normalized y of 1 is the top.
        float newVal = scrollableRect.normalizedPosition.y - .5f * Time.deltaTime * scrollDir;

        if(newVal < 0f)
        {
            newVal = 0f;
        } else if(newVal > 1f)
        {
            newVal = 1f;
        }

        scrollableRect.normalizedPosition = new Vector2(0f, newVal);
    }

    public void Refocus()
    {
        // Undoes what a tile click or EnableDeleteMode did: the eraser shows up, and the menu is
        // enabled and reopened, with the background restored through FadeUtil.
        eraserButton.image.sprite = eraserUp;
        menu.MenuEnable(true);
        MenuManager.AttemptOpen(menu, true);
        FadeUtil.FadeOutBg(gameObject, .25f, .5f, 0f);
    }

    public void AdjustElement()
    {
        // Scrolls to the focused button only when the last Refresh found the list taller than
        // baseHeight.
        if (adjustable)
        {
            menu.ScrollwithButtonPress(scrollableRect, listContainer);
        }
    }

    public void EnableDeleteMode()
    {
        // Acts unless design is on and the cursor is already in removal, so a second X press while
        // erasing does nothing.
        if(!mansionDisplay.designEnabled || mansionDisplay.getCurrentCursorMode() != MansionDisplay.CURSOR_MODE.REMOVAL)
        {
            eraserButton.image.sprite = eraserDown;

            menu.MenuDisable(true);
            HideOverlay();

            mansionDisplay.StartRemoval(currentStage, Refocus, ShowMansionCosts);
        }
    }

    public void ShowPart(Sprite sprite)
    {
        activePartTarget.sprite = sprite;

        // Starts at 3× pixel size and keeps it if both sides are at most 50. Otherwise it drops to
        // 2× and then halves until both fit. A 16×16 sprite stays 48×48; a 32×20 one goes 96×60,
        // then 64×40, then 32×20.
        float spriteTargetWidth = sprite.rect.width * 3f;
        float spriteTargetHeight = sprite.rect.height * 3f;
        bool resetSize = false;

        while (spriteTargetWidth*2f > 100f || spriteTargetHeight * 2f > 100f)
        {

            if(!resetSize)
            {
                resetSize = true;
                spriteTargetWidth = sprite.rect.width * 2f;
                spriteTargetHeight = sprite.rect.height * 2f;

            } else
            {
                spriteTargetWidth /= 2f;
                spriteTargetHeight /= 2f;
            }
        }

        activePartTarget.rectTransform.sizeDelta = new Vector2(spriteTargetWidth, spriteTargetHeight);

        // preserveAspect keeps the sprite's proportions within the computed box.
        activePartTarget.preserveAspect = true;
    }

}
