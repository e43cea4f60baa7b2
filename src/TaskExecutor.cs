using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Update runs at most one task per frame, oldest first, while holding the lock, so ScheduleTask
/// from another thread waits for it; once 100 tasks are pending, new ones are dropped silently.
/// </summary>
public class TaskExecutor : MonoBehaviour
{
    /// <summary>
    /// 태스크 큐
    /// </summary>
    private Queue<Task> TaskQueue = new Queue<Task>();

    /// <summary>
    /// 태스크를 확인하기 위한 잠금 개체
    /// </summary>
    private object _queueLock = new object();

    /// <summary>
    /// 프레임 업데이트 메서드
    /// </summary>
    void Update()
    {
        //태스크를 가지는 queue에 대해 lock을 걸음
        lock (_queueLock)
        {
            //무언가 할일이 있으면
            if (TaskQueue.Count > 0)
            {
                //가장 먼저 등록된 일을 빼옴
                Task nextTask = TaskQueue.Dequeue();
                //그 일을 하고,
                nextTask();
            }
        }
    }

    /// <summary>
    /// 새로운 일을 예약하는 메서드
    /// </summary>
    /// <param name="newTask">새로운 일</param>
    public void ScheduleTask(Task newTask)
    {

        //태스크를 가지는 queue와 같은 object에 lock을 걸음
        lock (_queueLock)
        {
            //대기 중인 일이 100개보다 적으면
            if (TaskQueue.Count < 100)
            {
                //인큐
                TaskQueue.Enqueue(newTask);
            }
        }
    }
}
