namespace Framework.Gameplay
{
    using LanrarixGames.StateMachine;
    using UnityEngine;

    public class PlayerRunState : State<PlayerObject>
    {
        [SerializeField] private string _animation;

        public override void Enter()
        {
            base.Enter();
            // Loops, facing the current direction.
            machine.Animator.AnimationState.SetAnimation(0, machine.Direction.GetStringValue() + _animation, true);
        }
    }
}
