namespace Framework.Gameplay
{
    using LanrarixGames.EventSystem;
    using LanrarixGames.StateMachine;
    using Spine;
    using UnityEngine;

    public class PlayerVictoryState : State<PlayerObject>
    {
        [SerializeField] private string _animation;

        public override void Enter()
        {
            base.Enter();
            // Plays once, facing the current direction; its end opens the win panel.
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
            Messenger.Broadcast("WinGame");
        }
    }
}
