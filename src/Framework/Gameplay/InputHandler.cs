/*
 * Routes on-screen button input to a grid-bound actor through command objects that can be undone
 * and redone. Initialize wires each button's click, long-click and press-progress events to
 * handlers. A directional click either moves the actor one node, when that node exists, or, while
 * a drop is pending, places that direction's drop-control object; pick buttons lift such objects
 * off the actor's node again. Moves, drops and pickups all pass through ExecuteCommand, which
 * clears the redo stack and appends to a capped undo list, while Undo and Redo move commands
 * between the two. Initialize must run before any input arrives, because the history collections
 * and drop controls are created there.
 */
namespace Framework.Gameplay
{
    using DG.Tweening;
    using Framework.Util;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class InputHandler : MonoBehaviour
    {
        [SerializeField] private LongClickButton _moveUpBtn;
        [SerializeField] private LongClickButton _moveDownBtn;
        [SerializeField] private LongClickButton _moveLeftBtn;
        [SerializeField] private LongClickButton _moveRightBtn;
        /// <summary>
        /// The plain direction buttons do two jobs: their interactable flag gates movement in the
        /// Move handlers, and their identity is matched against DropControlObject.Button in Pickup.
        /// </summary>
        [SerializeField] private Button _moveUp;
        [SerializeField] private Button _moveUpPick;
        [SerializeField] private Button _moveDown;
        [SerializeField] private Button _moveDownPick;
        [SerializeField] private Button _moveRight;
        [SerializeField] private Button _moveRightPick;
        [SerializeField] private Button _moveLeft;
        [SerializeField] private Button _moveLeftPick;
        [SerializeField] private Button _undo;
        [SerializeField] private Button _redo;
        /// <summary>
        /// Spawned four times through PoolFactory in InitializeDropControl, once per direction.
        /// </summary>
        [SerializeField] private GameObject _dropControlPrefab;
        [SerializeField] private Sprite _upDropSprite;
        [SerializeField] private Sprite _downDropSprite;
        [SerializeField] private Sprite _leftDropSprite;
        [SerializeField] private Sprite _rightDropSprite;
        [SerializeField] private Sprite _redoNormalSprite;
        [SerializeField] private Sprite _redoLockSprite;
        [SerializeField] private Sprite _undoNormalSprite;
        [SerializeField] private Sprite _undoLockSprite;

        public LongClickButton MoveLeftButton { get { return _moveLeftBtn; } }

        /// <summary>
        /// One pooled drop-control object per direction, created hidden in Initialize and handed to
        /// every DropControl command for that direction.
        /// </summary>
        private DropControlObject _dropControlUp;
        private DropControlObject _dropControlDown;
        private DropControlObject _dropControlLeft;
        private DropControlObject _dropControlRight;
        private BoardMaker _board;
        private Actor _actor;
        private bool _isDropping;

        /// <summary>
        /// Caps the undo list. Once it holds 1000 entries, the oldest is removed before each add,
        /// so the 1001st command evicts the first one.
        /// </summary>
        public const int MAX_UNDO_STEPS = 1000;
        /// <summary>
        /// A List rather than a Stack, because trimming needs to remove the oldest entry from the
        /// front with RemoveAt(0).
        /// </summary>
        private List<InputCommand> _undoList;
        private Stack<InputCommand> _redoStack;

        private IEnumerable<InputCommand> _commands;

        /// <summary>
        /// The setter calls OnDropping only on a true-to-false transition, before the field
        /// changes; setting the same value again, or going from false to true, calls nothing.
        /// </summary>
        private bool IsDropping
        {
            get
            {
                return _isDropping;
            }
            set
            {
                if (_isDropping && !value)
                {
                    OnDropping();
                }
                _isDropping = value;
            }
        }

        public void Initialize(Actor actor, BoardMaker board)
        {
            _board = board;
            _actor = actor;
            // Capacity is preallocated to the cap, so the history never has to grow during play.
            _undoList = new List<InputCommand>(MAX_UNDO_STEPS);
            _redoStack = new Stack<InputCommand>(MAX_UNDO_STEPS);
            _dropControlUp = InitializeDropControl(_moveUp, _moveUpPick, _upDropSprite);
            _dropControlDown = InitializeDropControl(_moveDown, _moveDownPick, _downDropSprite);
            _dropControlLeft = InitializeDropControl(_moveLeft, _moveLeftPick, _leftDropSprite);
            _dropControlRight = InitializeDropControl(_moveRight, _moveRightPick, _rightDropSprite);

            
            // The four long-click buttons are all wired only when _moveUpBtn is assigned. That one
            // null check stands in for all four.
            if ( _moveUpBtn != null)
            {
                _moveUpBtn.onClick.AddListener(MoveUp);
                _moveDownBtn.onClick.AddListener(MoveDown);
                _moveLeftBtn.onClick.AddListener(MoveLeft);
                _moveRightBtn.onClick.AddListener(MoveRight);

                _moveUpBtn.onLongClick.AddListener(LongDropUp);
                _moveDownBtn.onLongClick.AddListener(LongDropDown);
                _moveLeftBtn.onLongClick.AddListener(LongDropLeft);
                _moveRightBtn.onLongClick.AddListener(LongDropRight);

                _moveUpBtn.onValueChanged.AddListener(LongPressUpValue);
                _moveDownBtn.onValueChanged.AddListener(LongPressDownValue);
                _moveLeftBtn.onValueChanged.AddListener(LongPressLeftValue);
                _moveRightBtn.onValueChanged.AddListener(LongPressRightValue);
            }

            // The plain direction, undo and redo buttons are wired unconditionally, so they must
            // be assigned in the inspector.
            _moveUp.onClick.AddListener(MoveUp);
            _moveDown.onClick.AddListener(MoveDown);
            _moveLeft.onClick.AddListener(MoveLeft);
            _moveRight.onClick.AddListener(MoveRight);

            _undo.onClick.AddListener(Undo);
            _redo.onClick.AddListener(Redo);
            // The pick buttons are wired only when _moveUpPick is assigned.
            if (_moveUpPick != null)
            {
                _moveUpPick.onClick.AddListener(PickMoveUp);
                _moveDownPick.onClick.AddListener(PickMoveDown);
                _moveLeftPick.onClick.AddListener(PickMoveLeft);
                _moveRightPick.onClick.AddListener(PickMoveRight);
            }
            // Both histories start empty here, so this shows the locked undo and redo sprites and
            // blocks their clicks.
            DisplayUndoAndRedo();
        }

        /// <summary>
        /// Forwards long-press progress to the actor's drop progress display, setting this
        /// direction's sprite first. The direct cast requires the actor to be a PlayerObject and
        /// throws InvalidCastException otherwise.
        /// </summary>
        private void LongPressRightValue(float value)
        {
            ((PlayerObject)_actor).DropProgress.SetProgress(_rightDropSprite);
            ((PlayerObject)_actor).DropProgress.UpdateProgress(value);
        }

        private void LongPressLeftValue(float value)
        {
            ((PlayerObject)_actor).DropProgress.SetProgress(_leftDropSprite);
            ((PlayerObject)_actor).DropProgress.UpdateProgress(value);
        }

        private void LongPressDownValue(float value)
        {
            ((PlayerObject)_actor).DropProgress.SetProgress(_downDropSprite);
            ((PlayerObject)_actor).DropProgress.UpdateProgress(value);
        }

        private void LongPressUpValue(float value)
        {
            ((PlayerObject)_actor).DropProgress.SetProgress(_upDropSprite);
            ((PlayerObject)_actor).DropProgress.UpdateProgress(value);
        }

        /// <summary>
        /// Spawns a pooled drop control at node (0,0), parented under RootDynamic when a
        /// GameplayManager exists. It stores the direction button and pick button so that commands
        /// can toggle them, and it starts inactive until a drop places it.
        /// </summary>
        private DropControlObject InitializeDropControl(Button button, Button pickButton, Sprite dropSprite)
        {
            DropControlObject obj = PoolFactory.Spawn<DropControlObject>(_dropControlPrefab, Vector3.zero, Quaternion.identity);
            if (GameplayManager.Instance != null)
            {
                obj.NodeTransform.Initialize(obj, _board, Vector2Int.zero, GameplayManager.Instance.RootDynamic);
            }
            else
            {
                obj.NodeTransform.Initialize(obj, _board, Vector2Int.zero);
            }
            obj.Sprite = dropSprite;
            obj.Button = button;
            obj.PickButton = pickButton;
            obj.gameObject.SetActive(false);
            return obj;
        }

        /// <summary>
        /// The redo stack is cleared first because a new action invalidates the undone branch. For
        /// example, after three undos, one move discards all three redo entries. The command then
        /// runs, the history is trimmed to the cap and appended, and the buttons are refreshed.
        /// </summary>
        private void ExecuteCommand(InputCommand command)
        {
            _redoStack.Clear();
            command.Execute(_actor);
            if (_undoList.Count >= MAX_UNDO_STEPS)
            {
                _undoList.RemoveAt(0);
            }
            _undoList.Add(command);
            DisplayUndoAndRedo();
        }

        /// <summary>
        /// This does not call DisplayUndoAndRedo, so the undo and redo sprites keep their previous
        /// state until the next command, undo or redo.
        /// </summary>
        public void ClearUndoHistory()
        {
            _undoList.Clear();
            _redoStack.Clear();
        }

        /// <summary>
        /// Re-enables all four plain direction buttons. PickupControl separately makes its own
        /// control's button interactable again.
        /// </summary>
        public void ResetDropControl()
        {
            _moveLeft.interactable = true;
            _moveRight.interactable = true;
            _moveUp.interactable = true;
            _moveDown.interactable = true;
        }

        /// <summary>
        /// A long press places the drop control at once. Unlike a click, it ignores IsDropping and
        /// the button's interactable flag.
        /// </summary>
        private void LongDropUp()
        {
            if (Statics.IsInputLocked)
            {
                return;
            }
            ExecuteCommand(new DropControl(_board, _dropControlUp));
        }


        private void LongDropDown()
        {
            if (Statics.IsInputLocked)
            {
                return;
            }
            ExecuteCommand(new DropControl(_board, _dropControlDown));
        }


        public void LongDropLeft()
        {
            if (Statics.IsInputLocked)
            {
                return;
            }
            ExecuteCommand(new DropControl(_board, _dropControlLeft));
        }

        private void LongDropRight()
        {
            if (Statics.IsInputLocked)
            {
                return;
            }
            ExecuteCommand(new DropControl(_board, _dropControlRight));
        }



        /// <summary>
        /// The steps run in order. An input lock ignores the click. A pending drop consumes the
        /// click as an upward drop and clears IsDropping. Otherwise the actor moves to y+1: from
        /// (2,3) the target is (2,4). If GetNode returns null, only the error sound plays, and
        /// neither the history nor NumMoves changes.
        /// </summary>
        private void MoveUp()
        {
            if (Statics.IsInputLocked)
            {
                return;
            }

            if (IsDropping)
            {
                IsDropping = false;
                ExecuteCommand(new DropControl(_board, _dropControlUp));
                return;
            }

            if (_moveUp.interactable)
            {
                Vector2Int curNodePosition = _actor.NodeTransform.NodePosition;
                NodeContainer node = _board.GetNode(curNodePosition.x, curNodePosition.y + 1);
                if (node != null)
                {
                    SoundManager.PlaySound("button_click_01");

                    // This checks only that the node exists; NodeTransform.MoveTo itself declines
                    // nodes that are not Moveable.
                    ExecuteCommand(new MoveTo(node.X, node.Y));
                    // Each accepted move decrements the move counter after the command has run.
                    GameplayManager.Instance.NumMoves--;
                }
                else
                {
                    SoundManager.PlaySound("error_01");
                }
            }
        }

        /// <summary>
        /// Lifts the drop controls on the actor's node that belong to the up button.
        /// </summary>
        private void PickMoveUp()
        {
            Pickup(_moveUp);
        }

        /// <summary>
        /// Same flow as MoveUp with target y-1: from (2,3) the target is (2,2).
        /// </summary>
        private void MoveDown()
        {
            if (Statics.IsInputLocked)
            {
                return;
            }

            if (IsDropping)
            {
                IsDropping = false;
                ExecuteCommand(new DropControl(_board, _dropControlDown));
                return;
            }

            if (_moveDown.interactable)
            {
                Vector2Int curNodePosition = _actor.NodeTransform.NodePosition;
                NodeContainer node = _board.GetNode(curNodePosition.x, curNodePosition.y - 1);
                if (node != null)
                {
                    SoundManager.PlaySound("button_click_01");

                    ExecuteCommand(new MoveTo(node.X, node.Y));
                    GameplayManager.Instance.NumMoves--;
                }
                else
                {
                    SoundManager.PlaySound("error_01");
                }
            }
        }

        private void PickMoveDown()
        {
            Pickup(_moveDown);
        }

        /// <summary>
        /// Same flow as MoveUp with target x-1: from (2,3) the target is (1,3).
        /// </summary>
        private void MoveLeft()
        {
            if (Statics.IsInputLocked)
            {
                return;
            }

            if (IsDropping)
            {
                IsDropping = false;
                ExecuteCommand(new DropControl(_board, _dropControlLeft));
                return;
            }

            if (_moveLeft.interactable)
            {
                Vector2Int curNodePosition = _actor.NodeTransform.NodePosition;
                NodeContainer node = _board.GetNode(curNodePosition.x - 1, curNodePosition.y);
                if (node != null)
                {
                    SoundManager.PlaySound("button_click_01");

                    ExecuteCommand(new MoveTo(node.X, node.Y));
                    GameplayManager.Instance.NumMoves--;
                }
                else
                {
                    SoundManager.PlaySound("error_01");
                }
            }
        }

        private void PickMoveLeft()
        {
            Pickup(_moveLeft);
        }

        /// <summary>
        /// Same flow as MoveUp with target x+1: from (2,3) the target is (3,3).
        /// </summary>
        private void MoveRight()
        {
            if (Statics.IsInputLocked)
            {
                return;
            }

            if (IsDropping)
            {
                IsDropping = false;
                ExecuteCommand(new DropControl(_board, _dropControlRight));
                return;
            }

            if (_moveRight.interactable)
            {
                Vector2Int curNodePosition = _actor.NodeTransform.NodePosition;
                NodeContainer node = _board.GetNode(curNodePosition.x + 1, curNodePosition.y);
                if (node != null)
                {
                    SoundManager.PlaySound("button_click_01");

                    ExecuteCommand(new MoveTo(node.X, node.Y));
                    GameplayManager.Instance.NumMoves--;
                }
                else
                {
                    SoundManager.PlaySound("error_01");
                }
            }
        }

        private void PickMoveRight()
        {
            Pickup(_moveRight);
        }

        /// <summary>
        /// Takes the newest entry, reverts it and pushes it onto the redo stack. An undo also
        /// decrements NumMoves and marks IsUndoUsed.
        /// </summary>
        private void Undo()
        {
            if (Statics.IsInputLocked) return;
            if (_undoList.Count > 0)
            {
                SoundManager.PlaySound("button_click_01");

                var command = _undoList[_undoList.Count - 1];
                _undoList.Remove(command);
                command.Undo(_actor);
                _redoStack.Push(command);
                GameplayManager.Instance.NumMoves--;
                GameplayManager.Instance.IsUndoUsed = true;
                DisplayUndoAndRedo();
            }
        }

        /// <summary>
        /// Re-runs the newest undone command and applies the same cap trimming as ExecuteCommand.
        /// It does not clear the redo stack, so any further undone commands stay available.
        /// </summary>
        private void Redo()
        {
            if (Statics.IsInputLocked) return;
            if (_redoStack.Count > 0)
            {
                SoundManager.PlaySound("button_click_01");

                var command = _redoStack.Pop();
                command.Execute(_actor);
                if (_undoList.Count >= MAX_UNDO_STEPS)
                {
                    _undoList.RemoveAt(0);
                }
                _undoList.Add(command);
                GameplayManager.Instance.NumMoves--;
                DisplayUndoAndRedo();
            }
        }

        /// <summary>
        /// Toggles the pending-drop state; a toggle from true to false fires OnDropping through the
        /// setter.
        /// </summary>
        private void Drop()
        {
            IsDropping = !IsDropping;
        }

        private void OnDropping()
        {
        }

        /// <summary>
        /// Works only when no drop is pending. It scans the node backwards because
        /// PickupControl.Execute removes the object from this same list, and removing index i
        /// leaves every lower index in place. Every match for the button becomes its own undoable
        /// command.
        /// </summary>
        private void Pickup(Button button)
        {
            if (!IsDropping)
            {
                List<Actor> nodeObjects = _actor.NodeTransform.CurrentNode.NodeObjects;
                for (int i = nodeObjects.Count - 1; i >= 0; --i)
                {
                    DropControlObject controlObject = nodeObjects[i] as DropControlObject;
                    if (controlObject != null && controlObject.Button == button)
                    {
                        ExecuteCommand(new PickupControl(_board,controlObject));
                    }
                }
            }
        }

        /// <summary>
        /// Clicks are blocked by turning off raycastTarget, not interactable. _undo follows the undo
        /// list and _redo follows the redo stack.
        /// </summary>
        private void DisplayUndoAndRedo()
        {
            // The sprite is read from the Image on the button itself, while click blocking uses
            // targetGraphic.
            if (_undoList.Count > 0)
            {
                _undo.GetComponent<Image>().sprite = _undoNormalSprite;
                _undo.targetGraphic.raycastTarget = true;
            }
            else
            {
                _undo.GetComponent<Image>().sprite = _undoLockSprite;
                _undo.targetGraphic.raycastTarget = false;
            }

            if (_redoStack.Count > 0)
            {
                _redo.GetComponent<Image>().sprite = _redoNormalSprite;
                _redo.targetGraphic.raycastTarget = true;
            }
            else
            {
                _redo.GetComponent<Image>().sprite = _redoLockSprite;
                _redo.targetGraphic.raycastTarget = false;
            }
        }
    }

