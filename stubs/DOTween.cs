// Stand-in for DOTween (DG.Tweening): tweens and sequences that move transforms over the frames of
// the engine stand-in, with relative ends, loops (restart, yoyo), auto-kill and callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public interface IDOTweenInit { }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, autoKill = true, killed, completed, started, nested;
        internal TweenCallback onComplete, onKill;

        public float Duration() => duration;

        internal abstract void Begin();
        /// <summary>Puts the target where it is at this time of one loop.</summary>
        internal abstract void Goto(float time);

        internal void Step(float dt)
        {
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            int loop = duration <= 0 ? int.MaxValue : (int)(elapsed / duration);
            if (loops >= 0 && loop >= loops)
            {
                Goto(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : duration);
                completed = true;
                onComplete?.Invoke();
                if (autoKill) Kill();
                return;
            }
            float t = elapsed - loop * duration;
            Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - t : t);
        }

        public void Kill()
        {
            if (killed) return;
            killed = true;
            onKill?.Invoke();
        }
    }

    /// <summary>A Vector3 value driven from its start to its end, eased out.</summary>
    public class Tweener : Tween
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 end;
        readonly bool[] axes;
        Vector3 from, to;

        internal Tweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration, bool[] axes = null)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.axes = axes;
            DOTween.active.Add(this);
        }

        internal override void Begin()
        {
            from = getter();
            to = relative ? from + end : end;
            if (axes != null)
                to = new Vector3(axes[0] ? to.x : from.x, axes[1] ? to.y : from.y, axes[2] ? to.z : from.z);
        }

        internal override void Goto(float time)
        {
            float t = duration <= 0 ? 1 : Math.Clamp(time / duration, 0, 1);
            Vector3 now = Vector3.LerpUnclamped(from, to, t * (2 - t));
            if (axes != null)
            {
                Vector3 cur = getter();
                now = new Vector3(axes[0] ? now.x : cur.x, axes[1] ? now.y : cur.y, axes[2] ? now.z : cur.z);
            }
            setter(now);
        }
    }

    /// <summary>Tweens placed on one timeline and played together.</summary>
    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastStart;

        internal Sequence() { DOTween.active.Add(this); }

        Sequence Place(float at, Tween t)
        {
            DOTween.active.Remove(t);
            t.nested = true;
            items.Add((at, t));
            duration = Math.Max(duration, at + t.duration * Math.Max(1, t.loops));
            return this;
        }

        public Sequence Append(Tween t) { lastStart = duration; return Place(lastStart, t); }
        public Sequence Join(Tween t) => Place(lastStart, t);
        public Sequence Insert(float at, Tween t) => Place(at, t);

        internal override void Begin() { }

        internal override void Goto(float time)
        {
            foreach (var (at, t) in items.OrderBy(i => i.at))
            {
                if (time < at && !t.started) continue;
                if (!t.started) { t.started = true; t.Begin(); }
                // A nested tween is only moved to a time clamped to one loop, so its own loops and
                // its OnComplete and OnKill callbacks never run inside a sequence, although Place
                // counts the loops in the duration. DOTween plays nested loops and calls nested
                // callbacks.
                t.Goto(Math.Clamp(time - at, 0, t.duration));
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        /// <summary>
        /// The arguments are ignored and null comes back. DOTween.Init applies the settings and
        /// returns an object on which SetCapacity can be chained.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => null;

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) => new Tweener(getter, setter, end, duration);

        public static Sequence Sequence() => new Sequence();

        /// <summary>Moves every playing tween on by dt; the engine calls it each frame.</summary>
        public static void Step(float dt)
        {
            foreach (var t in active.ToList())
            {
                if (t.killed || t.completed) { if (t.killed) active.Remove(t); continue; }
                try { t.Step(dt); }
                catch (Exception e) { t.Kill(); Debug.LogException(e); }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = type; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }
        public static T OnKill<T>(this T t, TweenCallback c) where T : Tween { t.onKill = c; return t; }
        public static T OnComplete<T>(this T t, TweenCallback c) where T : Tween { t.onComplete = c; return t; }
    }

    public static class ShortcutExtensions
    {
        static readonly bool[] X = { true, false, false }, Y = { false, true, false };

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) => new Tweener(() => t.position, v => t.position = v, end, duration);
        public static Tweener DOMoveX(this Transform t, float end, float duration) => new Tweener(() => t.position, v => t.position = v, new Vector3(end, 0, 0), duration, X);
        public static Tweener DOMoveY(this Transform t, float end, float duration) => new Tweener(() => t.position, v => t.position = v, new Vector3(0, end, 0), duration, Y);
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) => new Tweener(() => t.localPosition, v => t.localPosition = v, new Vector3(end, 0, 0), duration, X);
        /// <summary>
        /// Euler angles are interpolated one component at a time, so 350 to 10 on one axis turns
        /// 340 degrees back through 180. The default mode of DOTween's DORotate takes the shorter
        /// 20-degree way.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration) => new Tweener(() => t.eulerAngles, v => t.eulerAngles = v, end, duration);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) => new Tweener(() => t.localScale, v => t.localScale = v, end, duration);
        public static Tweener DOScaleY(this Transform t, float end, float duration) => new Tweener(() => t.localScale, v => t.localScale = v, new Vector3(0, end, 0), duration, Y);
    }
}
