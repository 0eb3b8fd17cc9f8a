using System;
using System.Collections.Generic;

namespace AdvancedInspector
{
    /// <summary>
    /// An attribute whose data is given at runtime by a method, named by
    /// <see cref="MethodName"/> or bound in <see cref="Delegates"/>.
    /// </summary>
    public interface IRuntimeAttribute
    {
        #region Properties

        /// <summary>
        /// Gets the name of the method that gives the data.
        /// </summary>
        /// <value>The name of the method.</value>
        String MethodName { get; }

        /// <summary>
        /// Gets the delegate type the method must match.
        /// </summary>
        /// <value>The delegate type.</value>
        Type Template { get; }

        /// <summary>
        /// Gets or sets the delegates bound to the method.
        /// </summary>
        /// <value>The delegates.</value>
        List<Delegate> Delegates { get; set; }

        #endregion // Properties
    }
}
