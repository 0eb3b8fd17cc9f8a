namespace AdvancedInspector
{
    /// <summary>
    /// How a string marked with <see cref="AdvancedInspector.TextFieldAttribute"/>
    /// is drawn.
    /// </summary>
    public enum TextFieldType
    {
        /// <summary>
        /// A single line text field.
        /// </summary>
        Standard,
        /// <summary>
        /// A text area inside a scroll view.
        /// </summary>
        Area,
        /// <summary>
        /// A text field with a button that opens the browse file dialog.
        /// </summary>
        File,
        /// <summary>
        /// A text field with a button that opens the browse folder dialog.
        /// </summary>
        Folder
    }
}
