using UnityEngine;

namespace Framework.Gameplay
{
    // container for the game board storing the nodes
    public class BoardContainer
    {
        // store nodes attached to the board
        private NodeContainer[,] _nodes;

        // sizeX and Y of the board
        private int _sizeX;
        public int SizeX { get { return _sizeX; } }

        private int _sizeY;
        public int SizeY { get { return _sizeY; } }

        // constructor that create a 3x3 board
        public BoardContainer()
        {
            _nodes = new NodeContainer[3, 3];
            _sizeX = 3;
            _sizeY = 3;
        }

        // constructor that create a board with a specific size
        public BoardContainer(int sizeX, int sizeY)
        {
            _nodes = new NodeContainer[sizeX, sizeY];
            _sizeX = sizeX;
            _sizeY = sizeY;
        }

        // set node at the specified position
        public void SetNode(NodeContainer node)
        {
            // The node's own X and Y pick the cell, so set both before calling; values outside the
            // board throw.
            _nodes[node.X, node.Y] = node;
        }

        // remove node at the specified position
        public void RemoveNode(int x, int y)
        {
            _nodes[x, y].Remove();
        }

        // get node at the specified position
        public NodeContainer GetNode(Vector2Int gridPos)
        {
            // Out-of-range positions return null instead of throwing, so callers must handle null.
            if (CheckValidIndex(gridPos))
                return _nodes[gridPos.x, gridPos.y];
            else
                return null;
        }

        // get node at the specified x, y position
        public NodeContainer GetNode(int x, int y)
        {
            if (CheckValidIndex(x, y))
                return _nodes[x, y];
            else
                return null;
        }


        public NodeContainer RandomNode()
        {
            // Integer Random.Range excludes its upper bound, so the index always stays on the
            // board; a cell never filled returns null.
            return _nodes[Random.Range(0, _sizeX), Random.Range(0, _sizeY)];
        }


        // check if the index is valid to prevent array index out of bounds
        private bool CheckValidIndex(Vector2Int gridPos)
        {
            return gridPos.x >= 0 && gridPos.x < _sizeX && gridPos.y >= 0 && gridPos.y < _sizeY;
        }

        // check if the index is valid to prevent array index out of bounds
        private bool CheckValidIndex(int x, int y)
        {
            return x >= 0 && x < _sizeX && y >= 0 && y < _sizeY;
        }


    }
}
