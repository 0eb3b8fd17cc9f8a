using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Limits a number to a range, drawn as a slider between the minimum and
    /// the maximum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RangeValueAttribute : Attribute, IListAttribute
    {
        #region Fields

        private float min;
        private float max;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets the lowest value of the range.
        /// </summary>
        /// <value>The minimum.</value>
        public float Min
        {
            get { return min; }
        }

        /// <summary>
        /// Gets the highest value of the range.
        /// </summary>
        /// <value>The maximum.</value>
        public float Max
        {
            get { return max; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdvancedInspector.RangeValueAttribute"/> class.
        /// </summary>
        /// <param name="min">The lowest value of the range.</param>
        /// <param name="max">The highest value of the range.</param>
        public RangeValueAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        #endregion // Methods
    }
}
