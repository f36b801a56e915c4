// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems, UnityEvent),
// which can't run here: only what src/ and the scenes use. Nothing is drawn; EventSystem delivers a
// touch to the object under it, as Unity's event system would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> calls = new List<Action>();
        public void AddListener(Action call) { calls.Add(call); }
        public void Invoke() { foreach (Action call in calls.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Toggle : Selectable { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>A finger on an active object: press, release, and a tap that also clicks its interactable Button.</summary>
    public static class EventSystem
    {
        public static void pointerDown(GameObject go)
        {
            if (go.activeInHierarchy)
                foreach (IPointerDownHandler h in go.components.OfType<IPointerDownHandler>().ToArray())
                    h.OnPointerDown(new PointerEventData());
        }

        public static void pointerUp(GameObject go)
        {
            if (go.activeInHierarchy)
                foreach (IPointerUpHandler h in go.components.OfType<IPointerUpHandler>().ToArray())
                    h.OnPointerUp(new PointerEventData());
        }

        public static void tap(GameObject go)
        {
            UI.Button button = go.GetComponent<UI.Button>();
            bool clickable = go.activeInHierarchy && button != null && button.interactable;
            pointerDown(go);
            pointerUp(go);
            if (clickable)
                button.onClick.Invoke();
        }
    }
}
