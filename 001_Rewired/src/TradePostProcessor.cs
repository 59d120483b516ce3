/*
 * Builds the interaction menu and info descriptor for a trade post tile. An abandoned post shows
 * only a disabled notice and its own descriptor prefab. An active post offers trading and, while
 * discountLevel is below 2, a tax reduction paid in guild tickets. Its hint, cost and confirmation
 * all derive from the current discountLevel, and both descriptor prefabs are static and loaded
 * once on first construction.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TradePostProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
	public static GameObject tradePostDescPrefab;
	public static GameObject abandonedTradePostDescPrefab;

	public BuildingProcessor.BuildingOptionList getBuildingOptions() {
		bool abandoned = (tile as TradePostTileStruct).abandoned;
		BuildingProcessor.BuildingOptionList optionList = new BuildingProcessor.BuildingOptionList(abandoned ? TranslationHandler.Translate("abandoned_tradepost") : TranslationHandler.Translate("trade_post_welcome_header"), tile);

		// Returns early so an abandoned post lists only the notice, which has no callback and sets
		// the first flag.
		if (abandoned) {
			optionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("building_abandoned"), null, null, true, false));
			return optionList;
		}

		TradePostTileStruct tradePostTile = tile as TradePostTileStruct;
		
		optionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_item_purchase"), new BuildingProcessor.BuildingOption.Callback(StartTrade), null, false, false));
		// Levels 0 and 1 can still upgrade, so the menu allows at most two reductions.
		if (tradePostTile.discountLevel < 2) {
			optionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.REDUCE_TAX, TranslationHandler.Translate("reduce_trade_post_tax"), new BuildingProcessor.BuildingOption.Callback(ReduceTaxRate), new BuildingProcessor.BuildingOption.HoverCallback(ReduceTaxRateHint), false, false));
		}

		return optionList;
	}

	public GameObject getDescriptor() {
		bool abandoned = (tile as TradePostTileStruct).abandoned;

		if (abandoned) {
			GameObject abandoneddescriptor = IxnenexPoolManager.Create(abandonedTradePostDescPrefab, Vector3.zero, Quaternion.identity);
			abandoneddescriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("abandoned_tradepost");
			return abandoneddescriptor;
		}

		var descriptor = IxnenexPoolManager.Create(tradePostDescPrefab, Vector3.zero, Quaternion.identity);
		// Active posts use a TradePostInfoDisplay initialised with the tile and the session's
		// priceDiscovery.
		descriptor.GetComponent<TradePostInfoDisplay>().Init(tile as TradePostTileStruct, Profile.getInstance().activeSession.priceDiscovery);
		return descriptor;
	}

	public TradePostProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
		// Each prefab is loaded independently the first time it is found null, then shared by all
		// instances.
		if (tradePostDescPrefab == null) {
			tradePostDescPrefab = (GameObject)(Resources.Load("buildinginfo/tradePost", typeof(GameObject)));
		}

		if(abandonedTradePostDescPrefab == null) {
			abandonedTradePostDescPrefab = (GameObject)(Resources.Load("buildinginfo/abandonedTradePost", typeof(GameObject)));
		}
	}

	private void StartTrade() {
		// Opens the exchange for this tile id inside the close callback, after the menu has
		// closed.
		BuildingInteractionMenu.activeMenu.CloseMenu(() => LocalMapScene.instance.OpenExchange(tile.tileId, 0));
	}

    public void ReduceTaxRate() {
		// Affordability is checked only when the player confirms, not when the dialog opens. The
		// cost is read before discountLevel is incremented, so the player pays the price shown for
		// the current level.
		ModalMenu.currentMenu.Show(TranslationHandler.Translate("confirm_reduce_tax_rate"), TranslationHandler.Translate("button_yes"), TranslationHandler.Translate("button_no"), delegate {
			if (ResourceCostHint.CanAfford(getUpgradeCost(), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer)) {
				MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f, true, false, false, false, 0.1f);
				ResourceCostHint.Purchase(getUpgradeCost(), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
				(tile as TradePostTileStruct).discountLevel++;
			} else {
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_trade_post_upgrade"), false, false);
			}
			// Runs on both branches, so the menu closes without a callback whether or not the
			// purchase succeeded.
			BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
		}, null, true);
	}

	public void ReduceTaxRateHint() {
		// The title uses discountLevel + 1 and the body uses 15 times that. Level 0 shows tier 1
		// and 15, and level 1 shows tier 2 and 30.
		EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, BuildingInteractionMenu.activeMenu.menuContainer.transform.position, string.Format(TranslationHandler.Translate("tax_hint"), ((tile as TradePostTileStruct).discountLevel + 1)), string.Format(TranslationHandler.Translate("reduce_tax_by"), 15 * ((tile as TradePostTileStruct).discountLevel + 1)), true, new Vector2(0.0f, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, new Vector2(0.5f, 0.0f), false)
			.GetComponent<ResourceCostHint>().Init(string.Format(TranslationHandler.Translate("tax_hint"), ((tile as TradePostTileStruct).discountLevel + 1)), string.Format(TranslationHandler.Translate("reduce_tax_by"), 15 * ((tile as TradePostTileStruct).discountLevel + 1)), getUpgradeCost(), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
	}

	public ResourceCostHint.ResourceCostRecord[] getUpgradeCost() {
		// Costs 3 * (discountLevel + 1) guild tickets as a resource-type record: 3 at level 0 and
		// 6 at level 1.
		return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(3 * ((tile as TradePostTileStruct).discountLevel + 1), ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") };
	}
}
