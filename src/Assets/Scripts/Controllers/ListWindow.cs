/*
 * Routes a press in a clan list. It raycasts the UI under the mouse, prefers an object tagged
 * "Finish" over a ClanListElement, and triggers that object's list entry or Button. It also moves
 * one shared ClanViewButton onto a chosen row and hides it when the list scrolls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ListWindow : MonoBehaviour {
    public ClanListPropetries ClanViewButton;

    // Use this for initialization
    private void Start() {
    }

    // Update is called once per frame
    private void Update() {
    }

    public void HideButtons() {
        ClanViewButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// ListIndex is not read. The button is reparented first so that anchoredPosition is set in the
    /// new parent's space. The scale is reset to one because SetParent keeps the world scale by
    /// default.
    /// </summary>
    public void SetViewClanButtonPosition(Transform parent, Vector2 ancPos, int ListIndex, ClanInfo info) {
        LogController.Log(info);
        ClanViewButton.SetViewProperties(info);
        ClanViewButton.transform.SetParent(parent);
        ClanViewButton.transform.localScale = Vector3.one;
        ClanViewButton.thisRect.anchoredPosition = ancPos;
        ClanViewButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// An object that is tagged "Finish" and also has a ClanListElement gets both its ButtonPress
    /// and its Button onClick.
    /// </summary>
    public void OnPress() {
        GameObject selectedObj = GetSelectedObject();
        if (selectedObj != null) {
            if (selectedObj.GetComponent<ClanListElement>()) {
                selectedObj.GetComponent<ClanListElement>().ButtonPress();
            }
            if (selectedObj.tag == "Finish") {
                selectedObj.GetComponent<Button>().onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// The direction is ignored; any scroll hides the view button, because its position belongs to
    /// one row.
    /// </summary>
    public void OnScroll(Vector2 dir) {
        HideButtons();
    }

    /// <summary>
    /// Two passes let a "Finish" hit win even when a ClanListElement lies in front of it in raycast
    /// order. Returns null when the pointer hits neither.
    /// </summary>
    private GameObject GetSelectedObject() {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, raycastResults);
        foreach (var res in raycastResults) {
            if (res.gameObject.tag == "Finish") {
                return res.gameObject;
            }
        }
        foreach (var res in raycastResults) {
            if (res.gameObject.GetComponent<ClanListElement>()) {
                return res.gameObject;
            }
        }
        return null;
    }
}
