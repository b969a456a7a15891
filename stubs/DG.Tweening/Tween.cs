// Stand-in for the DOTween tween library (DG.Tweening), written for this project: tweens on a
// timeline (loops, callbacks) and sequences that drive their nested tweens at their place.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration, pos, at;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onComplete;
        internal bool active = true, playing = true, started, nested;

        internal Tween() { TweenEngine.All.Add(this); }

        public bool IsPlaying() { return active && playing; }
        public void Pause() { playing = false; }
        public void Play() { playing = true; }
        public float Duration(bool includeLoops = true)
        {
            return !includeLoops ? duration : loops < 0 ? float.PositiveInfinity : duration * loops;
        }
        internal const float Eps = 1e-4f; // frame sums of 1/60 fall just short of round times

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && loops >= 0) Goto(Duration());
            Stop();
        }

        internal virtual void Stop() { active = false; }
        internal abstract bool Dead { get; }
        internal abstract void Startup();
        internal abstract void Render(int loop, float local);

        // Moves to time `to`: OnStart on the first move, OnComplete at the end.
        internal void Goto(float to)
        {
            if (!active) return;
            if (Dead) { Stop(); return; }
            pos = to;
            float t = Math.Max(to, 0f);
            if (to < -Eps) return;
            if (!started)
            {
                started = true;
                Startup();
                TweenEngine.Call(onStart);
                if (!active) return;
            }
            if (t < Duration() - Eps)
            {
                int loop = duration > 0 ? (int)(t / duration) : 0;
                Render(loop, t - loop * duration);
                return;
            }
            Render(loops - 1, duration);
            if (!active) return;
            active = false;
            TweenEngine.Call(onComplete);
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object _target;
        readonly Func<Vector3> _get;
        readonly Action<Vector3> _set;
        Vector3 _start, _end;
        bool _from;

        internal Tweener(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d)
        {
            _target = target; _get = get; _set = set; _end = end; duration = d;
        }

        internal override bool Dead { get { return _target is object && _target == null; } }

        internal void MakeFrom()
        {
            _from = true;
            _start = _end;
            _end = _get();
            _set(_start);
        }

        internal override void Startup() { if (!_from) _start = _get(); }

        internal override void Render(int loop, float local)
        {
            float p = duration > 0 ? local / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            Vector3 s = _start, e = _end;
            if (loopType == LoopType.Incremental) { Vector3 d = (e - s) * loop; s += d; e += d; }
            _set(p >= 1 ? e : p <= 0 ? s : s + (e - s) * TweenEngine.Eval(ease, p));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> _items = new List<Tween>();

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.nested = true;
            t.at = atPosition;
            _items.Insert(_items.FindLastIndex(i => i.at <= atPosition) + 1, t);
            duration = Math.Max(duration, atPosition + t.Duration());
            return this;
        }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        internal override bool Dead { get { return _items.Exists(i => i.active && i.Dead); } }

        internal override void Stop()
        {
            base.Stop();
            foreach (Tween i in _items) i.Stop();
        }

        internal override void Startup() { }

        // Nested tweens run in order of their place; a sequence plays its timeline once.
        internal override void Render(int loop, float local)
        {
            // A nested tween that has completed stays inactive, so later loops of a looping
            // sequence do not replay it here. In DOTween, each loop of a sequence replays its
            // nested tweens.
            foreach (Tween i in _items.ToArray())
                if (active && i.active && local >= i.at - Eps) i.Goto(local - i.at);
        }
    }
}
