namespace AdvancedInspector
{
    /// <summary>
    /// How the items of a collection are shown by
    /// <see cref="AdvancedInspector.CollectionAttribute"/>.
    /// </summary>
    public enum CollectionDisplay
    {
        /// <summary>
        /// Every item one under the other.
        /// </summary>
        List,
        /// <summary>
        /// One item at a time, picked from a drop down list.
        /// </summary>
        DropDown,
        /// <summary>
        /// One item at a time, picked from a grid of buttons.
        /// </summary>
        Button
    }
}
