using UnityEngine;

public class HouseTileStruct : IslandTileStruct {
    public new const string buildingType = HOUSE_IDENTIFICATOR;
    /// <summary>
    /// The cost to hire. Zero means they're for free.
    /// </summary>
    public byte costToHire;

    /// <summary>
    /// The day to the tile grows. Also parallels overal dialogue. Day is zero-indexed. Crystal ball overwrites dialogue.
    /// </summary>
    public int growthDay;

    /// <summary>
    /// People stationed on the island
    /// </summary>
    public int peoplePresent;

    /// <summary>
    /// Growth is clamped here. peoplePresent read from a save is not clamped.
    /// </summary>
    public const int MAX_PEOPLE = 10;

    /// <summary>
    /// If this is not an abandoned island, no actual special flavor dialogues are associated with it.
    /// </summary>
    public bool abandoned;

    public HouseTileStruct() : base() {        

    }

    public HouseTileStruct (string _buildingType, int _buildingLevel, int _islandId, 
        byte _costToHire, int _growthDay, bool _abandoned) : 
        base(_buildingType, _buildingLevel, _islandId, 0) {
        costToHire = _costToHire;
        growthDay = _growthDay;
        abandoned = _abandoned;
    }

    public override void NewDay(int dayNum) {
        // Growth happens only on the single day equal to growthDay, never on any other day.
        if (dayNum == growthDay) {
            // Range(1, 3) on ints excludes 3, so 1 or 2 people arrive.
            peoplePresent += UnityEngine.Random.Range(1, 3);
            if (peoplePresent > MAX_PEOPLE) {
                peoplePresent = MAX_PEOPLE;
            }
        }
    }

    public override void Load(System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        costToHire = reader.ReadByte();
        growthDay = reader.ReadInt32();
        peoplePresent = reader.ReadInt32();
        // Saves older than version 15 have no abandoned flag and load as not abandoned.
        if (saveVer >= 15) {
            abandoned = reader.ReadBoolean();
        } else {
            abandoned = false;
        }
    }

    public override void Save(System.IO.BinaryWriter writer) {
        base.Save(writer);
        writer.Write(costToHire);
        writer.Write(growthDay);
        writer.Write(peoplePresent);
        writer.Write(abandoned);
    }
}
