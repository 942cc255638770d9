// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with only what the game's scripts, DOTween's replacement and the
// example call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T FindObjectOfType<T>()
        {
            foreach (GameObject gameObject in Host.Objects) {
                T found = gameObject.GetComponent<T>();
                if (found != null && gameObject.activeSelf) {
                    return found;
                }
            }
            return default;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.Objects.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Only the flag changes here. In Unity, SetActive also runs the components' OnEnable or
        /// OnDisable and deactivates the children along with the object.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Host.Call(component, "Awake", null);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components) {
                if (component is T found) {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// Calls the named method on each component that has one, with the value when the method
        /// takes a parameter.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component component in components.ToArray()) {
                Host.Call(component, methodName, value);
            }
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshRenderer>().material = new Material();
            primitive.AddComponent<BoxCollider>();
            return primitive;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Host.StartCoroutine(routine);
        }
    }

    /// <summary>
    /// Position and rotation in world space are composed through the parents; a parent's scale
    /// scales its children's offsets.
    /// </summary>
    public class Transform : Component
    {
        /// <summary>
        /// Setting it here keeps localPosition, so the world position moves with the new parent.
        /// Unity's parent setter keeps the world position and recomputes the local one.
        /// </summary>
        public Transform parent { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = new Quaternion(0, 0, 0, 1);
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position => parent == null ? localPosition
            : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);

        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
    }
}
