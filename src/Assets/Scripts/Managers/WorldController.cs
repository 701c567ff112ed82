/*
 * Turns presses on town buildings into windows opened through the Interface singleton. Each Press
 * method logs the building name as Info through LogController, then asks Interface.Instance to
 * open that building's window. pressser instead picks the window from a building string and logs
 * nothing. Instance is set in Awake, so code reaching it before then gets null.
 */
using UnityEngine;

public class WorldController : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// Set from Awake; if several instances wake, the last one to wake replaces it.
	/// </summary>
	public static WorldController Instance;

	#endregion




	#region Methods

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Returns 10 on every call; no field backs it.
	/// </summary>
	public int CapitalID
	{
		get
		{
			return 10;
		}
	}

	public void PressTownhall()
	{
		LogController.Log("Townhall", LogController.LogType.Info);
		Interface.Instance.OpenTownHallWindow();
	}

	public void PressAlchemist()
	{
		LogController.Log("Alchemist", LogController.LogType.Info);
		Interface.Instance.OpenAlchemistWindow();
	}
	/// <summary>
	/// Tests the string against each name with separate ifs, so an unmatched string opens nothing;
	/// both BuildingTreasury and BuildingTreasuryTemp open the treasury window.
	/// </summary>
	public void pressser(string post)
    {
		if (post == "BuildingArtillery")
			Interface.Instance.OpenArtilleryWindow();
		// Opens the Sworders window, whereas PressBaracks opens the Barack window.
		if (post == "BuildingBarack")
			Interface.Instance.OpenSwordersWindow();
		if (post == "BuildingAcademy")
			Interface.Instance.OpenAcademiaWindow();
		if (post == "BuildingIpodrom")
			Interface.Instance.OpenIpodromWindow();
		if (post == "BuildingEmbassy")
			Interface.Instance.OpenEmbassyWindow();
		if (post == "BuildingTreasury")
			Interface.Instance.OpenTreasuryWindow();
		if (post == "BuildingArchery")
			Interface.Instance.OpenArcheryWindow();
		if (post == "BuildingTreasuryTemp")
			Interface.Instance.OpenTreasuryWindow();
		if (post == "BuildingAlchemist")
			Interface.Instance.OpenAlchemistWindow();
		if (post == "BuildingTownHall")
			Interface.Instance.OpenTownHallWindow();
		if (post == "BuildingCity")
			Interface.Instance.OpenBuildCityWindow();

	}
	public void PressBaracks()
	{
		LogController.Log("Baracks", LogController.LogType.Info);
		Interface.Instance.OpenBarackWindow();
	}

	public void PressEmbassy()
	{
		LogController.Log("Embassy", LogController.LogType.Info);
		Interface.Instance.OpenEmbassyWindow();
	}

	public void PressIpodrom()
	{
		LogController.Log("Ipodrom", LogController.LogType.Info);
		Interface.Instance.OpenIpodromWindow();
	}

	public void PressAcademia()
	{
		LogController.Log("Academia", LogController.LogType.Info);
		Interface.Instance.OpenAcademiaWindow();
	}

	public void PressArchery()
	{
		LogController.Log("Archery", LogController.LogType.Info);
		Interface.Instance.OpenArcheryWindow();
	}

	public void PressArtillery()
	{
		LogController.Log("Artillery", LogController.LogType.Info);
		Interface.Instance.OpenArtilleryWindow();
	}

	public void PressTreasury()
	{
		LogController.Log("Treasury", LogController.LogType.Info);
		Interface.Instance.OpenTreasuryWindow();
	}

	/// <summary>
	/// Opens the same window as pressser with BuildingCity, but logs first.
	/// </summary>
	public void PressBuildCity()
	{
		LogController.Log("BuildCity", LogController.LogType.Info);
		Interface.Instance.OpenBuildCityWindow();
	}

	#endregion
}
