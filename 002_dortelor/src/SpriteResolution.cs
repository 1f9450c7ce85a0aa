/*
 * Holds a serializable suffix string with a float scale defaulting to 1.
 */
using System;

[Serializable]
public class SpriteResolution
{
    public string suffix;
    public float scale = 1;
}
