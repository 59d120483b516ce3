/*
 * Builds the menu for the four griette statues, told apart by the tile's buildingType. In a
 * campaign, once "BD" is set, each statue offers playing its own note sequence until its flag G1
 * to G4 exists. Success adds that flag, plays a sound and rebuilds the statue's GrietteStatue,
 * whose completion callback is CheckDecodeFourthScroll. Every statue also has a challenge action
 * gated by the tile's daysLeft counter. Using it sets the session's nextOctoEncounter and restarts
 * a 14-day wait.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class HubStatueProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    /// <summary>
    /// Descriptor prefab shared by every statue instance, loaded on the first construction.
    /// </summary>
    public static GameObject hubDesc;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList menu = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate(this.tile.buildingType), this.tile);
        Profile p = Profile.getInstance();

        if (p.activeSession.isCampaign())
        {
            // Flag numbers don't follow the case order: explorer uses G1, merchant G2, builder G3
            // and musician G4, the same mapping RestoreStatue writes.
            switch (tile.buildingType)
            {
                case "ixnenex_griette_explorer":
                    if (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G1"))
                    {
                        AddDuduk(menu);
                    }
                    break;
                case "ixnenex_griette_builder":
                    if (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G3"))
                    {
                        AddDuduk(menu);
                    }
                    break;
                case "ixnenex_griette_merchant":
                    if (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G2"))
                    {
                        AddDuduk(menu);
                    }
                    break;
                case "ixnenex_griette_musician":
                    if (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G4"))
                    {
                        AddDuduk(menu);
                    }
                    break;
            }
        }

        // A daysLeft of 0 makes the challenge available, and using it sets the counter to 14.
        if (((StatueTileStruct)tile).daysLeft == 0)
        {
            menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.POWER, TranslationHandler.Translate("challenge_the_skies"), delegate ()
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.lightningThunder, 1f, 1f, 1f, true, false, false, false, 0.1f);
                // Unity's integer Random.Range excludes the upper bound, so this yields 4 or 5.
                Profile.getInstance().activeSession.nextOctoEncounter = UnityEngine.Random.Range(4, 6);
                ((StatueTileStruct)tile).daysLeft = 14;
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("challenge_the_skies_done"), true, false);
                BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
            }, new BuildingProcessor.BuildingOption.HoverCallback(ShowTip), false, false));
        }
        else
        {
            menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.POWER, string.Format(TranslationHandler.Translate("come_back_in_x_days"), ((StatueTileStruct)tile).daysLeft), null, null, true, false));
        }

        return menu;
    }

    private void AddDuduk(BuildingOptionList options)
    {
        options.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("play_duduk"), new BuildingProcessor.BuildingOption.Callback(this.StartPlaying), null, false, false));
    }

    public GameObject getDescriptor()
    {
        GameObject hs = IxnenexPoolManager.Create(hubDesc, Vector3.zero, Quaternion.identity);
        // Shows the same translated building type that heads the menu.
        hs.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(tile.buildingType);
        return hs;
    }

    public HubStatueProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (hubDesc == null)
        {
            hubDesc = (GameObject)Resources.Load("buildinginfo/hubStatue", typeof(GameObject));
        }
    }

    public void StartPlaying()
    {
        MenuManager.OnActionCallback onFinish = delegate ()
        {
            // Each statue maps to its own note sequence, and all share RestoreStatue as the
            // success callback.
            switch (tile.buildingType)
            {
                case "ixnenex_griette_explorer":
                    LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE, new Util.VoidCallback(RestoreStatue));
                    break;
                case "ixnenex_griette_merchant":
                    LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_TWO, new Util.VoidCallback(RestoreStatue));
                    break;
                case "ixnenex_griette_builder":
                    LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_THREE, new Util.VoidCallback(RestoreStatue));
                    break;
                case "ixnenex_griette_musician":
                    LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST, new Util.VoidCallback(RestoreStatue));
                    break;
            }
        };
        BuildingInteractionMenu.activeMenu.CloseMenu(onFinish);
    }

    public void RestoreStatue()
    {
        switch (tile.buildingType)
        {
            case "ixnenex_griette_explorer":
                Profile.getInstance().activeSession.flagList.Add("G1");
                break;
            case "ixnenex_griette_merchant":
                Profile.getInstance().activeSession.flagList.Add("G2");
                break;
            case "ixnenex_griette_builder":
                Profile.getInstance().activeSession.flagList.Add("G3");
                break;
            case "ixnenex_griette_musician":
                Profile.getInstance().activeSession.flagList.Add("G4");
                break;
        }
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.grietteRestoredSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
        // The statue component is found by indexing islandList with this tile's tileId.
        // CheckDecodeFourthScroll runs when the statue's restoration animation reports done.
        LocalMapScene.instance.islandRenderer.islandList[this.tile.tileId].GetComponent<GrietteStatue>().Rebuild(new Util.VoidCallback(CheckDecodeFourthScroll));
    }

    public void CheckDecodeFourthScroll()
    {
        Profile p = Profile.getInstance();
        // Acts only once the first three statues are restored. Without G4, it reveals the fourth
        // sheet with a fixed layout of 6 notes per line and a 10 gap. With G4, it grants 3500
        // gold, adds "S5" and shows the item window.
        if (p.activeSession.hasFlag("G1") && p.activeSession.hasFlag("G2") && p.activeSession.hasFlag("G3"))
        {
            if (!p.activeSession.hasFlag("G4"))
            {
                LocalMapScene.instance.sheet.gameObject.SetActive(true);
                LocalMapScene.instance.sheet.Init(LocalMapScene.instance.spellPlayMenu.colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST), true, UILookup.instance.sheetSpriteFourthStatue, new Vector2(132f, -212f), 10f, 6, "");
                MenuManager.AttemptOpen(LocalMapScene.instance.sheet.fakeMenu, false);
                LocalMapScene.instance.sheet.Reveal();
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("new_island_revealed"), true, false);
            }
            else
            {
                Profile.getInstance().activeSession.resources.ChangeMoneyBy(3500);
                p.activeSession.flagList.Add("S5");
                // The coin effect starts 1.75 seconds after the item window invokes its callback
                // and flies coins from the first island entry to the gold panel.
                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed5Sprite, new Util.VoidCallback(() => {
                    DOTween.Sequence().AppendInterval(1.75f).OnComplete(delegate ()
                    {
                        EffectDirector.activeDirector.FlyUpCoins(LocalMapScene.instance.islandRenderer.islandList[0], EffectDirector.activeDirector.uiGoldPanel, 7, 1f);
                    });
                }));

            }
        }
    }

    /// <summary>
    /// Hover callback of the challenge option; it hides the menu character before showing the
    /// error-style hint with the challenge title and description.
    /// </summary>
    public void ShowTip()
    {
        BuildingInteractionMenu.activeMenu.HideCharacter();
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
          BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
          BuildingInteractionMenu.activeMenu.menuContainer.transform.position,
          TranslationHandler.Translate("challenge_the_skies"),
          TranslationHandler.Translate("challenge_the_skies_desc"),
          true,
          new Vector2(0f, 0.5f),
          BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
          new Vector2(0.5f, 0f), false);
    }
}
