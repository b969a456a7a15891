// Stand-in for the Unity engine, written for this project: frame loop, lifecycle, cloning, destroy, coroutines, input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine;

public static class Engine
{
    public const float FrameTime = 1f / 60f;
    const int A = 0, E = 1, S = 2, U = 3, D = 4, X = 5;
    static readonly string[] Names = { "Awake", "OnEnable", "Start", "Update", "OnDisable", "OnDestroy" };
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    static readonly Dictionary<Type, MethodInfo[]> _life = new();
    static readonly Dictionary<Type, FieldInfo[]> _fields = new();
    static readonly Dictionary<string, Action> _scenes = new();
    internal static readonly Dictionary<string, GameObject> _prefabs = new();
    static readonly List<GameObject> _roots = new();
    static readonly List<Component> _live = new(), _buf = new();
    static readonly List<Object> _doomed = new();
    static readonly List<Coroutine> _cos = new();
    static readonly List<Inv> _invs = new();
    static List<string> _log = new();
    static bool _building;
    static GameObject _pressed;
    static PointerEventData _pe;
    internal static string _pendingLoad;

    sealed class Inv { public MonoBehaviour o; public MethodInfo m; public double t; public int f; public bool done; }

    public static string ActiveScene { get; private set; }

    public static void Log(string line) => _log.Add(line);
    public static List<string> TakeLog() { var l = _log; _log = new(); return l; }
    internal static void Error(Exception e) => Log("error: " + e.GetType().Name + ": " + e.Message);
    static void Call(object target, MethodInfo m)
    {
        if (m is null) return;
        try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
        catch (Exception e) { Error(e); }
    }

    public static void RegisterScene(string name, Action build) => _scenes[name] = build;
    public static void RegisterPrefab(string path, GameObject prefab) => _prefabs[path] = prefab;

