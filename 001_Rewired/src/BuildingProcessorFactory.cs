/// <summary>
/// Turns a building-type key into the objects that represent that building. GetTileProcessor picks
/// the BuildingInteractor that supplies its options and descriptor, and CreateTileStruct picks the
/// IslandTileStruct subclass for a newly created tile. Both are plain string switches, so a new
/// building type needs a case in each, with a key matching BuildingRequirements.POSSIBLE_BUILDINGS
/// exactly; every key in that table has a case in both switches. Keys with no case fall to the
/// defaults: null for the processor, and a base IslandTileStruct for the tile.
/// </summary>
public static class BuildingProcessorFactory
{
    /// <summary>
    /// Every call constructs a new processor for the given tile; nothing is cached between calls.
    /// </summary>
    public static BuildingProcessor.BuildingInteractor GetTileProcessor(IslandTileStruct islandTile)
    {
        // A C# switch on a string compares ordinally and case-sensitively, so a key differing only
        // in letter case falls to the default branch.
        switch (islandTile.buildingType)
        {
            case "ixnenex_tradeguild":
                return new TradeGuildProcessor(islandTile);
            case "ixnenex_market":
                return new MarketProcessor(islandTile);
            case "ixnenex_forest":
                return new ForestProcessor(islandTile);
            case "ixnenex_lumbermill":
                return new LumbermillProcessor(islandTile);
            case "ixnenex_tradepost":
                return new TradePostProcessor(islandTile);
            case "ixnenex_wisemen":
                return new WisemenProcessor(islandTile);
            case "ixnenex_giants":
                return new GiantProcessor(islandTile);
            case "ixnenex_house":
                return new HouseProcessor(islandTile);
            case "ixnenex_fueldepot":
                return new FuelDepotProcessor(islandTile);
            case "ixnenex_storage":
                return new StorageProcessor(islandTile);
            // The switch key, not the class name, decides the mapping: 'ixnenex_apples' yields
            // AppleGardenProcessor while 'ixnenex_apple_garden' yields AppleGathererProcessor, and
            // 'ixnenex_caravan_office' yields CompanyOfficeProcessor.
            case "ixnenex_apples":
                return new AppleGardenProcessor(islandTile);
            case "ixnenex_gems":
                return new GemMineProcessor(islandTile);
            case "ixnenex_stone":
                return new StoneMineProcessor(islandTile);
            case "ixnenex_caravan_office":
                return new CompanyOfficeProcessor(islandTile);
            case "ixnenex_shipshop":
                return new ShipShopProcessor(islandTile);
            case "ixnenex_lake_island":
                return new LakeIslandProcessor(islandTile);
            case "ixnenex_iron":
                return new IronMineProcessor(islandTile);
            case "ixnenex_ship_workshop":
                return new ShipWorkshopProcessor(islandTile);
            case "ixnenex_shipwreck":
                return new ShipWreckProcessor(islandTile);
            case "ixnenex_hugefish":
                return new HugeFishProcessor(islandTile);
            case "ixnenex_gem_quarry":
                return new GemQuarryProcessor(islandTile);
            case "ixnenex_iron_quarry":
                return new IronQuarryProcessor(islandTile);
            case "ixnenex_stone_quarry":
                return new StoneQuarryProcessor(islandTile);
            case "ixnenex_apple_garden":
                return new AppleGathererProcessor(islandTile);
            case "ixnenex_wheat_farm":
                return new WheatFarmProcessor(islandTile);
            case "ixnenex_spice_gatherer":
                return new SpiceGathererProcessor(islandTile);
            case "ixnenex_tea_gatherer":
                return new TeaGathererProcessor(islandTile);
            case "ixnenex_windmill":
                return new WindmillProcessor(islandTile);
            case "ixnenex_sand_digging":
                return new SandMineProcessor(islandTile);
            case "ixnenex_sandpit":
                return new SandIslandProcessor(islandTile);
            case "ixnenex_tea_isle":
                return new TeaFieldProcessor(islandTile);
            case "ixnenex_spice_isle":
                return new SpiceFieldProcessor(islandTile);
            case "ixnenex_wheat_field":
                return new WheatFieldProcessor(islandTile);
            case "ixnenex_alchemist":
                return new AlchemistProcessor(islandTile);
            case "ixnenex_oven":
                return new OvenProcessor(islandTile);
            case "ixnenex_forge":
                return new ForgeProcessor(islandTile);
            case "ixnenex_lumberjack":
                return new LumberjackProcessor(islandTile);
            case "ixnenex_bank":
                return new BankProcessor(islandTile);
            case "ixnenex_tool_workshop":
                return new ToolWorkshopProcessor(islandTile);
            case "ixnenex_lighthouse":
                return new LighthouseProcessor(islandTile);
            case "ixnenex_carrot":
                return new CarrotProcessor(islandTile);
            case "ixnenex_hands":
                return new GiantHandProcessor(islandTile);
            case "ixnenex_special_workshop":
                return new SpecialShipWorkshopProcessor(islandTile);
            case "ixnenex_botanical":
                return new BotanicalGardenProcessor(islandTile);
            // Five keys share one processor type; the tile passed in is all that tells the
            // resulting instances apart.
            case "ixnenex_hub_statue":
            case "ixnenex_griette_explorer":
            case "ixnenex_griette_merchant":
            case "ixnenex_griette_builder":
            case "ixnenex_griette_musician":
                return new HubStatueProcessor(islandTile);
            case "ixnenex_inn":
                return new InnProcessor(islandTile);
            case "ixnenex_mansion":
                return new MansionProcessor(islandTile);
            case "ixnenex_postoffice":
                return new PostOfficeProcessor(islandTile);
            case "ixnenex_ora_workshop":
                return new OraWorkshopProcessor(islandTile);
            case "ixnenex_watertower":
                return new WaterTowerProcessor(islandTile);
            // Unknown keys return null, so callers must check the result before calling
            // getBuildingOptions or getDescriptor on it.
            default:
                return null;
        }
    }

