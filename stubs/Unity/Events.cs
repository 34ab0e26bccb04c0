// Stand-in for Unity's events (UnityEngine.Events): persistent calls, as a scene stores them, then
// runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

public abstract class UnityEventBase
{
    private PersistentCallGroup m_PersistentCalls = new();
    internal List<Delegate> listeners = new();

    public void RemoveAllListeners() => listeners.Clear();

    /// <summary>What a scene would hold: a call of the named method on target, with an int argument.</summary>
    internal void AddPersistentCall(Object target, string methodName, int intArgument) =>
        m_PersistentCalls.m_Calls.Add(new PersistentCall(target, methodName, new ArgumentCache { intArgument = intArgument }));

    /// <summary>
    /// Unlike Unity, whose persistent calls store a listener mode and an object, int, float, string
    /// or bool argument, this stub keeps only an int and chooses by the method's first parameter:
    /// int gets the stored int, any other type gets the event's argument, none gets nothing.
    /// </summary>
    protected void InvokeAll(object arg, bool hasArg)
    {
        foreach (var call in m_PersistentCalls.m_Calls.ToList())
        {
            if (call.target == null) continue;
            var method = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var parameters = method.GetParameters();
            method.Invoke(call.target, parameters.Length == 0 ? null
                : parameters[0].ParameterType == typeof(int) ? new object[] { call.arguments.intArgument } : new[] { arg });
        }
        foreach (var listener in listeners.ToList())
            listener.DynamicInvoke(hasArg ? new[] { arg } : null);
    }

    // A copy for Instantiate: its own persistent calls, targets inside the copied hierarchy mapped, no listeners.
    internal UnityEventBase Copy(Dictionary<Object, Object> map)
    {
        var copy = (UnityEventBase)MemberwiseClone();
        copy.listeners = new List<Delegate>();
        copy.m_PersistentCalls = new PersistentCallGroup();
        foreach (var call in m_PersistentCalls.m_Calls)
            copy.m_PersistentCalls.m_Calls.Add(new PersistentCall(map.TryGetValue(call.target, out var t) ? t : call.target,
                call.methodName, new ArgumentCache { intArgument = call.arguments.intArgument }));
        return copy;
    }
}

internal sealed class PersistentCallGroup
{
    internal List<PersistentCall> m_Calls = new();
}

internal sealed class PersistentCall
{
    public PersistentCall(Object target, string methodName, ArgumentCache arguments)
    {
        this.target = target;
        this.methodName = methodName;
        this.arguments = arguments;
    }

    public Object target { get; }
    public string methodName { get; }
    public ArgumentCache arguments { get; }
}

internal sealed class ArgumentCache
{
    public int intArgument { get; set; }
}

public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void Invoke() => InvokeAll(null, false);
}

public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => listeners.Add(call);
    public void Invoke(T0 arg0) => InvokeAll(arg0, true);
}
