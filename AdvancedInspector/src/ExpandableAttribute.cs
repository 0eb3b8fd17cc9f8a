/*
 * Marks a field, property, class, struct or interface as expandable, with two flags that both
 * default to false: whether the item starts expanded and whether default items are inspected. The
 * constructors differ only in how many of the flags they set, and any flag not passed keeps its
 * false initializer.
 */
using System;

namespace AdvancedInspector
{
    /// <summary>
    /// With Inherited = true, a mark on a class or struct also reaches derived types when
    /// reflection asks for inherited attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
            AttributeTargets.Class | AttributeTargets.Struct |
            AttributeTargets.Interface, Inherited = true)]
    public class ExpandableAttribute : Attribute, IListAttribute
    {
        #region Fields

        private Boolean expanded = false;
        private Boolean inspectDefaultItems = false;

        #endregion // Fields

        #region Properties

        public Boolean Expanded
        {
            get { return expanded; }
            set { expanded = value; }
        }

        public Boolean InspectDefaultItems
        {
            get { return inspectDefaultItems; }
            set { inspectDefaultItems = value; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ExpandableAttribute() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ExpandableAttribute(Boolean expanded)
        {
            this.expanded = expanded;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ExpandableAttribute(Boolean expanded, Boolean inspectDefaultItems)
        {
            this.expanded = expanded;
            this.inspectDefaultItems = inspectDefaultItems;
        }

        #endregion // Methods
    }
}
