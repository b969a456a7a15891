// Stand-in for DOTween's DOTweenAnimation component, written for this project: a looping yoyo
// scale of its own object, made in Awake and playing.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public Vector3 endValueV3 = new Vector3(1.1f, 1.1f, 1f);
        public float duration = 1f;
        public Tween tween;

        void Awake()
        {
            tween = transform.DOScale(endValueV3, duration).SetLoops(-1, LoopType.Yoyo);
        }

        public void DOPlay()
        {
            if (tween == null) Awake();
            tween.Play();
        }

        public void DOPause()
        {
            if (tween != null) tween.Pause();
        }
    }
}
