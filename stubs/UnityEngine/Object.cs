// Stand-in for the Unity engine (no engine runs here): objects, components and the hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static void Destroy(Object obj) => EngineLoop.Destroy(obj);

        /// <summary>
        /// A component fails the cast here; Unity's DontDestroyOnLoad also accepts a component and
        /// keeps its GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Position and rotation are ignored and the copy keeps the original's, unlike Unity,
            // which places the copy at the given ones.
            return EngineLoop.Instantiate(original);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineLoop.roots.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) EngineLoop.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            EngineLoop.AwakeTree(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>An active, not destroyed object of that name anywhere in the loaded hierarchy.</summary>
        public static GameObject Find(string name) => EngineLoop.ActiveObjects().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal virtual Component CopyTo(GameObject target)
        {
            // MemberwiseClone shares list and other reference fields with the source, whereas
            // Unity's Instantiate copies serialized fields.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = target;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => EngineLoop.Invoke(this, methodName, time);

        internal override Component CopyTo(GameObject target)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CopyTo(target);
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform GetChild(int index) => children[index];

        /// <summary>The direct child of that name, active or not.</summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>
        /// worldPositionStays is ignored and positions are left unchanged; Unity adjusts the local
        /// position when it is true.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parent != null) parent.children.Remove(this);
            else EngineLoop.roots.Remove(gameObject);
            parent = p;
            if (p != null) p.children.Add(this);
            else EngineLoop.roots.Add(gameObject);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        internal override Component CopyTo(GameObject target) => target.transform;

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }
}
