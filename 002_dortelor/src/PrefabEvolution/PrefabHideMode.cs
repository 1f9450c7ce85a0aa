namespace PrefabEvolution
{
    /// <summary>
    /// Controls the hide\show behaviour of the prefab in the hierarchy. Affects all of the child prototypes as well.
    /// </summary>
    public enum PrefabHideMode
    {
        /// <summary>
        /// Open is the zero value and therefore the default hide mode.
        /// </summary>
        Open,
        Closed
    }
}
