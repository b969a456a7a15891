/*
 * A floor button turns on when a Player- or Control-tagged actor enters its node and turns off
 * once no such actor remains there. While enabled, it listens for EnterNode and ExitNode and
 * switches between ButtonOnState and ButtonOffState, which broadcast the change.
 */
using LanrarixGames.EventSystem;
using LanrarixGames.StateMachine;
using UnityEngine;

namespace Framework.Gameplay
{
    // button object
    public class ButtonObject : Actor
    {
        void OnEnable()
        {
            Messenger.AddListener<Actor, NodeContainer>("EnterNode", OnEnterNode);
            Messenger.AddListener<Actor, NodeContainer>("ExitNode", OnExitNode);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Checks that the event exists before removing the listener.
            if (Messenger.HasEvent("EnterNode"))
                Messenger.RemoveListener<Actor, NodeContainer>("EnterNode", OnEnterNode);
            
            if (Messenger.HasEvent("ExitNode"))
                Messenger.RemoveListener<Actor, NodeContainer>("ExitNode", OnExitNode);
            
        }

        private void OnEnterNode(Actor actor, NodeContainer node)
        {
            // Only events for this button's own cell matter; Equals compares grid X and Y.
            if (NodeTransform.CurrentNode.Equals(node))
            {
                if (actor.CompareTag("Player") || actor.CompareTag("Control"))
                {
                    ChangeState<ButtonOnState>();
                }
            }
        }

        private void OnExitNode(Actor actor, NodeContainer node)
        {
            if (NodeTransform.CurrentNode.Equals(node))
            {
                if (actor.CompareTag("Player") || actor.CompareTag("Control"))
                {
                    // With two tagged actors on the button, one leaving keeps it on because the
                    // other is still found in NodeObjects.
                    bool empty = true;
                    foreach (Actor ac in node.NodeObjects)
                    {
                        if (ac.CompareTag("Player") || ac.CompareTag("Control"))
                        {
                            empty = false;
                            break;
                        }
                    }

                    if (empty) ChangeState<ButtonOffState>();
                }
            }
        }    
    }
}
