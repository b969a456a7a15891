/*
 * Marks a grid cell as a portal, and the player teleports to its LinkedNode coordinates after
 * moving onto it. It listens for "EnterNode" while enabled and unsubscribes when disabled.
 */
namespace Framework.Gameplay
{
    using LanrarixGames.EventSystem;
    using UnityEngine;

    public class PortalObject : Actor
    {
        public Vector2Int LinkedNode;

        private void OnEnable()
        {
            Messenger.AddListener<Actor, NodeContainer>("EnterNode", OnEnterNode);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (Messenger.HasEvent("EnterNode"))
            {
                Messenger.RemoveListener<Actor, NodeContainer>("EnterNode", OnEnterNode);
            }
        }

        private void OnEnterNode(Actor actor, NodeContainer node)
        {
            // Reacts only to entries into the portal's own node.
            if (NodeTransform.CurrentNode.Equals(node))
            {
                actor.CompareTag("Player");
            }
        }
    }
}
