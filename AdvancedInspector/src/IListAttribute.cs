using System;

namespace AdvancedInspector
{
    /// <summary>
    /// Marks an attribute that also applies to each item of a list or array.
    /// </summary>
    public interface IListAttribute
    {
    }
}
