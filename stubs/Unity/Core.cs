// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
// transforms and behaviour messages, with a frame driver in place of the engine's loop. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine;

public class Object
{
    // Every object not yet destroyed, in creation order: the frame driver and FindObjectsOfTypeAll read it.
    internal static readonly List<Object> Live = new();
    private string _name = "";
    internal bool destroyed;

    public Object() => Live.Add(this);

    public virtual string name { get => _name; set => _name = value; }

    private static bool Dead(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => base.GetHashCode();

    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
    {
        var root = original as GameObject ?? ((Component)(Object)original).gameObject;
        var map = new Dictionary<Object, Object>();
        var copy = Copy(root, map);
        // References into the copied hierarchy point at the copies; events get their own persistent calls.
        foreach (var clone in map.Values.OfType<Component>())
            for (var type = clone.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(clone);
                    if (value is Events.UnityEventBase evt) field.SetValue(clone, evt.Copy(map));
                    else if (value is Object o && field.Name != nameof(Transform.parentField) && map.TryGetValue(o, out var mapped)) field.SetValue(clone, mapped);
                }
        copy.transform.SetParent(parent, worldPositionStays);
        foreach (var behaviour in map.Values.OfType<Behaviour>())
        {
            behaviour.Send("Awake");
            if (behaviour.isActiveAndEnabled) behaviour.Send("OnEnable");
        }
        return (T)map[original];
    }

    private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(original);
        map[original] = copy;
        foreach (var component in original.components)
        {
            var clone = (Component)component.MemberwiseClone();
            Live.Add(clone);
            clone.go = copy;
            if (clone is Behaviour b) b.started = false;
            if (clone is Transform t) { t.parentField = null; t.children = new List<Transform>(); }
            copy.components.Add(clone);
            map[component] = clone;
        }
        foreach (var child in original.transform.children)
        {
            var childCopy = Copy(child.gameObject, map).transform;
            childCopy.parentField = copy.transform;
            copy.transform.children.Add(childCopy);
        }
        return copy;
    }

    /// <summary>
    /// Destruction here takes effect at once, with its messages sent during the call, unlike Unity,
    /// where Destroy only marks the object and destroys it after the current Update loop.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (Dead(obj)) return;
        if (obj is GameObject go)
        {
            var root = go.transform;
            Behaviour.Track(root, () => go.gone = true);
            foreach (var b in root.Behaviours().ToList()) b.Send("OnDestroy");
            root.parentField?.children.Remove(root);
            root.parentField = null;
            foreach (var o in root.Descendants().SelectMany(t => t.gameObject.components.Cast<Object>().Append(t.gameObject)).ToList())
                Kill(o);
            return;
        }
        if (obj is Behaviour behaviour)
        {
            if (behaviour.isActiveAndEnabled) behaviour.Send("OnDisable");
            behaviour.Send("OnDestroy");
        }
        if (obj is Component component) component.go.components.Remove(component);
        Kill(obj);
    }

    private static void Kill(Object o)
    {
        o.destroyed = true;
        Live.Remove(o);
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    private bool _active = true;
    // Set while a destroyed hierarchy goes inactive, so its behaviours get OnDisable.
    internal bool gone;

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        foreach (var type in components.Where(t => t != typeof(Transform) && t != typeof(RectTransform)))
            AddComponent(type);
    }

    internal GameObject(GameObject original)
    {
        name = original.name;
        _active = original._active;
    }

    public Transform transform => (Transform)components[0];
    public bool activeSelf => _active;
    public bool activeInHierarchy => _active && !gone && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => Behaviour.Track(transform, () => _active = value);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        var component = Attach((Component)Activator.CreateInstance(type, true));
        if (component is Behaviour b)
        {
            b.Send("Awake");
            if (b.isActiveAndEnabled) b.Send("OnEnable");
        }
        return component;
    }

    private Component Attach(Component component)
    {
        component.go = this;
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>(bool includeInactive = false) =>
        transform.Descendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
            .SelectMany(t => t.gameObject.components.OfType<T>()).FirstOrDefault();
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
}

public class Transform : Component, IEnumerable
{
    internal Transform parentField;
    internal List<Transform> children = new();

    public Transform parent => parentField;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// This matches only a direct child's exact name, unlike Unity, where a name containing '/' is
    /// walked as a path down the hierarchy.
    /// </summary>
    public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
    /// <summary>
    /// A transform with no parent gives 0 here, unlike Unity, where a root's index counts among the
    /// scene's root objects.
    /// </summary>
    public int GetSiblingIndex() => parentField?.children.IndexOf(this) ?? 0;
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

    /// <summary>
    /// worldPositionStays is ignored here; in Unity, true changes the local position, rotation and
    /// scale so the world ones stay the same.
    /// </summary>
    public void SetParent(Transform newParent, bool worldPositionStays = true) => Behaviour.Track(this, () =>
    {
        parentField?.children.Remove(this);
        parentField = newParent;
        newParent?.children.Add(this);
    });

    public void SetSiblingIndex(int index)
    {
        if (parentField is null) return;
        var list = parentField.children;
        list.Remove(this);
        list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
    }

    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    internal IEnumerable<Transform> Descendants() => children.SelectMany(c => c.Descendants()).Prepend(this);
    internal IEnumerable<Behaviour> Behaviours() => Descendants().SelectMany(t => t.gameObject.components.OfType<Behaviour>());
}

public class RectTransform : Transform
{
    public Vector2 anchorMin { get; set; }
    public Vector2 anchorMax { get; set; }
    public Vector2 pivot { get; set; }
    public Vector2 anchoredPosition { get; set; }
    public Vector2 sizeDelta { get; set; }
    public Vector2 offsetMin { get; set; }
    public Vector2 offsetMax { get; set; }
}

public class Behaviour : Component
{
    private static readonly Dictionary<(Type, string), MethodInfo> Messages = new();
    private bool _enabled = true;
    internal bool started;

    public bool enabled { get => _enabled; set => Track(transform, () => _enabled = value); }
    public bool isActiveAndEnabled => _enabled && !destroyed && go.activeInHierarchy;

    // Unity's messages are found by name on the class or its bases, whatever their access.
    internal void Send(string message)
    {
        if (!Messages.TryGetValue((GetType(), message), out var method))
        {
            for (var type = GetType(); method is null && type != typeof(Behaviour); type = type.BaseType)
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            Messages[(GetType(), message)] = method;
        }
        try { method?.Invoke(this, null); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    // Runs a change to a hierarchy, then OnEnable or OnDisable on each behaviour whose state it flipped.
    internal static void Track(Transform root, Action change)
    {
        var all = root.Behaviours().ToList();
        var before = all.Select(b => b.isActiveAndEnabled).ToList();
        change();
        for (var i = 0; i < all.Count; i++)
            if (all[i].isActiveAndEnabled != before[i]) all[i].Send(before[i] ? "OnDisable" : "OnEnable");
    }
}

public class MonoBehaviour : Behaviour { }

public static class Resources
{
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
}

/// <summary>The engine's loop, which a host drives: not a Unity API.</summary>
public static class Frames
{
    public const float Step = 0.1f;

    /// <summary>Start on behaviours not yet started, then Update in creation order; then time moves on and this frame's presses end.</summary>
    public static void Run(int count = 1)
    {
        for (var n = 0; n < count; n++)
        {
            var behaviours = Object.Live.OfType<Behaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in behaviours.Where(b => b.isActiveAndEnabled))
                b.Send("Update");
            Time.unscaledTime += Step;
            Time.frameCount++;
        }
    }
}
