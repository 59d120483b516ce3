/*
 * Holds the whole sea map: a width-by-height grid of zone tile types, the island list with its
 * capital, faction relations, an origin point per resource, an optional reveal map and the
 * game-mode settings with their win condition. Save writes these in one fixed order, and the
 * BinaryReader constructor reads them back in the same order, filling defaults or regenerating
 * data for older save versions. After ConnectToTimeEvents subscribes the map to the observer
 * engine, Receive passes timer messages to NewDay and NewMonth, which advance the tiles and move
 * roaming islands. Receive also puts produced resources into storage tiles and made money into the
 * session's funds. The remaining methods search islands and buildings and convert tile coordinates
 * at 198 map units per tile.
 */
using static ObserverEngine;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;

public class GameMap : ObserverListener
{
    /// <summary>
    /// Game-mode options stored with the map. Save writes only the win condition, so extraBig is
    /// false after a load.
    /// </summary>
    public struct MapSettings
    {
        public bool extraBig;
        public Wincondition wincondition;
        /// <summary>
        /// Returns the top-level condition when its type matches. Otherwise it returns the first
        /// match among the direct children of a STORY_CAMPAIGN_MULTIPLE condition. Groups nested
        /// inside that group are not searched, and null comes back when nothing matches or no
        /// condition is set.
        /// </summary>
        public Wincondition GetCondition(Wincondition.ConditionType condType)
        {
            if (wincondition != null)
            {
                if (wincondition.conditionType == condType)
                {
                    return wincondition;
                }
                else if (wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
                {
                    // The type check just above is what makes this cast valid.
                    MultipleConditions multiple = (MultipleConditions)wincondition;
                    for (int i = 0; i < multiple.allConditions.Count; i++)
                    {
                        if (multiple.allConditions[i].conditionType == condType)
                        {
                            return multiple.allConditions[i];
                        }
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Values stored in tileTypes. BASIC is 0, which both the new-map constructor and pre-version-9
    /// saves fill in. The two mixed masks at the end match none of TileIsRedZone, TileIsYellowZone
    /// or TileIsLightblueZone.
    /// </summary>
    public struct TileType
    {
        public const int BASIC = 0;
        public const int RED_ZONE_BOTTOM_RIGHT = 1;
        public const int RED_ZONE_BORDER = 2;
        public const int RED_ZONE_MASK = 3;
        public const int YELLOW_ZONE_TOP_LEFT = 4;
        public const int YELLOW_ZONE_BORDER = 5;
        public const int YELLOW_ZONE_MASK = 6;
        public const int LIGHTBLUE_ZONE_TOP_RIGHT = 7;
        public const int LIGHTBLUE_ZONE_BORDER = 8;
        public const int LIGHTBLUE_ZONE_MASK = 9;
        public const int LIGHTBLUE_YELLOW_ZONE_MASK = 10;
        public const int LIGHTBLUE_RED_ZONE_MASK = 11;
    }

    /// <summary>
    /// The order of this list is the saved order, and a RESOURCE_PRODUCED message gives an island
    /// as a position in it.
    /// </summary>
    public List<IslandMapStruct> islands;
    public int mapTileWidth;
    public int mapTileHeight;
    public RevealMap revealMap;
    /// <summary>
    /// Save stores the capital as its IndexOf position in islands, so a capital that is not in the
    /// list reloads as null.
    /// </summary>
    public IslandMapStruct capitalIsland;
    public FactionRelationship factions;
    /// <summary>
    /// Maps a resource id to its origin point. It is filled from the save or, for saves before
    /// version 7, by GenerateResourceOrigins.
    /// </summary>
    public Dictionary<string, UnityEngine.Vector2> resourceOriginDictionary;
    /// <summary>
    /// Indexed [x][y]: the outer array has mapTileWidth entries, each holding mapTileHeight
    /// TileType values.
    /// </summary>
    public int[][] tileTypes;

    public MapSettings gamemodeSettings;

    public int GetVisitedIslandCount()
    {
        int num = 0;
        foreach (IslandMapStruct island in this.islands)
        {
            if (island.visited)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Builds an empty map of W by H BASIC tiles with no islands, capital or reveal map.
    /// </summary>
    public GameMap(int W, int H, MapSettings _gamemodeSettings)
    {
        this.mapTileWidth = W;
        this.mapTileHeight = H;
        this.tileTypes = new int[this.mapTileWidth][];
        for (int i = 0; i < this.mapTileWidth; i++)
        {
            this.tileTypes[i] = new int[this.mapTileHeight];
            for(int j = 0; j < mapTileHeight; j++)
            {
                this.tileTypes[i][j] = 0;
            }
        }
        this.gamemodeSettings = _gamemodeSettings;
        this.resourceOriginDictionary = new Dictionary<string, Vector2>();
        this.islands = new List<IslandMapStruct>();
        this.factions = new FactionRelationship();
        this.revealMap = null;
        this.capitalIsland = null;
    }

    /// <summary>
    /// Fixed grid size used for saves before version 9.
    /// </summary>
    public const int PRE_MAP_EXPANSION_W = 4;
    public const int PRE_MAP_EXPANSION_H = 4;

    public GameMap(BinaryReader reader, int loadedSaveVer)
    {
        // The stored size is read even for old saves, so the stream stays aligned with the fields
        // that follow.
        this.mapTileWidth = reader.ReadInt32();
        this.mapTileHeight = reader.ReadInt32();
        
        if(loadedSaveVer < 9)
        {
            //This was a change to the map generation system forever. Tile types weren't even saved pre ver 9. Map was fixed size at 4x4 from before.
            this.mapTileWidth = GameMap.PRE_MAP_EXPANSION_W;
            this.mapTileHeight = GameMap.PRE_MAP_EXPANSION_H;
        }

        this.tileTypes = new int[this.mapTileWidth][];
        if (loadedSaveVer < 9)
        {
            for (int i = 0; i < this.mapTileWidth; i++)
            {
                this.tileTypes[i] = new int[this.mapTileHeight];
                for(int j = 0; j < this.mapTileHeight; j++)
                {
                    this.tileTypes[i][j] = 0;
                }
            }
        }
        else
        {
            for (int i = 0; i < this.mapTileWidth; i++)
            {
                this.tileTypes[i] = new int[this.mapTileHeight];
                for (int j = 0; j < this.mapTileHeight; j++)
                {
                    // Tiles are read x outer, y inner, which matches the loop order in Save.
                    this.tileTypes[i][j] = reader.ReadInt32();
                }
            }
        }

        //ver 43
        bool hasWincondition = reader.ReadBoolean();
        // Starts from default settings, so wincondition stays null when the flag is false.
        gamemodeSettings = new MapSettings();
        if (hasWincondition){
            gamemodeSettings.wincondition = Wincondition.loadWincondition(reader, loadedSaveVer);
        }

        this.islands = new List<IslandMapStruct>();
        // Island count written by Save; each IslandMapStruct then reads its own tiles and fields.
        int nIsland = reader.ReadInt32();
        Debug.LogWarning("Reading " + nIsland + " island data");
        for (int i2 = 0; i2 < nIsland; i2++)
        {
            this.islands.Add(new IslandMapStruct(reader, loadedSaveVer));
        }
        Debug.LogWarning("Done reading " + nIsland + " island data");

        // Save writes IndexOf(capitalIsland), which is -1 when no capital is set, and then no
        // capital is loaded; the list indexer throws on any index past the island count.
        int capiInd = reader.ReadInt32();
        Debug.LogWarning("Assumed capital island index? "+capiInd);
        this.capitalIsland = capiInd < 0 ? null : this.islands[capiInd];



        // Faction data follows the capital index in the stream, so this read must stay after it.
        this.factions = new FactionRelationship();
        this.factions.Load(reader, loadedSaveVer);
        Debug.LogWarning("Reading price dictionary");
        this.resourceOriginDictionary = new Dictionary<string, Vector2>();
        if (loadedSaveVer < 7)
        {
            // Saves this old carry no origin data, so origins are rolled at random and nothing is
            // read from the stream for this block.
            this.GenerateResourceOrigins();
        }
        else
        {
            // Layout is a count, then a name, x and y per entry. Dictionary.Add throws if a name
            // repeats.
            int numOfPrices = reader.ReadInt32();
            for (int i3 = 0; i3 < numOfPrices; i3++)
            {
                string name = reader.ReadString();
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                this.resourceOriginDictionary.Add(name, new Vector2(x, y));
            }
        }

        Debug.LogWarning("Reading reveal map data");
        // Save writes true here only when a reveal map existed, and its data follows; otherwise
        // revealMap keeps its default null.
        if (reader.ReadBoolean())
        {
            this.revealMap = new RevealMap(0, 0);
            this.revealMap.Load(reader, loadedSaveVer);
        }
    }

    /// <summary>
    /// Converts a map position to the TileType value of its tile, flooring each axis at 198 units
    /// per tile: (400, 150) gives column 2, row 0. The position must lie from 0 up to, but not
    /// including, GetMapW() and GetMapH(), or the index falls outside tileTypes.
    /// </summary>
    public int GetTileIdByMapCoords(Vector2 mapPos)
    {
        int xTileIndex = (int)Mathf.Floor(mapPos.x / 198f);
        int yTileIndex = (int)Mathf.Floor(mapPos.y / 198f);
        return this.tileTypes[xTileIndex][yTileIndex];
    }

    /// <summary>
    /// Writes the map in exactly the order the BinaryReader constructor reads it, so any change
    /// here needs the matching change there, gated by save version.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(this.mapTileWidth);
        writer.Write(this.mapTileHeight);
        for (int i = 0; i < this.mapTileWidth; i++)
        {
            for (int j = 0; j < this.mapTileHeight; j++)
            {
                writer.Write(this.tileTypes[i][j]);
            }
        }
        //ver 43
        if(gamemodeSettings.wincondition != null)
        {
            writer.Write(true);
            // The condition type is written as an int ahead of the condition's own data.
            writer.Write((int)gamemodeSettings.wincondition.conditionType);
            gamemodeSettings.wincondition.Save(writer);
        }
        else
        {
            writer.Write(false);
        }

        writer.Write(this.islands.Count);
        for (int i = 0; i < this.islands.Count; i++)
        {
            this.islands[i].Save(writer);
        }
        writer.Write(this.islands.IndexOf(this.capitalIsland));

        
        
        this.factions.Write(writer);
        writer.Write(this.resourceOriginDictionary.Count);
        foreach (KeyValuePair<string, Vector2> current in this.resourceOriginDictionary)
        {
            writer.Write(current.Key);
            writer.Write(current.Value.x);
            writer.Write(current.Value.y);
        }
        
        // The boolean tells the loader whether reveal map data follows.
        if (this.revealMap != null)
        {
            writer.Write(true);
            this.revealMap.Save(writer);
            return;
        }
        writer.Write(false);
    }
    #region map building
    public void AddIsland(IslandMapStruct island)
    {
        this.islands.Add(island);
    }
    /// <summary>
    /// Daily update for each island in turn: a Wisemen island first moves, then every tile ticks
    /// and full player storages warn, then a HugeFish island announces a reposition. After all
    /// islands, the supply-inns win condition, if present, refreshes once.
    /// </summary>
    public void NewDay(int dayNum)
    {
        foreach(IslandMapStruct isle in islands)
        {
            if(isle.islandType == IslandMapStruct.IslandType.Wisemen)
            {
                //Calculate position
                WisemenTileStruct tileRef = isle.tiles[0] as WisemenTileStruct;
                // Advances the angle by 10 to 20 degrees a day and wraps it below 360: 350 plus 15
                // gives 365, which is stored as 5.
                tileRef.angle += UnityEngine.Random.Range(10f, 20f);
                tileRef.angle = tileRef.angle % 360.0f;
                // Places the island on an ellipse around the center. Sine drives x and cosine
                // drives y, so an angle of 0 puts it at (centerPosX, centerPosY +
                // rotationRadiusY).
                isle.mapPos = new Vector2(tileRef.centerPosX + Mathf.Sin(tileRef.angle * Mathf.Deg2Rad) * tileRef.rotationRadiusX,
                    tileRef.centerPosY + Mathf.Cos(tileRef.angle * Mathf.Deg2Rad) * tileRef.rotationRadiusY);

                //Send message
                ObserverMessage mapMessage = new ObserverMessage("MAP_REPOSITION_MESSAGE");
                // Key 2 carries the island id for listeners on ISLAND_DATA.
                mapMessage.data.Add(2, tileRef.islandId);
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", mapMessage);
            }

            foreach (IslandTileStruct tile in isle.tiles)
            {
                tile.NewDay(dayNum);

                //Check storage being full:
                if (isle.ownership == IslandMapStruct.Ownership.ByPlayer && tile.buildingType == StorageTileStruct.buildingType)
                {
                    StorageTileStruct storage = tile as StorageTileStruct;
                    if (storage.inventory.CountFreeSlots() == 0)
                    {
                        tile.SendMapMessage(TranslationHandler.Translate("storage_full_map_warning"));
                    }
                }
            }

            if (isle.islandType == IslandMapStruct.IslandType.HugeFish)
            {
                // This method computes no position for this island; it only sends the message, and
                // nothing is sent while stopMovement is set.
                FishGodTileStruct fgtile = isle.tiles[0] as FishGodTileStruct;
                if (!fgtile.stopMovement)
                {
                    ObserverMessage mapMessage = new ObserverMessage("MAP_REPOSITION_MESSAGE");
                    mapMessage.data.Add(2, fgtile.islandId);
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", mapMessage);
                }
            }
        }

        if(this.gamemodeSettings.wincondition != null)
        {
            // GetCondition finds a SUPPLY_INNS condition at the top level or inside a
            // multiple-condition group; null means none applies.
            SupplyInnsCondition sic = (SupplyInnsCondition)this.gamemodeSettings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS);
            if (sic != null)
            {
                sic.RefreshProgress(Profile.getInstance().activeSession);
            }
        }
    }

    /// <summary>
    /// Passes the month number to every tile of every island; unlike NewDay, it has no map-level
    /// effects.
    /// </summary>
    public void NewMonth(int monthNum)
    {
        foreach (IslandMapStruct isle in islands)
        {
            foreach (IslandTileStruct tile in isle.tiles)
            {
                tile.NewMonth(monthNum);
            }
        }
    }

    /// <summary>
    /// Must be called before Receive gets any message, since neither constructor subscribes the
    /// map.
    /// </summary>
    public void ConnectToTimeEvents()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("ISLAND_DATA", this);
    }

    /// <summary>
    /// Acts on the keys it knows and ignores all others. New-day and new-month messages carry the
    /// number in slot 0, and RESOURCE_PRODUCED and MONEY_MADE act only when slot 4 is true.
    /// </summary>
    public void Receive(ObserverMessage message)
    {
        if (message.key == "IN_GAME_TIMER_NEW_DAY")
        {
            this.NewDay(((int)message.data[0]));
        }
        else if (message.key == "IN_GAME_TIMER_NEW_MONTH")
        {
            this.NewMonth(((int)message.data[0]));
        }
        else if (message.key == "RESOURCE_PRODUCED")
        {
            //deliver it to storage automatically
            if ((bool)message.data[4])
            {
                // Slots read here: 0 is the resource name, 1 the amount, 2 an island position in
                // islands or -1, and 6 a per-resource storage cap or -1 for none.
                int idOfIsleWithStorage = (int)message.data[2];
                int maxInStorage = (int)message.data[6];
                if (idOfIsleWithStorage != -1)
                {
                    StorageTileStruct storage = null;
                    // Slot 2 indexes the islands list directly rather than matching islandId. The
                    // first storage tile found on that island receives the goods.
                    foreach (IslandTileStruct itile in this.islands[idOfIsleWithStorage].tiles)
                    {
                        if (itile.buildingType == StorageTileStruct.buildingType)
                        {
                            storage = itile as StorageTileStruct;
                            break;
                        }
                    }
                    if (storage != null)
                    {
                        string resName = (string)message.data[0];
                        int amnt = (int)message.data[1];
                        // Caps delivery at the room left under maxInStorage: a cap of 50 with 45
                        // stored and 10 produced delivers 5, and with 50 or more already stored it
                        // delivers 0.
                        if(maxInStorage != -1)
                        {
                            int alreadyInStorageAmnt = storage.inventory.CountAmount(resName);
                            if(alreadyInStorageAmnt < maxInStorage)
                            {
                                amnt = Mathf.Min(amnt, maxInStorage - alreadyInStorageAmnt);
                            }
                            else
                            {
                                amnt = 0;
                            }
                        }
                        if (amnt > 0)
                        {
                            // ProduceResource is called on the storage before the units go into
                            // its inventory, stacked by the resource's max stack size.
                            storage.ProduceResource(resName, amnt, -1, false);
                            storage.inventory.Add(resName, amnt, ResourceLoader.GetMaxStackSize(resName));
                            //automatically arrange all stacks here after change
                            storage.inventory.AutoArrange();
                        }
                    }
                }
            }
        }
        else if(message.key == "MONEY_MADE")
        {
            if ((bool)message.data[4])
            {
                // Slot 1 holds the amount passed to ChangeMoneyBy on the active session.
                Profile.getInstance().activeSession.resources.ChangeMoneyBy((int)message.data[1]);
            }
        }
    }

    /// <summary>
    /// Linear search by islandId, which need not equal the list position; returns null when no
    /// island has that id.
    /// </summary>
    public IslandMapStruct GetIslandWithId(int targetIsland)
    {
        for(int i = 0; i < this.islands.Count; i++)
        {
            if(this.islands[i].islandId == targetIsland)
            {
                return this.islands[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Collects unvisited islands that have at least one tile of the building type, each island at
    /// most once. A negative allowedDist turns off the distance test; otherwise the distance from
    /// shipPos must be strictly below it. A negative allowedBiome turns off the biome test;
    /// otherwise the first tile's biome must match, so islands without tiles are left out.
    /// </summary>
    public List<IslandMapStruct> getUnvisitedIslandsWithBuilding(string buildingType, Vector2 shipPos, float allowedDist = -1, int allowedBiome = -1)
    {
        List<IslandMapStruct> isles = new List<IslandMapStruct>();
        for (int i = 0; i < this.islands.Count; i++)
        {
            if (this.islands[i].visited)
            {
                continue;
            }
            else if (allowedDist < 0.0f || Vector2.Distance(shipPos, this.islands[i].mapPos) < allowedDist)
            {
                if (allowedBiome < 0 || (this.islands[i].tiles.Count > 0 && this.islands[i].tiles[0].biome == allowedBiome))
                {
                    foreach (IslandTileStruct tile in this.islands[i].tiles)
                    {
                        if (tile.buildingType == buildingType)
                        {
                            isles.Add(this.islands[i]);
                            break;
                        }
                    }
                }
            }
        }
        return isles;
    }

    /// <summary>
    /// Like getUnvisitedIslandsWithBuilding, but visited islands are included and there is no
    /// distance test. Islands with no tiles are always skipped, and only exactly -1 turns off the
    /// biome filter.
    /// </summary>
    public List<IslandMapStruct> getIslandsWithBuilding(string buildingType, int allowedBiome = -1)
    {
        List<IslandMapStruct> isles = new List<IslandMapStruct>();
        for (int i = 0; i < this.islands.Count; i++)
        {
            if (this.islands[i].tiles.Count > 0)
            {
                if(allowedBiome == -1 || allowedBiome == this.islands[i].tiles[0].biome) { 
                    foreach (IslandTileStruct tile in this.islands[i].tiles)
                    {
                        if (tile.buildingType == buildingType)
                        {
                            isles.Add(this.islands[i]);
                            break;
                        }
                    }
                }
            }
        }
        return isles;
    }

    /// <summary>
    /// Returns every matching tile across all islands, several per island where present, with no
    /// abandoned check.
    /// </summary>
    public List<IslandTileStruct> getAllBuildingsOfType(string buildingType)
    {
        List<IslandTileStruct> tiles = new List<IslandTileStruct>();
        for (int i = 0; i < this.islands.Count; i++)
        {
            foreach (IslandTileStruct tile in this.islands[i].tiles)
            {
                if (tile.buildingType == buildingType)
                {
                    tiles.Add(tile);
                }
            }
        }
        return tiles;
    }
    #endregion
    /// <summary>
    /// Gives each trade-post resource an origin cell. Each value from Util.RandomEvenDistribution
    /// becomes (value / mapTileWidth, value % mapTileWidth): with a width of 4, the value 6 gives
    /// (1, 2). Wheat is always placed at (mapTileWidth - 1, 0). Dictionary.Add throws on an id
    /// already present, so the dictionary must not yet hold these ids.
    /// </summary>
    public void GenerateResourceOrigins()
    {
        List<int> possiblePositions = Util.RandomEvenDistribution(TradePostTileStruct.possible_resource_ids.Length, this.mapTileWidth * this.mapTileHeight);
        for (int i = 0; i < possiblePositions.Count; i++)
        {
            if (TradePostTileStruct.possible_resource_ids[i] == "res_wheat")
            {
                this.resourceOriginDictionary.Add(TradePostTileStruct.possible_resource_ids[i], new Vector2((float)(this.mapTileWidth - 1), 0f));
            }
            else
            {
                this.resourceOriginDictionary.Add(TradePostTileStruct.possible_resource_ids[i], new Vector2((float)(possiblePositions[i] / this.mapTileWidth), (float)(possiblePositions[i] % this.mapTileWidth)));
            }
        }
    }

    /// <summary>
    /// Map size in map units at 198 per tile: a width of 4 tiles gives 792.
    /// </summary>
    public int GetMapW()
    {
        return this.mapTileWidth * 198;
    }

    public int GetMapH()
    {
        return this.mapTileHeight * 198;
    }

    /// <summary>
    /// Zone tests on one TileType value; the mixed light blue masks, 10 and 11, match none of the
    /// three.
    /// </summary>
    public static bool TileIsRedZone(int tileType)
    {
        return tileType == TileType.RED_ZONE_BORDER || tileType == TileType.RED_ZONE_BOTTOM_RIGHT || tileType == TileType.RED_ZONE_MASK;
    }

    public static bool TileIsYellowZone(int tileType)
    {
        return tileType == TileType.YELLOW_ZONE_BORDER || tileType == TileType.YELLOW_ZONE_TOP_LEFT || tileType == TileType.YELLOW_ZONE_MASK;
    }

    public static bool TileIsLightblueZone(int tileType)
    {
        return tileType == TileType.LIGHTBLUE_ZONE_BORDER || tileType == TileType.LIGHTBLUE_ZONE_TOP_RIGHT || tileType == TileType.LIGHTBLUE_ZONE_MASK;
    }
}
