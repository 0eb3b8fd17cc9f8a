/*
 * Supplies a help message for a member, and AllowMultiple lets one member carry several. The
 * message comes from exactly one source per instance: a type and text given directly, a method
 * name, or a delegate added to Delegates. Whatever the chosen constructor does not set keeps its
 * default: a null message, an empty method name and an empty delegate list. Template reports
 * HelpDelegate, a parameterless signature that returns a HelpAttribute.
 */
using System;
using System.Collections.Generic;

namespace AdvancedInspector
{
    /// <summary>
    /// Displays a <see cref="UnityEditor.MessageType" /> message above the field 
    /// or property inside the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
            AttributeTargets.Method | AttributeTargets.Struct |
            AttributeTargets.Class, AllowMultiple = true)]
    public class HelpAttribute : Attribute, IRuntimeAttribute
    {
        #region Constructors

        public HelpAttribute(String methodName)
        {
            this.methodName = methodName;
        }

        public HelpAttribute(HelpType type, String message)
        {
            this.type = type;
            this.message = message;
        }

        /// <summary>
        /// The list starts empty, so after this constructor it holds exactly this one delegate.
        /// </summary>
        public HelpAttribute(Delegate method)
        {
            delegates.Add(method);
        }

        #endregion // Constructors

        #region Properties

        private HelpType type;

        public HelpType Type
        {
            get { return type; }
            set { type = value; }
        }

        private String message;

        public String Message
        {
            get { return message; }
            set { message = value; }
        }

        /// <summary>
        /// No constructor sets Position, so it keeps the enum's default value unless it is given as
        /// a named argument.
        /// </summary>
        private HelpPosition position;

        public HelpPosition Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Gets the name of the method that returns
        /// <see cref="AdvancedInspector.HelpAttribute" />.
        /// </summary>
        /// <value>The name of the method that returns the
        /// <see cref="AdvancedInspector.HelpAttribute" />.</value>
        private String methodName = String.Empty;

        public String MethodName
        {
            get { return methodName; }
        }

        public Type Template
        {
            get { return typeof(HelpDelegate); }
        }

        private List<Delegate> delegates = new List<Delegate>();

        public List<Delegate> Delegates
        {
            get { return delegates; }
            // Assigning the list replaces it entirely, including any delegate added by the
            // constructor.
            set { delegates = value; }
        }

        #endregion // Properties
        
        #region Delegates

        public delegate HelpAttribute HelpDelegate();

        #endregion
    }
}
