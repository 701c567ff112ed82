/*
 * Lets the user drag a UI object with the mouse within a box a quarter of its own rect size on
 * each side of its local origin. OnBeginDrag records the offset between the object and the
 * cursor's world point at the object's depth. OnDrag either places the object at the cursor plus
 * that offset or, when it is out of bounds, nudges it back by one unit on one axis.
 * DraggedInstance holds the dragged object until OnEndDrag.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static GameObject DraggedInstance;
    public float fixedVertical = 0;
    public float fixedHorizontal = 0;

    private Vector3 _startPosition;
    private Vector3 _offsetToMouse;
    private float _zDistanceToCamera;

    void Awake()
    {
        // For example, a 2000 × 1200 rect gives limits of ±500 horizontally and ±300 vertically in
        // local units.
        fixedHorizontal = gameObject.GetComponent<RectTransform>().rect.width / 4;
        fixedVertical = gameObject.GetComponent<RectTransform>().rect.height / 4;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // With non-negative limits this fails only when x is below -fixedHorizontal and y is below
        // -fixedVertical; then no offset is recorded and the object steps by -1 on both axes.
        if (transform.localPosition.x >= fixedHorizontal || transform.localPosition.y >= fixedVertical ||
                transform.localPosition.x >= -fixedHorizontal || transform.localPosition.y >= -fixedVertical)
        {

            DraggedInstance = gameObject;
            _startPosition = transform.position;
            _zDistanceToCamera = Mathf.Abs(_startPosition.z - Camera.main.transform.position.z);
            // The offset keeps the grabbed point under the cursor instead of snapping the object's
            // pivot to it.
            _offsetToMouse = _startPosition - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera));
        }
        else
        {
            // back in bounds
            transform.localPosition = new Vector3(transform.localPosition.x - 1, transform.localPosition.y - 1, 0);
        }
        
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only one axis is corrected per event, x before y, and the cursor is ignored until the
        // object is back inside; each correction also sets local z to 0.
        if (transform.localPosition.x > fixedHorizontal)
        {
            transform.localPosition = new Vector3(transform.localPosition.x - 1, transform.localPosition.y, 0);
        }
        else if (transform.localPosition.x < -fixedHorizontal)
        {
            transform.localPosition = new Vector3(transform.localPosition.x + 1, transform.localPosition.y, 0);
        }
        else if (transform.localPosition.y > fixedVertical)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 1, 0);
        }
        else if (transform.localPosition.y < -fixedVertical)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 1, 0);
        }
        else
        {
            LogController.Log(transform.position, LogController.LogType.Info);
            // A drag with more than one touch does not move the object.
            if (Input.touchCount > 1) return;

            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,
            _zDistanceToCamera)) + _offsetToMouse;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
       
        DraggedInstance = null;
        // Clearing the offset means a later drag must set it again in OnBeginDrag.
        _offsetToMouse = Vector3.zero;
    }
}
