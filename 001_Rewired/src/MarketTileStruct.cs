/*
 * Gives a market a crowd level for each of five day slots and turns each level into a slightly
 * randomised number of people. Init fills the slots with the values 1 to 5 and passes them through
 * Util.ShuffleList. Save and Load write and read exactly five Int32 values after the base data.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarketTileStruct : IslandTileStruct {
    public new const string buildingType = MARKET_IDENTIFICATOR;
    /// <summary>
    /// Crowd indicator per day.
    /// Used to make prices move around! Promote hunting and selling.
    /// </summary>
    public int[] peopleIndicator;

    public const int PEOPLE_PER_INDEX = 10;
    public const int MAX_INDICATOR_VALUE = 5;

    public MarketTileStruct() : base() {
    }

    public MarketTileStruct (string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0) {
        Init();
    }

    public override void Load (System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        peopleIndicator = new int[MAX_INDICATOR_VALUE];
        for (int i = 0; i < MAX_INDICATOR_VALUE; i++) {
            peopleIndicator[i] = reader.ReadInt32();
        }
    }

    public override void Save (System.IO.BinaryWriter writer) {
        base.Save(writer);
        for (int i = 0; i < MAX_INDICATOR_VALUE; i++) {
            writer.Write(peopleIndicator[i]);
        }
    }

    /// <summary>
    /// Creates a list of indicators of people.
    /// </summary>
    public void Init() {
        peopleIndicator = new int[MAX_INDICATOR_VALUE];

        List<int> shuffleList = new List<int>();
        for (int i = 0; i < peopleIndicator.Length; i++) {
            // With five slots, i % 5 never wraps, so the list starts as 1, 2, 3, 4, 5.
            shuffleList.Add(1 + i % MAX_INDICATOR_VALUE);
        }

        Util.ShuffleList<int>(ref shuffleList);
        for (int i = 0; i < peopleIndicator.Length; i++) {
            peopleIndicator[i] = shuffleList[i];
        }
    }

    public int GetPeopleAmountAt(int day) {
        // Range(3, 6) returns 3 to 5, so a level of 3 gives 25 to 27 people. day must be 0 to 4 to
        // stay inside the array.
        return (peopleIndicator[day] * PEOPLE_PER_INDEX) - UnityEngine.Random.Range(3, 6);
    }
}
