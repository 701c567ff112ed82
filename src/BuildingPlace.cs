/*
 * Shows a capital building plot as available or locked, and calls ShowBuilding on the parent
 * building when an available plot is clicked. UpdateInfo reads the parent CapitalBuildingObject's
 * ID and checks the level-1 build condition, which requires another building at a minimum level.
 * For non-unique buildings it also compares the current count with the building limit, then asks
 * CapitalController.CanBuild. UpdateInfo reruns on every capital update and language change event;
 * Start subscribes and OnDestroy unsubscribes. BuildAvailableGround switches the texts, sprite
 * renderer and collider together, so a locked plot also stops receiving clicks.
 */
using System;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class BuildingPlace : MonoBehaviour
{
    public TextMeshPro AvaliableTitle;
    public TextMeshPro AvaliableStatus;
    public TextMeshPro ClosedTitle;
    public TextMeshPro ClosedStatus;

    CapitalBuildingObject ThisBuilding;
    SpriteRenderer ThisRenderer;

    void Awake()
    {
        this.ThisRenderer = this.GetComponent<SpriteRenderer>();
        this.ThisBuilding = this.GetComponentInParent<CapitalBuildingObject>();
    }

    void Start()
    {
        ServerController.OnCapitalUpdate += UpdateInfo;
        ServerController.OnLanguageChange += UpdateInfo;
        UpdateInfo();
    }

    void OnDestroy()
    {
        ServerController.OnCapitalUpdate -= UpdateInfo;
        ServerController.OnLanguageChange -= UpdateInfo;
    }


    public void UpdateInfo()
    {
        int buildindID = this.ThisBuilding.ID;
		CapitalBuildingInfo building =BalanceController.Instance.GetCapitalBuilding (buildindID);
		if (building == null)
			return;

		AvaliableTitle.text = TextController.Instance.getText (building._Name, AvaliableTitle,TextController.Instance.NotoSans_Bold);
		ClosedTitle.text = TextController.Instance.getText (building._Name, ClosedTitle,TextController.Instance.NotoSans_Bold);
        CapitalBuildingLevel CapitalBuildingLvlInfo = building.GetLevelInfo(1);
        // Only the first build condition of level 1 is checked.
        ConditionInfo condition = BalanceController.Instance.getConditionInfo(CapitalBuildingLvlInfo.BuildConditionID[0]);
        int conditionLvl = condition.CapitalBuildingLevel;
        CapitalBuilding requestBuilding = CapitalController.Instance.GetBuilding(condition.CapitalBuildingID);

        // The level requirement counts as met only if the required building exists at or above
        // that level. For example, needing level 3 with the building at level 2 leaves it unmet.
        bool ignoreLvlCond = requestBuilding != null && requestBuilding.Level >= conditionLvl;

        CapitalBuildingInfo info = BalanceController.Instance.GetCapitalBuilding(buildindID);

        bool isLeabitaionLimitActive = false;
        int builingCount = 0;
        if (!CapitalController.Instance.IsUniqueBuilding(buildindID))
        {
            builingCount = CapitalController.Instance.GetBuildingCount(buildindID);

            int curBuildLimit = info.GetCurrentBuildingLimit();

            // Reaching the limit overrides a met level requirement and switches the message to a
            // city hall level taken from GetCityHallCondition for the current count.
            if (builingCount >= curBuildLimit)
            {
                ignoreLvlCond = false;
                isLeabitaionLimitActive = true;
            }
        }


        if (!ignoreLvlCond || CapitalController.Instance.CanBuild(this.ThisBuilding.ID, this.ThisBuilding.PlaceID) == false) {
			
			CapitalBuildingInfo requeredBuilding = BalanceController.Instance.GetCapitalBuilding (!isLeabitaionLimitActive ? condition.CapitalBuildingID : (int)CapBuiling.CityHall);
            int conditionLvlMod = (int)conditionLvl;

            if (!isLeabitaionLimitActive)
            {
                requeredBuilding = BalanceController.Instance.GetCapitalBuilding(condition.CapitalBuildingID);
            }
            else
            {
                requeredBuilding = BalanceController.Instance.GetCapitalBuilding((int)CapBuiling.CityHall);
                conditionLvlMod = info.GetCityHallCondition(builingCount);
            }
            string text = string.Empty;

            // Arabic text uses reversed word order, with the level digits passed through
            // TextController.Reverse. Other languages read: need label, building name, level
            // label, number.
            if (MainController.CurrentLanguage != (int) LanguageType.Arabic)
            {
                text = MutableString.Start.Add(TextController.Instance.getText("Label_Need")).Add(" ").Add(TextController.Instance.getText(requeredBuilding._Name)).Add(" ").Add(TextController.Instance.getText("Label_lvl")).Add(" ").Add(conditionLvlMod.ToString()).Build();
            }
            else
            {
                    text = MutableString.Start.Add(TextController.Instance.getText(requeredBuilding._Name)).Add(" ").Add(TextController.Reverse((conditionLvlMod).ToString())).Add(" ").Add(TextController.Instance.getText("Label_lvl")).Add(" ").Add(TextController.Instance.getText("Label_Need")).Build();
            }
            
            ClosedStatus.text = TextController.Instance.getText(text, ClosedStatus,TextController.Instance.NotoSans_Bold,true);
            // This deactivates all four texts and disables the renderer and collider, so a locked
            // plot is neither drawn by its renderer nor clickable.
            BuildAvailableGround(false);
			ThisRenderer.sprite = Interface.Instance.CapitalClosed;
		} else {
			AvaliableStatus.text = TextController.Instance.getText("Label_Available", AvaliableStatus,TextController.Instance.NotoSans_Bold);
            BuildAvailableGround(true);

            ThisRenderer.sprite = Interface.Instance.CapitalAvaliable;

		}       

    }

    void BuildAvailableGround(bool isAvailable)
    {
        AvaliableStatus.gameObject.SetActive(isAvailable);
        AvaliableTitle.gameObject.SetActive(isAvailable);
        // The closed texts are deactivated in both states; only the available pair follows
        // isAvailable.
        ClosedStatus.gameObject.SetActive(false);
        ClosedTitle.gameObject.SetActive(false);
        if (isAvailable)
        {
            ThisRenderer.sprite = Interface.Instance.CapitalAvaliable;
        }
        

        ThisRenderer.enabled = isAvailable;
        gameObject.GetComponent<BoxCollider2D>().enabled = isAvailable;
    }


    void OnMouseUp()
    {

        // A click is handled only while the event system's selected object is on the UI layer, and
        // never during the main tutorial.
        if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.layer == (int)Layers.UI)
        {
            if (TutorialEngine.InProgress) return;
            AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_CAPITAL, (int)AdditionalTutor.BUILD_CAPITAL.BUILD_CAPITAL_1, AdditionalTutor.CHECK_TYPE.ACTION);
            
            // Building needs a resolved parent, CanBuild returning true, fewer than two touches,
            // no map scroll and no open build buttons.
            if (ThisBuilding != null && CapitalController.Instance.CanBuild(this.ThisBuilding.ID, this.ThisBuilding.PlaceID) && Input.touchCount < 2 && !CapitalMap.Instance.IsScrolled() && !CapitalMap.OpenBuildButtons)
            {
                ThisBuilding.ShowBuilding();
            }
        }

    }

}
