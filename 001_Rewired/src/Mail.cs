/*
 * Decides which campaign letters a session should receive, and records each letter as a Mail
 * holding a variant key plus a read flag. CheckReceiveMail inspects session flags, win conditions,
 * processor checks and the shipwreck tile. It calls ReceiveMail for each letter whose condition
 * now holds and which the session does not already have, so repeated calls do not duplicate
 * letters. The numbers it passes are the LETTER_VARIANTS keys, whose entries pair a sender name
 * key with a text key.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Mail {
    public const string MAIL_CHANNEL_KEY = "mail";
    public const string MAIL_READ_MSG_KEY = "read";
    public const string MAIL_RECEIVED_MSG_KEY = "received_mail";
    public const string NOTE_RECEIVED_MSG_KEY = "received_note";
    public const string MAIL_BUILT_MSG_KEY = "mailbox_built";



    public struct LetterContents
    {
        public string from_name;
        public string text_key;
        public string read_flag;
        public LetterContents(string _from, string _text, string _read_flag)
        {
            from_name = _from;
            text_key = _text;
            read_flag = _read_flag;
        }
    }

    /// <summary>
    /// Keys are not contiguous; every number CheckReceiveMail passes to new Mail must have an entry
    /// here.
    /// </summary>
    public static Dictionary<int, LetterContents> LETTER_VARIANTS = new Dictionary<int, LetterContents>()
    {
        {0, new LetterContents("ash_name", "ash_visit_me_letter", "4")},
        {1, new LetterContents("uncle_name_new", "uncle_suggest_scroll_wisemen", "")},
        {2, new LetterContents("wiseman_name", "wisemen_seed_mail", "")},
        {3, new LetterContents("yvo_name", "yvo_hands_mail", "")},
        {4, new LetterContents("uncle_name_new", "uncle_mail_carrot_description", "")},
        {5, new LetterContents("ash_name", "ash_mail_lighthouse_description", "")}, //hint to go build the lighthouse
        {6, new LetterContents("ash_name", "ash_mail_lighthouse_restored_description", "")}, //lighthouse build mail
        {7, new LetterContents("uncle_name_new", "uncle_mail_griette_discovered", "")},
        {9, new LetterContents("ora_name", "ora_shipwreck_mail", "")},  //large ship
        {10, new LetterContents("uncle_name_new", "uncle_mail_newspaper", "")},
        {11, new LetterContents("nea_name", "shipwreck_mail_1", "")},   //SE flag
        {12, new LetterContents("nea_name", "shipwreck_mail_2", "")},
        {13, new LetterContents("ash_name", "inn_mail_1", "")},         //inn condition revealed
        {14, new LetterContents("ash_name", "inn_mail_2", "")},         //inn condition completed
        {15, new LetterContents("wiseman_name", "botanical_mail", "")},
        {16, new LetterContents("yvo_name", "mail_broken_module", "")},
        {17, new LetterContents("uncle_name_new", "mail_carrot_final", "")},
    };
    
    
    public static Dictionary<int, LetterContents> NOTE_VARIANTS = new Dictionary<int, LetterContents>()
    {
        {1, new LetterContents("note_name_1", "note_text_1", "")},
        {2, new LetterContents("note_name_1", "note_text_1", "")},
        {3, new LetterContents("note_name_1", "note_text_1", "")},
        {4, new LetterContents("note_name_1", "note_text_1", "")}
    };
    
    
    /// <summary>
    /// CheckReceiveMail passes these same numbers to HasMail before delivering, so the key is what
    /// marks a letter as already received.
    /// </summary>
    public int key;
    public bool wasRead;

    public Mail(int _key)
    {
        key = _key;
        wasRead = false;
    }

    /// <summary>
    /// Reads the key and read flag in the order Save writes them; the save version is not
    /// consulted.
    /// </summary>
    public Mail(BinaryReader reader, int saveVer)
    {
        key = reader.ReadInt32();
        wasRead = reader.ReadBoolean();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(key);
        writer.Write(wasRead);
    }

    public static void CheckReceiveMail(GameSession activeSession)
    {
        // Non-campaign sessions return before any check, so they never receive mail from here.
        if (!activeSession.isCampaign())
        {
            return;
        }
        // Strictly greater than 15, so the letter arrives once sixteen or more islands are
        // visited.
        if (activeSession.currentMap.GetVisitedIslandCount() > 15) //Letter from ash
        {
            if (!activeSession.HasMail(0))
            {
                activeSession.ReceiveMail(new Mail(0));
            }
        }
        // Letter 1 needs flag SA while AD is still unset; once AD is set the letter stops being
        // offered, though one already delivered stays.
        if (activeSession.hasFlag("SA"))
        {
            if (!activeSession.hasFlag("AD"))
            {
                if (!activeSession.HasMail(1))
                {
                    activeSession.ReceiveMail(new Mail(1));
                }
            }
        }

        // Under HR, letter 2 additionally requires S2 to be unset, while letter 3 depends on HR
        // alone.
        if (activeSession.hasFlag("HR"))
        {
            if (!activeSession.hasFlag("S2"))
            {
                if (!activeSession.HasMail(2))
                {
                    activeSession.ReceiveMail(new Mail(2));
                }
            }
            if (!activeSession.HasMail(3))
            {
                activeSession.ReceiveMail(new Mail(3));
            }
       
        }
        if (activeSession.hasFlag("12"))
        {
            if (!activeSession.hasFlag("S4"))
            {
                if (!activeSession.HasMail(4))
                {
                    activeSession.ReceiveMail(new Mail(4));
                }
            }
       
        }
        if (!activeSession.HasMail(5))
        {
            // The lighthouse hint goes out once that condition is revealed, but only while the
            // player is on an island other than its target.
            if (activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).revealed &&
                activeSession.islandId != activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).GetTargetIslandId(activeSession))
            {
                activeSession.ReceiveMail(new Mail(5));
            }
        }

        // MajorGameEvents adds LR when the lighthouse condition completes, which is what releases
        // this letter.
        if (!activeSession.HasMail(6) && activeSession.hasFlag("LR"))
        {
            activeSession.ReceiveMail(new Mail(6));
        }

        // Letters 13 and 14 follow the inn goal: revealed gives 13, triggered gives 14, and both
        // can arrive in the same call.
        if (!activeSession.HasMail(13) && activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).revealed)
        {
            activeSession.ReceiveMail(new Mail(13));
        }
        
        if (!activeSession.HasMail(14) && activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).triggered)
        {
            activeSession.ReceiveMail(new Mail(14));
        }

        if (!activeSession.HasMail(7) && PostOfficeProcessor.GrietteVisitQuestAvailable(Profile.getInstance()))
        {
            // Letter 7 is held back while the session's island is the capital island and is
            // checked again on the next call.
            if (activeSession.currentMap.capitalIsland.islandId != activeSession.islandId)
            {
                activeSession.ReceiveMail(new Mail(7));
            }
        }
        
        if (!activeSession.HasMail(10) && PostOfficeProcessor.NewspaperArticleQuestAvailable(Profile.getInstance()))
        {
            activeSession.ReceiveMail(new Mail(10));
        }

        if (!activeSession.HasMail(15) && BotanicalGardenProcessor.botanicalLetterAvailable(Profile.getInstance()))
        {
            activeSession.ReceiveMail(new Mail(15));
        }
        
        //shipwreck and chicken messages
        List<IslandMapStruct> shipwreckIslands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_shipwreck");
        // Only the first island with the shipwreck building is examined, and only its first tile;
        // if that tile is not a ShipWreckChickenTileStruct, the struct is null and letters 11 and
        // 12 are skipped.
        ShipWreckChickenTileStruct shipwreckStruct = shipwreckIslands.Count > 0 ? shipwreckIslands[0].tiles[0] as ShipWreckChickenTileStruct : null;
        // Letter 11 needs flag SE, a shipwreck still waiting for a chicken, and a chicken stage
        // below CHICK.
        if (!activeSession.HasMail(11) && shipwreckStruct != null && activeSession.hasFlag("SE") && shipwreckStruct.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN && shipwreckStruct.chickenStage < ShipWreckChickenTileStruct.CHICKEN_STAGE.CHICK)
        {
                activeSession.ReceiveMail(new Mail(11));
        }
        if (!activeSession.HasMail(12) && shipwreckStruct != null)
        {
            // Letter 12 fires either when the waiting chicken is GROWING or once the status has
            // reached CHICKEN.
            if ((shipwreckStruct.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN &&  shipwreckStruct.chickenStage == ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING) || (shipwreckStruct.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN ) ){
                activeSession.ReceiveMail(new Mail(12));
            }
        }
        
        // Letter 17 requires S1, S2, S3, S5 and S6 all set while S4 is still unset.
        if (!activeSession.hasFlag("S4") && activeSession.hasFlag("S1") &&
            activeSession.hasFlag("S2") && activeSession.hasFlag("S3") && activeSession.hasFlag("S5") &&
            activeSession.hasFlag("S6") && !activeSession.HasMail(17))
        {
            activeSession.ReceiveMail(new Mail(17));
        }

        
        
        // Letter 9 also changes world state: with crew capacity of 20 or more and a shipwreck
        // still in DEFAULT status, it marks the shipwreck SHIPWRECKED, so this block fires once.
        // It runs after the letter 11 and 12 checks, so those see the new status only on the next
        // call.
        if (activeSession.getPlayerShip().maxCrew >= 20 && !activeSession.HasMail(9))
        {
            List<IslandMapStruct> list = activeSession.currentMap.getIslandsWithBuilding("ixnenex_shipwreck");
            if (list.Count > 0)
            {
                if ((list[0].tiles[0] as ShipWreckChickenTileStruct).status ==
                    ShipWreckChickenTileStruct.ISLAND_STATUS.DEFAULT)
                {
                    activeSession.ReceiveMail(new Mail(9));
                   (list[0].GetFirstTileWithType("ixnenex_shipwreck", false) as ShipWreckChickenTileStruct).status =
                    ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED;
                }
            }
        }
    }
}
