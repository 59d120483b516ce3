/*
 * Holds the single game profile, created lazily by getInstance, which loads the save file at once
 * and resets the data if loading fails. Saving is rate-limited. Before writing, it copies the
 * current file to .old and, every 15 minutes, rotates a set of emergency backups. The save file
 * also carries the chosen language, which PreloadLanguage can read before a full load and LoadData
 * applies through TranslationHandler.
 */
using System;
using System.IO;
using UnityEngine;
using NorviVan;

public class Profile {

    private static Profile profileInstance;
    public static string preliminaryLanguage = "";

    private const bool ON_DIRECT_SCENE_LOAD0 = false;

    // внутренние данные
    public bool justLaunched = true; // используется чтобы видеть если игра только что была загружена
    public ProfileData data;
    public bool restoreBackup;

    // безопасность данных
    public float lastSaveTime = -100.0f; // последний раз сохранялись
    /// <summary>
    /// Real time of the last emergency backup. It starts at construction, so the first one comes
    /// after 900 s.
    /// </summary>
    float lastSaveBackupTime;
    const int EMERGENCY_BACKUP_AMOUNT = 3; // user-backups
    public bool saveInProgress = false;
    const float SAVE_SAFETY_INTERVAL = 300.0f;
    const float EMERGENCY_BACKUP_INTERVAL = 900.0f;

    public static readonly string SAVE_FILE_NAME = "session";
    public static readonly string SAVE_FILE_PATH = Application.persistentDataPath + "/" + SAVE_FILE_NAME + ".sav";
    public static readonly string EXPERIMENTAL_TRANSLATION_PATH = Application.persistentDataPath + "/experimental.xml";

    /// <summary>
    /// Creates and stores an empty GameSession when none exists, so callers never get null.
    /// </summary>
    public GameSession activeSession {
        get {
            var session = data.activeSession;
            if (session == null) {
                data.activeSession = new GameSession();
                return  data.activeSession;
            }
            return session;
        }
    }
  

    // метод доступа к игровому сейву
    public static Profile getInstance() {
        // The first call constructs the profile, which also loads the save file.
        if (profileInstance == null) {
            profileInstance = new Profile();
        }
        return profileInstance;
    }

    public static ProfileData GetData() {
        return getInstance().data;
    }

    public static GameSession GetSession() {
        return getInstance().activeSession;
    }

    // конструктор
    private Profile() {
        data = new ProfileData();

        lastSaveBackupTime = Time.realtimeSinceStartup;
        restoreBackup = false;
        PerformLoad();
    }
    public void PerformLoad() {
        // попробовать загрузить, если не получилось - сбросить данные
        if (!Load()) {
            // бэкап сохранения

            Debug.Log("Failed to load save file properly");
            // The unreadable save is copied aside before Reset replaces the data in memory.
            // restoreBackup then tells the caller that a .bkp backup exists to offer.
            makeBackup();
            Reset();
            if (File.Exists(emergencyBackupString(0))) {
                Debug.Log("Offering to restore backup");
                restoreBackup = true;
            }
        }
    }
    void makeBackup() {
        if (hasSaveFile()) {
            // Numbering starts at 1 and skips taken names: with session.sav1.bak present, the copy
            // goes to session.sav2.bak.
            int idx = 1;
            string extension = ".bak"; 
            while (File.Exists(SAVE_FILE_PATH + idx + extension)) idx++;
            File.Copy(SAVE_FILE_PATH, SAVE_FILE_PATH + idx + extension, true);
        }
    }
    string emergencyBackupString(int idx) {
        // Index 0 gives session.sav.bkp, and index n gives session.sav.bkn, so 2 gives
        // session.sav.bk2.
        string extension = idx == 0 ? ".bkp" : (".bk" + idx);
        return SAVE_FILE_PATH + extension;
    }
    void makeEmergencyBackup() {
        // Shifts the oldest first so nothing is overwritten before it is copied: bk2 to bk3, bk1
        // to bk2, bkp to bk1, then the save becomes bkp. This leaves up to four files.
        for (int i = 2; i >= 0; i--) {
            if (File.Exists(emergencyBackupString(i))) {
                File.Copy(emergencyBackupString(i), emergencyBackupString(i+1), true);
            }
        }
        File.Copy(SAVE_FILE_PATH, emergencyBackupString(0), true);

        lastSaveBackupTime = Time.realtimeSinceStartup;
    }

    public void RestoreEmergencyBackup() {
        // Only replaces the file; the data in memory stays unchanged until a later load.
        File.Copy(emergencyBackupString(0), SAVE_FILE_PATH, true);
        restoreBackup = false;
    }

    // сбросить все данные (для начала новой игры)
    public void Reset() {
        data.Reset();
    }

    public void PrepareNewSession(int index, bool skipGeneration) {
        data.PrepareNewSession(index, skipGeneration);
    }

