using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Displays the method in the inspector as a button.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Default(MethodDisplay) unless set through the constructor or the setter.
        /// </summary>
        private MethodDisplay display;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="AdvancedInspector.MethodDisplay"/> when
        /// rendering the <see cref="System.Reflection.MethodInfo"/>.
        /// </summary>
        /// <value>The way to display the <see cref="AdvancedInspector.MethodAttribute"/>.
        /// </value>
        public MethodDisplay Display
        {
            // The setter lets a named argument override the value passed to the constructor.
            get { return display; }
            set { display = value; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.MethodAttribute"/> class.
        /// </summary>
        public MethodAttribute() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.MethodAttribute"/> class.
        /// </summary>
        /// <param name="display">
        /// The <see cref="AdvancedInspector.MethodDisplay"/> when rendering the
        /// <see cref="System.Reflection.MethodInfo"/>.</param>
        public MethodAttribute(MethodDisplay display)
        {
            // The only constructor that sets the display mode.
            this.display = display;
        }

        #endregion // Methods
    }
}
