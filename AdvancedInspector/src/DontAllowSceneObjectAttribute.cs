using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Explicitly identify a field to not allow pointing to a scene object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DontAllowSceneObjectAttribute : Attribute, IListAttribute
    {
        #region Constructors

        /// <summary>
        /// Carries no data; only the presence of the marker matters.
        /// </summary>
        public DontAllowSceneObjectAttribute() : base()
        {
        }

        #endregion // Constructors
    }
}
