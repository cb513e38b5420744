// Stand-in for Unity's pointer events (UnityEngine.EventSystems; Unity is not here): the host delivers a touch
// by calling OnPointerDown, OnDrag and OnPointerUp on the object's EventTrigger.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public enum EventTriggerType
    {
        PointerDown, PointerUp, Drag
    }

    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; private set; } = new List<Entry>();

        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
            {
                if (entry.eventID == id) entry.callback.Invoke(eventData);
            }
        }

        /// <summary>
        /// The copy gets an empty trigger list; Unity's Instantiate keeps the serialized entries
        /// and their persistent listeners.
        /// </summary>
        internal override Component CloneValues()
        {
            var copy = (EventTrigger)base.CloneValues();
            copy.triggers = new List<Entry>();
            return copy;
        }
    }
}
