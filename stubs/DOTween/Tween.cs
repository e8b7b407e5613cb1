// Stand-in for the DOTween tween library (DG.Tweening): tweens on transforms, images and audio
// sources, advanced once a frame by a hidden engine component.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        Linear,
        InSine,
        OutBack,
        InBack,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental,
    }

    public enum UpdateType
    {
        Normal,
        Fixed,
    }

    public enum RotateMode
    {
        Fast,
    }

    public delegate void TweenCallback();

    /// <summary>
    /// Moves a value of its target from the value it has when the tween starts, after its delay,
    /// to the end value. Single values travel in x.
    /// </summary>
    public class Tween
    {
        internal readonly Component target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Vector3 end;
        readonly float duration;
        float delay, elapsed;
        int loops = 1;
        LoopType loopType;
        Ease ease;
        bool independent, started;
        TweenCallback onComplete;
        Vector3 start, change;
        internal bool shortestAngles;
        internal float jumpPower;
        internal int jumps;

        internal Tween(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.end = end;
            this.duration = duration;
            TweenRunner.Tweens.Add(this);
        }

        /// <summary>
        /// -1 loops forever.
        /// </summary>
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        /// <summary>
        /// An independent tween runs on unscaled time.
        /// </summary>
        public Tween SetUpdate(bool isIndependentUpdate) => SetUpdate(UpdateType.Normal, isIndependentUpdate);

        /// <summary>
        /// The update type is ignored: a Fixed tween still advances in the runner's Update by frame
        /// time, unlike DOTween, which steps it in FixedUpdate.
        /// </summary>
        public Tween SetUpdate(UpdateType updateType, bool isIndependentUpdate)
        {
            independent = isIndependentUpdate;
            return this;
        }

        /// <summary>
        /// Runs after the last loop; never for endless loops.
        /// </summary>
        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal void Advance(float unscaled, float scaled)
        {
            elapsed += independent ? unscaled : scaled;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                start = get();
                change = end - start;
                if (shortestAngles)
                {
                    change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
                }
            }
            float p = duration > 0 ? (elapsed - delay) / duration : 1;
            bool done = loops >= 0 && p >= loops;
            int n = done ? loops - 1 : (int)p;
            float f = done ? 1 : p - n;
            if (loopType == LoopType.Yoyo && n % 2 == 1)
            {
                f = 1 - f;
            }
            var origin = loopType == LoopType.Incremental ? start + change * n : start;
            var value = f == 1 && n == 0 ? end : origin + change * Eval(f);
            if (jumps > 0)
            {
                float g = f * jumps % 1;
                value.y += jumpPower * 4 * g * (1 - g);
            }
            set(value);
            if (done)
            {
                TweenRunner.Tweens.Remove(this);
                onComplete?.Invoke();
            }
        }

        internal void Finish()
        {
            set(end);
            onComplete?.Invoke();
        }

        static float Shortest(float degrees) => ((degrees % 360) + 540) % 360 - 180;

        float Eval(float t) => ease switch
        {
            Ease.Linear => t,
            Ease.InSine => 1 - MathF.Cos(t * MathF.PI / 2),
            Ease.OutBack => 1 + 2.70158f * MathF.Pow(t - 1, 3) + 1.70158f * MathF.Pow(t - 1, 2),
            Ease.InBack => 2.70158f * t * t * t - 1.70158f * t * t,
            _ => 1 - (1 - t) * (1 - t),
        };
    }

    /// <summary>
    /// The hidden engine component that advances every tween once a frame; made on first use, so
    /// a scene unload drops its tweens with it.
    /// </summary>
    class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static List<Tween> Tweens
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("[DOTween]").AddComponent<TweenRunner>();
                }
                return instance.tweens;
            }
        }

        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tweens.Contains(tween))
                {
                    tween.Advance(Time.unscaledDeltaTime, Time.deltaTime);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here, while DOTween rounds the moved values to whole numbers when it
        /// is true.
        /// </summary>
        public static Tween DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            new Tween(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tween DOLocalMoveX(this Transform t, float endValue, float duration) =>
            new Tween(t, () => new Vector3(t.localPosition.x, 0, 0), v => t.localPosition.x = v.x, new Vector3(endValue, 0, 0), duration);

        /// <summary>
        /// Moves to the end value in the given number of hops of the given height, ending exactly
        /// on the end value.
        /// </summary>
        public static Tween DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            new Tween(t, () => t.localPosition, v => t.localPosition = v, endValue, duration) { jumpPower = jumpPower, jumps = numJumps };

        public static Tween DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tween DOScale(this Transform t, Vector3 endValue, float duration) =>
            new Tween(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        /// <summary>
        /// Turns the shortest way; world and local angles are one here.
        /// </summary>
        public static Tween DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tween(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration) { shortestAngles = true };

        public static Tween DOLocalRotate(this Transform t, Vector3 endValue, float duration) => t.DORotate(endValue, duration);

        /// <summary>
        /// Stops the target's tweens, completing them first when asked.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false)
        {
            // Unlike DOTween, whose DOKill returns the number of tweens it killed, this returns
            // nothing.
            foreach (var tween in TweenRunner.Tweens.FindAll(tween => tween.target == target))
            {
                TweenRunner.Tweens.Remove(tween);
                if (complete)
                {
                    tween.Finish();
                }
            }
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tween DOFade(this Image target, float endValue, float duration) =>
            new Tween(target, () => new Vector3(target.color.a, 0, 0), v => target.color.a = v.x, new Vector3(endValue, 0, 0), duration);

        public static Tween DOFillAmount(this Image target, float endValue, float duration) =>
            new Tween(target, () => new Vector3(target.fillAmount, 0, 0), v => target.fillAmount = v.x, new Vector3(endValue, 0, 0), duration);
    }

    public static class DOTweenModuleAudio
    {
        public static Tween DOFade(this AudioSource target, float endValue, float duration) =>
            new Tween(target, () => new Vector3(target.volume, 0, 0), v => target.volume = v.x, new Vector3(endValue, 0, 0), duration);
    }
}
