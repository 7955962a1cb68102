// Stands in for UnityEngine.EventSystems: pointer handlers, PointerEventData, EventTrigger, and ExecuteEvents.Tap / PointerDown / PointerUp, through which the host delivers a tap or a press on a UI object.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public RaycastResult pointerCurrentRaycast;
    }

    public enum EventTriggerType
    {
        PointerClick = 4
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> _triggers = new List<Entry>();

        public List<Entry> triggers => _triggers;

        public void OnPointerClick(PointerEventData eventData)
        {
            foreach (var entry in _triggers.ToArray())
            {
                if (entry.eventID == EventTriggerType.PointerClick)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }

    public static class ExecuteEvents
    {
        public static bool Tap(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            var data = Data(target);
            var handled = Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            handled |= Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            return Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data)) || handled;
        }

        public static bool PointerDown(GameObject target) => target != null && target.activeInHierarchy && Execute<IPointerDownHandler>(target, h => h.OnPointerDown(Data(target)));

        public static bool PointerUp(GameObject target) => target != null && Execute<IPointerUpHandler>(target, h => h.OnPointerUp(Data(target)));

        private static PointerEventData Data(GameObject target) => new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = target } };

        private static bool Execute<T>(GameObject target, Action<T> call)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = Array.FindAll(t.GetComponents<T>(), h => !(h is Behaviour behaviour) || behaviour.isActiveAndEnabled);
                foreach (var handler in handlers)
                {
                    Messages.Guard(() => call(handler));
                }
                if (handlers.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
