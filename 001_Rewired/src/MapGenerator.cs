/*
 * Builds the world map for a new game as a W×H grid of islands. Generate first paints three corner
 * zones into the map's tileTypes grid. GetPreGeneratedTiles then plans a PredefinedTile for cells:
 * fixed landmarks at set coordinates or in set rectangles, resource islands drawn by distance
 * weights, and finally a city with a building list in every cell still free. Generate walks the
 * grid once, turning each cell's plan into an IslandMapStruct with its tile structs, registers
 * factions, and adds two story-campaign islands when that condition is set. getBiome reads the
 * painted tileTypes, so painting must come before any placement, and every placement uses
 * GetPredefinedTile to find cells that are still free.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// Besides the methods it holds one static field, abandonedCity. GetPreGeneratedTiles resets it and
/// may set it, and Generate reads it while building tiles, so within one generation the two must
/// run in that order.
/// </summary>
public static class MapGenerator
{

    /// <summary>
    /// Fills the tiles of a given area that are not defined yet with cities and distributes city buildings among them.
    /// </summary>
    /// <param name="map"> world map </param>
    /// <param name="settings"> map settings with the win conditions </param>
    /// <param name="preDefinedTiles"> predefined tiles, that's already in a map </param>
    /// <param name="xMin"> down left corner, left x coordinate </param>
    /// <param name="xMaxNotIncluded"> up right corner, right x coordinate </param>
    /// <param name="yMin"> down left corner, down y coordinate </param>
    /// <param name="yMaxNotIncluded"> up right corner, up y coordinate </param>
    public static void FillRemainingTilesWithCities(GameMap map, GameMap.MapSettings settings, ref List<PredefinedTile> preDefinedTiles,
        int xMin, int xMaxNotIncluded, int yMin, int yMaxNotIncluded) {
        // Holds only the cities created in this call. Cells that already hold a tile, such as the
        // capital or the story campaign's abandoned city, keep their own building lists and take
        // no part in the quotas below.
        List<PredefinedTile> citiesList = new List<PredefinedTile>();
        for (int x = xMin; x < xMaxNotIncluded; x++) {
            for (int y = yMin; y < yMaxNotIncluded; y++) {
                PredefinedTile curTile = GetPredefinedTile(preDefinedTiles, x, y);
                if (curTile == null) {
                    // New cities take their biome from the painted grid, unlike the tiles from
                    // AddPredefinedTileToBiomeWeighted, which are stored as BIOME_CENTRAL.
                    curTile = new PredefinedTile(x, y, getBiome(map, x, y), IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.ByAiNonPurchasable);
                    // Adding to the shared list marks the cell as taken for every later
                    // GetPredefinedTile lookup, and it is where Generate later finds this city's
                    // building list.
                    preDefinedTiles.Add(curTile);
                    citiesList.Add(curTile);
                }
            }
        }
        // The index list is reshuffled before each quota, so each building draws its own random
        // subset of the new cities and a city can end up with any mix of them.
        List<int> idxList = Util.FillIndexList(citiesList.Count);
        Util.ShuffleList(ref idxList);
        // Quotas use integer division on the number n of new cities. For n = 50 this gives 40
        // trade posts, 30 trade guilds, 25 houses and 20 ship workshops, and for n = 0 every loop
        // is skipped.
        for (int i = 0; i < (idxList.Count * 4) / 5; i++) {
            citiesList[idxList[i]].preDefinedTiles.Add("ixnenex_tradepost");
        }
        Util.ShuffleList(ref idxList);
        for (int i = 0; i < (idxList.Count * 3) / 5; i++) {
            citiesList[idxList[i]].preDefinedTiles.Add("ixnenex_tradeguild");
        }
        Util.ShuffleList(ref idxList);
        for (int i = 0; i < (idxList.Count) / 2; i++) {
            citiesList[idxList[i]].preDefinedTiles.Add("ixnenex_house");
        }
        Util.ShuffleList(ref idxList);
        for (int i = 0; i < (idxList.Count) * 2 / 5; i++) {
            citiesList[idxList[i]].preDefinedTiles.Add("ixnenex_ship_workshop");
        }
        // k is the number of inns to try for: 2 by default, or the SUPPLY_INNS target when that
        // condition is present.
        int k = 2;
        if (settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS) != null) {
            k = settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS).targetProgress;
        }
        int result = 0;
        // add mind bending landlord know-it-all riddle dude
        Util.ShuffleList(ref idxList);
        // Each value of i places at most one inn. It scans the cities in shuffled order and stops
        // at the first match.
        for (int i = 0; i < k; i++) {
            bool success = false;
            // first pass tries to place inns in the corner of their biome, second pass ANYWHERE
            for (int y=0;y<2 && !success; y++) {
              for (int tmp = 0; tmp < idxList.Count; tmp++) {
                if (y == 1) {
                    // second pass
                    success = !citiesList[idxList[tmp]].preDefinedTiles.Contains("ixnenex_inn");
                } else {
                    int x = citiesList[idxList[tmp]].x;
                    int _y = citiesList[idxList[tmp]].y;

                    // i % 4 rotates the preferred corner: 0 is right-bottom in the red zone, 1
                    // left-top in yellow, 2 right-top in light blue, and 3 left-bottom with any
                    // biome. The midpoint is half the span, which is the area's centre because the
                    // only call passes 0 as the minimum; with W = 12, case 0 needs x > 6.
                    switch (i % 4) {
                        case 0:
                            success = (x > (xMaxNotIncluded - xMin) / 2 && _y < (yMaxNotIncluded - yMin) / 2
                                && citiesList[idxList[tmp]].biome == BIOME_RED);
                            break;
                        case 1:
                            success = (x < (xMaxNotIncluded - xMin) / 2 && _y > (yMaxNotIncluded - yMin) / 2
                                && citiesList[idxList[tmp]].biome == BIOME_YELLOW);
                            break;
                        case 2:
                            success = (x > (xMaxNotIncluded - xMin) / 2 && _y > (yMaxNotIncluded - yMin) / 2
                                && citiesList[idxList[tmp]].biome == BIOME_LIGHTBLUE);
                            break;
                        case 3:
                            success = (x < (xMaxNotIncluded - xMin) / 2 && _y < (yMaxNotIncluded - yMin) / 2);
                            break;
                    }
                    success = success && !citiesList[idxList[tmp]].preDefinedTiles.Contains("ixnenex_inn"); // make sure we didn't set an inn already
                }
                if (success) {
                    // In the story campaign the city of the first inn also gets the merchant
                    // statue and the city of the third gets the builder statue. i counts attempts,
                    // so an attempt that places no inn still uses up its number.
                    if (settings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) != null) {
                        if (i == 0) {
                            citiesList[idxList[tmp]].preDefinedTiles.Add("ixnenex_griette_merchant");
                        } else if (i == 2) {
                            citiesList[idxList[tmp]].preDefinedTiles.Add("ixnenex_griette_builder");
                        }
                    }
                    // result counts the inns actually placed. It is lower than k when there are
                    // fewer new cities than inns requested.
                    result++;
                    citiesList[idxList[tmp]].preDefinedTiles.Add("ixnenex_inn");
                    break;
                }
              }
            }
        }
        // Lowering targetProgress to the placed count keeps SUPPLY_INNS reachable. For example, a
        // target of 6 on a map with only 4 new cities becomes 4, since the second pass fills each
        // city once.
        Wincondition winCondition = settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS);
        if (winCondition != null && result < winCondition.targetProgress) {
            // set condition to something that we can achieve in this game
            winCondition.targetProgress = result;
        }
        // add generic trade posts to cities that have nothing in them
        for (int i = 0; i < citiesList.Count; i++) {
            if (citiesList[i].preDefinedTiles.Count == 0) {
                // Only cities that got nothing from the quotas or inns fall here. Random.Range
                // with integer bounds excludes 3, so it returns 0, 1 or 2 with equal chance.
                int random = UnityEngine.Random.Range(0, 3);
                // add trade post in two of three cases, trade guild otherwise
                if (random == 0 || random == 1) {
                    citiesList[i].preDefinedTiles.Add("ixnenex_tradepost");
                } else if (random == 2) {
                    citiesList[i].preDefinedTiles.Add("ixnenex_tradeguild");
                }
            }
        }
        // A fresh shuffle makes the choice of ship vendor cities independent of the inn and quota
        // choices.
        Util.ShuffleList(ref idxList);
        // Add ship vendors to the map based on ratio
        for (int k2=0;k2<Mathf.Max(5,idxList.Count * SHIP_VENDOR_RATIO);k2++) {
            for (int i = 0; i < idxList.Count; i++) {
                // Cities that already list a ship shop are skipped, so no city gets two from this
                // loop.
                if (!citiesList[idxList[i]].postfixTiles.Contains("ixnenex_shipshop")) {
                    if (k2 == 0) {
                        if (citiesList[idxList[i]].biome != BIOME_RED) continue;
                        // The red and light blue vendors also make sure the city lists a trade
                        // guild, without adding a second entry. The yellow vendor does not.
                        if (!citiesList[idxList[i]].preDefinedTiles.Contains("ixnenex_tradeguild"))
                            citiesList[idxList[i]].preDefinedTiles.Add("ixnenex_tradeguild");
                        citiesList[idxList[i]].postfixTiles.Add("ixnenex_shipshop");
                        break;
                    } else if (k2 == 1) {
                        if (citiesList[idxList[i]].biome != BIOME_YELLOW) continue;
                        citiesList[idxList[i]].postfixTiles.Add("ixnenex_shipshop");
                        break;
                    } else if (k2 == 2) {
                        if (citiesList[idxList[i]].biome != BIOME_LIGHTBLUE) continue;
                        if (!citiesList[idxList[i]].preDefinedTiles.Contains("ixnenex_tradeguild"))
                            citiesList[idxList[i]].preDefinedTiles.Add("ixnenex_tradeguild");
                        citiesList[idxList[i]].postfixTiles.Add("ixnenex_shipshop");
                        break;
                    } else if (citiesList[idxList[i]].biome == BIOME_CENTRAL) {
                        citiesList[idxList[i]].postfixTiles.Add("ixnenex_shipshop");
                        break;
                    }

                }
            }
        }
        Util.ShuffleList(ref idxList);
        // With BUILD_A_LIGHTHOUSE set, the first central city in a fresh shuffle gets the
        // lighthouse. If no new city is central, none is placed.
        if(settings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) != null) {
            for (int i=0;i<idxList.Count;i++) {
                if (citiesList[idxList[i]].biome == BIOME_CENTRAL) {
                    citiesList[idxList[i]].preDefinedTiles.Add("ixnenex_lighthouse");
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Collects every free cell of the given biome and draws up to amount of them at random. It
    /// stops early when no candidates are left.
    /// </summary>
    public static void DistributeIslandTypeOverGenome(GameMap map, ref List<PredefinedTile> preDefinedTiles,
        int biome, int amount, IslandMapStruct.IslandType islandType, IslandMapStruct.Ownership islandOwnership) {
        List<Vector2> POSSIBLE_COORDS = new List<Vector2>();
        for (int x = 0; x < map.mapTileWidth; x++) {
            for (int y = 0; y < map.mapTileHeight; y++) {
                if (getBiome(map, x, y) == biome && GetPredefinedTile(preDefinedTiles, x, y) == null) {
                    POSSIBLE_COORDS.Add(new Vector2(x, y));
                }
            }
        }
        for (int i = 0; i < amount && POSSIBLE_COORDS.Count > 0; i++) {
            int coordsIdx = UnityEngine.Random.Range(0, POSSIBLE_COORDS.Count);
            Vector2 coords = POSSIBLE_COORDS[coordsIdx];
            // This stores the requested biome on the tile, unlike the other two placement helpers,
            // which store BIOME_CENTRAL.
            preDefinedTiles.Add(new PredefinedTile((int)coords.x, (int)coords.y, biome, islandType, islandOwnership));
            // Removing the drawn entry keeps later draws in this call distinct.
            POSSIBLE_COORDS.RemoveAt(coordsIdx);
        }
    }


    /// <summary>
    /// Draws random cells until it finds one with no tile yet, so the range must hold at least one
    /// free cell or the loop does not end. Upper bounds are exclusive, matching Random.Range for
    /// integers. The tile is stored as BIOME_CENTRAL whatever the painted biome is.
    /// </summary>
    public static void AddPredefinedTileToUniqueRandomCoordinates(ref List<PredefinedTile> preDefinedTiles, int xMin, int xMaxNonIncluded, int yMin, int yMaxNonIncluded,
        IslandMapStruct.IslandType islandType, IslandMapStruct.Ownership islandOwnership, InverseSettings inverse = null) {
        int x, y;
        PredefinedTile alreadyTakenTile = null;
        do {
            // With inverse set, cells are drawn from the whole inverse.W × inverse.H area and
            // redrawn while they fall inside the rectangle, so the pick lands outside it.
            if (inverse != null) {
                do {
                    x = UnityEngine.Random.Range(0, inverse.W);
                    y = UnityEngine.Random.Range(0, inverse.H);
                } while (x >= xMin && x < xMaxNonIncluded && y >= yMin && y < yMaxNonIncluded);
            } else {
                x = UnityEngine.Random.Range(xMin, xMaxNonIncluded);
                y = UnityEngine.Random.Range(yMin, yMaxNonIncluded);
            }
            alreadyTakenTile = GetPredefinedTile(preDefinedTiles, x, y);
        } while (alreadyTakenTile != null);
        // Only these three landmark types log their coordinates.
        if (islandType == IslandMapStruct.IslandType.Bank || islandType == IslandMapStruct.IslandType.Giants || islandType == IslandMapStruct.IslandType.GiantHands) {
            Debug.Log("Added pre-generated tile with island type " + islandType + " to coordinates " + x + ":" + y);
        }
        preDefinedTiles.Add(new PredefinedTile(x, y, BIOME_CENTRAL, islandType, islandOwnership));
    }

    /// <summary>
    /// Places amount tiles of one type on free cells of one biome, or on any free cell for
    /// BIOME_ANY. Util.RandomWeightedCoordinateDistributionAmongPoints chooses the cells from the
    /// distance weights and the centre point. The new tiles go into the caller's list and are also
    /// returned on their own, which lets GetPreGeneratedTiles reach the abandoned city it has just
    /// placed.
    /// </summary>
    public static List<PredefinedTile> AddPredefinedTileToBiomeWeighted(
        ref List<PredefinedTile> predefinedTiles,
        GameMap map,
        IslandMapStruct.IslandType islandType,
        IslandMapStruct.Ownership islandOwnership,
        int amount,
        int biome,
        List<Util.DistanceWeight> distanceWeights,
        Vector2 centerPoint) {
        List<Vector2> possibleCoordinates = new List<Vector2>();
        for (int x = 0; x < map.mapTileWidth; x++) {
            for (int y = 0; y < map.mapTileHeight; y++) {
                // The biome test runs before the tile lookup, so a BIOME_ANY call scans the
                // existing tiles for every cell of the grid.
                if (biome == BIOME_ANY || getBiome(map, x, y) == biome) {
                    if (GetPredefinedTile(predefinedTiles, x, y) == null) {
                        possibleCoordinates.Add(new Vector2(x, y));
                    }
                }
            }
        }

        List<PredefinedTile> preDefinedTiles = new List<PredefinedTile>();
        // When there are too few candidates, the shortfall is logged and amount is cut to the
        // candidate count. The loop below then never draws from an empty list.
        if (possibleCoordinates.Count < amount) {
            Debug.LogError("Could not find enough biome of "+biome+" for island tile "+islandType+" possible tiles count?" + possibleCoordinates.Count + " necessary amount? " + amount);
            amount = possibleCoordinates.Count;
        }
        for (int i = 0; i < amount; i++) {
            // Each chosen point is removed from the candidates, so later draws in this call skip
            // it. The grid scan above already keeps out cells taken before the call.
            Vector2 coords = Util.RandomWeightedCoordinateDistributionAmongPoints(possibleCoordinates, distanceWeights, centerPoint);
            int x = (int)coords.x;
            int y = (int)coords.y;
            // The stored biome is BIOME_CENTRAL even for a wheat island on red cells, and Generate
            // uses this stored biome for such tiles.
            PredefinedTile newTile = new PredefinedTile(x, y, BIOME_CENTRAL, islandType, islandOwnership);
            predefinedTiles.Add(newTile);
            preDefinedTiles.Add(newTile);
            possibleCoordinates.Remove(coords);
        }
        return preDefinedTiles;
    }

    /// <summary>
    /// These are margins added to every island position in Generate. Several weight lists below
    /// also pass them as the third DistanceWeight value.
    /// </summary>
    const float BORDER_X = 50f;
    const float BORDER_Y = 25f;
    /// <summary>
    /// Order matters here. Fixed landmarks go first, weighted resource islands then take only cells
    /// that are still free, and FillRemainingTilesWithCities runs last and turns every cell still
    /// empty into a city, so every cell of the W×H grid ends up with a PredefinedTile.
    /// </summary>
    public static List<PredefinedTile> GetPreGeneratedTiles(int W, int H, GameMap map, GameMap.MapSettings settings) {
        List<PredefinedTile> preGeneratedTiles = new List<PredefinedTile>();
        // This is cleared first so that a city from an earlier story generation cannot flag tiles
        // on this map.
        abandonedCity = null;
        preGeneratedTiles.Add(new PredefinedTile(0, 0, BIOME_CENTRAL, IslandMapStruct.IslandType.Giants, IslandMapStruct.Ownership.ByAiNonPurchasable));

        // The capital sits at the integer centre, for example (6, 6) on a 12 × 12 grid, which is
        // the same cell Generate treats as the capital. Its two buildings are set here, and the
        // city fill skips the cell because it is already taken.
        PredefinedTile capitalCity = new PredefinedTile(W / 2, H / 2, BIOME_CENTRAL, IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.ByAiNonPurchasable);
        preGeneratedTiles.Add(capitalCity); // Setting capital city tile
        capitalCity.preDefinedTiles.Add("ixnenex_tradepost"); // Forcing trade post
        capitalCity.preDefinedTiles.Add("ixnenex_postoffice"); // Forcing post office
        // Rectangles use exclusive upper bounds. With W = H = 12, the trade hub lands in x 0–3 and
        // y 6–11, the carrot in x 4–8 and y 4–8, and the giant hands in x 2–7 on any row.
        AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, 0, W / 3, H / 2, H, IslandMapStruct.IslandType.TradeHub, IslandMapStruct.Ownership.ByAiNonPurchasable); // North western trade hub
        AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, W / 3, W * 2 / 3 + 1, H / 3, H * 2 / 3 + 1, IslandMapStruct.IslandType.Carrot, IslandMapStruct.Ownership.ByAiNonPurchasable);
        AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, W / 2 - W / 3, W - W / 3, 0, H, IslandMapStruct.IslandType.GiantHands, IslandMapStruct.Ownership.ByAiNonPurchasable);
        if (settings.wincondition != null && settings.GetCondition(Wincondition.ConditionType.PLANT_PLANTS) != null)
            AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, 0, W / 2, 0, H / 2, IslandMapStruct.IslandType.Botanical, IslandMapStruct.Ownership.ByAiNonPurchasable);
        // One market goes in the bottom-right quarter and one in the top-left, so the two never
        // share a quarter.
        AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, W / 2, W, 0, H / 2, IslandMapStruct.IslandType.Market, IslandMapStruct.Ownership.ByAiNonPurchasable); // Forcing 2 markets
        AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, 0, W / 2, H / 2, H, IslandMapStruct.IslandType.Market, IslandMapStruct.Ownership.ByAiNonPurchasable); // Forcing 2 markets
        AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, 0, W, 0, H, IslandMapStruct.IslandType.Bank, IslandMapStruct.Ownership.ByAiNonPurchasable);
        // The huge fish, placed only with FEED_THE_MONSTER, is kept to the two leftmost columns.
        if (settings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER) != null)
            AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, 0, 2, 0, H, IslandMapStruct.IslandType.HugeFish, IslandMapStruct.Ownership.ByAiNonPurchasable);
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Mansion, IslandMapStruct.Ownership.ByAiNonPurchasable, 1, BIOME_CENTRAL, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(2, 10, 100)
        },new Vector2(0,0));
        // Counts scale with the grid area and have a floor. A 12 × 12 grid has 144 cells, which
        // gives 5 each of wheat, tea and spice (144 × 0.0367 ≈ 5.3), 4 gem mines, 3 lakes, 8 stone
        // mines, 8 apple islands, 7 iron mines per iron call, 7 sand and 10 forest in the larger
        // batches.
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Wheat, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(2, Mathf.RoundToInt(W * H * WHEAT_ISLAND_RATIO)), BIOME_RED, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(3, 1, BORDER_X),
            new Util.DistanceWeight(W / 3f + H / 3f, H / 2, BORDER_X)
        }, new Vector2(W, 0));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Tea, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(2, Mathf.RoundToInt(W * H * TEA_ISLAND_RATIO)), BIOME_YELLOW, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(3, 1, 75),
            new Util.DistanceWeight(W / 3f + H / 3f, H / 2, BORDER_Y)
        }, new Vector2(0, H));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Spices, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(2, Mathf.RoundToInt(W * H * SPICE_ISLAND_RATIO)), BIOME_LIGHTBLUE, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(3, 1, 75),
            new Util.DistanceWeight(W / 3f + H / 3f, H / 2, BORDER_Y)
        }, new Vector2(W, H));
        // Each weighted call sees only the cells still free, so the islands placed earlier in this
        // sequence shape where the later ones can go.
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Forest, IslandMapStruct.Ownership.ByAiNonPurchasable, 1, BIOME_CENTRAL, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(2, 1, BORDER_X)
        }, new Vector2(W/2,H/2));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Sand, IslandMapStruct.Ownership.ByAiNonPurchasable, 1, BIOME_CENTRAL, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(3, 2, BORDER_X)
        }, new Vector2(W / 2, H / 2));
        // BIOME_ANY lets this batch, and the lake, iron, second sand and second forest batches,
        // use cells in any zone.
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.GemMine, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(1, Mathf.RoundToInt(W*H*0.028f)), BIOME_ANY, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(H/3+W/3, H/3, BORDER_Y),
            new Util.DistanceWeight(W/2+H/2, H/2, 75)
        },new Vector2(W/2,H/2));
        // Lakes are the only weighted islands here owned by nobody.
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Lake, IslandMapStruct.Ownership.Nobody, Mathf.Max(2, Mathf.RoundToInt(W * H * 0.02f)), BIOME_ANY, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(H/3+W/3,H/3, 10),
            new Util.DistanceWeight(W/2+H/2, H/2, 90)
        },new Vector2(W/2,H/2));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.IronMine, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(1, Mathf.RoundToInt(W * H * 0.055f)-1), BIOME_ANY, new List<Util.DistanceWeight> {
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 10),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 40),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 30),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 20)
        },new Vector2(W/2,H/2));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.StoneMine, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(2, Mathf.RoundToInt(W * H * 0.055f)), BIOME_CENTRAL, new List<Util.DistanceWeight>{
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2),Util.SqrtEvenSidedTriangle(0), 20),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), BORDER_Y)
        },new Vector2(W*2/3, H/2));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Sand, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(1, Mathf.RoundToInt(W*H*0.055f)-1), BIOME_ANY, new List<Util.DistanceWeight>{
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 20),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), BORDER_Y),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 30),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 15)
        },new Vector2(0, 0));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Apples, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(2, Mathf.RoundToInt(W * H * 0.055f)), BIOME_CENTRAL, new List<Util.DistanceWeight>{
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 20),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(4), Util.SqrtEvenSidedTriangle(3), BORDER_Y),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 30),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(7), Util.SqrtEvenSidedTriangle(6), 15)
        },new Vector2(0, H));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.Forest, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(1, Mathf.RoundToInt(W * H * 0.075f)-1), BIOME_ANY, new List<Util.DistanceWeight>{
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 20),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 40),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 20),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 10)
        },new Vector2(W / 2, H/2));
        AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.IronMine, IslandMapStruct.Ownership.ByAiNonPurchasable, Mathf.Max(1, Mathf.RoundToInt(W*H*0.055f)-1), BIOME_ANY, new List<Util.DistanceWeight>{
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 10),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 40),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 30),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 20)
        },new Vector2(W / 2,H/2));
        // Story campaign only. One abandoned city owned by nobody is placed with a house, a trade
        // post and a ship shop, and its tile is kept in abandonedCity so Generate can flag the
        // buildings built on that cell. A shipwreck is also added in the bottom-left quarter.
        if (settings.wincondition != null && settings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) {
            List<PredefinedTile> abandonedCityList = AddPredefinedTileToBiomeWeighted(ref preGeneratedTiles, map, IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.Nobody, 1, BIOME_CENTRAL, new List<Util.DistanceWeight>{
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 0),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), BORDER_Y),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 45),
            new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 30)
            },new Vector2(W / 2, H/2));
            // Indexing [0] relies on the call returning one tile, which holds while at least one
            // central cell is still free.
            abandonedCityList[0].preDefinedTiles.Add("ixnenex_house");
            abandonedCityList[0].preDefinedTiles.Add("ixnenex_tradepost");
            abandonedCityList[0].postfixTiles.Add("ixnenex_shipshop");
            abandonedCity = abandonedCityList[0];
            AddPredefinedTileToUniqueRandomCoordinates(ref preGeneratedTiles, 0, W/2, 0, H/2, IslandMapStruct.IslandType.Shipwreck, IslandMapStruct.Ownership.ByAiNonPurchasable);
        }
        // This runs last so that cities take only the cells no landmark or resource island has
        // claimed.
        FillRemainingTilesWithCities(map, settings, ref preGeneratedTiles, 0, W, 0, H);
        return preGeneratedTiles;
    }

    /// <summary>
    /// Holds the placement plan for one grid cell: coordinates, biome, island type and owner, plus
    /// building keys. Generate turns preDefinedTiles into tiles before it shuffles the island's
    /// tiles and handles postfixTiles after the shuffle, so those tiles always come last.
    /// </summary>
    public class PredefinedTile {
        public PredefinedTile(int _x, int _y, int _biome, IslandMapStruct.IslandType _tileType, IslandMapStruct.Ownership _ownership) {

            x = _x; y = _y; biome = _biome; tileType = _tileType; ownership = _ownership;
            preDefinedTiles = new List<string>();
            postfixTiles = new List<string>();
        }
        public int x, y, biome;
        public IslandMapStruct.IslandType tileType;
        public IslandMapStruct.Ownership ownership;
        public List<string> preDefinedTiles;
        public List<string> postfixTiles;
    }

    /// <summary>
    /// Gives the bounds of the full area that AddPredefinedTileToUniqueRandomCoordinates samples
    /// when it must pick outside its rectangle.
    /// </summary>
    public class InverseSettings {
        public InverseSettings(int _w, int _h) {
            W = _w;
            H = _h;
        }
        public int W, H;
    }

    /// <summary>
    /// Maps a painted tileTypes code to a biome. The fill codes 1, 4 and 7 map directly to red,
    /// yellow and light blue. The border codes 2, 5 and 8 count as their zone only when the
    /// neighbour on the side away from the zone is non-zero: of a pair of code-2 cells, the right
    /// one reads as red, and the left one reads as central when the cell beyond it is 0. Every
    /// other code, including 3, 6, 9, 10 and 11, reads as central.
    /// </summary>
    private static int getBiome(GameMap map, int x, int y) {
        switch (map.tileTypes[x][y]) {
            case 1:
                return BIOME_RED;
            case 4:
                return BIOME_YELLOW;
            case 7:
                return BIOME_LIGHTBLUE;
            case 2:
                if (map.tileTypes[x - 1][y] != 0)
                    return BIOME_RED;
                else
                    return BIOME_CENTRAL;
            case 5:
                if (map.tileTypes[x + 1][y] != 0)
                    return BIOME_YELLOW;
                else
                    return BIOME_CENTRAL;
            case 8:
                if (map.tileTypes[x - 1][y] != 0)
                    return BIOME_LIGHTBLUE;
                else
                    return BIOME_CENTRAL;
            default:
                return BIOME_CENTRAL;
        }
    }

    /// <summary>
    /// There are 26 prefixes here and 27 postfixes below, which combine into 702 names.
    /// </summary>
    private static readonly string[] NAME_PREFIX_LIST = new string[] {
        "Gold",
        "White",
        "Red",
        "Green",
        "Blue",
        "Sea",
        "Sky",
        "Land",
        "Raven",
        "South",
        "North",
        "Silver",
        "Copper",
        "Iron",
        "Mist",
        "Light",
        "Cloud",
        "Alder",
        "Brad",
        "Bright",
        "Castle",
        "Far",
        "Park",
        "Kings",
        "Stone",
        "Edge",
    };

    private static readonly string[] NAME_POSTFIX_LIST = new string[] {
        "shire",
        "mount",
        "tree",
        "isle",
        "pole",
        "ham",
        "place",
        "hold",
        "bury",
        "burgh",
        "ford",
        "worth",
        "ville",
        "dale",
        "view",
        "port",
        "kirk",
        "field",
        "burn",
        "haven",
        "by",
        "lock",
        "low",
        "peak",
        "fell",
        "scar",
        "crag"
    };
    /// <summary>
    /// getBiome returns only the values 0 to 3. BIOME_ANY serves as a filter for
    /// AddPredefinedTileToBiomeWeighted, and no placement in this class stores it on a tile.
    /// </summary>
    public const int BIOME_ANY = -1;
    public const int BIOME_CENTRAL = 0;
    public const int BIOME_RED = 1;
    public const int BIOME_YELLOW = 2;
    public const int BIOME_LIGHTBLUE = 3;
    /// <summary>
    /// This is the number of ship vendors per new city and forms the loop bound in
    /// FillRemainingTilesWithCities, which places at least 5 rounds.
    /// </summary>
    public const float SHIP_VENDOR_RATIO = 0.0833f;
    private const float SAND_ISLAND_RATIO = 0.055f;
    private const float APPLE_ISLAND_RATIO = 0.055f;
    private const float FOREST_ISLAND_RATIO = 0.075f;
    private const float IRON_ISLAND_RATIO = 0.055f;
    private const float STONE_ISLAND_RATIO = 0.055f;
    private const float GEM_ISLAND_RATIO = 0.028f;
    /// <summary>
    /// GetPreGeneratedTiles uses this ratio, along with the tea and spice ones, for the zone crop
    /// counts.
    /// </summary>
    private const float WHEAT_ISLAND_RATIO = 0.036666665f;
    private const float TEA_ISLAND_RATIO = 0.036666665f;
    private const float SPICE_ISLAND_RATIO = 0.036666665f;
    private const float WATER_ISLAND_RATIO = 0.02f;

    /// <summary>
    /// Width and height of one grid cell in map units. Generate spaces islands by these values, and
    /// the story extras use the same literal 198.
    /// </summary>
    public const int TILE_W = 198;
    public const int TILE_H = 198;
    /// <summary>
    /// Static state, cleared at the start of each generation and set only by the story campaign.
    /// </summary>
    private static PredefinedTile abandonedCity = null;

    /// <summary>
    /// Builds every prefix-plus-postfix combination, 26 × 27 = 702 strings, and shuffles them.
    /// Generate takes the next entry for each grid cell, so the grid may hold at most 702 cells.
    /// </summary>
    private static List<string> GeneratePossibleIslandNameList() {
        List<string> POSSIBLE_NAMES = new List<string>();
        for (int i = 0; i < NAME_PREFIX_LIST.Length; i++) {
            for (int j = 0; j < NAME_POSTFIX_LIST.Length; j++) {
                POSSIBLE_NAMES.Add(NAME_PREFIX_LIST[i] + NAME_POSTFIX_LIST[j]);
            }
        }
        Util.ShuffleList(ref POSSIBLE_NAMES);
        return POSSIBLE_NAMES;
    }


    /// <summary>
    /// Paints the red zone as a stepped triangle in the bottom-right corner. _wlim is H/3 rounded
    /// up to even, so for H = 15 it is 6. Row r, at y = r, gets code 1 from x = W − 6 + r to W − 1:
    /// six cells at the bottom, one fewer on each row above. The two cells left of each row get
    /// code 2, and on odd rows they move one further left with a code 3 cell between them and the
    /// zone. A 2 × 2 code-2 patch at the right edge covers rows 6 and 7, just above the triangle.
    /// </summary>
    private static void FillRedArea(GameMap currentMap, int W, int H) {
        int _wlim = H / 3;
        if (_wlim % 2 == 1) _wlim++; // always make even
        currentMap.tileTypes[W - 1][_wlim] = 2;
        currentMap.tileTypes[W - 2][_wlim] = 2;
        currentMap.tileTypes[W - 1][_wlim + 1] = 2;
        currentMap.tileTypes[W - 2][_wlim + 1] = 2;
        for (int _row = 0; _row < _wlim; _row++) {
            for (int _col = _row; _col < _wlim; _col++) {
                if (_col == _row) {
                    if (_col % 2 == 1) { // make first one if odd at bottom
                        currentMap.tileTypes[W - _wlim + _col - 2][_row] = 2;
                        currentMap.tileTypes[W - _wlim + _col - 3][_row] = 2;
                        currentMap.tileTypes[W - _wlim + _col - 1][_row] = 3;
                    } else {
                        currentMap.tileTypes[W - _wlim + _col - 1][_row] = 2;
                        currentMap.tileTypes[W - _wlim + _col - 2][_row] = 2;
                    }
                }
                currentMap.tileTypes[W - _wlim + _col][_row] = 1;
            }
        }
    }
    /// <summary>
    /// Mirrors FillRedArea for the top-left corner. Row r, at y = H − r − 1, gets code 4 from x = 0
    /// to _wlim − r − 1, so for H = 15 the top row has 6 cells. The two cells right of each row get
    /// code 5, and on odd rows they move one further right with a code 6 cell between them and the
    /// zone. A 2 × 2 code-5 patch at x 0–1 covers y 7 and 8, just below the triangle.
    /// </summary>
    private static void FillYellowArea(GameMap currentMap, int W, int H) {
        int _wlim = H / 3;
        if (_wlim % 2 == 1) _wlim++; // always make even
        currentMap.tileTypes[0][H - _wlim - 1] = 5;
        currentMap.tileTypes[1][H - _wlim - 1] = 5;
        currentMap.tileTypes[0][H - _wlim - 2] = 5;
        currentMap.tileTypes[1][H - _wlim - 2] = 5;
        for (int _row = 0; _row < _wlim; _row++) {
            for (int _col = 0; _col < _wlim - _row; _col++) {
                if (_col == _wlim - _row - 1) {
                    if (_row % 2 == 1) { // make last one if odd at bottom
                        currentMap.tileTypes[_col + 2][H - _row - 1] = 5;
                        currentMap.tileTypes[_col + 3][H - _row - 1] = 5;
                        currentMap.tileTypes[_col + 1][H - _row - 1] = 6;
                    } else {
                        currentMap.tileTypes[_col + 1][H - _row - 1] = 5;
                        currentMap.tileTypes[_col + 2][H - _row - 1] = 5;
                    }
                }
                currentMap.tileTypes[_col][H - _row - 1] = 4;
            }
        }
    }
    /// <summary>
    /// Paints the light blue zone in the top-right corner, where it can touch the other two zones,
    /// so it must run after FillRedArea and FillYellowArea, as Generate does. Row r, at y = H − r −
    /// 1, gets code 7 from x = W − _wlim + r to W − 1. Where a yellow-zone cell already sits left
    /// of a row, the border becomes code 10 rather than codes 8 and 9. The right-edge patch becomes
    /// code 11 when TileIsRedZone holds for cell (W − 1, H − _wlim − 1); for H = 15 this patch
    /// covers rows 7–8 and the red patch covers rows 6–7.
    /// </summary>
    private static void FillLightBlueArea(GameMap currentMap, int W, int H) {
        int _wlim = H / 3;
        if (_wlim % 2 == 1) _wlim++; // always make even
        if (GameMap.TileIsRedZone(currentMap.tileTypes[W - 1][H - _wlim - 1])) {
            currentMap.tileTypes[W - 1][H - _wlim - 1] = 11;
            currentMap.tileTypes[W - 2][H - _wlim - 1] = 11;
            currentMap.tileTypes[W - 1][H - _wlim - 2] = 11;
            currentMap.tileTypes[W - 2][H - _wlim - 2] = 11;
        } else {
            currentMap.tileTypes[W - 1][H - _wlim - 1] = 8;
            currentMap.tileTypes[W - 2][H - _wlim - 1] = 8;
            currentMap.tileTypes[W - 1][H - _wlim - 2] = 8;
            currentMap.tileTypes[W - 2][H - _wlim - 2] = 8;
        }
        for (int _row = 0; _row < _wlim; _row++) {
            for (int _col = _row; _col < _wlim; _col++) {
                if (_col == _row) {
                    if (GameMap.TileIsYellowZone(currentMap.tileTypes[W - _wlim + _col - 1][H - _row - 1])) {
                        currentMap.tileTypes[W - _wlim + _col - 2][H - _row - 1] = 10;
                        currentMap.tileTypes[W - _wlim + _col - 1][H - _row - 1] = 10;
                    } else if (GameMap.TileIsYellowZone(currentMap.tileTypes[W - _wlim + _col - 2][H - _row - 1])) {
                        currentMap.tileTypes[W - _wlim + _col - 2][H - _row - 1] = 10;
                        currentMap.tileTypes[W - _wlim + _col - 3][H - _row - 1] = 10;
                        currentMap.tileTypes[W - _wlim + _col - 1][H - _row - 1] = 9;
                    } else if (_col % 2 == 1) { // make first one if odd at bottom
                        currentMap.tileTypes[W - _wlim + _col - 2][H - _row - 1] = 8;
                        currentMap.tileTypes[W - _wlim + _col - 3][H - _row - 1] = 8;
                        currentMap.tileTypes[W - _wlim + _col - 1][H - _row - 1] = 9;
                    } else {
                        currentMap.tileTypes[W - _wlim + _col - 1][H - _row - 1] = 8;
                        currentMap.tileTypes[W - _wlim + _col - 2][H - _row - 1] = 8;
                    }
                }
                currentMap.tileTypes[W - _wlim + _col][H - _row - 1] = 7;
            }
        }
    }
    /// <summary>
    /// Builds the GameMap in a fixed order: paint the zones, shuffle names, plan every cell,
    /// register factions, generate resource origins, create one island per cell with x as the outer
    /// loop and y as the inner, and finally add the story-campaign extras.
    /// </summary>
    public static GameMap Generate(int width, int height, GameMap.MapSettings settings) {

        int W = width;
        int H = height;
        Debug.Log("Generating map with W:" + W + " and H:" + H);
        GameMap currentMap = new GameMap(W, H, settings);
        FillRedArea(currentMap, W, H);
        FillYellowArea(currentMap, W, H);
        FillLightBlueArea(currentMap, W, H);
        int nameGenLoopCount = 0;
        List<string> POSSIBLE_NAMES = GeneratePossibleIslandNameList();
        Debug.Log("Adding pre-generated tiles");
        List<PredefinedTile> preGeneratedTiles = GetPreGeneratedTiles(W, H, currentMap, settings);
        Debug.Log("Done");
        // Both bounds reduce to 198, because width equals W. The integer product is divided before
        // it becomes a float.
        float _boundX = width * TILE_W / W;
        float _boundY = height * TILE_H / H;
        int oX = W / 2;
        int oY = H / 2;
        int factionCounter = 0;
        // Four guild factions, keys ixnenex_tradeguild_0..3.
        for (int i = 0; i < 4; i++) {
            // create all factions in the universe
            string localizedName = string.Format(TranslationHandler.Translate("guild_faction_name"));
            string key = "ixnenex_tradeguild_" + i;
            currentMap.factions.availableFactions.Add(key,
                new FactionRelationship.Faction(key, localizedName,
                new List<FactionRelationship.Faction.RelationshipLevel> {
                    new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_apprentice",
                    "trade_guild_rank_apprentice_desc", 358),
                    new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_journeyman",
                    "trade_guild_rank_journeyman_desc", 600),
                    new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_master",
                    "trade_guild_rank_master_desc", 1000),
                }));
        }
        // The shipwright faction uses the same key as the ship shop tiles.
        string shipFName = string.Format(TranslationHandler.Translate("ship_faction_name"));
        string sname = "ixnenex_shipshop";
        currentMap.factions.availableFactions.Add(sname,
                new FactionRelationship.Faction(sname, shipFName,
                new List<FactionRelationship.Faction.RelationshipLevel> {
                    new FactionRelationship.Faction.RelationshipLevel("shipwright_rank_0",
                    "shipwright_rank_0_desc", 120),

                    new FactionRelationship.Faction.RelationshipLevel("shipwright_rank_1",
                    "shipwright_rank_1_desc", 120),
                }));
        // This must run before the loop, because trade post tiles receive
        // currentMap.resourceOriginDictionary.
        currentMap.GenerateResourceOrigins();
        for (int x = 0; x < W; x++) {
            for (int y = 0; y < H; y++) {
                // Odd columns are raised by 0.3 × 198 = 59.4 units, which staggers the layout.
                // Each island is then jittered inside its 198-unit cell; cell (3, 2), for example,
                // gets an x between 663.8 and 743.
                float _randomAl = -0.2f + x % 2 * 0.3f * _boundY;
                Vector2 pos = new Vector2(BORDER_X + _boundX * x + UnityEngine.Random.Range(_boundX * 0.1f, _boundX * 0.5f),
                    BORDER_Y + _randomAl + _boundY * y + UnityEngine.Random.Range(_boundY * 0.3f, _boundY * 0.5f));
                int biome;
                IslandMapStruct.IslandType islandTypeAtUnexplored;
                IslandMapStruct.Ownership islandOwnershipAt;
                List<IslandTileStruct> tiles = new List<IslandTileStruct>();
                IslandMapStruct island;
                List<string> additionalTiles = null, additionalPostfixTiles = null;
                PredefinedTile predefinedTile = null;
                // The centre cell becomes the capital. It sits exactly in the middle of its cell
                // with no jitter and is marked visited, and its PredefinedTile supplies the trade
                // post and post office.
                if (x == oX && y == oY && currentMap.capitalIsland == null) {
                    pos = new Vector2(
                        BORDER_X + _boundX * (x + 0.5f),
                        BORDER_Y + _boundY * (y + 0.5f));
                    islandTypeAtUnexplored = IslandMapStruct.IslandType.City;
                    islandOwnershipAt = IslandMapStruct.Ownership.ByAiNonPurchasable;
                    biome = BIOME_CENTRAL;
                    island = new IslandMapStruct(pos, currentMap.islands.Count, islandTypeAtUnexplored, islandOwnershipAt);
                    currentMap.capitalIsland = island; // Setting this as capital
                    island.visited = true;
                    predefinedTile = GetPredefinedTile(preGeneratedTiles, x, y);
                    if (predefinedTile != null) {
                        additionalTiles = predefinedTile.preDefinedTiles;
                        additionalPostfixTiles = predefinedTile.postfixTiles;
                    }
                } else {
                    // After GetPreGeneratedTiles every cell has a plan, so the plain-city fallback
                    // applies only to a cell with none.
                    predefinedTile = GetPredefinedTile(preGeneratedTiles, x, y);
                    if (predefinedTile == null) {
                        islandTypeAtUnexplored = IslandMapStruct.IslandType.City;
                        islandOwnershipAt = IslandMapStruct.Ownership.ByAiNonPurchasable;
                        biome = getBiome(currentMap, x, y);
                    } else {
                        // Tiles placed by AddPredefinedTileToBiomeWeighted or
                        // AddPredefinedTileToUniqueRandomCoordinates carry BIOME_CENTRAL here, not
                        // the painted biome.
                        islandTypeAtUnexplored = predefinedTile.tileType;
                        islandOwnershipAt = predefinedTile.ownership;
                        additionalTiles = predefinedTile.preDefinedTiles;
                        additionalPostfixTiles = predefinedTile.postfixTiles;

                        biome = predefinedTile.biome;
                    }
                    island = new IslandMapStruct(pos, currentMap.islands.Count, islandTypeAtUnexplored, islandOwnershipAt);
                }
                // Each cell takes one shuffled name in scan order. Several landmark types below
                // overwrite it with a translated name, but the list entry is still used up.
                island.name = POSSIBLE_NAMES[nameGenLoopCount++];
                IslandTileStruct tile = null;
                // Each island type gets its main tile here, and a city gets one tile per building
                // key. Types with no branch, such as Wisemen, get no tile in this step.
                if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Market) {
                    tile = new MarketTileStruct("ixnenex_market", 0, island.islandId);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.City) {
                    if (biome == BIOME_CENTRAL) { // add fuel depot to the central cities
                        // The fuel depot value is 1 plus the Manhattan distance to the centre,
                        // capped at 5. On a 12 × 12 grid the city at (8, 7) gets 1 + 2 + 1 = 4,
                        // and any city 4 or more steps away gets 5.
                        tile = new FuelDepotTileStruct("ixnenex_fueldepot", 0, island.islandId, (byte)Mathf.Min(5, 1 + Mathf.Abs(y - H / 2) + Mathf.Abs(x - W / 2)));
                        tiles.Add(tile);
                    }
                    // Building tiles are created in the order their keys are listed. Only the keys
                    // named in the cases below create a tile.
                    for (int i = 0; i < additionalTiles.Count; i++) {
                        switch (additionalTiles[i]) {
                            case "ixnenex_tradeguild":
                                tile = new TradeGuildTileStruct(additionalTiles[i], 0, island.islandId, biome);
                                tiles.Add(tile);
                                break;
                            case "ixnenex_postoffice":
                                tile = new IslandTileStruct(additionalTiles[i], 0, island.islandId, 0);
                                tiles.Add(tile);
                                break;
                            case "ixnenex_tradepost":
                                // The last two flags mark the capital's trade post and one built
                                // on the abandoned city's cell. Houses and ship vendors take the
                                // same abandoned-city flag.
                                tile = new TradePostTileStruct(additionalTiles[i], 0, island.islandId, new ResourceContainer(6), UnityEngine.Random.Range(0, 5),
                                    currentMap.resourceOriginDictionary, x, y, biome, currentMap.capitalIsland == island, abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                tiles.Add(tile);
                                break;
                            case "ixnenex_house":
                                // The house price is 5 plus the straight-line distance to the
                                // centre cell, truncated to a byte. An offset of 3 across and 4 up
                                // gives 5 + 5 = 10.
                                byte housePrice = (byte)Mathf.Sqrt(Mathf.Abs(oX - x) * Mathf.Abs(oX - x) + Mathf.Abs(oY - y) * Mathf.Abs(oY - y));
                                tile = new HouseTileStruct(additionalTiles[i], 0, island.islandId, (byte)(5 + housePrice), UnityEngine.Random.Range(0, 5),
                                    abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                tiles.Add(tile);
                                break;
                            case "ixnenex_lighthouse":
                                tile = new IslandTileStruct(additionalTiles[i], 0, island.islandId, 0);
                                tiles.Add(tile);
                                break;
                            case "ixnenex_ship_workshop":
                                tile = new IslandTileStruct(additionalTiles[i], 0, island.islandId, 0);
                                tiles.Add(tile);
                                break;
                            case "ixnenex_inn":
                                tile = new InnTileStruct(additionalTiles[i], 0, island.islandId);
                                tiles.Add(tile);
                                break;
                            // griette statues
                            case "ixnenex_griette_explorer":
                            case "ixnenex_griette_builder":
                            case "ixnenex_griette_merchant":
                            case "ixnenex_griette_musician":
                                tile = new StatueTileStruct(additionalTiles[i], 0, island.islandId); // these use only the island id
                                tiles.Add(tile);
                                break;
                        }
                        if (tile != null)
                            tile.biome = biome;
                    }
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.HugeFish) {
                    // The fish tile receives the island's final position.
                    tile = new FishGodTileStruct("ixnenex_hugefish", 0, island.islandId, pos);
                    tiles.Add(tile);
                    island.name = TranslationHandler.Translate("ixnenex_hugefish");
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Mansion) {
                    tile = new MansionTileStruct("ixnenex_mansion", 0, island.islandId);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Carrot) {
                    // The carrot faction is registered when its island is built.
                    // GetPreGeneratedTiles places exactly one carrot island, so this key is added
                    // once.
                    string cfName = string.Format(TranslationHandler.Translate("carrot_faction_name"));
                    string ckey = "ixnenex_carrot";
                    currentMap.factions.availableFactions.Add(ckey,
                        new FactionRelationship.Faction(ckey, cfName,
                        new List<FactionRelationship.Faction.RelationshipLevel> {
                            new FactionRelationship.Faction.RelationshipLevel("carrot_friend_acuaintance",
                            "carrot_friend_acuaintance_desc", 30),
                            new FactionRelationship.Faction.RelationshipLevel("carrot_friend_friend",
                            "carrot_friend_friend_desc", 60)
                        }));
                    tile = new CarrotTileStruct("ixnenex_carrot", 0, island.islandId);
                    tiles.Add(tile);
                    island.name = TranslationHandler.Translate("ixnenex_carrot");
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.GiantHands) {
                    tile = new GiantHandsTileStruct("ixnenex_hands", 0, island.islandId);
                    tiles.Add(tile);
                    island.name = TranslationHandler.Translate("ixnenex_hands");
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Botanical) {
                    tile = new BotanicalGardenTileStruct("ixnenex_botanical", 0, island.islandId);
                    tiles.Add(tile);
                    island.name = TranslationHandler.Translate("ixnenex_botanical");
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.TradeHub) {
                    // The trade hub also adds the explorer statue key to its own postfixTiles, and
                    // the postfix loop below turns it into a statue tile on this island.
                    tile = new IslandTileStruct("ixnenex_special_workshop", 0, island.islandId, 0);
                    tiles.Add(tile);
                    island.name = TranslationHandler.Translate("trade_hub_island");
                    additionalPostfixTiles.Add("ixnenex_griette_explorer");
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.GemMine) {
                    tile = new IslandTileStruct("ixnenex_gems", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.StoneMine) {
                    tile = new IslandTileStruct("ixnenex_stone", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Lake) {
                    tile = new IslandTileStruct("ixnenex_lake_island", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.IronMine) {
                    tile = new IslandTileStruct("ixnenex_iron", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Forest) {
                    tile = new IslandTileStruct("ixnenex_forest", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Sand) {
                    tile = new IslandTileStruct("ixnenex_sandpit", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Wheat) {
                    tile = new IslandTileStruct("ixnenex_wheat_field", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Spices) {
                    tile = new IslandTileStruct("ixnenex_spice_isle", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Tea) {
                    tile = new IslandTileStruct("ixnenex_tea_isle", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Apples) {
                    tile = new IslandTileStruct("ixnenex_apples", 0, island.islandId, 0);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Giants) {
                    tile = new IslandTileStruct("ixnenex_giants", 0, island.islandId, 0);
                    tiles.Add(tile);
                    island.name = TranslationHandler.Translate("ixnenex_giants");
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Bank) {
                    tile = new BankTileStruct("ixnenex_bank", 0, island.islandId);
                    tiles.Add(tile);
                } else if (islandTypeAtUnexplored == IslandMapStruct.IslandType.Shipwreck) {
                    tile = new ShipWreckChickenTileStruct("ixnenex_shipwreck", 0, island.islandId);
                    tiles.Add(tile);
                }
                // Only the tiles made so far are shuffled. Ship vendors, statues and the capital's
                // starter vendor are appended afterwards and stay at the end.
                Util.ShuffleList(ref tiles);
                if (additionalPostfixTiles != null) {
                    for (int i = 0; i < additionalPostfixTiles.Count; i++) {
                        switch (additionalPostfixTiles[i]) {
                            case "ixnenex_shipshop":
                                // A central ship shop offers three or four ships, with equal
                                // chance. A zone ship shop offers a fixed set per zone and also
                                // brings a house unless the city already lists one.
                                if (biome == BIOME_CENTRAL) {
                                    ShipData[] ships = null;
                                    switch (UnityEngine.Random.Range(0, 2)) {
                                        case 0:
                                            ships = new ShipData[] {
                                                ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.VERY_SMOL),
                                                ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL),
                                                ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM)
                                            };
                                            break;
                                        case 1:
                                            ships = new ShipData[] {
                                                ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.VERY_SMOL),
                                                ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL),
                                                ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM),
                                                ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE)
                                            };
                                            break;
                                    }
                                    tiles.Add(new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId, ships,
                                        abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y));
                                } else {
                                    IslandTileStruct secondTile = null;
                                    if (biome == BIOME_RED) {
                                        secondTile = new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId,
                                        new ShipData[] {
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE),
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.REDZONE),
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE)
                                        },
                                    abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                    } else if (biome == BIOME_YELLOW) {
                                        secondTile = new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId,
                                            new ShipData[] {
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE),
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE),
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LIGHTBLUEZONE)
                                            },
                                    abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                    } else if (biome == BIOME_LIGHTBLUE) {
                                        secondTile = new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId,
                                            new ShipData[] {
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE),
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YELLOWZONE),
                                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE)
                                            },
                                    abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                    }
                                    secondTile.biome = biome;
                                    // additionalTiles is the city's own key list. Checking it
                                    // means a zone city that already has a house key does not get
                                    // a second house.
                                    if (!additionalTiles.Contains("ixnenex_house")) {
                                        byte housePrice = (byte)Mathf.Sqrt(Mathf.Abs(oX - x) * Mathf.Abs(oX - x) + Mathf.Abs(oY - y) * Mathf.Abs(oY - y));
                                        IslandTileStruct firstTile = new HouseTileStruct("ixnenex_house", 0, island.islandId, (byte)(5 + housePrice), UnityEngine.Random.Range(0, 5),
                                    abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                        firstTile.biome = biome;
                                        tiles.Add(firstTile);
                                    }
                                    tiles.Add(secondTile);

                                }
                                factionCounter++;
                                break;
                            case "ixnenex_hub_statue":
                            case "ixnenex_griette_explorer":
                            case "ixnenex_griette_builder":
                            case "ixnenex_griette_merchant":
                            case "ixnenex_griette_musician":
                                tiles.Add(new StatueTileStruct(additionalPostfixTiles[i], 0, island.islandId));
                                break;
                        }
                    }
                    // The capital gets a starter vendor only when no ship shop is listed for it,
                    // so this step never gives it two vendors.
                    if (currentMap.capitalIsland == island && !additionalPostfixTiles.Contains("ixnenex_shipshop")) {
                        tiles.Add(new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId, new ShipData[] {
                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.STARTER),
                            ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY)
                        }, false));
                    }
                }
                // Tiles are attached in their final list order before the island joins the map.
                for (int i = 0; i < tiles.Count; i++) {
                    island.AddTile(tiles[i]);
                }
                currentMap.AddIsland(island);
            }
        }
        // The story-campaign extras are added after the grid scan, so their ids follow all the
        // grid islands. The wise men island sits on an ellipse around the centre cell, with radii
        // of a third of the map in each direction, at the tile's angle in degrees: sine gives the
        // x offset and cosine the y offset, so angle 0 points toward increasing y. The statue
        // island sits in the centre column of the bottom row, 0.4 of a cell above the margin.
        if (settings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) != null) {
            float borderX = W*TILE_W/3, borderY = H*TILE_H/3;
            WisemenTileStruct wisemenTile = new WisemenTileStruct("ixnenex_wisemen", 0, currentMap.islands.Count, new ResourceContainer(6),
                0, new Vector2(oX * 198, oY * 198), new Vector2(borderX, borderY));
            IslandMapStruct wisemenIsland = new IslandMapStruct(new Vector2(wisemenTile.centerPosX + Mathf.Sin(wisemenTile.angle * Mathf.Deg2Rad) * borderX, 
                wisemenTile.centerPosY + Mathf.Cos(wisemenTile.angle * Mathf.Deg2Rad) * borderY),
            currentMap.islands.Count, IslandMapStruct.IslandType.Wisemen, IslandMapStruct.Ownership.ByAiNonPurchasable);
            wisemenIsland.name = TranslationHandler.Translate("ixnenex_wisemen");
            wisemenIsland.AddTile(wisemenTile);
            currentMap.AddIsland(wisemenIsland);
            wisemenIsland = new IslandMapStruct(new Vector2(BORDER_X+_boundX*(width/2+0.6f),
                BORDER_Y+0.4f*_boundY), currentMap.islands.Count, IslandMapStruct.IslandType.HiddenTreasure, IslandMapStruct.Ownership.ByAiNonPurchasable);
            wisemenIsland.name = TranslationHandler.Translate("ixnenex_griette_musician");
            wisemenIsland.AddTile(new StatueTileStruct("ixnenex_griette_musician", 0, wisemenIsland.islandId));
            currentMap.AddIsland(wisemenIsland);
        }
        return currentMap;
    }

    /// <summary>
    /// Runs a linear search that returns the first tile at the cell, or null when the cell is free.
    /// Placement relies on this null to keep cells from getting a second tile, and since every grid
    /// cell may scan the whole list, pre-generation cost grows with the square of the cell count.
    /// </summary>
    private static PredefinedTile GetPredefinedTile(List<PredefinedTile> preGeneratedTiles, int x, int y) {
        for (int i = 0; i < preGeneratedTiles.Count; i++) {
            if (preGeneratedTiles[i].x == x && preGeneratedTiles[i].y == y)
                return preGeneratedTiles[i];
        }
        return null;
    }
}
