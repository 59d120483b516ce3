/*
 * Represents one island on the map: its position, type, owner, visited flag, name and ordered tile
 * list, where each tile's tileId is kept equal to its position in the list. Searches over the
 * tiles treat abandoned trade posts, houses and ship vendors as missing unless told otherwise.
 * Save writes each tile's building type string before that tile's data, so the loading constructor
 * can create the matching tile subclass and let it read its own fields. Both then handle the
 * island fields in the same order. The other helpers turn a point into a translated compass
 * direction and list the route actions the island's buildings offer.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class IslandMapStruct
{
    /// <summary>
    /// Saved as its int value, so members must not be reordered or inserted in the middle, or
    /// existing saves would load as different types.
    /// </summary>
    public enum IslandType : int
    {
        None,
        Market,
        City,
        Forest,
        LumberCamp,
        GemMine,
        StoneMine,
        Giants,
        Lake,
        IronMine,
        HugeFish,
        Apples,
        Sand,
        Bank,
        Carrot,
        GiantHands,
        TradeHub,
        Wheat,
        Tea,
        Spices,
        Mansion,
        Wisemen,
        HiddenTreasure,
        Shipwreck,
        Botanical,
    }
    /// <summary>
    /// The constructor for new islands leaves this unset. Save writes it with
    /// BinaryWriter.Write(string), which throws on null, so a name must be assigned before saving.
    /// </summary>
    public string name;
    public int islandId;
    public Vector2 mapPos;
    /// <summary>
    /// Each tile's position in this list equals its tileId, and AddTile and RemoveTile keep it that
    /// way.
    /// </summary>
    public List<IslandTileStruct> tiles;
    public bool visited;
    public IslandType islandType;
    /// <summary>
    /// Saved as an int, like IslandType; Nobody is an alias with the same value as None.
    /// </summary>
    public enum Ownership : int
    {
        Purchasable,
        ByPlayer,
        ByAiNonPurchasable,
        ByAiPurchasable,
        None,
        Nobody = None
    }
    public Ownership ownership;
    /// <summary>
    /// Creates an unvisited island with no tiles and no name.
    /// </summary>
    public IslandMapStruct(Vector2 _mapPos, int _islandId, IslandType _islandType, Ownership _islandOwnership)
    {
        this.tiles = new List<IslandTileStruct>();
        this.mapPos = _mapPos;
        this.visited = false;
        this.islandId = _islandId;
        this.islandType = _islandType;
        this.ownership = _islandOwnership;
    }

    /// <summary>
    /// Sets the id to the current count before adding, so the third tile added gets id 2.
    /// </summary>
    public void AddTile(IslandTileStruct tile)
    {
        tile.tileId = this.tiles.Count;
        this.tiles.Add(tile);
    }

    /// <summary>
    /// Decides on the first tile of the given building type only. For trade posts, houses and ship
    /// vendors, that tile must not be abandoned; any other type counts as soon as it is found.
    /// </summary>
    public bool HasTile(string islandIndicator)
    {
        for (int i = 0; i < this.tiles.Count; i++)
        {
            if (this.tiles[i].buildingType == islandIndicator)
            {
                if (islandIndicator == TradePostTileStruct.buildingType)
                {
                    return !(this.tiles[i] as TradePostTileStruct).abandoned;
                }
                else if (islandIndicator == HouseTileStruct.buildingType)
                {
                    return !(this.tiles[i] as HouseTileStruct).abandoned;
                }
                else if (islandIndicator == ShipVendorTileStruct.buildingType)
                {
                    return !(this.tiles[i] as ShipVendorTileStruct).abandoned;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first tile of the type. Abandoned houses and ship vendors are skipped and the
    /// search goes on, but an abandoned trade post ends the search with null. With includeAbandoned
    /// set to true, the first match is returned whatever its state.
    /// </summary>
    public IslandTileStruct GetFirstTileWithType(string buildingType, bool includeAbandoned = false)
    {
        for (int i = 0; i < this.tiles.Count; i++)
        {
            if (this.tiles[i].buildingType == buildingType)
            {
                if (buildingType == TradePostTileStruct.buildingType)
                {
                    if ((this.tiles[i] as TradePostTileStruct).abandoned && includeAbandoned == false)
                    {
                        return null;
                    }
                }
                else if (buildingType == HouseTileStruct.buildingType)
                {
                    if ((this.tiles[i] as HouseTileStruct).abandoned && includeAbandoned == false)
                    {
                        continue;
                    }
                }
                else if (buildingType == ShipVendorTileStruct.buildingType)
                {
                    if ((this.tiles[i] as ShipVendorTileStruct).abandoned && includeAbandoned == false)
                    {
                        continue;
                    }
                }
                return this.tiles[i];
            }
        }
        return null;
    }

    #region save load
    /// <summary>
    /// Writes the tile count, then each tile's building type string and data, then position x and
    /// y, visited, id, type, ownership and name; the loading constructor reads exactly this order.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(this.tiles.Count);
        for (int i = 0; i < this.tiles.Count; i++)
        {
            
            writer.Write(this.tiles[i].buildingType);
            this.tiles[i].Save(writer);
        }
        writer.Write(this.mapPos.x);
        writer.Write(this.mapPos.y);
        writer.Write(this.visited);
        writer.Write(this.islandId);
        writer.Write((int)this.islandType);
        writer.Write((int)this.ownership);
        writer.Write(this.name);
    }

    /// <summary>
    /// Reads the layout written by Save. Each building type string picks the tile subclass to
    /// create: the five statue types share StatueTileStruct, and unknown types fall back to the
    /// base IslandTileStruct. The new tile then reads its own data using the save version.
    /// </summary>
    public IslandMapStruct(BinaryReader reader, int loadedSaveVer)
    {
        int nTiles = reader.ReadInt32();
        this.tiles = new List<IslandTileStruct>();
        for (int i = 0; i < nTiles; i++)
        {
            
            string bType = reader.ReadString();
            switch (bType)
            {
                case TradePostTileStruct.buildingType:
                    this.tiles.Add(new TradePostTileStruct());
                    break;
                case StorageTileStruct.buildingType:
                    this.tiles.Add(new StorageTileStruct());
                    break;
                case MarketTileStruct.buildingType:
                    this.tiles.Add(new MarketTileStruct());
                    break;
                case ShipVendorTileStruct.buildingType:
                    this.tiles.Add(new ShipVendorTileStruct());
                    break;
                case LumberMillTileStruct.buildingType:
                    this.tiles.Add(new LumberMillTileStruct());
                    break;
                case WindmillTileStruct.buildingType:
                    this.tiles.Add(new WindmillTileStruct());
                    break;
                case LumberjackTileStruct.buildingType:
                    this.tiles.Add(new LumberjackTileStruct());
                    break;
                case HouseTileStruct.buildingType:
                    this.tiles.Add(new HouseTileStruct());
                    break;
                case FuelDepotTileStruct.buildingType:
                    this.tiles.Add(new FuelDepotTileStruct());
                    break;
                case TradeGuildTileStruct.buildingType:
                    this.tiles.Add(new TradeGuildTileStruct());
                    break;
                case AppleGathererTileStruct.buildingType:
                    this.tiles.Add(new AppleGathererTileStruct());
                    break;
                case OvenTileStruct.buildingType:
                    this.tiles.Add(new OvenTileStruct());
                    break;
                case ForgeTileStruct.buildingType:
                    this.tiles.Add(new ForgeTileStruct());
                    break;
                case AlchemistTileStruct.buildingType:
                    this.tiles.Add(new AlchemistTileStruct());
                    break;
                case ToolWorkshopTileStruct.buildingType:
                    this.tiles.Add(new ToolWorkshopTileStruct());
                    break;
                case IronQuarryTileStruct.buildingType:
                    this.tiles.Add(new IronQuarryTileStruct());
                    break;
                case StoneQuarryTileStruct.buildingType:
                    this.tiles.Add(new StoneQuarryTileStruct());
                    break;
                case GemQuarryTileStruct.buildingType:
                    this.tiles.Add(new GemQuarryTileStruct());
                    break;
                case SandMineTileStruct.buildingType:
                    this.tiles.Add(new SandMineTileStruct());
                    break;
                case WheatFarmTileStruct.buildingType:
                    this.tiles.Add(new WheatFarmTileStruct());
                    break;
                case TeaGathererTileStruct.buildingType:
                    this.tiles.Add(new TeaGathererTileStruct());
                    break;
                case SpiceGathererTileStruct.buildingType:
                    this.tiles.Add(new SpiceGathererTileStruct());
                    break;
                case InnTileStruct.buildingType:
                    this.tiles.Add(new InnTileStruct());
                    break;
                case ShipWreckChickenTileStruct.buildingType:
                    this.tiles.Add(new ShipWreckChickenTileStruct());
                    break;
                case BankTileStruct.buildingType:
                    this.tiles.Add(new BankTileStruct());
                    break;
                case FishGodTileStruct.buildingType:
                    this.tiles.Add(new FishGodTileStruct());
                    break;
                case CarrotTileStruct.buildingType:
                    this.tiles.Add(new CarrotTileStruct());
                    break;
                case GiantHandsTileStruct.buildingType:
                    this.tiles.Add(new GiantHandsTileStruct());
                    break;
                case BotanicalGardenTileStruct.buildingType:
                    this.tiles.Add(new BotanicalGardenTileStruct());
                    break;
                case WisemenTileStruct.buildingType:
                    this.tiles.Add(new WisemenTileStruct());
                    break;
                case ShippingOfficeTileStruct.buildingType:
                    this.tiles.Add(new ShippingOfficeTileStruct());
                    break;
                case MansionTileStruct.buildingType:
                    this.tiles.Add(new MansionTileStruct());
                    break;
                case OrasWorkshopTileStruct.buildingType:
                    this.tiles.Add(new OrasWorkshopTileStruct());
                    break;
                case WaterTowerTileStruct.buildingType:
                    this.tiles.Add(new WaterTowerTileStruct());
                    break;
                case StatueTileStruct.buildingType_hub:
                case StatueTileStruct.buildingType_explorer:
                case StatueTileStruct.buildingType_builder:
                case StatueTileStruct.buildingType_merchant:
                case StatueTileStruct.buildingType_musician:
                    this.tiles.Add(new StatueTileStruct());
                    break;
                default:
                    this.tiles.Add(new IslandTileStruct());
                    break;
            }
            // The tile just added sits at index i, because tiles starts empty and one tile is
            // added per pass.
            this.tiles[i].Load(reader, loadedSaveVer);
        }
        // C# evaluates arguments left to right, so x is read before y, in the order Save wrote
        // them.
        this.mapPos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        this.visited = reader.ReadBoolean();
        this.islandId = reader.ReadInt32();
        this.islandType = (IslandType)reader.ReadInt32();
        // In saves before version 11, a stored Mansion value loads as GemMine.
        if(loadedSaveVer < 11 && this.islandType == IslandType.Mansion)
        {
            this.islandType = IslandType.GemMine;
        }
        this.ownership = (Ownership)reader.ReadInt32();
        this.name = reader.ReadString();
    }

    #endregion
    /// <summary>
    /// Gives where the point (x, y) lies as seen from this island, as a translated direction,
    /// counting greater y as north as the comments below do: an island at (10, 10) and a point at
    /// (5, 5) give southwest. Only diagonals exist, so a point level with the island on either axis
    /// returns an empty string.
    /// </summary>
    public string RelativePositionOfOtherCoordinatesAgainstThisIsle(float x, float y)
    {
        if (this.mapPos.x > x)
        {//this is east
            if (this.mapPos.y > y)
            {//this is north
                return TranslationHandler.Translate("direction_southwest");
            }
            else if (this.mapPos.y < y)
            {//this is south
                return TranslationHandler.Translate("direction_northwest");
            }
        }
        else if (this.mapPos.x < x)
        {//this is west
            if (this.mapPos.y > y)
            {//this is north
                return TranslationHandler.Translate("direction_southeast");
            }
            else if (this.mapPos.y < y)
            {//this is south
                return TranslationHandler.Translate("direction_northeast");
            }
        }
        return "";
    }

    /// <summary>
    /// Appends only when the value is not already present, checked with a linear Contains.
    /// </summary>
    public void AddIfUnique(List<ShipRoute.PointType> pointList, ShipRoute.PointType newPoint)
    {
        if (!pointList.Contains(newPoint))
        {
            pointList.Add(newPoint);
        }
    }

    /// <summary>
    /// Lists the route actions the island's buildings offer, in tile order. Only WAIT is
    /// deduplicated, so two trade posts add BUY and the other trade actions twice. Mansions, lakes
    /// and water towers add no WAIT, and tiles of other types add nothing.
    /// </summary>
    public List<ShipRoute.PointType> getPossibleActions()
    {
        List<ShipRoute.PointType> possibleInputTypes = new List<ShipRoute.PointType>();
        for(int i = 0; i < tiles.Count; i++)
        {
            switch (tiles[i].buildingType)
            {
                case TradePostTileStruct.buildingType:
                    possibleInputTypes.Add(ShipRoute.PointType.BUY);
                    possibleInputTypes.Add(ShipRoute.PointType.USE_RESOURCE);
                    possibleInputTypes.Add(ShipRoute.PointType.SELL_RESOURCES);
                    possibleInputTypes.Add(ShipRoute.PointType.ORDER_BOX);
                    AddIfUnique(possibleInputTypes, ShipRoute.PointType.WAIT);
                    break;
                case StorageTileStruct.buildingType:
                    possibleInputTypes.Add(ShipRoute.PointType.TAKE_ITEM_FROM_STORAGE);
                    possibleInputTypes.Add(ShipRoute.PointType.STORE_ITEM_FROM_CARGO);
                    possibleInputTypes.Add(ShipRoute.PointType.STORE_ALL_CARGO_FROM_BEACH);
                    possibleInputTypes.Add(ShipRoute.PointType.STORAGE_ORDER_BOX);
                    AddIfUnique(possibleInputTypes, ShipRoute.PointType.WAIT);
                    break;
                case InnTileStruct.buildingType:
                    possibleInputTypes.Add(ShipRoute.PointType.REST);
                    AddIfUnique(possibleInputTypes, ShipRoute.PointType.WAIT);
                    break;
                case MarketTileStruct.buildingType:
                    possibleInputTypes.Add(ShipRoute.PointType.SELL_RESOURCES_FOR_GOLD);
                    AddIfUnique(possibleInputTypes, ShipRoute.PointType.WAIT);
                    break;
                case MansionTileStruct.buildingType:
                    possibleInputTypes.Add(ShipRoute.PointType.STORE_ITEM_FROM_CARGO);
                    possibleInputTypes.Add(ShipRoute.PointType.TAKE_ITEM_FROM_STORAGE);
                    break;
                case ShipWreckChickenTileStruct.buildingType:
                    // The shipwreck hint is offered only while the wreck tile has CHICKEN status.
                    if ((this.tiles[i] as ShipWreckChickenTileStruct).status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN)
                    {
                        possibleInputTypes.Add(ShipRoute.PointType.HIDDEN_SHIPWRECK_FIND_HINT);
                    }
                    break;
                case LakeIslandStruct.buildingType:
                    possibleInputTypes.Add(ShipRoute.PointType.TEMPLE);
                    break;
                case WaterTowerTileStruct.buildingType:
                    possibleInputTypes.Add(ShipRoute.PointType.TEMPLE);
                    possibleInputTypes.Add(ShipRoute.PointType.MESSAGEDROP);
                    break;
                // Here continue acts like break and moves on to the next tile.
                default: continue;
            }
        }
        return possibleInputTypes;
    }

    /// <summary>
    /// Removes the tile at the given id and shifts later ids down by one: removing id 1 from ids 0
    /// to 3 leaves ids 0, 1 and 2. The id must be a valid list position, or RemoveAt throws.
    /// </summary>
    public void RemoveTile(int tileId)
    {
        this.tiles.RemoveAt(tileId);
        for(int i=tileId; i<this.tiles.Count; i++)
        {
            this.tiles[i].tileId--;
        }
    }
}
