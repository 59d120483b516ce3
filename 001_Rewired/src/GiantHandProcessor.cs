/*
 * Builds the interaction menu for the giant hands building and runs its two actions. Before the
 * "HR" flag is set, the menu can offer playing the hands note sequence, and success adds "HR".
 * After "HR" is set, it offers a battery giveout that starts a five-day wait on the tile. The
 * options depend only on session flags and the tile's daysLeft counter. Each action closes the
 * active building menu first and does its work in the close callback.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class GiantHandProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    public static GameObject handDescPrefab;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList menu = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_hands"), this.tile);
        Profile p = Profile.getInstance();
        // Until the hands are restored, playing is offered only once "AD" is set; otherwise an
        // option with no callback just reports the abandoned state.
        if (!p.activeSession.hasFlag("HR"))
        {
            if (p.activeSession.hasFlag("AD"))
            {
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("play_duduk"), new BuildingProcessor.BuildingOption.Callback(this.StartPlaying), null, false, false));
            }
            else
            {
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("hands_look_abandoned"), null, null, true, false));
            }
        }
        // Both blocks test "HR" with opposite results, so exactly one of them adds options on each
        // call.
        if (p.activeSession.hasFlag("HR"))
        {
            // A daysLeft of 0 means the giveout is ready; StartGiveout sets it back to 5.
            if (((GiantHandsTileStruct)tile).daysLeft == 0)
            {
                // The giveout is offered only if the main ship container can take 10 batteries at
                // the battery's max stack size; otherwise a storage notice without callback is
                // shown.
                if(!Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CanAddItem("res_battery", 10, ResourceLoader.GetMaxStackSize("res_battery")))
                {
                    menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("storage_full"), null, null, true, false));
                }
                else
                {
                    menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_battery_giveout"), new BuildingProcessor.BuildingOption.Callback(this.StartGiveout), null, false, false));
                }
            }
            else
            {
                // The remaining day count is formatted into the translated text.
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("come_back_in_x_days"), ((GiantHandsTileStruct)tile).daysLeft), null, null, true, false));
            }
        }
        return menu;
    }

    public GameObject getDescriptor()
    {
        // Takes an instance from the pool using the static prefab loaded by the constructor, then
        // sets its text to the translated building name.
        GameObject hs = IxnenexPoolManager.Create(handDescPrefab, Vector3.zero, Quaternion.identity);
        hs.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_hands");
        return hs;
    }

    public void StartGiveout()
    {
        // The counter is reset and the batteries are loaded only once the menu has closed, inside
        // the CloseMenu callback.
        MenuManager.OnActionCallback onFinish = delegate ()
        {
            ((GiantHandsTileStruct)this.tile).daysLeft = 5;
            LocalMapScene.instance.LoadBatteries();
        };
        BuildingInteractionMenu.activeMenu.CloseMenu(onFinish);
    }

    public GiantHandProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The prefab loads on the first construction only; later instances reuse the static field.
        if(handDescPrefab == null)
        {
            handDescPrefab = (GameObject)Resources.Load("buildinginfo/hands", typeof(GameObject));
        }
    }

    public void StartPlaying()
    {
        // Note playing starts after the menu closes, and RestoreHands is passed as the callback
        // that StartSpellPlay is given.
        MenuManager.OnActionCallback onFinish = delegate ()
        {
            LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS, new Util.VoidCallback(RestoreHands));
        };
        BuildingInteractionMenu.activeMenu.CloseMenu(onFinish);
    }

    public void RestoreHands()
    {
        // Adding "HR" moves getBuildingOptions to its battery branch on the next menu build.
        Profile.getInstance().activeSession.flagList.Add("HR");
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.handRestoredSound, 1f, 1f, 1, true, false, false, false, 0.1f);
        // The GiantArms component is taken from the first entry of the renderer's island list.
        LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<GiantArms>().Rebuild();
    }

}
