// Stand-in for the DOTween tween library (DG.Tweening), written for this project: the fluent
// settings and the Transform / RectTransform shortcuts the scripts call.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnStart<T>(this T t, TweenCallback cb) where T : Tween { t.onStart = cb; return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
        public static T From<T>(this T t) where T : Tweener { t.MakeFrom(); return t; }

        /// <summary>
        /// In this stub, loops can be changed at any time. DOTween ignores SetLoops once the tween
        /// has started.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d)
        {
            return new Tweener(t, get, set, end, d);
        }

        public static Tweener DOMove(this Transform t, Vector3 end, float d)
        {
            return To(t, () => t.position, v => t.position = v, end, d);
        }

        public static Tweener DOScale(this Transform t, Vector3 end, float d)
        {
            return To(t, () => t.localScale, v => t.localScale = v, end, d);
        }

        public static Tweener DORotate(this Transform t, Vector3 end, float d)
        {
            return To(t, () => t.rotation.eulerAngles, v => t.rotation = Quaternion.Euler(v.x, v.y, v.z), end, d);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float x, float d)
        {
            return To(t, () => new Vector3(t.anchoredPosition.x, 0, 0), v => t.anchoredPosition = new Vector2(v.x, t.anchoredPosition.y), new Vector3(x, 0, 0), d);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float y, float d)
        {
            return To(t, () => new Vector3(0, t.anchoredPosition.y, 0), v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v.y), new Vector3(0, y, 0), d);
        }
    }
}
