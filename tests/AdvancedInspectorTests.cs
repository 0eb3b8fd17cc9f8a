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

        enum Contiguous { A, B, C }

        enum Gapped { A = 0, B = 2 }

        [Fact]
        public void GetDescriptors_FindEachTypesOwnDescriptorOrNullInOrder()
        {
            // Inherited = false on the attribute: a derived type does not get its base's descriptor.
            List<DescriptorAttribute> descriptors = DescriptorAttribute.GetDescriptors(
                new List<Type> { typeof(Derived), typeof(Described) });

            Assert.Equal(2, descriptors.Count);
            Assert.Null(descriptors[0]);
            Assert.Equal("Tank", descriptors[1].Name);
            Assert.Equal("Armoured unit.", descriptors[1].Description);
        }

        [Fact]
        public void DescriptorPair_IsEqualByValueWhateverTheDescriptorAndToNullOnlyWhenNull()
        {
            // A copy, so that the equal values are different instances.
            DescriptorPair pair = new DescriptorPair(new string("a".ToCharArray()), new DescriptorAttribute());
            DescriptorPair none = null;

            Assert.True(pair == new DescriptorPair("a", new DescriptorAttribute("x", "y")));
            Assert.True(pair != new DescriptorPair("b", null));
            Assert.True(none == null);
            Assert.False(pair == null);
            Assert.False(null == pair);
            Assert.False(pair.Equals(null));
            // Equal pairs hash alike, and a pair may wrap no value.
            Assert.Single(new HashSet<DescriptorPair> { pair, new DescriptorPair("a", null) });
            Assert.True(new DescriptorPair(null, null) == new DescriptorPair(null, new DescriptorAttribute()));
            Assert.False(new DescriptorPair(null, null) == pair);
        }

        [Theory]
        [InlineData(typeof(Contiguous), true)]
        [InlineData(typeof(Gapped), false)]
        [InlineData(typeof(int), false)]
        public void CollectionEnumType_AcceptsOnlyEnumsRunning0To1To2(Type type, bool accepted)
        {
            // A rejected type leaves the enum already stored (DayOfWeek runs 0 to 6).
            CollectionAttribute collection = new CollectionAttribute(typeof(DayOfWeek));
            collection.EnumType = type;
            Assert.Equal(accepted ? type : typeof(DayOfWeek), collection.EnumType);
        }
    }
}
