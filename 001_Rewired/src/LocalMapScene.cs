using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of the island scene: builds the visited island from the active session, docks the
/// player's ship, and carries out what the building processors ask once their menu has closed
/// (gathering, trading, storage, shops, quests, mail and the landmark minigames).
/// </summary>
public class LocalMapScene : MonoBehaviour, ObserverEngine.ObserverListener
{
    public static LocalMapScene instance;

    public enum NOTE_SEQUENCE_TYPE
    {
        HANDS,
        STATUE_ONE,
        STATUE_TWO,
        STATUE_THREE,
        STATUE_LAST,
        BOTANICAL
    }

    public IslandRenderer islandRenderer;
    public CrewRenderer crewRenderer;
    public ResourceGatheringSceneControls sceneControls;
    public SoundSheet sheet;
    public SpellPlaying spellPlayMenu;
    public QuestOfferWindow questWindow;
    public ItemReceivedMenu itemMenu;
    public MansionTileSelector mansionTileSelector;
    public ShipFleetMenu shipFleetMenu;
    public PriceSetter priceSetter;
    public GamepadMultiRowMenu shipStoreMenu, shipUpgradeMenu;
    public GameObject shipOfferPrefab, upgradePartPrefab, existingPartPrefab;
    public Button shipStoreCloseButton;
    public Transform shipSlotContainer;
    public EventScene.DockingShipSelector[] possibleDockingShips;
    [HideInInspector]
    public Docking dockingShip;

    /// <summary>
    /// Batteries handed out by the restored giant hands; the hands offer them only when this many
    /// fit into the hold.
    /// </summary>
    const int HAND_BATTERIES = 10;

