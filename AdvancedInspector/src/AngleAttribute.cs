using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Implements <see cref="IListAttribute"/> by adding a drop down to a float
    /// for quick selection of rotation angle values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class AngleAttribute : Attribute, IListAttribute
    {
        #region Fields

        /// <summary>
        /// A snap of -1 marks "no snapping", the state the parameterless constructor leaves in
        /// place.
        /// </summary>
        float snap = -1;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets the angle in degrees for snapping the value to.
        /// </summary>
        /// <value>The angle in degrees to snap to.</value>
        public float Snap
        {
            // Read-only: snap can only be given through the constructor, never changed afterwards.
            get { return snap; }
        }
        #endregion // Properties

        #region Methods

        ///<overloads>Initializes a new instance of the 
        ///<see cref="AdvancedInspector.AngleAttribute"/> class.</overloads>
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="AdvancedInspector.AngleAttribute"/> class.
        /// </summary>
        public AngleAttribute() : base() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="AdvancedInspector.AngleAttribute"/> class.
        /// </summary>
        /// <param name="snap">The angle in degrees to snap to.</param>
        public AngleAttribute(float snap)
        {
            // The value is stored unchecked, so zero or a negative angle is kept exactly as
            // passed.
            this.snap = snap;
        }

        #endregion // Methods
    }
}
