// Stand-in for DOTween (namespace DG.Tweening): a small working replacement of its sequences and
// transform tweens, written from the game's calls. A component of its own, made on first use,
// moves every playing sequence on by Time.deltaTime each frame of the Unity stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad }

    public enum RotateMode { Fast, WorldAxisAdd }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    class TweenRunner : MonoBehaviour
    {
        internal readonly List<Sequence> sequences = new List<Sequence>();

        internal static TweenRunner Instance => FindObjectOfType<TweenRunner>() ?? new GameObject("[DOTween]").AddComponent<TweenRunner>();

        void Update()
        {
            foreach (Sequence sequence in sequences.ToArray()) {
                sequence.Step(Time.deltaTime);
            }
        }
    }

    /// <summary>Setting a callback replaces the one set before.</summary>
    public abstract class Tween
    {
        internal float delay;
        internal TweenCallback onStart, onComplete;

        public void SetDelay(float delay)
        {
            this.delay = delay;
        }

        public void OnStart(TweenCallback action)
        {
            onStart = action;
        }

        public void OnComplete(TweenCallback action)
        {
            onComplete = action;
        }
    }

    /// <summary>
    /// One value moved over a duration inside a sequence. It takes its start value when it starts,
    /// its own delay after its place in the sequence.
    /// </summary>
    public class Tweener : Tween
    {
        readonly float duration;
        readonly Action begin;
        readonly Action<float> apply;
        Ease ease;
        bool started, done;
        internal float position;

        internal Tweener(float duration, Action begin, Action<float> apply)
        {
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
        }

        internal float End => position + delay + duration;

        public void SetEase(Ease ease)
        {
            this.ease = ease;
        }

        internal void Goto(float time)
        {
            float local = time - position - delay;
            if (done || local < 0) {
                return;
            }
            if (!started) {
                started = true;
                begin();
                onStart?.Invoke();
            }
            float part = duration > 0 ? Math.Min(local / duration, 1) : 1;
            apply(ease == Ease.InQuad ? part * part : part);
            if (part >= 1) {
                done = true;
                onComplete?.Invoke();
            }
        }

        /// <summary>Puts the value at its end with no callbacks.</summary>
        internal void Finish()
        {
            if (!started) {
                begin();
            }
            started = done = true;
            apply(1);
        }
    }

    /// <summary>
    /// Append places a tween after all the sequence holds, Join beside the last one appended. It
    /// plays from Play, its own delay first, until it ends, is killed or is completed.
    /// </summary>
    public class Sequence : Tween
    {
        readonly List<Tweener> tweens = new List<Tweener>();
        float lastPosition, time;
        bool playing, started;
        TweenCallback onUpdate;
        TweenRunner runner;

        public void Append(Tweener tween)
        {
            lastPosition = Duration();
            Join(tween);
        }

        public void Join(Tweener tween)
        {
            tween.position = lastPosition;
            tweens.Add(tween);
        }

        public void OnUpdate(TweenCallback action)
        {
            onUpdate = action;
        }

        public void Play()
        {
            if (!playing) {
                playing = true;
                runner = TweenRunner.Instance;
                runner.sequences.Add(this);
            }
        }

        public bool IsPlaying() => playing;

        /// <summary>The time run since the sequence's delay.</summary>
        public float Elapsed(bool includeLoops) => Math.Max(0, time - delay);

        public float Delay() => delay;

        /// <summary>Stops with no callbacks.</summary>
        public void Kill()
        {
            Stop();
        }

        /// <summary>Puts each tween at its end and fires the sequence's own OnComplete only.</summary>
        public void Complete()
        {
            foreach (Tweener tween in tweens) {
                tween.Finish();
            }
            Stop();
            onComplete?.Invoke();
        }

        internal void Step(float deltaTime)
        {
            if (!playing) {
                return;
            }
            time += deltaTime;
            if (time < delay) {
                return;
            }
            if (!started) {
                started = true;
                onStart?.Invoke();
            }
            float elapsed = time - delay;
            foreach (Tweener tween in tweens) {
                tween.Goto(elapsed);
            }
            onUpdate?.Invoke();
            if (playing && elapsed >= Duration()) {
                Stop();
                onComplete?.Invoke();
            }
        }

        float Duration()
        {
            float duration = 0;
            foreach (Tweener tween in tweens) {
                duration = Math.Max(duration, tween.End);
            }
            return duration;
        }

        void Stop()
        {
            playing = false;
            runner?.sequences.Remove(this);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(() => target.localPosition, value => target.localPosition = value, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(() => target.localPosition, value => {
                Vector3 now = target.localPosition;
                now.y = value.y;
                target.localPosition = now;
            }, new Vector3(0, endValue, 0), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(() => target.localScale, value => target.localScale = value, endValue, duration);
        }

        /// <summary>WorldAxisAdd turns the world rotation on by the angles; Fast turns the local rotation to them.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            bool world = mode == RotateMode.WorldAxisAdd;
            Quaternion start = new Quaternion(), end = new Quaternion();
            return new Tweener(duration, () => {
                start = world ? target.rotation : target.localRotation;
                end = world ? Quaternion.Euler(endValue) * start : Quaternion.Euler(endValue);
            }, part => {
                Quaternion now = Quaternion.Lerp(start, end, part);
                if (world) {
                    target.rotation = now;
                } else {
                    target.localRotation = now;
                }
            });
        }

        static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = new Vector3();
            return new Tweener(duration, () => start = getter(), part => setter(start + (endValue - start) * part));
        }
    }
}
