using UnityEngine;
using UnityEngine.UI;

// The league defence editor (battle scene in MapModes.Editor): the unit picked on the unit panel goes to the
// field or into a reinforcement slot; the save button is lit while there are unsaved changes.
public class EditDefenceController : MonoBehaviour
{
    public static EditDefenceController Instance;

    public Canvas Canvas;
    public GameObject SaveButton;
    public Vector3 ForwardDir = Vector3.forward;
    public int SelectedUnitID;

    void Awake()
    {
        Instance = this;
    }

    public void ButtonPressed(int unitID)
    {
        SelectedUnitID = unitID;
    }

    public void DefenceChange()
    {
        if (SaveButton != null)
        {
            SaveButton.GetComponent<Image>().material = null;
        }
    }
}