    /// <summary>
    /// Stores only the target. Execute records the starting position each time it runs, so Undo
    /// returns there, and a redo records it afresh.
    /// </summary>
    public class MoveTo : InputCommand
    {
        private int _currentX;
        private int _currentY;
        private Vector2Int _prevPos;

        public MoveTo(int x, int y)
        {
            _currentX = x;
            _currentY = y;
        }

        public override void Execute(Actor actor)
        {
            // Facing follows the horizontal direction: moving from (2,3) to (3,3) flips to 1, and
            // undoing from (3,3) back to (2,3) flips to -1. A vertical move leaves the facing
            // unchanged.
            _prevPos = actor.NodeTransform.NodePosition;
            if (actor.NodeTransform.CurrentX < _currentX)
                actor.FlipXAnimator(1);
            else if (actor.NodeTransform.CurrentX > _currentX)
                actor.FlipXAnimator(-1);
            actor.NodeTransform.MoveTo(_currentX, _currentY, true);
        }

        public override void Undo(Actor actor)
        {
            if (actor.NodeTransform.CurrentX < _prevPos.x)
                actor.FlipXAnimator(1);
            else if (actor.NodeTransform.CurrentX > _prevPos.x)
                actor.FlipXAnimator(-1);
            actor.NodeTransform.MoveTo(_prevPos, true);
        }
    }

