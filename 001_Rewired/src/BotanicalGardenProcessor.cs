/*
 * Runs the botanical garden restoration as three steps keyed on the tile's upgradeProgress. Step 0
 * is a rebuild paid with gold and lumber, step 1 is a replant paid with spices, tea and wheat, and
 * step 2 either starts the seed planting or shows a hint, depending on the "CD" session flag. The
 * garden is offered only when botanicalBuildingAvailable finds every required flag; otherwise a
 * single inert ruins line appears. Rebuild and ReplantSmall check affordability, then, after the
 * menu closes, spend the cost, advance upgradeProgress and ask the map to restore the garden at
 * the new level. getDescriptor shows the cost list for the current step.
 */
using UnityEngine;

public class BotanicalGardenProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor {
    public static GameObject botanicalDescprefab;
    /// <summary>
    /// The tile cast to its botanical type in the constructor; it is null if the struct is of
    /// another type.
    /// </summary>
    public BotanicalGardenTileStruct botanicalTile;
    /// <summary>
    /// Step 0 costs: 15,000 of the gold resource and 200 lumber items. The tooltip, descriptor,
    /// affordability check and purchase all read this array, so editing it changes all four.
    /// </summary>
    readonly ResourceCostHint.ResourceCostRecord[] ARCHITECTURE_REQUIREMENTS = new ResourceCostHint.ResourceCostRecord[] {
        new ResourceCostHint.ResourceCostRecord(15000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
        new ResourceCostHint.ResourceCostRecord(200, ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber")
        };
    /// <summary>
    /// Step 1 costs: 40 each of three items, shared by the same four users as the architecture
    /// costs.
    /// </summary>
    readonly ResourceCostHint.ResourceCostRecord[] REPLANT_REQUIREMENTS = new ResourceCostHint.ResourceCostRecord[] {
        new ResourceCostHint.ResourceCostRecord(40, ResourceCostHint.ResourceCostRecord.resType.item, "res_spices"),
        new ResourceCostHint.ResourceCostRecord(40, ResourceCostHint.ResourceCostRecord.resType.item, "res_tea"),
        new ResourceCostHint.ResourceCostRecord(40, ResourceCostHint.ResourceCostRecord.resType.item, "res_wheat")
        };

    public BuildingProcessor.BuildingOptionList getBuildingOptions() {
        var buildingOptionList = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_botanical"), tile);
        if(botanicalBuildingAvailable(Profile.getInstance())) {
            // A progress above 2 matches no branch, so the menu shows only its header.
            if(botanicalTile.upgradeProgress == 0) {
                buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("rebuild_botanical"), Rebuild, ShowBotanicalArchitectureTooltip));
            } else if(botanicalTile.upgradeProgress == 1) {
                buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("replant_botanical_small"), ReplantSmall, ShowBotanicalReplantTooltip));
            } else if(botanicalTile.upgradeProgress == 2) {
                // Without the "CD" flag, a quest hint option with no action is added instead of
                // the planting.
                if(Profile.getInstance().activeSession.hasFlag("CD")) {
                    buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("plant_seeds"), ReplantLarge));
                } else {
                    buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_22_decode_scroll_tip")));
                }
            }
        } else {
            buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("garden_in_ruins"), null, null, true));
        }
        return buildingOptionList;
    }

    public GameObject getDescriptor() {
        var newGameObject = IxnenexPoolManager.Create(botanicalDescprefab, Vector3.zero, Quaternion.identity);
        // Stays null at step 2 and beyond, or while the garden is unavailable, so the panel gets
        // no cost records.
        ResourceCostHint.ResourceCostRecord[] resourceCostHintRecords = null;
        if(botanicalBuildingAvailable(Profile.getInstance())) {
            if(botanicalTile.upgradeProgress == 0) {
                resourceCostHintRecords = ARCHITECTURE_REQUIREMENTS;
            } else if(botanicalTile.upgradeProgress == 1) {
                resourceCostHintRecords = REPLANT_REQUIREMENTS;
            }
        }
        // The botanical prefab must carry a LighthouseInfoDisplay, since that component's Init
        // fills the panel.
        newGameObject.GetComponentInChildren<LighthouseInfoDisplay>().Init(TranslationHandler.Translate("ixnenex_botanical"), resourceCostHintRecords);
        return newGameObject;
    }
    public void Rebuild() {
        // Affordability is checked against session resources and the main ship container before
        // the menu closes; the purchase runs later, inside the close callback, without a second
        // check.
        if(ResourceCostHint.CanAfford(ARCHITECTURE_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer)) {
            BuildingInteractionMenu.activeMenu.CloseMenu(() => {
                ResourceCostHint.Purchase(ARCHITECTURE_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
                // Advances after paying, and RestoreGarden receives the new level, for example 0
                // becomes 1.
                botanicalTile.upgradeProgress++;
                LocalMapScene.instance.RestoreGarden(botanicalTile.upgradeProgress);
            });
        } else {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_garden_rebuilding"));
        }
    }

    public void ReplantSmall() {
        if(ResourceCostHint.CanAfford(REPLANT_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer)) {
            BuildingInteractionMenu.activeMenu.CloseMenu(() => {
                ResourceCostHint.Purchase(REPLANT_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
                botanicalTile.upgradeProgress++;
                LocalMapScene.instance.RestoreGarden(botanicalTile.upgradeProgress);
            });
        } else {
            // Reuses the rebuild failure message for the replant step.
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_garden_rebuilding"));
        }
    }
    /// <summary>
    /// Costs nothing and leaves upgradeProgress unchanged; it only plays the botanical notes after
    /// the menu closes.
    /// </summary>
    public void ReplantLarge() {
        BuildingInteractionMenu.activeMenu.CloseMenu(() => {
            LocalMapScene.instance.PlayBotanicalNotes();
        });
    }



    public BotanicalGardenProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        botanicalTile = relatedStruct as BotanicalGardenTileStruct;
        if(botanicalDescprefab == null) {
            botanicalDescprefab = Resources.Load("buildinginfo/botanical", typeof(GameObject)) as GameObject;
        }
    }

    /// <summary>
    /// True only when all seven flags S1 to S6 and SC are set; any one missing returns false.
    /// </summary>
    public static bool botanicalLetterAvailable(Profile p) {
        return p.activeSession.hasFlag("S1") && p.activeSession.hasFlag("S2") && p.activeSession.hasFlag("S3") && p.activeSession.hasFlag("S4") && p.activeSession.hasFlag("S5") && p.activeSession.hasFlag("S6") && p.activeSession.hasFlag("SC");
    }
    /// <summary>
    /// Requires flag "17" on top of every flag the letter check needs.
    /// </summary>
    public static bool botanicalBuildingAvailable(Profile p) {
        return botanicalLetterAvailable(p) && p.activeSession.hasFlag("17");
    }

    /// <summary>
    /// Opens a cost hint pinned to the menu container that outside clicks do not dismiss, listing
    /// the architecture costs against current resources and ship cargo.
    /// </summary>
    public void ShowBotanicalArchitectureTooltip() {
        EffectDirector.activeDirector.ShowHint(
                prefab: EffectDirector.activeDirector.resourceCostHintPrefab,
                parentCanvasTransform: BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
                pos: BuildingInteractionMenu.activeMenu.menuContainer.transform.position,
                titleText: TranslationHandler.Translate(tile.buildingType),
                descriptionText: "",
                showPivot: true,
                showPivotPos: new Vector2(0f, 0.5f),
                showPivotTransform: BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
                showPivotTransformPivot: new Vector2(0.5f, 0f),
                destroyOnExternalClick: false
            ).GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(tile.buildingType), TranslationHandler.Translate("restore_garden_architecture"), ARCHITECTURE_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }


    /// <summary>
    /// Same hint layout, but with the replant costs and the small-plants description.
    /// </summary>
    public void ShowBotanicalReplantTooltip() {
        EffectDirector.activeDirector.ShowHint(
                prefab: EffectDirector.activeDirector.resourceCostHintPrefab,
                parentCanvasTransform: BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
                pos: BuildingInteractionMenu.activeMenu.menuContainer.transform.position,
                titleText: TranslationHandler.Translate(tile.buildingType),
                descriptionText: "",
                showPivot: true,
                showPivotPos: new Vector2(0f, 0.5f),
                showPivotTransform: BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
                showPivotTransformPivot: new Vector2(0.5f, 0f),
                destroyOnExternalClick: false
            ).GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(tile.buildingType), TranslationHandler.Translate("restore_garden_small_plants"), REPLANT_REQUIREMENTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }
}
