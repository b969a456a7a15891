namespace Framework.Gameplay
{
    using LanrarixGames.StateMachine;
    using Spine;
    using UnityEngine;

    public class PlayerPortalState : State<PlayerObject>
    {
        [SerializeField] private string _animation;

        public override void Enter()
        {
            base.Enter();
            // Plays once, facing the current direction; its end returns to run-idle.
            machine.Animator.AnimationState.Complete += OnCompleteAnimationHandler;
            machine.Animator.AnimationState.SetAnimation(0, machine.Direction.GetStringValue() + _animation, false);
        }

        public override void Exit()
        {
            base.Exit();
            machine.Animator.AnimationState.Complete -= OnCompleteAnimationHandler;
        }

        private void OnCompleteAnimationHandler(TrackEntry track)
        {
            machine.ChangeState<PlayerRunIdleState>();
        }
    }
}
