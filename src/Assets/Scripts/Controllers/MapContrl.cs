/*
 * Keeps a scrollable map inside fixed bounds and forwards taps on it. Awake derives the bounds
 * from the map image's size. scroll clamps this object's local position into those bounds and
 * stops the ScrollRect's motion whenever it clamps. press raycasts the UI under the pointer and
 * reports each hit tagged Detect to WorldController by object name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapContrl : MonoBehaviour {
	public float maxX;
	public float maxY;
	public Image map;
	public ScrollRect scrol;

	void Awake () {
		// Any inspector value is overwritten here. The half-range is a fifth of the map width and
		// a sixth of its height, so a 2000 by 1200 map gives maxX 400 and maxY 200.
		maxX = map.GetComponent<RectTransform>().rect.width / 5;
		maxY = map.GetComponent<RectTransform>().rect.height / 6;
	}
	/*press for establishment*/
	public void press () {
		var ev = new PointerEventData(EventSystem.current);
		ev.position = Input.mousePosition;
		List<RaycastResult> raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(ev, raycastResults);
		// Every tagged hit is reported, so overlapping Detect objects each trigger pressser once
		// for the same press.
		foreach (RaycastResult tm in raycastResults) {
			if (tm.gameObject.tag == "Detect") {
				WorldController.Instance.pressser (tm.gameObject.name);
			}
		}
	}
	/*This method check current position of MapHolder and return him back, when he will be far from screen in scroll method*/
	public void scroll () {
		if (this.transform.localPosition.x <= -maxX) {
			// Stopping movement before repositioning keeps leftover ScrollRect inertia from
			// carrying the map back out after the clamp.
			scrol.StopMovement ();
			this.transform.localPosition = new Vector3 (-maxX,this.transform.localPosition.y,0);
		}
		if (this.transform.localPosition.x >= maxX) {
			scrol.StopMovement ();
			this.transform.localPosition = new Vector3 (maxX,this.transform.localPosition.y,0);
		}
		if (this.transform.localPosition.y >= maxY) {
			scrol.StopMovement ();
			this.transform.localPosition = new Vector3 (this.transform.localPosition.x ,maxY,0);
		}
		if (this.transform.localPosition.y <= -maxY) {
			scrol.StopMovement ();
			this.transform.localPosition = new Vector3 (this.transform.localPosition.x ,-maxY,0);
		}
	}
}
