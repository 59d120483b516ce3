/*
 * Builds the interaction menu and the info panel for a storage tile. The menu's one option closes
 * the menu and then opens the exchange screen on the tile's inventory. The panel shows that same
 * inventory under the formatted title, and its prefab is loaded once into a static field that
 * every instance shares.
 */
using UnityEngine;

/// <summary>
/// Menu and descriptor for the island storage: its goods can be exchanged with the ship's hold.
/// </summary>
public class StorageProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject storageDescPrefab;
    private StorageTileStruct storageTile;

    public StorageProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // relatedStruct must be a StorageTileStruct, otherwise the cast leaves storageTile null
        // and both the panel and the exchange fail on its inventory.
        storageTile = relatedStruct as StorageTileStruct;
        if (storageDescPrefab == null)
        {
            storageDescPrefab = (GameObject)Resources.Load("buildinginfo/storage", typeof(GameObject));
        }
    }

    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList storageOptions = new BuildingOptionList(FormatTitle(tile), tile);
        storageOptions.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("start_item_exchange"), StartExchange, null));
        return storageOptions;
    }

    public GameObject getDescriptor()
    {
        GameObject descObj = IxnenexPoolManager.Create(storageDescPrefab, Vector3.zero, Quaternion.identity);
        descObj.GetComponentInChildren<StorageInfoDisplay>().Init(storageTile.inventory, FormatTitle(tile));
        return descObj;
    }

    private void StartExchange()
    {
        // The storage view opens in the close callback, so the menu is gone before it appears.
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate
        {
            LocalMapScene.instance.OpenStorage(storageTile.inventory, 0);
        });
    }
}
