/*
 * Restricts a field or property to values from a list. The list comes either from a method named
 * by a string or from a delegate matching RestrictDelegate, which returns an IList. The
 * single-argument constructors forward with RestrictDisplay.DropDown as the display mode, while
 * the two-argument ones store the given mode. MaxItemsPerRow defaults to 6 and can only be changed
 * as a named property.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AdvancedInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RestrictAttribute : Attribute, IListAttribute,
            IRuntimeAttribute
    {
        #region Constructors

        public RestrictAttribute(String methodName) : 
                this(methodName, RestrictDisplay.DropDown)
        {
        }
        public RestrictAttribute(String methodName, RestrictDisplay display)
        {
            this.methodName = methodName;
            this.display = display;
        }

        /// <summary>
        /// Only one source is set per instance: this path leaves MethodName empty, and the string
        /// path leaves Delegates empty.
        /// </summary>
        public RestrictAttribute(Delegate method) : 
                this(method, RestrictDisplay.DropDown)
        {
        }
        public RestrictAttribute(Delegate method,  RestrictDisplay display)
        {
            delegates.Add(method);
            this.display = display;
        }

        #endregion // Constructors

        #region Properties

        private RestrictDisplay display;

        public RestrictDisplay Display
        {
            get { return display; }
            set { display = value; }
        }

        private Int32 maxItemsPerRow = 6;

        public Int32 MaxItemsPerRow
        {
            get { return maxItemsPerRow; }
            set { maxItemsPerRow = value; }
        }
        
        /// <summary>
        /// Gets the name of the method that returns
        /// <see cref="AdvancedInspector.RestrictAttribute" />.
        /// </summary>
        /// <value>The name of the method that returns the
        /// <see cref="AdvancedInspector.RestrictAttribute" />.</value>
        private String methodName = String.Empty;

        public String MethodName
        {
            get { return methodName; }
        }

        public Type Template
        {
            get { return typeof(RestrictDelegate); }
        }

        /// <summary>
        /// Each instance creates its own list, so separate attributes never share delegate entries.
        /// </summary>
        private List<Delegate> delegates = new List<Delegate>();

        public List<Delegate> Delegates
        {
            get { return delegates; }
            set { delegates = value; }
        }

        #endregion

        #region Delegates

        public delegate IList RestrictDelegate();

        #endregion
    }
}
