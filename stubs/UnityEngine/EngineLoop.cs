// Stand-in for the Unity engine (no engine runs here): the engine's own loop. Scenes are registered
// by name in build order; a frame loads a pending scene, runs Start, Update and due Invoke calls, and
// removes destroyed objects. An exception thrown by a script is logged and the game goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<GameObject> destroyedThisFrame = new List<GameObject>();
        static string pendingScene;
        static bool building;

        internal static Scene activeScene = new Scene(string.Empty, -1);
        public static float time { get; private set; }

        /// <summary>True while a scene waits to load or an Invoke is pending.</summary>
        public static bool Busy => pendingScene != null || invokes.Count > 0;

        /// <summary>Registers a scene in build order; its builder makes the scene's objects.</summary>
        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Takes a built object out of the scene: a prefab for Instantiate.</summary>
        public static GameObject MakePrefab(GameObject g)
        {
            roots.Remove(g);
            return g;
        }

        /// <summary>Every active, not destroyed object of the loaded hierarchy, in hierarchy order.</summary>
        public static IEnumerable<GameObject> ActiveObjects() => roots.ToList().SelectMany(Tree);

        static IEnumerable<GameObject> Tree(GameObject g)
        {
            if (g.destroyed || !g.activeSelf) yield break;
            yield return g;
            foreach (Transform child in g.transform.children.ToList())
                foreach (GameObject d in Tree(child.gameObject)) yield return d;
        }

        static bool InScene(GameObject g)
        {
            Transform t = g.transform;
            while (t.parent != null) t = t.parent;
            return roots.Contains(t.gameObject);
        }

        internal static void LoadScene(string name)
        {
            if (scenes.All(s => s.name != name)) Debug.LogError("Scene '" + name + "' is not in the build.");
            else pendingScene = name;
        }

        /// <summary>Runs Awake for the behaviours of an active object in the loaded scene that have had none.</summary>
        internal static void AwakeTree(GameObject g)
        {
            // While a scene builds, Awake is held back until the builder returns and Load wakes
            // every root, so fields a builder sets after AddComponent are in place; Unity's
            // AddComponent runs Awake at once.
            if (building || !g.activeInHierarchy || !InScene(g)) return;
            foreach (GameObject o in Tree(g).ToList())
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.awoken || o.destroyed) continue;
                    b.awoken = true;
                    Call(b, "Awake");
                }
        }

        /// <summary>One frame: pending scene load, Start, Update, due Invoke calls, end-of-frame destroys.</summary>
        public static void Frame()
        {
            if (pendingScene != null) Load();
            // Start runs here for every awoken behaviour, enabled or not, whereas Unity calls
            // Start only once a script is enabled; Update below does check enabled.
            foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken && !b.started))
            {
                if (b.gameObject.destroyed) continue;
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started && b.enabled))
                if (!b.gameObject.destroyed) Call(b, "Update");
            foreach (var i in invokes.Where(i => i.due <= time).ToList())
            {
                invokes.Remove(i);
                if (!i.target.gameObject.destroyed) Call(i.target, i.method);
            }
            foreach (GameObject g in destroyedThisFrame)
            {
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                roots.Remove(g);
            }
            destroyedThisFrame.Clear();
            time += Time.deltaTime;
        }

        /// <summary>A click: one frame in which the mouse button is down, then the button's onClick.</summary>
        public static void Click(Button button)
        {
            Input.mouseDown = true;
            Frame();
            Input.mouseDown = false;
            if (button != null) Guard(button.onClick.Invoke);
        }

        static List<MonoBehaviour> Behaviours() => ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void Load()
        {
            int index = scenes.FindIndex(s => s.name == pendingScene);
            pendingScene = null;
            foreach (GameObject g in roots.Where(g => !g.kept).ToList())
            {
                MarkDestroyed(g);
                roots.Remove(g);
            }
            invokes.RemoveAll(i => i.target.gameObject.destroyed);
            activeScene = new Scene(scenes[index].name, index);
            building = true;
            Guard(scenes[index].build);
            building = false;
            foreach (GameObject g in roots.ToList()) AwakeTree(g);
            SceneManager.RaiseSceneLoaded(activeScene);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, time + delay));

        internal static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed in this stub, because a component passed here
            // fails the cast; Unity's Destroy removes just that component.
            GameObject g = (GameObject)obj;
            // Marking happens at once, so the object drops out of ActiveObjects and
            // GameObject.Find in the same frame, whereas Unity delays destruction until after the
            // current Update loop.
            MarkDestroyed(g);
            destroyedThisFrame.Add(g);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Transform child in g.transform.children) MarkDestroyed(child.gameObject);
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            GameObject copy = Clone(source, null);
            AwakeTree(copy);
            return original is Component component ? (T)(Object)copy.components[source.components.IndexOf(component)] : (T)(Object)copy;
        }

        static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject g = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            if (!source.activeSelf) g.SetActive(false);
            foreach (Component c in source.components.Skip(1)) g.components.Add(c.CopyTo(g));
            g.transform.position = source.transform.position;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.rotation = source.transform.rotation;
            if (parent != null) g.transform.SetParent(parent);
            foreach (Transform child in source.transform.children) Clone(child.gameObject, g.transform);
            return g;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a script's method by name, private ones too; an exception is logged.</summary>
        static void Call(MonoBehaviour b, string method)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = m;
            }
            if (m != null) Guard(() => m.Invoke(b, null));
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }

        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Takes effect at the next frame.</summary>
        public static void LoadScene(string sceneName) => EngineLoop.LoadScene(sceneName);

        public static Scene GetActiveScene() => EngineLoop.activeScene;

        internal static void RaiseSceneLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (Events.UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                EngineLoop.Guard(() => handler(scene, LoadSceneMode.Single));
        }
    }
}
