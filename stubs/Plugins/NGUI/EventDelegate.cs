// Stand-in for NGUI's EventDelegate: a callback, or a target script plus the name of one of its
// methods, that is executed on an event such as a tween finishing.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    private Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public void Set(Callback call)
    {
        mCallback = call;
        target = call.Target as MonoBehaviour;
        methodName = call.Method.Name;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        this.target = target;
        this.methodName = methodName;
    }

    /// <summary>
    /// Runs the callback, or the target's method of that name (public or not, no parameters).
    /// Returns false when there is nothing to run.
    /// </summary>
    public bool Execute()
    {
        Callback call = mCallback;
        if (call == null && target != null && !string.IsNullOrEmpty(methodName))
            call = (Callback)Delegate.CreateDelegate(typeof(Callback), target, methodName);
        if (call == null)
            return false;
        call();
        return true;
    }

    /// <summary>
    /// Two delegates are equal when they run the same method on the same script, however they
    /// were made.
    /// </summary>
    public override bool Equals(object obj)
    {
        EventDelegate other = obj as EventDelegate;
        if (other == null)
            return false;
        if (mCallback != null && mCallback == other.mCallback)
            return true;
        return target != null && target == other.target && methodName == other.methodName;
    }

    public override int GetHashCode()
    {
        return methodName == null ? 0 : methodName.GetHashCode();
    }

    public static void Add(List<EventDelegate> list, Callback callback)
    {
        list.Add(new EventDelegate(callback));
    }

    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        list.Add(del);
    }

    /// <summary>
    /// Executes a copy of the list, so a delegate may add or remove delegates while it runs.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
            del.Execute();
    }
}
