/*
 * Builds one card in the town hall list for a single capital building, identified by buildID and
 * placeID. UpdateInfo loads the balance data once, then reads the player's building and the town
 * hall level (building id 1). It picks a BuildAvailStatus, fills a CardInfo struct and writes its
 * strings into the labels. It then sets the button text, sprite and enabled state. CompareTo
 * orders cards by that status and then by neededTownHallLevel. Both values are only set by
 * UpdateInfo, so it has to run before cards are sorted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TownHallBuilding : MonoBehaviour, IComparable
{
    public int buildID;

    [SerializeField] private Text buildName;
    [SerializeField] private Text buildDescr;
    [SerializeField] private Image buildIco;
    [SerializeField] private Text buildCurLevel;
    [SerializeField] private Text buildAvailLevel;
    [SerializeField] private Text buildCost;
    [SerializeField] private Text buildBuildTime;
    [SerializeField] private Text buildCP;
    [SerializeField] private Button openButton;

    private CapitalBuildingInfo balanceBuild;

    /// <summary>
    /// The numeric values set the sort order in CompareTo: UPGRADEAVAIL cards come first and
    /// BUILDANOTHER cards come last.
    /// </summary>
    public enum BuildAvailStatus
    {
        UPGRADEAVAIL = 0,
        BUILD = 1,
        BUILDTOWNHALL = 2,
        BUILDANOTHER = 3
    }

    /// <summary>
    /// Passed to CapitalController together with buildID, so one building type can have a separate
    /// card for each place.
    /// </summary>
    public int placeID = -1;
    public BuildAvailStatus curBuildAvailableStatus = BuildAvailStatus.BUILD;

    /// <summary>
    ///     Auto sort index for order cards
    /// </summary>
    public int neededTownHallLevel;

    /// <summary>
    /// Name, description and icon do not change between refreshes, so the null check limits the
    /// lookups to the first UpdateInfo call.
    /// </summary>
    private void InitCard()
    {
        if (balanceBuild == null) //assign only once
        {
            balanceBuild = BalanceController.Instance.GetCapitalBuilding(buildID);
            buildName.text = TextController.Instance.getText(balanceBuild._Name);
            buildDescr.text = TextController.Instance.getText(balanceBuild._Description);
            buildIco.sprite = Storage.Instance.GetCapBuildIco(buildID);
        }
    }

    public void UpdateInfo()
    {
        InitCard();

        // Init sets the counters to zero, so a building with no level data or no positive
        // condition shows 0 for those values.
        var buildCardInfo = new CardInfo();
        buildCardInfo.Init();

        var userBuild = CapitalController.Instance.GetBuilding(buildID, placeID);

        // The highest level allowed by the current town hall level, whether or not the player owns
        // this building.
        var buildAvailLevel = balanceBuild.GetMaxLevelWithTownHall(CapitalController.Instance
            .GetBuilding(1/*city hall build id*/).Level);
        buildCardInfo.AvailLevel = buildAvailLevel;

        // Stays 0 when the building is not built, so the next level looked up is level 1 and the
        // current level yields no CP.
        var curLevel = 0;
        if (userBuild != null)
        {
            var userBuildLevel = userBuild.Level;
            buildCardInfo.CurLevel = userBuildLevel;
            curLevel = userBuildLevel;
        }

        // verify build availability for player and choose card button
        curBuildAvailableStatus = CheckBuildAvailStatus(userBuild);

        if (balanceBuild != null)
        {
            var nextLevelInfo = balanceBuild.GetLevelInfo(curLevel + 1);
            var curLevelInfo = balanceBuild.GetLevelInfo(curLevel);
            // cp
            var curBuildCP = CalcBuildCP(curLevelInfo);
            buildCardInfo.buildCP = curBuildCP;

            // When there is no next level, CalcBuildCP returns 0 and the bonus becomes negative.
            // BuildCPT hides any bonus that is not positive. Example: current 30 and next 45 give
            // "30 +15".
            buildCardInfo.buildCPBonus = CalcBuildCP(nextLevelInfo) - curBuildCP;

            // Only the first five condition ids are checked. The first positive one supplies cost
            // and time and ends the loop. Later conditions are ignored.
            if (nextLevelInfo != null)
                for (var condId = 0; condId < 5; condId++)
                {
                    var condID = nextLevelInfo.BuildConditionID[condId];
                    if (condID > 0)
                    {
                        var conditionInfo = BalanceController.Instance.getConditionInfo(condID);
                        buildCardInfo.buildCost = conditionInfo.Gold;
                        buildCardInfo.buildTime = conditionInfo.Time;
                        break;
                    }
                }
        }

        SetAllFields(buildCardInfo);
        SetButtonState();
    }

    public void OpenCurrent()
    {
        CapitalMap.CurrentBuildingID = buildID;
        CapitalMap.CurrentPlaceID = placeID;

        Interface.Instance.OpenCapitalBuild();
    }

    private void SetAllFields(CardInfo cardInfo)
    {
        buildCurLevel.text = cardInfo.CurLevelT;
        buildAvailLevel.text = cardInfo.AvailLevelT;
        buildCost.text = cardInfo.BuildCostT;
        buildBuildTime.text = cardInfo.BuildTimeT;
        buildCP.text = cardInfo.BuildCPT;
    }

    private void SetButtonState()
    {
        var btnText = string.Empty;
        // Only the two statuses that let the player proceed make the button clickable. The other
        // two show a requirement text on a disabled button.
        var buttonActive =
            curBuildAvailableStatus == BuildAvailStatus.BUILD || curBuildAvailableStatus == BuildAvailStatus.UPGRADEAVAIL;

        // find currect button text
        switch (curBuildAvailableStatus)
        {
            case BuildAvailStatus.UPGRADEAVAIL:
            case BuildAvailStatus.BUILD:
                btnText = TextController.Instance.getText("Label_GO");
                break;

            case BuildAvailStatus.BUILDTOWNHALL:
                btnText = MutableString.Start
                    .Add(TextController.Instance.getText("Label_Build_Request"))
                    .Add(" ")
                    .Add(TextController.Instance.getText("Label_Town_Hall"))
                    .Add(" ")
                    .Add(neededTownHallLevel)
                    .Add(" ")
                    .Add(TextController.Instance.getText("Label_lvl")).Build();
                break;

            // buildID 3 asks for the text key used below; every other building asks for the mill
            // label.
            case BuildAvailStatus.BUILDANOTHER:
                btnText = MutableString.Start
                    .Add(TextController.Instance.getText("Label_Build_Request"))
                    .Add(" ")
                    .Add(TextController.Instance.getText(buildID == 3
                        ? "Building3.Residential area"
                        :
                        "Label_Build_Mill")).Build();
                break;

            default:
                btnText = string.Empty;
                break;
        }

        openButton.transform.GetComponentInChildren<Text>().text = btnText;
        openButton.enabled = buttonActive;
        // The same bool picks the sprite, so an active button and a disabled one look different.
        openButton.GetComponent<Image>().sprite = TownHallWindow.Instance.GetButtonSprite(buttonActive);
    }

    /// <summary>
    /// CP is read from stat 9 of the level. A missing level or a missing stat counts as 0.
    /// </summary>
    private int CalcBuildCP(CapitalBuildingLevel buildLevelInfo)
    {
        if (buildLevelInfo != null)
        {
            var powerStat = buildLevelInfo.GetStat(9);
            if (powerStat != null)
                return powerStat.Value;
        }

        return 0;
    }

    /// <summary>
    /// Sets neededTownHallLevel as a side effect, for the next level if the building exists and for
    /// level 1 if it does not. A failing CanBuild wins over the level check in both branches and
    /// gives BUILDANOTHER. Otherwise the town hall level decides between building or upgrading and
    /// BUILDTOWNHALL.
    /// </summary>
    private BuildAvailStatus CheckBuildAvailStatus(CapitalBuilding curUserBuild)
    {
        var cityHall = CapitalController.Instance.GetBuilding(1); // town hall build id

        if (curUserBuild != null)
        {
            neededTownHallLevel =
                balanceBuild.GetCityHallNeededLevel(curUserBuild.Level + 1); // also means available build level

            if (!CapitalController.Instance.CanBuild(buildID, placeID)) return BuildAvailStatus.BUILDANOTHER;

            return neededTownHallLevel <= cityHall.Level ? BuildAvailStatus.UPGRADEAVAIL : BuildAvailStatus.BUILDTOWNHALL;
        }

        neededTownHallLevel = balanceBuild.GetCityHallNeededLevel(1);

        if (cityHall.Level >= neededTownHallLevel && CapitalController.Instance.CanBuild(buildID, placeID))
            return BuildAvailStatus.BUILD;
        return !CapitalController.Instance.CanBuild(buildID, placeID)
            ? BuildAvailStatus.BUILDANOTHER
            : BuildAvailStatus.BUILDTOWNHALL;
    }

    /// <summary>
    /// Example: BUILD (1) compared with UPGRADEAVAIL (0) gives 1, so the upgrade card sorts first.
    /// Equal statuses put the lower neededTownHallLevel first. Any object that is not a card
    /// throws.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is TownHallBuilding)
        {
            var otherCard = obj as TownHallBuilding;
            var res = curBuildAvailableStatus.CompareTo(otherCard.curBuildAvailableStatus);

            return res != 0 ? res : neededTownHallLevel.CompareTo(otherCard.neededTownHallLevel);
        }

        throw new ArgumentException("Object is not a card");
    }

    #region Nested type: CardInfo

    /// <summary>
    /// Setters write into the fields, and the properties ending in T turn them into display strings
    /// with rich-text color tags.
    /// </summary>
    private struct CardInfo
    {
        private int curLevel;
        private int availLevel;
        public int buildCost;
        public int buildTime;
        public int buildCP;
        public int buildCPBonus;

        public int CurLevel
        {
            set { curLevel = value; }
        }

        public int AvailLevel
        {
            set { availLevel = value; }
        }

        public int BuildCost
        {
            set { buildCost = value; }
        }

        public int BuildTime
        {
            set { buildTime = value; }
        }

        public int BuildCP
        {
            set { buildCP = value; }
        }

        public int BuildCPBonus
        {
            set { buildCPBonus = value; }
        }

        public string CurLevelT
        {
            get
            {
                var txt = curLevel.ToString();

                // A level equal to the available level is shown in red. This includes 0 against 0.
                if (curLevel == availLevel)
                    txt = MutableString.Start.Add("<color=red>").Add(curLevel).Add("</color>").Build();

                return txt;
            }
        }

        public string AvailLevelT => availLevel.ToString();

        public string BuildCostT => buildCost.ToString();

        /// <summary>
        /// The build time is stored in seconds and formatted by MainController.SecondsToTimer.
        /// </summary>
        public string BuildTimeT => MainController.SecondsToTimer(buildTime);

        public string BuildCPT
        {
            get
            {
                var tempString = MutableString.Start;
                tempString.Add(buildCP);

                if (buildCPBonus > 0) tempString.Add(" <color=lime>+").Add(buildCPBonus).Add("</color>");

                return tempString.Build();
            }
        }

        public void Init()
        {
            curLevel = availLevel = buildCost = buildTime = buildCP = 0;
        }
    }

    #endregion
}
