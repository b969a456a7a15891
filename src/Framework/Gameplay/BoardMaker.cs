/*
 * Builds a grid of square tiles centered on a transform and converts world positions to grid
 * cells. The constructor works out the bottom-left corner, the world bounds and an empty
 * BoardContainer. CreateMap then spawns one pooled tile per cell and stores it. When a
 * GameplayManager is given, it also animates the tiles in and calls GameStart. GetNode, RandomNode
 * and ClearNodeObjects forward to the container, so CreateMap must run first.
 */
using System.Collections;
using LanrarixGames.EventSystem;
using UnityEngine;
using DG.Tweening;
using LanrarixGames.Util;

namespace Framework.Gameplay
{
    // --------------------------------------------------------
    // 
    //  Creation Date:  07/12/2017
    //  Purpose: create dynamically the board
    // 
    // -------------------------------------------------------- 
    public class BoardMaker
    {
        private int _sizeX, _sizeY;
        private float _nodeSize;

        // store the master container
        private BoardContainer _board;
        public BoardContainer BoardContainer { get { return _board; } }

        // cache transform
        private Transform _trans;

        /// <summary>
        /// World position of the board's bottom-left corner; cell placement and WorldToGrid both
        /// measure from it.
        /// </summary>
        private Vector3 _bottomLeft;

        private float _width;
        private float _height;

        private Bound2D _bounds;
        public Bound2D Bounds { get { return _bounds; } }

        /// <summary>
        /// May be null; CreateMap then shows tiles at once and never calls GameStart.
        /// </summary>
        private GameplayManager _game;

        public BoardMaker(GameplayManager game, Transform transform, int sizeX, int sizeY, float nodeSize)
        {
            _game = game;

            _trans = transform;
            _sizeX = sizeX;
            _sizeY = sizeY;
            _nodeSize = nodeSize;

            _height = _sizeY * _nodeSize;
            _width = _sizeX * _nodeSize;

            // Centers the board on the transform: with 4 columns of size 1 and the transform at x
            // = 0, the left edge is at -2 and the bounds run from -2 to 2.
            _bottomLeft = _trans.position;
            _bottomLeft.x -= _width / 2;
            _bottomLeft.y -= _height / 2;

            _bounds = new Bound2D();
            _bounds.Set(_bottomLeft.x, _bottomLeft.x + _width, _bottomLeft.y, _bottomLeft.y+_height);

            // create a board container
            _board = new BoardContainer(_sizeX, _sizeY);
        }


        /// <summary>
        /// Floors the offset from the bottom-left corner divided by the cell size; with the corner
        /// at x = -2 and size 1, x = -0.5 gives floor(1.5) = 1. Returns false when either axis is
        /// off the board, and gridPos may then be partly filled.
        /// </summary>
        public bool WorldToGrid(Vector3 position, out Vector2Int gridPos)
        {
            gridPos = Vector2Int.zero;

            int placeX = Mathf.FloorToInt((position.x - _bottomLeft.x) / _nodeSize);
            if (placeX < 0 || placeX >= _sizeX)
                return false;
            gridPos.x = placeX;

            int placeY = Mathf.FloorToInt((position.y - _bottomLeft.y) / _nodeSize);
            if (placeY < 0 || placeY >= _sizeY)
                return false;
            gridPos.y = placeY;

            return true;
        }

        // create the visualization of map
        public void CreateMap(GameObject tilePrefab)
        {

            for (int y = 0; y < _sizeY; ++y)
            {
                for (int x = 0; x < _sizeX; ++x)
                {
                    // Puts the tile at its cell's center, half a cell in from the cell's corner.
                    var newPos = _bottomLeft;
                    newPos.x += x * _nodeSize + _nodeSize / 2;
                    newPos.y += y * _nodeSize + _nodeSize / 2;

                    var newNode = PoolFactory.Spawn<NodeContainer>(tilePrefab, newPos, Quaternion.identity);
                    newNode.gameObject.SetActive(false);

                    newNode.CachedTransform.parent = _trans;
                    // X and Y must be set before SetNode, which uses them as the array index.
                    newNode.Y = y;
                    newNode.X = x;

                    
                    
                    // The delay depends only on the column, so columns appear left to right 0.08
                    // seconds apart.
                    if(_game==null)
                        newNode.gameObject.SetActive(true);
                    else
                        _game.StartCoroutine(DisplayNode(newNode, x*0.08f));
                    _board.SetNode(newNode);
                }
            }

            // wait for tiles creation to be complete
            if(_game!=null)
                _game.StartCoroutine(CreateComplete());
        }

        // delay number of seconds to display the node
        private IEnumerator DisplayNode(NodeContainer node, float delay)
        {
            yield return new WaitForSeconds(delay);
            node.gameObject.SetActive(true);

            // Both tweens start at time 0 and last 0.25 seconds; From() makes the tile slide in
            // from 2 units to its left and grow from zero scale.
            var seq = DOTween.Sequence();
            seq.Insert(0f, node.transform.DOMove(node.transform.position - new Vector3(2, 0, 0), 0.25f).From().SetEase(Ease.OutBack));
            seq.Insert(0f, node.transform.DOScale(Vector3.zero, 0.25f).From().SetEase(Ease.OutBack));
        }

        private IEnumerator CreateComplete()
        {
            // A fixed one-second wait, not tied to the DisplayNode coroutines.
            yield return new WaitForSeconds(1);
            _game.GameStart();
        }

        public NodeContainer GetNode(Vector2Int gridPos)
        {
            return _board.GetNode(gridPos);
        }

        public NodeContainer GetNode(int x, int y)
        {
            return _board.GetNode(x, y);
        }

        public NodeContainer RandomNode()
        {
            return _board.RandomNode();
        }

        /// <summary>
        /// Every cell must already hold a node, as after CreateMap.
        /// </summary>
        public void ClearNodeObjects()
        {
            for (int y = 0; y < _sizeY; ++y)
            {
                for (int x = 0; x < _sizeX; ++x)
                {
                    _board.GetNode(x,y).NodeObjects.Clear();
                }
            }
        }
    }
}
