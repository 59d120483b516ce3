/*
 * Builds the giants building menu, which can offer decoding a scroll and always offers either the
 * captain's perk window or a level notice. When flag "10" is set and one of the pairs SA/AD,
 * SB/BD, SC/CD has its first flag without its second, the first such pair picks a note sequence
 * and a gem cost into the instance fields nt and CHOSEN_COSTS. DecodeNextScroll and
 * ExplainDecodeCosts read those fields, so they depend on getBuildingOptions having run first.
 * Decoding charges the cost and adds the pair's second flag. After the menu closes, it shows the
 * note sheet for the chosen sequence.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class GiantProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    public static GameObject giantDescPrefab = null;

    /// <summary>
    /// Gem cost of the first scroll (HANDS sequence): 5.
    /// </summary>
    public static readonly ResourceCostHint.ResourceCostRecord[] DECODE_COSTS_A = new ResourceCostHint.ResourceCostRecord[]
    {
        new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem")
    };

    /// <summary>
    /// Gem cost of the second scroll (STATUE_ONE sequence): 20.
    /// </summary>
    public static readonly ResourceCostHint.ResourceCostRecord[] DECODE_COSTS_B = new ResourceCostHint.ResourceCostRecord[]
    {
        new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem")
    };
    /// <summary>
    /// Gem cost of the third scroll (BOTANICAL sequence): 80.
    /// </summary>
    public static readonly ResourceCostHint.ResourceCostRecord[] DECODE_COSTS_C = new ResourceCostHint.ResourceCostRecord[]
    {
        new ResourceCostHint.ResourceCostRecord(80, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem")
    };

    /// <summary>
    /// Sequence chosen by getBuildingOptions; DecodeNextScroll switches on it to pick the flag,
    /// sprite and sheet layout.
    /// </summary>
    private LocalMapScene.NOTE_SEQUENCE_TYPE nt;

    /// <summary>
    /// Cost array chosen together with nt; it stays null until getBuildingOptions selects a scroll.
    /// </summary>
    private ResourceCostHint.ResourceCostRecord[] CHOSEN_COSTS;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList menu = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_giants"), this.tile);
        Profile p = Profile.getInstance();
        if (p.activeSession.hasFlag("10"))
        {
            // This test is the union of the three branches below, so the decode option is added
            // only when one of them sets nt and CHOSEN_COSTS.
            if(
                (
                    (p.activeSession.hasFlag("SA") && !p.activeSession.hasFlag("AD")) ||
                    (p.activeSession.hasFlag("SB") && !p.activeSession.hasFlag("BD")) ||
                    (p.activeSession.hasFlag("SC") && !p.activeSession.hasFlag("CD"))
                )
            )
            {
                // Order matters when several scrolls are pending: A wins over B and B over C.
                // Example: with SA, AD and SB set and BD missing, the first test fails and the
                // second picks STATUE_ONE at 20 gems.
                if (p.activeSession.hasFlag("SA") && !p.activeSession.hasFlag("AD"))
                {
                    nt = LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS;
                    CHOSEN_COSTS = DECODE_COSTS_A;
                }
                else if (p.activeSession.hasFlag("SB") && !p.activeSession.hasFlag("BD"))
                {
                    nt = LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE;
                    CHOSEN_COSTS = DECODE_COSTS_B;
                }
                else if (p.activeSession.hasFlag("SC") && !p.activeSession.hasFlag("CD"))
                {
                    nt = LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL;
                    CHOSEN_COSTS = DECODE_COSTS_C;
                }
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("decode_scroll"), new BuildingProcessor.BuildingOption.Callback(DecodeNextScroll), new BuildingProcessor.BuildingOption.HoverCallback(ExplainDecodeCosts), false, false));
            }
        }
        // The learning option is independent of the scroll logic and depends only on the captain
        // having spare points.
        if (p.activeSession.captain.HasSparePoints())
        {
            menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("start_learning"), new BuildingProcessor.BuildingOption.Callback(this.StartLearning), null, false, false));
        }
        else
        {
            menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("come_back_when_you_have_level"), null, null, true, false));
        }
        return menu;
    }

    public void StartLearning()
    {
        MenuManager.OnActionCallback action = delegate ()
        {
            // The perk window opens after the building menu has closed.
            ResourceGatheringSceneControls.instance.characterPerkWindow.Show(true);
        };
        BuildingInteractionMenu.activeMenu.CloseMenu(action);
    }

    public GameObject getDescriptor()
    {
        GameObject hs = IxnenexPoolManager.Create(giantDescPrefab, Vector3.zero, Quaternion.identity);
        hs.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_giants");
        return hs;
    }

    public GiantProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (giantDescPrefab == null)
        {
            giantDescPrefab = (GameObject)Resources.Load("buildinginfo/giants", typeof(GameObject));
        }
    }


    public void DecodeNextScroll()
    {
        // Affordability is checked against the session resources and the ship's main container
        // together, and Purchase takes from the same two holders.
        if (ResourceCostHint.CanAfford(CHOSEN_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer))
        {
            ResourceCostHint.Purchase(CHOSEN_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
            Sprite chosenSprite = null;
            Profile p = Profile.getInstance();
            // These layout defaults apply unless a case overrides them: the sheet's default
            // positions, no vertical gap, 8 notes per line and an empty header.
            Vector2 startPivot = LocalMapScene.instance.sheet.DEFAULT_NOTE_POSITIONS;
            float yGap = 0f;
            int notesPerLine = 8;
            string header = "";

            switch (nt)
            {
                case LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS:
                    // Adding "AD" stops getBuildingOptions from choosing this scroll again and
                    // lets GiantHandProcessor offer playing the hands sequence.
                    p.activeSession.flagList.Add("AD");
                    chosenSprite = UILookup.instance.sheetSpriteGiants;
                    header = TranslationHandler.Translate("scroll_a_header");
                    break;
                // The statue scroll uses 6 notes per line with a 12 gap and keeps the empty
                // header.
                case LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE:
                    p.activeSession.flagList.Add("BD");
                    chosenSprite = UILookup.instance.sheetSpriteStatues3;
                    startPivot = new Vector2(140f, -214f);
                    yGap = 12f;
                    notesPerLine = 6;
                    break;
                // This case keeps the 0 gap and 8 notes per line and changes only the start
                // position, sprite and header.
                case LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL:
                    p.activeSession.flagList.Add("CD");
                    startPivot = new Vector2(110f, -160f);
                    chosenSprite = UILookup.instance.sheetBotanical;
                    header = TranslationHandler.Translate("scroll_c_header");
                    break;
            }

            // The sheet is activated, filled and revealed only after the building menu closes. nt
            // is read from the field at that time, while the layout values are captured locals.
            MenuManager.OnActionCallback onFinish = delegate ()
            {
                LocalMapScene.instance.sheet.gameObject.SetActive(true);
                LocalMapScene.instance.sheet.Init(LocalMapScene.instance.spellPlayMenu.colorCodes, LocalMapScene.GetNoteSequence(nt), true, chosenSprite, startPivot, yGap, notesPerLine, header);
                MenuManager.AttemptOpen(LocalMapScene.instance.sheet.fakeMenu, false);
                LocalMapScene.instance.sheet.Reveal();
            };
            BuildingInteractionMenu.activeMenu.CloseMenu(onFinish);
        }
        else
        {
            // When the cost can't be paid, nothing is charged and no flag is added; only a toast
            // is shown.
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("not_enough_gems_to_decode"), false, false);
        }
    }

    public void ExplainDecodeCosts()
    {
        // Hover callback of the decode option, which exists only after CHOSEN_COSTS has been set.
        // It opens the cost hint beside the menu container and fills it with the chosen costs and
        // the same two holders used by the purchase.
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab,
          BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
          BuildingInteractionMenu.activeMenu.menuContainer.transform.position,
          TranslationHandler.Translate(tile.buildingType),
          "",
          true,
          new Vector2(0f, 0.5f),
          BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
          new Vector2(0.5f, 0f), false).GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(tile.buildingType), TranslationHandler.Translate("decode_scroll"), CHOSEN_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }
}
