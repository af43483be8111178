// Stand-in for DOTween (DG.Tweening, not available here): tweens move their value each frame step, with DOTween's ease curves, loops, ids and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four of DOTween's eases exist here, and SetEase has no overload that takes an
    /// overshoot. OutBack uses DOTween's default overshoot of 1.70158, so Evaluate's 2.70158 is
    /// that overshoot plus one.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutQuint, OutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>
    /// This Tween is sealed, while DOTween's Tween is the abstract base of its Tweener and Sequence
    /// classes. No Sequence exists here.
    /// </summary>
    public sealed class Tween
    {
        internal object id, target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal TweenCallback onComplete;
        internal Action start;
        internal Action<float> apply;
        bool started;

        /// <summary>Advances by dt; true once finished (or dropped because its target was destroyed).</summary>
        internal bool Update(float dt)
        {
            if (target is UnityEngine.Object o && o == null)
                return true;
            elapsed += dt;
            if (elapsed < delay)
                return false;
            float t = elapsed - delay;
            bool finished = loops >= 0 && t >= duration * loops;
            Goto(finished ? duration * loops : t);
            if (finished)
                onComplete?.Invoke();
            return finished;
        }

        /// <summary>Jumps to the end and calls OnComplete; an infinite loop has no end and just stops.</summary>
        internal void Complete()
        {
            if (loops < 0)
                return;
            Goto(duration * loops);
            onComplete?.Invoke();
        }

        void Goto(float t)
        {
            if (!started)
            {
                started = true;
                start();
            }
            float position = 1;
            if (duration > 0)
            {
                int loop = (int)(t / duration);
                position = t / duration - loop;
                if (loops >= 0 && loop >= loops)
                {
                    loop = loops - 1;
                    position = 1;
                }
                if (loopType == LoopType.Yoyo && loop % 2 == 1)
                    position = 1 - position;
            }
            apply(Evaluate(position));
        }

        float Evaluate(float t) => ease switch
        {
            Ease.Linear => t,
            Ease.OutQuint => (t -= 1) * t * t * t * t + 1,
            Ease.OutBack => (t -= 1) * t * (2.70158f * t + 1.70158f) + 1,
            _ => -t * (t - 2),
        };
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>Hooks the tween update into the frame loop (also done by the first tween).</summary>
        public static void Init() => FrameLoop.tweenUpdate = Update;

        /// <summary>Kills the tweens with this id or target; complete first sends finite ones to their end and calls OnComplete.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = tweens.FindAll(t => Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId));
            foreach (var tween in killed)
            {
                tweens.Remove(tween);
                if (complete)
                    tween.Complete();
            }
            return killed.Count;
        }

        /// <summary>
        /// Only the Vector3 overload exists here. It takes a plain Func and Action, while DOTween's
        /// To takes its DOGetter and DOSetter delegates.
        /// </summary>
        public static Tween To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            Create(null, getter, setter, endValue, duration, Lerp.Vector);

        /// <summary>The start value is read when the tween starts (after its delay), as DOTween does.</summary>
        internal static Tween Create<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            Init();
            T from = default;
            var tween = new Tween { target = target, duration = duration };
            tween.start = () => from = getter();
            tween.apply = p => setter(lerp(from, endValue, p));
            tweens.Add(tween);
            return tween;
        }

        static void Update(float dt)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween))
                    continue;
                bool finished;
                try
                {
                    finished = tween.Update(dt);
                }
                catch (Exception e)
                {
                    finished = true;
                    Debug.LogException(e);
                }
                if (finished)
                    tweens.Remove(tween);
            }
        }
    }

    /// <summary>
    /// Every shortcut here returns a plain Tween, while DOTween's shortcuts return typed Tweener
    /// objects.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp.Vector);
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Create(target, () => target.position, v => target.position = v, endValue, duration, Lerp.Vector);
        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Create(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp.Vector);
        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.Create(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, Lerp.Float);
        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.Create(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, Lerp.Float);
        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Create(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode == RotateMode.Fast ? Lerp.ShortestAngles : Lerp.Vector);
        public static Tween DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration) =>
            DOTween.Create(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration, Lerp.Float);
    }

    public static class TweenSettingsExtensions
    {
        public static Tween SetEase(this Tween t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops until killed.</summary>
        public static Tween SetLoops(this Tween t, int loops, LoopType loopType = LoopType.Restart)
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static Tween SetId(this Tween t, object id)
        {
            t.id = id;
            return t;
        }

        public static Tween SetDelay(this Tween t, float delay)
        {
            t.delay = delay;
            return t;
        }

        public static Tween OnComplete(this Tween t, TweenCallback action)
        {
            t.onComplete = action;
            return t;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>How each value type moves between its start and end (DOTween's plug-ins).</summary>
    internal static class Lerp
    {
        internal static readonly Func<float, float, float, float> Float = (a, b, p) => a + (b - a) * p;
        internal static readonly Func<Vector3, Vector3, float, Vector3> Vector = (a, b, p) => a + (b - a) * p;
        /// <summary>RotateMode.Fast: each angle takes the short way round.</summary>
        internal static readonly Func<Vector3, Vector3, float, Vector3> ShortestAngles = (a, b, p) => a + new Vector3(Wrap(b.x - a.x), Wrap(b.y - a.y), Wrap(b.z - a.z)) * p;

        static float Wrap(float degrees) => degrees - 360 * MathF.Round(degrees / 360);
    }
}
