// Stand-in for the Unity engine (Object, GameObject, Component, Behaviour, MonoBehaviour), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    string _name;
    internal bool _destroyed, _pending;
    public virtual string name { get => _name; set => _name = value; }

    static bool Dead(Object o) => o is null || o._destroyed;
    public static bool operator ==(Object a, Object b) { bool x = Dead(a), y = Dead(b); return x || y ? x && y : ReferenceEquals(a, b); }
    public static bool operator !=(Object a, Object b) => !(a == b);
    /// <summary>
    /// Equals compares references only in this stub. In Unity, a destroyed object also equals null
    /// here, just as it does with ==.
    /// </summary>
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    public override string ToString() => name + " (" + GetType().Name + ")";
    internal Object Copy() => (Object)MemberwiseClone();

    public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, false, default, default);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, false, default, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, true, position, rotation);
    public static void Destroy(Object obj) => Engine.QueueDestroy(obj);
    /// <summary>
    /// For a child target, this stub marks the child's root. Unity applies DontDestroyOnLoad only
    /// to root objects and warns when given a child.
    /// </summary>
    public static void DontDestroyOnLoad(Object target)
    {
        var g = target as GameObject ?? (target as Component)?.gameObject;
        if (g is null) return;
        while (g.transform.parent is not null) g = g.transform.parent.gameObject;
        g._ddol = true;
    }
    public static T FindObjectOfType<T>() where T : Object
    {
        foreach (var g in Engine.SceneObjects())
            if (g.activeInHierarchy)
            {
                if (g is T t) return t;
                foreach (var c in g._comps) if (c is T tc && !c._destroyed) return tc;
            }
        return null;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> _comps = new();
    internal Transform _tr;
    internal bool _active = true, _prefab, _ddol;
    string _tag = "Untagged";

    public GameObject(string name) : this(name, Type.EmptyTypes) { }
    public GameObject(string name, params Type[] components)
    {
        Setup(name, Array.IndexOf(components, typeof(RectTransform)) >= 0);
        Engine.AddRoot(this);
        foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
    }
    internal GameObject(string name, bool rect) { Setup(name, rect); _prefab = true; }
    void Setup(string n, bool rect)
    {
        name = n;
        _tr = rect ? new RectTransform() : new Transform();
        Engine.Attach(this, _tr);
    }

    public Transform transform => _tr;
    public string tag { get => _tag; set => _tag = value; }
    public bool CompareTag(string t) => _tag == t;
    public bool activeSelf => _active;
    public bool activeInHierarchy => _active && (_tr._parent is null || _tr._parent._go.activeInHierarchy);
    internal bool Live => !_prefab && !_destroyed;

    public void SetActive(bool value)
    {
        if (_active == value) return;
        bool was = activeInHierarchy;
        _active = value;
        Engine.ActiveChanged(this, was);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return _tr;
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
        var c = (Component)Activator.CreateInstance(type, true);
        Engine.Attach(this, c);
        if (Live) Engine.Track(c, true);
        return c;
    }

    public T GetComponent<T>() { foreach (var c in _comps) if (c is T t) return t; return default; }
    public Component GetComponent(Type type) { foreach (var c in _comps) if (type.IsInstanceOfType(c)) return c; return null; }
    public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in _comps) if (c is T t) l.Add(t); return l.ToArray(); }
    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive)
    {
        if (!includeInactive && !activeInHierarchy) return default;
        var t = GetComponent<T>();
        if (t != null) return t;
        foreach (var ch in _tr._children)
        {
            t = ch._go.GetComponentInChildren<T>(includeInactive);
            if (t != null) return t;
        }
        return default;
    }
}

public class Component : Object
{
    internal GameObject _go;
    internal MethodInfo[] _m;
    internal bool _awoken, _started, _onEnabled;
    public GameObject gameObject => _go;
    public Transform transform => _go._tr;
    public override string name { get => _go.name; set => _go.name = value; }
    public bool CompareTag(string t) => _go.CompareTag(t);
    public T GetComponent<T>() => _go.GetComponent<T>();
    public T[] GetComponents<T>() => _go.GetComponents<T>();
    public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>(false);
}

public class Behaviour : Component
{
    [SerializeField] bool _enabled = true;
    public bool enabled
    {
        get => _enabled;
        set { if (_enabled == value) return; _enabled = value; Engine.EnabledChanged(this); }
    }
    public bool isActiveAndEnabled => _enabled && _go.activeInHierarchy;
}

public class Coroutine : YieldInstruction
{
    internal MonoBehaviour _o;
    internal readonly Stack<IEnumerator> _st = new();
    internal double _until;
    internal int _frame;
    internal Coroutine _wait;
    internal bool _done;
    internal Coroutine() { }
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCo(this, routine);
    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
}
