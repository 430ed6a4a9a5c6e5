// Stand-in for the Unity engine (UnityEngine), which can't be had here: the host's part (scenes,
// the step loop, time), coroutines, scene loading and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class EngineHost
{
    static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
    static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
    static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
    static int? _pendingScene;
    static bool _loading;

    internal static readonly List<GameObject> Objects = new List<GameObject>();
    internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();

    public static int StepCount { get; private set; }

    public static int SceneIndex { get; private set; }

    public static void RegisterScene(int index, Action build) => _scenes[index] = build;

    /// <summary>
    /// Destroys the old scene's objects, runs the scene's builder, then Awake on what it made.
    /// </summary>
    public static void LoadScene(int index)
    {
        foreach (var obj in Objects.ToList())
        {
            DestroyNow(obj);
        }
        _destroys.Clear();
        SceneIndex = index;
        _loading = true;
        _scenes[index]();
        _loading = false;
        foreach (var obj in Objects.ToList())
        {
            Awaken(obj);
        }
    }

    /// <summary>
    /// Takes a GameObject with its children out of the scene, to be copied by Instantiate.
    /// </summary>
    public static void MakePrefab(GameObject root)
    {
        foreach (var transform in root.transform.GetComponentsInChildren<Transform>())
        {
            transform.gameObject.isPrefab = true;
            Objects.Remove(transform.gameObject);
        }
    }

    /// <summary>
    /// Start for behaviours new since the last step, FixedUpdate, Update, the coroutines whose
    /// wait is over, pending destroys and scene load; then time moves on by one fixed step.
    /// </summary>
    public static void Step()
    {
        foreach (var behaviour in Behaviours())
        {
            if (!behaviour.started && Live(behaviour))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
        }
        foreach (var message in new[] { "FixedUpdate", "Update" })
        {
            foreach (var behaviour in Behaviours())
            {
                if (Live(behaviour))
                {
                    Send(behaviour, message);
                }
            }
        }
        foreach (var coroutine in Coroutines.ToList())
        {
            if (Coroutines.Contains(coroutine) && Time.time + Time.fixedDeltaTime / 2 >= coroutine.ResumeTime)
            {
                coroutine.Resume();
            }
        }
        foreach (var destroy in _destroys.Where(d => d.time <= Time.time).ToList())
        {
            _destroys.Remove(destroy);
            DestroyNow(destroy.obj);
        }
        if (_pendingScene.HasValue)
        {
            var index = _pendingScene.Value;
            _pendingScene = null;
            LoadScene(index);
        }
        // Update runs exactly once per fixed step here, while Unity runs Update once per rendered
        // frame, independent of FixedUpdate.
        StepCount++;
    }

    internal static void RequestScene(int index) => _pendingScene = index;

    internal static void Destroy(Object obj, float time) => _destroys.Add((obj, time));

    internal static void Awaken(GameObject obj)
    {
        if (_loading || obj.isPrefab || !obj.activeInHierarchy)
        {
            return;
        }
        foreach (var behaviour in obj.components.OfType<MonoBehaviour>().ToList())
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
        }
    }

    static void DestroyNow(Object obj)
    {
        if (obj is Component component)
        {
            component.gameObject.components.Remove(component);
            component.destroyed = true;
            return;
        }
        var gameObject = (GameObject)obj;
        gameObject.transform.parent = null;
        foreach (var transform in gameObject.transform.GetComponentsInChildren<Transform>())
        {
            Objects.Remove(transform.gameObject);
            transform.gameObject.destroyed = true;
            foreach (var each in transform.gameObject.components)
            {
                each.destroyed = true;
            }
        }
        Coroutines.RemoveAll(c => c.Owner.destroyed);
    }

    static List<MonoBehaviour> Behaviours() => Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();

    static bool Live(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

    static void Send(MonoBehaviour behaviour, string message)
    {
        var key = (behaviour.GetType(), message);
        if (!_messages.TryGetValue(key, out var method))
        {
            method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            _messages[key] = method;
        }
        // A Start written as an IEnumerator is invoked in this stub, but its body never runs,
        // because the returned iterator is discarded; Unity runs such a Start as a coroutine.
        method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}

public static class Time
{
    /// <summary>
    /// This stub's step is fixed at 0.02 and cannot be set, unlike Unity's settable
    /// Time.fixedDeltaTime.
    /// </summary>
    public static float fixedDeltaTime => 0.02f;

    public static float time => EngineHost.StepCount * fixedDeltaTime;

    public static float fixedTime => time;

    /// <summary>
    /// Unlike Unity, where deltaTime varies from frame to frame, this stub always returns the fixed
    /// step.
    /// </summary>
    public static float deltaTime => fixedDeltaTime;
}

public class Coroutine
{
    internal MonoBehaviour Owner;
    internal IEnumerator Routine;
    internal float ResumeTime;

    // A WaitForSeconds sets when the routine goes on; anything else waits one step.
    internal void Resume()
    {
        if (!Routine.MoveNext())
        {
            EngineHost.Coroutines.Remove(this);
            return;
        }
        ResumeTime = Time.time + (Routine.Current is WaitForSeconds wait ? wait.Seconds : Time.fixedDeltaTime);
    }
}

public class WaitForSeconds
{
    internal readonly float Seconds;

    public WaitForSeconds(float seconds) => Seconds = seconds;
}

// There is no time scale here, so real time runs with game time.
public class WaitForSecondsRealtime : WaitForSeconds
{
    public WaitForSecondsRealtime(float seconds) : base(seconds) { }
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max)
    {
    }
}

public class TooltipAttribute : Attribute
{
    public TooltipAttribute(string tooltip)
    {
    }
}

public class HideInInspectorAttribute : Attribute
{
}

public class SerializeFieldAttribute : Attribute
{
}
