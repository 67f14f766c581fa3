// Stand-in for the Unity engine (UnityEngine.dll): the object model of the scene.
// Only the members that the game and its host program call; it holds state and runs
// the life cycle, and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Copies the whole hierarchy of a GameObject, or of a component's GameObject, into an
        /// active copy under parent (local transform kept), then runs Awake and OnEnable on it.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null)
            {
                throw new ArgumentException("Only a GameObject or a component can be instantiated here.");
            }
            var map = Prefabs.CopyHierarchy(source);
            var copy = (GameObject)map[source];
            copy.name = source.name + "(Clone)";
            copy.transform.AttachTo(parent);
            copy.activeSelfValue = true;
            Engine.ActivateHierarchy(copy);
            return (T)map[original];
        }

        /// <summary>
        /// A live component on an active object; prefabs (kept inactive) are never returned.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var gameObject in Engine.sceneObjects.ToArray())
            {
                if (!gameObject.destroyed && gameObject.activeInHierarchy)
                {
                    foreach (var component in gameObject.components)
                    {
                        if (component is T found)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            Engine.sceneObjects.Add(this);
            if (withTransform)
            {
                transform = (Transform)Attach(typeof(Transform));
            }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (activeInHierarchy && !wasActive)
            {
                Engine.ActivateHierarchy(this);
            }
            else if (!activeInHierarchy && wasActive)
            {
                Engine.DeactivateHierarchy(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach(typeof(T));
            if (activeInHierarchy)
            {
                Engine.Activate(component);
            }
            return component;
        }

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform t)
            {
                transform = t;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        internal override string GetName() { return gameObject != null ? gameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (gameObject != null) gameObject.name = value; else base.SetName(value); }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        /// <summary>
        /// Turning a MonoBehaviour on or off on an active object calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (this is MonoBehaviour behaviour && gameObject.activeInHierarchy && behaviour.awoken)
                {
                    Engine.SetEnabledState(behaviour, value);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;
        [NonSerialized]
        internal bool started;
        [NonSerialized]
        internal bool onEnabled;

        /// <summary>
        /// Runs the routine to its first yield at once; null and WaitForSeconds resume it on a
        /// later frame.
        /// </summary>
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            var coroutine = new Coroutine();
            Engine.Step(this, routine);
            return coroutine;
        }

        /// <summary>
        /// Calls the named method (private ones too) once time has moved on by delay seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            var method = Messages.Find(GetType(), methodName);
            if (method == null)
            {
                throw new MissingMethodException(GetType().Name, methodName);
            }
            Engine.Schedule(this, time, () => method.Invoke(this, null));
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class Coroutine
    {
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
