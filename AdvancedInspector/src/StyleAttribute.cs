/*
 * Attaches a style name and a Label flag to a field, property or method. The one-argument
 * constructor forwards with label set to true, so only the two-argument form or a named Label
 * argument can turn the label off.
 */
using System;
using UnityEngine;

namespace AdvancedInspector
{
    /// <summary>
    /// Adds a style next to the item when in rendering the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
            AttributeTargets.Method)]
    public class StyleAttribute : Attribute
    {
        #region Constructors

        public StyleAttribute(String style) : this(style, true) { }

        #endregion // Constructors

        #region Properties

        private String style = String.Empty;

        public String Style
        {
            get { return style; }
            set { style = value; }
        }

        private Boolean label = true;

        public Boolean Label
        {
            get { return label; }
            set { label = value; }
        }
        #endregion // Properties

        #region Methods

        /// <summary>
        /// Both constructors end here, and the style string is stored without any check for null or
        /// empty.
        /// </summary>
        public StyleAttribute(String style, Boolean label)
        {
            this.style = style;
            this.label = label;
        }

        #endregion // Methods
    }
}
