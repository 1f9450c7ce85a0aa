/*
 * Attribute that tags a field with an asset path and an optional child path. loadAsync starts
 * false and can be set as a named argument.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class DynamicAsset : System.Attribute
{
    public string assetPath;
    public string childPath;
    public bool loadAsync;

    /// <summary>
    /// ChildPath defaults to an empty string when only the asset path is given.
    /// </summary>
    public DynamicAsset(string AssetPath, string ChildPath = "")
    {
        assetPath = AssetPath;
        childPath = ChildPath;
        loadAsync = false;
    }
}
