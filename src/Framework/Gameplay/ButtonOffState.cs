/*
 * Off state for a button: shows its sprite and broadcasts ToggleBut with false so doors requiring
 * this button react.
 */
using LanrarixGames.EventSystem;
using LanrarixGames.StateMachine;
using UnityEngine;

namespace Framework.Gameplay
{
    public class ButtonOffState : State<ButtonObject>
    {
        [SerializeField]
        private Sprite _sprite;

        public override void Enter()
        {
            base.Enter();
            machine.Renderer.sprite = _sprite;
            Messenger.Broadcast("ToggleBut", machine, false);
        }
    }
}