    /// <summary>
    /// Execute hides a placed drop control, restores its direction button, hides its pick button
    /// and removes it from the node. Undo reverses this at the actor's current node, and both then
    /// restack the node's visuals.
    /// </summary>
    public class PickupControl : InputCommand
    {
        private BoardMaker _board;
        private DropControlObject _controlObject;
        /// <summary>
        /// Set only in Execute and read by FixPosition, so Undo relies on Execute having run first.
        /// The undo list guarantees that order.
        /// </summary>
        private NodeContainer _node;

        public PickupControl(BoardMaker board,DropControlObject controlObject)
        {
            _board = board;
            _controlObject = controlObject;
        }

        public override void Execute(Actor actor)
        {
            PlayerObject player = actor as PlayerObject;
            if (player != null)
            {
                player.Pick();
            }

            _node = actor.NodeTransform.CurrentNode;
            List<Actor> nodeObjects = _node.NodeObjects;
            _controlObject.Button.interactable = true;
            _controlObject.Button.gameObject.SetActive(true);
            _controlObject.PickButton.gameObject.SetActive(false);
            _controlObject.gameObject.SetActive(false);
            // Removing the object from the node list is what shrinks the stack that FixPosition
            // lays out next.
            nodeObjects.Remove(_controlObject);

            FixPosition();
        }