    /// <summary>
    /// Picks the IslandTileStruct subclass for a new tile by its key; each specialized branch
    /// passes tileName, 0 and islandId to its constructor.
    /// </summary>
    public static IslandTileStruct CreateTileStruct(string tileName, int v, int islandId)
    {
        switch (tileName)
        {
            // Every key handled here also has a processor in GetTileProcessor, but not the
            // reverse: 'ixnenex_market', for example, has a processor yet gets the base struct
            // from the default branch.
            case "ixnenex_storage":
                return new StorageTileStruct(tileName, 0, islandId);
            case "ixnenex_windmill":
                return new WindmillTileStruct(tileName, 0, islandId);
            case "ixnenex_wheat_farm":
                return new WheatFarmTileStruct(tileName, 0, islandId);
            case "ixnenex_tea_gatherer":
                return new TeaGathererTileStruct(tileName, 0, islandId);
            case "ixnenex_spice_gatherer":
                return new SpiceGathererTileStruct(tileName, 0, islandId);
            case "ixnenex_lumbermill":
                return new LumberMillTileStruct(tileName, 0, islandId);
            case "ixnenex_lumberjack":
                return new LumberjackTileStruct(tileName, 0, islandId);
            case "ixnenex_gem_quarry":
                return new GemQuarryTileStruct(tileName, 0, islandId);
            case "ixnenex_stone_quarry":
                return new StoneQuarryTileStruct(tileName, 0, islandId);
            case "ixnenex_iron_quarry":
                return new IronQuarryTileStruct(tileName, 0, islandId);
            case "ixnenex_oven":
                return new OvenTileStruct(tileName, 0, islandId);
            case "ixnenex_forge":
                return new ForgeTileStruct(tileName, 0, islandId);
            case "ixnenex_apple_garden":
                return new AppleGathererTileStruct(tileName, 0, islandId);
            // FuelDepotTileStruct is the only specialized struct given a fourth constructor
            // argument, here 1.
            case "ixnenex_fueldepot":
                return new FuelDepotTileStruct(tileName, 0, islandId, 1);
            case "ixnenex_sand_digging":
                return new SandMineTileStruct(tileName, 0, islandId);
            case "ixnenex_bank":
                return new BankTileStruct(tileName, 0, islandId);
            case "ixnenex_tool_workshop":
                return new ToolWorkshopTileStruct(tileName, 0, islandId);
            case "ixnenex_alchemist":
                return new AlchemistTileStruct(tileName, 0, islandId);
            case "ixnenex_caravan_office":
                return new ShippingOfficeTileStruct(tileName, 0, islandId);
            case "ixnenex_carrot":
                return new CarrotTileStruct(tileName, 0, islandId);
            case "ixnenex_inn":
                return new InnTileStruct(tileName, 0, islandId);
            case "ixnenex_ora_workshop":
                return new OrasWorkshopTileStruct(tileName, 0, islandId);
            case "ixnenex_watertower":
                return new WaterTowerTileStruct(tileName, 0, islandId);
            // Any other key, including ones that have a processor, gets a base IslandTileStruct
            // whose second and fourth arguments are both 0.
            default:
                return new IslandTileStruct(tileName, 0, islandId, 0);
        }
    }
}
