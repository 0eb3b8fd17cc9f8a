using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Assigns a specific field editor to an object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class FieldEditorAttribute : Attribute, IListAttribute
    {
        #region Fields

        /// <summary>
        /// Gets the type name to use when drawing the object's field in the inspector.
        /// </summary>
        /// <value>The .NET type name.</value>
        private String type = String.Empty;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Read-only and set only through the constructor; no constructor without a type string
        /// exists.
        /// </summary>
        public String Type
        {
            get { return type; }
        }
        
        #endregion // Properties

        #region Methods

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.FieldEditorAttribute"/> class.
        /// </summary>
        /// <param name="type">The .NET type name for the
        /// <see cref="AdvancedInspector.BaseFieldEditor"/>.</param>
        public FieldEditorAttribute(String type)
        {
            // Stored as the given text; the constructor does not check that it names an existing
            // type.
            this.type = type;
        }

        #endregion // Methods
    }
}
