using System;
using UnityEngine;

namespace LanrarixGames.StateMachine
{
    // Runs the State components of its own object, one at a time.
    public class MachineBehaviour : MonoBehaviour
    {
        private State[] _states = new State[0];
        private State _currentState;

        // Entered by Initialize; without it the first State component is.
        public Type StartingStateType { get; set; }

        protected virtual void Awake()
        {
            _states = GetComponents<State>();
            foreach (var state in _states)
                state.SetMachine(this);
        }

        protected virtual void Start()
        {
            Initialize();
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void Initialize()
        {
            var start = Array.Find(_states, s => s.GetType() == StartingStateType);
            Enter(start != null ? start : _states.Length > 0 ? _states[0] : null);
        }

        // Does nothing when T is already current or not on the object.
        public void ChangeState<T>() where T : State
        {
            var next = Array.Find(_states, s => s is T);
            if (next != null && !(_currentState is T))
                Enter(next);
        }

        public bool IsCurrentState<T>() where T : State => _currentState is T;

        private void Enter(State state)
        {
            if (_currentState != null)
                _currentState.Exit();
            _currentState = state;
            if (_currentState != null)
                _currentState.Enter();
        }
    }
}
