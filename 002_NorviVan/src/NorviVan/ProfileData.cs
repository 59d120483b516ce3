/*
 * Holds the player profile: language, settings, a fixed number of game session slots and which
 * slot is active. It saves and loads them as one binary stream that starts with a version int. The
 * write order must match the read order exactly.
 */
using System;
using System.IO;

namespace NorviVan
{
    public class ProfileData
    {
        public struct Version
        {
            public const int BASE = 0;
            public const int V1 = 1;
            public const int V2 = 1;
            public const int V3 = 3;
            public const int V4 = 4;
            public const int V5 = 5;
            public const int V6 = 6;
            public const int V7 = 7;
            public const int V8 = 8;
            public const int V9 = 9;
            public const int V10 = 10;
            public const int V11 = 11;
            public const int V12 = 12;
            public const int V13 = 13;
            public const int V14 = 14;
            public const int V15 = 15;
        }

        /// <summary>
        /// Read only when the array is built in RefreshSessions, so changing it later does not
        /// resize the sessions array.
        /// </summary>
        public int MAX_SESSIONS = 3;
        public const string DEFAULT_LANGUAGE = "en";
        public const int CURRENT_SAVE_FILE_VERSION = ProfileData.Version.V15;
        /// <summary>
        /// -1 means no session has been chosen yet.
        /// </summary>
        public int lastActiveSession = -1;
        public bool startedFirstGame;
        public string langString = DEFAULT_LANGUAGE;
        public Settings settings;

        private int loadedSaveVer;

        public GameSession[] sessions;
        public GameSession activeSession;

        public ProfileData()
        {
            Reset();
        }

        void initBaseData()
        {
            settings = new Settings();
        }

        public void Reset()
        {
            initBaseData();

            RefreshSessions();
        }

        public void ClearSession(int index)
        {
            sessions[index] = new GameSession();
        }

        public void PrepareNewSession(int index, bool skipGeneration)
        {
            ClearSession(index);
            SetSession(index);
        }

        public void SetSession(int index)
        {
            UnityEngine.Debug.Log("setting active session to " + index);
            activeSession = sessions[index];
            lastActiveSession = index;
        }

        public GameSession LastActiveSession()
        {
            if (lastActiveSession == -1) return null;
            // A slot that holds an empty session also counts as having no last session.
            if (sessions[lastActiveSession].empty) return null;
            return sessions[lastActiveSession];
        }

        void RefreshSessions()
        {
            sessions = new GameSession[MAX_SESSIONS];
            for (int i = 0; i < sessions.Length; i++)
            {
                sessions[i] = new GameSession();
            }
        }

        public void WriteGameData(BinaryWriter writer)
        {
            // Fields follow in this order: version, startedFirstGame, language, settings,
            // lastActiveSession, then each session slot in index order.
            writer.Write(CURRENT_SAVE_FILE_VERSION);
            
            writer.Write(startedFirstGame);
            writer.Write(langString);
            settings.Save(writer);

            writer.Write(lastActiveSession);
            for (int i = 0; i < sessions.Length; i++)
            {
                sessions[i].Save(writer);
            }
        }

        /// <summary>
        /// Reads only the header far enough to get the language, skipping the started flag when the
        /// version is above 0. It then closes the reader, so the caller cannot read on from the
        /// same reader.
        /// </summary>
        public static string LoadLanguageData(BinaryReader reader) {
            int loadedSaveVer = reader.ReadInt32();
            if (loadedSaveVer > 0) {
                bool startedFirstGame = reader.ReadBoolean();
            }
            string langString = reader.ReadString();
            reader.Close();
            return langString;
        }

        public bool LoadData(BinaryReader reader)
        {
            loadedSaveVer = reader.ReadInt32();
            // A file from a newer version is rejected before anything else is read, and the
            // profile keeps its current values.
            if (loadedSaveVer > CURRENT_SAVE_FILE_VERSION) return false;

            // Version 0 files have no started flag stored, so they are treated as already started.
            if (loadedSaveVer <= ProfileData.Version.BASE) {
                startedFirstGame = true;
            } else {
                startedFirstGame = reader.ReadBoolean();
            }
            langString = reader.ReadString();
            settings.Load(reader, loadedSaveVer);

            lastActiveSession = reader.ReadInt32();
            // An index outside the slots, such as 5 with 3 slots, falls back to -1 instead of
            // failing later in LastActiveSession.
            if (lastActiveSession < 0 || lastActiveSession >= sessions.Length) {
                lastActiveSession = -1;
            }

            // Exactly sessions.Length sessions are read, so the slot count must equal the count
            // used when the file was written.
            for (int i = 0; i < sessions.Length; i++)
            {
                sessions[i].Load(reader, loadedSaveVer);
            }

            if (string.IsNullOrEmpty(langString)) {
                langString = DEFAULT_LANGUAGE;
            }

            return true;
        }
    }
}
