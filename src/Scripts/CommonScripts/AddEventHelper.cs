/*
 * Attaches event callbacks to scene objects through one EventTrigger per object, creating the
 * trigger and each per-event entry only when needed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VirusGame
{
    /// <summary>
    /// 给物体添加触摸事件
    /// </summary>
    public class AddEventHelper
    {
        public static AddEventHelper Instance = new AddEventHelper();

        /// <summary>
        /// 添加(或复用)物体的EventTrigger，并为该事件添加监听
        /// </summary>
        public void AddTriggerListener(GameObject obj, EventTriggerType type, UnityAction<BaseEventData> action)
        {
            EventTrigger trigger = obj.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = obj.AddComponent<EventTrigger>();
            }
            // Reusing the existing entry keeps one entry per event type; adding the same action
            // twice makes it fire twice.
            EventTrigger.Entry entry = trigger.triggers.Find(item => item.eventID == type);
            if (entry == null)
            {
                entry = new EventTrigger.Entry();
                entry.eventID = type;
                trigger.triggers.Add(entry);
            }
            entry.callback.AddListener(action);
        }
    }
}
