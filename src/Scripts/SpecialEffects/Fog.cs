/*
 * Sizes the fog. Initialize takes the renderer's material, enables the parent container, scales it
 * to the truncated map width and height times Scale, and centres it at the origin.
 */
using UnityEngine;

public class Fog : MonoBehaviour {

    Material FogMaterial;
    MeshRenderer Renderer;

    Transform Container;

    public float Scale;

	void Start ()
    {
        
	}

    public void Initialize(float MapWidth,float MapHeight)
    {
        Renderer = GetComponent<MeshRenderer>();
        FogMaterial = Renderer.material;
        Container = transform.parent;
        Container.gameObject.SetActive(true);
        // The casts drop fractions, e.g. width 20.7 with Scale 0.5 gives 10; y is flattened to 0.
        Container.transform.localScale = new Vector3((int)MapWidth * Scale, 0f, (int)MapHeight * Scale);

        Container.transform.position = Vector3.zero;
    }
}
