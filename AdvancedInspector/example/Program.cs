/*
 * Declares a sample class whose fields, property and method carry inspector attributes, then reads
 * those attributes back through reflection and prints them. Main prints the class-level descriptor
 * first, then walks the public instance members declared on Soldier and prints one line per
 * attribute, formatted by Describe.
 */
using System;
using System.Reflection;
using AdvancedInspector;

namespace Example
{
    /// <summary>
    /// The tabs of the example's inspector.
    /// </summary>
    public enum Tabs
    {
        General,
        Combat
    }

    /// <summary>
    /// A class decorated the way an inspected game class is.
    /// </summary>
    [AdvancedInspector]
    [Descriptor("Soldier", "A unit on the map.", "https://example.org/soldier")]
    public class Soldier
    {
        [Inspect, Tab(Tabs.General)]
        public string unitName = "Private";

        [Inspect(-5), Tab(Tabs.Combat), Group("Stats", 2)]
        [Help(HelpType.Warning, "Zero strength removes the unit.")]
        public int strength = 3;

        /// <summary>
        /// Morale has only a getter and always returns 0.5; the Group here names "Stats" without
        /// the second argument given on strength.
        /// </summary>
        [Inspect(1), Group("Stats")]
        public float Morale
        {
            get { return 0.5f; }
        }

        [Inspect, Method]
        public void Heal()
        {
        }
    }

    /// <summary>
    /// Reads the attributes back and prints them.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Type type = typeof(Soldier);
            DescriptorAttribute descriptor = DescriptorAttribute.GetDescriptor(type);
            Console.WriteLine("Descriptor of {0}: name \"{1}\", description \"{2}\", url {3}",
                type.Name, descriptor.Name, descriptor.Description, descriptor.URL);
            // GetDescriptor is also called on Program, which carries no Descriptor attribute, so
            // this prints "none" if that call returns null and "found" otherwise.
            Console.WriteLine("Descriptor of {0}: {1}", typeof(Program).Name,
                DescriptorAttribute.GetDescriptor(typeof(Program)) == null ? "none" : "found");

            // DeclaredOnly keeps members inherited from object out of the list; the get_Morale
            // accessor and the implicit constructor still come back, but they carry no attributes
            // and are skipped by the empty check.
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (MemberInfo member in type.GetMembers(flags))
            {
                object[] attributes = member.GetCustomAttributes(true);
                if (attributes.Length == 0) { continue; }
                Console.WriteLine("{0} {1}:", member.MemberType, member.Name);
                foreach (object attribute in attributes)
                {
                    Console.WriteLine("    {0}", Describe(attribute));
                }
            }
        }

        private static string Describe(object attribute)
        {
            // The type tests run in order and the first match wins; any other attribute prints
            // only its type name.
            if (attribute is InspectAttribute inspect) { return "Inspect, priority " + inspect.Priority; }
            if (attribute is TabAttribute tab) { return "Tab " + tab.Tab; }
            if (attribute is GroupAttribute group) { return "Group \"" + group.Name + "\", priority " + group.Priority; }
            if (attribute is HelpAttribute help) { return "Help " + help.Type + ": " + help.Message; }
            if (attribute is MethodAttribute method) { return "Method, shown as " + method.Display; }
            return attribute.GetType().Name;
        }
    }
}
