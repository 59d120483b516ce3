/*
 * Switches between the main menu and game scenes, raising an EarlyCleanupEvent and fading music
 * before each load. ActivateLastGameScene resumes the last active profile session, or else starts
 * a new session in the first free slot.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NorviVan
{
    public class SceneSwitcher : SingletonTemplate<SceneSwitcher>
    {
        String DEFAULT_GAME_SCENE = "SampleScene";

        public void TriggerCleanup()
        {
            ObserverEngine.SendEventG<EarlyCleanupEvent>(null, new EarlyCleanupEvent());
        }

        void SwitchScene(String name)
        {
            // Cleanup is sent first, while the current scene is still loaded.
            TriggerCleanup();
            MusicHandler.currentHandler.FadeOutMusic(0.5f);
            SceneManager.LoadScene(name);
        }

        public void SwitchMainMenu()
        {
            SwitchScene("MainMenu");
        }

        public void LoadGameScene(int sessionIndex)
        {
            ProfileData data = Profile.getInstance().data;
            data.SetSession(sessionIndex);

            GameSession session = data.activeSession;
            // An empty levelScene is replaced in the session itself, so the default sticks for
            // later loads.
            if (session.levelScene.Length == 0)
                session.levelScene = DEFAULT_GAME_SCENE;

            SwitchScene(session.levelScene);
        }

        public void ActivateLastGameScene()
        {
            ProfileData data = Profile.getInstance().data;
            var active = data.LastActiveSession();
            if (active == null)
            {
                var emptyIndex = -1;
                // The first slot that is null or marked empty becomes the new session; e.g. slots
                // [used, empty, null] pick index 1.
                for (int i = 0; i < data.sessions.Length; i++)
                    if(data.sessions[i] == null || data.sessions[i].empty)
                    {
                        emptyIndex = i;
                        break;
                    }

                if (emptyIndex < 0)
                {
                    Debug.LogWarning("No empty profile found, shouldn't happen");
                    // With all slots used it falls back to slot 0.
                    LoadGameScene(0);
                } else
                {
                    Debug.Log(string.Format("New session {0}", emptyIndex));
                    data.PrepareNewSession(emptyIndex, true);
                    LoadGameScene(emptyIndex);
                }
            }
            else
            {
                Debug.Log("Old session");
                LoadGameScene(data.lastActiveSession);
            }
        }

        protected override void OnApplicationQuit()
        {
            Debug.Log("OnApplicationQuit");
            // Quitting raises the same cleanup event as a scene switch.
            TriggerCleanup();
        }
    }
}
