/*
 * TreasurySlot writes five numbers into labels. TreasuryWindow shows the tax state: a progress bar
 * for hours since the last collection, pending gold and production from MainController, and income
 * summaries from captured cities and capital buildings. UpdateTaxInfo is subscribed to
 * ServerController.OnPingTime in Awake. On enable, the window asks the server to calculate tax
 * when any city exists; otherwise it updates the tax info directly. taxCollect relies on the
 * totals that UpdateTaxInfo caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasurySlot : MonoBehaviour
{
    public Text regionsCountLabel;
    public Text cytiesCountLabel;
    public Text populationCountLabel;
    public Text goldIncome;
    public Text crystalIncome;

    public void UpdateSlot(int regions, int cyties, int population, int gold, int crystal)
    {
        regionsCountLabel.text = regions.ToString();
        cytiesCountLabel.text = cyties.ToString();
        populationCountLabel.text = population.ToString();
        goldIncome.text = gold.ToString();
        crystalIncome.text = crystal.ToString();
    }
}

public class TreasuryWindow : MonoBehaviour
{
    public static TreasuryWindow Instance;

    public TreasurySlot capturedSlot;

    public Text lastTaxHours;
    public Image timeBar;
    public Text totalCrystal;
    public Text totalGold;
    public Image CollectButton;

    public Text GoldPerHour;
    public Text CitizensTotal;

    public Text RegionsCount;
    public Text HousesCount;
    public Text CitizensCount;
    public Text HousesIncome;
    public Text WindMillIncome;

    public Text BuildingDesc;

    private int TotalGold;
    private int TotalCrystals;

    public GameObject CoinIcon;
    public GameObject ProdIco;

    [SerializeField] private SoundData soundData;

    private void Awake()
    {
        Instance = this;
        ServerController.OnPingTime += UpdateTaxInfo;
    }

    private void OnEnable()
    {
        if (BalanceController.Instance.GetCityCount() > 0)
            ServerController.Instance.CalculateServerTax();
        else
            UpdateTaxInfo();

        UISound.PlaySoundData(soundData);

        UpdateTreasuryWindow();
    }

    /// <summary>
    /// The bar is 14 units long. The first 24 hours fill 6 units, the next 24 fill 4, the next 24
    /// fill 2, hours 72 to 100 fill 1 and hours 100 to 144 fill 1. Past 144 hours the bar is full.
    /// </summary>
    private void UpdateTaxInfo()
    {
        var timeLeft = TimeController.ServerTime - Player.LastTaxTime;
        var hours = timeLeft / 3600f;

        LogController.Log($"hours:{hours}");

        var width = 0f;

        var fullProgress = 14f;

        // Each branch adds the units of the segments already passed. Example: 30 hours sets val to
        // 6 in the first else, then gives 6 / 24 * 4 + 6 = 7 units, a fill of 0.5.
        var val = 0;

        var floatProgress = 0f;

        if (hours <= 24)
        {
            var step = 6f;
            floatProgress = hours / 24f * step;
        }
        else
        {
            val += 6;
        }

        if (hours > 24 && hours <= 48)
        {
            var step = 4f;
            var hoursInner = hours - 24f;
            floatProgress = hoursInner / 24f * step + val;
        }
        else
        {
            val += 4;
        }

        if (hours > 48 && hours <= 72)
        {
            var step = 2f;
            var hoursInner = hours - 48f;
            floatProgress = hoursInner / 24f * step + val;
        }
        else
        {
            val += 2;
        }

        if (hours > 72 && hours <= 100)
        {
            var step = 1f;
            var hoursInner = hours - 72f;
            floatProgress = hoursInner / 28f * step + val;
        }
        else
        {
            val++;
        }

        if (hours > 100 && hours <= 144)
        {
            var step = 1f;
            var hoursInner = hours - 100f;
            floatProgress = hoursInner / 44f * step + val;
        }
        else
        {
            val++;
        }

        if (hours > 144) floatProgress = fullProgress;

        LogController.Log($"Step progress:{floatProgress}");

        width = floatProgress / fullProgress;
        LogController.Log($"Progress:{width}");
        timeBar.fillAmount = width;


        // The label shows whole hours, truncated, so 30.9 hours reads 30.
        var totalHours = (int) hours;
        lastTaxHours.text = string.Empty + totalHours;
        totalGold.text = MainController.goldTax.ToString();
        totalCrystal.text = MainController.prodTax.ToString();

        // Cached for UpdateCollectButton and taxCollect, which test whether anything is pending.
        TotalGold = MainController.goldTax;
        TotalCrystals = MainController.prodTax;

        UpdateCollectButton();
    }

    /// <summary>
    /// The button is greyed only when both pending gold and crystals are zero or less.
    /// </summary>
    public void UpdateCollectButton()
    {
        if (TotalGold > 0 || TotalCrystals > 0)
            CollectButton.material = null;
        else
            CollectButton.material = Interface.Instance.GreyMaterial;
    }

    private void UpdateTreasuryWindow()
    {
        var capturedCities = UpdateCapturedCities();
        var buildingsState = UpdateHouses();

        UpdateCollectButton();

        var desString = TextController.Instance.getText("Treasury_Des");
        BuildingDesc.text = desString;

        // The totals add captured-city income and citizens to the capital's houses income and
        // citizens.
        var neededGold = capturedCities.GoldPerHour + buildingsState.GoldPerHour;
        GoldPerHour.text = string.Empty + neededGold;

        var citizensCount = capturedCities.Citizens + buildingsState.Citizens;
        CitizensTotal.text = string.Empty + citizensCount;
    }

    /// <summary>
    /// Counts buildings of id 3 and id 17 at 5 each for HousesCount, and id 3 buildings at 100
    /// citizens each. Example: 4 of id 3 and 1 of id 17 show 25 and 400. The returned Citizens is
    /// the 400 figure.
    /// </summary>
    private TaxIncome UpdateHouses()
    {
        var housesCount = CapitalController.Instance.GetBuildingCount(3);
        RegionsCount.text = string.Empty + housesCount;
        var houseCitizensCount = housesCount * 5;

        var castleCount = CapitalController.Instance.GetBuildingCount(17);
        var castleCitizensCount = castleCount * 5;

        HousesCount.text = string.Empty + (houseCitizensCount + castleCitizensCount);
        var regionCitizens = housesCount * 100;

        CitizensCount.text = string.Empty + regionCitizens;

        var income = CapitalController.Instance.GetHousesIncome();
        HousesIncome.text = string.Empty + income;

        var provisionPerHour = CapitalController.Instance.GetWindMillIncome();
        WindMillIncome.text = string.Empty + provisionPerHour;

        return new TaxIncome {GoldPerHour = income, ProvisionPerHour = provisionPerHour, Citizens = regionCitizens};
    }

    /// <summary>
    /// Goes over every city on every island. Each captured city adds its rewards into the two
    /// counters, provision first and gold second, and 500 citizens. The slot's first number is the
    /// player's island ID.
    /// </summary>
    private TaxIncome UpdateCapturedCities()
    {
        var cities = BalanceController.Instance.GlobalIslandList;

        var goldPerHour = 0;

        var provisionPerHour = 0;

        var capturedCities = 0;

        foreach (var region in cities)
        foreach (var city in region.Value.CityList)
        {
            var curCity = BalanceController.Instance.GetCityBalance(city);
            if (curCity.Captured > 0)
            {
                curCity.getRewardAmount(ref provisionPerHour, ref goldPerHour); // order is important !!! 
                capturedCities++;
            }
        }

        var provision = provisionPerHour;
        var income = goldPerHour;

        var citizens = capturedCities * 500;

        var playerIslandID = Player.IslandID;

        capturedSlot.UpdateSlot(playerIslandID, capturedCities, citizens, income, provision);

        return new TaxIncome {GoldPerHour = income, ProvisionPerHour = provisionPerHour, Citizens = citizens};
    }

    public void Close()
    {
        Interface.Instance.CloseTreasuryWindow();
    }

    public void Back()
    {
        Interface.Instance.CloseTreasuryWindow();
    }


    /// <summary>
    /// Does nothing when nothing is pending. Otherwise the time since the last collection must
    /// exceed TAX_MIN_TIME_PAST. Only then does it finish the tutorial step, request collection and
    /// play the gold and production effects. A shorter wait shows a temporary limit message
    /// instead.
    /// </summary>
    public void taxCollect()
    {
        if (TotalGold > 0 || TotalCrystals > 0)
        {
            var time = TimeController.ServerTime - Player.LastTaxTime;
            if (time > BalanceController.TAX_MIN_TIME_PAST)
            {
                AdditionalTutor.Instance.Get.TutorailStep("TAXES", 0, AdditionalTutor.CHECK_TYPE.END);
                ServerController.Instance.CollectTaxes();

                Interface.Instance.CreateGoldEffect(CoinIcon.transform.position);
                Interface.Instance.CreateEffect(ProdIco, Interface.Instance.ProdFinalTarget.transform);
            }
            else
            {
                var mesageWindow = Interface.Instance.GetMessageWindow(WarningWindowState.TEMPORARY);
                mesageWindow.SetText("Tax_Collect_Limit");
                Interface.Instance.ShowMessageWindow(mesageWindow);

                return;
            }
        }
    }
}
