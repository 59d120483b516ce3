/*
 * Keeps a small set of pooled random map events around the ship. EvaluateSpawnNecessity should be
 * called every frame. Every SPAWN_CHECK_TIME seconds it calls SpawnAround to top the set up, and
 * it makes events that drifted too far from the ship disappear. Each event receives RemoveRequest
 * as its removal callback. The callback drops the event from spawnedObjectsRemaining and returns
 * it to IxnenexPoolManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class EventFactory : MonoBehaviour {
    private Vector3 lastSpawnSpot;
    public GameObject stormEventPrefab;
    public GameObject[] windEventPrefabs;
    public GameObject[] resourceEventPrefabs;
    public GameObject[] scrapEventPrefabs;

    List<GameObject> spawnedObjectsRemaining = new List<GameObject>();
    private const int SPAWNED_OBJECT_TRESHOLD = 3;
    /// <summary>
    /// Starts equal to SPAWN_CHECK_TIME, so the first EvaluateSpawnNecessity call acts at once
    /// instead of waiting 1.5 seconds.
    /// </summary>
    private float lastSpawnCheckTime = 1.5f;
    private const float SPAWN_CHECK_TIME = 1.5f;
    private const float ALLOWED_EVENT_DISTANCE = 396f;

    public void SpawnAround(MapWindow window, Vector2 position, int amount) {
        // Splits the circle into amount sectors using integer division. With amount 4 the sectors
        // are 90 degrees apart, randomStart lies in [-45, 0) and each angle gets up to ±22.5
        // degrees of jitter.
        float totalSpawnAngle = 360 / amount;
        float pieceAngle = totalSpawnAngle / 2;
        float pieceRange = totalSpawnAngle / 2;
        float randomStart = Random.Range(-pieceRange, 0);

        for (int i = 0; i < amount; i++) {

            float angle = (randomStart + (pieceAngle * i) + (pieceRange * i)) - 1 + Random.Range(-pieceRange / 2, pieceRange / 2);
            float offsetFactor = Random.Range(132f, 264f);
            // Sin drives x and Cos drives y, so angle 0 points up (+y) and angles run clockwise.
            // The spawn sits 132 to 264 units from position.
            float spawnX = position.x + (offsetFactor * Mathf.Sin(angle * Mathf.Deg2Rad));
            float spawnY = position.y + (offsetFactor * Mathf.Cos(angle * Mathf.Deg2Rad));
            GameMap map = Profile.getInstance().activeSession.currentMap;
            // Spots within 48 units of a map edge are skipped rather than moved, so fewer than
            // amount events may appear.
            if ((spawnX >= 48f) && (spawnY >= 48f) &&
            (spawnX < map.GetMapW() - 48) && (spawnY < map.GetMapH() - 48)) {


                GameObject spawned = null;
                // Integer Random.Range excludes 4, giving 0 to 3. The value 3 falls to default
                // (wind), so each of the four kinds has a one-in-four chance.
                switch (Random.Range(0, 4)) {
                    
                    case 0:
                        spawned = IxnenexPoolManager.Create(stormEventPrefab, Vector3.zero, Quaternion.identity);
                        spawned.GetComponent<StormEvent>().Init(window, RemoveRequest);
                        break;
                    case 1:
                        spawned = IxnenexPoolManager.Create(resourceEventPrefabs[Random.Range(0, resourceEventPrefabs.Length)], Vector3.zero, Quaternion.identity);
                        spawned.GetComponent<ResourceGatherEvent>().Init(window, RemoveRequest);
                        break;
                    case 2:
                         spawned = IxnenexPoolManager.Create(scrapEventPrefabs[Random.Range(0, scrapEventPrefabs.Length)], Vector3.zero, Quaternion.identity);
                        spawned.GetComponent<ResourceGatherEvent>().Init(window, RemoveRequest);
                        break;
                    default:
                        spawned = IxnenexPoolManager.Create(windEventPrefabs[Random.Range(0, windEventPrefabs.Length)], Vector3.zero, Quaternion.identity);
                        spawned.GetComponent<WindEvent>().Init(window, RemoveRequest);
                        break;
                }
                spawned.transform.SetParent(this.transform);
                spawned.transform.localScale = Vector3.one;
                spawned.GetComponent<RectTransform>().anchoredPosition = new Vector2(spawnX, spawnY);
                
                spawnedObjectsRemaining.Add(spawned);
            }

        }
    }

    public void RemoveRequest(MapRandomEvent mapEvent) {
        spawnedObjectsRemaining.Remove(mapEvent.gameObject);
        IxnenexPoolManager.Return(mapEvent.gameObject);
    }

    public void EvaluateSpawnNecessity(MapWindow window, RectTransform ship) {
        if (lastSpawnCheckTime >= SPAWN_CHECK_TIME) {
            if (spawnedObjectsRemaining.Count < SPAWNED_OBJECT_TRESHOLD) {
                // Asks for one more than the shortfall: with 1 event left, 3 - 1 + 1 = 3 spawn
                // attempts.
                SpawnAround(window, ship.anchoredPosition, (SPAWNED_OBJECT_TRESHOLD - spawnedObjectsRemaining.Count) + 1);
            }
            // Walks backwards so RemoveAt does not shift unvisited entries. New spawns lie at most
            // 264 units from the ship, inside the 396 limit, so they survive this pass.
            for (int i = spawnedObjectsRemaining.Count - 1; i >= 0; i--) {
                if (Vector2.Distance(spawnedObjectsRemaining[i].GetComponent<RectTransform>().anchoredPosition, ship.anchoredPosition) > ALLOWED_EVENT_DISTANCE) {
                    Debug.Log("Making spawned object disappear due to distance " + Vector2.Distance(spawnedObjectsRemaining[i].GetComponent<RectTransform>().anchoredPosition, ship.anchoredPosition));
                    spawnedObjectsRemaining[i].GetComponent<MapRandomEvent>().Disappear();
                    spawnedObjectsRemaining.RemoveAt(i);
                }
            }
            lastSpawnCheckTime = 0;
        } else {
            lastSpawnCheckTime += Time.deltaTime;
        }
    }

    public void OnDestroy() {

    }

    public void RequestRemoval() {

    }


}
