using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Explicitly identify a field to bypass all default properties and methods
    /// as well as library attributes when inspecting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class BypassAttribute : Attribute, IListAttribute
    {
        #region Constructors

        /// <summary>
        /// Carries no data; only the presence of the marker matters.
        /// </summary>
        public BypassAttribute() : base()
        {
        }

        #endregion // Constructors
    }
}
