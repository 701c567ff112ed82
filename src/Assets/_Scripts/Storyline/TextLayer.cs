/*
 * Applies the configured sorting layer and order to this object's MeshRenderer on Awake, in edit
 * mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextLayer : MonoBehaviour
{
    public string LayerName;
    public int OrderNumber;

    void Awake()
    {
        MeshRenderer Text = GetComponent<MeshRenderer>();
        Text.sortingLayerName = LayerName;
        Text.sortingOrder = OrderNumber;
    }

    void Update()
    {

    }
}
