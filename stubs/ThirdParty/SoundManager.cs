// Stand-in for the sound-manager asset (SoundManager and its Audio): nothing is heard; each sound or music
// track played is an Audio kept by id until it is stopped or, unless it loops, its clip's length has passed.
// A new music track stops the one playing (fades are not simulated).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Audio
{
    public int audioID { get; private set; }
    public AudioClip clip { get; private set; }
    public float volume { get; private set; }
    public bool loop { get; private set; }

    readonly float endTime;
    bool stopped;

    internal Audio(int audioID, AudioClip clip, float volume, bool loop)
    {
        this.audioID = audioID; this.clip = clip; this.volume = volume; this.loop = loop;
        endTime = Time.time + clip.length;
    }

    public bool playing { get { return !stopped && (loop || Time.time < endTime); } }

    public void Stop()
    {
        stopped = true;
    }
}

public static class SoundManager
{
    static readonly Dictionary<int, Audio> sounds = new Dictionary<int, Audio>();
    static readonly Dictionary<int, Audio> music = new Dictionary<int, Audio>();
    static int lastId;

    public static int PlaySound(AudioClip clip)
    {
        return PlaySound(clip, 1f, false, null);
    }

    public static int PlaySound(AudioClip clip, float volume)
    {
        return PlaySound(clip, volume, false, null);
    }

    public static int PlaySound(AudioClip clip, float volume, bool loop, Transform sourceTransform)
    {
        return Play(sounds, clip, volume, loop);
    }

    public static int PlayMusic(AudioClip clip, float volume, bool loop, bool persist, float fadeInValue, float fadeOutValue)
    {
        if (clip == null) return -1;
        foreach (Audio a in music.Values) a.Stop();
        Debug.Log("Music: " + clip.name);
        return Play(music, clip, volume, loop);
    }

    public static Audio GetSoundAudio(int audioID)
    {
        return Find(sounds, audioID);
    }

    public static Audio GetMusicAudio(int audioID)
    {
        return Find(music, audioID);
    }

    static int Play(Dictionary<int, Audio> playing, AudioClip clip, float volume, bool loop)
    {
        if (clip == null) return -1;
        foreach (int id in playing.Where(p => !p.Value.playing).Select(p => p.Key).ToList()) playing.Remove(id);
        var audio = new Audio(++lastId, clip, volume, loop);
        playing[audio.audioID] = audio;
        return audio.audioID;
    }

    static Audio Find(Dictionary<int, Audio> playing, int audioID)
    {
        Audio audio;
        return playing.TryGetValue(audioID, out audio) && audio.playing ? audio : null;
    }
}
