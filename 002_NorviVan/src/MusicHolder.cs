/*
 * Holds the game's audio clips as inspector fields and turns them into playback calls on
 * MusicHandler.currentHandler, picking one clip at random from each array. The first instance to
 * wake becomes the static instance; later ones keep running but are not registered. Every method
 * assumes a MusicHandler has woken and been connected.
 */
using UnityEngine;

public class MusicHolder : MonoBehaviour {
	static MusicHolder() { }
	public AudioClip[] soundtracks;
	public static MusicHolder instance;
	/* SFX */
	//UI
	public AudioClip confirmSound;
	public AudioClip cancelSound;

	//Item placing
	public AudioClip[] itemPlaced;

	//Invalid actions
	public AudioClip errorSound;

	//Quest completion
	public AudioClip questPartComplete;

	//Cash acquisition
	public AudioClip cashGained;

	//Water
	public AudioClip[] splashSound;

	//Boat
	public AudioClip[] oarSound;

	//Hook reel
	public AudioClip[] reelSound;

	//Quest item gained
	public AudioClip questItemGainedSound;

	public AudioClip fishingSuccess;
	public AudioClip fishingFailure;

	//walk
	public AudioClip[] walkSound;

	//boat playeR
	public AudioClip[] boatEnter;
	public AudioClip[] boatExit;

	//fish
	public AudioClip fishCatchable;
	public AudioClip fishStruggling;

	//item
	public AudioClip itemPicked;

	private void Awake() {
		if (instance == null) {
			instance = this;
		}
	}
	/// <summary>
	/// PlayMusic on the handler sets the clip and may begin a 0.5 s fade. When music is on, FadeIn
	/// then starts the source again from volume 0 and tweens it to the music setting over
	/// fadeInSpeed seconds.
	/// </summary>
	public void PlayRandomSoundtrack(float fadeInSpeed = 4.0f) {
		MusicHandler.currentHandler.PlayMusic(soundtracks[Random.Range(0, soundtracks.Length)],1.0f,true,0.5f);
		if(MusicHandler.currentHandler.activeInterface.isMusicOn())
			MusicHandler.FadeIn (MusicHandler.currentHandler.musicSource, 0, MusicHandler.currentHandler.activeInterface.getMusicVolume(), fadeInSpeed, false);
	}
	public void PlayMusic(AudioClip clip, float fadeInSpeed = 4.0f) {
		MusicHandler.currentHandler.PlayMusic(clip, 1.0f, true, 0.5f);
		if(MusicHandler.currentHandler.activeInterface.isMusicOn())
			MusicHandler.FadeIn (MusicHandler.currentHandler.musicSource, 0, MusicHandler.currentHandler.activeInterface.getMusicVolume(), fadeInSpeed, false);
	}

	public void PlayItemPlacedSound()
	{
		// Array picks use an exclusive upper bound, so an empty array gives index 0 and the access
		// throws.
		MusicHandler.currentHandler.PlayAudio(itemPlaced[Random.Range(0, itemPlaced.Length)], 1, 1, 0.6f);
	}

	public void PlaySplashSound() {
		MusicHandler.currentHandler.PlayAudio(splashSound[Random.Range(0,splashSound.Length)],1, 1,1f);
	}

	public void PlayOarSound()
	{
		// Pitch is drawn between 0.95 and 1.05 on each stroke, and volume is halved.
		MusicHandler.currentHandler.PlayAudio(oarSound[Random.Range(0, oarSound.Length)], 0.95f, 1.05f,0.5f);
	}
	public int PlayReelSound()
	{
		// Returns the channel so callers can stop the reel with StopChannel; -1 means sound was
		// off or nothing played.
		return MusicHandler.currentHandler.PlayAudio(reelSound[Random.Range(0, reelSound.Length)], 1.0f, 1.0f, 0.75f);
	}

	public void PlayButtonConfirm() {
		MusicHandler.currentHandler.PlayAudio (confirmSound,1,1, 0.5f);
	}

	public void PlayButtonCancel() {
		MusicHandler.currentHandler.PlayAudio (cancelSound);
	}
}
