/*
 * Drives the player actor through node-to-node movement by reacting to "EnterNode", "ExitNode" and
 * "MoveToNode" messages, and handles only those about itself. OnExitNode records the node being
 * left and removes the player from it. OnEnterNode sets the sprite height, works out the facing
 * direction, starts the run state and flags a closed door, a portal or an open goal on the new
 * node. OnMoveToNode then acts on those flags by ending the game, teleporting or winning, and
 * otherwise settles into the idle run state. The flags are the state the two handlers share.
 */
namespace Framework.Gameplay
{
    using Com.LuisPedroFonseca.ProCamera2D;
    using LanrarixGames.EventSystem;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class PlayerObject : Actor
    {
        /// <summary>
        /// Facing directions, each tagged with a string prefix attribute.
        /// </summary>
        public enum Directions
        {
            [StringValue("sv_")]
            Side,

            [StringValue("bv_")]
            Up,

            [StringValue("fv_")]
            Down,
        }

        [SerializeField] private DropProgress dropProgress;
        public DropProgress DropProgress { get => dropProgress; }

        [SerializeField] private GameObject efxVictoryPrefab;
        [SerializeField] private GameObject txtTutorial5;

        [SerializeField] private float _defaultOffsetY;
        public float DefaultOffsetY { get { return _defaultOffsetY; } }

        [SerializeField] private float _dropAndPickOffsetY;
        public float DropAndPickOffsetY { get { return _dropAndPickOffsetY; } }

        private Vector2Int _prevNode;
        public Vector2Int PrevNode
        {
            get
            {
                return _prevNode;
            }
            set
            {
                _prevNode = value;
            }
        }

        private Directions _direction;
        public Directions Direction { get { return _direction; } }

        /// <summary>
        /// Set in OnEnterNode and consumed in OnMoveToNode, and each one locks input when it is
        /// set.
        /// </summary>
        private bool isGoal;
        private bool isElectric;
        private bool isPortal;

        public override void Initialize()
        {
            base.Initialize();

            isGoal = false;
            isElectric = false;
        }

        private void OnEnable()
        {
            Messenger.AddListener("LoseGame", OnLoseGame);

            Messenger.AddListener<Actor, NodeContainer>("EnterNode", OnEnterNode);
            Messenger.AddListener<Actor, NodeContainer>("ExitNode", OnExitNode);
            // Each subscription is removed in OnDisable, but only if the message is still
            // registered.
            Messenger.AddListener<Actor, NodeContainer>("MoveToNode", OnMoveToNode);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (Messenger.HasEvent("LoseGame"))
            {
                Messenger.RemoveListener("LoseGame", OnLoseGame);
            }

            if (Messenger.HasEvent("EnterNode"))
            {
                Messenger.RemoveListener<Actor, NodeContainer>("EnterNode", OnEnterNode);
            }

            if (Messenger.HasEvent("ExitNode"))
            {
                Messenger.RemoveListener<Actor, NodeContainer>("ExitNode", OnExitNode);
            }

            if (Messenger.HasEvent("MoveToNode"))
            {
                Messenger.RemoveListener<Actor, NodeContainer>("MoveToNode", OnMoveToNode);
            }
        }

        /// <summary>
        /// Waits half a second, turns on camera following on both axes and applies a zoom step of
        /// -5 with zero duration.
        /// </summary>
        IEnumerator ZoomIn()
        {
            yield return new WaitForSeconds(0.5f);
            ProCamera2D.Instance.FollowHorizontal = true;
            ProCamera2D.Instance.FollowVertical = true;

            ProCamera2D.Instance.Zoom(-5f, 0f, EaseType.EaseInOut);
        }

        private void OnMoveToNode(Actor actor, NodeContainer node)
        {
            if (actor != this)
            {
                return;
            }

            // A closed door entered earlier ends the game as a loss before any direction or
            // tutorial handling.
            if (isElectric)
            {
                ChangeState<PlayerLoseState>();

                GameplayManager.Instance.GameEnd();
                SoundManager.StopMusic();

                return;
            }

            if (isPortal)
            {
                var portal = node.FirstObjectOfType<PortalObject>();
                // Teleports to the portal's LinkedNode and unlocks the input that OnEnterNode
                // locked.
                actor.NodeTransform.Teleport(portal.LinkedNode.x, portal.LinkedNode.y, false);
                isPortal = false;
                Statics.IsInputLocked = false;

                ChangeState<PlayerPortalState>();

                return;
            }

            if (isGoal)
            {
                SoundManager.StopMusic();
                GameplayManager.Instance.GameEnd();
                ChangeState<PlayerVictoryState>();

                var txtVictory = Instantiate<GameObject>(efxVictoryPrefab);
                // The victory effect is spawned one unit above the player.
                txtVictory.transform.position = CachedTransform.position + new Vector3(0, 1, 0);

                return;
            }

            // Horizontal movement wins over vertical, and if neither coordinate changed the
            // previous direction is kept. Example: moving from (2,3) to (2,4) gives Up.
            if (actor.NodeTransform.CurrentX != _prevNode.x)
            {
                _direction = Directions.Side;
            }
            else if (actor.NodeTransform.CurrentY > _prevNode.y)
            {
                _direction = Directions.Up;
            }
            else if (actor.NodeTransform.CurrentY < _prevNode.y)
            {
                _direction = Directions.Down;
            }

            // Standing on a button shows tutorial 6 anchored to the move-left button, and its
            // callback performs a long drop left and hides the tutorial 5 text.
            if (node.FirstObjectOfType<ButtonObject>() != null)
            {
                TutorialManager.Instance.GetTutByIndex(6).
                Show(() => { InputHandler.LongDropLeft(); DeactiveTutorial5(); }, InputHandler.MoveLeftButton.transform.position, new Vector2(168, 177), InputHandler.MoveLeftButton.gameObject, true);
            }

            ChangeState<PlayerRunIdleState>();
        }

        private void OnEnterNode(Actor actor, NodeContainer node)
        {
            if (actor != this)
            {
                return;
            }

            // With no objects on the node the sprite sits at the default height. With drop
            // controls present it is raised above the last one in the list, so a crate renderer at
            // y 0.5 with an offset of 0.2 gives 0.7. Otherwise the height is left unchanged.
            if (node.NodeObjects.Count == 0)
            {
                Animator.transform.localPosition = new Vector3(0, DefaultOffsetY, 0);
            }
            else
            {
                List<DropControlObject> dropCtrls = node.GetObjectsOfType<DropControlObject>();
                if (dropCtrls.Count > 0)
                {
                    Animator.transform.localPosition = new Vector3(0, dropCtrls[dropCtrls.Count - 1].Renderer.transform.localPosition.y + DropAndPickOffsetY, 0);
                }
            }

            if (actor.NodeTransform.CurrentX != _prevNode.x)
            {
                _direction = Directions.Side;
            }
            else if (actor.NodeTransform.CurrentY > _prevNode.y)
            {
                _direction = Directions.Up;
            }
            else if (actor.NodeTransform.CurrentY < _prevNode.y)
            {
                _direction = Directions.Down;
            }
            else
            {
                if (_direction == Directions.Up)
                {
                    _direction = Directions.Down;
                }
                else if (_direction == Directions.Down)
                {
                    _direction = Directions.Up;
                }
            }

            ChangeState<PlayerRunState>();

            // These three checks return before AddObject, so on a closed door, a portal or an open
            // goal the player is never added to the node.
            var door = node.FirstObjectOfType<DoorObject>();
            if (door != null && door.IsCurrentState<DoorCloseState>())
            {
                isElectric = true;
                SoundManager.PlaySound("electric_01");
                SoundManager.PlaySoundWithDelay("scream_01", 0.05f, true);
                Statics.IsInputLocked = true;
                return;
            }

            if (node.FirstObjectOfType<PortalObject>() != null)
            {
                isPortal = true;
                SoundManager.PlaySound("portal_01");
                Statics.IsInputLocked = true;
                return;
            }

            var goal = node.FirstObjectOfType<GoalObject>();
            if (goal != null && goal.IsCurrentState<GoalOpenState>())
            {
                isGoal = true;
                SoundManager.PlaySound("goal_01");
                Statics.IsInputLocked = true;

                // Hide goal animation
                Destroy(goal.gameObject);
                return;
            }

            // Add Player to new node
            node.AddObject(this);
        }

        private void OnExitNode(Actor actor, NodeContainer node)
        {
            if (actor != this)
            {
                return;
            }

            // Saved before leaving so the next enter and move handlers can compare coordinates
            // against it.
            _prevNode = this.NodeTransform.NodePosition;

            // Remove Player from old LastNode
            node.RemoveObject(this);
        }

        private void OnLoseGame()
        {
            ChangeState<PlayerLoseState>();
        }

        /// <summary>
        /// Each of Drop and Pick plays its sound effect before switching to the matching state.
        /// </summary>
        public void Drop()
        {
            SoundManager.PlaySound("drop_01");
            ChangeState<PlayerDropState>();
        }

        public void Pick()
        {
            SoundManager.PlaySound("pick_01");
            ChangeState<PlayerPickState>();
        }

        /// <summary>
        /// Shows the tutorial 5 text object. DeactiveTutorial5 hides it again, including from the
        /// tutorial 6 callback.
        /// </summary>
        public void ActiveTutorial5()
        {
            txtTutorial5.SetActive(true);
        }

        public void DeactiveTutorial5()
        {
            txtTutorial5.SetActive(false);
        }
    }
}
