/*
 * Builds the wisemen building's menu and handles buying a turtle ship with golden eggs. In
 * campaign sessions most options are dialogue chains gated by session flags. Each chain nests
 * tutorialIntroMenu.Show calls through their button callbacks and adds a flag either before the
 * first message or in the last callback, which decides when the option disappears. PurchaseShip
 * checks the egg cost and caravan office space and asks for confirmation. ConfirmShipPurchase
 * removes the eggs, builds a new ship from the turtle template, and either swaps it in at once or
 * hands it to the ship purchased panel along with an office that has a free slot.
 */
using System.Collections.Generic;

using UnityEngine;

using TMPro;

using UnityEngine.UI;

public class WisemenProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor {

    public static GameObject wisemenDescPrefab;

    /// <summary>
    /// Golden eggs charged for the turtle ship; this value also multiplies the egg's base price to
    /// set the new ship's price.
    /// </summary>
    private const int SHIP_EGG_COST = 10;

    public new BuildingOptionList getBuildingOptions() {
        BuildingOptionList bol = new BuildingOptionList(TranslationHandler.Translate("ixnenex_wisemen"), tile);

        Profile p = Profile.getInstance();
        // Everything up to the turtle ship option is campaign only, so outside a campaign only the
        // purchase and trade rows can appear.
        if(p.activeSession.isCampaign()) {
            // Until flag 3 is set, the duduk talk replaces the whole group of quest and talk
            // options in the else branch; only the giants option, which sits outside this else,
            // can appear beside it.
            if(!p.activeSession.hasFlag("3")) {

                bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("ask_about_duduk"), delegate () {

                    BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {

                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_duduk_1"), TranslationHandler.Translate("button_response_i_see"), delegate () {
                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_duduk_2"), TranslationHandler.Translate("button_wiseman_thanks"), delegate () {
                                // The flag is added in the last dialog's callback, so the option
                                // stays offered until the chain reaches its second message's
                                // button.
                                p.activeSession.flagList.Add("3");
                            });
                        });
                    });

                }, ExplainQuestion));
            } else {

                // Needs the botanical letter to be available and flag 17 to be unset.
                if(BotanicalGardenProcessor.botanicalLetterAvailable(p) && !p.activeSession.hasFlag("17")) {

                    bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("the_final_task"), delegate () {

                        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {

                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_21_intro_1"), TranslationHandler.Translate("button_wiseman_thanks"), delegate () {

                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_21_intro_2"), TranslationHandler.Translate("button_understood"), delegate () {

                                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_21_intro_3"), TranslationHandler.Translate("button_wiseman_i_will"), delegate () {
                                        // Reveals the plant win condition and records flag 17 only
                                        // at the end of the three-message chain.
                                        p.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.PLANT_PLANTS).revealed = true;
                                        p.activeSession.flagList.Add("17");
                                    });

                                });

                            });

                        });
                    }, ExplainBotanical));
                }

                if(!p.activeSession.hasFlag("10")) {
                    // Offered only while SA is set, AD is not, and flag 10 is still missing.
                    if(p.activeSession.hasFlag("SA") && !p.activeSession.hasFlag("AD")) {


                        bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("ask_about_scrolls"), delegate () {
                            BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
                                // Flag 10 is recorded before any message is shown, unlike in the
                                // duduk chain, so picking the option is enough to retire it.
                                p.activeSession.flagList.Add("10");
                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_1"), TranslationHandler.Translate("button_response_i_see"), delegate () {
                                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_2"), TranslationHandler.Translate("button_response_i_see"), delegate () {
                                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_3"), TranslationHandler.Translate("button_response_i_see"), delegate () {
                                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_4"), TranslationHandler.Translate("button_response_i_see"), delegate () {
                                                // The last callback does nothing, so the chain
                                                // simply ends.
                                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_5"), TranslationHandler.Translate("button_wiseman_i_will"), delegate () {

                                                });
                                            });
                                        });
                                    });
                                });

                            });

                        }, ExplainScroll));
                    }
                }

                // The reward needs HR and is blocked once S2 exists.
                if(p.activeSession.hasFlag("HR") && !p.activeSession.hasFlag("S2")) {

                    bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("hand_restoration_reward"), delegate () {

                        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
                            // S2 is added before the dialog, so the reward is handed out only
                            // once; S2 also unlocks the seed talk below.
                            p.activeSession.flagList.Add("S2");

                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("hand_restoration_reward_details"), TranslationHandler.Translate("button_thank_you_generic"), delegate () {
                                // After the message is acknowledged, the item menu is shown with
                                // seed2Sprite.
                                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed2Sprite, null);
                            });

                        });

                    }, ExplainReward));
                }

                if(!p.activeSession.hasFlag("11")) {
                    // Any one of the flags S1 to S6 unlocks the seed talk; flag 11 retires it
                    // after the fourth message.
                    if(p.activeSession.hasFlag("S2") || p.activeSession.hasFlag("S1") || p.activeSession.hasFlag("S3") || p.activeSession.hasFlag("S4") || p.activeSession.hasFlag("S5") || p.activeSession.hasFlag("S6")) {
                        bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("ask_about_seeds"), delegate () {
                            BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seeds_1"), TranslationHandler.Translate("button_response_i_see"), delegate () {
                                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seeds_2"), TranslationHandler.Translate("button_wiseman_thanks"), delegate () {
                                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seeds_3"), TranslationHandler.Translate("button_response_i_see"), delegate () {
                                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seeds_4"), TranslationHandler.Translate("button_wiseman_thanks"), delegate () {
                                                p.activeSession.flagList.Add("11");
                                            });
                                        });
                                    });
                                });
                            });

                        }, ExplainQuestion));
                    }
                }
            }

            if(!p.activeSession.hasFlag("2")) {
                // Looks only at the first island returned with the giants building, and the option
                // appears once that island has been visited.
                if(p.activeSession.currentMap.getIslandsWithBuilding("ixnenex_giants")[0].visited) {
                    bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("ask_about_giants"), delegate () {
                        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
                            // Flag 2 is added first, so the giants talk is offered once.
                            p.activeSession.flagList.Add("2");
                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_giants_1"), TranslationHandler.Translate("button_response_i_see"), delegate () {
                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_giants_2"), TranslationHandler.Translate("button_wiseman_thanks"), delegate () {

                                });
                            });
                        });

                    }, ExplainQuestion));
                }
            }

        }

        // The turtle ship purchase appears whenever flag SE is set, whether or not the session is
        // a campaign.
        if(p.activeSession.hasFlag("SE")) {
            bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("purchase_turtle_ship"), PurchaseShip, ExplainTurtleShip));
        }


        // Trade is always added as the last row.
        bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_item_purchase_wisemen"), StartTrade, ExplainTrade));
        return bol;
    }

    public void PurchaseShip() {

        GameSession session = Profile.getInstance().activeSession;

        // Checks the egg count in the ship's main container; too few eggs ends in a toast instead
        // of a dialog.
        if(session.getPlayerShip().mainShipContainer.hasAmount("res_golden_egg", SHIP_EGG_COST)) {

            List<IslandMapStruct> caravans = session.currentMap.getIslandsWithBuilding("ixnenex_caravan_office", -1);
            bool canPurchase = false;
            // Stops at the first office that reports a free ship slot.
            for(int i = 0; i < caravans.Count; i++) {
                if(((ShippingOfficeTileStruct)caravans[i].GetFirstTileWithType("ixnenex_caravan_office")).GetFreeShipSlots() > 0) {
                    canPurchase = true;
                    break;
                }
            }

            // An empty office list, or an office with space, gets the plain message, while offices
            // that are all full get the warning variant. Both dialogs confirm into
            // ConfirmShipPurchase.
            if(caravans.Count == 0 || canPurchase) {
                ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("purchase_turtle_ship_message"), SHIP_EGG_COST), TranslationHandler.Translate("confirm_purchase"), TranslationHandler.Translate("cancel_purchase"), ConfirmShipPurchase);
            } else {
                ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("purchase_turtle_ship_message_warning_no_garage"), SHIP_EGG_COST), TranslationHandler.Translate("confirm_purchase"), TranslationHandler.Translate("cancel_purchase"), ConfirmShipPurchase);

            }
        } else {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_ship"), false, false);
        }
    }

    public void ConfirmShipPurchase() {
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1, 1, 0.15f, true);
        GameSession currentSession = Profile.getInstance().activeSession;
        ShippingOfficeTileStruct shippingOffice = null;
        List<IslandMapStruct> caravans = currentSession.currentMap.getIslandsWithBuilding("ixnenex_caravan_office", -1);
        // There is no break, so the last office in the list with a free slot is the one used; null
        // means none has space.
        for(int i = 0; i < caravans.Count; i++) {
            ShippingOfficeTileStruct sots = (ShippingOfficeTileStruct)caravans[i].GetFirstTileWithType("ixnenex_caravan_office");
            if(sots.GetFreeShipSlots() > 0) {
                shippingOffice = sots;
            }
        }
        // Removes the eggs from the current player ship before any replacement happens.
        currentSession.getPlayerShip().mainShipContainer.RemoveItem("res_golden_egg", SHIP_EGG_COST, true);
        ShipData prefabShip = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TURTLE);
        // Copies the turtle template's stats with three changes. Crew is the lower of the current
        // crew and the template's max, so 12 against 8 gives 8. Fuel starts at half of max. The
        // price is 10 times the egg's base bronze price, so 50 per egg gives 500.
        ShipData newShip = new ShipData(prefabShip.shipType, prefabShip.mainShipContainer.storageCapacity, Mathf.Min(Profile.getInstance().activeSession.getPlayerShip().crew, prefabShip.maxCrew), prefabShip.optimalCrew, prefabShip.maxCrew, prefabShip.maintenanceCost, prefabShip.maxFuel / 2f, prefabShip.maxFuel, prefabShip.getBaseConsumptionPerSecond(), prefabShip.addonSlotAmount, SHIP_EGG_COST * ResourceLoader.activeLoader.GetResource("res_golden_egg").basePriceBronzeCoins, prefabShip.shipSpeed);

        // Held before SetPlayerShip replaces the session's ship, because the addons and the refund
        // come from it.
        ShipData oldPlayerShip = currentSession.getPlayerShip();
        // Fetched up front so the deferred callback below can pass it to ReloadOnNewShipPurchase.
        Canvas worldSpaceCanvas = SingletonPanelManager.instance.GetPanel<ShipPurchaseMenu>().canvas;
        if(shippingOffice == null) {
            // With no free office slot, the new ship replaces the current one at once.
            currentSession.SetPlayerShip(newShip, true);
            // Copies addons slot by slot up to the smaller slot count: 4 old slots into 3 new ones
            // keeps the first 3 and drops the fourth.
            for(int i = 0; i < Mathf.Min(oldPlayerShip.addonSlots.Length, currentSession.getPlayerShip().addonSlots.Length); i++) {
                currentSession.getPlayerShip().addonSlots[i] = new ShipData.ShipAddonSlot(oldPlayerShip.addonSlots[i].addon, oldPlayerShip.addonSlots[i].durability);
            }
            // Refunds 40 percent of the old ship's price, rounded, so 1000 gives 400.
            currentSession.resources.ChangeMoneyBy(Mathf.RoundToInt(oldPlayerShip.shipPrice * 0.4f));

            ShipPurchaseMenu.ReloadOnNewShipPurchase(worldSpaceCanvas);
        } else {
            // With a free slot, the building menu closes first and ShipPurchasedMenu gets both
            // ships, the same 40 percent figure and the chosen office; the reload runs in that
            // menu's callback.
            BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
                SingletonPanelManager.instance.GetPanel<ShipPurchasedMenu>().Show(oldPlayerShip, newShip, Mathf.RoundToInt(oldPlayerShip.shipPrice * 0.4f), shippingOffice, delegate () {
                    ShipPurchaseMenu.ReloadOnNewShipPurchase(worldSpaceCanvas);
                });
            });
        }
        // Runs on both paths, right after the purchase is confirmed.
        AchievementWrapper.Complete(AchievementWrapper.AType.BOUGHT_A_SHIP);
    }

    public new GameObject getDescriptor() {
        // The descriptor is a pooled copy of the prefab whose first text component gets the
        // translated building name.
        GameObject descriptor = IxnenexPoolManager.Create(WisemenProcessor.wisemenDescPrefab);
        descriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_wisemen");
        return descriptor;
    }

    public WisemenProcessor(IslandTileStruct relatedStruct): base(relatedStruct) {
        // The prefab is loaded once into the static field and reused by every instance.
        if(WisemenProcessor.wisemenDescPrefab == null) {
            WisemenProcessor.wisemenDescPrefab = (GameObject)Resources.Load("buildinginfo/wisemen", typeof(GameObject));
        }
    }

    private void StartTrade() {

        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
            // Once the menu has closed, opens the purchase screen for this tile with the shared
            // COSTS and this tile's ownedItems.
            LocalMapScene.instance.OpenPurchase(tile.tileId, 0, WisemenTileStruct.COSTS, (tile as WisemenTileStruct).ownedItems);
        });

    }

    /// <summary>
    /// The Explain methods are passed as the second callback of their options and only show a
    /// wiseman line in the building menu.
    /// </summary>
    public void ExplainTrade() {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wiseman_trade_intro"));
    }

    public void ExplainTurtleShip() {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wiseman_turtleship_explain"));
    }

    public void ExplainQuestion() {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wiseman_question_intro"));
    }

    public void ExplainBotanical() {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("botanical_quest_intro"));
    }

    public void ExplainScroll() {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wiseman_scroll_intro"));
    }

    public void ExplainReward() {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("hand_restoration_reward_intro"));
    }

}
