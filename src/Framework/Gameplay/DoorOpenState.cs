/*
 * Open door state: disables any Animator on the renderer's object, then shows the open sprite;
 * DoorCloseState re-enables that Animator.
 */
using LanrarixGames.StateMachine;
using UnityEngine;

namespace Framework.Gameplay
{
    public class DoorOpenState : State<DoorObject> 
    {
        [SerializeField]
        private Sprite _openSprite;

        public override void Enter()
        {
            base.Enter();

            //check if we got an animator
            if (machine.Renderer.GetComponent<Animator>() != null)
            {
                machine.Renderer.GetComponent<Animator>().enabled = false;
            }


            machine.Renderer.sprite = _openSprite;
        }
    }
}
