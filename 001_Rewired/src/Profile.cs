/*
 * Holds the single player profile: settings, a fixed array of game sessions and the active one,
 * all read and written in one binary save file. Construction initialises Steam and then loads. If
 * loading fails, the file is copied aside, the profile resets to fresh data, and restoring the
 * rotating emergency backup is offered. Saving copies the current file to ".old" and every fifteen
 * minutes rotates emergency backups before rewriting. WriteGameData's field order must match
 * LoadData and LoadLanguageData, which gate fields on the stored version number.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class Profile
{
    private static Profile profileInstance;
    /// <summary>
    /// Save-format versions in increasing order; the loaders compare the stored number against
    /// these to decide which fields exist, and CURRENT_SAVE_FILE_VERSION names the newest.
    /// </summary>
    public struct Version
    {
        public const int BASE = 0;
        public const int FIRST_LAUNCH_MARKER_ADDED = 1;
        public const int EXTRA_TUTORIAL_SETTINGS_ADDED = 2;
        public const int COMMON_GUILD_FACTION = 3;
        public const int MARKED_ITEM_LIST = 4;
        public const int INFINITE_PLAY = 5;
        public const int GUILD_TICKETS = 6;
        public const int REBALANCING = 7;
        public const int CARAVANS = 8;
        public const int EXPANDED_MAP = 9;
        public const int NEW_SETTINGS = 10;
        public const int MANSION = 11;
        public const int MANSION_UPDATE = 12;
        public const int SANDBOX_SETTING_UPDATE = 13;
        public const int MULTILAYER_QUEST_KEYS = 14;
        public const int FULL_RELEASE = 15;
        public const int OCTOPUS_GAME = 16;
        public const int RESOURCE_CRAFT_LIMITS = 17;
    }
    
    public bool startedFirstGame;
    public bool islandPurchaseTipShown;

    /// <summary>
    /// Language chosen before a profile exists; LoadData prefers it over the saved language and
    /// then clears it, and PreloadLanguage falls back to it.
    /// </summary>
    public static string preliminaryLanguage = "";

    /// <summary>
    /// Lazily constructs the profile on first call, which also runs Steam initialisation and a full
    /// load from disk.
    /// </summary>
    public static Profile getInstance()
    {
        if (profileInstance == null)
        {
            profileInstance = new Profile();
        }
        return profileInstance;
    }

    /// <summary>
    /// Fixes the size of the sessions array; LoadData and WriteGameData iterate every slot, so
    /// changing it changes the file layout.
    /// </summary>
    public int MAX_SESSIONS = 3;

    public Settings settings;
    public GameSession activeSession;
    private int loadedSaveVer;
    /// <summary>
    /// Starts at -100 so that, with the 300-second interval, an unforced save is allowed once the
    /// game has run for more than 200 seconds.
    /// </summary>
    public float lastSaveTime = -100;
    
    public GameSession[] sessions;

    public bool restoreBackup;
    private float lastSaveBackupTime;
    public const int CURRENT_SAVE_FILE_VERSION = Version.RESOURCE_CRAFT_LIMITS;
    public static readonly string SAVE_FILE_NAME = "session";
    public static readonly string SAVE_FILE_PATH = Application.persistentDataPath + "/" + SAVE_FILE_NAME + ".sav";    
    public static readonly string EXPERIMENTAL_TRANSLATION_PATH = Application.persistentDataPath + "/experimental.xml";

    private const int EMERGENCY_BACKUP_AMOUNT = 3;
    public bool saveInProgress;
    private const float SAVE_SAFETY_INTERVAL = 300f; //five minutes
    private const float EMERGENCY_BACKUP_INTERVAL = 900f;
    
    public SteamWrapper steamWrapper;

    private Profile()
    {
        steamWrapper = null;
        bool success = Steamworks.SteamAPI.Init();
        if (success)
        {
            if (SteamManager.Initialized)
            {
                Debug.Log("Steam API initialized");
                steamWrapper = new SteamWrapper();
            }
            else
            {
                Debug.Log("Failed To Initialize Steam API");
            }
        }
        else
        {
            Debug.Log("Failed To Load Steam API");
        }
        
        lastSaveBackupTime = Time.realtimeSinceStartup;
        restoreBackup = false;
        PerformLoad();
    }

    public void PerformLoad()
    {
        // Reset runs first so settings and every session slot exist for Load to fill in.
        Reset();
        
        // Load also returns false when no save file exists; then makeBackup copies nothing and
        // only the reset and backup check take effect.
        if (!Load())
        {
            Debug.Log("Failed to load save file properly");
            this.makeBackup();
            // Resetting again discards whatever the failed load had already read into settings or
            // sessions.
            this.Reset();
            if (File.Exists(emergencyBackupString(0)))
            {
                Debug.Log("Offering to restore backup");
                restoreBackup = true;
            }
        }
    }

    //makes a backup of the save file, only called when the save file could not be loaded normally
    private void makeBackup()
    {
        if (hasSaveFile())
        {
            int num = 1;
            string ext = ".bak";
            // Picks the first unused numbered name, e.g. session.sav1.bak then session.sav2.bak,
            // so earlier unreadable copies are not overwritten.
            while (File.Exists(SAVE_FILE_PATH+num.ToString()+ext))
            {
                num++;
            }
            File.Copy(SAVE_FILE_PATH, SAVE_FILE_PATH + num.ToString() + ext, true);
        }
    }

    private string emergencyBackupString(int idx)
    {
        string ext = ".bkp";
        // Slot 0 is ".bkp" and slots 1 and up are ".bk1", ".bk2" and so on.
        if (idx != 0)
        {
            ext = ".bk"+idx.ToString();
        }
        return SAVE_FILE_PATH + ext;
    }
    
    private void makeEmergencyBackup()
    {
        // Shifts from the oldest slot down so nothing is overwritten before being copied: .bk2 to
        // .bk3, .bk1 to .bk2, .bkp to .bk1, then the live save becomes .bkp, keeping four
        // generations.
        for (int i = EMERGENCY_BACKUP_AMOUNT - 1; i >= 0; i--)
        {
            if (File.Exists(emergencyBackupString(i)))
            {
                File.Copy(emergencyBackupString(i), emergencyBackupString(i + 1), true);
            }
        }
        File.Copy(SAVE_FILE_PATH, emergencyBackupString(0), true);
        lastSaveBackupTime = Time.realtimeSinceStartup;
    }

    public void RestoreEmergencyBackup()
    {
        File.Copy(emergencyBackupString(0), SAVE_FILE_PATH, true);
        restoreBackup = false;
    }
    
    private void initBaseData()
    {
        settings = new Settings();
    }

    public void Reset() {
        initBaseData();
        refreshSessions();
    }

    public void PrepareNewSession(int index, bool skipGeneration, GameSession.SessionSettings settings)
    {
        sessions[index] = new GameSession();
        sessions[index].init(skipGeneration, settings);
        SetSession(index);
    }

    public void SetSession(int index)
    {
        Debug.Log("setting active session to "+index);
        activeSession = sessions[index];
    }

    private void refreshSessions()
    {
        sessions = new GameSession[MAX_SESSIONS];
        for (int i = 0; i < sessions.Length; ++i)
        {
            sessions[i] = new GameSession();
            sessions[i].init(false, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
        }
    }

    public bool CanSave(){
        // True only when more than SAVE_SAFETY_INTERVAL (300) seconds of real time have passed
        // since the last save.
        return Time.realtimeSinceStartup - this.lastSaveTime > SAVE_SAFETY_INTERVAL;
    }

    public void Save(bool force = false) {
        // saveInProgress guards against re-entry; SaveOnDesktop runs synchronously and clears it
        // on both success and failure.
        if (saveInProgress)
        {
            return;
        }
        
        if (!force && !this.CanSave())
        {
            return;
        }
        // The timestamp is set before writing, so a failed write still holds off the next unforced
        // save for the full interval.
        lastSaveTime = Time.realtimeSinceStartup;
        saveInProgress = true;
        LoadingIndicator.Show(TranslationHandler.Translate("saving"), 1.5f);
        SaveOnDesktop();
    }
    
    public bool Load()
    {
        return LoadDesktop();
    }

    private static bool hasSaveFile()
    {
        return File.Exists(GetFileSavePath());
    }

    public static string PreloadLanguage()
    {
        string result = "";
        result = PreloadLanguageDesktop();
        // An empty result, from no save file or a read error, falls back to preliminaryLanguage.
        return (result == "" ? preliminaryLanguage : result);
    }

    private static string PreloadLanguageXbox()
    {
        return "";
    }

    private static string PreloadLanguageDesktop()
    {
        string result = "";
        try
        {
            if (Profile.hasSaveFile())
            {
                Debug.Log("Has save file, trying to read it");
                using (BinaryReader reader = new BinaryReader(new FileStream(Profile.GetFileSavePath(), FileMode.Open)))
                {
                    result = Profile.LoadLanguageData(reader);
                }
                return result;
            }
        } catch(System.Exception e) {
            Debug.Log("Game language loading error!" + e.Message+"\n"+e.StackTrace);
            Debug.Log(e.Message);
        }
        
    
        return result;
    }
    
    private bool LoadDesktop()
    {
        try
        {
            if (Profile.hasSaveFile())
            {
                Debug.Log("Has save file, trying to read it");
                using (BinaryReader reader = new BinaryReader(new FileStream(Profile.GetFileSavePath(), FileMode.Open)))
                {
                    return LoadData(reader);
                }
            }
        } catch(System.Exception e) {
            Debug.Log("Game loading error!" + e.Message+"\n"+e.StackTrace);
            Debug.Log(e.Message);
        }
        return false;
    }
    
    
    private void SaveOnDesktop()
    {
        try
        {
            // The ".old" copy is best effort; a failure, such as having no save yet, is logged and
            // saving continues.
            File.Copy(Profile.GetFileSavePath(), Profile.GetFileSavePath() + ".old", true);
        }
        catch (Exception)
        {
            Debug.Log("Could not make file backup to path: " + Profile.GetFileSavePath() + ".old");
        }
        //also, every so often also save an emergency backup that is 15 minutes untouched
        if (Time.realtimeSinceStartup - this.lastSaveBackupTime > EMERGENCY_BACKUP_INTERVAL)
        {
            try
            {
                this.makeEmergencyBackup();
            }
            catch (Exception)
            {
                Debug.Log("Could not make a 15 minute backup to path: " + this.emergencyBackupString(0));
            }
        }
        try
        {
            // FileMode.Create truncates any existing save before writing; WriteGameData closes the
            // writer once it finishes.
            BinaryWriter writer = new BinaryWriter(new FileStream(Profile.GetFileSavePath(), FileMode.Create), Encoding.UTF8);
            this.WriteGameData(writer);
            saveInProgress = false;
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
            saveInProgress = false;
        }
    }

    public static string GetFileSavePath()
    {
        return Profile.SAVE_FILE_PATH;
    }

    public static void Quit()
    {
        // Forcing the save keeps the 300-second interval from blocking it before the application
        // exits.
        Profile.getInstance().Save(true);
        
        Application.Quit();
    }

    private void WriteGameData(BinaryWriter writer)
    {
        // The order here defines the file layout: version, startedFirstGame, language,
        // islandPurchaseTipShown, settings, then each session slot.
        writer.Write(Profile.CURRENT_SAVE_FILE_VERSION);

        writer.Write(startedFirstGame);
        writer.Write(TranslationHandler.getInstance().language);
        writer.Write(islandPurchaseTipShown);
        
        //settings
        settings.Save(writer);

        for (int i = 0; i < sessions.Length; i++) {
            sessions[i].Save(writer);
        }

        writer.Close();
    }

    private static string LoadLanguageData(BinaryReader reader)
    {
        int loadedSaveVer = reader.ReadInt32();
        // Version 0 files have no startedFirstGame flag, so the boolean is skipped only for newer
        // files before the language string is read.
        if (loadedSaveVer != 0)
        {
            reader.ReadBoolean();
        }
        string lang = reader.ReadString();
        reader.Close();
        return lang;
    }
    
    
    private bool LoadData(BinaryReader reader)
    {
        loadedSaveVer = reader.ReadInt32();
        // A version 0 file lacks the flag, so a player loading one is treated as having already
        // started a game.
        if (loadedSaveVer == 0)
        {
            this.startedFirstGame = true;
        }
        else
        {
            this.startedFirstGame = reader.ReadBoolean();
        }
        string language = reader.ReadString();

        // islandPurchaseTipShown exists only from version 2 (EXTRA_TUTORIAL_SETTINGS_ADDED) on;
        // older files default it to false.
        if (loadedSaveVer < Version.EXTRA_TUTORIAL_SETTINGS_ADDED)
        {
            this.islandPurchaseTipShown = false;
        }
        else
        {
            this.islandPurchaseTipShown = reader.ReadBoolean();
        }
        
        //settings
        settings.Load(reader, loadedSaveVer);
        
        for (int i = 0; i < sessions.Length; i++) {
            sessions[i].Load(reader, loadedSaveVer);
        }

        // Language priority is preliminaryLanguage, then the saved value, then "en"; an
        // experimental translation file overrides all of these by setting "en" with that file's
        // path.
        if (string.IsNullOrEmpty(language))
        {
            language = "en";
        }
        if (!string.IsNullOrEmpty(Profile.preliminaryLanguage))
        {
            language = Profile.preliminaryLanguage;
            Profile.preliminaryLanguage = "";
        }
        if (File.Exists(EXPERIMENTAL_TRANSLATION_PATH))
        {
            Debug.Log("Setting experimental file");
            TranslationHandler.getInstance().SetLanguage("en", EXPERIMENTAL_TRANSLATION_PATH);
        }
        else
        {
            Debug.Log("Experimental translation file " + EXPERIMENTAL_TRANSLATION_PATH + " not found, loading default one");
            TranslationHandler.getInstance().SetLanguage(language);
        }

        reader.Close();
        return true;
    }

    public void Unmount()
    {
    }
    
    private bool LoadXBox()
    {
        return false;
    }

    private bool LoadSwitch()
    {
        return false;
    }

}
