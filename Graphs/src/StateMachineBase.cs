using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the objects driven through the StateStack. The handlers of a state are private methods
/// of the concrete class named "&lt;state&gt;_InputHandler", "&lt;state&gt;_EnterState" and
/// "&lt;state&gt;_ExitState"; a missing one falls back to doing nothing.
/// </summary>
public class StateMachineBase : MonoBehaviour
{
	/// <summary>
	/// The state last pushed for this object (StateStack.PushState sets it). It holds a value of
	/// any enum and compares with == against one.
	/// </summary>
	public State currentState
	{
		get;
		set;
	}

	/// <summary>
	/// Returns the method "&lt;currentState&gt;_&lt;methodRoot&gt;" of this object as a T, or Default
	/// when there is none. Its signature must match T, or CreateDelegate throws.
	/// </summary>
	public T ConfigureDelegate<T>(string methodRoot, T Default) where T : class
	{
		MethodInfo method = GetType().GetMethod(currentState + "_" + methodRoot, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (method != null)
		{
			return Delegate.CreateDelegate(typeof(T), this, method) as T;
		}
		return Default;
	}

	public static void DoNothing(Vector3 mousePosition)
	{
	}

	public static IEnumerator DoNothingCoroutine()
	{
		yield break;
	}

	/// <summary>
	/// An enum value kept as a state: made from any Enum, cast back with (GameState)currentState,
	/// and equal to the enum value it holds. Before the first push it holds nothing.
	/// </summary>
	public struct State
	{
		private Enum _value;

		public static implicit operator State(Enum value)
		{
			State state = new State();
			state._value = value;
			return state;
		}

		public static explicit operator Enum(State state)
		{
			return state._value;
		}

		public static bool operator ==(State state, Enum value)
		{
			return object.Equals(state._value, value);
		}

		public static bool operator !=(State state, Enum value)
		{
			return !object.Equals(state._value, value);
		}

		public override bool Equals(object obj)
		{
			if (obj is State)
			{
				return object.Equals(_value, ((State)obj)._value);
			}
			return object.Equals(_value, obj);
		}

		public override int GetHashCode()
		{
			return _value == null ? 0 : _value.GetHashCode();
		}

		public override string ToString()
		{
			return _value == null ? string.Empty : _value.ToString();
		}
	}
}
