/*
 * Handles one unit card in the barracks window. SetUnitType stores the unit's data and redraws the
 * icon and level. CheckAvaliable greys locked units and names the capital building and level that
 * unlock them. A click reports a hire tutorial step, then passes the ID to
 * BarrackWindow.SelectCard.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarrackCard : MonoBehaviour
{
    public RectTransform thisRect;
    public Image HeroIcon;
    public int ID;
    public int UnitType;
    public int conditionID;
    public int Level;
    public Text LevelLabel;
    public Text UnlockText;
    public Animator anim;

    public void SetUnitType(int type, int id, int conditionID, int UnitLevel)
    {
        UnitType = type;
        ID = id;
        this.conditionID = conditionID;
        Level = UnitLevel;
        // Redraws immediately, so callers do not need to call UpdateInfo afterwards.
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        HeroIcon.sprite = Storage.Instance.getUnitIco(ID, true);
        HeroIcon.SetNativeSize();
        LevelLabel.text = string.Empty + Level;
    }

    public void PressCard()
    {
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.HIRE, 3, AdditionalTutor.CHECK_TYPE.ACTION);
        BarrackWindow.Instance.SelectCard(ID);
    }

    public void PlayAnim()
    {
        anim.Play("Hire", -1, 0f);
    }

    public void CheckAvaliable()
    {
        bool opened = BalanceController.Instance.IsUnitOpened(ID);
        if (opened)
        {
            HeroIcon.material = null;
            GetComponent<Image>().material = null;
            // Opened units show normal materials and no unlock text.
            UnlockText.gameObject.SetActive(false);
        }
        else
        {
            HeroIcon.material = Interface.Instance.GreyMaterial;
            GetComponent<Image>().material = Interface.Instance.GreyMaterial;
            // Hidden first so the text stays off when the unit has no unlock condition.
            UnlockText.gameObject.SetActive(false);
            UnitInfo unit = BalanceController.Instance.GetUnitInfo(ID);
            int unlockConditionID = unit.unlock_condition_id;
            ConditionInfo condition = BalanceController.Instance.getConditionInfo(unlockConditionID);
            if (condition != null)
            {
                UnlockText.gameObject.SetActive(true);
                int buildingID = condition.CapitalBuildingID;
                CapitalBuildingInfo building = BalanceController.Instance.GetCapitalBuilding(buildingID);
                string buildingName = TextController.Instance.getText(building._Name);
                // Shows the required building name and level on two lines, such as "Stable\nlvl
                // 2".
                UnlockText.text = buildingName + "\nlvl " + condition.CapitalBuildingLevel;
            }
        }
    }
}
