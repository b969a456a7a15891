/*
 * Plays the goal's opening animation once on Spine track 0 when the state is entered, then
 * switches that track to a looping animation when the opening one completes. The completion
 * handler is attached in Enter and detached in Exit.
 */
namespace Framework.Gameplay
{
    using LanrarixGames.StateMachine;
    using Spine;
    using UnityEngine;

    public class GoalOpenState : State<GoalObject>
    {
        [SerializeField] private string _openEnterAnimation;
        [SerializeField] private string _openLoopAnimation;

        public override void Enter()
        {
            base.Enter();

            if (machine.Animator != null)
            {
                machine.Animator.AnimationState.Complete += OnCompleteAnimationHandler;
                machine.Animator.AnimationState.SetAnimation(0, _openEnterAnimation, false);
            }
        }

        public override void Exit()
        {
            base.Exit();

            if (machine.Animator != null)
            {
                machine.Animator.AnimationState.Complete -= OnCompleteAnimationHandler;
            }
        }

        private void OnCompleteAnimationHandler(TrackEntry track)
        {
            // Completions of any other animation on the state are ignored.
            if (track.Animation.Name.Equals(_openEnterAnimation))
            {
                machine.Animator.AnimationState.SetAnimation(0, _openLoopAnimation, true);
            }
        }
    }

}
