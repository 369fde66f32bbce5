// Stand-in for the Unity engine (namespaces UnityEngine and UnityEngine.UI), not the engine itself:
// a tree of GameObjects with components, key state, and a frame loop that the example program runs.
// Nothing is rendered; only the members that the plug-in and the other stand-ins call are here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        private bool destroyed;

        /// <summary>
        /// Destroys a GameObject with its components and children, or one component; a behaviour's
        /// OnDestroy runs. From then on the object compares equal to null, as in Unity.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj is GameObject go)
            {
                go.transform.SetParent(null);
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }

                go.components.ForEach(Destroy);
            }

            obj.destroyed = true;
            if (obj is MonoBehaviour behaviour && MonoBehaviour.live.Remove(behaviour))
            {
                behaviour.Call("OnDestroy");
            }
        }

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        private static bool IsNull(Object obj) => obj is null || obj.destroyed;

        public override bool Equals(object other) => other is Object obj && this == obj;

        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Creates the component on this object; a behaviour's Awake runs at once.</summary>
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                MonoBehaviour.live.Add(behaviour);
                behaviour.Call("Awake");
            }

            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();

        /// <summary>One frame of Unity's player loop: Update on every live behaviour, then the keys that went down are no longer new.</summary>
        public static void RunFrame()
        {
            foreach (MonoBehaviour behaviour in live.ToArray())
            {
                behaviour.Call("Update");
            }

            Input.EndFrame();
        }

        internal void Call(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
        }
    }

    public sealed class Transform
    {
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform(GameObject gameObject) => this.gameObject = gameObject;

        public GameObject gameObject { get; }

        public Transform parent { get; private set; }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string name) => children.FirstOrDefault(child => child.gameObject.name == name);

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            if (parent != null)
            {
                parent.children.Remove(this);
                parent.children.Add(this);
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0f, 0f, 0f, 1f);
    }

    public class Font : Object
    {
    }

    public enum KeyCode
    {
        None,
        Escape,
        LeftShift,
        RightShift,
        LeftControl,
        LeftAlt,
        JoystickButton1,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);

        /// <summary>True only in the frame in which the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>The player's hand on the keyboard, played by the example: holds or releases a key.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed)
            {
                held.Remove(key);
            }
            else if (held.Add(key))
            {
                down.Add(key);
            }
        }

        internal static void EndFrame() => down.Clear();
    }
}

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public enum ContentType
        {
            Standard,
        }

        private string value = string.Empty;

        public int characterLimit;

        public ContentType contentType;

        /// <summary>Text set here is cut to characterLimit when a limit is set, as in Unity.</summary>
        public string text
        {
            get => value;
            set
            {
                this.value = value ?? string.Empty;
                if (characterLimit > 0 && this.value.Length > characterLimit)
                {
                    this.value = this.value.Substring(0, characterLimit);
                }
            }
        }

        /// <summary>Focus and caret need a window; with none, these change nothing.</summary>
        public void ActivateInputField()
        {
        }

        public void Select()
        {
        }
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action listeners;

            public void AddListener(Action call) => listeners += call;

            /// <summary>A click: every listener runs in the order added.</summary>
            public void Invoke() => listeners?.Invoke();
        }
    }
}
