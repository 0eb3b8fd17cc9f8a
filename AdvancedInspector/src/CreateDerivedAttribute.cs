using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Explicitly identify an item to allow creating derived types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CreateDerivedAttribute : Attribute, IListAttribute
    {
        #region Constructors

        /// <summary>
        /// Carries no data; only the presence of the marker matters.
        /// </summary>
        public CreateDerivedAttribute() : base()
        {
        }

        #endregion // Constructors
    }
}