        public override void Undo(Actor actor)
        {
            if (_controlObject != null)
            {
                var player = actor as PlayerObject;
                if (player != null)
                {
                    player.Drop();
                }

                NodeContainer curNode = actor.NodeTransform.CurrentNode;
                _controlObject.Button.gameObject.SetActive(false);
                _controlObject.PickButton.gameObject.SetActive(true);
                _controlObject.gameObject.SetActive(true);
                // Re-initializing teleports the control to the actor's current node before it is
                // added back to that node.
                _controlObject.NodeTransform.Initialize(_controlObject, _board, curNode.X, curNode.Y);
                curNode.AddObject(_controlObject);
                FixPosition();
            }
        }

        /// <summary>
        /// Stacks the node's drop controls vertically, 0.12 units apart, with a sorting offset of
        /// 0.01 per level, and raises the player above the top one. With three controls, they sit
        /// at y 0, 0.12 and 0.24, and the player at 0.24 + DropAndPickOffsetY; with none, the
        /// player uses DefaultOffsetY. If the node holds no objects, nothing is moved.
        /// </summary>
        void FixPosition()
        {
            if (_node.NodeObjects.Count > 0)
            {
                var list = _node.GetObjectsOfType<DropControlObject>();

                for (int i = 0; i < list.Count; i++)
                {
                    list[i].Renderer.transform.localPosition = new Vector3(0, i * 0.12f, 0);
                    list[i].Renderer.gameObject.GetComponent<AutoSortingLayer>().OffsetZ = i * 0.01f;
                }

                PlayerObject player = _node.FirstObjectOfType<PlayerObject>();
                if (player != null)
                {
                    if (list.Count > 0)
                        player.Animator.transform.localPosition = new Vector3(0, list[list.Count - 1].Renderer.transform.localPosition.y + player.DropAndPickOffsetY);
                    else
                        player.Animator.transform.localPosition = new Vector3(0, player.DefaultOffsetY);
                }
            }
        }
    }
}
