/*
 * Moves state between a GameSession and the live scene. Start loads the profile's active session
 * if it exists and is not empty, then sets Time.timeScale to 1. Loading places the ground player,
 * lets the boat restore itself, picks the control target and applies building states. Saving does
 * the reverse and replaces session.buildings with the state of every Building in the scene; both
 * directions find SceneControls on the GameObject named GameEngine.
 */
using System.Collections.Generic;

using UnityEngine;

namespace NorviVan
{
    public class GameSessionLoader : MonoBehaviour
    {
        private void LoadGameSession(GameSession session)
        {
            var sc = GameObject.Find("GameEngine").GetComponent<SceneControls>();
            // The Vector2 position becomes a Vector3 with z set to 0.
            sc.playerOnTheGround.transform.position = session.playerPos;
            sc.boat.LoadGameSession(session);

            switch (session.activeControl)
            {
                case GameSession.ActiveControl.Player: sc.CurrentControlTarget = SceneControls.ControlTarget.GroundPlayer; break;
                case GameSession.ActiveControl.Boat: sc.CurrentControlTarget = SceneControls.ControlTarget.Boat; break;
            }

            ApplyBuildState(session.buildings);
        }

        private void SaveBuildingToSession(GameSession session)
        {
            var buildings = FindObjectsOfType<Building>();
            var result = new List<BuildingState>();

            foreach (var building in buildings)
                result.Add(building.GetState());

            session.buildings = result.ToArray();
        }

        private void ApplyBuildState(BuildingState[] states)
        {
            var buildings = FindObjectsOfType<Building>();
            var buildingsById = new Dictionary<string, Building>();

            foreach(var building in buildings)
            {
                // Dictionary.Add throws on a repeated key, so the object ids of the buildings
                // found here must be distinct.
                buildingsById.Add(building.GetObjectId(), building);
            }

            // Static buildings are matched to existing scene objects by objectId; states with no
            // matching object are ignored.
            foreach(var state in states)
            {
                if (!state.dynamic)
                {
                    Building obj;
                    if (buildingsById.TryGetValue(state.objectId, out obj))
                        obj.ApplyState(state);
                }
            }

            BuildingSystem system = FindObjectOfType<BuildingSystem>();

            // This pass runs after the static one, so the newly spawned buildings are not in
            // buildingsById. Each dynamic state is spawned from the description named by
            // buildingId at its saved position; unknown ids are logged and skipped.
            foreach (var state in states)
            {
                if (state.dynamic)
                {
                    var bd = system.buildings.ItemById(state.buildingId);
                    if (bd != null)
                    {
                        var building = system.SpawnUnaligned(bd, state.position);
                        building.ApplyState(state);
                    }
                    else
                    {
                        Debug.LogWarning("building "+state.buildingId+" not recognized");
                    }
                }
            }
        }

        public void SaveToSession(GameSession session)
        {
            // Marking the session non-empty lets Start load it next time.
            session.empty = false;

            var sc = GameObject.Find("GameEngine").GetComponent<SceneControls>();
            // The Vector3 position is stored as a Vector2, so z is dropped.
            session.playerPos = sc.playerOnTheGround.transform.position;
            sc.boat.SaveToSession(session);

            switch (sc.CurrentControlTarget)
            {
                case SceneControls.ControlTarget.GroundPlayer: session.activeControl = GameSession.ActiveControl.Player; break;
                case SceneControls.ControlTarget.Boat: session.activeControl = GameSession.ActiveControl.Boat; break;
            }

            // Both static and dynamic buildings present in the scene are captured.
            SaveBuildingToSession(session);
        }

        void Start()
        {
            var session = Profile.getInstance().activeSession;

            if (session != null && !session.empty)
                LoadGameSession(session);

            // enable game
            Time.timeScale = 1;
        }

        public void SaveToActiveSession()
        {
            var session = Profile.getInstance().activeSession;
            if (session != null)
                SaveToSession(session);
        }
    }
}
