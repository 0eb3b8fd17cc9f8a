// Stand-in for the game engine's scripting API (UnityEngine): the attributes the scripts put on their members.
using System;

namespace UnityEngine
{
	// No AttributeUsage: the scripts also put it on a method, which the engine's own attribute would refuse.
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;
		public ContextMenu(string name) { menuItem = name; }
	}
}
