// Stand-in for the game engine's scripting API (UnityEngine): coroutines and the yield instructions (game time), WWW's URL escaping.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, EndOfFrame, Seconds, Other }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		readonly List<Coroutine> _waiters = new List<Coroutine>();
		Wait _wait;
		int _frame;
		double _due;
		Coroutine _child;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			_stack.Push(routine);
		}

		internal bool Ready(Wait phase)
		{
			switch (_wait)
			{
				case Wait.Frame: return phase == Wait.Frame && Engine.frameCount > _frame;
				case Wait.EndOfFrame: return phase == Wait.EndOfFrame && (Engine.frameCount > _frame || _frame == Engine.frameCount);
				case Wait.Seconds: return phase == Wait.Frame && Engine.frameCount > _frame && Engine.TimeReached(_due);
				default: return _child == null && phase == Wait.Frame && Engine.frameCount > _frame;
			}
		}

		internal void Advance()
		{
			while (!done)
			{
				IEnumerator top = _stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Engine.Report(e);
					Finish();
					return;
				}
				if (done) return;
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0) { Finish(); return; }
					continue;
				}
				object y = top.Current;
				_frame = Engine.frameCount;
				_child = null;
				if (y is IEnumerator)
				{
					_stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds)
				{
					_wait = Wait.Seconds;
					_due = Engine.time + ((WaitForSeconds)y).seconds;
				}
				else if (y is WaitForEndOfFrame) _wait = Wait.EndOfFrame;
				else if (y is Coroutine && !((Coroutine)y).done)
				{
					_wait = Wait.Other;
					_child = (Coroutine)y;
					_child._waiters.Add(this);
				}
				else _wait = Wait.Frame;
				return;
			}
		}

		void Finish()
		{
			done = true;
			foreach (Coroutine w in _waiters.ToArray())
			{
				if (w.done || w._child != this) continue;
				w._child = null;
				if (!w.owner.destroyed && w.owner.gameObject.activeInHierarchy) w.Advance();
				else w.done = true;
			}
			_waiters.Clear();
		}
	}

	public sealed class WWW
	{
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}
}
