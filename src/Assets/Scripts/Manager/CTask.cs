/*
 * Wraps either an enumerator or a single action behind IEnumerator and times it. An action runs on
 * a MoveNext call and reports completion at once, so it finishes in one step.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class CTask : IEnumerator
{
    public object Current
    {
        get { return m_ieEnumerator.Current; }
    }

    System.Collections.IEnumerator m_ieEnumerator;

    //  동일한 작업의 경우 델리게이트로 받기..
    Action m_pCallback;

    float m_fExecutionTime;

    // 이 시점이 없으므로 시작한 시간 + 수행시간 = 수행종료시간이 나옴
    float m_fStartTime;

    public float ExecutionTime
    {
        get
        {
            return m_fExecutionTime;
        }
    }

    public CTask(Action function)
    {
        m_pCallback = function;
    }

    public CTask(System.Collections.IEnumerator enumerator)
    {
        m_ieEnumerator = enumerator;
    }

    public void Start()
    {
        m_fStartTime = Time.realtimeSinceStartup;
    }

    public void End()
    {
        // ExecutionTime is the real seconds between Start and End: started at 2.0 and ended at 2.5
        // gives 0.5.
        m_fExecutionTime = Time.realtimeSinceStartup - m_fStartTime;
    }

    public bool MoveNext()
    {
        if (m_ieEnumerator == null)
        {
            m_pCallback();
            return false;
        }
        else
        {
            return m_ieEnumerator.MoveNext();
        }
    }

    /// <summary>
    /// Action tasks have nothing to reset.
    /// </summary>
    public void Reset()
    {
        if (m_ieEnumerator != null)
        {
            m_ieEnumerator.Reset();
        }
    }
}
