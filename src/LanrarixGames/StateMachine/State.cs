/*
 * Base classes for the states a MachineBehaviour runs. The machine hands itself over through
 * SetMachine, then calls Exit and Enter as it switches states.
 */
using UnityEngine;

namespace LanrarixGames.StateMachine
{
    // A state is a component on its machine's own object.
    public abstract class State : MonoBehaviour
    {
        public virtual void SetMachine(MachineBehaviour machine)
        {
        }

        public virtual void Enter()
        {
        }

        public virtual void Exit()
        {
        }
    }

    public abstract class State<T> : State where T : MachineBehaviour
    {
        protected T machine;

        public override void SetMachine(MachineBehaviour machine)
        {
            // The as cast gives null when the machine is not a T.
            this.machine = machine as T;
        }
    }
}
