/*
 * Moves the island holding the fish god tile rightward across the map by 10 units per day, driven
 * by the FEED_THE_MONSTER major goal. Before the goal triggers, the island advances only while its
 * x is below 80% of the map width scaled by goal progress. After it triggers, the island keeps
 * moving until it is 50 units past the map width. Nothing moves while stopMovement is set, and
 * Load derives that flag from the saved base position instead of storing it.
 */
using UnityEngine;

public class FishGodTileStruct : IslandTileStruct {
    public new const string buildingType = HUGE_FISH_IDENTIFICATOR;
    Vector2 basePos;
    public bool stopMovement;

    public override void NewDay(int dayNum) {
        if (stopMovement == false) {
            GameSession activeSession = Profile.getInstance().activeSession;
            FeedTheMonsterCondition condObj = activeSession.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER) as FeedTheMonsterCondition;
            if (condObj != null) {
                IslandMapStruct fishGodStruct = activeSession.currentMap.islands[islandId];
                if (condObj.triggered) {
                    if (fishGodStruct.mapPos.x < activeSession.currentMap.GetMapW() + 50) {
                        fishGodStruct.mapPos = new Vector2(fishGodStruct.mapPos.x + 10, fishGodStruct.mapPos.y);
                    }
                } else {
                    // As more goals are reached, it comes closer to the main island, but never quite there.
					if (fishGodStruct.mapPos.x < (activeSession.currentMap.GetMapW() * 0.8f) * ((float)condObj.progress / condObj.targetProgress)) {
                        fishGodStruct.mapPos = new Vector2(fishGodStruct.mapPos.x + 10, fishGodStruct.mapPos.y);
                    }
                }
            }
        }
    }

    public FishGodTileStruct () : base() {

    }

    public FishGodTileStruct (string _buildingType, int _buildingLevel, int _islandId, Vector2 _basePos) : base(_buildingType, _buildingLevel, _islandId, 0) {
        basePos = _basePos;
        stopMovement = false;
    }

    public override void Load (System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        if (saveVer >= 15) {
            basePos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            if (basePos.x < 1 && basePos.y < 1) {
                stopMovement = true;
            } else {
                stopMovement = false;
            }
        } else {
            basePos = new Vector2(0, 0);
            stopMovement = true;
        }
    }

    public override void Save (System.IO.BinaryWriter writer) {
        base.Save(writer);
        writer.Write(basePos.x);
        writer.Write(basePos.y);
    }
}
