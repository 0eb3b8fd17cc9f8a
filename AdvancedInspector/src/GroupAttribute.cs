/*
 * Places a field, property or method into a named group, with an optional style string, priority
 * and color. Every other constructor forwards to the seven-argument one at the end and fills in
 * what was left out: style becomes empty, priority becomes 0, and color becomes fully transparent
 * (0,0,0,0) when no RGB is given, or opaque (alpha 1) when it is. Expandable has no constructor
 * parameter, so it can only be set as a named property and otherwise stays true.
 */
using System;
using UnityEngine;

namespace AdvancedInspector
{
    /// <summary>
    /// Organizes fields into categories to make inspecting more manageable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
            AttributeTargets.Method)]
    public class GroupAttribute : Attribute
    {
        #region Constructors

        public GroupAttribute(String name) : this(name, String.Empty, 0) { }

        /// <summary>
        /// An integer literal as the second argument picks this overload, so new
        /// GroupAttribute("A", 1) sets priority 1 rather than a style.
        /// </summary>
        public GroupAttribute(String name, Int32 priority) :
                this(name, String.Empty, priority)
        {
        }

        public GroupAttribute(String name, String style) : this(name, style, 0)
        {
        }

        /// <summary>
        /// Passing RGB always gives an opaque color; for example, ("A", 1, 0, 0) yields red with
        /// alpha 1, an empty style and priority 0.
        /// </summary>
        public GroupAttribute(String name, Single r, Single g, Single b) :
                this(name, String.Empty, 0, r, g, b, 1)
        {
        }

        /// <summary>
        /// With no color given, all four components are 0, which is the same value as the
        /// Color.clear field initializer.
        /// </summary>
        public GroupAttribute(String name, String style, Int32 priority) :
                this(name, style, priority, 0, 0, 0, 0)
        {
        }

        public GroupAttribute(String name, String style, Single r,
                Single g, Single b) : this(name, style, 0, r, g, b, 1)
        {
        }

        public GroupAttribute(String name, String style, Int32 priority,
                Single r, Single g, Single b) : this(name, style, priority, r, g, b, 1)
        {
        }

        #endregion // Constructors

        #region Properties

        private String name = String.Empty;

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        private String style = String.Empty;

        public String Style
        {
            get { return style; }
            set { style = value; }
        }

        private Int32 priority = 0;

        /// <summary>
        /// Gets or sets the ordering placement of the group within the 
        /// inspector.
        /// </summary>
        /// <value>The ordering placement of the group within the 
        /// inspector.</value>
        public Int32 Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        private Boolean expandable = true;

        public Boolean Expandable
        {
            get { return expandable; }
            set { expandable = value; }
        }

        private Color color = Color.clear;

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// This is the only constructor that writes the fields, and every other overload ends here.
        /// </summary>
        public GroupAttribute(String name, String style, Int32 priority,
            Single r, Single g, Single b, Single a)
        {
            this.name = name;
            this.style = style;
            this.priority = priority;
            color = new Color(r, g, b, a);
        }

        #endregion // Methods
    }
}
