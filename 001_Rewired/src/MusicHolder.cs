/*
 * Holds the game's audio clips on one scene object and keeps a static instance, so other code can
 * start music and one-shot sounds through MusicHandler.currentHandler. The music methods hand a
 * clip to the handler. When the active interface reports that music is on, they also fade the
 * music source in from 0 up to the interface's music volume. The sound methods pass a fixed set of
 * arguments to the handler's PlayAudio.
 */
using UnityEngine;

public class MusicHolder : MonoBehaviour
{
    public AudioClip[] soundtracks;
    public AudioClip[] mapSoundtracks;
    public AudioClip[] purchasableIslandSoundtracks;
    public AudioClip marketSoundtrack;
    public AudioClip mainmenuSoundtrack;
    public AudioClip giantSoundtrack;

    public AudioClip confirmSound;
    public AudioClip cancelSound;

    public AudioClip touristHmm;
    public AudioClip successSound;
    public AudioClip lightningThunder;
    public AudioClip chargeUpSound;
    public AudioClip chargeUpParticleCollisionSound;
    public AudioClip coinParticleCollisionSound;
    public AudioClip purchaseDoneSound;
    public AudioClip eatSound;
    public AudioClip throwSound;

    public AudioClip appearRumble;
    public AudioClip disappearRumble;
    public AudioClip openMouth;
    public AudioClip mouthDone;
    public AudioClip appearDone;

    public AudioClip gainSound;
    public AudioClip failSound;

    public AudioClip questStart;
    public AudioClip questDone;

    public AudioClip buildingBeingBuilt;
    public AudioClip buildingDoneBuilt;

    public AudioClip audienceClapsApplause;
    public AudioClip fireworkSound;

    public AudioClip[] itemPlaced;

    public AudioClip[] mapEventWind;
    public AudioClip[] mapEventStorm;

    public AudioClip[] menuSlides;

    public AudioClip noteRevealed;

    public AudioClip handRestoredSound;
    public AudioClip grietteRestoredSound;

    public static MusicHolder instance;

    public AudioClip[] GENERIC_LOOPS;

    /// <summary>
    /// Keeps the first instance that wakes; a later MusicHolder leaves the static field unchanged
    /// but is not destroyed.
    /// </summary>
    void Awake()
    {
        if (instance == null) {
            instance = this;
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so every soundtrack index can be
    /// picked; an empty array gives index 0 and throws.
    /// </summary>
    public void PlayRandomSoundtrack(float fadeInSpeed = 4) {
        MusicHandler.currentHandler.PlayMusic(soundtracks[UnityEngine.Random.Range(0, soundtracks.Length)], 1f, true, 0.5f);
        if (MusicHandler.currentHandler.activeInterface.isMusicOn()) {
            MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 0, MusicHandler.currentHandler.activeInterface.getMusicVolume(), fadeInSpeed, false);
        }
    }

    /// <summary>
    /// Same flow as PlayRandomSoundtrack with a clip the caller chooses; when music is off the clip
    /// still goes to the handler but no fade starts.
    /// </summary>
    public void PlayMusic(AudioClip clip, float fadeInSpeed = 4) {
        MusicHandler.currentHandler.PlayMusic(clip, 1f, true, 0.5f);
        if (MusicHandler.currentHandler.activeInterface.isMusicOn()) {
            MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 0, MusicHandler.currentHandler.activeInterface.getMusicVolume(), fadeInSpeed, false);
        }
    }

    /// <summary>
    /// Picks one of the itemPlaced clips at random each call, with the same Range bounds as the
    /// soundtrack pick.
    /// </summary>
    public void PlayItemPlacedSound() {
        MusicHandler.currentHandler.PlayAudio(itemPlaced[UnityEngine.Random.Range(0, itemPlaced.Length)], 1f, 1f, 0.5f, true, false, false, false, 0.1f);
    }

    public void PlayButtonConfirm() {
        MusicHandler.currentHandler.PlayAudio(confirmSound, 1f, 1f, 0.5f, true, false, false, false, 0.1f);
    }

    /// <summary>
    /// Matches PlayButtonConfirm except for the clip and 1f in place of 0.5f as the fourth
    /// argument.
    /// </summary>
    public void PlayButtonCancel() {
        MusicHandler.currentHandler.PlayAudio(cancelSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
    }
}
