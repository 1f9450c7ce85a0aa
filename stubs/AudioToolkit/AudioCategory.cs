// Plain stand-in of the ClockStone Audio Toolkit: a named group of sounds with its volume.
using System;

[Serializable]
public class AudioCategory
{
    public string Name;
    public float Volume = 1f;
    public AudioItem[] AudioItems = new AudioItem[0];
}
