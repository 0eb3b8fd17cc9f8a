/*
 * Marks a field, property or method read-only. The parameterless constructor does this
 * unconditionally; the other two do it conditionally, through a method name or a delegate whose
 * ReadOnlyDelegate signature returns a Boolean. Each constructor sets at most one of these
 * sources, so with none set, MethodName is empty and Delegates holds no entries.
 */
using System;
using System.Collections.Generic;

namespace AdvancedInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
            AttributeTargets.Method)]
    public class ReadOnlyAttribute : Attribute, IListAttribute,
            IRuntimeAttribute
    {
        #region Constructors

        public ReadOnlyAttribute() : base()
        {
        }

        public ReadOnlyAttribute(Delegate method)
        {
            delegates.Add(method);
        }

        public ReadOnlyAttribute(String methodName)
        {
            this.methodName = methodName;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the name of the method that returns
        /// <see cref="AdvancedInspector.ReadOnlyAttribute"/>.
        /// </summary>
        /// <value>The name of the method that returns the
        /// <see cref="AdvancedInspector.ReadOnlyAttribute"/>.</value>
        private String methodName = String.Empty;

        public String MethodName
        {
            get { return methodName; }
        }

        public Type Template
        {
            get { return typeof(ReadOnlyDelegate); }
        }

        private List<Delegate> delegates = new List<Delegate>();

        /// <summary>
        /// The setter swaps in a whole new list, discarding the delegate that the delegate
        /// constructor added.
        /// </summary>
        public List<Delegate> Delegates
        {
            get { return delegates; }
            set { delegates = value; }
        }

        #endregion

        #region Delegates

        public delegate Boolean ReadOnlyDelegate();

        #endregion
    }
}
