// Stand-in for the DOTween tween library (DG.Tweening), written for this project: the clock that
// the UnityEngine stand-in's frame loop drives, the DOTween entry points, eases and loop types.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InBack, OutBack, InOutBack }

    public enum LoopType { Restart, Yoyo, Incremental }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }
    }

    internal static class TweenEngine
    {
        internal static readonly List<Tween> All = new List<Tween>();

        // One frame: top-level tweens made before this call advance by dt; ones made meanwhile wait.
        internal static void Update(float dt)
        {
            foreach (Tween t in All.ToArray())
            {
                if (!t.active || !t.playing || t.nested) continue;
                try { t.Goto(t.pos + dt); }
                catch (Exception e) { t.Stop(); Error(e); }
            }
            All.RemoveAll(t => !t.active || t.nested);
        }

        internal static void Clear() { All.Clear(); }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Error(e); }
        }

        static void Error(Exception e) { Engine.Log("error: " + e.GetType().Name + ": " + e.Message); }

        // Sine, Quad, Cubic, Quart, Quint, Back families, each In, Out, InOut.
        internal static float Eval(Ease ease, float p)
        {
            if (ease <= Ease.Linear) return p;
            int kind = (ease - Ease.InSine) / 3, mode = (ease - Ease.InSine) % 3;
            Func<float, float> f = x => kind == 0 ? 1 - MathF.Cos(x * MathF.PI / 2)
                : kind == 5 ? x * x * (2.70158f * x - 1.70158f) : MathF.Pow(x, kind + 1);
            return mode == 0 ? f(p) : mode == 1 ? 1 - f(1 - p) : p < 0.5f ? f(2 * p) / 2 : 1 - f(2 - 2 * p) / 2;
        }
    }
}
