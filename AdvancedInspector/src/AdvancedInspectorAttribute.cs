using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Identifies the type as having advanced inspection capabilities.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class AdvancedInspectorAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Both flags default so that a bare [AdvancedInspector] shows the script section and
        /// leaves default collection or dictionary items uninspected.
        /// </summary>
        private Boolean inspectDefaultItems = false;
        private Boolean showScript = true;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether to inspect the default 
        /// collection or dictionary items.
        /// </summary>
        /// <value>
        /// <c>true</c> to inspect the default collection or dictionary items; 
        /// otherwise, <c>false</c>.
        /// </value>
        public Boolean InspectDefaultItems
        {
            // Plain accessor with no validation; any value set here is stored as is.
            get { return inspectDefaultItems; }
            set { inspectDefaultItems = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the script section 
        /// at the top of the inspector.
        /// </summary>
        /// <value><c>true</c> to show the script section; otherwise, 
        /// <c>false</c>.</value>
        public Boolean ShowScript
        {
            // Plain accessor with no validation; the constructors and this setter write the same
            // field.
            get { return showScript; }
            set { showScript = value; }
        }

        #endregion // Properties

        #region Methods

        ///<overloads>Initializes a new instance of the 
        ///<see cref="AdvancedInspector.AdvancedInspectorAttribute"/> class.
        ///</overloads>
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="AdvancedInspector.AdvancedInspectorAttribute"/> class.
        /// </summary>
        public AdvancedInspectorAttribute() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="AdvancedInspector.AdvancedInspectorAttribute"/> class.
        /// </summary>
        /// <param name="showScript"><c>true</c> show the script section; 
        /// otherwise, <c>false</c>.</param>
        public AdvancedInspectorAttribute(Boolean showScript)
        {
            // Only the script flag is taken here, so inspectDefaultItems keeps its false default.
            this.showScript = showScript;
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="AdvancedInspector.AdvancedInspectorAttribute"/> class.
        /// </summary>
        /// <param name="showScript"><c>true</c> show the script section; 
        /// otherwise, <c>false</c>.</param>
        /// <param name="inspectDefaultItems"><c>true</c> to inspect the default
        /// collection or dictionary items; otherwise, <c>false</c>.</param>
        public AdvancedInspectorAttribute(Boolean showScript, 
            Boolean inspectDefaultItems)
        {
            // Both flags are set together; this overload is the only constructor that can enable
            // default item inspection.
            this.showScript = showScript;
            this.inspectDefaultItems = inspectDefaultItems;
        }
        
        #endregion // Methods
    }
}
