namespace AdvancedInspector
{
    /// <summary>
    /// How the values allowed by <see cref="AdvancedInspector.RestrictAttribute"/>
    /// are offered.
    /// </summary>
    public enum RestrictDisplay
    {
        /// <summary>
        /// A drop down list.
        /// </summary>
        DropDown,
        /// <summary>
        /// A grid of buttons, <see cref="AdvancedInspector.RestrictAttribute.MaxItemsPerRow"/>
        /// on each row.
        /// </summary>
        Button
    }
}
