// Plain stand-in of the ClockStone Audio Toolkit: the AudioController keeps what is set (the
// sounds playing until stopped, music, pause and mute state, the categories of the instance in
// the scene) and plays nothing.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    /// <summary>The sound categories, as set on the instance in the scene.</summary>
    public AudioCategory[] AudioCategories = new AudioCategory[0];

    private static readonly HashSet<string> s_Playing = new HashSet<string>();
    private static string s_Music;
    private static bool s_MusicEnabled = true;
    private static bool s_SoundMuted;
    private static bool s_Paused;

    public static bool IsMusicEnabled() { return s_MusicEnabled; }
    public static bool IsSoundMuted() { return s_SoundMuted; }
    public static bool IsPaused() { return s_Paused; }

    /// <summary>The category of the scene's AudioController with that name, or null.</summary>
    public static AudioCategory GetCategory(string name)
    {
        AudioController controller = Instance;
        if (controller == null || controller.AudioCategories == null)
        {
            return null;
        }
        foreach (AudioCategory category in controller.AudioCategories)
        {
            if (category != null && category.Name == name)
            {
                return category;
            }
        }
        return null;
    }

    public static void Play(string audioID)
    {
        s_Playing.Add(audioID);
    }

    /// <summary>Plays audioID as the music track, which replaces the one before.</summary>
    public static void PlayMusic(string audioID)
    {
        if (s_Music != null)
        {
            s_Playing.Remove(s_Music);
        }
        s_Music = audioID;
        s_Playing.Add(audioID);
    }

    public static bool IsPlaying(string audioID)
    {
        return s_Playing.Contains(audioID);
    }

    public static void Stop(string audioID, float fadeOut)
    {
        s_Playing.Remove(audioID);
        if (s_Music == audioID)
        {
            s_Music = null;
        }
    }

    public static void StopAll(float fadeOut)
    {
        s_Playing.Clear();
        s_Music = null;
    }

    public static void PauseAll(float fadeOut)
    {
        s_Paused = true;
    }

    public static void UnpauseAll(float fadeIn)
    {
        s_Paused = false;
    }

    public static void EnableMusic(bool enabled)
    {
        s_MusicEnabled = enabled;
    }

    public static void MuteSound(bool mute)
    {
        s_SoundMuted = mute;
    }
}
