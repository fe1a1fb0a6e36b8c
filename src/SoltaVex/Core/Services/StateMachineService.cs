using System;
using System.Collections.Generic;

namespace SoltaVex.Core.Services
{
    /// <summary>
    /// A service that is in exactly one state of T at a time. SetState leaves the current state and
    /// enters the new one; subclasses hook LeaveState and EnterState (calling the base, which raises
    /// the events), listeners get OnLeaveState, OnEnterState and then OnChangeState(from, to).
    /// Setting the state it is already in does nothing.
    /// </summary>
    public abstract class StateMachineService<T> : ServiceBase
    {
        protected T _currentState;

        public event Action<T> OnEnterState;
        public event Action<T> OnLeaveState;
        public event Action<T, T> OnChangeState;

        public T currentState
        {
            get { return _currentState; }
        }

        public void SetState(T state)
        {
            if (EqualityComparer<T>.Default.Equals(_currentState, state))
            {
                return;
            }

            T previousState = _currentState;
            LeaveState(previousState);
            _currentState = state;
            EnterState(state);

            if (OnChangeState != null)
            {
                OnChangeState(previousState, state);
            }
        }

        protected virtual void EnterState(T state)
        {
            if (OnEnterState != null)
            {
                OnEnterState(state);
            }
        }

        protected virtual void LeaveState(T state)
        {
            if (OnLeaveState != null)
            {
                OnLeaveState(state);
            }
        }
    }
}
