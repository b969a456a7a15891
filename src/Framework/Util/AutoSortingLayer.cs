using UnityEngine;

namespace Framework.Util
{
    // Lower on screen draws in front; OffsetZ lifts it further.
    [RequireComponent(typeof(SpriteRenderer))]
    public class AutoSortingLayer : MonoBehaviour
    {
        private SpriteRenderer _renderer;

        public float OffsetZ { get; set; }

        private void Awake()
        {
            _renderer = GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            _renderer.sortingOrder = Mathf.RoundToInt((OffsetZ - transform.position.y) * 100);
        }
    }
}
