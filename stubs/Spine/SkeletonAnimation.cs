// Stand-in for Spine's Unity component SkeletonAnimation, written for this project: with no
// skeleton data, every animation lasts one serialized duration.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [SerializeField] private float _animationDuration = 0.5f;

        public SkeletonAnimation()
        {
            AnimationState.duration = () => _animationDuration;
        }

        public Skeleton Skeleton { get; } = new Skeleton();
        public AnimationState AnimationState { get; } = new AnimationState();

        void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }
}
