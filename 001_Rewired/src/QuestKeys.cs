/// <summary>
/// Holds compile-time constant keys for quest progress, story flags, mail, special items and test
/// notes. Quest keys are three-character strings. Story flags are either decimal numerals or
/// two-character codes. Mail and test-note identifiers are integers, and special item keys are
/// two-character strings that begin with S. Every string constant here differs from every other, so
/// no two string keys collide when compared for equality.
/// </summary>
public static class QuestKeys
{
    // Quest values
    public const string SUPPLY_CHAIN_KEY = "sck";
    public const string MEDICINE_QUEST_KEY = "med";
    public const string MAILBOX_QUEST_KEY = "mbx";
    public const string YVO_ORA_QUEST_KEY = "yv1";
    public const string IAN_QUEST_KEY = "ian";
    public const string LAST_GRIETTE_VISIT_QUEST_KEY = "gr4";
    public const string SHIPWRECK_QUEST_KEY = "swq";
    public const string IRA_QUEST_KEY = "ira";

    // Flag values
    public const string SUPPLY_CHAIN_FLAG = "0";
    /// <summary>
    /// Numeric flags are strings, not ints, so they match only by string equality. "10" does not
    /// equal "010", and ordinal sorting puts "10" before "2".
    /// </summary>
    public const string WISEMAN_INTRO_FLAG = "1";
    public const string WISEMAN_GIANT_FLAG = "2";
    public const string WISEMAN_DUDUK_FLAG = "3";
    public const string ASH_MEDICINE_LETTER_RECEIVED_FLAG = "4";
    public const string ASH_MEDICINE_QUEST_TAKEN_FLAG = "5";
    public const string MAILBOX_AVAILABLE_FLAG = "6";
    public const string MAILBOX_QUEST_COMPLETE_FLAG = "8";
    public const string YVO_QUEST_COMPLETE_FLAG = "9";
    public const string WISEMAN_SCROLL_FLAG = "10";
    public const string WISEMEN_SEED_FLAG = "11";
    public const string CARROT_MET_FLAG = "12";
    public const string IAN_QUEST_TAKEN_FLAG = "13";
    public const string IRA_QUEST_TAKEN_FLAG = "14";
    public const string FISH_INTRO_FLAG = "15";
    public const string FISH_INTRO_FLAG_2 = "16";
    public const string BOTANICAL_KNOWLEDGE_FLAG = "17";

    /// <summary>
    /// Decoded and restored states use two-character codes. None of them consists only of digits,
    /// so none can equal one of the numeral flags above.
    /// </summary>
    public const string SCROLL_A_DECODED = "AD";
    public const string SCROLL_B_DECODED = "BD";
    public const string SCROLL_C_DECODED = "CD";
    public const string HANDS_RESTORED = "HR";
    public const string LIGHTHOUSE_RESTORED = "LR";
    public const string GRIETTE_1_RESTORED = "G1";
    public const string GRIETTE_2_RESTORED = "G2";
    public const string GRIETTE_3_RESTORED = "G3";
    public const string GRIETTE_4_RESTORED = "G4";

    // mail enums
    public const int ASH_MEDICINE_QUEST_MAIL = 0;
    /// <summary>
    /// Together with the entry above, mail identifiers run consecutively from 0 to 17, with no
    /// value repeated.
    /// </summary>
    public const int UNCLE_SCROLL_QUEST_MAIL = 1;
    public const int WISEMEN_SEED_MAIL = 2;
    public const int YVO_HANDS_MAIL = 3;
    public const int UNCLE_CARROT_MAIL = 4;
    public const int LIGHTHOUSE_DISCOVERED_MAIL = 5;
    public const int LIGHTHOUSE_COMPLETED_MAIL = 6;
    public const int GRIETTE_UNVISITED_MAIL = 7;
    public const int UNCLE_MAILBOX_MAIL = 8;
    public const int SHIPWRECK_MAIL = 9;
    public const int UNCLE_NEWSPAPER_MAIL = 10;
    public const int SHIPWRECK_MAIL_CHICKEN = 11;
    public const int SHIPWRECK_MAIL_CHICKEN_HATCHED = 12;
    public const int INN_DISCOVERED_MAIL = 13;
    public const int INNS_RESUPLIED_MAIL = 14;
    public const int BOTANICAL_AVAILABLE_MAIL = 15;
    public const int BROKEN_MODULE_MAIL = 16;
    public const int UNCLE_CARROT_MAIL_TWO = 17;


    /// <summary>
    /// FM, CO and OE follow the same two-character string form as the decoded and restored keys and
    /// differ from each of them.
    /// </summary>
    public const string FREE_MODULE_FLAG = "FM";
    public const string CAMPAIGN_DEPRECATED_FLAG = "CO";

    public const string OCTOPUS_ENCOUNTERED_FLAG = "OE";

    // special item keys
    public const string SPECIAL_ITEM_DUDUK = "SD";
    /// <summary>
    /// SPECIAL_ITEM_SCROLLA is "SA" while SCROLL_A_DECODED is "AD", so holding a scroll and having
    /// decoded it are recorded under separate keys.
    /// </summary>
    public const string SPECIAL_ITEM_EGG = "SE";
    public const string SPECIAL_ITEM_SCROLLA = "SA";
    public const string SPECIAL_ITEM_SCROLLB = "SB";
    public const string SPECIAL_ITEM_SCROLLC = "SC";
    /// <summary>
    /// Seed keys S1 to S6 number the seeds one through six by their second character.
    /// </summary>
    public const string SPECIAL_ITEM_SEED1 = "S1";
    public const string SPECIAL_ITEM_SEED2 = "S2";
    public const string SPECIAL_ITEM_SEED3 = "S3";
    public const string SPECIAL_ITEM_SEED4 = "S4";
    public const string SPECIAL_ITEM_SEED5 = "S5";
    public const string SPECIAL_ITEM_SEED6 = "S6";

    //test letters
    public const int TEST_NOTE_1 = 1;
    /// <summary>
    /// Test note identifiers run from 1 to 4, whereas the mail identifiers start at 0.
    /// </summary>
    public const int TEST_NOTE_2 = 2;
    public const int TEST_NOTE_3 = 3;
    public const int TEST_NOTE_4 = 4;


}