    public static GameObject CreatePrefab(string name, params Type[] components)
    {
        var g = new GameObject(name, Array.IndexOf(components, typeof(RectTransform)) >= 0);
        foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) g.AddComponent(t);
        return g;
    }

    public static void LoadScene(string name)
    {
        if (!_scenes.TryGetValue(name, out var build)) { Log("error: scene not found: " + name); return; }
        var old = _roots.FindAll(g => !g._ddol);
        foreach (var g in old) Bye(g, g.activeInHierarchy);
        foreach (var g in old) { _roots.Remove(g); Dead(g); }
        _live.RemoveAll(c => c._destroyed);
        ActiveScene = name;
        Time._levelFrame = Time._frame;
        _pendingLoad = null;
        Log("scene: " + name);
        _building = true;
        try { build(); } finally { _building = false; }
        foreach (var g in _roots.ToArray()) if (g.activeInHierarchy && !g._destroyed) Activate(g);
    }

    public static void Step()
    {
        Time._frame++;
        _buf.Clear();
        _buf.AddRange(_live);
        foreach (var c in _buf) if (!c._started && c._awoken && Runs(c)) { c._started = true; Call(c, c._m[S]); }
        foreach (var c in _buf) if (c._started && Runs(c)) Call(c, c._m[U]);
        RunCos();
        RunInvokes();
        try { DG.Tweening.TweenEngine.Update(FrameTime); } catch (Exception e) { Error(e); }
        for (int i = 0; i < _doomed.Count; i++) Kill(_doomed[i]);
        if (_doomed.Count > 0) { _doomed.Clear(); _live.RemoveAll(c => c._destroyed); }
        if (_pendingLoad != null) { var n = _pendingLoad; _pendingLoad = null; LoadScene(n); }
    }
    static bool Runs(Component c) => !c._destroyed && !c._go._prefab && c is Behaviour b && b.enabled && c._go.activeInHierarchy;

    public static void Run(float seconds)
    {
        int n = (int)Math.Ceiling(seconds / (double)FrameTime - 1e-4);
        for (int i = 0; i < n; i++) Step();
    }

    public static void Reset()
    {
        foreach (var g in SceneObjects()) Dead(g);
        _roots.Clear(); _live.Clear(); _prefabs.Clear(); _scenes.Clear();
        _cos.Clear(); _invs.Clear(); _doomed.Clear();
        _pendingLoad = null; _pressed = null; _building = false; ActiveScene = null;
        DG.Tweening.TweenEngine.Clear();
        Time._frame = Time._levelFrame = 0;
        _log.Clear();
        Resources._cache.Clear();
        PlayerPrefs._file = null;
    }

    /// <summary>
    /// When no active object has the name, the first inactive match is returned, unlike Unity's
    /// GameObject.Find, which returns only active objects.
    /// </summary>
    public static GameObject Find(string name)
    {
        GameObject off = null;
        foreach (var g in SceneObjects())
            if (g.name == name) { if (g.activeInHierarchy) return g; off ??= g; }
        return off;
    }

    public static IEnumerable<GameObject> SceneObjects()
    {
        var l = new List<GameObject>();
        foreach (var r in _roots) Walk(r, l, false);
        return l;
    }
    static void Walk(GameObject g, List<GameObject> l, bool activeOnly)
    {
        if (activeOnly && !g._active) return;
        l.Add(g);
        foreach (var c in g._tr._children) Walk(c._go, l, activeOnly);
    }

    static MethodInfo[] Life(Type t)
    {
        if (_life.TryGetValue(t, out var m)) return m;
        m = new MethodInfo[6];
        for (int i = 0; i < 6; i++)
            for (var b = t; m[i] is null && b != typeof(Component); b = b.BaseType)
                m[i] = b.GetMethod(Names[i], All, null, Type.EmptyTypes, null);
        return _life[t] = m;
    }

    internal static void AddRoot(GameObject g) => _roots.Add(g);

    internal static void Attach(GameObject g, Component c)
    {
        c._go = g;
        c._m = Life(c.GetType());
        g._comps.Add(c);
    }

    // Registers a component of a scene object; wake = run Awake/OnEnable now when active (not while building).
    internal static void Track(Component c, bool wake)
    {
        if (!(c._m[S] is null && c._m[U] is null)) _live.Add(c);
        if (wake && !_building && c._go.activeInHierarchy) Wake(c);
    }

    static void Wake(Component c)
    {
        if (c._destroyed) return;
        if (!c._awoken) { c._awoken = true; Call(c, c._m[A]); }
        if (c is Behaviour b && b.enabled && !c._onEnabled && c._go.activeInHierarchy) { c._onEnabled = true; Call(c, c._m[E]); }
    }

    static void Sleep(Component c)
    {
        if (c._onEnabled) { c._onEnabled = false; Call(c, c._m[D]); }
    }

    static void Activate(GameObject g)
    {
        foreach (var c in g._comps.ToArray()) { if (!g.activeInHierarchy || g._destroyed) return; Wake(c); }
        foreach (var t in g._tr._children.ToArray()) if (t._go._active && g.activeInHierarchy) Activate(t._go);
    }

    static void Deactivate(GameObject g)
    {
        foreach (var c in g._comps.ToArray()) Sleep(c);
        foreach (var t in g._tr._children.ToArray()) Deactivate(t._go);
    }

    internal static void ActiveChanged(GameObject g, bool was)
    {
        if (!g.Live || _building) return;
        bool now = g.activeInHierarchy;
        if (now && !was) Activate(g);
        else if (was && !now)
        {
            Deactivate(g);
            foreach (var co in _cos) if (!co._o._go.activeInHierarchy) co._done = true;
        }
    }

    internal static void EnabledChanged(Behaviour b)
    {
        if (!b._go.Live || _building || !b._go.activeInHierarchy) return;
        if (b.enabled) Wake(b); else Sleep(b);
    }

    // Moves a subtree in or out of the prefab (template) world.
    static void SetTemplate(GameObject g, bool prefab)
    {
        if (prefab) Deactivate(g);
        Mark(g, prefab);
        if (prefab) _live.RemoveAll(c => c._go._prefab);
        else if (!_building && g.activeInHierarchy) Activate(g);
    }
    static void Mark(GameObject g, bool prefab)
    {
        g._prefab = prefab;
        if (!prefab) foreach (var c in g._comps) Track(c, false);
        foreach (var t in g._tr._children) Mark(t._go, prefab);
    }

    internal static void Reparent(Transform t, Transform p, bool stays)
    {
        if (ReferenceEquals(t._parent, p)) return;
        for (var q = p; q is not null; q = q._parent) if (ReferenceEquals(q, t)) return;
        var g = t._go;
        bool was = g.activeInHierarchy;
        var world = t.position;
        if (t._parent is null) _roots.Remove(g); else t._parent._children.Remove(t);
        t._parent = p;
        if (p is not null) p._children.Add(t);
        else if (!g._prefab) _roots.Add(g);
        if (stays) t.position = world;
        bool prefab = p is null ? g._prefab : p._go._prefab;
        if (prefab != g._prefab) SetTemplate(g, prefab);
        else ActiveChanged(g, was);
    }

    internal static T Clone<T>(T orig, Transform parent, bool setPos, Vector3 pos, Quaternion rot) where T : Object
    {
        if (orig is null) throw new ArgumentException("The Object you want to instantiate is null.");
        var src = orig as GameObject ?? (orig as Component)?._go;
        if (src is null) { var o = orig.Copy(); o.name = orig.name + "(Clone)"; return (T)o; }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<Component>();
        var root = Dup(src, map, pairs);
        for (int i = 0; i < pairs.Count; i += 2)
            foreach (var f in Fields(pairs[i].GetType())) f.SetValue(pairs[i + 1], Remap(f.GetValue(pairs[i]), map));
        root.name = src.name + "(Clone)";
        var rt = root._tr;
        if (parent is null) { rt._lp = src._tr.position; _roots.Add(root); }
        else { rt._parent = parent; parent._children.Add(rt); }
        if (setPos) { rt.position = pos; rt._lr = rot; }
        if (parent is null || !parent._go._prefab) SetTemplate(root, false);
        return (T)map[orig];
    }

    static GameObject Dup(GameObject s, Dictionary<object, object> map, List<Component> pairs)
    {
        var g = new GameObject(s.name, s._tr is RectTransform) { tag = s.tag, _active = s._active };
        map[s] = g;
        map[s._tr] = g._tr;
        pairs.Add(s._tr); pairs.Add(g._tr);
        for (int i = 1; i < s._comps.Count; i++)
        {
            var a = s._comps[i];
            var b = (Component)Activator.CreateInstance(a.GetType(), true);
            Attach(g, b);
            map[a] = b;
            pairs.Add(a); pairs.Add(b);
        }
        foreach (var t in s._tr._children)
        {
            var c = Dup(t._go, map, pairs);
            c._tr._parent = g._tr;
            g._tr._children.Add(c._tr);
        }
        return g;
    }

    static FieldInfo[] Fields(Type t)
    {
        if (_fields.TryGetValue(t, out var r)) return r;
        var l = new List<FieldInfo>();
        for (var b = t; b != typeof(Object); b = b.BaseType)
            foreach (var f in b.GetFields(All))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) l.Add(f);
        return _fields[t] = l.ToArray();
    }

    static object Remap(object v, Dictionary<object, object> map)
    {
        switch (v)
        {
            case null: return null;
            case Object o: return map.TryGetValue(o, out var n) ? n : o;
            case Events.UnityEventBase e: return e.Copy();
            case Array a:
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
                return r;
            case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) nl.Add(Remap(x, map));
                return nl;
            // A value that is neither a Unity object, a UnityEvent, an array nor a List is handed
            // over as is, so a field holding any other reference type, such as a Dictionary, ends
            // up shared by the original and the clone; Unity's Instantiate copies only types it
            // can serialize, so such a field in the clone keeps what its constructor gave it.
            default: return v;
        }
    }

    internal static void QueueDestroy(Object o)
    {
        if (o is null || o._destroyed || o._pending) return;
        if (o is Transform) { Log("error: can't destroy a Transform: " + o.name); return; }
        o._pending = true;
        _doomed.Add(o);
    }

    static void Kill(Object o)
    {
        if (o._destroyed) return;
        if (o is GameObject g)
        {
            if (g.Live) Bye(g, g.activeInHierarchy);
            if (g._tr._parent is null) _roots.Remove(g); else g._tr._parent._children.Remove(g._tr);
            Dead(g);
        }
        else if (o is Component c)
        {
            if (c._go.Live) { Sleep(c); if (c._awoken) Call(c, c._m[X]); }
            c._go._comps.Remove(c);
            c._destroyed = true;
        }
        else o._destroyed = true;
    }

    // OnDisable then OnDestroy on a subtree, no removal.
    static void Bye(GameObject g, bool active)
    {
        var cs = g._comps.ToArray();
        if (active) foreach (var c in cs) Sleep(c);
        foreach (var c in cs) if (c._awoken && !c._destroyed) Call(c, c._m[X]);
        foreach (var t in g._tr._children.ToArray()) Bye(t._go, active && t._go._active);
    }

    static void Dead(GameObject g)
    {
        g._destroyed = true;
        foreach (var c in g._comps) c._destroyed = true;
        foreach (var t in g._tr._children) Dead(t._go);
    }

    internal static Coroutine StartCo(MonoBehaviour mb, IEnumerator routine)
    {
        if (routine is null) return null;
        if (!mb._go.activeInHierarchy || !mb._go.Live)
        {
            Log("error: coroutine not started, inactive object: " + mb.name);
            return null;
        }
        var co = new Coroutine { _o = mb };
        co._st.Push(routine);
        _cos.Add(co);
        Advance(co);
        return co;
    }

    static void Advance(Coroutine co)
    {
        while (co._st.Count > 0)
        {
            var e = co._st.Peek();
            bool moved;
            try { moved = e.MoveNext(); }
            catch (Exception x) { Error(x); co._done = true; return; }
            if (co._done) return;
            if (!moved) { co._st.Pop(); continue; }
            co._frame = Time._frame + 1;
            co._until = 0;
            switch (e.Current)
            {
                case IEnumerator sub: co._st.Push(sub); continue;
                case WaitForSeconds w: co._until = Time.Now + w._s; return;
                case Coroutine c: co._wait = c; return;
                // Any other yielded value resumes on the next frame, so a WaitForEndOfFrame that
                // reaches this case waits a whole frame, while in Unity it resumes later in the
                // same frame.
                default: return;
            }
        }
        co._done = true;
    }

    static void RunCos()
    {
        int n = _cos.Count;
        for (int i = 0; i < n; i++)
        {
            var co = _cos[i];
            if (co._done) continue;
            if (co._o._destroyed || !co._o._go.activeInHierarchy) { co._done = true; continue; }
            if (Time._frame < co._frame || Time.Now < co._until - 1e-6) continue;
            if (co._wait is not null && !co._wait._done) continue;
            co._wait = null;
            Advance(co);
        }
        _cos.RemoveAll(c => c._done);
    }

    internal static void AddInvoke(MonoBehaviour mb, string name, float time)
    {
        MethodInfo m = null;
        for (var t = mb.GetType(); m is null && t != null; t = t.BaseType) m = t.GetMethod(name, All, null, Type.EmptyTypes, null);
        if (m is null) { Log("error: no method to Invoke: " + name); return; }
        _invs.Add(new Inv { o = mb, m = m, t = Time.Now + time, f = Time._frame + 1 });
    }

    static void RunInvokes()
    {
        int n = _invs.Count;
        for (int i = 0; i < n; i++)
        {
            var v = _invs[i];
            if (v.done) continue;
            if (v.o._destroyed) { v.done = true; continue; }
            if (Time._frame < v.f || Time.Now < v.t - 1e-6) continue;
            v.done = true;
            Call(v.o, v.m);
        }
        _invs.RemoveAll(v => v.done);
    }


    public static GameObject Raycast(Vector2 point)
    {
        var l = new List<GameObject>();
        foreach (var r in _roots) Walk(r, l, true);
        // The last match in depth-first order of active objects is taken as topmost, and no canvas
        // sorting order plays a part, whereas Unity's GraphicRaycaster also orders hits by canvas
        // sorting.
        for (int i = l.Count - 1; i >= 0; i--)
            foreach (var c in l[i]._comps)
                if (c is Graphic gr && gr.enabled && gr.raycastTarget && Inside(gr, point)) return l[i];
        return null;
    }
    /// <summary>
    /// A hit is a box of sizeDelta centred on the transform's position, so pivot, anchors, scale
    /// and rotation are ignored; Unity tests the RectTransform's actual world rect.
    /// </summary>
    static bool Inside(Graphic g, Vector2 p)
    {
        var c = g.transform.position;
        var s = g.transform is RectTransform r ? r.sizeDelta : Vector2.zero;
        return Math.Abs(p.x - c.x) <= s.x / 2 && Math.Abs(p.y - c.y) <= s.y / 2;
    }

    static bool Handles(GameObject g) => g._comps.Exists(c => c is IEventSystemHandler && (!(c is Behaviour b) || b.isActiveAndEnabled));
    /// <summary>
    /// One object, the nearest ancestor with any enabled event handler, takes down, up and click
    /// alike, while Unity's input module looks up the down and click handlers separately, each as
    /// the nearest ancestor implementing that interface.
    /// </summary>
    static GameObject HandlerOf(GameObject g)
    {
        for (var t = g._tr; t is not null; t = t._parent) if (Handles(t._go)) return t._go;
        return null;
    }

    static void Send<T>(GameObject g, Action<T> a)
    {
        foreach (var c in g._comps.ToArray())
            if (c is T h && !c._destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled))
                try { a(h); } catch (Exception e) { Error(e); }
    }

    public static GameObject Press(Vector2 point)
    {
        var hit = Raycast(point);
        _pressed = hit is null ? null : HandlerOf(hit);
        _pe = new PointerEventData { position = point };
        if (_pressed is not null) Send<IPointerDownHandler>(_pressed, h => h.OnPointerDown(_pe));
        return _pressed;
    }

    /// <summary>
    /// No release point is taken: up and click go to the pressed object with the press's event
    /// data, and a click always follows; Unity sends a click only when the release lands over that
    /// same object's click handler.
    /// </summary>
    public static void Release()
    {
        var g = _pressed;
        _pressed = null;
        if (g == null) return;
        Send<IPointerUpHandler>(g, h => h.OnPointerUp(_pe));
        Send<IPointerClickHandler>(g, h => h.OnPointerClick(_pe));
    }

    public static void Tap(Vector2 point) { Press(point); Release(); }

    public static List<GameObject> Reachable()
    {
        var l = new List<GameObject>();
        foreach (var g in SceneObjects())
            if (g.activeInHierarchy && Handles(g))
            {
                var h = Raycast(g._tr.position);
                if (h is not null && ReferenceEquals(HandlerOf(h), g)) l.Add(g);
            }
        return l;
    }
}
