/*
 * Runs callbacks from Update: one-shot actions on the next frame, and delayed tasks once game time
 * reaches their deadline. Other scripts reach it through VirusApp after Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VirusGame
{
    /// <summary>
    /// 定时任务：延时执行、下一帧执行
    /// </summary>
    public class TimeManager : MonoBehaviour
    {
        public class TaskEvent
        {
            public Action Task;
            public float RunTime;

            public TaskEvent(Action task)
            {
                Task = task;
            }
        }

        private List<TaskEvent> scheduleList = new List<TaskEvent>();
        private List<Action> updateList = new List<Action>();

        private void Awake()
        {
            SimpleSingleton<VirusApp>.Instance.TimeManagerScript = this;
        }

        /// <summary>
        /// 游戏时间经过 milliseconds 毫秒后执行
        /// </summary>
        public void AddSchedule(TaskEvent task, int milliseconds)
        {
            // The deadline is in scaled game time, e.g. a call at 12.0 s with 1500 ms gives 13.5
            // s.
            task.RunTime = Time.time + milliseconds / 1000f;
            scheduleList.Add(task);
        }

        /// <summary>
        /// 下一次Update时执行
        /// </summary>
        public void AddUpdate(Action action)
        {
            updateList.Add(action);
        }

        private void Update()
        {
            // Copying then clearing first means actions added while these run wait for the next
            // frame instead of running now.
            List<Action> actions = new List<Action>(updateList);
            updateList.Clear();
            for (int i = 0; i < actions.Count; i++)
            {
                actions[i]();
            }
            List<TaskEvent> tasks = scheduleList.FindAll(task => Time.time >= task.RunTime);
            for (int i = 0; i < tasks.Count; i++)
            {
                // Each due task is removed before it runs, so a task may reschedule itself without
                // being dropped.
                scheduleList.Remove(tasks[i]);
                tasks[i].Task();
            }
        }
    }
}
