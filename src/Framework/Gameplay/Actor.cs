/*
 * Caches the actor's transform, child sprite renderer, NodeTransform, InputHandler and child Spine
 * skeleton animation once in Awake and exposes them through read-only properties. FlipXAnimator
 * mirrors the skeleton through its ScaleX. Type returns the serialized _id, while Id is a separate
 * value that callers set.
 */
using LanrarixGames.StateMachine;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Framework.Gameplay
{
    [RequireComponent(typeof(NodeTransform))]
    public class Actor : MachineBehaviour
    {
        [SerializeField]
        private int _id;

        [SerializeField]
        private string _name;

        private Transform _trans;
        private SpriteRenderer _renderer;
        private InputHandler _input;
        private NodeTransform _nodeTransform;
        private SkeletonAnimation _animator;
        private EventData _eventData;

        public int Type
        {
            get { return _id; }
        }

        public int Id { get; set; }

        public string Name
        {
            get { return _name; }
        }

        public Transform CachedTransform
        {
            get { return _trans; }
        }

        public InputHandler InputHandler
        {
            get { return _input; }
        }

        public NodeTransform NodeTransform
        {
            get { return _nodeTransform; }
        }

        public SpriteRenderer Renderer
        {
            get { return _renderer; }
        }

        public SkeletonAnimation Animator
        {
            get { return _animator; }
        }

        /// <summary>
        /// base.Awake runs first, then the references are cached, so the properties return null
        /// until Awake has run. InputHandler is not a required component and may be null.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _trans = transform;
            _renderer = GetComponentInChildren<SpriteRenderer>();
            _nodeTransform = GetComponent<NodeTransform>();
            _input = GetComponent<InputHandler>();
            _animator = GetComponentInChildren<SkeletonAnimation>();
        }

        /// <summary>
        /// Does nothing without a child SkeletonAnimation; a scaleX of -1 mirrors the skeleton
        /// horizontally.
        /// </summary>
        public void FlipXAnimator(float scaleX)
        {
            if(Animator != null)
                Animator.Skeleton.ScaleX = scaleX;
        }
    }
}
