// Stand-in for the Unity engine (UnityEngine.Events), written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

public abstract class UnityEventBase
{
    internal List<Delegate> _calls = new();
    protected void Add(Delegate d) { if (d != null) _calls.Add(d); }
    protected void Remove(Delegate d) => _calls.RemoveAll(x => x.Equals(d));
    internal UnityEventBase Copy()
    {
        var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
        e._calls.AddRange(_calls);
        return e;
    }
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => Add(call);
    public void RemoveListener(UnityAction call) => Remove(call);
    /// <summary>
    /// Only listeners added at runtime are called here; Unity's Invoke also calls listeners set up
    /// in the Inspector.
    /// </summary>
    public void Invoke() { foreach (UnityAction a in _calls.ToArray()) a(); }
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => Add(call);
    public void RemoveListener(UnityAction<T0> call) => Remove(call);
    public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _calls.ToArray()) a(arg0); }
}
