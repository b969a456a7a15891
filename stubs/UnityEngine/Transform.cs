// Stand-in for the Unity engine (Transform, RectTransform), written for this project. No rotation or scale math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform _parent;
    internal List<Transform> _children = new();
    [SerializeField] internal Vector3 _lp;
    [SerializeField] internal Quaternion _lr;
    [SerializeField] internal Vector3 _ls = Vector3.one;

    public Vector3 localPosition { get => _lp; set => _lp = value; }
    public Vector3 position
    {
        // Only the parent's position is added, and the parent's rotation and scale are ignored.
        // Unity's world position applies all three.
        get => _parent is null ? _lp : _parent.position + _lp;
        set => _lp = _parent is null ? value : value - _parent.position;
    }
    public Vector3 localScale { get => _ls; set => _ls = value; }
    public Quaternion rotation { get => _lr; set => _lr = value; }
    public Transform parent { get => _parent; set => SetParent(value, true); }
    public void SetParent(Transform p, bool worldPositionStays) => Engine.Reparent(this, p, worldPositionStays);
    public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
}

public class RectTransform : Transform
{
    [SerializeField] Vector2 _size;
    public Vector2 anchoredPosition { get => new Vector2(_lp.x, _lp.y); set => _lp = new Vector3(value.x, value.y, _lp.z); }
    public Vector2 sizeDelta { get => _size; set => _size = value; }
}
