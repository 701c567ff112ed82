/*
 * Places and scales a fog mesh. The mesh is hidden in Awake and drawn on the UI sorting layer at
 * order 1.
 */
using UnityEngine;

public class FogModel : MonoBehaviour {

    public GameObject FogObject;

    void Awake()
    {
        FogObject.SetActive(false);
    }
    void Start()
    {
        FogObject.GetComponent<MeshRenderer>().sortingLayerName = "UI";
        FogObject.GetComponent<MeshRenderer>().sortingOrder = 1;
    }

    void Update()
    {
	
    }
    public void SetPos(float x, float y, float z)
    {
        transform.position = new Vector3(x, y, z);
    }
    public void SetSize(float x, float z)
    {
        // The y scale stays 1. The fog becomes visible here, once its x/z size is set.
        transform.localScale = new Vector3(x, 1, z);
        FogObject.SetActive(true);
    }
}
