/*
 * Plays music on one AudioSource and sound effects on a pool of child AudioSources. Every volume
 * is scaled by levels read from a connected MusicInterface. Awake keeps the first instance as the
 * static currentHandler, keeps it across scene loads, and fills sfxSource with one
 * InternalAudioRecord per channel; any later instance destroys its own object. PlayAudio and
 * PlayMusic record each channel's requested base volume, so ReadjustMusicSounds can recompute
 * volumes when the settings change. Connect must run before any playback, because PlayAudio,
 * PlayMusic and ReadjustMusicSounds all read activeInterface.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class MusicHandler : MonoBehaviour {
    
    public AudioSource musicSource;
    /// <summary>
    /// Filled in Awake from the AudioSources under the child named SoundPlayer. Index i here
    /// matches internalRecordData[i] and the channel numbers that PlayAudio returns.
    /// </summary>
    [HideInInspector]
    public AudioSource[] sfxSource;

    /// <summary>
    /// Per-channel bookkeeping. baseVolume is the caller's requested volume before the settings
    /// multiplier, baseSetting is the settings volume at play time, and clip is the last clip
    /// started.
    /// </summary>
    public class InternalAudioRecord {
        public float baseVolume;
        public float baseSetting;
        public AudioClip clip;

        public InternalAudioRecord() {
            baseVolume = 0.0f;
            baseSetting = 0.0f;
            clip = null;
        }
    }

    //track both clip and volume; if we find no records of playing such then we just restart regardless
    List<InternalAudioRecord> internalRecordData;
    /// <summary>
    /// Base volume for the music source. ReadjustMusicSounds multiplies it by the music setting, so
    /// a value of 0 keeps music silent after a settings change.
    /// </summary>
    InternalAudioRecord musicData;

    //uh, let's do arrays for them I guess?
    public int PlayRandomizedAudio(AudioClip[] clips, float lowPitchRange = 1f, float highPitchRange = 1f, float volume = 1f) {
        // Picks one clip uniformly; the int overload of Random.Range excludes the upper bound, so
        // with 3 clips the index is 0, 1 or 2. PlayAudio is called with restart true and no
        // looping, duplication or fade, and its channel or -1 is returned.
        if (clips.Length > 0) {
            return PlayAudio(clips[Random.Range(0, clips.Length)], lowPitchRange, highPitchRange, volume, true, false, false, false, 0.1f);
        } else {
            Debug.Log("Audio not found");
        }
        return -1;
    }

    public void StopChannel(int channel, float fadeTime = 0.1f) {
        // Out-of-range channels are ignored, including the -1 that PlayAudio returns when nothing
        // played. Fade times under 0.01 stop the source at once; otherwise the volume tweens to
        // zero and the source stops when the tween finishes.
        if(channel < sfxSource.Length && channel >= 0) {
            if(fadeTime < 0.01f) {
                sfxSource[channel].Stop();
            } else {
                sfxSource[channel].DOFade(0.0f, fadeTime).OnComplete(() => {sfxSource[channel].Stop();});
            }
        }
    }
    //Returns index of the the audio source that was chosen to play sound through
    //We only play through the audio source if the clip of said source is different from given clip
    public int PlayAudio (AudioClip clip, float lowPitchRange = 1f, float highPitchRange = 1f, float volume = 1f, bool restart = true, bool looping = false, bool duplicateSound = false, bool fadeIn = false, float fadeTime = 0.1f) {
        // With sound off nothing plays and -1 is returned, which StopChannel ignores.
        if(!activeInterface.isSoundOn()) {
            return -1;
        }
        //let's see first if the sound we want to play hasn't been
        var range = Random.Range(lowPitchRange, highPitchRange);
        
        var idx = 0;
        bool foundChannelPlayingSameSound = false;

        // When the caller asks for neither a restart nor a duplicate, a channel already playing
        // this clip turns the call into a no-op that returns -1.
        if(!restart && !duplicateSound) {
            for(int i = 0; i < sfxSource.Length; ++i) {
                if(sfxSource[i].clip == clip && sfxSource[i].isPlaying) {
                    idx = -1;
                    foundChannelPlayingSameSound = true;
                    break;
                }
            }
        }
        
        //This bit basically does not need to be run if there is a channel playing the same sound effect
        //and we dont wish to restart it
        if(!foundChannelPlayingSameSound) {

            // Takes the first idle channel, or the first channel holding the same clip when
            // duplicates are not wanted, which restarts that sound. If every channel is busy with
            // other clips, idx stays 0 and channel 0 is taken over.
            for(int i = 0; i < sfxSource.Length; ++i) {
                //keep our data in sync
                if(internalRecordData.Count <= i) {
                    internalRecordData.Add(new InternalAudioRecord());
                }

                if(sfxSource[i].isPlaying == false || ((sfxSource[i].clip == clip) && !duplicateSound)) {
                    idx = i;
                    break;
                }
            }

            //we complete the tweens here
            sfxSource[idx].DOComplete(true);

            sfxSource[idx].pitch = range;
            if (fadeIn) {
                sfxSource[idx].volume = 0.0f;
                // Final volume is a random factor from 0.9 to 1, times the requested volume, times
                // the settings volume. For volume 0.5 and a setting of 0.18 the result lands
                // between 0.081 and 0.09.
                sfxSource[idx].DOFade(Random.Range(0.9f, 1f) * volume * activeInterface.getSoundVolume(), fadeTime);
            } else {
                sfxSource[idx].volume = Random.Range(0.9f, 1f) * volume * activeInterface.getSoundVolume();
            }

            sfxSource[idx].clip = clip;
            sfxSource[idx].Play();
            sfxSource[idx].loop = looping;

            // Stores the unscaled request so that ReadjustMusicSounds can rescale this channel
            // when the setting changes.
            internalRecordData[idx].clip = clip;
            internalRecordData[idx].baseSetting = activeInterface.getSoundVolume();
            internalRecordData[idx].baseVolume = volume;
        }
        
        // idx is -1 only when the no-restart check found the clip already playing.
        return idx;
    }

    public void FadeOutMusic(float fadeOutTime = 0.5f) {
        // Completes any pending music tween first, so a fade-in that is still running does not
        // compete with the fade-out.
        musicSource.DOComplete();
        musicSource.DOFade(0.0f, fadeOutTime);
    }

    public void FadeOutSounds(float fadeOutTime = 0.5f) {
        for(int i = 0; i < sfxSource.Length; ++i) {
            if(sfxSource[i] != null && sfxSource[i].isPlaying) {
                // Uses the FadeOut coroutine rather than a tween; it stops each source and then
                // restores its starting volume.
                StartCoroutine(FadeOut(sfxSource[i], fadeOutTime, false));
            }
        }
    }
    public static void RefreshMusicSounds()
    {
        // Static entry point so settings code can reapply volumes without a handler reference. It
        // does nothing until an Awake has set currentHandler.
        if(currentHandler != null) currentHandler.ReadjustMusicSounds();
    }

    public void PlayMusic (AudioClip musicClip, float sound = 1f, bool looping = true, float fadeInTime = 0.5f) {
        // Each call replaces the record with a fresh one; baseSetting stays 0 unless the music
        // actually starts below.
        musicData = new InternalAudioRecord();

        //this assumes (which is true) that our music volume is lower than sfx volume;
        musicSource.loop = looping;
        musicSource.clip = musicClip;

        musicData.baseVolume = sound;
        musicData.clip = musicClip;
        Debug.Log("Trying to play music with base volume " + musicData.baseVolume);
        if(activeInterface.isMusicOn()) {
            // The clip was assigned just above, so the clip comparison never fires. A restart,
            // fading from 0 to sound times the music setting, happens only when the source is
            // nearly silent or not playing.
            if(musicSource.clip != musicClip || musicSource.volume < 0.01f || !musicSource.isPlaying) {
                musicData.baseSetting = activeInterface.getMusicVolume();
                musicSource.volume = 0;
                musicSource.DOFade(sound * activeInterface.getMusicVolume(), fadeInTime);
                musicSource.Play();
            }
        } else {
            // With music off the base volume is zeroed, so a later ReadjustMusicSounds leaves the
            // source at 0 until PlayMusic runs again.
            musicSource.volume = 0;
            musicData.baseVolume = 0;
        }
    }

    /// <summary>
    /// Supplies the on/off flags and volume multipliers; Settings implements it.
    /// </summary>
    public interface MusicInterface {
        bool isSoundOn();
        float getSoundVolume();
        bool isMusicOn();
        float getMusicVolume();
    }

    public MusicInterface activeInterface;

    /// <summary>
    /// Set by the first Awake; other classes reach the handler through this field.
    /// </summary>
    public static MusicHandler currentHandler = null;
    public void Connect(MusicInterface newInterface) {
        activeInterface = newInterface;
        ReadjustMusicSounds();
    }

    public void ReadjustMusicSounds() {
        // Mute follows the on/off flags, and volumes are recomputed only while their category is
        // on.
        musicSource.mute = !activeInterface.isMusicOn();
        if(activeInterface.isMusicOn()) {
            Debug.Log("Music ovlume?" + activeInterface.getMusicVolume() + " base volume? " + musicData.baseVolume);
            musicSource.volume = activeInterface.getMusicVolume() * musicData.baseVolume;
        }
        for(int i = 0; i < sfxSource.Length; ++i) {
            sfxSource[i].mute = !activeInterface.isSoundOn();
            if(activeInterface.isSoundOn()) {
                if(internalRecordData.Count > i) {
                    // Channel volume becomes the setting times the stored base volume; the random
                    // 0.9 to 1 factor from PlayAudio is not reapplied.
                    sfxSource[i].volume = activeInterface.getSoundVolume() * internalRecordData[i].baseVolume;
                } else {
                    Debug.LogWarning("Could not find sound data for channel " + i);
                    sfxSource[i].volume = activeInterface.getSoundVolume();
                }
            }
        }
    }

    void Awake () {
        // The first handler stays; later copies, such as one in a reloaded scene, destroy
        // themselves.
        if (currentHandler == null) {
            currentHandler = this;

            DontDestroyOnLoad(gameObject);
        
            //one more scuffed detail
            sfxSource = transform.Find("SoundPlayer").GetComponentsInChildren<AudioSource>();

            internalRecordData = new List<InternalAudioRecord>(sfxSource.Length);

            for(int i = 0; i < sfxSource.Length; ++i) {
                internalRecordData.Add(new InternalAudioRecord());
            }

            musicData = new InternalAudioRecord();
        } else {
            Destroy (gameObject);
        }
    }

    /// <summary>
    /// Lowers the volume by startVolume/fadeTime per second of unscaled time, so it keeps running
    /// while Time.timeScale is 0; a start of 0.6 over 0.5 s drops 1.2 per second. Afterwards it
    /// pauses or stops the source and restores the start volume, so the next play is not silent.
    /// </summary>
    public static IEnumerator FadeOut(AudioSource audioSource, float fadeTime, bool pause) {
        float startVolume = audioSource.volume;
        while (audioSource.volume > 0) {
            audioSource.volume -= startVolume * Time.unscaledDeltaTime / fadeTime;
            yield return null;
        }
        if(pause) {
            audioSource.Pause();
        } else {
            audioSource.Stop();
        }
        
        audioSource.volume = startVolume;
    }

    /// <summary>
    /// Sets the volume to startVolume, starts or resumes playback, then tweens to endVolume over
    /// fadeTime.
    /// </summary>
    public static void FadeIn(AudioSource audioSource, float startVolume, float endVolume, float fadeTime, bool unpause) {
        // The volume starts at startVolume, and the tween then runs from startVolume to endVolume.
        audioSource.volume = 0;
        audioSource.volume = startVolume;
        if(unpause) {
            audioSource.UnPause();
        } else {
            audioSource.Play();
        }
        audioSource.DOFade(endVolume, fadeTime);
    }
	
    void Update()
    {
        
    }
}
