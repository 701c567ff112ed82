/*
 * Switches among three clan panels by edit mode, showing one and hiding the other two, and stores
 * the mode for GetEditMode.
 */
using UnityEngine;

public class ClanAdminButtons : MonoBehaviour
{
	public GameObject SimplePanel;
	public GameObject AdminPanel;
	public GameObject ElderPanel;
	private EditMode CurrentMode;

	void Start ()
	{
	
	}

	public EditMode GetEditMode()
	{
		return CurrentMode;
	}

	public void SetMode(EditMode mode)
	{
		CurrentMode = mode;
		// mode == 0 compares with the enum's zero value. A mode matching none of the branches is
		// still stored but leaves the panels as they were.
		if (mode == 0)
		{
			SimplePanel.SetActive(true);
			AdminPanel.SetActive(false);
			ElderPanel.SetActive(false);
		}
		else if (mode == EditMode.Admin)
		{
			SimplePanel.SetActive(false);
			AdminPanel.SetActive(true);
			ElderPanel.SetActive(false);
		}
		else if (mode == EditMode.Elder)
		{
			SimplePanel.SetActive(false);
			AdminPanel.SetActive(false);
			ElderPanel.SetActive(true);
		}
	}
}
