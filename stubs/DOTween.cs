// Stand-in for DOTween (DG.Tweening): a small working tween engine written from the game's calls. A tween moves its
// target frame by frame over its duration with its ease, after its delay, and calls OnComplete at its end; Manual
// tweens move only through DOTween.ManualUpdate; a tween whose target is destroyed dies quietly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, OutSine, OutQuad, InExpo, OutExpo, InOutExpo, InBack, OutBack }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public float timeScale = 1f;
        internal float duration, delay, elapsed, delayElapsed;
        internal bool started, completed, killed, independent;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal AnimationCurve curve;
        internal UpdateType updateType = UpdateType.Normal;
        internal TweenCallback onComplete;
        internal Object target;
        internal bool hasTarget;
        internal Sequence parent;

        internal virtual void Startup() { }
        internal abstract void Apply(float t);

        internal bool TargetGone => hasTarget && target == null;


        internal void KillTween(bool complete)
        {
            if (killed) return;
            if (complete && !completed && !TargetGone)
            {
                if (!started) { started = true; Startup(); }
                Apply(1f);
                completed = true;
                killed = true;
                onComplete?.Invoke();
            }
            killed = true;
        }

        // Advances by dt; true once finished.
        internal bool Advance(float dt)
        {
            if (killed) return true;
            if (TargetGone) { killed = true; return true; }
            dt *= timeScale;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return false;
                dt = delayElapsed - delay;
            }
            if (!started) { started = true; Startup(); }
            elapsed += dt;
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            Apply(t);
            if (killed) return true;
            if (t >= 1f)
            {
                completed = true;
                killed = true;
                onComplete?.Invoke();
                return true;
            }
            return false;
        }

        internal float Eased(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            return Easing.Evaluate(ease, t, overshoot);
        }
    }

    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            DOTween.active.Add(this);
        }

        internal override void Startup() => startup?.Invoke();
        internal override void Apply(float t) => apply(Eased(t));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float start)> items = new List<(Tween, float)>();

        internal Sequence() { ease = Ease.Linear; DOTween.active.Add(this); }

        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            t.parent = this;
            items.Add((t, duration));
            duration += t.delay + t.duration;
            return this;
        }

        internal override void Apply(float t)
        {
            float time = t * duration;
            foreach ((Tween tween, float start) in items.ToArray())
            {
                if (tween.completed || tween.killed || time < start) continue;
                if (tween.TargetGone) { tween.killed = true; continue; }
                float local = time - start - tween.delay;
                if (local < 0f) continue;
                if (!tween.started) { tween.started = true; tween.Startup(); }
                float lt = tween.duration <= 0f ? 1f : Mathf.Clamp01(local / tween.duration);
                tween.Apply(lt);
                if (lt >= 1f)
                {
                    tween.completed = true;
                    tween.killed = true;
                    tween.onComplete?.Invoke();
                }
            }
        }
    }

    // As DOTween's, Kill is an extension: on a null tween it does nothing.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.KillTween(complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.overshoot = overshoot; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween { t.updateType = updateType; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween { t.updateType = updateType; t.independent = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(null, duration, () => start = getter(), e => setter(start + (endValue - start) * e));
        }

        public static Sequence Sequence() => new Sequence();
        /// <summary>
        /// Empty here, since this stub keeps no pools; DOTween uses these numbers to size its tween
        /// pools.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }
        /// <summary>
        /// Only clears the list, so the tweens stop moving, and it returns nothing; DOTween's
        /// KillAll returns how many tweens it killed.
        /// </summary>
        public static void KillAll() => active.Clear();

        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) => Update(UpdateType.Manual, deltaTime, unscaledDeltaTime);

        /// <summary>The engine's per-frame tick for every tween that is not Manual.</summary>
        internal static void EngineUpdate(float deltaTime, float unscaledDeltaTime)
        {
            Update(UpdateType.Normal, deltaTime, unscaledDeltaTime);
            active.RemoveAll(t => t.killed);
        }

        static void Update(UpdateType type, float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in active.ToArray())
            {
                // Late and Fixed tweens move on this Normal tick here, whereas DOTween moves them
                // in LateUpdate and FixedUpdate.
                if (t.killed || (type == UpdateType.Manual) != (t.updateType == UpdateType.Manual)) continue;
                t.Advance(t.independent ? unscaledDeltaTime : deltaTime);
            }
        }
    }

    static class Easing
    {
        internal static float Evaluate(Ease ease, float t, float s)
        {
            float pi = Mathf.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return Mathf.Sin(t * pi / 2f);
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t;
                    return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InBack: return (s + 1f) * t * t * t - s * t * t;
                case Ease.OutBack: { float u = t - 1f; return 1f + (s + 1f) * u * u * u + s * u * u; }
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = get(), e => set(Vector3.LerpUnclamped(start, end, e)));
        }

        static Tweener Float(Object target, float duration, Func<float> get, Action<float> set, float end)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = get(), e => set(start + (end - start) * e));
        }

        static Tweener Colour(Object target, float duration, Func<Color> get, Action<Color> set, Color end)
        {
            Color start = Color.white;
            return new Tweener(target, duration, () => start = get(),
                e => set(new Color(start.r + (end.r - start.r) * e, start.g + (end.g - start.g) * e, start.b + (end.b - start.b) * e, start.a + (end.a - start.a) * e)));
        }

        static Color Alpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

        /// <summary>
        /// The snapping flag is ignored by every shortcut here; DOTween rounds the values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) => Vector(t, duration, () => t.position, v => t.position = v, end);
        public static Tweener DOMoveX(this Transform t, float end, float duration, bool snapping = false) => Float(t, duration, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), end);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) => Vector(t, duration, () => t.localPosition, v => t.localPosition = v, end);
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration, bool snapping = false) => Float(t, duration, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), end);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) => Vector(t, duration, () => t.localScale, v => t.localScale = v, end);
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(Vector3.one * end, duration);

        /// <summary>
        /// mode is ignored and the rotation always slerps the shortest way; DOTween's FastBeyond360
        /// and axis-add modes rotate differently.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endEuler, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion start = Quaternion.identity, end = Quaternion.Euler(endEuler);
            return new Tweener(t, duration, () => start = t.rotation, e => t.rotation = Quaternion.SlerpUnclamped(start, end, e));
        }

        public static Tweener DORotate(this Rigidbody rb, Vector3 endEuler, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion start = Quaternion.identity, end = Quaternion.Euler(endEuler);
            return new Tweener(rb, duration, () => start = rb.rotation, e => rb.rotation = Quaternion.SlerpUnclamped(start, end, e));
        }

        /// <summary>
        /// Returns one Tweener that adds a sine arc to a straight lerp, whereas DOTween's DOJump
        /// returns a Sequence.
        /// </summary>
        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(t, duration, () => start = t.position,
                e => t.position = Vector3.LerpUnclamped(start, end, e) + Vector3.up * jumpPower * Mathf.Abs(Mathf.Sin(Mathf.PI * numJumps * Mathf.Clamp01(e))));
        }

        /// <summary>
        /// elasticity is ignored here, while DOTween uses it to shape the punch.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.one;
            return new Tweener(t, duration, () => start = t.localScale,
                e => t.localScale = e >= 1f ? start : start + punch * Mathf.Sin(e * Mathf.PI * vibrato) * (1f - e));
        }

        static Tweener Shake(Object target, float duration, float strength, int vibrato, bool fadeOut, Func<Vector3> get, Action<Vector3> set, bool flat)
        {
            Vector3 start = Vector3.zero, offset = Vector3.zero;
            int step = -1;
            return new Tweener(target, duration, () => start = get(), e =>
            {
                if (e >= 1f) { set(start); return; }
                int s = Mathf.FloorToInt(e * duration * Mathf.Max(1, vibrato));
                if (s != step)
                {
                    step = s;
                    offset = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), flat ? 0f : UnityEngine.Random.Range(-1f, 1f)).normalized * strength;
                }
                set(start + offset * (fadeOut ? 1f - e : 1f));
            }).SetEase(Ease.Linear);
        }

        /// <summary>
        /// randomness is ignored, so each new offset takes a fully random direction; DOTween limits
        /// the change of direction by that angle.
        /// </summary>
        public static Tweener DOShakePosition(this Camera c, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Shake(c.transform, duration, strength, vibrato, fadeOut, () => c.transform.position, v => c.transform.position = v, false);
        public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => Shake(t, duration, strength, vibrato, fadeOut, () => t.anchoredPosition, v => t.anchoredPosition = v, true);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false) => Vector(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v, end);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration, bool snapping = false) => Vector(t, duration, () => t.sizeDelta, v => t.sizeDelta = v, end);

        public static Tweener DOColor(this Material m, Color end, float duration) => Colour(m, duration, () => m.color, c => m.color = c, end);
        public static Tweener DOFloat(this Material m, float end, string property, float duration) => Float(m, duration, () => m.GetFloat(property), v => m.SetFloat(property, v), end);
        public static Tweener DOColor(this SpriteRenderer r, Color end, float duration) => Colour(r, duration, () => r.color, c => r.color = c, end);
        public static Tweener DOFade(this SpriteRenderer r, float end, float duration)
        {
            float start = 0f;
            return new Tweener(r, duration, () => start = r.color.a, e => r.color = Alpha(r.color, start + (end - start) * e));
        }
        public static Tweener DOFade(this Graphic g, float end, float duration)
        {
            float start = 0f;
            return new Tweener(g, duration, () => start = g.color.a, e => g.color = Alpha(g.color, start + (end - start) * e));
        }
        public static Tweener DOFade(this AudioSource a, float end, float duration) => Float(a, duration, () => a.volume, v => a.volume = v, end);
    }
}
