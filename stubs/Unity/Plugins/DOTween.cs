// Stand-in for DOTween (DG.Tweening plug-in): tweens run in game time, ticked by Stubs.Engine.On_Frame;
// OnComplete is called once at the end; tweens whose target is destroyed are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad, OutCubic, OutBounce }
    public enum RotateMode { FastBeyond360 }

    public class Tween
    {
        internal object target;
        internal float start, duration, elapsed;   // start in Time.time, game time here
        internal Ease ease = Ease.OutQuad;
        internal Func<Action<float>> setup;   // run at the first tick: takes the start value, returns the setter of progress 0..1
        internal Action<float> apply;
        internal TweenCallback on_complete;
        internal bool alive = true;
    }

    public sealed class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static GameObject root;   // as DOTween's own [DOTween] object: gone when the engine quits, and the tweens with it

        internal static Tweener Add(object target, float duration, Func<Action<float>> setup)
        {
            if (root == null)
            {
                tweens.Clear();
                root = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(root);
            }
            Stubs.Engine.On_Frame -= Tick;
            Stubs.Engine.On_Frame += Tick;
            var t = new Tweener { target = target, start = Time.time, duration = duration, setup = setup };
            tweens.Add(t);
            return t;
        }

        static void Tick()
        {
            if (root == null) { tweens.Clear(); return; }
            foreach (var t in tweens.ToArray())
            {
                if (!t.alive) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.alive = false; continue; }
                t.elapsed = Time.time - t.start;
                try { Step(t, t.elapsed >= t.duration - 1e-4f); }
                catch (Exception e) { t.alive = false; Stubs.Engine.Log_Exception(e); }
            }
            tweens.RemoveAll(t => !t.alive);
        }

        static void Step(Tween t, bool end)
        {
            if (t.apply == null) t.apply = t.setup();
            if (!end) { t.apply(Eval(t.ease, t.elapsed / t.duration)); return; }
            t.alive = false;
            t.apply(1);
            t.on_complete?.Invoke();
        }

        static float Eval(Ease e, float p)
        {
            switch (e)
            {
                case Ease.Linear: return p;
                case Ease.OutCubic: p -= 1; return p * p * p + 1;
                case Ease.OutBounce:
                    const float k = 7.5625f, d = 2.75f;
                    if (p < 1 / d) return k * p * p;
                    if (p < 2 / d) { p -= 1.5f / d; return k * p * p + 0.75f; }
                    if (p < 2.5f / d) { p -= 2.25f / d; return k * p * p + 0.9375f; }
                    p -= 2.625f / d; return k * p * p + 0.984375f;
                default: return p * (2 - p);
            }
        }

        // Ends the target's tweens (all when target is null), completing them first if asked.
        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.alive || (target != null && !ReferenceEquals(t.target, target))) continue;
                n++;
                if (complete) { t.elapsed = t.duration; Step(t, true); }
                t.alive = false;
            }
            tweens.RemoveAll(t => !t.alive);
            return n;
        }

        public static int KillAll(bool complete = false) => Kill(null, complete);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Add(null, duration, () => { int s = getter(); return p => setter((int)Math.Round(s + (endValue - s) * (double)p)); });
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.on_complete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random rnd = new System.Random();
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        static float Lerp(float a, float b, float p) => a + (b - a) * p;

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// In every shortcut here snapping is ignored; DOTween rounds the tweened values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Add(t, duration, () => { var s = t.position; return p => t.position = Lerp(s, endValue, p); });

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Add(t, duration, () => { float s = t.position.y; return p => { var v = t.position; v.y = Lerp(s, endValue, p); t.position = v; }; });

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Add(t, duration, () => { float s = t.localPosition.x; return p => { var v = t.localPosition; v.x = Lerp(s, endValue, p); t.localPosition = v; }; });

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Add(t, duration, () => { var s = t.localScale; return p => t.localScale = Lerp(s, endValue, p); });

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        // Every call passes FastBeyond360: the whole way written.
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode) =>
            DOTween.Add(t, duration, () =>
            {
                var s = t.localEulerAngles;
                var d = endValue - s;
                return p => t.localEulerAngles = p >= 1 ? endValue : s + d * p;
            });

        // Jumps numJumps times up to jumpPower on the way to the end point.
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            DOTween.Add(t, duration, () =>
            {
                var s = t.position;
                return p => { var v = Lerp(s, endValue, p); v.y += jumpPower * (float)Math.Abs(Math.Sin(Math.PI * numJumps * p)); t.position = p >= 1 ? endValue : v; };
            });

        // Swings the scale by punch around the start and back to the start, fading out.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            DOTween.Add(t, duration, () =>
            {
                var s = t.localScale;
                // Elasticity is ignored; vibrato only sets how fast the sine swings, e.g. vibrato
                // 10 gives eleven half-swings over the tween.
                return p => t.localScale = p >= 1 ? s : s + punch * ((1 - p) * (float)Math.Sin(Math.PI * (vibrato + 1) * p));
            });

        /// <summary>
        /// Vibrato and randomness are ignored, and each tick picks a new random offset instead of a
        /// set number of shakes in chosen directions.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            DOTween.Add(t, duration, () => { var s = t.localPosition; return p => t.localPosition = Shake(s, strength, p, fadeOut); });

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            DOTween.Add(t, duration, () => { var s = t.localScale; return p => t.localScale = Shake(s, strength, p, fadeOut); });

        // A random offset of up to strength (in x and y) from the start, back at the start at the end.
        static Vector3 Shake(Vector3 s, float strength, float p, bool fadeOut)
        {
            if (p >= 1) return s;
            float k = strength * (fadeOut ? 1 - p : 1);
            return s + new Vector3((float)(rnd.NextDouble() * 2 - 1) * k, (float)(rnd.NextDouble() * 2 - 1) * k, 0);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            DOTween.Add(r, duration, () => { float s = r.color.a; return p => { var c = r.color; c.a = Lerp(s, endValue, p); r.color = c; }; });

        public static Tweener DOFade(this Text r, float endValue, float duration) =>
            DOTween.Add(r, duration, () => { float s = r.color.a; return p => { var c = r.color; c.a = Lerp(s, endValue, p); r.color = c; }; });
    }
}
