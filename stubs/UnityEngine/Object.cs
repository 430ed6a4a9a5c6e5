// Stand-in for the Unity engine (UnityEngine), which can't be had here: objects, game objects,
// components and behaviours, with only the members that the game, its example and tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public string name;

    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => ReferenceEquals(this, other);

    public override int GetHashCode() => base.GetHashCode();

    /// <summary>
    /// Copies the original's GameObject with its children and components; fields that point
    /// into the original's hierarchy point into the copy's. The copy's Awake runs at once.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        var copy = CopyHierarchy(original as GameObject ?? (original as Component).gameObject, map);
        foreach (var pair in map)
        {
            if (pair.Key is Component component)
            {
                CopyFields(component, (Component)pair.Value, map);
            }
        }
        copy.transform.parent = parent;
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        foreach (var transform in copy.transform.GetComponentsInChildren<Transform>())
        {
            EngineHost.Awaken(transform.gameObject);
        }
        return (T)map[original];
    }

    static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(source.name) { tag = source.tag };
        copy.SetActive(source.activeSelf);
        map[source] = copy;
        map[source.transform] = copy.transform;
        foreach (var component in source.components.Skip(1))
        {
            var clone = (Component)Activator.CreateInstance(component.GetType(), true);
            clone.gameObject = copy;
            copy.components.Add(clone);
            map[component] = clone;
        }
        foreach (var child in source.transform.children)
        {
            CopyHierarchy(child.gameObject, map).transform.parent = copy.transform;
        }
        return copy;
    }

    /// <summary>
    /// Copies the fields that Unity serializes: public ones and those marked SerializeField.
    /// </summary>
    static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
    {
        for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeFieldAttribute))) && !field.IsInitOnly)
                {
                    field.SetValue(copy, CopyValue(field.GetValue(source), map));
                }
            }
        }
    }

    static object CopyValue(object value, Dictionary<Object, Object> map)
    {
        if (value is Object obj && map.TryGetValue(obj, out var mapped))
        {
            return mapped;
        }
        if (value is Array array)
        {
            var copy = (Array)array.Clone();
            for (var i = 0; i < copy.Length; ++i)
            {
                copy.SetValue(CopyValue(copy.GetValue(i), map), i);
            }
            return copy;
        }
        // Lists and other reference objects come back as the same instance, so the copy shares
        // them with the original. Unity's serialized copy gives the clone its own lists and
        // serializable objects.
        return value;
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        return EngineHost.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public static void Destroy(Object obj, float t = 0) => EngineHost.Destroy(obj, Time.time + t);
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool isPrefab;
    bool _active = true;
    public string tag = "Untagged";

    public GameObject(string name)
    {
        this.name = name;
        components.Add(new Transform { gameObject = this });
        EngineHost.Objects.Add(this);
    }

    public Transform transform => (Transform)components[0];

    public bool activeSelf => _active;

    internal bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        _active = value;
        if (!value)
        {
            EngineHost.Coroutines.RemoveAll(c => !c.Owner.gameObject.activeInHierarchy);
        }
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        EngineHost.Awaken(this);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.Objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>()
    {
        // Children are searched whether they are active or not, unlike Unity's
        // GetComponentsInChildren, which skips inactive game objects by default.
        return gameObject.components.OfType<T>()
            .Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }
}

public class Behaviour : Component
{
    [field: SerializeField]
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken;
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { Owner = this, Routine = routine };
        EngineHost.Coroutines.Add(coroutine);
        coroutine.Resume();
        return coroutine;
    }

    public void StopCoroutine(Coroutine routine) => EngineHost.Coroutines.Remove(routine);
}

public class Transform : Component
{
    Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();

    [field: SerializeField]
    public Vector3 localPosition { get; set; }

    [field: SerializeField]
    internal Quaternion localRotation { get; set; } = Quaternion.identity;

    [field: SerializeField]
    public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

    // Setting the parent keeps the world position and rotation.
    public Transform parent
    {
        get { return _parent; }
        set
        {
            var worldPosition = position;
            var worldRotation = rotation;
            _parent?.children.Remove(this);
            _parent = value;
            _parent?.children.Add(this);
            // Only world position and rotation are kept here; localScale stays unchanged, whereas
            // Unity adjusts it to keep the world scale.
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    public Vector3 position
    {
        // The parent's localScale is ignored here, while Unity scales localPosition by it before
        // rotating.
        get { return _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition; }
        set { localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
    }

    public Quaternion rotation
    {
        get { return _parent is null ? localRotation : _parent.rotation * localRotation; }
        set { localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }

    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
}
