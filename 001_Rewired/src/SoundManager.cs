using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects by name. Clips are loaded once from Resources "sfx/&lt;name&gt;" and played with
/// the sound settings of MusicHandler.
/// </summary>
public static class SoundManager
{
    private static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    private static AudioClip GetClip(string name)
    {
        AudioClip clip;
        if (!clips.TryGetValue(name, out clip) || clip == null)
        {
            clip = Resources.Load("sfx/" + name, typeof(AudioClip)) as AudioClip;
            clips[name] = clip;
        }
        return clip;
    }

    public static void PlaySFX(string name)
    {
        MusicHandler.currentHandler.PlayAudio(GetClip(name));
    }

    /// <summary>
    /// pitchShift is added to the normal pitch of 1. The sound plays on the object's own
    /// AudioSource when it has one, so it follows and stops with the object; otherwise on a shared
    /// channel, overlapping a still playing copy when overlap is set.
    /// </summary>
    public static void PlaySoundEffectForObject(string name, float pitchShift, bool overlap, GameObject source)
    {
        AudioSource objectSource = source.GetComponent<AudioSource>();
        if (objectSource == null)
        {
            MusicHandler.currentHandler.PlayAudio(GetClip(name), 1f + pitchShift, 1f + pitchShift, 1f, true, false, overlap);
            return;
        }
        MusicHandler.MusicInterface settings = MusicHandler.currentHandler.activeInterface;
        objectSource.mute = !settings.isSoundOn();
        objectSource.volume = settings.getSoundVolume();
        objectSource.pitch = 1f + pitchShift;
        objectSource.clip = GetClip(name);
        objectSource.Play();
    }
}
