/*
 * Abstract base for components that serve collection groups by index, find the first group index
 * for a tag, and list group names.
 */
using UnityEngine;

public abstract class CollectionManager : MonoBehaviour
{
    /// <summary>
    /// Editable in the inspector; defaults to 8.
    /// </summary>
    [SerializeField]
    public int CardCount = 8;

    public abstract SportsData.CollectionGroupData GetGroup(int index);

    public abstract int GetFirstGroupIndex(string tag);

    public abstract int Count { get; }

    public abstract string[] GetGroups();
} // end of script
