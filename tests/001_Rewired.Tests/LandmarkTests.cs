// Jobs 23-28: giants, hands, statues and garden (note-playing), the singing carrot, water, the
// shipwreck chicken, the wise men's ship and the shipyards and workshops.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LandmarkTests
{
    /// <summary>
    /// First throws when no island of the current map has a tile of that type, so a test stops at
    /// this call if its map lacks the building.
    /// </summary>
    static IslandMapStruct Island(GameSession session, string type)
    {
        return session.currentMap.islands.First(i => i.HasTile(type));
    }

    // The notes pressed on the note buttons, as the player presses them.
    static void Play(params int[] notes)
    {
        // Notes are indices into the carrot menu's four buttons. Invoking onClick runs the
        // listeners at once, so the whole sequence is entered without running any frame between
        // notes.
        foreach (int note in notes)
            CarrotMinigameMenu.carrotMenu.buttons[note].onClick.Invoke();
    }

    [Fact]
    public void GiantsDecodeTheHandsScrollWhoseTuneRestoresTheHandsThatThenGiveBatteries()
    {
        var session = TestScene.Campaign();
        // Flags 10 and SA are put straight on the campaign session as the preconditions this test
        // sets up before the giants are opened.
        session.flagList.Add("10");
        session.flagList.Add("SA");
        var hold = session.getPlayerShip().mainShipContainer;
        // Five gems; after decoding, the hold must have none left and the session must hold flag
        // AD.
        hold.Add("res_gem", 5, 10);
        var scene = TestScene.Visit(Island(session, "ixnenex_giants"));
        TestScene.Open("ixnenex_giants");
        TestScene.Choose("decode_scroll");
        Assert.Equal(0, hold.CountAmount("res_gem"));
        Assert.True(session.hasFlag("AD"));
        // The glyphs turn into the tune's notes one after another, then the sheet slides away.
        EngineHost.RunFrames(200);
        var tune = LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS);
        // The parent check keeps only the sheet image's direct children and drops the sheet
        // image's own Image, which GetComponentsInChildren also returns. Passing true includes
        // inactive children.
        var shown = scene.sheet.sheetImage.GetComponentsInChildren<Image>(true).Where(i => i.transform.parent == scene.sheet.sheetImage.transform).Select(i => i.sprite).ToArray();
        // Each note picks its sprite by index from noteVariations, so the shown glyphs must match
        // the tune in both count and order.
        Assert.Equal(tune.Select(n => scene.sheet.noteVariations[n]), shown);
        EngineHost.RunFrames(120);
        Assert.False(scene.sheet.gameObject.activeSelf);

        TestScene.Visit(Island(session, "ixnenex_hands"));
        TestScene.Open("ixnenex_hands");
        TestScene.Choose("play_duduk");
        // A wrong note starts the tune over; the whole tune is then played back.
        Play(tune.Take(3).ToArray());
        // The fourth note is shifted by one, so it is always wrong; % 4 keeps it on one of the
        // four buttons (a 3 becomes 0). After the restart, every note but the last is played, so
        // HR must still be unset.
        Play((tune[3] + 1) % 4);
        Play(tune.Take(tune.Length - 1).ToArray());
        Assert.False(session.hasFlag("HR"));
        Play(tune.Last());
        // The last note completes the tune, and 300 frames give the restoration time to set HR and
        // start the arms' idle animation.
        EngineHost.RunFrames(300);
        Assert.True(session.hasFlag("HR"));
        Assert.True(LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<GiantArms>().idleAnimation.enabled);

        TestScene.Open("ixnenex_hands");
        TestScene.Choose("start_battery_giveout");
        Assert.Equal(20, hold.CountAmount("res_battery"));
        // Handing out the batteries gives 20 of them and puts the hands on a five-day wait.
        Assert.Equal(5, ((GiantHandsTileStruct)Island(session, "ixnenex_hands").tiles[0]).daysLeft);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void EachStatueAsksForItsLineOfTheStatueSheetAndTheThirdRestoredRevealsTheLastScroll()
    {
        var session = TestScene.Campaign();
        // G1 and G3 are already set, so G2 is the only one of the three statue flags still
        // missing. This makes the merchant's statue the third one restored.
        session.flagList.AddRange(new[] { "BD", "G1", "G3" });
        var scene = TestScene.Visit(Island(session, "ixnenex_griette_merchant"));
        TestScene.Open("ixnenex_griette_merchant");
        TestScene.Choose("play_duduk");
        // The merchant's tune is the sheet's second line.
        var line = LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_TWO).Skip(6).Take(6).ToArray();
        // A wrong first note comes before the right line, so the line must be accepted from a
        // fresh start.
        Play((line[0] + 1) % 4);
        Play(line);
        // RunUntil is false when the flag and the open sheet do not both appear within 600 frames,
        // and the assert then fails.
        Assert.True(EngineHost.RunUntil(() => session.hasFlag("G2") && scene.sheet.gameObject.activeSelf, 600));
        Assert.Equal("new_island_revealed", ToastPanel.activeToastPanel.toastText.text);
        // The revealed sheet must show one direct-child glyph per note of the STATUE_LAST
        // sequence.
        Assert.Equal(LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST).Length,
            scene.sheet.sheetImage.GetComponentsInChildren<Image>().Count(i => i.transform.parent == scene.sheet.sheetImage.transform));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheGardenIsRebuiltAndReplantedForItsPriceAndItsTuneGrowsATreeEveryFiveNotes()
    {
        var session = TestScene.Campaign();
        session.flagList.AddRange(new[] { "S1", "S2", "S3", "S4", "S5", "S6", "SC", "17", "CD" });
        var hold = session.getPlayerShip().mainShipContainer;
        // The hold gets twelve more slots so that 200 lumber, in stacks of 20, fits; the rebuild
        // must take all of it.
        hold.Expand(12);
        session.resources.ChangeMoneyBy(15000);
        hold.Add("res_lumber", 200, 20);
        var island = Island(session, "ixnenex_botanical");
        var garden = (BotanicalGardenTileStruct)island.tiles[0];
        var display = TestScene.Visit(island).islandRenderer.getTileWithType("ixnenex_botanical").GetComponent<BotanicalDisplay>();
        TestScene.Open("ixnenex_botanical");
        TestScene.Choose("rebuild_botanical");
        Assert.Equal(1, garden.upgradeProgress);
        Assert.Equal(150, TestScene.Gold());
        Assert.Equal(0, hold.CountAmount("res_lumber"));
        EngineHost.RunFrames(60);
        // Once upgradeProgress is 1, the display must play the animation for level 1.
        Assert.Same(display.levelAnimations[1], display.currentAnimation);
        foreach (var good in new[] { "res_spices", "res_tea", "res_wheat" })
            hold.Add(good, 40, 20);
        TestScene.Open("ixnenex_botanical");
        TestScene.Choose("replant_botanical_small");
        Assert.Equal(2, garden.upgradeProgress);
        EngineHost.RunFrames(60);

        TestScene.Open("ixnenex_botanical");
        TestScene.Choose("plant_seeds");
        var tune = LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL);
        // Five notes grow only the first of the three trees.
        Play(tune.Take(5).ToArray());
        EngineHost.RunFrames(120);
        Assert.Equal(new[] { true, false, false }, display.trees.Select(t => t.mainSr.enabled));
        // The rest of the tune grows the other trees; the long run gives their growth time to
        // finish before each tree's main renderer is checked.
        Play(tune.Skip(5).ToArray());
        EngineHost.RunFrames(1500);
        Assert.All(display.trees, t => Assert.True(t.mainSr.enabled));
        // The finished planting counts once toward the PLANT_PLANTS condition.
        Assert.Equal(1, session.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.PLANT_PLANTS).progress);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheCarrotSingsGrowingSongsWhoseFlawlessRepeatsEarnReputationAndGoodsAndTheTopRankASeed()
    {
        var session = TestScene.Campaign();
        var island = Island(session, "ixnenex_carrot");
        var scene = TestScene.Visit(island);
        // The carrot comes up once the ship has docked.
        EngineHost.RunFrames(300);
        var carrot = scene.islandRenderer.getTileWithType("ixnenex_carrot").GetComponent<SingingCarrot>();
        var hold = session.getPlayerShip().mainShipContainer;
        // The item count is taken before singing so that the reward can be measured as a
        // difference.
        int goods = hold.ItemAmount();
        TestScene.Open("ixnenex_carrot");
        TestScene.Choose("start_carrot_song");
        for (int step = 0; step < 3; step++)
        {
            // Each round waits, up to 900 frames, for the carrot to finish singing and wait for
            // input.
            Assert.True(EngineHost.RunUntil(() => carrot.currentStatus == SingingCarrot.STATUS.WAITING_PLAYER_INPUT, 900));
            // The songs grow by one note a round: 4, 5 and then 6 notes.
            Assert.Equal(4 + step, carrot.generatedSequence.Length);
            var song = carrot.generatedSequence.ToArray();
            if (step == 1)
                song[0] = (song[0] + 1) % 4;
            Play(song);
        }
        EngineHost.RunFrames(240);
        var faction = session.currentMap.factions.availableFactions["ixnenex_carrot"];
        // Two flawless repeats out of three yield 10 reputation and two more goods, and then a
        // three-day wait before the carrot sings again.
        Assert.Equal(10, faction.relationshipScore);
        Assert.Equal(goods + 2, hold.ItemAmount());
        Assert.Equal(3, ((CarrotTileStruct)island.tiles[0]).daysLeft);
        Assert.Contains("come_back_in_x_days", TestScene.Options());

        // Setting the level to the number of tiers puts the faction at the top rank, which the
        // friendship award needs.
        faction.relationshipLevel = faction.relationshipTiers.Count;
        TestScene.Open("ixnenex_carrot");
        TestScene.Choose("friendship_award");
        EngineHost.RunFrames(60);
        Assert.True(session.hasFlag("S4"));
        // The tutorial intro opened by the award is closed first; only after more frames does the
        // item menu show the seed's sprite.
        scene.sceneControls.tutorialIntroMenu.Close();
        EngineHost.RunFrames(60);
        Assert.Same(scene.itemMenu.seed4Sprite, scene.itemMenu.itemImage.sprite);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheBarrelIsFilledAtTheLakeEmptiedIntoTheTowerAndBackAndFedToTheFishForTheGoal()
    {
        var session = TestScene.Campaign();
        var ship = session.getPlayerShip();
        // The barrel goes in the first module slot; without it the ship would have no water
        // storage to fill.
        ship.InstallAddon(0, ShipData.SHIP_ADDON.WATER_BARREL);
        TestScene.Visit(Island(session, "ixnenex_lake_island"));
        TestScene.Open("ixnenex_lake_island");
        TestScene.Choose("take_water");
        // Filling takes the barrel to its maximum, which here is 32, the same amount the tower
        // later holds.
        Assert.Equal(ship.getMaxWaterStored(), ship.waterStored);
        Assert.Equal("32", Object.FindObjectOfType<WaterDisplayUI>().waterStorageText.text);

        var capital = session.currentMap.islands[session.islandId];
        // The water tower is built on the session's home island, found by session.islandId.
        var tower = TestScene.Build<WaterTowerTileStruct>(capital, "ixnenex_watertower");
        TestScene.Visit(capital);
        TestScene.Open("ixnenex_watertower");
        // Storing moves all 32 units from the ship into the tower, and taking them back moves them
        // all back again.
        TestScene.Choose("store_water");
        Assert.Equal(0, ship.waterStored);
        Assert.Equal(32, tower.waterLeft);
        TestScene.Open("ixnenex_watertower");
        TestScene.Choose("take_water");
        Assert.Equal(32, ship.waterStored);
        Assert.Equal(0, tower.waterLeft);

        TestScene.Visit(Island(session, "ixnenex_hugefish"));
        // The fish rises once the ship has docked.
        EngineHost.RunFrames(300);
        TestScene.Open("ixnenex_hugefish");
        // Feeding empties the barrel, and the 900 frames let the feeding finish so that the goal's
        // progress rises by all 32 units.
        TestScene.Choose("start_feeding_fish_new");
        Assert.Equal(0, ship.waterStored);
        EngineHost.RunFrames(900);
        Assert.Equal(32, session.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER).progress);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AtTheRescuedWreckWheatAndAnEggRaiseAChickenThatLaysGoldenEggsFasterOnWheat()
    {
        var session = TestScene.Campaign();
        session.flagList.Add("SE");
        var island = Island(session, "ixnenex_shipwreck");
        var wreck = (ShipWreckChickenTileStruct)island.tiles[0];
        // The wreck is put straight into the state where it waits for a chicken, skipping the
        // steps that come before it.
        wreck.status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;
        var hold = session.getPlayerShip().mainShipContainer;
        // Eight more slots make room for 100 wheat in stacks of 20; delivering it takes all of it.
        hold.Expand(8);
        hold.Add("res_wheat", 100, 20);
        var chicken = TestScene.Visit(island).islandRenderer.islandList[0].GetComponent<ShipwreckChicken>();
        TestScene.Open("ixnenex_shipwreck");
        TestScene.Choose("deliver_wheat");
        Assert.Equal(0, hold.CountAmount("res_wheat"));
        Assert.Same(chicken.chickenPrep, chicken.sr.sprite);
        // The egg is chosen without reopening the building, straight after the wheat delivery.
        TestScene.Choose("put_an_egg");
        Assert.Equal(ShipWreckChickenTileStruct.CHICKEN_STAGE.CHICK, wreck.chickenStage);
        Assert.NotNull(chicken.walkingChicken);
        // Refreshed again, as after each stage change, the chick is replaced, not doubled.
        chicken.Refresh();
        // Single fails unless exactly one ChickenCharacter exists, so a second Refresh must not
        // add another chick.
        Assert.Single(Object.FindObjectsOfType<ChickenCharacter>());

        // Fifteen days to grow up, ten to lay without wheat, five with it.
        session.currentMap.ConnectToTimeEvents();
        // At 10 seconds a day, 15 days to grow plus 10 to lay is 250 seconds. The extra 0.5
        // carries the timer past the last day's boundary, as in 10.5 for one day.
        session.timer.Advance(10f * 25 + 0.5f);
        Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN, wreck.status);
        Assert.Equal(1, wreck.eggsStored);
        // Of the 20 wheat added, providing stores 15 at the wreck and leaves 5 in the hold.
        hold.Add("res_wheat", 20, 20);
        TestScene.Visit(island);
        TestScene.Open("ixnenex_shipwreck");
        // The first egg is taken here, before the wheat is provided.
        TestScene.Choose("take_eggs");
        TestScene.Open("ixnenex_shipwreck");
        TestScene.Choose("provide_wheat");
        Assert.Equal(15, wreck.wheatStored);
        Assert.Equal(5, hold.CountAmount("res_wheat"));
        // The menu comes back, its waiting row a blank text.
        Assert.Contains("wait_until_lays", TestScene.Captions());
        session.currentMap.ConnectToTimeEvents();
        // With wheat, laying takes five days: 10 × 5 = 50 seconds gives exactly one more egg.
        session.timer.Advance(10f * 5);
        Assert.Equal(1, wreck.eggsStored);
        TestScene.Open("ixnenex_shipwreck");
        TestScene.Choose("take_eggs");
        // Two golden eggs: the one taken before the wheat plus this one.
        Assert.Equal(2, hold.CountAmount("res_golden_egg"));
        Assert.Equal(0, wreck.eggsStored);
        Assert.Null(EngineHost.LastException);
    }

    // The confirm dialog's left (confirm) or right button, as the player presses it.
    static void Press(int button)
    {
        // Row 0 holds the dialog's two buttons, and the index chooses the column. The 60 frames
        // let the choice take effect before the test checks it.
        ModalMenu.currentMenu.menu.GetButtonObject(0, button).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(60);
    }

    // Points at an entry of a shop window and clicks it, as the player's mouse does.
    static void Click(GamepadMultiRowMenu menu, int x)
    {
        var button = menu.GetButtonObject(x, 0).GetComponent<MultirowMenuButton>();
        // The pointer is entered before the click so that the entry is selected first; both
        // handlers get a null event.
        button.OnPointerEnter(null);
        button.OnPointerClick(null);
        EngineHost.RunFrames(60);
    }

    [Fact]
    public void TheWiseMenSellATurtleShipForTenEggsAndTheOldShipCanGoToACaravanOfficeWithoutItsModules()
    {
        var session = TestScene.Campaign();
        session.flagList.Add("SE");
        var old = session.getPlayerShip();
        old.InstallAddon(0, ShipData.SHIP_ADDON.WATER_BARREL);
        // Ten golden eggs, in stacks of 5, are the turtle ship's price; the new ship's hold must
        // end with none.
        old.mainShipContainer.Add("res_golden_egg", 10, 5);
        var office = TestScene.Build<ShippingOfficeTileStruct>(session.currentMap.islands[session.islandId], "ixnenex_caravan_office");
        var scene = TestScene.Visit(Island(session, "ixnenex_wisemen"));
        TestScene.Open("ixnenex_wisemen");
        TestScene.Choose("purchase_turtle_ship");
        Assert.Equal("purchase_turtle_ship_message", ModalMenu.currentMenu.message.text);
        Press(0);
        var panel = SingletonPanelManager.instance.GetPanel<ShipPurchasedMenu>();
        Assert.True(panel.gameObject.activeSelf);
        // The purchased panel's third button in row 0 is the choice that sends the old ship to the
        // caravan office.
        panel.menu.GetButtonObject(0, 2).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(120);
        var turtle = session.getPlayerShip();
        Assert.Equal(ShipData.SHIP_TYPE.TURTLE, turtle.shipType);
        // The water barrel moves to the turtle ship and leaves the old ship's slot empty.
        Assert.Equal(ShipData.SHIP_ADDON.WATER_BARREL, turtle.addonSlots[0].addon);
        Assert.Equal(0, turtle.mainShipContainer.CountAmount("res_golden_egg"));
        Assert.Same(old, office.availableShipList.Single());
        Assert.Equal(ShipData.SHIP_ADDON.NONE, old.addonSlots[0].addon);
        // The island scene is loaded anew with the turtle ship docking.
        Assert.NotSame(scene, LocalMapScene.instance);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheShipyardSellsACopyOfItsShipTakingOverModulesAndTheWorkshopsSellTheirModules()
    {
        var session = TestScene.Session();
        var old = session.getPlayerShip();
        old.InstallAddon(0, ShipData.SHIP_ADDON.AXES);
        var capital = session.currentMap.islands[session.islandId];
        // The second ship the capital's shipyard lists is the one bought; the player gets a copy
        // of it, not the listed object.
        var listed = ((ShipVendorTileStruct)capital.GetFirstTileWithType("ixnenex_shipshop")).availableShipList[1];
        // The price plus 400, so the purchase can be paid with room to spare.
        session.resources.ChangeMoneyBy(listed.shipPrice + 400);
        TestScene.Visit(capital);
        TestScene.Open("ixnenex_shipshop");
        TestScene.Choose("start_ship_purchase");
        Assert.Equal(listed.shipPrice.ToString(), LocalMapScene.instance.shipStoreMenu.GetButtonObject(1, 0).GetComponent<ShipStatsDisplay>().goldCost.text);
        EngineHost.RunFrames(30);
        // One Horizontal step moves from the first listed ship to the second, and Submit buys it.
        TestScene.Input("Horizontal", "Submit");
        EngineHost.RunFrames(60);
        var ship = session.getPlayerShip();
        Assert.NotSame(listed, ship);
        Assert.Equal(listed.shipType, ship.shipType);
        // The crew carries over, capped at the new ship's maximum; fuel starts at half the new
        // maximum; the old ship's module moves across.
        Assert.Equal(Mathf.Min(old.crew, listed.maxCrew), ship.crew);
        Assert.Equal(listed.maxFuel / 2f, ship.currentFuel);
        Assert.Equal(ShipData.SHIP_ADDON.AXES, ship.addonSlots[0].addon);
        // What remains is 550 beyond the price, plus 40 % of the old ship's price, rounded, for
        // the old ship.
        Assert.Equal(550 + Mathf.RoundToInt(old.shipPrice * 0.4f), TestScene.Gold());

        TestScene.Visit(Island(session, "ixnenex_ship_workshop"));
        TestScene.Open("ixnenex_ship_workshop");
        TestScene.Choose("start_ship_upgrade");
        // The first module is selected and its cost hint shown once the screen has slid in.
        EngineHost.RunFrames(30);
        Assert.Equal("addon_boiler", LocalMapScene.instance.shipUpgradeMenu.GetComponentInChildren<ResourceCostHint>().header.text);
        TestScene.Input("Submit");
        // With slot 0 taken by the axes, the boiler goes into slot 1 and shows a full bar. Gold
        // drops from 550 to 150 in the trade-in terms, so the boiler costs 400.
        Assert.Equal(ShipData.SHIP_ADDON.BOILER, ship.addonSlots[1].addon);
        Assert.Equal(1f, LocalMapScene.instance.shipSlotContainer.GetChild(1).GetComponent<ExistingPartButton>().barFill.fillAmount);
        Assert.Equal(150 + Mathf.RoundToInt(old.shipPrice * 0.4f), TestScene.Gold());
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AModuleIsInstalledOnlyWhenPaidNotYetAboardAndIntoAFreeSlotAndTheFreeModuleFlagWaivesItsPrice()
    {
        var session = TestScene.Session();
        var ship = session.getPlayerShip();
        TestScene.Visit(Island(session, "ixnenex_ship_workshop"));
        TestScene.Open("ixnenex_ship_workshop");
        TestScene.Choose("start_ship_upgrade");
        System.Func<int, string> buy = offer =>
        {
            Click(LocalMapScene.instance.shipUpgradeMenu, offer);
            return ToastPanel.activeToastPanel.toastText.text;
        };
        // The first offer, the boiler, is refused for lack of gold.
        Assert.Equal("cant_afford_module", buy(0));
        // With 250 more the player has exactly the boiler's price, since the gold ends at 0 after
        // buying.
        session.resources.ChangeMoneyBy(250);
        buy(0);
        Assert.Equal(ShipData.SHIP_ADDON.BOILER, ship.addonSlots.Single().addon);
        Assert.Equal(0, TestScene.Gold());
        // Buying the same module again is refused; a different module is refused because the
        // ship's only slot is taken.
        Assert.Equal("module_already_installed", buy(0));
        Assert.Equal("no_free_module_slot", buy(1));
        // Emptying the slot and setting the free-module flag lets the sails go in while the gold
        // stays at 0.
        ship.addonSlots[0].addon = ShipData.SHIP_ADDON.NONE;
        session.flagList.Add(QuestKeys.FREE_MODULE_FLAG);
        buy(1);
        Assert.Equal(ShipData.SHIP_ADDON.SAILS, ship.addonSlots.Single().addon);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void OrasWorkshopIsRestoredForItsQuestStepAndThenOffersEachOfItsModules()
    {
        var session = TestScene.Campaign();
        var capital = session.currentMap.islands[session.islandId];
        var workshop = TestScene.Build<OrasWorkshopTileStruct>(capital, "ixnenex_ora_workshop");
        var quest = (QuestGenerator.MultiLayerQuest)QuestGenerator.GenerateYvoOraQuest(capital.islandId, 0, session);
        session.AddQuest(quest);
        // The quest is put on step 1, where rebuilding the workshop counts; the wood and stone
        // below pay for the building.
        quest.currentStep = 1;
        session.getPlayerShip().mainShipContainer.Add("res_wood", 20, 20);
        session.getPlayerShip().mainShipContainer.Add("res_stone", 8, 20);
        var display = TestScene.Visit(capital).islandRenderer.getTileWithType("ixnenex_ora_workshop").GetComponent<OraWorkshop>();
        TestScene.Open("ixnenex_ora_workshop");
        TestScene.Choose("build_building");
        Assert.True(workshop.isBuilt);
        Assert.Same(display.builtWorkshopSprite, display.sr.sprite);
        // Rebuilding moves the quest on to step 2.
        Assert.Equal(2, quest.currentStep);

        TestScene.Open("ixnenex_ora_workshop");
        TestScene.Choose("start_ship_upgrade");
        // Its nine modules, then the way back, which closes the screen.
        var menu = LocalMapScene.instance.shipUpgradeMenu;
        var keys = menu.rows[0].elements.Select(e => e.GetComponent<UpgradePartButton>().upgrade_key).ToList();
        // Ten distinct keys: nine modules plus the way back, which carries the key CONTROL.
        Assert.Equal(10, keys.Distinct().Count());
        Assert.Equal(ShipData.SHIP_ADDON.CONTROL, keys.Last());
        // Index 9 is the tenth entry, the way back, and clicking it closes the screen's parent
        // object.
        Click(menu, 9);
        Assert.False(menu.transform.parent.gameObject.activeSelf);
        Assert.Null(EngineHost.LastException);
    }
}
