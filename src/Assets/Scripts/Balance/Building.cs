/*
 * Shows one city on the map as locked, open or captured, using two circle sprites, from that
 * city's balance data. SetCity looks up the balance record and starts the building as not
 * available. UpdateBuilding then works out the status from the capture count and the condition
 * city. SetStatus sets the circles' visibility, rotation and colors. SetLayer and OnPress handle
 * draw order and taps.
 */
using UnityEngine;

public class Building : MapObject
{
    private CityBalance CurrentCity;
    public CityCircle Circle1, Circle2;

    public int StaticCityID;
    public int DynamicCityID;

    public int BuildingType;
    public BuildingStatus CurrentStatus;


    public SpriteRenderer CityImage;

    public void SetCity(int CityID, int CityType)
    {
        // If the lookup returns null, the IDs and type keep their old values, but the status is
        // still reset to NotAvaliable.
        CurrentCity = BalanceController.Instance.GetCityBalance(CityID);
        if (CurrentCity != null)
        {
            DynamicCityID = CurrentCity.DynamicID;
            StaticCityID = CurrentCity.ID;

            BuildingType = CityType;
            CurrentCity.setType(CityType);
        }
        SetStatus(BuildingStatus.NotAvaliable);
    }

	public void UpdateBuilding ()
	{
		if (CurrentCity != null) {
			
			// A capture count of 1 or more takes priority over any condition, and the ID is added
			// to CapturedCities on every call that finds the city captured.
			if (CurrentCity.Captured >= 1) {
				MapController.Instance.CapturedCities.Add (CurrentCity.ID);
				SetStatus (BuildingStatus.Captured);
			} else if (CurrentCity.ConditionCityID > 0) {
				CityBalance CityCaptured = BalanceController.Instance.GetCityBalance (CurrentCity.ConditionCityID);
				if (CityCaptured.Captured > 0) {
				    SetStatus (BuildingStatus.Avaliable);
			    
				} else {
                    SetStatus(BuildingStatus.NotAvaliable);
                }
			} else {
                SetStatus(BuildingStatus.Avaliable);
            }
		}
	}

    public BuildingStatus getStatus()
    {
        return CurrentStatus;
    }

    public void SetStatus(BuildingStatus status)
    {
        CurrentStatus = status;
        // Circle2 must be assigned whenever Circle1 is, because only Circle1 is checked.
        if (Circle1 != null)
        {
            if (status == BuildingStatus.NotAvaliable)
            {
                Circle1.gameObject.SetActive(false);
                Circle2.gameObject.SetActive(false);
            }
            else
            {
                Circle1.gameObject.SetActive(true);
                Circle2.gameObject.SetActive(true);
                // Available circles rotate and use the available colors; captured circles stay
                // still and use the captured colors.
                if (status == BuildingStatus.Avaliable)
                {
                    Circle1.SetRotation(true);
                    Circle1.setColor(MapController.Instance.AvaliableColor);
                    Circle2.SetRotation(true);
                    Circle2.setColor(MapController.Instance.AvaliableColor2);
                }
                else if (status == BuildingStatus.Captured)
                {
                    Circle1.SetRotation(false);
                    Circle1.setColor(MapController.Instance.CapturedColor);
                    Circle2.SetRotation(false);
                    Circle2.setColor(MapController.Instance.CapturedColor2);
                }
            }
        }
    }

    public void SetLayer(int layer)
    {
        if (CityImage != null)
        {
            CityImage.sortingOrder = layer;
        }
        if (Circle1 != null)
        {
            // For layer 10, the image sorts at 10 and both circles at 9, so they draw behind it.
            Circle1.GetComponent<SpriteRenderer>().sortingOrder = layer-1;
        }
        if (Circle2 != null)
        {
            Circle2.GetComponent<SpriteRenderer>().sortingOrder = layer-1;
        }
    }

	private void UpdateInfo()
	{
	}

    /// <summary>
    /// SetCity must have found a city first, because CurrentCity is used here without a null check.
    /// </summary>
    public override void OnPress()
    {
		LogController.Log ("Press City:" + CurrentCity.ID, LogController.LogType.Info);
        MainController.Instance.CurrentCity = CurrentCity;
        MapController.Instance.PressCity(CurrentCity.ID);
		int rewID = CurrentCity.CaptureRewardID;
        RewardInfo reward =  BalanceController.Instance.getRewardInfo (rewID);
    }
}
