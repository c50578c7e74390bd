// Stand-in for NGUI's EventDelegate (NGUI 3.x is not rebuilt): a method of a MonoBehaviour called by name (public or not), or a plain callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] private MonoBehaviour m_pTarget;
    [SerializeField] private string m_strMethodName;
    [NonSerialized] private Callback m_pCallback;

    public bool oneShot = false;

    public EventDelegate() { }
    public EventDelegate(MonoBehaviour target, string methodName) { m_pTarget = target; m_strMethodName = methodName; }
    public EventDelegate(Callback call) { Set(call); }

    // as NGUI: a callback on a MonoBehaviour is kept as target + method name, so that Instantiate's copy calls its own target
    private void Set(Callback call)
    {
        MonoBehaviour mb = call != null ? call.Target as MonoBehaviour : null;
        if (mb != null && !call.Method.IsStatic)
        {
            m_pTarget = mb;
            m_strMethodName = call.Method.Name;
        }
        else m_pCallback = call;
    }

    private bool Matches(Callback call)
    {
        if (m_pCallback != null) return m_pCallback == call;
        return call != null && ReferenceEquals(call.Target, m_pTarget) && call.Method.Name == m_strMethodName;
    }

    public void Execute()
    {
        if (m_pCallback != null)
        {
            m_pCallback();
            return;
        }
        if (m_pTarget == null || string.IsNullOrEmpty(m_strMethodName)) return;

        MethodInfo method = FindMethod(m_pTarget.GetType(), m_strMethodName);
        if (method == null)
        {
            Debug.LogError("Could not find method '" + m_strMethodName + "' on " + m_pTarget.GetType());
            return;
        }
        method.Invoke(m_pTarget, null);
    }

    /// <summary>
    /// Only methods without parameters are found here; NGUI's EventDelegate can also pass
    /// parameters.
    /// </summary>
    private static MethodInfo FindMethod(Type type, string strName)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo method = t.GetMethod(strName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method != null) return method;
        }
        return null;
    }

    // as NGUI: every delegate runs even if one throws (the exception is logged), one-shot delegates are removed
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                try
                {
                    del.Execute();
                }
                catch (Exception ex)
                {
                    if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    Debug.LogException(ex);
                }
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    // as NGUI: the same callback is not added twice
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (EventDelegate del in list)
        {
            if (del != null && del.Matches(callback)) return del;
        }
        EventDelegate ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }
}
