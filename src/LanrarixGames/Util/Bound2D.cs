/*
 * Holds an axis-aligned rectangle given by Set and derives its size and centre. For example,
 * Set(0, 4, -2, 2) gives Width 4, Height 4 and Center (2, 0).
 */
using UnityEngine;

namespace LanrarixGames.Util
{
    public class Bound2D
    {
        private float _minX, _maxX, _minY, _maxY;

        public float Width { get { return _maxX - _minX; } }
        public float Height { get { return _maxY - _minY; } }
        public Vector2 Center { get { return new Vector2((_minX + _maxX) / 2f, (_minY + _maxY) / 2f); } }

        public void Set(float minX, float maxX, float minY, float maxY)
        {
            _minX = minX;
            _maxX = maxX;
            _minY = minY;
            _maxY = maxY;
        }
    }
}