    public bool CanSave() {
        // True when more than 300 s of real time have passed since lastSaveTime.
        return (Time.realtimeSinceStartup - lastSaveTime) > SAVE_SAFETY_INTERVAL;
    }

    public void Save(bool force = false) {

        // saveInProgress blocks re-entry. SaveOnDesktop clears it whether the write succeeds or
        // throws.
        if (saveInProgress) {
            return;
        }
        if (!force && !CanSave()) {
            return; // сохранения не чаще раза в 5 минут
        }
        lastSaveTime = Time.realtimeSinceStartup; // update save time
        saveInProgress = true;
        SaveOnDesktop();
    }

    public bool Load() {
        Debug.Log("loading profile");
        return LoadDesktop();
    }

    static bool hasSaveFile() {
        return File.Exists(GetFileSavePath());
    }

    /// <summary>
    /// Reads only the language from the save file. When nothing is read, it falls back to
    /// preliminaryLanguage.
    /// </summary>
    public static string PreloadLanguage() {
        string result = "";
        result = PreloadLanguageDesktop();
        if (result == "") {
            return preliminaryLanguage;
        }
        return result;
    }

    static string PreloadLanguageXbox() {
        return "";
    }
    static string PreloadLanguageDesktop() {
        string result = "";

        try {
            if (hasSaveFile()) {
                Debug.Log("Has save file, trying to read it");
                using (BinaryReader reader = new BinaryReader(new FileStream(GetFileSavePath(), FileMode.Open))) {
                    result = ProfileData.LoadLanguageData(reader);
                }
            }
        } catch (Exception e) {
            Debug.Log("Game language loading error!" + e.Message + "\n" + e.StackTrace);
            Debug.Log(e.Message);
        }
        return result;
    }
    /// <summary>
    /// Returns false when there is no save file or reading throws, which sends PerformLoad down the
    /// reset path.
    /// </summary>
    bool LoadDesktop() {

        try {
            if (hasSaveFile()) {
                Debug.Log("Has save file, trying to read it");
                using (BinaryReader reader = new BinaryReader(new FileStream(GetFileSavePath(), FileMode.Open))) {
                    return LoadData(reader);
                }
            }
        } catch (Exception e) {
            Debug.Log("Game loading error!" + e.Message + "\n" + e.StackTrace);
            Debug.Log(e.Message);
        }
        return false;
    }

    void SaveOnDesktop() {
        // background savefile per default
        try {
            // This copy fails when no save exists yet; the error is logged and the save goes on.
            File.Copy(GetFileSavePath(), GetFileSavePath() + ".old", true);
        } catch (Exception e) {
            Debug.Log("Could not make file backup to path: " + GetFileSavePath() + ".old");
        }

        if (Time.realtimeSinceStartup - lastSaveBackupTime > EMERGENCY_BACKUP_INTERVAL) {
            try {
                makeEmergencyBackup();
            } catch (Exception e) {
                Debug.Log("Could not make a 15 minute backup to path: " + emergencyBackupString(0));
            }

        }




        //save content
        try {
            // FileMode.Create truncates the existing file. The writer is closed inside
            // WriteGameData.
            BinaryWriter writer = new BinaryWriter(new FileStream(GetFileSavePath(), FileMode.Create), System.Text.Encoding.UTF8);
            WriteGameData(writer);
            saveInProgress = false;
        } catch (Exception e) {
            Debug.Log(e);
            saveInProgress = false;
        }
    }

    public static string GetFileSavePath() {
        return SAVE_FILE_PATH;
    }

    /// <summary>
    /// Forces a save past the 300 s limit before quitting.
    /// </summary>
    public static void Quit() {
        getInstance().Save(true);
        Application.Quit();
    }

    void WriteGameData(BinaryWriter writer) {
        // Stores the current language so the next PreloadLanguage or load picks it up.
        data.langString = TranslationHandler.getInstance().language;
        data.WriteGameData(writer);
        writer.Close();
    }


    bool LoadData(BinaryReader reader) {
        // On failure, the reader is closed and no language is applied.
        if (!data.LoadData(reader)) {
            reader.Close();
            return false;
        }
        reader.Close();
        // A file named experimental.xml in persistentDataPath overrides the saved language and is
        // loaded as "en".
        if (File.Exists(EXPERIMENTAL_TRANSLATION_PATH)) {
            Debug.Log("Setting experimental file");
            TranslationHandler.getInstance().SetLanguage("en", EXPERIMENTAL_TRANSLATION_PATH);
        } else {
            Debug.Log("Experimental translation file " + EXPERIMENTAL_TRANSLATION_PATH + " not found, loading default one");
            TranslationHandler.getInstance().SetLanguage(data.langString);
        }
        reader.Close();
        return true;
    }

    public void Unmount() {
    }


    bool LoadXBox() {
        return false;
    }

    bool LoadSwitch() {
        return false;
    }
}
