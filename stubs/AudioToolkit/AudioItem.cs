// Plain stand-in of the ClockStone Audio Toolkit: a named sound of a category.
using System;

[Serializable]
public class AudioItem
{
    public string Name;
}
