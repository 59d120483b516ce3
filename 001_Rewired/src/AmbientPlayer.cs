/*
 * Plays one looping background clip plus randomly spaced one-shot ambient clips through the shared
 * MusicHandler. It keeps both channel numbers so they can be faded out later, or cut instantly
 * whenever a scene unloads.
 */
using UnityEngine;

public class AmbientPlayer : MonoBehaviour {
	public static AmbientPlayer instance;
	int channel = -1;
	int ambientChannel = -1;
	public AudioClip[] randomizedAmbientClips;
	bool initialized = false;

	void Awake() {
		if (instance == null) {
			instance = this;
		}
		UnityEngine.SceneManagement.SceneManager.sceneUnloaded += DisableAmbient;
	}

	public void SetLooping(AudioClip clip) {
		// Plays at volume 0.15 with a 0.25 s fade-in. The channel is -1 when sound is off, and
		// FadeOutSounds skips -1.
		channel = MusicHandler.currentHandler.PlayAudio(clip, 1f, 1f, 0.15f, true, true, false, true, 0.25f);
	}

	public void InitAmbient(AudioClip[] _randomizedAmbientClips) {
		randomizedAmbientClips = _randomizedAmbientClips;
		initialized = true;
	}

	float waitTime;

	void Update() {
		if (initialized)
			if ((waitTime -= Time.deltaTime) < 0) {
				int index = Random.Range(0, randomizedAmbientClips.Length);
				ambientChannel = MusicHandler.currentHandler.PlayAudio(randomizedAmbientClips[index], 0.95f, 1f, 0.2f, true, false, false, false, 0.1f);
				// Adding instead of assigning keeps the frame's overshoot. For example, a 2 s clip
				// schedules the next pick 3 to 9 s later.
				waitTime += Random.Range(1.5f, 4.5f) * randomizedAmbientClips[index].length;
			}
	}

	public void DisableAmbient<Scene>(Scene scene) {
		FadeOutSounds(true);
	}

	public void FadeOutSounds(bool instant = false) {
		if (channel != -1) {
			MusicHandler.currentHandler.StopChannel(channel, instant ? 0f : 0.25f);
		}
		if (ambientChannel != -1) {
			MusicHandler.currentHandler.StopChannel(ambientChannel, instant ? 0f : 0.25f);
		}
	}
}
