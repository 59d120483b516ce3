/*
 * Drives the interaction menu for a shipwreck island that can become a chicken farm.
 * getBuildingOptions reads the tile's status, chickenStage, chickenGrowth, eggsStored and
 * wheatStored to decide which entries appear. Each action edits that same
 * ShipWreckChickenTileStruct, then either rebuilds the menu through getBuildingOptions or
 * refreshes the ShipwreckChicken visuals on the first rendered island. Within this class,
 * chickenStage moves from EMPTY to NEEDS_EGG when 100 wheat is delivered, and from NEEDS_EGG to
 * GROWING when an egg is put. getDescriptor picks the info box shown beside the menu, and the
 * constructor caches both description prefabs in static fields shared by all instances.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;

public class ShipWreckProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// The same tile passed to the base constructor, cast with as, so it is null when that tile is
    /// not a ShipWreckChickenTileStruct; the menu, descriptor and action methods read and write it
    /// directly.
    /// </summary>
    private ShipWreckChickenTileStruct shipwreckTile;

    /// <summary>
    /// Loaded by the first constructor call and then shared by every instance; used for the plain
    /// text descriptor in every case except the chicken info view.
    /// </summary>
    public static GameObject shipwreckDescPrefab = null;
    public static GameObject chickenDescPrefab = null;

    /// <summary>
    /// A single cost record of 100 res_wheat, passed to the hint in ExplainCosts; DeliverWheat
    /// checks and removes its own literal 100, so both amounts have to be changed together.
    /// </summary>
    private static readonly ResourceCostHint.ResourceCostRecord[] costs = new ResourceCostHint.ResourceCostRecord[]{
        new ResourceCostHint.ResourceCostRecord(100, ResourceCostHint.ResourceCostRecord.resType.item, "res_wheat"),
    };

    /// <summary>
    /// Built afresh on every call from the current tile state, so Refresh(getBuildingOptions(),
    /// true) after an action shows the new state. The status checks are separate ifs, but status
    /// holds one value, so only one block adds entries; a SHIPWRECKED tile gets only the rescue
    /// quest, and only when isShipwreckQuestAvailable passes.
    /// </summary>
    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList rval = new BuildingProcessor.BuildingOptionList(FormatTitle(tile), tile);

        if (isShipwreckQuestAvailable(Profile.getInstance().activeSession, shipwreckTile))
        {
            rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_15_name"), StartIslandRescue, ExplainRescue, optionDisabled: false, overridesProductionIconPosition: false));
        }
        if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.NORMAL)
        {
            rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("island_empty"), null, null, optionDisabled: true, overridesProductionIconPosition: false));
        }

        // The chicken-raising steps appear only when the session carries the "SE" flag; without it
        // a WAITING_FOR_CHICKEN tile gets no entries at all.
        if (Profile.getInstance().activeSession.hasFlag("SE") && shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN)
        {
            if(shipwreckTile.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_EGG)
            {
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("put_an_egg"), PutAnEgg, ExplainEgg, optionDisabled: false, overridesProductionIconPosition: false));
            }
            else if (shipwreckTile.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.EMPTY)
            {
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("deliver_wheat"), DeliverWheat, ExplainCosts, optionDisabled: false, overridesProductionIconPosition: false));
            }
            else
            {
                // Petting unlocks above growth 3, and the disabled entry counts down to growth 15:
                // at chickenGrowth 5 both appear with 10 days left, at 2 only the countdown with
                // 13.
                if (shipwreckTile.chickenGrowth > 3)
                {
                    rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("pet_chicken"), PetChicken, null, optionDisabled: false, overridesProductionIconPosition: false));
                }
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("wait_x_days"), 15 - shipwreckTile.chickenGrowth), null, null, optionDisabled: true, overridesProductionIconPosition: false));
            }
        }

        if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN)
        {
            if (shipwreckTile.eggsStored > 0)
            {
                // The lambda reads eggsStored after the menu has closed, not when the list was
                // built, and moves either the whole stack into the ship's main container or
                // nothing; after the failure toast the eggs stay on the tile for a later try.
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TALK, string.Format(TranslationHandler.Translate("take_eggs"), shipwreckTile.eggsStored), () => {
                    BuildingInteractionMenu.activeMenu.CloseMenu(() =>
                    {
                        if (Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CanAddItem("res_golden_egg", shipwreckTile.eggsStored, ResourceLoader.GetMaxStackSize("res_golden_egg")))
                        {
                            Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add("res_golden_egg", shipwreckTile.eggsStored, ResourceLoader.GetMaxStackSize("res_golden_egg"));
                            ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("golden_eggs_gathered"), shipwreckTile.eggsStored), isGood: true);
                            // Cleared only after the toast, which formats the amount just added.
                            shipwreckTile.eggsStored = 0;
                        }
                        else
                        {
                            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("dont_have_enough_storage_space"), isGood: false);
                        }
                    });
                }, null, optionDisabled: false, overridesProductionIconPosition: false));
            }
            else
            {
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("wait_until_lays"), null, null, optionDisabled: true, overridesProductionIconPosition: false));
            }
            rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("pet_chicken"), PetChicken, null, optionDisabled: false, overridesProductionIconPosition: false));
            // Wheat is topped up to a cap of 15. The offered amount is the smaller of the room
            // left and the ship's stock: with 9 stored and 4 on board the label says 4, with 20 on
            // board it says 6. The label is fixed when the list is built; the amount actually
            // moved is decided by the tile's ProvideWheat.
            if (shipwreckTile.wheatStored < 15) {
                int availableWheat = Profile
                    .getInstance()
                    .activeSession
                    .getPlayerShip()
                    .mainShipContainer
                    .CountAmount("res_wheat");
                if(availableWheat > 0) {
                    int wheatAmount = 15 - shipwreckTile.wheatStored;
                    if(availableWheat < wheatAmount) {
                        wheatAmount = availableWheat;
                    }
                    rval.options.Add(new BuildingProcessor.BuildingOption(
                        BuildingProcessor.BuildingOption.ICON_TYPE.STORE, 
                        string.Format(TranslationHandler.Translate("provide_wheat"), wheatAmount), 
                        ProvideWheat, ExplainWheat, optionDisabled: false, overridesProductionIconPosition: false)
                    );
                } else {
                    // With no wheat on board, a disabled prompt replaces an option that would move
                    // nothing.
                    rval.options.Add(new BuildingProcessor.BuildingOption(
                        BuildingProcessor.BuildingOption.ICON_TYPE.STORE, 
                        TranslationHandler.Translate("bring_wheat_to_the_chicken"),
                        null, null, 
                        optionDisabled: true, overridesProductionIconPosition: false)
                    );
                }
            }
        }
        return rval;
    }

    private void ExplainWheat() {
        ExplainAction(
            TranslationHandler.Translate("provide_wheat_tip"),
            TranslationHandler.Translate("provide_wheat_explanation")
        );
    }

    /// <summary>
    /// Hands the ship container to the tile's own ProvideWheat inside the close callback, then
    /// reopens the menu with rebuilt options so the wheat entry reflects the new stock and cap.
    /// </summary>
    public void ProvideWheat()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            GameSession session = Profile.getInstance().activeSession;
            shipwreckTile.ProvideWheat(session.getPlayerShip().mainShipContainer);
            BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        });
    }

    /// <summary>
    /// Returns null for any status not matched below. While a "swq" quest exists in the session,
    /// CHICKEN and WAITING_FOR_CHICKEN islands keep the plain shipwreck text instead of the chicken
    /// info box.
    /// </summary>
    public GameObject getDescriptor()
    {
        GameObject rval = null;

        if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.NORMAL)
        {
            rval = IxnenexPoolManager.Create(shipwreckDescPrefab, Vector3.zero, Quaternion.identity);
            rval.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("empty_island");
        }
        else if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED)
        {
            rval = IxnenexPoolManager.Create(shipwreckDescPrefab, Vector3.zero, Quaternion.identity);
            rval.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("shipwreck");
        }
        else if (shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN || shipwreckTile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN)
        {
            if (Profile.getInstance().activeSession.GetQuest("swq") != null)
            {
                rval = IxnenexPoolManager.Create(shipwreckDescPrefab, Vector3.zero, Quaternion.identity);
                rval.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("shipwreck");
            }
            else
            {
                rval = IxnenexPoolManager.Create(chickenDescPrefab, Vector3.zero, Quaternion.identity);
                rval.GetComponentInChildren<ChickenInfoDisplay>().Init(shipwreckTile);
            }
        }

        return rval;
    }

    public ShipWreckProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        shipwreckTile = relatedStruct as ShipWreckChickenTileStruct;
        
        // Only the first construction loads each prefab from Resources; later instances reuse the
        // static references.
        if (shipwreckDescPrefab == null) {
            shipwreckDescPrefab = (GameObject)Resources.Load("buildinginfo/shipwreck", typeof(GameObject));
        }
        
        if (chickenDescPrefab == null) {
            chickenDescPrefab = (GameObject)Resources.Load("buildinginfo/chicken", typeof(GameObject));
        }
    }

    /// <summary>
    /// Closes the menu first, then generates a shipwreck quest tied to this island and tile id and
    /// opens it in the quest window.
    /// </summary>
    public void StartIslandRescue()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
        {
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateShipWreckQuest(tile.islandId, tile.tileId));
        });
    }

    public void ExplainRescue()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("nea", TranslationHandler.Translate("quest_15_intro_menu"));
    }

    /// <summary>
    /// All four conditions must hold: a campaign session, room for another quest, a SHIPWRECKED
    /// tile, and a player ship with more than 20 maximum crew (21 passes, 20 does not). It takes
    /// session and tile as parameters, so it needs no instance.
    /// </summary>
    public static bool isShipwreckQuestAvailable(GameSession session, ShipWreckChickenTileStruct tile)
    {
        return (session.isCampaign()
            && session.CanAddQuest()
            && tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED
            && session.getPlayerShip().maxCrew > 20);
    }

    /// <summary>
    /// Advances NEEDS_EGG to GROWING with no item check, then refreshes the island visuals so
    /// ShipwreckChicken spawns a growing chicken variant.
    /// </summary>
    public void PutAnEgg()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() => {
            shipwreckTile.chickenStage = ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING;
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("egg_delivered"), isGood: true);
            LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<ShipwreckChicken>().Refresh();
        });
    }

    /// <summary>
    /// Runs without closing the menu. On success it takes 100 wheat, sets NEEDS_EGG, hides any cost
    /// hint from ExplainCosts, and rebuilds the menu in place so the put-an-egg entry replaces the
    /// delivery entry. With less than 100 wheat only a toast is shown and the tile is unchanged.
    /// </summary>
    public void DeliverWheat()
    {
        GameSession session = Profile.getInstance().activeSession;
        if (session.getPlayerShip().mainShipContainer.hasAmount("res_wheat", 100))
        {
            session.getPlayerShip().mainShipContainer.RemoveItem("res_wheat", 100, false);
            shipwreckTile.chickenStage = ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_EGG;
            EffectDirector.activeDirector.HideHint();
            BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
            // Refreshes the ShipwreckChicken on the first rendered island; with the stage no
            // longer EMPTY it swaps wreckedClear for chickenPrep.
            LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<ShipwreckChicken>().Refresh();
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("not_enough_wheat_in_the_storage"), isGood: false);
        }
    }

    public void ExplainCosts()
    {
        //prepare a hint regarding the required wheat and the current stock
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate("deliver_wheat"), "", true, new Vector2(0.0f, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0.0f), false).GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate("deliver_wheat"), string.Format(TranslationHandler.Translate("deliver_x_wheat_for_egg_prep"), costs[0].amount), costs, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }

    /// <summary>
    /// Uses errorHintPrefab with a title and explanation text, anchored to the menu container in
    /// the same way as the cost hint.
    /// </summary>
    public void ExplainEgg()
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate("deliver_egg"), TranslationHandler.Translate("deliver_egg_explanation"), true, new Vector2(0.0f, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0.0f), false);
    }

    /// <summary>
    /// Purely visual: spawns a pooled heart effect 24 units above walkingChicken on the first
    /// rendered island. It is offered in CHICKEN status and in the growing branch, where
    /// ShipwreckChicken.Refresh spawns walkingChicken for the GROWING and CHICKEN cases.
    /// </summary>
    public void PetChicken()
    {
        const float PARTICLE_OFFSET = 24;
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            GameObject heartEffect = EffectDirector.activeDirector.heartEffect;
            Vector3 islandPosition = LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<ShipwreckChicken>().walkingChicken.transform.position;
            Vector3 position = islandPosition + new Vector3(0, PARTICLE_OFFSET);
            IxnenexPoolManager.Create(heartEffect, position, Quaternion.identity);
        });
    }
}
