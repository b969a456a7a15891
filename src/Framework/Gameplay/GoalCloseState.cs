/*
 * Goal state that plays a closing animation once on Spine track 0 and then loops a second
 * animation; it does nothing when the goal has no Animator.
 */
using LanrarixGames.StateMachine;
using Spine;

namespace Framework.Gameplay
{
    public class GoalCloseState : State<GoalObject>
    {
        [UnityEngine.SerializeField]
        private string _closeEnterAnimation;

        [UnityEngine.SerializeField]
        private string _closeLoopAnimation;

        public override void Enter()
        {
            base.Enter();

            if(machine.Animator != null)
            {
                // Subscribed before the animation starts and removed in Exit, so the handler only
                // runs while this state is active.
                machine.Animator.AnimationState.Complete += OnCompleteAnimationHandler;
                machine.Animator.AnimationState.SetAnimation(0, _closeEnterAnimation, false);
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
            // Only the end of the entry animation starts the loop; completions of any other
            // animation are ignored.
            if (track.Animation.Name.Equals(_closeEnterAnimation))
            {
                machine.Animator.AnimationState.SetAnimation(0, _closeLoopAnimation, true);
            }
            
        }
    }
}
