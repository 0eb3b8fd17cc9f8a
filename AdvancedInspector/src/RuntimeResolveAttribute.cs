using System;
using System.Collections.Generic;

namespace AdvancedInspector
{
    /// <summary>
    /// Executes the attached method each time the field or property needs 
    /// to be drawn. The resolved type is then used when drawing a field 
    /// instead of the declared type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RuntimeResolveAttribute : Attribute, IListAttribute,
            IRuntimeAttribute
    {
        #region Constructors

        /// <summary>
        /// The parameterless form leaves both the method name and the delegate list empty.
        /// </summary>
        public RuntimeResolveAttribute() : base()
        {
        }
        public RuntimeResolveAttribute(String methodName)
        {
            // Stored unchecked; the constructor does not look the method up.
            this.methodName = methodName;
        }

        public RuntimeResolveAttribute(Delegate method)
        {
            // The delegate is stored unchecked against the RuntimeResolveDelegate signature.
            delegates.Add(method);
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the name of the method that returns
	    /// <see cref="AdvancedInspector.RuntimeResolveAttribute"/>.
        /// </summary>
        /// <value>The name of the method that returns the
        /// <see cref="AdvancedInspector.RuntimeResolveAttribute"/>.</value>
        private String methodName = String.Empty;

        public String MethodName
        {
            get { return methodName; }
        }

        public Type Template
        {
            // Fixes the signature a resolved method must have: no parameters, returning Type.
            get { return typeof(RuntimeResolveDelegate); }
        }

        /// <summary>
        /// Starts empty so Add in the delegate constructor cannot hit null.
        /// </summary>
        private List<Delegate> delegates = new List<Delegate>();

        public List<Delegate> Delegates
        {
            get { return delegates; }
            set { delegates = value; }
        }

        #endregion

        #region Delegates

        public delegate Type RuntimeResolveDelegate();

        #endregion
    }
}
