// Stand-in for the Unity engine's UI (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems):
// RectTransform, Text, Image, Button, CanvasGroup, the event system's raycasts by rectangle and
// the pointer handlers that press-and-hold controls get. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>position is the rectangle's centre on the screen, sizeDelta its size.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal bool Contains(Vector2 point)
        {
            Vector3 c = position;
            return Math.Abs(point.x - c.x) <= sizeDelta.x / 2 && Math.Abs(point.y - c.y) <= sizeDelta.y / 2;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            public void Invoke() { foreach (Action a in listeners.ToList()) a(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Dropdown : Selectable { }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public class EventSystem : Behaviour
    {
        static EventSystem last;

        public static EventSystem current
        {
            get
            {
                if (!last) last = Object.FindObjectsOfType(typeof(EventSystem)).Cast<EventSystem>().FirstOrDefault();
                return last;
            }
        }

        /// <summary>Every active UI object whose rectangle holds the point, last drawn first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Unity takes its results from the scene's raycasters and sorts them by depth and
            // sorting order. This stub takes every active object with a Graphic whose rectangle
            // holds the point, ordered only by creation, latest first, with no canvas or
            // raycast-target checks.
            foreach (GameObject g in EngineHost.objects.AsEnumerable().Reverse())
            {
                RectTransform rt = g.transform as RectTransform;
                if (rt != null && !g.destroyed && g.activeInHierarchy && g.GetComponent<UnityEngine.UI.Graphic>() != null && rt.Contains(eventData.position))
                    raycastResults.Add(new RaycastResult { gameObject = g });
            }
        }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    /// <summary>Calls its entries' callbacks for pointer down and up on its object.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public class Entry
        {
            public EventTriggerType eventID;
            public Action<BaseEventData> callback;
        }

        public List<Entry> triggers = new List<Entry>();

        void Fire(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.Where(e => e.eventID == id)) e.callback(data);
        }

        public void OnPointerDown(PointerEventData eventData) { Fire(EventTriggerType.PointerDown, eventData); }
        public void OnPointerUp(PointerEventData eventData) { Fire(EventTriggerType.PointerUp, eventData); }
    }
}
