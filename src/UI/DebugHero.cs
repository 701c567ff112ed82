/*
 * On each left mouse press, casts a ray from the main camera through the cursor against
 * RaycastPlane's collider alone, up to 100 units, and sends this object's NavMeshAgent to the hit
 * point; clicks off the plane do nothing.
 */
using UnityEngine;

public class DebugHero : MonoBehaviour {

    public GameObject RaycastPlane;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if(Input.GetMouseButtonDown(0))
        {
            Vector3 mousePosition = Input.mousePosition;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePosition);

            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            Collider col = RaycastPlane.GetComponent<Collider>();

            RaycastHit hit = new RaycastHit();
            bool isCollided = col.Raycast(ray, out hit, 100);

            if(isCollided)
            {
                worldPos = hit.point;
                GetComponent<UnityEngine.AI.NavMeshAgent>().SetDestination(worldPos);
            }
        }
	}
}
