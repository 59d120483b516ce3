using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Input and bottom bar of the island scene: pause and bar shortcuts, island management (build on
/// an owned island, buy an unowned one) and leaving for the world map.
/// </summary>
public class ResourceGatheringSceneControls : MonoBehaviour
{
    public static ResourceGatheringSceneControls instance;

    public Canvas mainCanvas;
    public BottomActionMenu bottomActionMenu;
    public CharacterSkillWindow characterPerkWindow;
    public IntroDialogMenu tutorialIntroMenu;
    public ContainerControls containerControls;
    public PauseMenu pauseMenu;
    public BuildTileMenu buildTileMenu;
    public PriceComparer priceComparer;
    /// <summary>
    /// Flags of activities running in this visit, e.g. MarketProcessor.TRADE_FLAG while a market
    /// trade runs.
    /// </summary>
    public Dictionary<string, bool> sceneFlags = new Dictionary<string, bool>();
    /// <summary>
    /// Set while a full-screen tool (the house designer) owns the input.
    /// </summary>
    public bool disableControls;

    /// <summary>
    /// Gold price of an island that can be bought.
    /// </summary>
    public const int ISLAND_PRICE = 5000;

    private Player inputHandler;
    private bool leaving;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        inputHandler = ReInput.players.GetPlayer(0);
        RefreshBottomMenu();
    }

    void RefreshBottomMenu()
    {
        GameSession session = Profile.getInstance().activeSession;
        IslandMapStruct.Ownership ownership = session.currentMap.islands[session.islandId].ownership;
        bottomActionMenu.Refresh(true, ownership, false, false, ownership == IslandMapStruct.Ownership.ByPlayer);
    }

    void Update()
    {
        // Like the map scene, shortcuts only act when at most one menu is open.
        if (disableControls || MenuManager.currentManager.CountOpen() >= 2)
        {
            return;
        }
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName()) && !pauseMenu.isActiveAndEnabled)
        {
            pauseMenu.Show();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()) && bottomActionMenu.gameObject.activeInHierarchy && !bottomActionMenu.closing)
        {
            bottomActionMenu.Show();
        }
    }

    public void OpenIslandManagement()
    {
        GameSession session = Profile.getInstance().activeSession;
        IslandMapStruct island = session.currentMap.islands[session.islandId];
        if (island.ownership == IslandMapStruct.Ownership.ByPlayer)
        {
            bottomActionMenu.Hide(true);
            buildTileMenu.Show(Build);
            return;
        }
        ResourceCostHint.ResourceCostRecord[] price = { new ResourceCostHint.ResourceCostRecord(ISLAND_PRICE, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") };
        ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("purchase_island_desc"), ISLAND_PRICE), TranslationHandler.Translate("confirm_purchase"), TranslationHandler.Translate("cancel_purchase"), () => {
            if (ResourceCostHint.CanAfford(price, session.resources, session.getPlayerShip().mainShipContainer))
            {
                ResourceCostHint.Purchase(price, session.resources, session.getPlayerShip().mainShipContainer);
                island.ownership = IslandMapStruct.Ownership.ByPlayer;
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f);
                session.CheckPlotQuests("");
                RefreshBottomMenu();
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_gold"), false);
            }
        }, null, true);
    }

    /// <summary>
    /// Pays the building's cost, adds the tile to the island and lets the renderer build it in.
    /// </summary>
    public void Build(string buildingKey)
    {
        GameSession session = Profile.getInstance().activeSession;
        ResourceCostHint.ResourceCostRecord[] costs = BuildingRequirements.POSSIBLE_BUILDINGS[buildingKey].costs;
        if (!ResourceCostHint.CanAfford(costs, session.resources, session.getPlayerShip().mainShipContainer))
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_building"), false);
            return;
        }
        ResourceCostHint.Purchase(costs, session.resources, session.getPlayerShip().mainShipContainer);
        IslandTileStruct tile = BuildingProcessorFactory.CreateTileStruct(buildingKey, 0, session.islandId);
        session.currentMap.islands[session.islandId].AddTile(tile);
        buildTileMenu.Close();
        LocalMapScene.instance.islandRenderer.AddTile(tile, true);
        session.CheckPlotQuests("");
    }

    /// <summary>
    /// Fades out and returns to the world map.
    /// </summary>
    public void Travel()
    {
        if (leaving)
        {
            return;
        }
        leaving = true;
        UnityEvent onFaded = new UnityEvent();
        onFaded.AddListener(() => {
            SceneManager.LoadScene("NavigationScene");
        });
        MusicHandler.currentHandler.FadeOutMusic(0.5f);
        AmbientPlayer.instance.FadeOutSounds(false);
        SingletonTemplate<Fader>.instance.SetColor(Color.black);
        SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 0f, 1f, 0.75f, true, onFaded);
    }

    /// <summary>
    /// The price table measured from the docked ship; with no map window here its towns are not
    /// buttons.
    /// </summary>
    public void OpenPriceComparer()
    {
        bottomActionMenu.Hide(true);
        priceComparer.Show(Profile.getInstance().activeSession.getPlayerShip().mapPosition, null);
    }
}
