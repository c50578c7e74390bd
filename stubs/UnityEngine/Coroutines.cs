// Stand-in for UnityEngine's coroutine types (Unity is not rebuilt): yield instructions, Coroutine (a stack of nested IEnumerators run once per frame), AsyncOperation, WWW, SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;
        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }

    /// <summary>
    /// Waiting on this resumes on the next frame, like a plain yield, since IsReady has no case for
    /// it and the frame loop has no physics step; in Unity it resumes after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_bDone = false;
        public bool isDone { get { return m_bDone; } }
    }

    // never made here: a declaration for the game's `is WWW` tests
    public class WWW { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_pOwner;
        internal Stack<IEnumerator> m_stackRoutine = new Stack<IEnumerator>();
        internal object m_pWait;
        internal int m_nResumeFrame;
        internal float m_fResumeTime;
        internal bool m_bDone = false;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            m_pOwner = pOwner;
            m_stackRoutine.Push(pRoutine);
        }

        // runs the routine up to its next yield (nested IEnumerators run to their end first)
        internal void Advance()
        {
            while (!m_bDone)
            {
                IEnumerator top = m_stackRoutine.Peek();
                bool bNext;
                try
                {
                    bNext = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_bDone = true;
                    return;
                }
                if (m_bDone) return;
                if (!bNext)
                {
                    m_stackRoutine.Pop();
                    if (m_stackRoutine.Count == 0)
                    {
                        m_bDone = true;
                        Engine.ResumeWaitersOf(this);
                        return;
                    }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator)
                {
                    m_stackRoutine.Push((IEnumerator)cur);
                    continue;
                }
                m_pWait = cur;
                m_nResumeFrame = Time.frameCount + 1;
                if (cur is WaitForSeconds) m_fResumeTime = Time.time + ((WaitForSeconds)cur).m_fSeconds;
                return;
            }
        }

        internal bool IsReady()
        {
            if (Time.frameCount < m_nResumeFrame) return false;
            // Time.time moves in steps of 1/30 s, so a wait ends on the first frame at or past its
            // end: WaitForSeconds(0.1f) yielded at frame 3 resumes at frame 6.
            if (m_pWait is WaitForSeconds) return Time.time >= m_fResumeTime - 0.0001f;
            if (m_pWait is Coroutine) return ((Coroutine)m_pWait).m_bDone;
            if (m_pWait is AsyncOperation) return ((AsyncOperation)m_pWait).isDone;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // nothing unloads here: the operation is done on the next frame
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.CallNextFrame(() => op.m_bDone = true);
            return op;
        }
    }
}
