// Stand-in for the Unity engine's devices, services and plain types: the log, the device model,
// a speaker, the phone's Java side, the leaderboard service, a UI button, materials and the
// attributes and enums the scripts name. Each device or service only keeps or logs what it is
// asked to do.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class SystemInfo
    {
        /// <summary>The host's part may set it, as another phone would report another model.</summary>
        public static string deviceModel { get; set; } = "Stand-in device";
    }

    public class AudioClip : Object
    {
    }

    /// <summary>A speaker that keeps what it was last asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    /// <summary>
    /// The phone's Java side: each call is written to the log with its arguments, and an object
    /// it hands back is named by the path that reached it.
    /// </summary>
    public class AndroidJavaObject
    {
        readonly string path;

        protected AndroidJavaObject(string path)
        {
            this.path = path;
        }

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(path + "." + fieldName);

        public T Call<T>(string methodName, params object[] args) => (T)(object)new AndroidJavaObject(Record(methodName, args));

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        string Record(string methodName, object[] args)
        {
            string call = path + "." + methodName + "(" + string.Join(", ", args) + ")";
            Debug.Log("AndroidJava: " + call);
            return call;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class Social
    {
        static readonly SocialPlatforms.Local platform = new SocialPlatforms.Local();

        public static void ShowLeaderboardUI()
        {
            platform.ShowLeaderboardUI();
        }
    }

    public class Material : Object
    {
        public Color color { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public class Texture : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public enum PrimitiveType { Cube }

    public enum SendMessageOptions { DontRequireReceiver }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The leaderboard service: it writes to the log that the leaderboard was asked for.</summary>
    public class Local
    {
        public void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboard shown");
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners) {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }
}
