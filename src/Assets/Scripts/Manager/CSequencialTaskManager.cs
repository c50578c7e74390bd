/*
 * Runs queued loading steps one after another as a single coroutine, wrapping each step in a CTask
 * for timing. Run walks each task with its own stack so nested enumerators run inline. It hands
 * WWW and YieldInstruction values to Unity's scheduler, updates Progress, and calls the completion
 * callback once the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CSequencialTaskManager
{
    //  작업큐 이터레이터.. (이걸 가져와 MoveNext 를 통해 실행을 하나씩한다.)
    private Queue<CTask> enumerators;

    //  작업큐 리스트
    List<CTask> m_pTasks;

    // 작업이 끝난 후 수행할 로직들..
    private Action m_pCallbackOnComplete;

    public CSequencialTaskManager()
    {
        enumerators = new Queue<CTask>();
        m_pTasks = new List<CTask>();
    }

    public CSequencialTaskManager(Action pCompleteCallback)
        : this()
    {
        m_pCallbackOnComplete = pCompleteCallback;
    }

    /// <summary>
    /// Replaces any callback given to the constructor.
    /// </summary>
    public Action CallbackOnComplete
    {
        set
        {
            m_pCallbackOnComplete = value;
        }
    }

    //  로드완료 여부..
    public bool IsDone { get; private set; }

    //  진행율을 알림
    public float Progress { get; private set; }

    //  작업 모두 clear -> 다른 Scene 으로 넘어갈 때 ..
    //  작업이 Wait 중에 다른 Scene 으로 넘어갔기 때문에.. 남은 작업을 없애줌..
    public void ClearTask()
    {
        // A Run in progress still finishes the task it has already dequeued, then ends and calls
        // the callback.
        enumerators.Clear();
        m_pTasks.Clear();        
    }

    //  작업 큐에 넣기
    public void Add(IEnumerator enumerator)
    {
        CTask pTask = new CTask(enumerator);

        enumerators.Enqueue(pTask);
        m_pTasks.Add(pTask);        
    }

    //  작업 큐에 넣기
    public void Add(Action action)
    {
        CTask pTask = new CTask(action);

        enumerators.Enqueue(pTask);
        m_pTasks.Add(pTask);
    }

    public IEnumerator Run()
    {
        // With zero tasks the loop never runs, so there is no division by zero and Progress jumps
        // straight to 1.
        var totalCount = enumerators.Count;
        while (enumerators.Count > 0)
        {
            // Progress counts the tasks started before this one: with 4 tasks, the third sets (4 -
            // 2) / 4 = 0.5.
            Progress = (float)(totalCount - enumerators.Count) / (float)totalCount;

            var task = enumerators.Dequeue();

            task.Start();

            var stack = new Stack<IEnumerator>();
            {
                stack.Push(task);
            }

            while (stack.Count > 0)
            {
                var ce = stack.Peek();

                if (ce.MoveNext() == false)
                {
                    stack.Pop();
                }
                else
                {
                    if (ce == null)
                    {
                            Debug.LogWarning("ce null");
                            continue;
                    }
                             
                    if (ce.Current is WWW || ce.Current is YieldInstruction)
                    {
                        yield return ce.Current;
                    }
                    else if (ce.Current is IEnumerable)
                    {
                        stack.Push(((IEnumerable)ce.Current).GetEnumerator());
                    }
                    else if (ce.Current is IEnumerator)
                    {
                        stack.Push(ce.Current as IEnumerator);
                    }
                }
                // Every step waits a frame, even after a WWW, a YieldInstruction or a pop, so a
                // task needs at least one frame per step.
                yield return null;
            }

            // The recorded timing spans all the frames the task took.
            task.End();
        }

        IsDone = true;
        Progress = 1.0f;

        Debug.Log("IsDone : " + IsDone);

        if (m_pCallbackOnComplete != null)
        {
            m_pCallbackOnComplete();
        }

        yield return null;
    }
}
