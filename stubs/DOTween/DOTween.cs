// Stand-in for the DOTween tween library (namespace DG.Tweening; not available here): transform tweens that one hidden "[DOTween]" runner object steps with the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum PathType { Linear }

    /// <summary>A running tween. It starts on the runner's next update, eases OutQuad (DOTween's default), and on its end sets the end value and calls onComplete.</summary>
    public abstract class Tween
    {
        public object target;
        public float duration;
        public TweenCallback onComplete;
        internal float elapsed;
        internal bool started;
        internal bool killed;

        /// <summary>Captures the start value (on the first update).</summary>
        internal abstract void Startup();

        /// <summary>Sets the value at the eased position 0..1.</summary>
        internal abstract void Apply(float position);
    }

    public abstract class Tweener : Tween { }

    internal sealed class TransformTweener : Tweener
    {
        private readonly Func<Action<float>> startup;
        private Action<float> apply;

        public TransformTweener(Transform t, float duration, Func<Action<float>> startup)
        {
            target = t;
            this.duration = duration;
            this.startup = startup;
        }

        internal override void Startup() { apply = startup(); }
        internal override void Apply(float position) { apply(position); }
    }

    /// <summary>Settings that SetAs copies onto a tween.</summary>
    public class TweenParams
    {
        internal TweenCallback onComplete;

        public TweenParams OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            t.onComplete = tweenParams.onComplete;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves the world position to endValue (rounded to whole units when snapping).</summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTweenComponent.Add(new TransformTweener(target, duration, () =>
            {
                Vector3 from = target.position;
                return p =>
                {
                    Vector3 v = from + (endValue - from) * p;
                    target.position = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
                };
            }));
        }

        /// <summary>Scales the local scale to (endValue, endValue, endValue).</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTweenComponent.Add(new TransformTweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                Vector3 to = new Vector3(endValue, endValue, endValue);
                return p => target.localScale = from + (to - from) * p;
            }));
        }

        /// <summary>Moves the world position along the points (starting from where the transform is) at constant speed.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            return DOTweenComponent.Add(new TransformTweener(target, duration, () =>
            {
                List<Vector3> points = new List<Vector3>();
                points.Add(target.position);
                points.AddRange(path);
                float[] lengths = new float[points.Count];
                for (int i = 1; i < points.Count; i++)
                    lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                return p =>
                {
                    float d = lengths[lengths.Length - 1] * p;
                    int i = 1;
                    while (i < points.Count - 1 && lengths[i] < d)
                        i++;
                    if (points.Count < 2)
                        return;
                    float seg = lengths[i] - lengths[i - 1];
                    float f = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
                    target.position = points[i - 1] + (points[i] - points[i - 1]) * Mathf.Clamp01(f);
                };
            }));
        }

        /// <summary>Stops the tweens of this target; with complete they first jump to their end and call OnComplete. Returns how many were killed.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTweenComponent.Kill(target, complete);
        }
    }

    /// <summary>The hidden runner: its Update steps every active tween with Time.deltaTime.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent instance;
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            if (instance == null)
            {
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target))
                    continue;
                t.killed = true;
                tweens.Remove(t);
                count++;
                if (complete)
                    Finish(t);
            }
            return count;
        }

        private static void Finish(Tween t)
        {
            if (!t.started)
            {
                t.started = true;
                t.Startup();
            }
            t.Apply(1f);
            if (t.onComplete != null)
                t.onComplete();
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed)
                    continue;
                UnityEngine.Object targetObject = t.target as UnityEngine.Object;
                if (targetObject == null)
                {
                    // The target was destroyed: the tween dies quietly (DOTween's safe mode).
                    t.killed = true;
                    tweens.Remove(t);
                    continue;
                }
                if (!t.started)
                {
                    t.started = true;
                    t.Startup();
                }
                t.elapsed += dt;
                if (t.elapsed >= t.duration)
                {
                    t.killed = true;
                    tweens.Remove(t);
                    Finish(t);
                }
                else
                {
                    float x = t.elapsed / t.duration;
                    t.Apply(x * (2f - x));
                }
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
                tweens.Clear();
            }
        }
    }
}
