// Stand-in for the Unity engine's player loop, time and touch input. Host is the host's part,
// outside Unity's API: the example and the tests build a scene, set touches and run frames with it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        class Routine
        {
            public IEnumerator steps;
            public float resumeAt;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();

        /// <summary>
        /// One frame: simulated time moves on a step, each new component gets Start, each enabled
        /// component of each active object gets Update, then the coroutines whose wait is over
        /// run on. Touches that began or moved rest afterwards, and ended ones are gone.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours()) {
                if (!behaviour.started) {
                    behaviour.started = true;
                    Call(behaviour, "Start", null);
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours()) {
                if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeSelf) {
                    Call(behaviour, "Update", null);
                }
            }
            foreach (Routine routine in routines.ToArray()) {
                if (Time.time >= routine.resumeAt) {
                    Step(routine);
                }
            }
            Input.EndFrame();
        }

        /// <summary>Empties the scene, as loading another scene would, for the next test.</summary>
        public static void Clear()
        {
            Objects.Clear();
            routines.Clear();
            Input.SetTouches();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(b => b.enabled).ToList();
        }

        internal static void StartCoroutine(IEnumerator steps)
        {
            Step(new Routine { steps = steps });
        }

        static void Step(Routine routine)
        {
            routines.Remove(routine);
            if (routine.steps.MoveNext()) {
                WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
                routine.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
                routines.Add(routine);
            }
        }

        /// <summary>Calls a component's method by name, as the engine calls its messages.</summary>
        internal static void Call(Component component, string method, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (System.Type type = component.GetType(); type != null; type = type.BaseType) {
                MethodInfo info = type.GetMethod(method, flags);
                if (info != null) {
                    object[] args = info.GetParameters().Length == 1 ? new[] { value } : null;
                    info.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
                    return;
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Touch[] touches { get; private set; } = new Touch[0];

        /// <summary>The host's part: the touches that the next frame sees.</summary>
        public static void SetTouches(params Touch[] next)
        {
            touches = next;
        }

        internal static void EndFrame()
        {
            touches = touches.Where(t => t.phase != TouchPhase.Ended)
                .Select(t => new Touch { position = t.position, phase = TouchPhase.Stationary })
                .ToArray();
        }
    }
}
