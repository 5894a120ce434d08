// Stand-in for the Unity engine (written for NORDERIA, not Unity's code): the GameObject tree,
// the lifecycle calls found by name, coroutines and the frame loop. StandInHost holds the few
// members that only a host or a test uses; Unity has none of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; } = "";

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is queued. Destroying a component does nothing in this stub,
            // unlike Unity, which removes that component.
            if (obj is GameObject go) StandInHost.pendingDestroy.Add(go);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();
    }

    public class ScriptableObject : Object { }

    public sealed class Sprite : Object { }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only stores the flag here. Unity runs OnEnable or OnDisable when a
        /// script's enabled flag changes on an active object.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnableCalled;

        /// <summary>Runs to the first yield at once; <c>yield return null</c> waits one frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            StandInHost.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Step()
        {
            // The yielded value is ignored, so any yield, such as WaitForSeconds, waits a single
            // frame. Unity waits until the yield instruction is done.
            if (!done) done = !routine.MoveNext();
        }
    }

    public sealed class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this); else StandInHost.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this); else StandInHost.roots.Add(gameObject);
        }

        public bool IsChildOf(Transform other) => this == other || (parent != null && parent.IsChildOf(other));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly string sceneName = SceneManager.GetActiveScene().name;
        internal bool keepOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            StandInHost.roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(keepOnLoad ? "DontDestroyOnLoad" : sceneName);

        /// <summary>On an object active in the hierarchy, Awake then OnEnable run at once.</summary>
        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) StandInHost.Enable(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) StandInHost.Propagate(this, value);
        }
    }

    /// <summary>The stand-in's own members, for the host (the example) and the tests.</summary>
    public static class StandInHost
    {
        public const float FrameSeconds = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<KeyControl> pressed = new HashSet<KeyControl>();

        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>The key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyControl key) => pressed.Add(key);

        /// <summary>Update, coroutines, the pending scene load and destroys, then the keys clear.</summary>
        public static void RunFrame()
        {
            // Only Update runs in a frame. This stub never calls Start or LateUpdate, which Unity
            // calls before a script's first Update and after all Updates.
            foreach (var behaviour in Behaviours(roots.Where(r => r.activeInHierarchy)).ToList())
            {
                if (behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    Call(behaviour, "Update");
            }

            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) coroutine.done = true;
                else coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);

            SceneManager.FinishLoad();
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                batch.ForEach(DestroyNow);
            }
            pressed.Clear();
        }

        /// <summary>Destroys every object, even those kept on load, and forgets all engine state.</summary>
        public static void Reset()
        {
            roots.ToList().ForEach(DestroyNow);
            pendingDestroy.Clear();
            coroutines.Clear();
            pressed.Clear();
            SceneManager.Reset();
            Application.Reset();
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.onEnableCalled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.onEnableCalled = true;
                Call(behaviour, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.onEnableCalled) return;
            behaviour.onEnableCalled = false;
            Call(behaviour, "OnDisable");
        }

        /// <summary>Runs OnEnable / OnDisable where the active-in-hierarchy state flips.</summary>
        internal static void Propagate(GameObject go, bool active)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active) Enable(behaviour); else Disable(behaviour);
            }
            foreach (var child in Children(go))
            {
                if (child.activeSelf) Propagate(child, active);
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            var tree = Subtree(go).ToList();
            var behaviours = tree.SelectMany(node => node.components.OfType<MonoBehaviour>()).ToList();
            behaviours.ForEach(Disable);
            foreach (var behaviour in behaviours.Where(b => b.awoken)) Call(behaviour, "OnDestroy");
            foreach (var node in tree)
            {
                node.destroyed = true;
                node.components.ForEach(c => c.destroyed = true);
            }
            go.transform.SetParent(null);
            roots.Remove(go);
        }

        static IEnumerable<GameObject> Children(GameObject go)
            => Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToList();

        static IEnumerable<GameObject> Subtree(GameObject go)
            => new[] { go }.Concat(Children(go).SelectMany(Subtree));

        static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> tops)
            => tops.ToList().SelectMany(Subtree).SelectMany(g => g.components.OfType<MonoBehaviour>());

        static void Call(MonoBehaviour behaviour, string method)
        {
            var info = behaviour.GetType().GetMethod(method,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                info?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException ex)
            {
                // As in Unity, an exception in a script is logged and the frame goes on.
                Debug.LogError($"{behaviour.GetType().Name}.{method}: {ex.InnerException}");
            }
        }
    }
}
