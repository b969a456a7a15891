/*
 * An undoable command that places a DropControlObject on the actor's current board node. Execute
 * makes a player drop, activates and positions the object, swaps its buttons and adds it to the
 * node. Undo reverses each of these steps on the node saved by Execute, so it must follow an
 * Execute on the same instance. FixPosition restacks the control sprite and the player's animator
 * by how many drop controls share the node.
 */
using UnityEngine;

namespace Framework.Gameplay
{
    public class DropControl : InputCommand
    {
        private BoardMaker _board;
        private DropControlObject _controlObject;
        private NodeContainer _node;

        public DropControl(BoardMaker board, DropControlObject controlObject)
        {
            _board = board;
            _controlObject = controlObject;
        }

        public override void Execute(Actor actor)
        {
            if (actor is PlayerObject)
            {
                PlayerObject player = (PlayerObject) actor;
                player.Drop();
            }

            // Kept in a field so Undo removes the object from this node even if the actor has
            // moved since.
            _node = actor.NodeTransform.CurrentNode;
            _controlObject.gameObject.SetActive(true);
            _controlObject.NodeTransform
                .Initialize(_controlObject, _board, _node.X, _node.Y);
            // While placed, the main button is hidden and disabled and the pick button is shown;
            // Undo restores the reverse.
            _controlObject.Button.interactable = false;
            _controlObject.Button.gameObject.SetActive(false);
            _controlObject.PickButton.gameObject.SetActive(true);
            _node.AddObject(_controlObject);
            FixPosition();
        }

        public override void Undo(Actor actor)
        {
            if (_controlObject != null)
            {
                if (actor is PlayerObject)
                {
                    PlayerObject player = (PlayerObject) actor;
                    player.Pick();
                }

                _controlObject.Button.interactable = true;
                _controlObject.Button.gameObject.SetActive(true);
                _controlObject.PickButton.gameObject.SetActive(false);
                _controlObject.gameObject.SetActive(false);
                _node.RemoveObject(_controlObject);
                // Runs after RemoveObject, so the player rests on the controls still on the tile, or
                // on the ground when none is left.
                FixPosition();
            }
        }

        private void FixPosition()
        {
            // On an empty node, positions are left unchanged.
            if (_node.NodeObjects.Count > 0)
            {
                float addY = 0.12f;
                // With 3 drop controls, the sprite's y is (3 - 1) * 0.12 = 0.24 and OffsetZ is
                // 0.03.
                int dropControlObjectCount = _node.CountObjectOfType<DropControlObject>();
                _controlObject.Renderer.transform.localPosition = 
                    new Vector3(0, (dropControlObjectCount - 1) * addY, 0);

                _controlObject.Renderer.gameObject.
                    GetComponent<Util.AutoSortingLayer>().
                    OffsetZ = (dropControlObjectCount * 0.01f);

                PlayerObject playerObject = _node.FirstObjectOfType<PlayerObject>();
                
                // raise the player above the stacked controls, or put it back on the ground
                if (playerObject != null)
                {
                    // With controls present, the player sits at the sprite's y plus
                    // DropAndPickOffsetY; otherwise it returns to DefaultOffsetY.
                    playerObject.Animator.transform.localPosition = new Vector3(0, dropControlObjectCount > 0 ?
                        _controlObject.Renderer.transform.localPosition.y + 
                            playerObject.DropAndPickOffsetY : playerObject.DefaultOffsetY, 0);
                }
            }
        }
    }
    
    /// <summary>
    /// Base type for actor commands that pair each Execute with an Undo.
    /// </summary>
    public abstract class InputCommand
    {
        public InputHandler Handler
        {
            get; set;
        }
        
        public abstract void Execute(Actor actor);
        public abstract void Undo(Actor actor);
    }
}
