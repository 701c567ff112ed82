// Stand-in for the Unity engine: UnityEngine.UI, plain holders of their values (no layout, no drawing).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Material mat;

        public Material material
        {
            get => mat ?? (mat = new Material());
            set => mat = value;
        }

        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;

        // Blank sprites have no size of their own, so the rectangle keeps its size.
        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : UIBehaviour
    {
        Image targetImage;

        public bool interactable { get; set; } = true;

        // The scene's button graphic: the Image on the same object.
        public Image image
        {
            // If the object has no Image, this getter adds one. Unity's Selectable.image only
            // returns the target graphic as an Image, which can be null.
            get => targetImage ?? (targetImage = GetComponent<Image>() ?? gameObject.AddComponent<Image>());
            set => targetImage = value;
        }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable, IDragHandler
    {
        float current;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;

        public float value
        {
            get => current;
            set => current = Mathf.Clamp(value, minValue, maxValue);
        }

        /// <summary>
        /// The body is empty, so dragging never changes value; Unity's Slider sets its value from
        /// the pointer while dragging.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }
    }

    public class InputField : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Text textComponent { get; set; }
        public string text { get; set; } = string.Empty;

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public Vector2 normalizedPosition { get; set; }

        public float verticalNormalizedPosition
        {
            get => normalizedPosition.y;
            set => normalizedPosition = new Vector2(normalizedPosition.x, value);
        }

        public void StopMovement() => velocity = Vector2.zero;

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Empty here, so content never moves on a drag; Unity's ScrollRect moves its content while
        /// dragging.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 spacing { get; set; }
    }
}
