// Stands in for Unity's engine: objects, game objects, components, behaviours and their messages, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object x, Object y) => Dead(x) ? Dead(y) : !Dead(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        // the game instantiates only GameObjects
        public static GameObject Instantiate(GameObject original, Transform parent = null) => Copier.Copy(original, parent);

        /// <summary>
        /// Takes effect at once here: a game object's OnDisable and OnDestroy run and it leaves
        /// Engine.objects before this returns, and a component leaves its list, whereas Unity waits
        /// until the end of the current frame. So code later in the same frame already finds the
        /// object gone. Destroying a Transform is silently ignored here, where Unity logs an error.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (Dead(obj)) return;
            if (obj is GameObject go) go.Kill();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
            else if (!(obj is Transform)) obj.destroyed = true;
        }

        // the game keeps root objects only
        public static void DontDestroyOnLoad(Object target) { (target is Component c ? c.gameObject : (GameObject)target).keep = true; }

        /// <summary>
        /// Only components are searched, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array here, where Unity returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Engine.objects)
                if (go.live)
                    foreach (var c in go.components)
                        if (c is T t) list.Add(t);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool self = true, keep, asset;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool isAsset => transform.root.gameObject.asset;
        // an object that gets messages and frames: active in the scene
        internal bool live => !destroyed && activeInHierarchy && !isAsset;

        /// <summary>
        /// A plain string comparison, so a tag the project never defined simply gives false,
        /// without the error Unity reports.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = live;
            self = value;
            Engine.LiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            if (typeof(T) == typeof(RectTransform)) { transform.MakeRect(); return (T)components[0]; }
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.go = this;
            if (components.Count > 0 && (c is UI.Graphic || c is UI.Selectable)) transform.MakeRect();
            components.Add(c);
            Copier.Fill(c);
            if (c is MonoBehaviour mb) { Engine.behaviours.Add(mb); if (live) Engine.Wake(mb); }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) found |= Engine.Send(mb, methodName, value);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// The whole string is compared with each live object's name, so a '/' in it is not read as
        /// a path down the hierarchy, as Unity reads it.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects)
                if (go.live && go.name == name) return go;
            return null;
        }

        internal void Walk(Action<GameObject> f)
        {
            f(this);
            foreach (var t in transform.children.ToArray()) t.gameObject.Walk(f);
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awake)
            {
                if (live) Engine.Disable(mb);
                Engine.Send(mb, "OnDestroy", null);
            }
            components.Remove(c);
            c.destroyed = true;
        }

        // Destroy: OnDisable and OnDestroy, then the whole subtree is gone
        internal void Kill()
        {
            var all = new List<GameObject>();
            Walk(all.Add);
            if (live) Engine.LiveChanged(this, true, false);
            foreach (var go in all)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awake) Engine.Send(mb, "OnDestroy", null);
            foreach (var go in all)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
                Engine.objects.Remove(go);
            }
            transform.parentT?.children.Remove(transform);
            transform.parentT = null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }

        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb && go.live) { if (value) Engine.Wake(mb); else Engine.Disable(mb); }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, enabledCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Engine.coroutines)
                if (co.owner == this && co.routine == routine) co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Engine.coroutines)
                if (co.owner == this) co.done = true;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentT;
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        /// <summary>
        /// Every parent's rotation is ignored: the world position is the parent's position plus
        /// localPosition scaled by the parent's lossyScale, so a parent at (1,0,0) with scale 2
        /// puts local (1,1,0) at (3,2,0) even when it is rotated, where Unity would also turn the
        /// offset by the parent's rotation. The setter divides back by that scale and gives 0 on
        /// any axis scaled by 0.
        /// </summary>
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition);
            set => localPosition = parentT == null ? value : Unscale(value - parentT.position, parentT.lossyScale);
        }

        static Vector3 Unscale(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set
            {
                var p = parentT == null ? Quaternion.identity : parentT.rotation;
                localRotation = new Quaternion(-p.x, -p.y, -p.z, p.w) * value;
            }
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        // the game always keeps the local values (worldPositionStays false)
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            bool was = go.live;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            Engine.LiveChanged(go, was);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        // turns this object's Transform into a RectTransform, as adding a UI component does
        internal void MakeRect()
        {
            if (this is RectTransform) return;
            var r = new RectTransform { go = go, parentT = parentT, children = children, localPosition = localPosition,
                localScale = localScale, localRotation = localRotation };
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = r;
            foreach (var c in children) c.parentT = r;
            go.components[0] = r;
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        /// <summary>
        /// Read and written as localPosition's x and y, since there are no anchors here; in Unity
        /// the two differ unless the anchors sit at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        // no layout: nothing reads a size
        public void SetSizeWithCurrentAnchors(Axis axis, float size) { }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    // A running coroutine: a stack of nested IEnumerators and what the top one waits for.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int frame;
        internal float until;
        internal Coroutine waitFor;

        internal Coroutine() { }

        internal bool Ready => !done && !owner.destroyed && owner.go.live && !endOfFrame && frame < Time.frameCount && Time.time >= until && (waitFor == null || waitFor.done);

        internal void Step()
        {
            endOfFrame = false;
            waitFor = null;
            while (!done)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                frame = Time.frameCount;
                until = y is WaitForSeconds w ? Time.time + w.seconds : 0;
                endOfFrame = y is WaitForEndOfFrame;
                waitFor = y as Coroutine;
                return;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    // Instantiate's copy and the filling of serialised fields, by Unity's serialisation rules.
    static class Copier
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool Engine(Type t) => t.Assembly == typeof(Object).Assembly;

        // the fields Unity serialises (for the stand-in's own types: all but its bookkeeping)
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (Engine(t) || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialisable(f.FieldType)))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Serialisable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && !Listy(t.GetElementType()) && Serialisable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return !Listy(t.GetGenericArguments()[0]) && Serialisable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && Engine(t) || Plain(t);
        }

        static bool Listy(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // a [Serializable] class or struct of the game (copied by value)
        static bool Plain(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly
            && !typeof(Object).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum;

        // Unity never leaves a serialised list, array or [Serializable]-class field null
        internal static void Fill(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                var t = f.FieldType;
                if (t.IsValueType || !(Listy(t) || Plain(t)) || f.GetValue(o) != null) continue;
                if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsAbstract) continue;
                else
                {
                    var v = New(t);
                    if (!Listy(t)) Fill(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        // as Unity's serialiser: the parameterless constructor when there is one
        static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
            Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var root = Clone(original, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                    if (c is Behaviour b) ((Behaviour)pair.Value).on = b.on;
                }
            foreach (var pair in map)
                if (pair.Value is Component c) Fill(c);
            var rt = root.transform;
            rt.localPosition = original.transform.localPosition;
            rt.localRotation = original.transform.localRotation;
            rt.localScale = original.transform.localScale;
            root.self = false;
            rt.SetParent(parent, false);
            root.self = original.self;
            if (root.live) UnityEngine.Engine.LiveChanged(root, false);
            return root;
        }

        static GameObject Clone(GameObject o, Dictionary<object, object> map)
        {
            var go = new GameObject(o.name) { tag = o.tag, self = o.self };
            map[o] = go;
            var t = o.transform;
            if (t is RectTransform) go.transform.MakeRect();
            var ct = go.transform;
            ct.localPosition = t.localPosition;
            ct.localRotation = t.localRotation;
            ct.localScale = t.localScale;
            map[t] = ct;
            foreach (var c in o.components)
                if (!(c is Transform))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = go;
                    go.components.Add(n);
                    if (n is MonoBehaviour mb) UnityEngine.Engine.behaviours.Add(mb);
                    map[c] = n;
                }
            foreach (var child in t.children)
            {
                var cc = Clone(child.gameObject, map);
                cc.transform.parentT = ct;
                ct.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, Value(f.GetValue(from), map));
        }

        static object Value(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && Listy(v.GetType()))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(Value(e, map));
                return nl;
            }
            if (Plain(v.GetType()))
            {
                var c = New(v.GetType());
                CopyFields(v, c, map);
                return c;
            }
            return v;
        }
    }
}
