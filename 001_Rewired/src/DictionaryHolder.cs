/*
 * Looks up clip lists set in the inspector by island type, using the first matching entry;
 * GetRandomClip returns null when nothing matches.
 */
using UnityEngine;

public class DictionaryHolder : MonoBehaviour {
	public LoopType[] AMBIENT_LOOPS;

	public bool HasLoop(IslandMapStruct.IslandType islandType) {
		for (int i = 0; i < AMBIENT_LOOPS.Length; i++) {
			if (AMBIENT_LOOPS[i].island == islandType)
				return true;
		}
		return false;
	}

	public AudioClip GetRandomClip(IslandMapStruct.IslandType islandType) {
		for (int i = 0; i < AMBIENT_LOOPS.Length; i++) {
			if (AMBIENT_LOOPS[i].island == islandType)
				return AMBIENT_LOOPS[i].clips[Random.Range(0, AMBIENT_LOOPS[i].clips.Length)];
		}
		return null;
	}

	[System.Serializable]
	public class LoopType {
		public IslandMapStruct.IslandType island;
		public AudioClip[] clips;
	}

}
