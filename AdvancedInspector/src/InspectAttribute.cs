using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Makes a field, property or method visible in the advanced inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
            AttributeTargets.Method)]
    public class InspectAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Zero unless the priority constructor or the setter changes it.
        /// </summary>
        private Int32 priority = 0;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets or sets the ordering placement of the item within the
        /// inspector.
        /// </summary>
        /// <value>The ordering placement of the item within the
        /// inspector.</value>
        public Int32 Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.InspectAttribute"/> class.
        /// </summary>
        public InspectAttribute() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.InspectAttribute"/> class.
        /// </summary>
        /// <param name="priority">The ordering placement of the item within
        /// the inspector.</param>
        public InspectAttribute(Int32 priority)
        {
            this.priority = priority;
        }

        #endregion // Methods
    }
}
