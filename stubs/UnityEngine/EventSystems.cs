// Stand-in for the Unity engine: UnityEngine.EventSystems (the UI objects under the pointer; no input of its own).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem last;

        public EventSystem()
        {
            last = this;
        }

        // The scene's event system: the last one made that is still there, else any other.
        public static EventSystem current
        {
            get
            {
                if (last == null)
                    last = FindObjectOfType<EventSystem>();
                return last;
            }
            set => last = value;
        }

        public GameObject currentSelectedGameObject { get; set; }

        // The UI objects under the pointer, top-most first: each active, enabled graphic (image, text) whose rectangle holds
        // the position. A UI object's world x and y are screen pixels (an overlay canvas); what comes later in the
        // hierarchy is drawn over what comes before.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.transform.parent == null)
                    Hits(go.transform, eventData.position, raycastResults);
            raycastResults.Reverse();
        }

        static void Hits(Transform t, Vector2 point, List<RaycastResult> hits)
        {
            if (!t.gameObject.activeSelf || t.gameObject.destroyed)
                return;
            Graphic graphic = t.GetComponent<Graphic>();
            Vector3 size = Vector3.Scale(((RectTransform)t).sizeDelta, t.lossyScale);
            if (graphic != null && graphic.enabled && System.Math.Abs(point.x - t.position.x) <= size.x / 2f && System.Math.Abs(point.y - t.position.y) <= size.y / 2f)
                hits.Add(new RaycastResult { gameObject = t.gameObject });
            foreach (Transform child in t.children.ToArray())
                Hits(child, point, hits);
        }
    }
}
