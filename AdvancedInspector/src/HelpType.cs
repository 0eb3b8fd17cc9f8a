namespace AdvancedInspector
{
    /// <summary>
    /// The kind of message box shown by <see cref="AdvancedInspector.HelpAttribute"/>,
    /// as the editor's message types.
    /// </summary>
    public enum HelpType
    {
        /// <summary>
        /// A plain message.
        /// </summary>
        None,
        /// <summary>
        /// An information message.
        /// </summary>
        Info,
        /// <summary>
        /// A warning message.
        /// </summary>
        Warning,
        /// <summary>
        /// An error message.
        /// </summary>
        Error
    }
}
