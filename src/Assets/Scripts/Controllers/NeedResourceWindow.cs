/*
 * Explains why an action cannot proceed, in one of three modes: a resource shortfall, a required
 * building level, or an unmet condition. Each Set call fills its texts, shows exactly one of the
 * three panels and hides the other two. Only the resource mode can show the Buy button. The
 * resource type from the last SetInfoResources call is kept so Buy can open the matching premium
 * shop tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedResourceWindow : MonoBehaviour
{
    public Text ResourceMainMessage;
    public Text PointsLabel;
    public Text HeadText;
    public Text BuildingName;
    public Text LevelText;
    public ImageSwitcher IconSwitch;
    public GameObject ResourcePanel;
    public GameObject BuildingPanel;
    public GameObject ConditionPanel;
    public GameObject ButtonBuy;

    /// <summary>
    /// Written only by SetInfoResources and read by Buy, so Buy always targets the resource shown
    /// most recently.
    /// </summary>
    private ResourceType curRes;

    private void OnEnable()
    {
        ResetSize();
    }

    public void SetInfoResources(int need_points, ResourceType resource_type, bool CanBeBought)
    {
        string resources = TextController.Instance.getText("msg.resources");
        string Text_NeedPoints = TextController.Instance.getText("msg.resources");

        HeadText.text = resources;
        ResourceMainMessage.text = Text_NeedPoints;
        PointsLabel.text = need_points.ToString();

        curRes = resource_type;

        // Icons are indexed from zero while the resource enum value is offset by one; for example,
        // a type with value 3 selects icon 2.
        int index = (int)(resource_type) - 1;

        IconSwitch.SetActive(index);

        ResourcePanel.SetActive(true);
        BuildingPanel.SetActive(false);
        ConditionPanel.SetActive(false);
        ButtonBuy.SetActive(CanBeBought);
    }

    public void SetInfoBuilding(string message, int need_level, string buildingName)
    {
        HeadText.text = message;
        string word_level = TextController.Instance.getText("Label_Level");
        // With need_level 5 this reads "5 " followed by the localized level word.
        LevelText.text = MutableString.Start.Add(need_level).Add(" ").Add(word_level).Build();
        BuildingName.text = buildingName;

        BuildingPanel.SetActive(true);
        ResourcePanel.SetActive(false);
        ConditionPanel.SetActive(false);
        ButtonBuy.SetActive(false);
    }

    public void SetInfoScience(string message)
    {
        HeadText.text = message;

        BuildingPanel.SetActive(false);
        ResourcePanel.SetActive(false);
        ConditionPanel.SetActive(true);
        ButtonBuy.SetActive(false);
    }

    public void Buy()
    {
        // All windows are closed before the shop opens, so this window does not stay open behind
        // it.
        Interface.Instance.CloseAllWindows();
        Interface.Instance.OpenShopWithTab(PremiumShop.ResToTabIndex(this.curRes));
    }

    public void ResetSize()
    {
        this.gameObject.transform.localScale = Vector2.one;
    }

    public void Close()
    {
        Interface.Instance.CloseResourceWindow();
    }
}
