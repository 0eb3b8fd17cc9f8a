using System;
using System.Collections.Generic;

namespace AdvancedInspector
{
    /// <summary>
    /// Size, sort and source method may be combined through the overloads; any overload that omits
    /// one uses size -1, sortable true and an empty method name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CollectionAttribute : Attribute, IListAttribute,
                IRuntimeAttribute
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Int32 size) : 
                this(size, true, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Type enumType) : 
                this(enumType, true, String.Empty)
        {

        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Boolean sortable) :
                this(-1, sortable, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(String methodName) :
                this(-1, true, methodName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Int32 size, Boolean sortable) :
                this(size, sortable, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Int32 size, String methodName) :
                this(size, true, methodName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Type enumType, Boolean sortable) :
                this(enumType, sortable, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Type enumType, String methodName) :
                this(enumType, true, methodName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Boolean sortable, String methodName) :
                this(-1, sortable, methodName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Int32 size, Boolean sortable, String methodName)
        {
            // Here the size comes in as a count; -1 is the value used when none is given.
            this.size = size;
            this.sortable = sortable;
            this.methodName = methodName;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Type enumType, Boolean sortable, 
            String methodName)
        {
            // Goes through the EnumType setter, so an enum that fails its check leaves enumType
            // null instead of throwing.
            EnumType = enumType;
            this.sortable = sortable;
            this.methodName = methodName;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public CollectionAttribute(Delegate method)
        {
            // The delegate is stored alongside the Template signature; the constructor does not
            // check that the two match.
            delegates.Add(method);
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// -1 is the value every constructor without a size argument passes and the field default.
        /// </summary>
        private Int32 size = -1;

        public Int32 Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// True by default, and every overload without a sortable argument also passes true.
        /// </summary>
        private Boolean sortable = true;

        public Boolean Sortable
        {
            get { return sortable; }
            set { sortable = value; }
        }

        private CollectionDisplay display;

        public CollectionDisplay Display
        {
            get { return display; }
            set { display = value; }
        }

        /// <summary>
        /// Defaults to 6 items per row; the setter accepts any value, including zero or negatives.
        /// </summary>
        private Int32 maxItemsPerRow = 6;

        public Int32 MaxItemsPerRow
        {
            get { return maxItemsPerRow; }
            set { maxItemsPerRow = value; }
        }

        private Type enumType;

        public Type EnumType
        {
            get { return enumType; }
            set
            {
                // make sure the enum can be used in a mask
                if (value.IsEnum == false) { return; }
                // Accepted only if the enum values run 0, 1, 2 … in order; for example {A=0, B=1,
                // C=2} passes, while {A=0, B=2} or {A=1} stops at the first gap and leaves the
                // previous enumType unchanged.
                Int32 runningTotal = 0;
                foreach (Object number in Enum.GetValues(value))
                {
                    // Unboxing to Int32 works only for Int32-backed enums; an enum with another
                    // underlying type throws InvalidCastException here.
                    if ((Int32)number != runningTotal) { return; }
                    runningTotal++;
                }
                // Reached only after every value matched its position, so a stored type always has
                // contiguous values starting at 0; an enum with no values also passes.
                enumType = value;
            }
        }

        /// <summary>
        /// Gets the name of the method that returns the collection.
        /// </summary>
        /// <value>The name of the method that returns the collection.</value>
        private String methodName = String.Empty;

        public String MethodName
        {
            get { return methodName; }
        }

        public Type Template
        {
            // Fixes the signature a resolved method must have: no parameters, returning Object.
            get { return typeof(CollectionDelegate); }
        }

        /// <summary>
        /// Starts empty so Add in the delegate constructor cannot hit null; the public setter can
        /// still replace it with null.
        /// </summary>
        private List<Delegate> delegates = new List<Delegate>();

        public List<Delegate> Delegates
        {
            get { return delegates; }
            set { delegates = value; }
        }

        #endregion

        #region Delegates

        public delegate Object CollectionDelegate();

        #endregion
    }
}
