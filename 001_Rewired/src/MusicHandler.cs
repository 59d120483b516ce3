/*
 * Central audio player that survives scene loads; the first instance keeps itself and later ones
 * destroy themselves. Effects play on a fixed pool of AudioSources taken from the "SoundPlayer"
 * child. PlayAudio returns a pool index as a channel, which callers later pass to StopChannel.
 * Each channel and the music keep a record of their requested base volume, so ReadjustMusicSounds
 * can rescale everything when the settings behind activeInterface change. Connect must set
 * activeInterface before PlayAudio or PlayMusic, since both query it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MusicHandler : MonoBehaviour {
	public MusicInterface activeInterface;
	public static MusicHandler currentHandler;

	public AudioSource musicSource;
	[HideInInspector]
	public AudioSource[] sfxSource;
	/// <summary>
	/// Parallel to sfxSource by index; each record holds the volume requested before the settings
	/// volume is applied.
	/// </summary>
	private List<InternalAudioRecord> internalRecordData;

	public class InternalAudioRecord {
		public float baseVolume, baseSetting;
		public AudioClip clip;
		public InternalAudioRecord() {
			baseVolume = 0f;
			baseSetting = 0f;
			clip = null;
		}
	}

	private InternalAudioRecord musicData;

	public void PlayRandomizedAudio(AudioClip[] clips, float lowPitchRange = 1f, float highPitchRange = 1f, float volume = 1f) {
		if (clips.Length != 0)
			PlayAudio(clips[Random.Range(0, clips.Length)], lowPitchRange, highPitchRange, volume);
		else {
			Debug.Log("Audio not found");
		}
	}

	public void StopChannel(int channel, float fadeTime = 0.1f) {
		// Out-of-range channels, including the -1 returned when nothing played, are ignored.
		if (channel < sfxSource.Length && channel >= 0) {
			if (fadeTime < 0.01f) {
				sfxSource[channel].Stop();
			} else {
				sfxSource[channel].DOFade(0.0f, fadeTime).OnComplete(() => {
					sfxSource[channel].Stop();
				});
			}
		}
	}

	public int PlayAudio(AudioClip clip, float lowPitchRange = 1f, float highPitchRange = 1f, float volume = 1f, bool restart = true, bool looping = false, bool duplicateSound = false, bool fadeIn = false, float fadeTime = 0.1f) {

		if (!activeInterface.isSoundOn())
			return -1;

		float randomPitch = Random.Range(lowPitchRange, highPitchRange);

		int resultIndex = 0;
		// With restart and duplicateSound both false, a clip already playing on any channel is not
		// started again, and -1 is returned.
		if (!restart && !duplicateSound) {
			for (int i = 0; i < sfxSource.Length; i++) {
				if (sfxSource[i].clip == clip && sfxSource[i].isPlaying) {
					resultIndex = -1;
					break;
				}
			}
		}

		if (resultIndex != -1) {
			for (int i = 0; i < sfxSource.Length; i++) {
				if (internalRecordData.Count <= i) {
					internalRecordData.Add(new InternalAudioRecord());
				}
				// Takes the first idle channel, or, without duplicateSound, one already playing
				// this clip. If none qualifies, resultIndex stays 0 and channel 0 is taken over.
				if (!sfxSource[i].isPlaying || (sfxSource[i].clip == clip && !duplicateSound)) {
					resultIndex = i;
					break;
				}
			}
			// Completing pending tweens with callbacks lets a fade-out started by StopChannel run
			// its Stop now, instead of stopping the new sound later.
			sfxSource[resultIndex].DOComplete(true);

			sfxSource[resultIndex].pitch = randomPitch;
			if (fadeIn) {
				sfxSource[resultIndex].volume = 0;
				sfxSource[resultIndex].DOFade(Random.Range(0.9f, 1f) * volume * activeInterface.getSoundVolume(), fadeTime);
			} else {
				// Final volume is 0.9 to 1 times the request times the settings volume. For
				// example, a request of 0.2 at setting 0.5 gives 0.09 to 0.1.
				sfxSource[resultIndex].volume = Random.Range(0.9f, 1f) * volume * activeInterface.getSoundVolume();
			}
			sfxSource[resultIndex].clip = clip;
			sfxSource[resultIndex].Play();
			sfxSource[resultIndex].loop = looping;

			internalRecordData[resultIndex].clip = clip;
			internalRecordData[resultIndex].baseSetting = activeInterface.getSoundVolume();
			internalRecordData[resultIndex].baseVolume = volume;
		}
		return resultIndex;
	}

	public void FadeOutMusic(float fadeOutTime = 0.5f) {
		// Jumps a running music fade to its end first, so the fade-out starts from the full target
		// volume; the source keeps playing at zero volume.
		musicSource.DOComplete(false);
		musicSource.DOFade(0.0f, fadeOutTime);
	}

	public void FadeOutSounds(float fadeOutTime = 0.5f) {
		for (var i = 0; i < sfxSource.Length; i++) {
			if (sfxSource[i] != null && sfxSource[i].isPlaying) {
				StartCoroutine(FadeOut(sfxSource[i], fadeOutTime, false));
			}
		}
	}

	public static void RefreshMusicSounds() {
		if (currentHandler != null) {
			currentHandler.ReadjustMusicSounds();
		}
	}

	public void PlayMusic(AudioClip musicClip, float sound = 1f, bool looping = true, float fadeInTime = 0.5f) {
		musicData = new InternalAudioRecord();
		musicSource.loop = looping;
		musicSource.clip = musicClip;
		musicData.baseVolume = sound;
		musicData.clip = musicClip;
		Debug.Log("Trying to play music with base volume " + musicData.baseVolume);
		if (activeInterface.isMusicOn()) {
			if (musicSource.clip != musicClip || musicSource.volume < 0.01f || !musicSource.isPlaying) {
				musicData.baseSetting = activeInterface.getMusicVolume();
				musicSource.volume = 0f;

				musicSource.DOFade(sound * activeInterface.getMusicVolume(), fadeInTime);
				musicSource.Play();
			}
		} else {
			musicSource.volume = 0f;
			musicData.baseVolume = 0f;
		}
	}

	public void Connect(MusicInterface newInterface) {
		activeInterface = newInterface;
		ReadjustMusicSounds();
	}

	public void ReadjustMusicSounds() {
		musicSource.mute = !activeInterface.isMusicOn();
		if (activeInterface.isMusicOn()) {
			Debug.Log("Music ovlume?" + activeInterface.getMusicVolume() + " base volume? " + musicData.baseVolume);
			// Music volume is the setting times the base volume given to PlayMusic.
			musicSource.volume = activeInterface.getMusicVolume() * musicData.baseVolume;
		}

		for (var i = 0; i < sfxSource.Length; i++) {
			sfxSource[i].mute = !activeInterface.isSoundOn();
			if (activeInterface.isSoundOn()) {
				// A channel without a record falls back to the plain settings volume.
				if (internalRecordData.Count > i) {
					sfxSource[i].volume = activeInterface.getSoundVolume() * internalRecordData[i].baseVolume;
				} else {
					Debug.LogWarning("Could not find sound data for channel " + i);
					sfxSource[i].volume = activeInterface.getSoundVolume();
				}
			}
		}
	}

	void Awake() {
		if (currentHandler == null) {
			currentHandler = this;
			DontDestroyOnLoad(gameObject);
			sfxSource = transform.Find("SoundPlayer").GetComponents<AudioSource>();
			internalRecordData = new List<InternalAudioRecord>(sfxSource.Length);
			for (var i = 0; i < sfxSource.Length; i++) {
				internalRecordData.Add(new InternalAudioRecord());
			}
			musicData = new InternalAudioRecord();

		} else {
			Destroy(gameObject);
		}
	}


	public static IEnumerator FadeOut(AudioSource audioSource, float fadeTime, bool pause) {
		float startVolume = audioSource.volume;

		while (audioSource.volume > 0) {
			// The volume drops linearly on unscaled time, so this also runs while Time.timeScale
			// is 0. A start of 0.8 over 0.5 s falls by 1.6 per second.
			audioSource.volume -= startVolume * Time.unscaledDeltaTime / fadeTime;

			yield return null;
		}

		if (pause)
			audioSource.Pause();
		else
			audioSource.Stop();
		// Restoring the start volume after stopping keeps the next Play or UnPause audible.
		audioSource.volume = startVolume;
	}

	public static void FadeIn(AudioSource audioSource, float startVolume, float endVolume, float fadeTime, bool unpause) {
		// Playback begins at startVolume and is then tweened to endVolume.
		audioSource.volume = 0f;
		audioSource.volume = startVolume;
		if (unpause)
			audioSource.UnPause();
		else
			audioSource.Play();

		audioSource.DOFade(endVolume, fadeTime);
	}

	void Update() {

	}

	/// <summary>
	/// Implemented by the settings object passed to Connect; it supplies the on/off switches and
	/// volume levels that every playback call reads.
	/// </summary>
	public interface MusicInterface {
		bool isSoundOn();
		float getSoundVolume();
		bool isMusicOn();
		float getMusicVolume();
	}
}
