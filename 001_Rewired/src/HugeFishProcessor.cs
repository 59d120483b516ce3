/*
 * Builds the interaction menu and info panel for a feedable creature tile, and starts feeding it.
 * The menu title and the descriptor text both switch between two translation keys, depending on a
 * session flag read through NameRevealed. Feeding is offered only while the ship holds water.
 * Choosing it closes the menu and passes a computed amount to the local map scene.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class HugeFishProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    public static GameObject fishDescPrefab; 
	public BuildingOptionList getBuildingOptions()
	{
        // If there is no active session, NameRevealed is false and the header uses the generic
        // key.
        BuildingOptionList optionList = new BuildingOptionList(TranslationHandler.Translate(NameRevealed(Profile.getInstance().activeSession)? "sam_name" : "ixnenex_hugefish" ), tile);
	    if (Profile.getInstance().activeSession.getPlayerShip().waterStored > 0)
	    {
           optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate(NameRevealed(Profile.getInstance().activeSession) ?"start_feeding_fish_sam" : "start_feeding_fish_new"), StartFeeding, MoreWaterDesc));
	    }
	    else
	    {
           // With null callbacks and the trailing true, this is a hint row the player cannot act
           // on, telling them to fetch water.
           optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("bring_water"), null, null, true));
	    }
        return optionList;
	}

	public GameObject getDescriptor()
	{
	    GameObject desc = IxnenexPoolManager.Create(fishDescPrefab, Vector3.zero, Quaternion.identity);
	    if (NameRevealed(Profile.getInstance().activeSession))
                desc.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("sam_name");
        else
            desc.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_hugefish");
        return desc;
	}

    public static bool NameRevealed(GameSession session)
    {
        // Returns false at once when the session argument is null. Otherwise it reads flag "16"
        // from the profile's active session.
        return session != null && Profile.getInstance().activeSession.hasFlag("16");
    }

    public void StartFeeding()
	{
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate
		{
		    GameSession session = Profile.getInstance().activeSession;
		    int amount = 0;
		    Wincondition w = session.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER);
		    if (w != null)
		    {
		        // The amount is capped by both the water on board and the goal's remaining need:
		        // with 7 water and 3 remaining, amount is 3.
		        amount = Mathf.Min(session.getPlayerShip().waterStored, w.getRemainingProgress());
		    }

		    // Clamped to at least 1, so a map without a feed goal (amount 0) still feeds one unit.
		    if (amount <= 0)
				amount = 1;
            LocalMapScene.instance.StartFeeding(tile.tileId, amount);
        });
    }

	public HugeFishProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
	    if(fishDescPrefab == null)
                fishDescPrefab = (GameObject) Resources.Load("buildinginfo/hugeFish", typeof(GameObject));
	}

	public void MoreWaterDesc()
	{
        BuildingInteractionMenu.activeMenu.ShowCharacter("sam", TranslationHandler.Translate("fish_more_water"));
    }
}
