using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Indicates the enum should display only the name of its parent when
    /// in the expanded mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayAsParentAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Carries no data; only the presence of the marker matters.
        /// </summary>
        public DisplayAsParentAttribute() : base()
        {
        }

        #endregion // Constructors
    }
}
