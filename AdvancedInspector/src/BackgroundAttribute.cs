using System;
using UnityEngine;

namespace AdvancedInspector
{
    /// <summary>
    /// Paints the background behind a field inside the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | 
            AttributeTargets.Class)]
    public class BackgroundAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Defaults to Color.clear (all channels zero), so an instance that never sets a colour
        /// paints nothing visible.
        /// </summary>
        Color color = Color.clear;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets or sets the background color behind the field.
        /// </summary>
        /// <value>The color used to draw the background.</value>
        public Color Color
        {
            // Settable after construction, so a named Color argument can override the one built
            // from the constructor channels.
            get { return color; }
            set { color = value; }
        }

        #endregion // Properties

        #region Methods

        /// <overloads>Initializes a new instance of the 
        /// <see cref="AdvancedInspector.BackgroundAttribute"/> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="AdvancedInspector.BackgroundAttribute"/> class.
        /// </summary>
        /// <param name="r">The red amount of the color.</param>
        /// <param name="g">The green amount of the color.</param>
        /// <param name="b">The blue amount of the color.</param>
        public BackgroundAttribute(float r, float g, float b) : 
                this(r, g, b, 1.0f)
        {
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="AdvancedInspector.BackgroundAttribute"/> class.
        /// </summary>
        /// <param name="r">The red amount of the color.</param>
        /// <param name="g">The green amount of the color.</param>
        /// <param name="b">The blue amount of the color.</param>
        /// <param name="a">The alpha amount of the color.</param>
        public BackgroundAttribute(float r, float g, float b, float a)
        {
            // Channels go straight to UnityEngine.Color, which takes 0 to 1 floats; for example
            // (1, 0, 0) from the three-argument overload becomes opaque red with alpha 1.
            color = new Color(r, g, b, a);                
        }
        #endregion // Methods
    }
}
