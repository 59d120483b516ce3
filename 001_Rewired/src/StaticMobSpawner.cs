/*
 * On Start, fills spots with mobs from the crew renderer by percentage rolls and keeps them in
 * spawnedMobs. Each mixed spot gets a pack animal when its roll is under animalChance, or else a
 * customer when the roll is under humanSpawnChance. Every spawn lowers its own chance by its
 * diminish value, and the human-only spots then roll against whatever human chance is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticMobSpawner : MonoBehaviour {

	public GameObject[] humanPositions;
	public GameObject[] packAnimalOrHumanPositions;
	public int humanSpawnChance = 100;
	public int humanChanceDiminish = 10;
	public int animalChance = 80;
	public int animalChanceDiminish = 20;
	public List<GameObject> spawnedMobs = new List<GameObject>();

	// Use this for initialization
	void Start () {
		for (int i = 0 ; i < packAnimalOrHumanPositions.Length; i++) {
			int roll = Random.Range(0,100);

			bool spawnedAnimal = false;
			// With the defaults of 80 and 20, the animal chances go 80, 60, 40, 20, 0, so at most
			// four animals appear.
			if (roll < animalChance) {
				GameObject obj = LocalMapScene.instance.crewRenderer.CreatePackAnimal(packAnimalOrHumanPositions[i].transform.position);
				spawnedMobs.Add(obj);
				// About half the animals are mirrored horizontally.
				if (Random.Range(0, 2) == 0) {
					obj.transform.localScale = Vector3.one;
				} else {
					obj.transform.localScale = new Vector3(-1f, 1f);
				}
				spawnedAnimal = true;
				animalChance -= animalChanceDiminish;
			} else if (roll < humanSpawnChance && !spawnedAnimal) {
				spawnedMobs.Add(LocalMapScene.instance.crewRenderer.CreateCustomer(null, packAnimalOrHumanPositions[i].transform.position, null));
				humanSpawnChance -= humanChanceDiminish;
			}
		}

		for (int i = 0 ; i < humanPositions.Length; i++) {
			// Both loops share humanSpawnChance; with the defaults of 100 and 10, at most ten
			// humans appear.
			if (Random.Range(0,100) < humanSpawnChance) {
				spawnedMobs.Add(LocalMapScene.instance.crewRenderer.CreateCustomer(null, humanPositions[i].transform.position, null));
				humanSpawnChance -= humanChanceDiminish;
			}
		}
	}
}
