/*
 * Keeps an actor's grid coordinates and moves its transform between board nodes, announcing each
 * change through Messenger as "ExitNode" and "EnterNode", plus "MoveToNode" when an animated move
 * finishes. One of the Initialize overloads must run first, because every other member reads the
 * board, transform and actor set there. Each move accepts a target only when that node exists and
 * is Moveable. ExitNode is broadcast before that check, so a refused move still announces an exit.
 * Teleport and the single-step methods reposition instantly, while MoveTo tweens over 0.3 seconds.
 */
namespace Framework.Gameplay
{
    using DG.Tweening;
    using LanrarixGames.EventSystem;
    using UnityEngine;

    public class NodeTransform : MonoBehaviour
    {
        private Vector2Int _curNodePosition;
        private BoardMaker _boardMaker;
        private Transform _trans;
        private Actor _actor;
        private Tweener _moveTween;

        public int CurrentX { get { return _curNodePosition.x; } }
        public int CurrentY { get { return _curNodePosition.y; } }
        public Vector2Int NodePosition { get { return _curNodePosition; } }
        /// <summary>
        /// Looked up on every access; it is null when the coordinates fall outside the board.
        /// </summary>
        public NodeContainer CurrentNode { get { return _boardMaker.GetNode(_curNodePosition); } }

        /// <summary>
        /// The null checks cover an object disabled before Initialize, or one sitting off the
        /// board.
        /// </summary>
        private void OnDisable()
        {
            if (_boardMaker != null && CurrentNode != null)
            {
                Messenger.Broadcast<Actor, NodeContainer>("ExitNode", _actor, CurrentNode);
            }
        }

        /// <summary>
        /// The coordinates are set before Teleport runs, so the ExitNode that Teleport broadcasts
        /// names the starting node itself. If that node is refused, the coordinates stay set but
        /// the transform is not moved.
        /// </summary>
        public void Initialize(Actor actor, BoardMaker boardMaker, int x, int y)
        {
            _actor = actor;
            _boardMaker = boardMaker;
            _curNodePosition.x = x;
            _curNodePosition.y = y;
            _trans = transform;
            Teleport(x, y, true);
        }

        public void Initialize(Actor actor, BoardMaker boardMaker, int x, int y, Transform parent)
        {
            _actor = actor;
            _boardMaker = boardMaker;
            _curNodePosition.x = x;
            _curNodePosition.y = y;
            _trans = transform;
            // The parent is set before Teleport assigns the world position, so the object still
            // lands on the node's center.
            _trans.parent = parent;
            Teleport(x, y, true);
        }

        public void Initialize(Actor actor, BoardMaker boardMaker, Vector2Int startingPos)
        {
            _actor = actor;
            _boardMaker = boardMaker;
            _curNodePosition = startingPos;
            _trans = transform;
            Teleport(startingPos, true);
        }

        public void Initialize(Actor actor, BoardMaker boardMaker, Vector2Int startingPos, Transform parent)
        {
            _actor = actor;
            _boardMaker = boardMaker;
            _curNodePosition = startingPos;
            _trans = transform;
            _trans.parent = parent;
            Teleport(startingPos, true);
        }

        public void Teleport(Vector2Int nodePos, bool updateEnterNode = true)
        {
            Teleport(nodePos.x, nodePos.y, updateEnterNode);
        }

        /// <summary>
        /// Moves instantly; passing updateEnterNode as false suppresses EnterNode but still
        /// broadcasts ExitNode.
        /// </summary>
        public void Teleport(int x, int y, bool updateEnterNode = true)
        {
            Messenger.Broadcast<Actor,NodeContainer>("ExitNode", _actor, CurrentNode);
            NodeContainer node = _boardMaker.GetNode(x, y);
            if (node != null && node.Moveable)
            {
                _curNodePosition.x = x;
                _curNodePosition.y = y;
                _trans.position = node.CenterPostion;
                if (updateEnterNode)
                {
                    Messenger.Broadcast<Actor, NodeContainer>("EnterNode", _actor, node);
                }
            }
        }

        public virtual void MoveTo(Vector2Int position, bool updateEnterNode = true)
        {
            MoveTo(position.x, position.y, updateEnterNode);
        }

        /// <summary>
        /// The coordinates update immediately while the transform is still tweening, so EnterNode
        /// fires at the start of the move and MoveToNode only at its end.
        /// </summary>
        public virtual void MoveTo(int x, int y, bool updateEnterNode = true)
        {
            Messenger.Broadcast<Actor, NodeContainer>("ExitNode", _actor, CurrentNode);
            NodeContainer node = _boardMaker.GetNode(x, y);
            if (node != null && node.Moveable)
            {
                _curNodePosition.x = x;
                _curNodePosition.y = y;
                if (_moveTween != null)
                {
                    // Killing the running tween without completing it skips its OnComplete, so an
                    // interrupted move never broadcasts MoveToNode.
                    _moveTween.Kill(false);
                    _moveTween = null;
                }

                _moveTween = _trans.DOMove(node.CenterPostion, 0.3f).SetEase(Ease.OutQuad).OnComplete(()=> { Messenger.Broadcast<Actor, NodeContainer>("MoveToNode", _actor, node); });
                if (updateEnterNode)
                {
                    Messenger.Broadcast<Actor, NodeContainer>("EnterNode", _actor, node);
                }
            }
        }

        /// <summary>
        /// Single-step moves are instant and always broadcast EnterNode; MoveDown, MoveRight and
        /// MoveLeft follow the same pattern with y-1, x+1 and x-1.
        /// </summary>
        public virtual void MoveUp()
        {
            Messenger.Broadcast<Actor, NodeContainer>("ExitNode", _actor, CurrentNode);
            NodeContainer node = _boardMaker.GetNode(_curNodePosition.x, _curNodePosition.y + 1);
            if (node != null && node.Moveable)
            {
                _trans.position = node.CenterPostion;
                _curNodePosition.y = _curNodePosition.y + 1;
                Messenger.Broadcast<Actor, NodeContainer>("EnterNode", _actor, node);
            }
        }

        public virtual void MoveDown()
        {
            Messenger.Broadcast<Actor, NodeContainer>("ExitNode", _actor, CurrentNode);
            NodeContainer node = _boardMaker.GetNode(_curNodePosition.x, _curNodePosition.y - 1);
            if (node != null && node.Moveable)
            {
                _trans.position = node.CenterPostion;
                _curNodePosition.y = _curNodePosition.y - 1;
                Messenger.Broadcast<Actor, NodeContainer>("EnterNode", _actor, node);
            }
        }

        public virtual void MoveRight()
        {
            Messenger.Broadcast<Actor, NodeContainer>("ExitNode", _actor, CurrentNode);
            NodeContainer node = _boardMaker.GetNode(_curNodePosition.x + 1, _curNodePosition.y);
            if (node != null && node.Moveable)
            {
                _trans.position = node.CenterPostion;
                _curNodePosition.x = _curNodePosition.x + 1;
                Messenger.Broadcast<Actor, NodeContainer>("EnterNode", _actor, node);
            }
        }

        public virtual void MoveLeft()
        {
            Messenger.Broadcast<Actor, NodeContainer>("ExitNode", _actor, CurrentNode);
            NodeContainer node = _boardMaker.GetNode(_curNodePosition.x - 1, _curNodePosition.y);
            if (node != null && node.Moveable)
            {
                _trans.position = node.CenterPostion;
                _curNodePosition.x = _curNodePosition.x - 1;
                Messenger.Broadcast<Actor, NodeContainer>("EnterNode", _actor, node);
            }
        }
    }
}
