/*
 * Runs one active input state at a time, built from delegates that a StateMachineBase supplies,
 * and switches between states with coroutines. PushState builds a GameState from the caller's
 * "InputHandler", "EnterState" and "ExitState" delegates, using do-nothing defaults when they are
 * absent, then starts ChangeState. ChangeState runs the old state's exit and then the new state's
 * enter. During that time the current state is an empty GameState, so HandleClick input is dropped
 * until the new state has entered.
 */
using System;
using System.Collections;
using UnityEngine;

public class StateStack : SingletonComponent<StateStack>
{
	private GameState _currentState;
	// The state last pushed: it becomes current once it has entered.
	private GameState _nextState;

	public void Awake ()
	{
		base.Awake();
		// Only the instance the base class kept creates the starting empty state.
		if (_instance == this)
		{
			_currentState = new GameState();
		}
	}

	public void HandleClick(Vector3 mousePosition)
	{
		_currentState.HandleInput(mousePosition);
	}

	public void PushState(Enum state, StateMachineBase callingObject)
	{
		callingObject.currentState = state;
		GameState newState = new GameState(callingObject.ConfigureDelegate<Action<Vector3>>("InputHandler", StateMachineBase.DoNothing),
		                               callingObject.ConfigureDelegate<Func<IEnumerator>>("EnterState", StateMachineBase.DoNothingCoroutine),
		                               callingObject.ConfigureDelegate<Func<IEnumerator>>("ExitState", StateMachineBase.DoNothingCoroutine));
		StartCoroutine(ChangeState(newState));
	}

	private IEnumerator ChangeState (GameState newGameState)
	{
		// The state left is the one last pushed, even while it is still entering.
		GameState oldGameState = _nextState ?? _currentState;
		_nextState = newGameState;
		// Putting an empty state in place before the exit runs sends input during the transition
		// nowhere.
		PopState();
		yield return StartCoroutine(oldGameState.ExitState());
		yield return StartCoroutine(newGameState.EnterState());
		// A state pushed meanwhile becomes current when it has entered, not this one.
		if (_nextState == newGameState)
		{
			_currentState = newGameState;
		}
	}

	private void PopState()
	{
		_currentState = new GameState();
	}

	public class GameState
	{
		public Func<IEnumerator> EnterState;
		public Func<IEnumerator> ExitState;
		private Action<Vector3> _handlerFunction;

		public GameState (Action<Vector3> handlerFunction, Func<IEnumerator> enterState, Func<IEnumerator> exitState)
		{
			_handlerFunction = handlerFunction;
			EnterState = enterState;
			ExitState = exitState;
		}

		public GameState()
		{
			_handlerFunction = DefaultAction;
			EnterState = DefaultStateTransition;
			ExitState = DefaultStateTransition;
		}

		private void DefaultAction (Vector3 mousePosition)
		{
			
		}

		private IEnumerator DefaultStateTransition()
		{
			yield break;
		}

		public void HandleInput (Vector3 mousePosition)
		{
			if (_handlerFunction != null)  _handlerFunction(mousePosition);
		}
	}
}
