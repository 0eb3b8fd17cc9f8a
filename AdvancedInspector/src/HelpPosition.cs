namespace AdvancedInspector
{
    /// <summary>
    /// Where the message box of <see cref="AdvancedInspector.HelpAttribute"/>
    /// is shown.
    /// </summary>
    public enum HelpPosition
    {
        /// <summary>
        /// Below the item.
        /// </summary>
        After,
        /// <summary>
        /// Above the item.
        /// </summary>
        Before
    }
}
