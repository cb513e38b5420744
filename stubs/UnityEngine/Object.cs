// Stand-in for the Unity engine (not here, not rebuilt): objects, components and their life cycle,
// only the members the game calls. No scene: Find and GetComponent make blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == follows Unity: a destroyed object equals null
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || (a && ReferenceEquals(a, b));
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Copies the object, its children and its widgets' values; the copy has no parent and starts inactive.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here, and any other Object throws with the null
            // message; Unity clones any Object, and a component together with its GameObject.
            var source = original as GameObject ?? throw new ArgumentException("The Object you want to instantiate is null.");
            // Unity's copy keeps the original's activeSelf instead of starting inactive.
            return Copy(source, null, source.name + "(Clone)", false) as T;
        }

        static GameObject Copy(GameObject source, Transform parent, string name, bool active)
        {
            var copy = new GameObject(name) { activeSelf = active };
            copy.transform.SetParent(parent);
            var from = source.transform;
            copy.transform.localPosition = from.localPosition;
            copy.transform.localRotation = from.localRotation;
            copy.transform.localScale = from.localScale;
            copy.transform.sizeDelta = from.sizeDelta;
            copy.transform.offsetMin = from.offsetMin;
            copy.transform.offsetMax = from.offsetMax;
            foreach (var child in from.children)
            {
                Copy(child.gameObject, copy.transform, child.name, child.gameObject.activeSelf);
            }
            foreach (var component in source.components.Skip(1))
            {
                // Scripts are made anew with their default field values, whereas Unity copies
                // their serialized fields into the clone.
                if (component is MonoBehaviour) copy.AddComponent(component.GetType());
                else copy.Attach(component.CloneValues());
            }
            return copy;
        }

        /// <summary>Removes the object and its children at once; afterwards it equals null.</summary>
        public static void Destroy(Object obj)
        {
            // Unity defers destroying to the end of the frame; here it takes effect before the
            // call returns.
            if (!obj) return;
            if (obj is GameObject go)
            {
                // Destroy calls no OnDestroy, while Unity calls it on each destroyed script.
                if (go.activeInHierarchy) GameObject.Propagate(go, false);
                go.transform.SetParent(null);
                StandIn.roots.Remove(go);
                GameObject.MarkDestroyed(go);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mb && component.gameObject.activeInHierarchy && mb.awoken) mb.Call("OnDisable");
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
        }
    }
#pragma warning restore CS0660, CS0661

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new RectTransform());
            StandIn.roots.Add(this);
        }

        public RectTransform transform => (RectTransform)components[0];
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Propagate(this, !was);
        }

        internal static void Propagate(GameObject go, bool active)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                if (active)
                {
                    if (!mb.awoken) { mb.awoken = true; mb.Call("Awake"); }
                    if (go.activeInHierarchy) mb.Call("OnEnable");
                }
                else if (mb.awoken) mb.Call("OnDisable");
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
            }
        }

        internal static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var component in go.components) component.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = Attach((Component)Activator.CreateInstance(type, true));
            if (component is MonoBehaviour mb)
            {
                StandIn.behaviours.Add(mb);
                if (activeInHierarchy)
                {
                    mb.awoken = true;
                    mb.Call("Awake");
                    if (activeInHierarchy && !mb.destroyed) mb.Call("OnEnable");
                }
            }
            return component;
        }

        /// <summary>The component; an engine widget that is not there is added blank, a missing script is null.</summary>
        public T GetComponent<T>() where T : Component
        {
            var found = components.OfType<T>().FirstOrDefault();
            if (found != null || typeof(MonoBehaviour).IsAssignableFrom(typeof(T)) || typeof(T).IsAbstract) return found;
            // Unity's GetComponent gives null for any missing component; this adds a blank one.
            return AddComponent<T>();
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public RectTransform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (var child in t.children) Collect(child, found, includeInactive);
        }

        /// <summary>A copy of this widget's values (not its listeners) for Instantiate.</summary>
        internal virtual Component CloneValues() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal void Call(string method)
        {
            var key = (GetType(), method);
            if (!methods.TryGetValue(key, out var info))
            {
                for (var t = GetType(); info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = info;
            }
            info?.Invoke(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.MoveNext()) StandIn.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int lastFrame;

        internal bool MoveNext()
        {
            lastFrame = StandIn.frame;
            if (!routine.MoveNext()) return false;
            // Any yield other than WaitForSeconds resumes next frame, so a yielded Coroutine waits
            // one frame, whereas Unity waits for it to finish.
            resumeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Every transform is a RectTransform; positions compose by translation only.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Parent rotation and scale are ignored; Unity's position applies them as well as the
            // offset.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Keeps the world position, as Unity's default does.</summary>
        public void SetParent(Transform newParent)
        {
            var world = position;
            if (parent != null) parent.children.Remove(this);
            else StandIn.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else if (!destroyed) StandIn.roots.Add(gameObject);
            position = world;
        }

        /// <summary>The child at "a/b"; where the missing scene would hold it, an empty active child of that name.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                var next = current.children.FirstOrDefault(c => c.name == part);
                // Unity's Transform.Find returns null for a missing child; this builds one.
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(current);
                    next.localPosition = Vector3.zero;
                }
                current = next;
            }
            return current;
        }

        public Vector3 InverseTransformPoint(Vector3 point) => point - position;

        /// <summary>Stores the rotation that turns this transform toward the target (about z).</summary>
        public void LookAt(Vector3 target)
        {
            var d = target - position;
            // Only the angle from the x axis in the x-y plane is stored, as z rotation; Unity's
            // LookAt turns the forward axis toward the target in 3D.
            localRotation = Quaternion.Euler(0, 0, (float)(Math.Atan2(d.y, d.x) * 180 / Math.PI));
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }
}
