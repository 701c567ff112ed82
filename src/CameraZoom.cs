/*
 * Handles keyboard input each frame on a camera object: S starts the battle, keypad plus and minus
 * zoom by changing field of view, R reloads the "main" scene, and P toggles pause.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour
{
    private Camera cam;
    public int ScrollAmount;
    bool Switch = false;

    // Use this for initialization
    void Start()
    {
        cam = GetComponent<Camera>();
    }
    private void Update()
    {
            
       if(Input.GetKeyDown(KeyCode.S)) //Start Game 
        {
            BattleController.Instance.StartBattle();
        }

        if (Input.GetKeyDown(KeyCode.KeypadPlus)) //PC Zoom In
        {
            cam.fieldOfView -= ScrollAmount;
        }
        if (Input.GetKeyDown(KeyCode.KeypadMinus)) //PC Zoom Out
        {
            cam.fieldOfView += ScrollAmount;
        }
        
        // Clamping happens after either key, so a field of view of 8 zoomed in by 5 becomes 3,
        // which is raised to 5.
        cam.fieldOfView = Mathf.Clamp(cam.fieldOfView, 5F, 105F);


        if (Input.GetKeyDown(KeyCode.R))
        {
            Application.LoadLevel("main");
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            // Switch records pause state. Update still runs at time scale 0, so P can unpause.
            if (!Switch){
                Time.timeScale = 0;
                Switch = true;
            }
            else{
                Time.timeScale = 1;
                Switch = false;
            }

        }
    }
}
