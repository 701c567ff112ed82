/*
 * Fills one shop card for the city building with this ID: name, icon, reward and price, and
 * colours it by whether it can be built. UpdateInfo gathers its data from BalanceController, the
 * current city and Storage, and picks a mode from the city's building list. For a building that is
 * not yet built, settingPrice can then lower that mode if the player can't pay. OnPress copies the
 * card's shown name, reward, cost and ID into the build window's confirm dialog. Gold and Donate
 * hold the last price read, so OnPress relies on UpdateInfo having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingCard : MonoBehaviour
{

    public Text BuildName;
    public Image Icon;
	public Text RewardLabel;
    public Text PriceLabel;
    public GameObject PriceBlock;
    public GameObject BuildedLabel;
    public Image BuyResouceIco;

    public Image Background;

    public Image TopGlow;
    public Image BottomGlow;
    public Sprite GreenBack;
    public Sprite BlueBack;

    public Sprite GreenGlow;
    public Sprite BlueGlow;

    public Sprite GreenGlowMini;
    public Sprite BlueGlowMini;

    public Text GoldPrice;
    public Text DonatePrice;
    public Text InHourLabel;
    /// <summary>
    /// Holds the last price read in settingPrice; keeps its earlier value when no condition is
    /// found.
    /// </summary>
    int Gold;
    int Donate;
    public int ID;

    BuildingInfo CurrentBuilding;
    public bool isAlreadyConstructed;
    bool isAlreadyBuildedCount;
    public ImageSwitcher RewardImage;


	public void UpdateInfo()
	{
        isAlreadyConstructed = false;
        isAlreadyBuildedCount = true;
        CurrentBuilding = BalanceController.Instance.GetBuilding(ID);
        RewardInfo reward = BalanceController.Instance.getRewardInfo(CurrentBuilding.RewardID);
		BuildName.text = TextController.Instance.getText(CurrentBuilding._Name);
        settingBuildingReward(reward);
        GameObject iconPrefub = Storage.Instance.GetCityBuildingIcon(ID); 
        // The icon's sprite and local position are copied from a prefab looked up by ID; the
        // prefab is not instantiated.
        Icon.sprite = iconPrefub.GetComponent<Image>().sprite;
        Icon.SetNativeSize();
        Icon.transform.localPosition = iconPrefub.transform.localPosition;
        isAlreadyBuildedCount = MainController.Instance.CurrentCity.buildingsInCity.Count >= MainController.Instance.CurrentCity.MaxBuildingsCount;

        // A match on BuildingType stops the loop with the flag set; with no match, or an empty
        // city, the flag stays false.
        if (MainController.Instance.CurrentCity.buildingsInCity.Count > 0)
        {
            foreach (CityBuilding building in MainController.Instance.CurrentCity.buildingsInCity)
            {
                if (building.BuildingType == ID)
                {
                    isAlreadyConstructed = true;
                    break;
                }
                else
                {
                    isAlreadyConstructed = false;
                }
            }
        }

        // Being built takes priority over the count limit, so a building already present in a full
        // city shows as built rather than greyed.
        SetMode(isAlreadyConstructed ? BuildMode.Builded : (isAlreadyBuildedCount ? BuildMode.CantBuild : BuildMode.CanBuild));

        if(!isAlreadyConstructed)
        settingPrice();
        
        
	}

    void settingPrice()
    {
        BuildingPrice buildingPrice = BalanceController.Instance.GetBuildingPrice(ID, CurrentBuilding.BuildingCount);
        ConditionInfo condition = BalanceController.Instance.getConditionInfo(buildingPrice.ConditionID); 
        if (condition != null)
        {
            GoldPrice.text = string.Empty + condition.Gold;
            DonatePrice.text = string.Empty + condition.DonateCurrency;

            Gold = condition.Gold;
            Donate = condition.DonateCurrency;
            checkIsEnought(condition.Gold, condition.DonateCurrency);

        }
        else
            LogController.Log("Can't find condition:" + buildingPrice.ConditionID + "building id:" + ID, LogController.LogType.Error);
       
    }

    void checkIsEnought(int goldAmount, int donateAmount)
    {
        // Skipped once the card is greyed by the count limit or marked built, so only a CanBuild
        // card can change here.
        if (isAlreadyBuildedCount || isAlreadyConstructed)
            return;

        // Both comparisons are strict: with a gold price of 100 and exactly 100 gold, the card
        // turns CantBuild.
        bool isEnought = goldAmount < Player.Gold && donateAmount < Player.DonateCurrency;
        SetMode(isEnought ? BuildMode.CanBuild : BuildMode.CantBuild);
        
    }

    void settingBuildingReward(RewardInfo reward)
    {
        
		// The first positive field in the order below sets the number and the icon. For example, a
		// reward with TaxBonusGold 5 and Exp 20 shows +5 with the gold icon. If no field is
		// positive, the label stays a bare + and the icon and hour label keep their previous
		// state.
		RewardLabel.text = "+";
        if (reward.TaxBonusCrystal > 0)
        {
			RewardLabel.text += reward.TaxBonusCrystal.ToString();
            this.RewardImage.SetActive((int)BuildRewardType.Crystal);
            // The per-hour label is shown only for the two tax bonus kinds.
            this.InHourLabel.gameObject.SetActive(true);
        }
        else if (reward.TaxBonusGold > 0)
        {

			RewardLabel.text += reward.TaxBonusGold.ToString();
            this.RewardImage.SetActive((int)BuildRewardType.Gold);
            this.InHourLabel.gameObject.SetActive(true);
        }
        else if (reward.Crystals > 0)
        {
            RewardLabel.text += reward.Crystals.ToString();
            this.RewardImage.SetActive((int)BuildRewardType.Crystal);
            this.InHourLabel.gameObject.SetActive(false);
            
        }
        else if (reward.Exp > 0)
        {
            RewardLabel.text += string.Empty + reward.Exp;
            this.RewardImage.SetActive((int)BuildRewardType.Exp);
            this.InHourLabel.gameObject.SetActive(false);
            }
        else if (reward.DonateCurrency > 0)
        {
            RewardLabel.text += string.Empty + reward.DonateCurrency;
            this.RewardImage.SetActive((int)BuildRewardType.Donat);
            this.InHourLabel.gameObject.SetActive(false);
            }
        else if (reward.QuestPoints > 0)
        {
            RewardLabel.text += string.Empty + reward.QuestPoints;
            this.RewardImage.SetActive((int)BuildRewardType.QuestPoints);
            this.InHourLabel.gameObject.SetActive(false);
            }
        else if (reward.MagicDust > 0)
        {
            RewardLabel.text += string.Empty + reward.MagicDust;
            this.RewardImage.SetActive((int)BuildRewardType.DustMagic);
            this.InHourLabel.gameObject.SetActive(false);
            }
    }
   
    public void OnPress()
    {
        // Only the built flag and the count-limit flag are checked here, so a card greyed for lack
        // of funds still fills and opens the confirm dialog.
        if (!isAlreadyConstructed && !isAlreadyBuildedCount)
        {
            int rewardIndex = this.RewardImage.ActiveIndex;
            BuildConfirmDialog dialog = BuildWindow.Instance.ConfirmWindow;
            // The dialog receives the reward icon index and whether the per-hour label is visible,
            // matching what the card currently shows.
            dialog.SetRewardIndex(rewardIndex, this.InHourLabel.gameObject.activeSelf);
            dialog.buildName.text = this.BuildName.text;
            dialog.SetBuildingID(this.ID);
            dialog.SetCost(this.Gold, this.Donate);
            dialog.revardLabel.text = this.RewardLabel.text;       
            BuildWindow.Instance.PressBuild(this.ID);
        } 

    }
    void SetMode(BuildMode mode)
    {
        // Materials are cleared first so that grey from an earlier CantBuild call doesn't carry
        // over to a CanBuild or Builded card.
        Background.material = null;
        TopGlow.material = null;
        BottomGlow.material = null;
        Icon.material = null;
        RewardImage.SetActiveMaterial(true); 
        BuyResouceIco.material = null;
        
        switch (mode)
        {
            case BuildMode.CanBuild:
                {

                    this.Background.sprite = this.BlueBack;
                    this.TopGlow.sprite = this.BlueGlowMini;
                    this.BottomGlow.sprite = this.BlueGlow;
                   
                    break;
                }
            case BuildMode.Builded:
                {
                    this.Background.sprite = this.GreenBack;
                    this.TopGlow.sprite = this.GreenGlowMini;
                    this.BottomGlow.sprite = this.GreenGlow;
                    break;
                }
            // CantBuild keeps the sprites from the last coloured mode and only greys every image
            // with the shared material.
            case BuildMode.CantBuild:
                {
                    
                    this.Background.material =Storage.Instance.grayMaterial;
                    this.TopGlow.material = Storage.Instance.grayMaterial;
                    this.BottomGlow.material = Storage.Instance.grayMaterial;
                    this.Icon.material = Storage.Instance.grayMaterial;
                    this.RewardImage.SetActiveMaterial(false);
                    this.BuyResouceIco.material = Storage.Instance.grayMaterial;
                    break;
                }
        }
        // The price block shows in both CanBuild and CantBuild; only a built card replaces it with
        // the built label.
        PriceBlock.SetActive(mode != BuildMode.Builded);
        BuildedLabel.SetActive(mode == BuildMode.Builded);
    }


    enum BuildMode { CanBuild, Builded, CantBuild }

}
