// Stand-in for the game engine's scripting API (UnityEngine): the engine's exception type.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