    void Awake()
    {
        instance = this;
        GameSession session = Profile.getInstance().activeSession;
        session.currentScreen = GameSession.CURRENT_SCREEN.ISLAND;
        // Letters whose story conditions are met arrive on landing, before the mailboxes look for new mail.
        Mail.CheckReceiveMail(session);
        // Landing moves the tutorial on: past its intro, to completing the first quest at its
        // target, and after the last sale to its end.
        session.AdvanceStep(GameSession.TUTORIAL_STEP.START_SHOW_INTRO, GameSession.TUTORIAL_STEP.FUEL_THE_SHIP);
        if (session.tutorialStep == GameSession.TUTORIAL_STEP.COMPLETE_QUEST && session.questList[0].GetTargetIslandId() == session.islandId)
        {
            session.SetStep(GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING);
        }
        session.AdvanceStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE, GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY);
        LoadingIndicator.Hide();
        for (int i = 0; i < possibleDockingShips.Length; i++)
        {
            if (possibleDockingShips[i].dockingShipType == session.getPlayerShip().shipType)
            {
                // Spawned left of the visible area, from where it flies in to the first building.
                dockingShip = IxnenexPoolManager.Create(possibleDockingShips[i].dockingShipPrefab, new Vector3(-315, possibleDockingShips[i].dockingShipPrefab.transform.position.y, 5), Quaternion.identity).GetComponent<Docking>();
            }
        }
        // The ship is the first stop of every walking path, so crew can walk to any building.
        islandRenderer.waypointConnector.connectedPaths = new List<WaypointPathHolder>();
        islandRenderer.waypointConnector.connectedPaths.Add(dockingShip.GetComponent<WaypointPathHolder>());
        islandRenderer.Init(session.currentMap.islands[session.islandId]);
        SingletonTemplate<ObserverEngine>.instance.AddListener(Mail.MAIL_CHANNEL_KEY, this);
    }

    void Start()
    {
        Profile profile = Profile.getInstance();
        SingletonTemplate<Fader>.instance.SetColor(Color.black);
        SingletonTemplate<Fader>.instance.Fade(sceneControls.mainCanvas.transform as RectTransform, 1f, 0f, 1f, true, null);
        MusicHandler.currentHandler.Connect(profile.settings);
        MusicHolder.instance.PlayRandomSoundtrack();
        AmbientPlayer.instance.SetLooping(AmbientPlayer.instance.gameObject.GetComponent<DictionaryHolder>().GetRandomClip(profile.activeSession.currentMap.islands[profile.activeSession.islandId].islandType));
        dockingShip.Init(profile.activeSession.getPlayerShip(), islandRenderer.islandList[0], islandRenderer.islandList[0].transform.position.x, ShipDocked, false);
    }

    void ShipDocked()
    {
        Profile.getInstance().activeSession.getPlayerShip().docked = true;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(ShipData.SHIP_CHANNEL, new ObserverEngine.ObserverMessage(ShipData.SHIP_DOCKED_MESSAGE));
    }

    /// <summary>
    /// A mailbox built during the visit advances the mailbox quests.
    /// </summary>
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == Mail.MAIL_BUILT_MSG_KEY)
        {
            Profile.getInstance().activeSession.CheckPlotQuests(message.key);
        }
    }

    /// <summary>
    /// Saves whenever the scene is torn down, if the profile allows saving.
    /// </summary>
    void OnDestroy()
    {
        if (Profile.getInstance().CanSave())
        {
            LoadingIndicator.Show(TranslationHandler.Translate("saving"), -1f);
            Profile.getInstance().Save(false);
        }
    }

    public void StopDockingAnimation()
    {
        if (dockingShip.dockingSequence != null)
        {
            dockingShip.dockingSequence.Complete(true);
        }
    }

    /// <summary>
    /// Gathering uses up the day's action.
    /// </summary>
    ResourceGatheringPoint StartGatheringAt(int tileId)
    {
        Profile.getInstance().activeSession.dailyActionTaken = true;
        return islandRenderer.islandList[tileId].GetComponent<ResourceGatheringPoint>();
    }

    List<Waypoint> PathToBuildingAndBack(int tileId)
    {
        return islandRenderer.waypointConnector.GetPathTo(dockingShip.gameObject, islandRenderer.islandList[tileId], true);
    }

    void GatheringDone()
    {
        ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("gathering_done"), true);
    }

    /// <summary>
    /// The crew walk out one by one; each trip brings min to max of resKey, amount trips in all,
    /// into the ship's hold.
    /// </summary>
    public void GatherResources(int tileId, int icon, string resKey, int amount, int min, int max, ShipData.ModuleUseResponse wear)
    {
        if (wear.brokenModule != ShipData.SHIP_ADDON.NONE)
        {
            ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[wear.brokenModule].name)), false);
        }
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
        StartGatheringAt(tileId).StartGathering(ship.mainShipContainer, ship.crew, crewRenderer, PathToBuildingAndBack(tileId), resKey, amount, min, max, GatheringDone);
    }

    /// <summary>
    /// The scouted stash is taken once: the tile is marked as gathered, so it offers its module
    /// work from then on.
    /// </summary>
    public void GatherResourcesExploreIsland(int tileId, int icon, ResourceContainer scouted)
    {
        GameSession session = Profile.getInstance().activeSession;
        session.currentMap.islands[session.islandId].tiles[tileId].buildingFlags.Add(IslandTileStruct.GATHERING_HAPPENED_FLAG);
        ShipData ship = session.getPlayerShip();
        StartGatheringAt(tileId).StartGathering(ship.mainShipContainer, scouted, ship.crew, crewRenderer, PathToBuildingAndBack(tileId), GatheringDone);
    }

    /// <summary>
    /// The player moves goods from the hold to the stall, sets a price for each stack, and the crew
    /// carry them out; what is left unsold goes back to the hold when the trade ends.
    /// </summary>
    public void OpenTrade(int tileId, int icon)
    {
        Market market = islandRenderer.islandList[tileId].GetComponent<Market>();
        sceneControls.sceneFlags[MarketProcessor.TRADE_FLAG] = true;
        sceneControls.containerControls.ViewExchange(Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, TranslationHandler.Translate("ship_storage_alternative"), market.resourceContainer, TranslationHandler.Translate("ixnenex_market"), null, () => SetMarketPrice(market, tileId, 0));
    }

    /// <summary>
    /// Asks for the price of each stall slot in turn, from half to twice the good's bazaar price;
    /// a cancelled price puts the stack back on the ship.
    /// </summary>
    void SetMarketPrice(Market market, int tileId, int slot)
    {
        GameSession session = Profile.getInstance().activeSession;
        ResourceContainer hold = session.getPlayerShip().mainShipContainer;
        if (slot >= market.resourceContainer.storageCapacity)
        {
            if (market.resourceContainer.IsEmpty())
            {
                sceneControls.sceneFlags.Remove(MarketProcessor.TRADE_FLAG);
                return;
            }
            market.StartTradePrep(session.currentMap.islands[session.islandId].tiles[tileId] as MarketTileStruct, session.getPlayerShip(), null, (Market m) => {
                m.confirmedTradeContainer.MoveItems(hold);
                sceneControls.sceneFlags.Remove(MarketProcessor.TRADE_FLAG);
            }, crewRenderer, PathToBuildingAndBack(tileId));
            return;
        }
        ResourceContainer.StoredItem item = market.resourceContainer.GetItemAt(slot);
        if (item == null)
        {
            SetMarketPrice(market, tileId, slot + 1);
            return;
        }
        int price = Mathf.Max(2, Mathf.RoundToInt(ResourceLoader.activeLoader.resourceDictionary[item.key].basePriceBronzeCoins * session.economy.GetDemandRatio(item.key)));
        // The slider starts a third of the way, which is the bazaar price itself.
        priceSetter.Init(1f / 3f, price / 2, price * 2, slot, ResourceLoader.activeLoader.GetResource(item.key).icon, (int idx, PriceSetter.PriceSetting setting) => {
            market.SetPrice(idx, setting);
            NextMarketPrice(market, tileId, idx + 1);
        }, (int idx, PriceSetter.PriceSetting setting) => {
            hold.Add(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key));
            market.resourceContainer.RemoveAt(idx, item.amount);
            NextMarketPrice(market, tileId, idx + 1);
        });
    }

    /// <summary>
    /// The price dialog closes itself after its callback, so the next one opens a frame later.
    /// </summary>
    void NextMarketPrice(Market market, int tileId, int slot)
    {
        DOTween.Sequence().AppendInterval(0f).AppendCallback(() => SetMarketPrice(market, tileId, slot));
    }

    /// <summary>
    /// Buying and selling at the trade post, one unit per press, at the post's prices; sales are
    /// taxed and limited by the money the post has left.
    /// </summary>
    public void OpenExchange(int tileId, int icon)
    {
        GameSession session = Profile.getInstance().activeSession;
        TradePostTileStruct post = session.currentMap.islands[session.islandId].tiles[tileId] as TradePostTileStruct;
        session.priceDiscovery.Discover(post);
        session.AdvanceStep(GameSession.TUTORIAL_STEP.VISIT_MARKET, GameSession.TUTORIAL_STEP.COMPLETE_QUEST);
        sceneControls.containerControls.ViewExchange(session.getPlayerShip().mainShipContainer, TranslationHandler.Translate("ship_storage_alternative"), post.tileItems, TranslationHandler.Translate("ixnenex_tradepost"), (ResourceContainer from, ResourceContainer to, int slot) => {
            string key = from.GetItemAt(slot).key;
            int price = post.getPrice(key);
            if (price <= 0)
            {
                return false;
            }
            if (from == post.tileItems)
            {
                if (!session.resources.HasMoney(price) || !to.CanAddItem(key, 1, ResourceLoader.GetMaxStackSize(key)))
                {
                    return false;
                }
                session.resources.ChangeMoneyBy(-price);
                post.AddMoneySpent(price);
                Economy.AddPurchasedItem(session.economy.averagePricingTablePlayer, key, 1, price);
                to.Add(key, 1, ResourceLoader.GetMaxStackSize(key));
            }
            else
            {
                int income = Mathf.RoundToInt(price * (1 - post.getTaxRatio(session)));
                if (post.moneyleft < income)
                {
                    return false;
                }
                post.moneyleft -= income;
                session.resources.ChangeMoneyBy(income);
                Economy.ReduceItemAmount(session.economy.averagePricingTablePlayer, key, 1);
                session.AdvanceStep(GameSession.TUTORIAL_STEP.TASK_SELL, GameSession.TUTORIAL_STEP.TASK_SELL_DONE);
            }
            from.RemoveAt(slot, 1);
            return true;
        }, null);
    }

    /// <summary>
    /// Goods put into the donation box are given to the island's guild: one reputation point per
    /// unit with the guild's faction.
    /// </summary>
    public void OpenDonation(ResourceContainer donation, int icon)
    {
        GameSession session = Profile.getInstance().activeSession;
        sceneControls.containerControls.ViewExchange(session.getPlayerShip().mainShipContainer, TranslationHandler.Translate("ship_storage_alternative"), donation, TranslationHandler.Translate("donate_goods"), null, () => {
            string factionKey = session.currentMap.islands[session.islandId].GetFirstTileWithType("ixnenex_tradeguild").getFactionKey();
            if (donation.IsEmpty() || !session.currentMap.factions.availableFactions.ContainsKey(factionKey))
            {
                donation.MoveItems(session.getPlayerShip().mainShipContainer);
                return;
            }
            FactionRelationship.Faction faction = session.currentMap.factions.availableFactions[factionKey];
            FactionRelationship.Faction.ReputationIncreaseResult increase = faction.IncreaseReputation(donation.ItemAmount());
            donation.Clear();
            if (increase.amount > 0)
            {
                FactionPanel.activeFactionPanel.Show(string.Format(TranslationHandler.Translate("reputation_rank"), faction.factionName, TranslationHandler.Translate(increase.repLevel.relationshipLevelNameKey)), 3f, increase, true);
            }
        });
    }

    /// <summary>
    /// Buys from a stock one unit per press, each unit paid with the costs listed for its good.
    /// </summary>
    public void OpenPurchase(int tileId, int icon, Dictionary<string, ResourceCostHint.ResourceCostRecord[]> costs, ResourceContainer stock)
    {
        GameSession session = Profile.getInstance().activeSession;
        ResourceContainer hold = session.getPlayerShip().mainShipContainer;
        sceneControls.containerControls.ViewExchange(hold, TranslationHandler.Translate("ship_storage_alternative"), stock, TranslationHandler.Translate(session.currentMap.islands[session.islandId].tiles[tileId].buildingType), (ResourceContainer from, ResourceContainer to, int slot) => {
            string key = from.GetItemAt(slot).key;
            if (from != stock || !costs.ContainsKey(key) || !ResourceCostHint.CanAfford(costs[key], session.resources, hold) || !to.CanAddItem(key, 1, ResourceLoader.GetMaxStackSize(key)))
            {
                return false;
            }
            ResourceCostHint.Purchase(costs[key], session.resources, hold);
            from.RemoveAt(slot, 1);
            to.Add(key, 1, ResourceLoader.GetMaxStackSize(key));
            return true;
        }, null);
    }

    public void OpenStorage(ResourceContainer storage, int icon)
    {
        sceneControls.containerControls.ViewExchange(Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, TranslationHandler.Translate("ship_storage_alternative"), storage, TranslationHandler.Translate(IslandTileStruct.STORAGE_IDENTIFICATOR), null, null);
    }

    /// <summary>
    /// A pooled copy of prefab under parent, as the shop windows list their entries.
    /// </summary>
    GameObject ShopEntry(GameObject prefab, Transform parent)
    {
        GameObject entry = IxnenexPoolManager.Create(prefab);
        entry.transform.SetParent(parent, false);
        return entry;
    }

    /// <summary>
    /// A shop window slides in over its overlay, the menu's parent, with its first entry selected.
    /// </summary>
    void ShowShop(GamepadMultiRowMenu menu)
    {
        MenuManager.OpenWithOverlay(menu.transform.parent.gameObject, menu.gameObject, menu, new Vector2(0, -1500), menu.RefreshIndicator);
    }

    void CloseShop(GamepadMultiRowMenu menu, MenuManager.OnActionCallback closed)
    {
        EffectDirector.activeDirector.HideHint();
        MenuManager.CloseWithOverlay(menu.transform.parent.gameObject, menu.gameObject, menu, new Vector2(0, -1500), closed);
    }

    /// <summary>
    /// Each ship on sale is shown against the player's ship; pressing one closes the store and buys it.
    /// </summary>
    public void OpenShipStore(int tileId)
    {
        GameSession session = Profile.getInstance().activeSession;
        ShipData[] ships = (session.currentMap.islands[session.islandId].tiles[tileId] as ShipVendorTileStruct).availableShipList;
        shipStoreMenu.ClearButtons(true, true);
        for (int i = 0; i < ships.Length; i++)
        {
            ShipStatsDisplay offer = ShopEntry(shipOfferPrefab, shipStoreMenu.transform).GetComponent<ShipStatsDisplay>();
            offer.Set(ships[i], session.getPlayerShip());
            offer.GetComponent<MultirowMenuButton>().buttonPressed = (int x, int y) => CloseShop(shipStoreMenu, () => BuyShip(ships[x]));
            shipStoreMenu.Add(offer.GetComponent<Button>(), 0);
        }
        shipStoreCloseButton.GetComponent<MultirowMenuButton>().buttonPressed = (int x, int y) => CloseShop(shipStoreMenu, null);
        shipStoreMenu.Add(shipStoreCloseButton, 1);
        ShowShop(shipStoreMenu);
    }

    /// <summary>
    /// Like the wise men's ship sale: the ship is built after the listed one with half its fuel and
    /// the crew that fits; the old ship goes to an office with a free slot through the
    /// purchased-ship panel, or is sold for 40% and replaced at once, its modules moving over.
    /// </summary>
    void BuyShip(ShipData listed)
    {
        GameSession session = Profile.getInstance().activeSession;
        ShipData newShip = new ShipData(listed.shipType, listed.mainShipContainer.storageCapacity, Mathf.Min(session.getPlayerShip().crew, listed.maxCrew), listed.optimalCrew, listed.maxCrew, listed.maintenanceCost, listed.maxFuel / 2f, listed.maxFuel, listed.getBaseConsumptionPerSecond(), listed.addonSlotAmount, listed.shipPrice, listed.shipSpeed);
        if (!session.resources.HasMoney(newShip.shipPrice))
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_ship"), false);
            return;
        }
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1, 1, 0.15f, true);
        session.resources.ChangeMoneyBy(-newShip.shipPrice);
        ShippingOfficeTileStruct shippingOffice = null;
        List<IslandMapStruct> offices = session.currentMap.getIslandsWithBuilding("ixnenex_caravan_office", -1);
        for (int i = 0; i < offices.Count && shippingOffice == null; i++)
        {
            ShippingOfficeTileStruct office = (ShippingOfficeTileStruct)offices[i].GetFirstTileWithType("ixnenex_caravan_office");
            if (office.GetFreeShipSlots() > 0)
            {
                shippingOffice = office;
            }
        }
        ShipData oldShip = session.getPlayerShip();
        Canvas worldSpaceCanvas = SingletonPanelManager.instance.GetPanel<ShipPurchaseMenu>().canvas;
        if (shippingOffice == null)
        {
            session.SetPlayerShip(newShip, true);
            for (int i = 0; i < Mathf.Min(oldShip.addonSlots.Length, newShip.addonSlots.Length); i++)
            {
                newShip.addonSlots[i] = new ShipData.ShipAddonSlot(oldShip.addonSlots[i].addon, oldShip.addonSlots[i].durability);
            }
            session.resources.ChangeMoneyBy(Mathf.RoundToInt(oldShip.shipPrice * 0.4f));
            ShipPurchaseMenu.ReloadOnNewShipPurchase(worldSpaceCanvas);
        }
        else
        {
            SingletonPanelManager.instance.GetPanel<ShipPurchasedMenu>().Show(oldShip, newShip, Mathf.RoundToInt(oldShip.shipPrice * 0.4f), shippingOffice, () => {
                ShipPurchaseMenu.ReloadOnNewShipPurchase(worldSpaceCanvas);
            });
        }
        AchievementWrapper.Complete(AchievementWrapper.AType.BOUGHT_A_SHIP);
    }

    /// <summary>
    /// The workshop's modules and, last, CONTROL to go back; the ship's slots show what is installed.
    /// </summary>
    public void OpenShipUpgrade(int tileId, List<ShipData.SHIP_ADDON> addons)
    {
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
        Util.ReturnAllChildren(shipSlotContainer);
        for (int i = 0; i < ship.addonSlots.Length; i++)
        {
            ShopEntry(existingPartPrefab, shipSlotContainer);
            ShowSlot(ship, i);
        }
        shipUpgradeMenu.ClearButtons(true, true);
        for (int i = 0; i <= addons.Count; i++)
        {
            ShipData.SHIP_ADDON addon = i < addons.Count ? addons[i] : ShipData.SHIP_ADDON.CONTROL;
            UpgradePartButton part = ShopEntry(upgradePartPrefab, shipUpgradeMenu.transform).GetComponent<UpgradePartButton>();
            part.Init(addon, InstallModule, UILookup.instance.GetModuleIcon(addon));
            part.GetComponent<MultirowMenuButton>().buttonHovered = (int x, int y) => part.OnSelect();
            part.GetComponent<MultirowMenuButton>().buttonPressed = (int x, int y) => part.OnPress();
            shipUpgradeMenu.Add(part.GetComponent<Button>(), 0);
        }
        ShowShop(shipUpgradeMenu);
    }

    void ShowSlot(ShipData ship, int i)
    {
        ShipData.SHIP_ADDON addon = ship.addonSlots[i].addon;
        shipSlotContainer.GetChild(i).GetComponent<ExistingPartButton>().Init(UILookup.instance.GetModuleIcon(addon), ship, i, ExistingPartButton.OPERATION_MODE.UPGRADE_PANEL, addon == ShipData.SHIP_ADDON.NONE ? -1f : ship.addonSlots[i].durability);
    }

    /// <summary>
    /// Installs into the first empty slot, paying what the module buttons show as its cost; the
    /// CONTROL entry closes the screen.
    /// </summary>
    void InstallModule(ShipData.SHIP_ADDON addon)
    {
        if (addon == ShipData.SHIP_ADDON.CONTROL)
        {
            CloseShop(shipUpgradeMenu, null);
            return;
        }
        GameSession session = Profile.getInstance().activeSession;
        ShipData ship = session.getPlayerShip();
        ResourceCostHint.ResourceCostRecord[] costs = session.hasFlag("FM") ? ShipData.MODULE_PURCHASE_REQUIREMENTS[ShipData.SHIP_ADDON.CONTROL].costs : ShipData.MODULE_PURCHASE_REQUIREMENTS[addon].costs;
        int slot = -1;
        for (int i = ship.addonSlots.Length - 1; i >= 0; i--)
        {
            if (ship.addonSlots[i].addon == ShipData.SHIP_ADDON.NONE)
            {
                slot = i;
            }
        }
        if (ShipData.MODULE_PURCHASE_REQUIREMENTS[addon].unique && ship.hasAddon(addon, true))
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("module_already_installed"), false);
        }
        else if (slot == -1)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_free_module_slot"), false);
        }
        else if (!ResourceCostHint.CanAfford(costs, session.resources, ship.mainShipContainer))
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_module"), false);
        }
        else
        {
            ResourceCostHint.Purchase(costs, session.resources, ship.mainShipContainer);
            ship.InstallAddon(slot, addon);
            ShowSlot(ship, slot);
            // The cost hint is shown again for what is left to pay with.
            shipUpgradeMenu.RefreshIndicator();
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f);
        }
    }

    public void OpenCaravanList(ShippingOfficeTileStruct office)
    {
        shipFleetMenu.Show(office);
    }

    /// <summary>
    /// Shows the letter; closing it marks it as read.
    /// </summary>
    public void ShowMail(Mail mail)
    {
        Mail.LetterContents letter = Mail.LETTER_VARIANTS[mail.key];
        sceneControls.tutorialIntroMenu.Show("", TranslationHandler.Translate(letter.from_name), TranslationHandler.Translate(letter.text_key), TranslationHandler.Translate("button_understood"), () => {
            Profile.getInstance().activeSession.ReadMail(mail);
        });
    }

    /// <summary>
    /// The carrot sings sequences of 4, 5 and 6 notes; afterwards its menu opens again.
    /// </summary>
    public void StartCarrotSong(int tileId)
    {
        SingingCarrot carrot = islandRenderer.islandList[tileId].GetComponent<SingingCarrot>();
        carrot.SingMe(() => carrot.icon.OnMouseDown(), 4, 3);
    }

    /// <summary>
    /// The fish is fed with the ship's water, as much of amount as the ship holds.
    /// </summary>
    public void StartFeeding(int tileId, int amount)
    {
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
        ship.AddWater(-Mathf.Min(amount, ship.waterStored));
        islandRenderer.islandList[tileId].GetComponent<FishGod>().Feed(dockingShip.transform.position, amount, null);
    }

    public void StartMansionPlanning()
    {
        mansionTileSelector.Show(islandRenderer.getTileWithType("ixnenex_mansion").GetComponent<MansionDisplay>(), true);
    }

    public void LoadBatteries()
    {
        Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add(ShipData.SHIP_BATTERY, HAND_BATTERIES, ResourceLoader.GetMaxStackSize(ShipData.SHIP_BATTERY));
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound, 0.95f, 1.05f, 0.25f);
        EffectDirector.activeDirector.CreateFlyingText("+" + HAND_BATTERIES, ResourceLoader.activeLoader.GetResource(ShipData.SHIP_BATTERY).icon, Camera.main.WorldToScreenPoint(dockingShip.transform.position), true, 2f);
    }

    /// <summary>
    /// The melodies the scrolls reveal and the note-playing asks for; each note is a button of the
    /// note minigame. The second scroll's sheet holds the first three statues' melodies, a line of
    /// six notes each.
    /// </summary>
    public static int[] GetNoteSequence(NOTE_SEQUENCE_TYPE type)
    {
        switch (type)
        {
            case NOTE_SEQUENCE_TYPE.HANDS:
                return new int[] { 0, 2, 1, 3, 2, 0, 1, 3 };
            case NOTE_SEQUENCE_TYPE.STATUE_ONE:
            case NOTE_SEQUENCE_TYPE.STATUE_TWO:
            case NOTE_SEQUENCE_TYPE.STATUE_THREE:
                return new int[] { 1, 0, 2, 2, 3, 1, 3, 1, 0, 2, 1, 3, 2, 3, 1, 0, 0, 2 };
            case NOTE_SEQUENCE_TYPE.STATUE_LAST:
                return new int[] { 0, 1, 3, 2, 3, 1, 0, 2, 1, 3, 2, 0 };
            default:
                return new int[] { 3, 2, 1, 0, 1, 2, 3, 3, 0, 2, 1, 1, 3, 0, 2 };
        }
    }

    /// <summary>
    /// Plays a melody on the sheet of its scroll, laid out as when the scroll was decoded.
    /// </summary>
    void PlayMelody(NOTE_SEQUENCE_TYPE type, Util.VoidCallback onSuccess, SpellPlaying.OnSpecialNotePlayed onGapNote)
    {
        Sprite sheetSprite = UILookup.instance.sheetSpriteStatues3;
        Vector2 startPivot = new Vector2(140f, -214f);
        float yGap = 12f;
        int notesPerLine = 6;
        string header = "";
        int firstNote = -1;
        switch (type)
        {
            case NOTE_SEQUENCE_TYPE.STATUE_ONE:
            case NOTE_SEQUENCE_TYPE.STATUE_TWO:
            case NOTE_SEQUENCE_TYPE.STATUE_THREE:
                // Each of these statues asks only for its own line of the shared sheet.
                firstNote = (type - NOTE_SEQUENCE_TYPE.STATUE_ONE) * notesPerLine;
                break;
            case NOTE_SEQUENCE_TYPE.HANDS:
                sheetSprite = UILookup.instance.sheetSpriteGiants;
                startPivot = sheet.DEFAULT_NOTE_POSITIONS;
                yGap = 0f;
                notesPerLine = SoundSheet.DEFAULT_NOTES_PER_LINE;
                header = TranslationHandler.Translate("scroll_a_header");
                break;
            case NOTE_SEQUENCE_TYPE.STATUE_LAST:
                sheetSprite = UILookup.instance.sheetSpriteFourthStatue;
                startPivot = new Vector2(132f, -212f);
                yGap = 10f;
                break;
            case NOTE_SEQUENCE_TYPE.BOTANICAL:
                sheetSprite = UILookup.instance.sheetBotanical;
                startPivot = new Vector2(110f, -160f);
                yGap = 0f;
                notesPerLine = SoundSheet.DEFAULT_NOTES_PER_LINE;
                header = TranslationHandler.Translate("scroll_c_header");
                break;
        }
        spellPlayMenu.StartPlaying(GetNoteSequence(type), sheetSprite, onSuccess, sheet.Hide, startPivot, yGap, firstNote, firstNote == -1 ? -1 : firstNote + notesPerLine - 1, notesPerLine, header, onGapNote);
    }

    public void StartSpellPlay(NOTE_SEQUENCE_TYPE type, Util.VoidCallback onSuccess)
    {
        PlayMelody(type, onSuccess, null);
    }

    BotanicalDisplay GetBotanicalDisplay()
    {
        return islandRenderer.getTileWithType("ixnenex_botanical").GetComponent<BotanicalDisplay>();
    }

    public void RestoreGarden(int progress)
    {
        GetBotanicalDisplay().Bump(progress);
    }

    /// <summary>
    /// Planting the seeds: every fifth note grows a tree, and the finished melody restores the
    /// garden, which completes the garden goal.
    /// </summary>
    public void PlayBotanicalNotes()
    {
        BotanicalDisplay display = GetBotanicalDisplay();
        PlayMelody(NOTE_SEQUENCE_TYPE.BOTANICAL, () => {
            display.Appear(() => {
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage(RestoreBotanicalCondition.BOTANICAL_CHANNEL, new ObserverEngine.ObserverMessage(RestoreBotanicalCondition.BOTANICAL_RESTORED_KEY));
            });
        }, (int idx) => display.GrowTree(idx, null));
    }
}
