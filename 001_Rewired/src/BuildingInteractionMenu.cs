/*
 * Builds and runs the pop-up menu for an island tile. Awake registers the one instance in
 * activeMenu and hides it. Init opens it and calls Refresh, which clears the old rows and puts
 * quest rows at the front of the option list. Refresh then lays out the rows (building options,
 * upgrade or crew hiring, demolish, cancel) and resizes the frame to fit. Row callbacks such as
 * SendOneWorker, UpgradeBuilding, DemolishBuilding and CompleteQuest change game state and then
 * close the menu. The options and yIndex fields carry state between Refresh, AddOption and those
 * callbacks.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildingInteractionMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The quest callbacks call ShowCharacter and CloseMenu through this reference
    /// instead of through this.
    /// </summary>
    public static BuildingInteractionMenu activeMenu;

    /// <summary>
    /// Off-screen position passed to MenuManager when the menu opens and closes.
    /// </summary>
    public static Vector2 hiddenPos = new Vector2(0, -1024);

    public GameObject optionPrefab;
    public GameObject blankTextPrefab;
    public GameObject resourceSliderPrefab;
    public Transform menuContainer;
    public RectTransform leftBorder;
    public RectTransform rightBorder;
    public GamepadMultiRowMenu menu;
    public TextMeshProUGUI header;
    public GraduallyFillingText fillingText;
    public ProductionBuildingDisplay producedGoods;
    /// <summary>
    /// Pooled blank-text rows, which the gamepad menu does not track. Refresh returns them to the
    /// pool and empties the list.
    /// </summary>
    public List<GameObject> otherElements = new List<GameObject>();

    /// <summary>
    /// A row with layout index i is placed at (33, -96 - 64 * i).
    /// </summary>
    const float BASE_OPTION_X = 33f;
    const float BASE_OPTION_Y = 96f;

    /// <summary>
    /// -1 means the container's starting height has not been captured yet. Refresh records it once
    /// and uses it as the minimum height.
    /// </summary>
    float baseH = -1f;

    /// <summary>
    /// Next gamepad row index. Only selectable rows increment it, so blank-text rows leave no gaps
    /// in gamepad navigation.
    /// </summary>
    int yIndex = 0;


    public CharacterPortrait characterPortrait;

    /// <summary>
    /// Current option list. Refresh replaces it and inserts quest rows into it, and every action
    /// callback reads options.tile from it.
    /// </summary>
    public BuildingProcessor.BuildingOptionList options;

    void Awake()
    {
        activeMenu = this;
        // The menu stays hidden until Init opens it.
        gameObject.SetActive(false);
    }

    public void HideCharacter()
    {
        characterPortrait.gameObject.SetActive(false);
    }

    public void ShowCharacter(string key, string text)
    {
        // Show runs even for an empty key. Only activating the portrait and setting the text
        // depend on the key being non-empty.
        characterPortrait.Show(key);

        if (key != "")
        {
            characterPortrait.gameObject.SetActive(true);

            // Moves the speech text to fit each portrait. An unknown key keeps whatever position
            // the previous character left.
            switch (key)
            {
                case "ash":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-175, 100);
                    break;
                case "uncle":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-185, 85);
                    break;
                case "carrot":
                case "sad_carrot":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-165,-200);
                    break;
                case "wiseman":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-180, 60);
                    break;
                case "yvo":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-130, 60);
                    break;
                case "ora":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-185, 70);
                    break;
                case "ian":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-170, 60);
                    break;
		        case "nea":
			        (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-180,60);
			        break;
		        case "ira":
                case "ira_grumpy":
                case "sam":
                    (fillingText.transform as RectTransform).anchoredPosition = new Vector2(-180, 60);
                    break;
                default:
                    break;
            }

            fillingText.Init(text);
        }
    }

    /// <summary>
    /// Spawns one pooled row of the kind the option asks for, places it at position, and registers
    /// selectable rows with the gamepad menu.
    /// </summary>
    public void AddOption(BuildingProcessor.BuildingOption optionData, Vector2 position, int index)
    {
        GameObject prefabToCreate = optionPrefab;

        if (optionData.blankText)
        {
            prefabToCreate = blankTextPrefab;
            // Blank text ignores the x offset and sits at x 0.
            position = new Vector2(0, position.y);
        }
        else if (optionData.resourceSlider)
        {
            prefabToCreate = resourceSliderPrefab;
            // Sliders also sit at x 0 and 12 units lower than the row's y. For example, row 2 is
            // at y -228, so its slider goes to -240.
            position = new Vector2(0, position.y - 12f);
        }
        GameObject obj = IxnenexPoolManager.Create(prefabToCreate, menuContainer.transform.position, Quaternion.identity);

        obj.transform.SetParent(menuContainer);
        // SetParent keeps world transform, so the scale is reset to one to match the local scale
        // of the UI container.
        obj.transform.localScale = Vector3.one;

        (obj.transform as RectTransform).anchoredPosition = position;

        if (optionData.blankText)
        {
            (obj.GetComponentInChildren<TextMeshProUGUI>(true)).text = optionData.name;

            // Tracked here so the next Refresh can return it to the pool, because it never enters
            // the gamepad menu.
            otherElements.Add(obj);
        }
        else if (optionData.resourceSlider)
        {
            // The cast with as gives null when the tile is not a ProductionTileStruct.
            obj.GetComponent<LimitSliderUI>().Init(optionData.name, ResourceLoader.GetMaxStackSize(optionData.name), options.tile as ProductionTileStruct);

            menu.Add(obj.GetComponent<Selectable>(), yIndex++);
        }
        else
        {
            obj.GetComponent<BuildingOptionUI>().Init(optionData.icon, optionData.name, optionData.clickCallback, optionData.hoverCallback);

            menu.Add(obj.GetComponent<Selectable>(), yIndex++);
        }
    }

    /// <summary>
    /// The open callback shows the selection indicator once the opening finishes. Refresh runs
    /// immediately with the indicator scaled to zero, so it doesn't appear early.
    /// </summary>
    public void Init(BuildingProcessor.BuildingOptionList options)
    {
        MenuManager.OpenWithOverlay(gameObject, menuContainer.gameObject, menu, hiddenPos, (() => {
            menu.selectionIndicator.transform.localScale = Vector3.one;
            menu.RefreshIndicator();
        }));
        HideCharacter();
        
        Refresh(options);
    }

    public void CloseMenuNoCallback()
    {
        // Hides the indicator before the closing starts.
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        CloseMenu(null);
    }

    /// <summary>
    /// Returns false only when the island belongs to the player and the tile has fewer people
    /// assigned than it needs (for example 1 of 3). The ownership lookup reads the options field,
    /// which Refresh assigns before calling this, so both refer to the same tile.
    /// </summary>
    public bool CanOperate(BuildingProcessor.BuildingOptionList temporaryOptions)
    {
        if (temporaryOptions.tile == null)
        {
            return true;
        }
        else
        {
            bool notPlayerIsland = Profile.getInstance().activeSession.currentMap.islands[options.tile.islandId].ownership != IslandMapStruct.Ownership.ByPlayer;

            if (notPlayerIsland)
                return true;
            else
            {
                if (Profile.getInstance().activeSession.currentMap.islands[options.tile.islandId].ownership == IslandMapStruct.Ownership.ByPlayer && temporaryOptions.tile.peopleToOperate > temporaryOptions.tile.peopleAssigned)
                    return false;
                else
                    return true;
            }
        }
    }

    /// <summary>
    /// Hides the portrait and any hint before handing the close over to MenuManager.
    /// onCloseCallback runs after the close, and it may be null.
    /// </summary>
    public void CloseMenu(MenuManager.OnActionCallback onCloseCallback)
    {
        HideCharacter();
        EffectDirector.activeDirector.HideHint();

        MenuManager.CloseWithOverlay(gameObject, menuContainer.gameObject, menu, hiddenPos, onCloseCallback);
    }

    /// <summary>
    /// Rebuilds every row for _options. The tile must be non-null, because it is read below without
    /// a null check.
    /// </summary>
    public void Refresh(BuildingProcessor.BuildingOptionList _options, bool enableIndicator = false)
    {
        options = _options;

        if (enableIndicator)
            menu.selectionIndicator.transform.localScale = Vector3.one;
        else
            menu.selectionIndicator.transform.localScale = Vector3.zero;

        yIndex = 0;
        menu.selectionIndicator.gameObject.SetActive(true);

        // Removes the previous selectable rows from the gamepad menu before new ones are added.
        menu.ClearButtons(true, true);

        int i = 0;
        for(i = 0; i < otherElements.Count; i++)
        {
            IxnenexPoolManager.Return(otherElements[i].gameObject);
        }
        otherElements.Clear();

        // null hides the produced-goods panel.
        var producedGoodsData = _options.tile.getGoodsProduced();
        if (producedGoodsData != null)
        {
            producedGoods.transform.parent.gameObject.SetActive(true);
            producedGoods.Init(TranslationHandler.Translate("goods_produced"), producedGoodsData);
        }
        else
        {
            producedGoods.transform.parent.gameObject.SetActive(false);
        }
        
        // Quests tied to this island tile.
        List < QuestGenerator.Quest > activeQuests = Profile.getInstance().activeSession.GetQuest(options.tile.islandId, options.tile.tileId);

        if (activeQuests != null)
        {
            // Each quest row is inserted at index 0. Quest rows therefore come before the
            // building's own options, and later quests appear above earlier ones; quests A then B
            // give B, A, options.
            for (int qIdx = 0; qIdx < activeQuests.Count; qIdx ++)
            {
                var qst = activeQuests[qIdx];

                if (qst != null)
                {
                    QuestGenerator.Quest.COMPLETION_STATUS currentStatus = qst.CanComplete(Profile.getInstance());

                    if (currentStatus == QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_FULLY)
                    {
                        // A per-iteration copy is needed because lambdas in a for loop all capture
                        // the same qIdx and would see its final value.
                        int id = qIdx;
                        if (qst.qType == QuestGenerator.QUEST_TYPE.MULTILAYER)
                        {
                            // A fully completable multilayer quest is offered only if its current
                            // step can complete automatically.
                            if ((qst as QuestGenerator.MultiLayerQuest).GetCurrentStep().CanCompleteAutomatically())
                                options.options.Insert(0, new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                                string.Format(TranslationHandler.Translate("complete_quest"), qst.GetName()), (() =>
                                    {
                                        CompleteQuest(activeQuests[id]);
                                    }),
                                    (() =>
                                    {
                                        ShowQuestInfo(activeQuests[id]);
                                    })));
                        }
                        else
                        {
                            options.options.Insert(0, new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                                string.Format(TranslationHandler.Translate("complete_quest"), qst.GetName()), (() =>
                                {
                                    CompleteQuest(activeQuests[id]);
                                }),
                                (() =>
                                {
                                    ShowQuestInfo(activeQuests[id]);
                                })));
                        }
                        
                    }
                    else if (currentStatus == QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_CURRENT_STEP)
                    {
                        // The code treats this status as coming from a multilayer quest and casts
                        // it to reach the current step.
                        QuestGenerator.MultiLayerQuest qstAsMulti = qst as QuestGenerator.MultiLayerQuest;
                        int id = qIdx;

                        if (qstAsMulti.GetCurrentStep().CanCompleteAutomatically())
                            options.options.Insert(0, new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                                qstAsMulti.GetCurrentStepName(), (() => {
                                    CompleteQuestPart(activeQuests[id]);
                                }),
                                (() =>
                                {
                                    ShowQuestInfo(activeQuests[id]);
                                })));
                    }
                    else
                    {
                        // Adds a row with no callbacks that reports unmet requirements. Multilayer
                        // quests whose specialIndex is "yv1" get no row.
                        if (qst.qType != QuestGenerator.QUEST_TYPE.MULTILAYER || (qst as QuestGenerator.MultiLayerQuest).specialIndex != "yv1")
                            options.options.Insert(0, new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                        string.Format(TranslationHandler.Translate("requirements_not_met"), qst.GetName()), null, null, true));
                    }
                }
            }
        }

        // From here on, i is the layout row index. After the last increment it equals the number
        // of rows above the cancel row.
        i = 0;

        float optionVerticalOffset = 64f;

        //hiring related code must be below activequests related code
        if (CanOperate(options))
        {
            for (; i < options.options.Count; i++)
            {
                AddOption(options.options[i], new Vector2(BASE_OPTION_X, - BASE_OPTION_Y - i * optionVerticalOffset), i);
            }

            if(options.tile != null)
            {
                if(Profile.getInstance().activeSession.currentMap.islands[options.tile.islandId].ownership == IslandMapStruct.Ownership.ByPlayer)
                {
                    if(BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey(options.tile.buildingType))
                    {
                        // The label shows buildingLevel + 2, and the cost in UpgradeBuilding uses
                        // buildingLevel + 1. At level 0, for example, the row reads level 2.
                        if(options.tile.buildingLevel < BuildingRequirements.POSSIBLE_BUILDINGS[options.tile.buildingType].maxLevel)
                        {
                            AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD,
                            string.Format(TranslationHandler.Translate("upgrade_to_level"), TranslationHandler.Translate(options.tile.buildingType), options.tile.buildingLevel + 2), 
                            (UpgradeBuilding), (ShowHoverTooltip)), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - i * optionVerticalOffset), i);
                            i++;
                        }
                    }
                }
            }
        }
        else
        {
            GameSession session = Profile.getInstance().activeSession;
            // The shortfall is peopleToOperate - peopleAssigned, for example 3 - 1 gives 2.
            AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL,
                string.Format(TranslationHandler.Translate("island_needs_x_crew"), options.tile.peopleToOperate - options.tile.peopleAssigned), 
                null, null, true), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - i * optionVerticalOffset), i);
            i++;

            // At least one crew member always stays on the ship. With a crew of 1, only the
            // "island and ship need crew" row is shown.
            if (session.getPlayerShip().crew > 1)
            {
                AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("send_one_worker"),
                (() => { SendOneWorker(); })), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - i * optionVerticalOffset), i);
                i++;

                if (session.getPlayerShip().crew > 2)
                {
                    // Both branches call SendAllYouCan; only the label depends on whether the ship
                    // can cover the need. A crew of 5 against a need of 2 gets the "necessary
                    // workers" label.
                    if (session.getPlayerShip().crew > options.tile.getNeededPeopleAmount())
                    {
                        AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("send_all_necessary_workers"),
                        (() => { SendAllYouCan(); })), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - i * optionVerticalOffset), i);
                    }
                    else
                    {
                        AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("send_all_you_can"),
                        (() => { SendAllYouCan(); })), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - i * optionVerticalOffset), i);
                    }
                    i++;
                }
            }
            else
            {
                AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("island_and_ship_need_crew"),
                null, null, true), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - i * optionVerticalOffset), i);
                i++;
            }
        }

        // Demolish is offered on player islands for known building types, whether or not the tile
        // is staffed.
        if(BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey(options.tile.buildingType))
        {
            if(Profile.getInstance().activeSession.currentMap.islands[options.tile.islandId].ownership == IslandMapStruct.Ownership.ByPlayer)
            {
                AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, 
                    TranslationHandler.Translate("demolish_building"), (DemolishBuilding), (ShowDemolishTooltip)), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - i * optionVerticalOffset), i);
                i++;
            }           
        }

        // Cancel is always the last row and does not increment i. Hovering it hides the portrait.
        AddOption(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("cancel_interaction"), 
            (CloseMenuNoCallback), (() => {HideCharacter();})), new Vector2(BASE_OPTION_X, -BASE_OPTION_Y - i * optionVerticalOffset), i);


        header.text = options.welcomeMessage;

        if (baseH == -1)
        {
            baseH = (menuContainer as RectTransform).sizeDelta.y;
        }

        RectTransform rt = (menuContainer.transform as RectTransform);

        // i leaves out the cancel row, so i + 1 is the total row count. With 6 rows above cancel,
        // the frame grows by 64 * 2 = 128, the borders become 398 tall, and the border texture
        // repeats 7 times vertically. With 4 or fewer, the base size and 5 repeats are used.
        if (i > 4)
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, baseH + optionVerticalOffset * (i - 4));
            leftBorder.sizeDelta = new Vector2(leftBorder.sizeDelta.x, 270 + (optionVerticalOffset * (i - 4)));
            rightBorder.sizeDelta = new Vector2(rightBorder.sizeDelta.x, 270 + (optionVerticalOffset * (i - 4)));

            leftBorder.gameObject.GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, i + 1);
            rightBorder.gameObject.GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, i + 1);
        }
        else
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, baseH);
            leftBorder.sizeDelta = new Vector2(leftBorder.sizeDelta.x, 270);
            rightBorder.sizeDelta = new Vector2(rightBorder.sizeDelta.x, 270);

            leftBorder.gameObject.GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, 5);
            rightBorder.gameObject.GetComponent<RawImage>().uvRect = new Rect(0, 0, 1, 5);
        }
        menu.RefreshIndicator();
    }

    /// <summary>
    /// Only animates walkers. Each worker gets a ship-to-building path, then a 0.2 s gap, then a
    /// spawned customer that is returned to the pool when its walk ends. The path is declared
    /// inside the loop, so each callback keeps its own path.
    /// </summary>
    public void SendPeople(int hiredCrew)
    {
        Sequence seq = DOTween.Sequence();

        for (int i = 0; i < hiredCrew; i++)
        {
            GameObject destination = LocalMapScene.instance.islandRenderer.getTileWithType(options.tile.buildingType);
            var path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(LocalMapScene.instance.dockingShip.gameObject, destination, false, "visitLeft");
            seq.AppendInterval(0.2f).AppendCallback(() =>
            {
                LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position, (GameObject obj) =>
                {
                    IxnenexPoolManager.Return(obj);
                });
            }
            );
        }
    }

    /// <summary>
    /// Moves one crew member from the ship to the tile, starts the walk animation and closes the
    /// menu.
    /// </summary>
    public void SendOneWorker()
    {
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();

        ship.RemoveCrew(1);
        options.tile.peopleAssigned++;

        SendPeople(1);       

        CloseMenuNoCallback();
    }

    public void SendAllYouCan()
    {
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();

        // If the ship has more crew than the tile needs, it sends exactly the shortfall and marks
        // the tile fully staffed. Otherwise it sends crew - 1. For example, a need of 4 with a
        // crew of 3 sends 2 and raises peopleAssigned by 2.
        if (options.tile.getNeededPeopleAmount() < ship.crew)
        {
            ship.RemoveCrew(options.tile.getNeededPeopleAmount());
            SendPeople(options.tile.getNeededPeopleAmount());
            options.tile.peopleAssigned = options.tile.peopleToOperate;
        }
        else
        {
            int count = ship.crew - 1;
            SendPeople(count);

            ship.RemoveCrew(count);
            options.tile.peopleAssigned += count;
        }

        CloseMenuNoCallback();
    }

    /// <summary>
    /// Asks for confirmation first. On yes, it removes the tile from the island at the session's
    /// islandId, fades out, and loads MapScene. The loading text appears only when the profile can
    /// save.
    /// </summary>
    public void DemolishBuilding()
    {
        if (options.tile != null)
        {
            ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("really_demolish"), TranslationHandler.Translate(options.tile.buildingType)), TranslationHandler.Translate("yes_demolish"),
                TranslationHandler.Translate("cancel"), (() =>
                {
                    Profile session = Profile.getInstance();

                    session.activeSession.currentMap.islands[session.activeSession.islandId].RemoveTile(options.tile.tileId);

                    Fader.instance.FadeNormalCallback(transform.parent.transform as RectTransform, 0, 1, 0.33f, true, (() => {

                        if (Profile.getInstance().CanSave())
                            LoadingIndicator.Show(TranslationHandler.Translate("saving"));

                        UnityEngine.SceneManagement.SceneManager.LoadScene("MapScene");
                    }));
                }), null, true);
        }
    }

    public void UpgradeBuilding()
    {
        if (options.tile != null)
        {
            Profile session = Profile.getInstance();

            // The cost is that of level buildingLevel + 1, adjusted by the captain's
            // upgrade-efficiency skill. ShowHoverTooltip repeats this calculation, so the two must
            // stay in step.
            var cost = BuildingRequirements.POSSIBLE_BUILDINGS[options.tile.buildingType].getUpgradeCost(options.tile.buildingLevel + 1, 
                session.activeSession.captain.gameSkills.availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects());

            // Resources and the ship's main container are both passed to the affordability check
            // and to the payment.
            if (ResourceCostHint.CanAfford(cost, session.activeSession.resources, session.activeSession.getPlayerShip().mainShipContainer))
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f, true, false, false, false, 0.1f);
                ResourceCostHint.Purchase(cost, session.activeSession.resources, session.activeSession.getPlayerShip().mainShipContainer);
                options.tile.Upgrade();
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_building_upgrade"));
            }
        }

        // The menu closes whether the upgrade succeeded or not.
        CloseMenuNoCallback();
    }

    /// <summary>
    /// Hover preview for the upgrade row. It shows the same label and cost that UpgradeBuilding
    /// uses, next to the menu container.
    /// </summary>
    public void ShowHoverTooltip()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, menuContainer.transform as RectTransform, menuContainer.transform.position, TranslationHandler.Translate(options.tile.buildingType), "", true,
            new Vector2(0, 0.5f), menuContainer.transform as RectTransform, new Vector2(0.5f, 0), false).GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(options.tile.buildingType),
            string.Format(TranslationHandler.Translate("upgrade_to_level"), TranslationHandler.Translate(options.tile.buildingType), options.tile.buildingLevel + 2), BuildingRequirements.POSSIBLE_BUILDINGS[options.tile.buildingType].getUpgradeCost(options.tile.buildingLevel + 1, 
          Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects()), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }

    public void ShowDemolishTooltip()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, menuContainer.transform as RectTransform, menuContainer.transform.position, 
            TranslationHandler.Translate("demolish_building"), TranslationHandler.Translate("demolish_hint"), true,
            new Vector2(0, 0.5f), menuContainer.transform as RectTransform, new Vector2(0.5f, 0), false);
    }


    /// <summary>
    /// Shows the quest's character line. While the tutorial waits for quest completion, the first
    /// quest in the list instead shows the "ash" portrait and a fixed line. An empty key shows
    /// nothing.
    /// </summary>
    public void ShowQuestInfo(QuestGenerator.Quest activeQuest)
    {
        string characterKey = activeQuest.GetCharName();

        string line = "";

        Profile session = Profile.getInstance();

        if (session.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING && session.activeSession.questList.IndexOf(activeQuest) == 0)
        {
            characterKey = "ash";
            line = "ash_take_letter";
        }

        if (characterKey != "")
        {
            if (line == "")
                line = activeQuest.GetCharLine();

            activeMenu.ShowCharacter(characterKey, TranslationHandler.Translate(line));
        }
    }


    /// <summary>
    /// Closes the menu first and does the work in the close callback. The status is checked again
    /// there because it may have changed. The effect flies from the target tile to the quest
    /// button, and the step processors get currentStep before CompleteStep runs.
    /// </summary>
    public void CompleteQuestPart(QuestGenerator.Quest activeQuest)
    {
        activeMenu.CloseMenu((() =>
        {
            QuestGenerator.MultiLayerQuest mlt = (activeQuest as QuestGenerator.MultiLayerQuest);

            if (activeQuest != null && mlt.CanComplete(Profile.getInstance()) == QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_CURRENT_STEP)
            {
                GameObject obj = LocalMapScene.instance.islandRenderer.islandList[mlt.GetTargetTileId()];

                EffectDirector.activeDirector.TakeQuestEffect(Camera.main.WorldToScreenPoint(obj.transform.position), ResourceGatheringSceneControls.instance.bottomActionMenu.questButton.transform.position + new Vector3(-32, 32));

                QuestAnimator.AnimateQuestStage(mlt);
                QuestAnimator.OnQuestStepProcessor(mlt.specialIndex, mlt.currentStep);

                mlt.CompleteStep(Profile.getInstance());
            }
        }));
    }

    /// <summary>
    /// Checks the quest again and, if it is fully complete, pays gold, tickets and experience, and
    /// raises faction reputation by expReward when the origin tile has a faction. It then removes
    /// the quest and advances the tutorial. The menu closes in every case, and the multilayer end
    /// processor runs in its callback.
    /// </summary>
    public void CompleteQuest(QuestGenerator.Quest activeQuest)
    {
        GameSession session = Profile.getInstance().activeSession;

        if (activeQuest != null && activeQuest.CanComplete(Profile.getInstance()) == QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_FULLY)
        {
            QuestAnimator.AnimateQuestStage(activeQuest);
            activeQuest.Complete(Profile.getInstance());

            AchievementWrapper.Complete(AchievementWrapper.AType.COMPLETED_A_QUEST);

            session.resources.ChangeMoneyBy(activeQuest.goldReward);
            session.resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, activeQuest.ticketReward);
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questDone, 1f, 1f, 1f, true, false, false, false, 0.1f);
            // The effect starts from the menu's tile, looked up by tileId in islandList. At most 5
            // tickets are shown flying, even for larger rewards.
            EffectDirector.activeDirector.FlyUpCoins(LocalMapScene.instance.islandRenderer.islandList[options.tile.tileId].gameObject, EffectDirector.activeDirector.uiGoldPanel, 7, 1);
            EffectDirector.activeDirector.FlyUpObject(EffectDirector.activeDirector.flyingTicketPrefab, null, 0.6f, LocalMapScene.instance.islandRenderer.islandList[options.tile.tileId].gameObject, EffectDirector.activeDirector.uiTicketPanel, Mathf.Min(activeQuest.ticketReward, 5), 2);

            session.captain.captainExp.GainExp(activeQuest.expReward);

            // An empty faction key means the origin tile has no faction, so no reputation is
            // granted.
            string factionKey = session.currentMap.islands[activeQuest.originIslandId].tiles[activeQuest.originIslandTile].getFactionKey();

            Debug.Log("Faction Key?" + factionKey);

            if (factionKey != "")
            {
                FactionRelationship.Faction.ReputationIncreaseResult increase = session.currentMap.factions.availableFactions[factionKey].IncreaseReputation(activeQuest.expReward);

                Debug.Log("New rep?" + increase.amount + " Got to new level?" + increase.reachedNewRep.ToString());

                if (increase.amount > 0)
                    FactionPanel.activeFactionPanel.Show(string.Format(TranslationHandler.Translate("reputation_rank"), session.currentMap.factions.availableFactions[factionKey].factionName, TranslationHandler.Translate(increase.repLevel.relationshipLevelNameKey)), 3f, increase, true);
            }

            session.RemoveQuest(activeQuest);
            session.AdvanceStep(GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING, GameSession.TUTORIAL_STEP.TASK_SELL);
        }

        activeMenu.CloseMenu((() => {

            if(activeQuest.qType == QuestGenerator.QUEST_TYPE.MULTILAYER)
                QuestAnimator.OnQuestOverProcessor((activeQuest as QuestGenerator.MultiLayerQuest).specialIndex);
            }
        ));
    }
}
