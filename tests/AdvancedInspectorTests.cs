using System;
using System.Collections.Generic;
using AdvancedInspector;
using Xunit;
using CollectionAttribute = AdvancedInspector.CollectionAttribute;

namespace Tests
{
    /// <summary>
    /// The library's runtime lookups: descriptors by type, descriptor pairs, and the enum rule of
    /// collections.
    /// </summary>
    public class AdvancedInspectorTests
    {
        [Descriptor("Tank", "Armoured unit.")]
        class Described { }

        class Derived : Described { }

        class Plain { }

        enum Contiguous { A, B, C }

        enum Gapped { A = 0, B = 2 }

        [Theory]
        [InlineData(typeof(Described), "Tank")]
        [InlineData(typeof(Plain), null)]
        // Inherited = false on the attribute: a derived type does not get its base's descriptor.
        [InlineData(typeof(Derived), null)]
        public void GetDescriptor_FindsTheTypesOwnDescriptorOrNull(Type type, string expectedName)
        {
            DescriptorAttribute descriptor = DescriptorAttribute.GetDescriptor(type);

            Assert.Equal(expectedName, descriptor == null ? null : descriptor.Name);
        }

        [Fact]
        public void GetDescriptors_KeepsOrderWithNullForTypesWithout()
        {
            List<DescriptorAttribute> descriptors = DescriptorAttribute.GetDescriptors(
                new List<Type> { typeof(Plain), typeof(Described) });

            Assert.Equal(2, descriptors.Count);
            Assert.Null(descriptors[0]);
            Assert.Equal("Armoured unit.", descriptors[1].Description);
        }

        [Theory]
        [InlineData("a", "a", true)]
        [InlineData("a", "b", false)]
        public void DescriptorPair_IsEqualByValueWhateverTheDescriptor(string left, string right, bool equal)
        {
            // Copies, so that equal values are different instances.
            DescriptorPair a = new DescriptorPair(new string(left.ToCharArray()), new DescriptorAttribute());
            DescriptorPair b = new DescriptorPair(new string(right.ToCharArray()), new DescriptorAttribute("x", "y"));

            Assert.Equal(equal, a == b);
            Assert.Equal(!equal, a != b);
            Assert.Equal(equal, a.Equals(b));
        }

        [Fact]
        public void DescriptorPair_NullOperandsAreEqualOnlyToNull()
        {
            DescriptorPair pair = new DescriptorPair("a", null);
            DescriptorPair none = null;

            Assert.True(none == null);
            Assert.False(pair == null);
            Assert.False(null == pair);
            Assert.False(pair.Equals(null));
        }

        [Theory]
        [InlineData(typeof(Contiguous), true)]
        [InlineData(typeof(Gapped), false)]
        [InlineData(typeof(int), false)]
        public void CollectionEnumType_AcceptsOnlyEnumsRunning0To1To2(Type type, bool accepted)
        {
            Assert.Equal(accepted ? type : null, new CollectionAttribute(type).EnumType);

            // A rejected type leaves the enum already stored.
            CollectionAttribute collection = new CollectionAttribute(typeof(Contiguous));
            collection.EnumType = type;
            Assert.Equal(accepted ? type : typeof(Contiguous), collection.EnumType);
        }
    }
}
