using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs every registered enumerator side by side. Each pass steps every task once, and nested
/// coroutines are followed through a stack kept for each task.
/// </summary>
public sealed class CParallelTaskManager
{
    //  Task Item
    private List<Stack<IEnumerator>> m_lstTaskProcessUnits;

    //  작업 대기열
    private Queue<IEnumerator> m_qRegisteredTasks;

    //  작업 결과
    private Action m_pCallbackOnComplete;

    public CParallelTaskManager()
    {
        m_lstTaskProcessUnits = new List<Stack<IEnumerator>>();
        m_qRegisteredTasks = new Queue<IEnumerator>();
    }

    public CParallelTaskManager(Action pCompleteCallback)
        : this()
    {
        m_pCallbackOnComplete = pCompleteCallback;
    }

    //  작업 종료 여부
    public bool IsDone { get; private set; }

    //  진행율
    public float Progress { get; private set; }

    public void Add(IEnumerator task)
    {
        if (task == null)
        {
            Debug.Log("enumerator == null");
        }
        m_qRegisteredTasks.Enqueue(task);
    }

    public IEnumerator Run()
    {
        // Progress is the number of finished registered tasks over this count, e.g. 1 of 4 done
        // gives 0.25. With no tasks the loop never runs, so nothing is divided by zero.
        int totalCount = m_qRegisteredTasks.Count;
        int leftCount = totalCount;

        //  대기열에 있는 로딩 작업을 실행 형태로 변환
        foreach (var task in m_qRegisteredTasks)
        {
            // 각각의 로딩 작업을 Stack 에 담아서.. 실행 큐에 넣는다.
            var taskStack = new Stack<IEnumerator>();
            {
                taskStack.Push(task);
            }
            m_lstTaskProcessUnits.Add(taskStack);
        }

        leftCount = m_qRegisteredTasks.Count;

        //  작업실행 Stack 이 있을 경우 대기
        while (m_lstTaskProcessUnits.Count > 0)
        {
            var index = 0;
            for (; index < m_lstTaskProcessUnits.Count; index++)
            {
                //  작업실행 Stack 을 가져옴
                var taskStack = m_lstTaskProcessUnits[index];

                //  Stack 에 작업이 있을 경우..
                if (taskStack.Count > 0)
                {
                    //  작업실행 Stack 의 최상위 Task 를 가져옴 (꺼내지 않은채 복사만)
                    var enumerator = taskStack.Peek();

                    //  다음 실행 단위로 
                    if (enumerator.MoveNext() == false)
                    {
                        //  더이상 실행되지 않는 Task 일 경우.. (중첩된 코루틴이 아닌 Task 자신이 끝날 때만 센다)
                        if (taskStack.Count == 1)
                        {
                            leftCount--;
                            Progress = (float)(totalCount - leftCount) / (float)totalCount;
                        }
                        taskStack.Pop();
                    }
                    else
                    {
                        //  실행을 계속해야 하는 Task 일 경우..
                        if (enumerator.Current == null)
                        {
                            // A null yield only waits for this task's next pass.
                            continue;
                        }

                        // Handing these to Unity suspends the whole manager, so every other task
                        // waits until this one finishes.
                        if (enumerator.Current is WWW || enumerator.Current is YieldInstruction)
                        {
                            yield return enumerator.Current;
                        }
                        else if (enumerator.Current is IEnumerable)
                        {
                            // Checked before IEnumerator, so a value that is both gets a fresh
                            // enumerator. A pushed child is stepped on the next pass, and its
                            // parent resumes only after the child is popped. Any other yielded
                            // value is ignored.
                            taskStack.Push(((IEnumerable)enumerator.Current).GetEnumerator());
                        }
                        else if (enumerator.Current is IEnumerator)
                        {
                            taskStack.Push(enumerator.Current as IEnumerator);
                        }
                    }
                }
            }

            // 쓸모없는 비어있는 (Task 들을 가지고 있는) Stack -> Release 시킴
            m_lstTaskProcessUnits.RemoveAll(stack => stack.Count == 0);

            // 다음 프레임으로 넘김
            yield return null;
        }

        // Set before the callback so the callback already sees IsDone true and Progress 1.
        IsDone = true;
        Progress = 1.0f;

        if (m_pCallbackOnComplete != null)
        {
            m_pCallbackOnComplete();
        }
    }
}
