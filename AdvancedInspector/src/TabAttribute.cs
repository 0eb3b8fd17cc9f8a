using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Specifies which tab a field is located on when inspecting an object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
                AttributeTargets.Method)]
    public class TabAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Stored as Enum, so any enum value fits; it is boxed in and never checked against one
        /// particular enum type.
        /// </summary>
        Enum tab;

        #endregion // Field

        #region Properties

        /// <summary>
        /// Gets or sets the enumerator that represents the tab index. There is no
        /// limit to how many enumerated values can be assigned to tabs.
        /// </summary>
        /// <value>The enumerator that represents the tab index.</value>
        public Enum Tab
        {
            get { return tab; }
            set { tab = value; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.TabAttribute" /> class.
        /// </summary>
        /// <param name="tab">The enumerator that represents the tab index. There
        /// is no limit to how many enumerated values can be assigned to tabs.
        /// </param>
        public TabAttribute(object tab)
        {
            // A non-enum argument throws InvalidCastException here; null passes the cast and
            // leaves tab null.
            this.tab = (Enum)tab;
        }

        #endregion // Methods
    }
}
