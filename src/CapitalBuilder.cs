/*
 * Holds the runtime state of one capital builder: whether it is bought, whether it is idle, the
 * building it works on and when that work ends. Static price and working-time data are fetched by
 * ID from StaticData on every access.
 */
using UnityEngine;

public class CapitalBuilder
{
    private bool isFreeBuilder;
    private bool isActive;
    private int workTime;

    public CapitalBuilder(bool isActive, int builderID, bool isFakeBuidler = false)
    {
        IsBuilderActive = isActive;
        ID = builderID;
        IsFakeBuilder = isFakeBuidler;
    }

    public bool IsFreeBuilder
    {
        get
        {
            return isFreeBuilder;
        }

        set
        {
            isFreeBuilder = value;
        }
    }
    public bool IsBuilderActive
    {
        get
        {
            return isActive;
        }

        set
        {
            // Activating a builder also marks it free, and deactivating it clears both flags.
            isActive = isFreeBuilder = value;
        }
    }


    public bool IsFakeBuilder
    { get; private set; }
    public int WorkTime
    {
        get
        {
            // The stored value is the upgrade end time; the getter returns the time left against
            // the server clock.
            return workTime - TimeController.ServerTime;
        }
        private set
        {
            workTime = value;
        }
    }
    public string BuildingName
    { get; private set; }
    public int ID 
    { get; private set; }
    public int BuyTime
    { get; set; }

    public bool IsUnlimitedBuilder
    {
        get { return this.ID == StaticData.Instance.Get.UnlimitedBuilderId; }
    }
    public string BuilderBuyTime
    {
        get
        {
            if (IsUnlimitedBuilder)
                return TextController.Instance.getText("Label_Unlimited");

            var timeSpan = Interface.GetTimeSpan(BuyTime + StaticBuilderData.working_time);
            // Days round up only past twelve hours: 3 days 13 hours shows 4, while 3 days 12 hours
            // shows 3.
            var time = timeSpan.Days + (timeSpan.Hours>12 ? 1 : 0);
            return MutableString.Start.Add(time).Add(" ").Add(TextController.Instance.getText("L_Day")).Build();
        }
    }

    public StaticClasses.CapitalBuilder StaticBuilderData
    {
        get { return StaticData.Instance.Get.GetCapitalBuilder(this.ID); }
    }

    public void SetWorkStatus(CapitalBuilding capitalBuilding)
    {
        // A null building marks the builder free and leaves the last work time and building name
        // in place.
        IsFreeBuilder = capitalBuilding == null;
        if (capitalBuilding != null)
        {
            WorkTime = capitalBuilding.UpgradeTime;
            var building = BalanceController.Instance.GetCapitalBuilding(capitalBuilding.BuildingID);
            BuildingName = building._Name;
        }
    }
}
