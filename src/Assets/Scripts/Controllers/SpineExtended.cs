/*
 * Prepares a SkeletonAnimation on the same object, in the editor as well because of
 * ExecuteInEditMode. In Normal mode, Start resets the animation's atlas offset to zero and its
 * scale to one before initialising it; BigAtlas keeps the configured values. With debug on, Update
 * logs visibility, atlas position and scale every frame.
 */
using UnityEngine;
using Spine;

[ExecuteInEditMode]
public class SpineExtended : MonoBehaviour 
{
    public SpineMode CurrentMode;
    public enum SpineMode {Normal,BigAtlas}

    private SkeletonAnimation ThisAnimation;


    public bool debug = false;

    void Awake()
    {
        // Cached here because Start and Update both use it; the component must sit on the same
        // GameObject.
        ThisAnimation = base.GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        if (CurrentMode == SpineMode.Normal)
        {
            ThisAnimation.AtlasPosX = 0;
            ThisAnimation.AtlasPosY = 0;
            ThisAnimation.ScaleX = 1;
            ThisAnimation.ScaleY = 1;
        }
        
        // Initialising after the mode settings makes the skeleton use them.
        ThisAnimation.Initialize(true);
    }

    void OnEnable()
    {        
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (this.debug)
        {
            LogController.Log("IsVisible : " + this.GetComponent<MeshRenderer>().isVisible, LogController.LogType.Warning);
            LogController.Log("AtlasX : " + ThisAnimation.AtlasPosX, LogController.LogType.Warning);
            LogController.Log("AtlasY : " + ThisAnimation.AtlasPosY, LogController.LogType.Warning);
            LogController.Log("ScaleX : " + ThisAnimation.ScaleX, LogController.LogType.Warning);
            LogController.Log("ScaleY : " + ThisAnimation.ScaleY, LogController.LogType.Warning);
        }

    }
}
