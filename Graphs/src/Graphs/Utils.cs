using System;

namespace Graphs
{
    /// <summary>
    /// Helpers for the graph code.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The type with this full name ("Graphs.MoveCostFunction"), or null.
        /// </summary>
        public static Type GetType(string typeName)
        {
            return typeof(Utils).Assembly.GetType(typeName) ?? Type.GetType(typeName);
        }
    }
}
