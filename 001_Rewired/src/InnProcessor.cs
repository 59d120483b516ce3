/*
 * Presents an inn tile's menu and info panel, and moves bread and apple juice from the ship's main
 * container into the inn. While the inn holds fewer than 20 of a good, the menu shows a row for
 * it. That row is either an offer capped by what the ship carries or, when the ship has none, a
 * disabled reminder. A trust row always follows. The Provide actions hand the transfer to the
 * tile, then rebuild the menu so the rows show the new stock.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class InnProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject innDescPrefab = null;
    /// <summary>
    /// Set in the constructor by an as-cast of the tile struct. Every method here reads it, so the
    /// tile passed in must be an InnTileStruct.
    /// </summary>
    private InnTileStruct innTile;
    /// <summary>
    /// Translation keys indexed by innTile.trustRating, so the rating must lie in 0 to 4.
    /// </summary>
    public static readonly string[] TRUST_LEVELS = new string[] {"trust_untrusted", "trust_weary", "trust_normal", "trust_elevated", "trust_loyal"};
	public BuildingOptionList getBuildingOptions()
	{
        BuildingOptionList optionList = new BuildingOptionList(TranslationHandler.Translate("ixnenex_oven"), tile);

	    if (innTile.breadStored < 20)
	    {
	        int available = Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CountAmount("res_bread");
	        if (available > 0)
	        {

	            // Offers only what both fits and is carried: with 12 bread stored and 5 on board,
	            // providable is min(8, 5) = 5.
	            int providable = 20 - innTile.breadStored;

	            if (available < providable)
	                providable = available;

                optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE,string.Format(TranslationHandler.Translate("provide_bread"), providable), ProvideBread,ExplainBread));
            }
            else
            {
                optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("bring_bread_to_the_inn"), null, null, true));
            }
        }

	    // Same capping as bread, with its own 20-unit limit. Once a store reaches 20, its row is
	    // left out entirely.
	    if (innTile.juiceStored < 20)
	    {
	        int available = Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CountAmount("res_apple_juice");

	        if (available > 0)
	        {
	            int providable = 20 - innTile.juiceStored;

	            if (available < providable)
	                providable = available;

                optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.LIQUIDS, string.Format(TranslationHandler.Translate("provide_juice"), providable), ProvideJuice,ExplainJuice));
            }
            else
            {
                optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.LIQUIDS, TranslationHandler.Translate("bring_juice_to_the_inn"), null, null, true));
            }
        }

	    optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, string.Format(TranslationHandler.Translate("trust_level"), TranslationHandler.Translate(TRUST_LEVELS[innTile.trustRating])), null, null, true));

	    return optionList;
    }

	public void ProvideBread()
	{
		GameSession gameSession = Profile.getInstance().activeSession;
        innTile.ProvideBread(gameSession.getPlayerShip().mainShipContainer);
		// Rebuilding the options after the transfer updates the offered amount, or drops the row
		// once the inn is full.
		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
    }

	public void ProvideJuice()
	{
        GameSession gameSession = Profile.getInstance().activeSession;
        innTile.ProvideJuice(gameSession.getPlayerShip().mainShipContainer);
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
    }

	public GameObject getDescriptor()
	{
	    GameObject desc = IxnenexPoolManager.Create(innDescPrefab, Vector3.zero, Quaternion.identity);
	    desc.GetComponent<InnInfoDisplay>().Init(TranslationHandler.Translate("ixnenex_inn"), innTile.juiceStored,
            innTile.breadStored, string.Format(TranslationHandler.Translate("trust_level"), TranslationHandler.Translate(TRUST_LEVELS[innTile.trustRating])));
		return desc;
	}

	public InnProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
	    innTile = relatedStruct as InnTileStruct;
	    // The prefab is loaded once and shared through the static field by every inn processor.
	    if(innDescPrefab == null)
                innDescPrefab = (GameObject) Resources.Load("buildinginfo/inn", typeof(GameObject));
	}

	private void ExplainBread()
	{
	    ExplainAction(TranslationHandler.Translate("provide_bread_tip"), TranslationHandler.Translate("provide_bread_explanation"));
	}

	private void ExplainJuice()
	{
        ExplainAction(TranslationHandler.Translate("provide_juice_tip"), TranslationHandler.Translate("provide_juice_explanation"));
    }
}
