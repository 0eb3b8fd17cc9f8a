using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace AdvancedInspector
{
    /// <summary>
    /// Identifies the type's information to be displayed in the header.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct |
            AttributeTargets.Enum | AttributeTargets.Method |
            AttributeTargets.Property | AttributeTargets.Field |
            AttributeTargets.Interface, Inherited = false)]
    public class DescriptorAttribute : Attribute, IRuntimeAttribute
    {
        #region Fields

        /// <summary>
        /// Null unless one of the Texture constructors or the Icon setter assigns it.
        /// </summary>
        private Texture icon;
        private String name = String.Empty;
        private String description = String.Empty;
        private String url = String.Empty;
        /// <summary>
        /// Color.clear is all zeros, the same value as TRANSPARENT below.
        /// </summary>
        private Color color = Color.clear;
        /// <summary>
        /// Static and shared by every instance, used as the default icon background in the Texture
        /// overload.
        /// </summary>
        private static Color TRANSPARENT = new Color(0, 0, 0, 0);

        /// <summary>
        /// Gets the name of the method that returns
        /// <see cref="AdvancedInspector.DescriptorAttribute"/>.
        /// </summary>
        /// <value>The name of the method that returns the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/>.
        /// </value>
        private String methodName = String.Empty;
        /// <summary>
        /// Starts empty; unlike the other runtime markers shown, no constructor here adds a
        /// delegate.
        /// </summary>
        private List<Delegate> delegates = new List<Delegate>();

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/> class.
        /// </summary>
        public DescriptorAttribute() : base() { }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="description">The description of the item.</param>
        public DescriptorAttribute(String name, String description)
                : this(name, description, String.Empty, 0, 0, 0, 0) { }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="description">The description of the item.</param>
        /// <param name="url">The url associate with the item.</param>
        public DescriptorAttribute(String name, String description, String url)
                : this(name, description, url, 0, 0, 0, 0) { }

        /// <scope>internal</scope>
        private DescriptorAttribute(String name, String description,
            String url, Single r, Single g, Single b, Single a)
        {
            // Every overload with r, g, b, a routes here; the name and description overloads pass
            // 0, 0, 0, 0, giving a fully transparent colour.
            this.name = name;
            this.description = description;
            this.url = url;
            // For example (0.2f, 0.4f, 0.6f) through the three-float overload becomes Color(0.2,
            // 0.4, 0.6, 1), fully opaque.
            this.color = new Color(r, g, b, a);
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/> class.
        /// </summary>
        /// <param name="r">The r value of Color.</param>
        /// <param name="g">The g value of Color.</param>
        /// <param name="b">The b value of Color.</param>
        public DescriptorAttribute(Single r, Single g, Single b) :
                this(String.Empty, String.Empty, String.Empty, r, g, b, 1.0f)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="description">The description of the item.</param>
        /// <param name="url">The url associate with the item.</param>
        /// <param name="r">The r value for the backround color.</param>
        /// <param name="g">The g value for the backround color.</param>
        /// <param name="b">The b value for the backround color.</param>
        public DescriptorAttribute(String name, String description,
            String url, Single r, Single g, Single b) :
            this(name, description, url, r, g, b, 1.0f)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/> class.
        /// </summary>
        /// <param name="methodName">The name of the method that creates the
        /// attribute.</param>
        public DescriptorAttribute(String methodName)
        {
            // Only the method name is set; name, description and url keep their String.Empty
            // defaults.
            this.methodName = methodName;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="description">The description of the item.</param>
        /// <param name="icon">The icon used to represent the item.</param>
        public DescriptorAttribute(String name, String description,
                Texture icon) : this(name, description, icon, TRANSPARENT)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="description">The description of the item.</param>
        /// <param name="icon">The icon used to represent the item.</param>
        /// <param name="color">The background color used for the icon.</param>
        public DescriptorAttribute(String name, String description,
            Texture icon, Color color)
        {
            // The Texture overloads do not set url, so it stays String.Empty.
            this.name = name;
            this.description = description;
            this.icon = icon;
            this.color = color;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        /// <value>The name of the item.</value>
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the description of the item.
        /// </summary>
        /// <value>The description of the item.</value>
        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Gets or sets the url used to learn more about the item.
        /// </summary>
        /// <value>The url.</value>
        public String URL
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Gets or sets the 2D Texture used to represent the item.
        /// </summary>
        /// <value>The icon used to represent the item.</value>
        public Texture Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        /// <summary>
        /// Gets or sets the background Color used behind the item.
        /// </summary>
        /// <value>The color used behind the icon.</value>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Gets the name of the method that returns
        /// <see cref="AdvancedInspector.DescriptorAttribute"/>.
        /// </summary>
        /// <value>The name of the method that returns the
        /// <see cref="AdvancedInspector.DescriptorAttribute"/>.</value>
        public String MethodName
        {
            // Read-only: only the string constructor sets it.
            get { return methodName; }
        }

        public Type Template
        {
            // Fixes the signature a resolved method must have: no parameters, returning
            // DescriptorAttribute.
            get { return typeof(DescriptorDelegate); }
        }

        public List<Delegate> Delegates
        {
            get { return delegates; }
            set { delegates = value; }
        }
        #endregion // Properties

        #region Methods

        /// <summary>
        /// Gets the <see cref="AdvancedInspector.DescriptorAttribute" /> on the
        /// specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        /// <see cref="AdvancedInspector.DescriptorAttribute" /> or 
        /// <c>null</c> if not located.
        /// </returns>
        public static DescriptorAttribute GetDescriptor(Type type)
        {
            // Inherit is true, so a descriptor on a base type is found when the type itself has
            // none; a null type throws here.
            object[] attributes = type.GetCustomAttributes(typeof(DescriptorAttribute), true);
            // Returns null, not an empty descriptor, when nothing is attached.
            if (attributes.Length == 0) { return null; }
            // Only the first match is used.
            return attributes[0] as DescriptorAttribute;
        }

        /// <summary>
        /// Gets the <see cref="AdvancedInspector.DescriptorAttribute" />s on the
        /// specified types.
        /// </summary>
        /// <param name="types">The types.</param>
        /// <returns>
        /// <see cref="AdvancedInspector.DescriptorAttribute" />s that match the
        /// <paramref name="types" />.
        /// </returns>
        public static List<DescriptorAttribute> GetDescriptors(List<Type> types)
        {
            List<DescriptorAttribute> results = new List<DescriptorAttribute>();
            // Results stay in input order and the same length; types without a descriptor add null
            // entries.
            foreach (Type type in types) { results.Add(GetDescriptor(type)); }
            return results;
        }

        #endregion

        #region Delegates

        public delegate DescriptorAttribute DescriptorDelegate();

        #endregion // Delegates
    }

    /// <summary>
    /// Wraps a <see cref="AdvancedInspector.DescriptorAttribute"/>. It is used
    /// to distinguish between values that are reusing the same descriptor.
    /// </summary>
    public class DescriptorPair
    {
        #region Fields

        /// <summary>
        /// Equality is decided by this value alone; the descriptor plays no part.
        /// </summary>
        private object value;
        private DescriptorAttribute descriptor;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets the object value.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get { return value; }
        }

        /// <summary>
        /// Gets the descriptor.
        /// </summary>
        /// <value>The descriptor.</value>
        public DescriptorAttribute Descriptor
        {
            get { return descriptor; }
        }
        #endregion // Properties

        #region Methods

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.DescriptorPair"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="descriptor">The descriptor.</param>
        public DescriptorPair(object value, DescriptorAttribute descriptor)
        {
            this.value = value;
            this.descriptor = descriptor;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal
        /// to this instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="System.Object" /> is equal to
        /// this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            DescriptorPair other = (obj as DescriptorPair);
            if (other == null) { return false; }
            // The static Equals also compares a null Value without throwing.
            return System.Object.Equals(Value, other.Value);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // The value's hash, so two pairs that compare equal also hash alike.
            return Value == null ? 0 : Value.GetHashCode();
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="a">The a.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(DescriptorPair a, DescriptorPair b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                // Reference check first, so two null operands are equal without calling Equals.
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                // The object casts avoid calling this overloaded operator again, which would
                // recurse without end.
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="a">The a.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(DescriptorPair a, DescriptorPair b)
        {
            // Defined through == so the two operators always give opposite results.
            return !(a == b);
        }

        #endregion // Methods
    }
}
