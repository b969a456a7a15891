/*
 * Closed door state: turns on any Animator on the renderer's object and shows the closed sprite;
 * DoorOpenState turns that Animator off again.
 */
using LanrarixGames.StateMachine;
using UnityEngine;

namespace Framework.Gameplay
{
    public class DoorCloseState : State<Actor> 
    {
        [SerializeField]
        private Sprite _closeSprite;

        public override void Enter()
        {
            base.Enter();

            //check if we got an animator
            if (machine.Renderer.GetComponent<Animator>() != null)
            {
                machine.Renderer.GetComponent<Animator>().enabled = true;
            }

          
            machine.Renderer.sprite = _closeSprite;
        }
    }
}
