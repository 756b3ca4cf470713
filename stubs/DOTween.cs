// Stand-in for the DOTween library (DG.Tweening), which no registry here serves: position and scale
// tweens with yoyo loops and a completion callback, ticked each frame of the engine stand-in's game
// time from a hidden object's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType
    {
        Yoyo
    }

    public delegate void TweenCallback();

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        static TweenRunner runner;

        readonly Transform target;
        readonly Vector3 from;
        readonly Vector3 to;
        readonly Action<Transform, Vector3> apply;
        readonly float duration;
        int loops = 1;
        float elapsed;
        TweenCallback onComplete;

        internal Tween(Transform target, Vector3 from, Vector3 to, float duration, Action<Transform, Vector3> apply)
        {
            this.target = target;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.apply = apply;
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            running.Add(this);
        }

        /// <summary>
        /// Plays the tween that many times; with Yoyo each loop after the first goes back the other way.
        /// </summary>
        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            return this;
        }

        /// <summary>
        /// Runs once, when the tween and all its loops have ended.
        /// </summary>
        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // Moves the value on by one frame; false once the tween has ended or its object is gone.
        bool Tick(float dt)
        {
            if (target == null)
            {
                return false;
            }
            elapsed += dt;
            bool done = duration <= 0 || elapsed >= duration * loops;
            float t = done ? loops : elapsed / duration;
            int loop = Math.Min((int)t, loops - 1);
            float f = t - loop;
            if (loop % 2 == 1)
            {
                f = 1 - f;
            }
            apply(target, from + (to - from) * f);
            if (done)
            {
                onComplete?.Invoke();
            }
            return !done;
        }

        class TweenRunner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween tween in running.ToArray())
                {
                    if (!tween.Tick(Time.deltaTime))
                    {
                        running.Remove(tween);
                    }
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform transform, Vector3 endValue, float duration)
        {
            return new Tween(transform, transform.position, endValue, duration, (t, v) => t.position = v);
        }

        public static Tween DOScale(this Transform transform, float endValue, float duration)
        {
            return new Tween(transform, transform.localScale, new Vector3(endValue, endValue, endValue), duration, (t, v) => t.localScale = v);
        }
    }
}
