/*
 * Runs one play session. Initialize builds and shades the board through BoardMaker, starts the
 * recurring star effect and picks music and a background. GameStart then places the player, loads
 * the level XML and starts the countdown. Initialize must run before GameStart, because GameStart
 * and the level loader both use the board it creates. Pause state and input locking are shared
 * through Statics, and the timer reports to the rest of the game only through Messenger
 * broadcasts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LanrarixGames.Util;
using LanrarixGames.EventSystem;
using UnityEngine.SceneManagement;
using Framework.Gameplay;
using System.Xml;
using System.Linq;
using Spine.Unity;
using Object = UnityEngine.Object;

namespace Framework.Gameplay {
    public class GameplayManager : LanrarixGames.StateMachine.MachineBehaviour {

        private static GameplayManager _instance;
        /// <summary>
        /// The board is built from these inspector values in Initialize. LoadLevelGamePlay later
        /// overwrites them from the level XML after the board already exists, so SizeX, SizeY and
        /// NodeSize report the XML values from then on.
        /// </summary>
        [SerializeField] [Range(0, 100)] private int _sizeX;
        [SerializeField] [Range(0, 100)] private int _sizeY;
        [SerializeField] [Range(0, 100)] private float _nodeSize;

        /// <summary>
        /// Lazily finds the scene instance and caches it. If no instance exists, the lookup returns
        /// null and runs again on every access until one appears.
        /// </summary>
        public static GameplayManager Instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<GameplayManager>();
                }

                return _instance;
            }
        }

        [SerializeField] private Camera mainCamera;
        [SerializeField] private Transform rootDynamic;
        [SerializeField] private Transform mapTransform;
        [SerializeField] private Transform bgTransform;

        [SerializeField] private GameObject _tilePrefab;
        [SerializeField] private GameObject _efxStarPrefab;
        [SerializeField] private SpriteRenderer bgRenderer;
        [SerializeField] private Sprite darkTile;
        [SerializeField] private Sprite lightTile;

        
        [SerializeField] private Actor _player;
        /// <summary>
        /// A direct cast, so it throws InvalidCastException if the serialized actor is not a
        /// PlayerObject.
        /// </summary>
        public PlayerObject PlayerObject => (PlayerObject)_player;
        private Actor _goal;
        /// <summary>
        /// Stays null until LoadLevelGamePlay spawns a GoalObject; casting null yields null rather
        /// than throwing.
        /// </summary>
        public GoalObject GoalObject => (GoalObject)_goal;

        private BoardMaker _boardMaker;
        public BoardMaker BoardMaker => _boardMaker;

        /// <summary>
        /// Collects every actor spawned by LoadLevelGamePlay, in file order.
        /// </summary>
        private List<Actor> _objects;

        public Transform RootDynamic {
            get {
                return rootDynamic;
            }
        }

        public int SizeX {
            get => _sizeX;
        }

        public int SizeY {
            get => _sizeY;
        }

        public float NodeSize {
            get => _nodeSize;
        }

        [SerializeField] private int _currentLevel;
        [SerializeField] private int _countdownDuration;
        private Timer _countdownTimer;

        public int CountdownDuration {
            get => _countdownDuration;
        }
        public int CurrentLevel {
            get => _currentLevel;
        }
        public Timer CountdownTimer {
            get => _countdownTimer;
        }

        public int NumMoves {
            get => _numMoves;
            set => _numMoves = value;
        }

        private int _numMoves;
        public int InitNumMoves { get; private set; }

        /// <summary>
        /// Holds the value of Time.time captured when GameStart runs.
        /// </summary>
        public float BeginTimer { get; private set; }
        
        public bool IsUndoUsed { get; set; }

        #region Init
        public override void Initialize() {
            base.Initialize();

            // Asks the pool to prepare 20 star instances before the SpawnStarEfx loop starts
            // drawing from it.
            PoolFactory.WarmPool(_efxStarPrefab, 20);
            
            // Input must start unlocked, because the timer's tick callback cancels the countdown
            // whenever input is locked.
            Statics.IsInputLocked = false;

            NumMoves = InitNumMoves = 99;
            // StageSelected is zero-based and CurrentLevel is one-based. With LevelSelected 1 and
            // StageSelected 4, CurrentLevel is 5 and LoadLevelGamePlay loads "LevelX/level25".
            _currentLevel = Statics.StageSelected + 1;
            _objects = new List<Actor>();
            // The board must exist before SetNodeGraphic and SpawnStarEfx, which read its nodes
            // and bounds.
            _boardMaker = new BoardMaker(this, mapTransform, _sizeX, _sizeY, _nodeSize);
            _boardMaker.CreateMap(_tilePrefab);
            SetNodeGraphic();
            SpawnStarEfx();
            
            //initial timer
            GUIManager.Instance.SetTextTimer(_countdownDuration);

            // Integer Random.Range excludes its upper bound, so irand is 0, 1 or 2 and each track
            // has an equal chance.
            int irand = UnityEngine.Random.Range(0, 3);
            switch (irand)
            {
                case 0:
                    SoundManager.PlayMusic("in_game_1");
                    break;
                case 1:
                    SoundManager.PlayMusic("in_game_2");
                    break;
                case 2:
                    SoundManager.PlayMusic("in_game_3");
                    break;
                default:
                    SoundManager.PlayMusic("in_game_1");
                    break;
            }

            // LevelSelected values 0 to 4 map to the five backgrounds; any other value falls back
            // to the first one.
            switch (Statics.LevelSelected)
            {
                case 0:
                    bgRenderer.sprite = Resources.Load<Sprite>("bg/museum_1_copy");
                    break; 
                case 1:
                    bgRenderer.sprite = Resources.Load<Sprite>("bg/museum_2_copy");
                    break; 
                case 2:
                    bgRenderer.sprite = Resources.Load<Sprite>("bg/museum_3_copy");
                    break; 
                case 3:
                    bgRenderer.sprite = Resources.Load<Sprite>("bg/museum_4_copy");
                    break;    
                case 4:
                    bgRenderer.sprite = Resources.Load<Sprite>("bg/museum_5_copy");
                    break;  
                default:
                    bgRenderer.sprite = Resources.Load<Sprite>("bg/museum_1_copy");
                    break;
            }

            AdsManager.HideBannder();
        }

        private void OnDestroy() {
            Messenger.Cleanup();
        }

        /// <summary>
        /// Order matters here. The player's NodeTransform is first placed at the board centre, for
        /// example (5, 6) on a 10×12 board. LoadLevelGamePlay then removes the player from that
        /// node and teleports it to the position given in the XML.
        /// </summary>
        public void GameStart() {
            BeginTimer = Time.time;
            StartTimer();

            _player.gameObject.SetActive(true);
            _player.Animator.Skeleton.SetToSetupPose();
            _player.InputHandler.Initialize(_player, _boardMaker);
            _player.NodeTransform.Initialize(_player, _boardMaker, new Vector2Int(_sizeX / 2, _sizeY / 2));
            
            LoadLevelGamePlay();

            GUIManager.Instance.ActiveGUI();
        }

        /// <summary>
        /// The null-conditional is needed because the timer only exists once GameStart has called
        /// StartTimer.
        /// </summary>
        public void GamePause() {
            Statics.IsPaused = true;
            CountdownTimer?.Pause();
        }

        public void GameResume() {
            Statics.IsPaused = false;
            CountdownTimer?.Resume();
        }

        public void GameStop() {
        }

        public void GameEnd() {
        }

        #endregion Init

        #region Timer
        /// <summary>
        /// Registers a countdown of CountdownDuration seconds. Completion broadcasts "LoseGame".
        /// Each tick treats its argument as elapsed seconds and broadcasts the remaining time, so a
        /// 60-second duration at 12.5 elapsed sends 47.5. Once input is locked, a tick cancels the
        /// timer and returns without broadcasting.
        /// </summary>
        private void StartTimer() {
            _countdownTimer = Timer.Register(
                CountdownDuration,
                () => {
                    _countdownTimer?.Cancel();
                    Messenger.Broadcast("LoseGame");
                },
                (time) => {
                    if (Statics.IsInputLocked) {
                        _countdownTimer?.Cancel();
                        return;
                    }
                    Messenger.Broadcast<float>("TimeGame", CountdownDuration - time);
                }
            );
        }
        #endregion Timer

        #region Map
        /// <summary>
        /// Shades the tiles as a checkerboard: a node whose x plus y is even gets lightTile, and
        /// one whose sum is odd gets darkTile. For example, (0,0) is light and (1,0) is dark. It
        /// loops over the inspector dimensions of the board, with j as x and i as y.
        /// </summary>
        private void SetNodeGraphic() {
            for (int i = 0; i < _sizeY; i++) {
                for (int j = 0; j < _sizeX; j++) {
                    var node = _boardMaker.GetNode(j, i);

                    if (j % 2 != 0 && i % 2 == 0) {
                        node.SetSprite(darkTile);
                    } else if (j % 2 == 0 && i % 2 == 0) {
                        node.SetSprite(lightTile);
                    } else if (j % 2 == 0 && i % 2 != 0) {
                        node.SetSprite(darkTile);
                    } else if (j % 2 != 0 && i % 2 != 0) {
                        node.SetSprite(lightTile);
                    }
                }
            }
        }

        void SpawnStarEfx() {
            
            // Integer Random.Range excludes its upper bound, so number is always 1.
            int number = UnityEngine.Random.Range(1, 2);

            for (int i = 0; i < number; i++) {
                // Picks a random point inside the board's bounds, offset from their centre by up
                // to half the width and half the height in each direction.
                float randX = UnityEngine.Random.Range(-_boardMaker.Bounds.Width / 2f, _boardMaker.Bounds.Width / 2f);
                float randY = UnityEngine.Random.Range(-_boardMaker.Bounds.Height / 2f, _boardMaker.Bounds.Height / 2f);
                Vector2 pos = _boardMaker.Bounds.Center + new Vector2(randX, randY);

                Quaternion rot = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));

                PoolFactory.Spawn(_efxStarPrefab, rootDynamic, pos, rot);
            }
            
            // Reschedules itself after a random 0.2 to 0.8 seconds, so stars keep appearing for as
            // long as this component lives.
            Invoke(nameof(SpawnStarEfx), UnityEngine.Random.Range(0.2f, 0.8f));
        }

        /// <summary>
        /// Loads the level file indexed by LevelSelected * 20 + CurrentLevel. A missing file or
        /// missing attribute throws, and a root element not named "Map" loads nothing. The XML is
        /// read in two passes: the first spawns and registers actors, and the second wires links by
        /// id.
        /// </summary>
        public void LoadLevelGamePlay()
        {
            var level = Resources.Load<TextAsset>("LevelX/level" + (Statics.LevelSelected * 20 + CurrentLevel));
            var xml = new XmlDocument();
            xml.LoadXml(level.text);

            var root = xml.DocumentElement;

            if (root.Name == "Map")
            {
                _sizeX = Convert.ToInt32(root.Attributes["sizeX"].Value);
                _sizeY = Convert.ToInt32(root.Attributes["sizeY"].Value);
                _nodeSize = (float)Convert.ToDouble(root.Attributes["nodeSize"].Value);

                List<Actor> loadedActors = new List<Actor>(15);

                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "Player")
                    {
                        int x = Convert.ToInt32(node.Attributes["x"].Value);
                        int y = Convert.ToInt32(node.Attributes["y"].Value);
                        // The player is detached from its current node before teleporting, so it
                        // is never registered on two nodes at once.
                        _player.NodeTransform.CurrentNode.RemoveObject(_player);
                        var n = _boardMaker.GetNode(x, y);
                        _player.NodeTransform.Teleport(n.X, n.Y, true);
                    }
                    else if (node.Name == "Object")
                    {
                        int type = Convert.ToInt32(node.Attributes["type"].Value);
                        int id = Convert.ToInt32(node.Attributes["id"].Value);
                        int x = Convert.ToInt32(node.Attributes["x"].Value);
                        int y = Convert.ToInt32(node.Attributes["y"].Value);

                        var n = _boardMaker.GetNode(x, y);
                        // The numeric type selects the prefab, and the spawned object is placed at
                        // the centre of its node.
                        var obj = PoolFactory.Spawn<Actor>(ObjectFactory.Instance.GetPrefab(type), n.CenterPostion, Quaternion.identity);
                        obj.Id = id;
                        obj.NodeTransform.Initialize(obj, _boardMaker, n.X, n.Y, rootDynamic);

                        // If a file holds several GoalObjects, the last one becomes _goal.
                        if (obj is GoalObject)
                        {
                            _goal = obj;
                            //check isGoalOpen
                            if (node.Attributes["isGoalOpen"] != null && Convert.ToBoolean(node.Attributes["isGoalOpen"].Value))
                                obj.StartingStateType = typeof(GoalOpenState);     
                        }

                        n.AddObject(obj);
                        _objects.Add(obj);
                        loadedActors.Add(obj);
                    }
                }
                // A second pass is needed because a Link may refer to an id that appears later in
                // the file than the object that owns it.
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "Object")
                    {
                        int id = Convert.ToInt32(node.Attributes["id"].Value);
                        var source = FindObject(loadedActors, id);

                        if (source is IRequireButton)
                        {
                            IRequireButton requireButton = source as IRequireButton;

                            foreach (XmlNode link in node.ChildNodes)
                            {
                                if (link.Name == "Link")
                                {
                                    int linkId = Convert.ToInt32(link.Attributes["id"].Value);
                                    // The "as" cast yields null when the id is not found or does
                                    // not belong to a ButtonObject, and that null is still passed
                                    // to AddRequiredButton.
                                    var linkedObject = FindObject(loadedActors, linkId) as ButtonObject;
                                    requireButton.AddRequiredButton(linkedObject);
                                }
                            }
                        }
                        else if (source is PortalObject)
                        {
                            PortalObject portal = source as PortalObject;
                            // Each Link overwrites the portal's target coordinates, so only the
                            // last Link child takes effect.
                            foreach (XmlNode link in node.ChildNodes)
                            {
                                if (link.Name == "Link")
                                {
                                    int x = Convert.ToInt32(link.Attributes["x"].Value);
                                    int y = Convert.ToInt32(link.Attributes["y"].Value);
                                    
                                    portal.LinkedNode.x = x;
                                    portal.LinkedNode.y = y;
                                }
                            }
                        }
                    }
                }
            }   
        }

        /// <summary>
        /// For each source actor, adds 1 for a wall on its left neighbour and 1 for a wall on its
        /// right neighbour. A source flanked by walls on both sides contributes 2. Null checks skip
        /// neighbours outside the board.
        /// </summary>
        int HCost(List<Actor> sources, int x, int y)
        {
            int cost = 0;

            foreach (var source in sources)
            {
                // Add number of walls on left side.
                var left = _boardMaker.GetNode(source.NodeTransform.CurrentX - 1, source.NodeTransform.CurrentY);
                if (left != null && left.FirstObjectOfType<WallObject>() != null)
                    cost++;

                // Add number of walls on right side.
                var right = _boardMaker.GetNode(source.NodeTransform.CurrentX + 1, source.NodeTransform.CurrentY);
                if (right != null && right.FirstObjectOfType<WallObject>() != null)
                    cost++;
            }

            return cost;
        }

        /// <summary>
        /// Linear scan that returns the first actor with a matching id, or null if there is none.
        /// With duplicate ids, the earlier one in file order wins.
        /// </summary>
        private Actor FindObject(List<Actor> objs, int id)
        {
            foreach (var obj in objs)
            {
                if (obj.Id == id)
                    return obj;
            }

            return null;
        }

        /// <summary>
        /// Requires a loaded goal, because GoalObject is null before LoadLevelGamePlay finds one.
        /// Only buttons required by the goal count as linked.
        /// </summary>
        public bool IsButtonLinked(ButtonObject buttonObject)
        {
            if (GoalObject.RequiredButtons.Contains(buttonObject))
            {
                return true;
            }

            return false;
        }

        #endregion Map
    }
}
