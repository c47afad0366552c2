// Stand-in for DOTween (DG.Tweening): tweens that change their target for real, frame by frame, on the engine
// stand-in's scaled time or, with SetUpdate(true), its unscaled time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum Ease
    {
        Linear,
        OutQuad
    }

    public class Tween
    {
        internal Component target;
        internal Action<float> apply;
        internal float duration, time;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, killed;
        internal Action onComplete;

        internal void Update()
        {
            if (target == null)
            {
                killed = true;
                return;
            }
            time += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            bool end = loops >= 0 && time >= duration * loops;
            float span = end ? loops : time / duration;
            int loop = end ? loops - 1 : (int)span;
            float f = span - loop;
            if (ease == Ease.OutQuad)
            {
                f = f * (2 - f);
            }
            apply(loopType == LoopType.Incremental ? loop + f : loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f);
            if (end)
            {
                killed = true;
                onComplete?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Step()
        {
            foreach (Tween t in tweens.ToArray().Where(t => !t.killed))
            {
                t.Update();
            }
            tweens.RemoveAll(t => t.killed);
        }

        /// <summary>apply gets 0 at the start and 1 at the end of a loop, loop + that with LoopType.Incremental.</summary>
        internal static Tween To(Component target, float duration, Action<float> apply)
        {
            Tween t = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(t);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = t.position;
            return DOTween.To(t, duration, k => t.position = from + (to - from) * k);
        }

        /// <summary>
        /// snapping is ignored here; in DOTween, true makes the tween snap its values to whole
        /// numbers.
        /// </summary>
        public static Tween DOMoveY(this Transform t, float to, float duration, bool snapping = false)
        {
            float from = t.position.y;
            return DOTween.To(t, duration, k => t.position = new Vector3(t.position.x, from + (to - from) * k, t.position.z));
        }

        public static Tween DOScale(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = t.localScale;
            return DOTween.To(t, duration, k => t.localScale = from + (to - from) * k);
        }

        public static Tween DORotate(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = t.eulerAngles;
            return DOTween.To(t, duration, k => t.eulerAngles = from + (to - from) * k);
        }

        /// <summary>Turns about z by a random angle within strength.z, fading with fadeOut, and rests at the start.</summary>
        public static Tween DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            // vibrato and randomness are ignored, and a new random angle is drawn every frame;
            // DOTween uses them to set how much the shake vibrates and how random it is.
            Vector3 from = t.eulerAngles;
            return DOTween.To(t, duration, k => t.eulerAngles = from + strength * (k >= 1 ? 0 : UnityEngine.Random.Range(-1f, 1f) * (fadeOut ? 1 - k : 1)));
        }

        public static Tween DOFillAmount(this Image image, float to, float duration)
        {
            float from = image.fillAmount;
            return DOTween.To(image, duration, k => image.fillAmount = from + (to - from) * k);
        }

        /// <summary>Ends the target's tweens without their OnComplete.</summary>
        public static void DOKill(this Component target)
        {
            DOTween.tweens.Where(t => ReferenceEquals(t.target, target)).ToList().ForEach(t => t.killed = true);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Tween SetLoops(this Tween t, int loops, LoopType loopType = LoopType.Restart)
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static Tween SetEase(this Tween t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        public static Tween SetUpdate(this Tween t, bool isIndependentUpdate)
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static Tween OnComplete(this Tween t, Action action)
        {
            t.onComplete = action;
            return t;
        }
    }
}
