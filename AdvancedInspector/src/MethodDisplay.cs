namespace AdvancedInspector
{
    /// <summary>
    /// How a method marked with <see cref="AdvancedInspector.MethodAttribute"/>
    /// is shown.
    /// </summary>
    public enum MethodDisplay
    {
        /// <summary>
        /// A button that calls the method.
        /// </summary>
        Button,
        /// <summary>
        /// A button that calls the method each time it is pressed or held.
        /// </summary>
        Repeat
    }
}
