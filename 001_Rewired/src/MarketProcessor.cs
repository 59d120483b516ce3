/*
 * Builds the market's menu and descriptor; the sell option is offered, and acted on, only while
 * the scene flags lack TRADE_FLAG.
 */
using UnityEngine;

public class MarketProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {

	public const string TRADE_FLAG = "TRADING";
	public static GameObject marketDescriptorPrefab;

	private void StartTrade(){
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate{
			// The flag is checked again when the menu closes, so no trade opens if it was set
			// after the menu was built.
			if(!ResourceGatheringSceneControls.instance.sceneFlags.ContainsKey(TRADE_FLAG)){
				LocalMapScene.instance.OpenTrade(tile.tileId, 0);
			}
		});
	}

	public MarketProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
		if(marketDescriptorPrefab == null){
			marketDescriptorPrefab = (GameObject) Resources.Load("buildinginfo/market", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions() {
		BuildingOptionList marketOptions = new BuildingOptionList(TranslationHandler.Translate("market_welcome_header"), tile);

		if(!ResourceGatheringSceneControls.instance.sceneFlags.ContainsKey(TRADE_FLAG)){
			marketOptions.options.Add(
				new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_selling_items"), StartTrade)
			);
		}

		return marketOptions;
	}

	public GameObject getDescriptor() {
		GameObject descObj = IxnenexPoolManager.Create(marketDescriptorPrefab, Vector3.zero, Quaternion.identity);
		// The tile is cast with as, so the display gets null unless the tile is a
		// MarketTileStruct.
		descObj.GetComponent<MarketInfoDisplay>().Init(tile as MarketTileStruct);
		return descObj;
	}
}
