/*
 * Market tile on an island that picks which resources it trades, prices them and fills a stock
 * container. Init draws 3 to 5 distinct resources from a pool shared by all trade posts. It gives
 * each one a base price index from the distance between the island and that resource's origin.
 * Refresh then stocks them and resets the post's money. NewDay restocks on refreshDay, and
 * NewMonth lets prices drift one step around their base. Spending raises tradePostLevel, which
 * enlarges both stock and money.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet", MakeReadonly = true)]
public class TradePostTileStruct : IslandTileStruct
{
    public new const string buildingType = TRADEPOST_IDENTIFICATOR;
    /// <summary>
    /// One traded resource and its current index into POSSIBLE_PRICE_RATIOS.
    /// </summary>
    public struct ItemSaleRecord
    {
        [Save_SI] public string key;

        [Save_SI] public int priceIndex;
    }

    /// <summary>
    /// Static, so every trade post shares it. Each pick removes its resource, steering later posts
    /// to other goods until the pool empties and is refilled.
    /// </summary>
    public static List<string> remainingItemsToSell = new List<string>();

    public static readonly string[] possible_resource_ids = {
        "res_wood", "res_apple", "res_gem",
        "res_stone", "res_iron", "res_sand", "res_dyes",
        "res_spices", "res_tea", "res_wheat"
    };

    [Save_SI] public ResourceContainer tileItems;


    public int refreshDay;

    public ItemSaleRecord[] tradeableItems;

    public const int CONTAINER_SIZE = 6;

    /// <summary>
    /// Index 0 is the cheapest ratio and 4 the dearest; every price index in this class addresses
    /// this array.
    /// </summary>
    public static readonly float[] POSSIBLE_PRICE_RATIOS = {0.5f, 0.75f, 1.0f, 1.25f, 1.50f};

    public const int MAX_DISCOUNT_LEVEL = 2;

    /// <summary>
    /// Each discountLevel takes 15 percentage points off the tax factor; at level 2 that is 30.
    /// </summary>
    public const int DISCOUNT_PERCENTAGE = 15;
    public int incomeTax;
    public int discountLevel;

    public int tradePostLevel = 1;

    public const int MONEY_LEFT_PER_LEVEL = 500;
    /// <summary>
    /// Refresh resets this to between 90 and 110 percent of 500 times tradePostLevel.
    /// </summary>
    public int moneyleft = MONEY_LEFT_PER_LEVEL;

    public int tradeMoneySpent;

    /// <summary>
    /// Base price index per traded resource; monthly drift stays within one step of it.
    /// </summary>
    private Dictionary<string, int> priceIndexTable;

    public bool abandoned;

    private const int MIN_ITEMS_FOR_TRADE = 3;
    private const int MAX_ITEMS_FOR_TRADE = 5;

    private const int MAX_POSSIBLE_TAX = 25;

    private const int MIN_POSSIBLE_TAX = 15;

    /// <summary>
    /// Lowest index the monthly drift may pick. It is one below the base, floored at 0, or the base
    /// itself when prices are stable. Base 0 gives 0 and base 3 gives 2. The dictionary lookup
    /// throws for a resource missing from the table.
    /// </summary>
    private int GetMinPriceIndex(string resource)
    {
        if (Profile.getInstance().activeSession.sessionSettings.stablePrices)
        {
            return priceIndexTable[resource];
        }
        else
        {
            if (priceIndexTable[resource] > 0)
            {
                return priceIndexTable[resource] - 1;
            }
            else
            {
                return priceIndexTable[resource];
            }
        }
    }

    /// <summary>
    /// Highest index the drift may pick. It is one above the base, capped at the last ratio index
    /// 4, or the base itself when prices are stable.
    /// </summary>
    private int GetMaxPriceIndex(string resource)
    {
        if (Profile.getInstance().activeSession.sessionSettings.stablePrices)
        {
            return priceIndexTable[resource];
        }
        else
        {
            if (priceIndexTable[resource] < POSSIBLE_PRICE_RATIOS.Length - 1)
            {
                return priceIndexTable[resource] + 1;
            }
            else
            {
                return priceIndexTable[resource];
            }
        }
    }

    public TradePostTileStruct()
    {
    }

    public TradePostTileStruct(string _buildingType, int _buildingLevel, int _islandId,
        ResourceContainer _container,
        int _refreshDay,
        Dictionary<string, Vector2> resourceOriginTable,
        int islandX,
        int islandY,
        int _biome,
        bool capital,
        bool _abandoned) : base(_buildingType,
        _buildingLevel, _islandId, 0)
    {
        tileItems = _container;
        refreshDay = _refreshDay;
        biome = _biome;
        abandoned = _abandoned;
        // Init runs first because Refresh stocks from the tradeableItems that Init chooses.
        Init(capital, resourceOriginTable, islandX, islandY);
        Refresh(capital: capital);
    }

    public void Init(bool isCapital, Dictionary<string, Vector2> resourceOriginTable, int x, int y)
    {
        priceIndexTable = new Dictionary<string, int>();

        // Unity's integer Random.Range excludes its maximum, hence the + 1: 3, 4 or 5 items.
        tradeableItems = new ItemSaleRecord[Random.Range(MIN_ITEMS_FOR_TRADE,
            MAX_ITEMS_FOR_TRADE + 1)];

        // The maximum is exclusive here too, so tax falls between 15 and 24.
        incomeTax = Random.Range(MIN_POSSIBLE_TAX, MAX_POSSIBLE_TAX);
        
        // A capital resets the shared pool to wood alone, so its first pick is always wood. The
        // pool then empties and is refilled with all ten resources for the remaining picks.
        if (isCapital)
        {
            remainingItemsToSell.Clear();
            remainingItemsToSell.Add("res_wood");
        }
        
        for (int i = 0; i < tradeableItems.Length; i++)
        {
            // Once every resource has been handed out, the pool starts over with the full list.
            if (remainingItemsToSell.Count == 0)
            {
                remainingItemsToSell = new List<string>(possible_resource_ids);
            }

            tradeableItems[i] = new ItemSaleRecord();
            var randIndex = 0;
            
            bool clear = false;
            // Redraws until the key differs from those already chosen for this post, which keeps
            // keys unique for priceIndexTable.Add.
            do
            {
                clear = true;
                randIndex = Random.Range(0, remainingItemsToSell.Count);
                for (int j = 0; j < i; j++)
                {
                    if (tradeableItems[j].key == remainingItemsToSell[randIndex])
                    {
                        clear = false;
                        break;
                    }
                }
            } while (!clear);

            tradeableItems[i].key = remainingItemsToSell[randIndex];

            // A biome's home crop (wheat in biome 1, tea in 2, spices in 3) gets a cheap base
            // index of 0 or 1, regardless of distance.
            if (biome == 1 && tradeableItems[i].key == "res_wheat" || 
                biome == 2 && tradeableItems[i].key == "res_tea" ||
                biome == 3 && tradeableItems[i].key == "res_spices")
            {
                priceIndexTable.Add(tradeableItems[i].key, Random.Range(0, 2));
            }
            else
            {
                // Other resources are priced by straight-line distance to their origin, folded
                // into range by calculateBasePriceIndex. resourceOriginTable needs an entry for
                // every key drawn.
                priceIndexTable.Add(tradeableItems[i].key,
                    calculateBasePriceIndex(DistanceRatio(x, y,
                        Mathf.RoundToInt(resourceOriginTable[tradeableItems[i].key].x),
                        Mathf.RoundToInt(resourceOriginTable[tradeableItems[i].key].y))));
            }

            // The capital's wood sells at the cheapest ratio, while wood elsewhere never goes
            // below index 1. priceIndexTable keeps the unclamped base, so the two values can
            // differ.
            if (isCapital && i == 0)
            {
                tradeableItems[i].priceIndex = 0;
            }
            else if (tradeableItems[i].key == "res_wood")
            {
                tradeableItems[i].priceIndex = Mathf.Max(priceIndexTable[tradeableItems[i].key], 1);
            }
            else
            {
                tradeableItems[i].priceIndex = priceIndexTable[tradeableItems[i].key];
            }

            // Removing the pick from the shared pool steers the next trade post toward other
            // resources.
            remainingItemsToSell.RemoveAt(randIndex);
        }
    }

    /// <summary>
    /// Maps any distance onto 0..4 as a zigzag with period 10. Distances 0 to 4 stay as they are, 5
    /// to 9 fall back through 4, 3, 2, 1, 0, and 10 to 14 rise from 0 to 4 again. Example: 7 % 10 =
    /// 7 is not below 5, so the result is 4 - 7 % 5 = 2. For 12, 12 % 10 = 2 is below 5, so the
    /// result is 2. Negative inputs clamp to 0.
    /// </summary>
    private int calculateBasePriceIndex(int priceDistanceFromTheCenter)
    {
        var index = priceDistanceFromTheCenter;
        if (index < 0)
        {
            index = 0;
        }

        if (index >= POSSIBLE_PRICE_RATIOS.Length)
        {
            int maxIndex = POSSIBLE_PRICE_RATIOS.Length - 1;

            if ((index % (POSSIBLE_PRICE_RATIOS.Length * 2)) < POSSIBLE_PRICE_RATIOS.Length)
            {
                index %= POSSIBLE_PRICE_RATIOS.Length;
            }
            else
            {
                index = maxIndex - (index % POSSIBLE_PRICE_RATIOS.Length);
            }
        }

        return index;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        // Fields are read in the order Save writes them; version checks supply defaults for fields
        // that older saves lack.
        base.Load(reader, saveVer);
        tileItems = new ResourceContainer(reader, saveVer);
        refreshDay = reader.ReadInt32();


        incomeTax = reader.ReadInt32();

        var length = reader.ReadInt32();
        tradeableItems = new ItemSaleRecord[length];

        for (int i = 0; i < length; i++)
        {
            tradeableItems[i] = new ItemSaleRecord();
            tradeableItems[i].key = reader.ReadString();
            tradeableItems[i].priceIndex = reader.ReadInt32();
        }

        // Saves before version 6 have no discount level and start with no discount.
        if (saveVer < 6)
        {
            discountLevel = 0;
        }
        else
        {
            discountLevel = reader.ReadInt32();
        }

        // Saves before version 7 hold no base price table, level or money. The base is rebuilt
        // from the current item indices, the level is set to 1, and money is rolled between 450
        // and 550.
        if (saveVer < 7)
        {
            priceIndexTable = new Dictionary<string, int>();
            for (int i = 0; i < tradeableItems.Length; i++)
            {
                priceIndexTable.Add(tradeableItems[i].key, tradeableItems[i].priceIndex);
            }

            tradePostLevel = 1;
            int baseRandMoney = MONEY_LEFT_PER_LEVEL * tradePostLevel;
            moneyleft = Mathf.RoundToInt(Random.Range(baseRandMoney * 0.9f, baseRandMoney * 1.1f));
            Debug.Log("Money left? " + moneyleft);
            tradeMoneySpent = 0;
        }
        else
        {
            priceIndexTable = new Dictionary<string, int>();
            var count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                priceIndexTable.Add(reader.ReadString(), reader.ReadInt32());
            }

            tradePostLevel = reader.ReadInt32();
            moneyleft = reader.ReadInt32();
            tradeMoneySpent = reader.ReadInt32();
        }

        // Saves before version 15 have no abandoned flag and load as not abandoned.
        if (saveVer < 15)
        {
            abandoned = false;
        }
        else
        {
            abandoned = reader.ReadBoolean();
        }
    }

    /// <summary>
    /// Spending needed to level up is 1000 times the current level: 1000 at level 1 and 2000 at
    /// level 2.
    /// </summary>
    public int GetMoneyToNextLevel()
    {
        return MONEY_LEFT_PER_LEVEL * tradePostLevel * 2;
    }

    public bool AddMoneySpent(int sum)
    {
        tradeMoneySpent += sum;

        // Spending must exceed the threshold, not just reach it, and any surplus is dropped.
        // Example at level 1: 900 spent plus 200 makes 1100 > 1000, so the level becomes 2 and
        // spending restarts at 0.
        if (tradeMoneySpent > GetMoneyToNextLevel())
        {
            tradeMoneySpent = 0;
            tradePostLevel++;
            return true;
        }

        return false;
    }

    public override void Save(BinaryWriter writer)
    {
        // This write order is the read order Load expects. Changing either side needs the same
        // change in the other, plus a version check for older saves.
        base.Save(writer);
        tileItems.Save(writer);
        writer.Write(refreshDay);
        writer.Write(incomeTax);

        writer.Write(tradeableItems.Length);
        for (int i = 0; i < tradeableItems.Length; i++)
        {
            writer.Write(tradeableItems[i].key);
            writer.Write(tradeableItems[i].priceIndex);
        }

        writer.Write(discountLevel);

        writer.Write(priceIndexTable.Count);
        foreach (KeyValuePair<string, int> entry in priceIndexTable)
        {
            writer.Write(entry.Key);
            writer.Write(entry.Value);
        }

        writer.Write(tradePostLevel);

        writer.Write(moneyleft);
        writer.Write(tradeMoneySpent);
        writer.Write(abandoned);

    }

    /// <summary>
    /// The index must be 0 to 4 or the array lookup throws; GetPriceRatio filters out the -1
    /// sentinel before calling.
    /// </summary>
    public static float GetPriceMultiplier(int priceIndex)
    {
        return POSSIBLE_PRICE_RATIOS[priceIndex];
    }

    /// <summary>
    /// Restocks every traded item from scratch. The minimum is maxStackSize * (0.15 + 0.1 * level),
    /// and at least 2. The maximum is maxStackSize * (0.25 + 0.1 * level) * price ratio * (1 +
    /// extra). Example: stack 20, level 1, ratio 1 and extra 0 give min 5 and max 7, so 5 or 6
    /// items, since the integer Range excludes its top.
    /// </summary>
    public void Refresh(float extra = 0, bool capital = false)
    {
        tileItems.Clear();
        for (int i = 0; i < tradeableItems.Length; i++)
        {
            var key = tradeableItems[i].key;

            var priceModifier = GetPriceMultiplier(tradeableItems[i].priceIndex);

            var maxStackSize = ResourceLoader.activeLoader.resourceDictionary[key].maxStackSize;
            var normalMinItem = Mathf.RoundToInt(maxStackSize * (0.15f + (0.1f * tradePostLevel)));
            normalMinItem = Mathf.Max(2, normalMinItem);
            var normalMaxItem = Mathf.RoundToInt(maxStackSize * (0.25f + (0.1f * tradePostLevel)) * priceModifier *
                                                 (1f + extra));
            var itemCount = Random.Range(normalMinItem, normalMaxItem);

            // Never more than one full stack.
            itemCount = Mathf.Min(itemCount, maxStackSize);

            // A capital stocks only wood, with 3 bonus units; other posts stock every traded item.
            if (capital && key == "res_wood" || !capital)
            {
                tileItems.Add(key, itemCount + (capital ? 3 : 0),
                    ResourceLoader.activeLoader.resourceDictionary[key].maxStackSize);
            }
        }

        // Money resets with every restock: 450 to 550 at level 1, 900 to 1100 at level 2.
        var baseRandMoney = MONEY_LEFT_PER_LEVEL * tradePostLevel;

        moneyleft = Mathf.RoundToInt(Random.Range(baseRandMoney * 0.9f, baseRandMoney * 1.1f));
    }

    /// <summary>
    /// Linear search of the traded items; -1 means this post does not trade key.
    /// </summary>
    public int GetPriceIndex(string key)
    {
        for (int i = 0; i < tradeableItems.Length; i++)
        {
            if (tradeableItems[i].key == key)
            {
                return tradeableItems[i].priceIndex;
            }
        }

        return -1;
    }

    /// <summary>
    /// Passes the -1 sentinel through unchanged; otherwise returns the ratio for the item's current
    /// index.
    /// </summary>
    public float GetPriceRatio(string key)
    {
        var index = GetPriceIndex(key);
        if (index == -1)
        {
            return -1;
        }

        return GetPriceMultiplier(index);
    }

    public override void NewDay(int dayNum)
    {
        // Restocking happens only on the day equal to refreshDay. The extra passed is 1 plus the
        // skill percentage, so Refresh's maximum factor (1 + extra) starts at 2.
        if (dayNum == refreshDay)
        {
            Refresh(1f + Profile.getInstance().activeSession.captain.gameSkills
                .availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects(),
                false);

            // The restock notice is only sent for islands the player has visited.
            if (Profile.getInstance().activeSession.currentMap.islands[islandId].visited)
            {
                SendMapMessage(TranslationHandler.Translate("new_stock_map_warning"));
            }
        }
    }

    public override void NewMonth(int monthNum)
    {
        // Each month every item gets a new index, drawn uniformly from base - 1 to base + 1 within
        // 0..4. The + 1 is there because the integer Range excludes its top, so base 2 yields 1, 2
        // or 3. Stable prices skip the drift entirely.
        if (!Profile.getInstance().activeSession.sessionSettings.stablePrices)
        {
            for (int i = 0; i < tradeableItems.Length; i++)
            {
                tradeableItems[i].priceIndex =
                    Random.Range(GetMinPriceIndex(tradeableItems[i].key), GetMaxPriceIndex(tradeableItems[i].key) + 1);
            }
        }
    }

    /// <summary>
    /// Tax fraction after reductions: incomeTax / 100 times (1 - skill percentage - 0.15 per
    /// discount level). Example: tax 20, skill 0.1 and discount 1 give 0.2 * 0.75 = 0.15.
    /// </summary>
    public float getTaxRatio(GameSession activeSession)
    {
        return incomeTax / 100f * (1 - activeSession.captain.gameSkills.availableSkills[
                                       GameSkills.OPTIMIZATION_SKILL_ID].getPercentageBasedOnLevelEffects() -
                                   DISCOUNT_PERCENTAGE / 100f * discountLevel);
    }

    /// <param name="baseX">The price origin's X</param>
    /// <param name="baseY">The price origin's Y</param>
    /// <param name="targetX">The resource origin's X</param>
    /// <param name="targetY">The resource origin's Y</param>
    private static int DistanceRatio(int baseX, int baseY, int targetX, int targetY)
    {
        // Straight-line distance between the island and the resource origin, rounded to whole
        // units; offsets of 3 and 4 give 5.
        int rx = Mathf.Abs(baseX - targetX);
        int ry = Mathf.Abs(baseY - targetY);
        // calculating the hypotenuse of the triangle
        var c = Mathf.Sqrt(rx * rx + ry * ry);
        return Mathf.RoundToInt(c);
    }

    /// <summary>
    /// Base bronze price scaled by the current ratio and rounded, or -1 when the post does not
    /// trade key. Example: a base of 12 at ratio 0.75 gives 9.
    /// </summary>
    public int getPrice(string key)
    {
        var priceRatio = GetPriceRatio(key);
        if (priceRatio > 0f)
        {
            return (int) Mathf.Round(ResourceLoader.activeLoader.resourceDictionary[key].basePriceBronzeCoins *
                                     priceRatio);
        }

        return -1;
    }
}
