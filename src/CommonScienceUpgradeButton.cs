/*
 * Shows one science upgrade button in the alchemist screen. Initialize stores the upgrade and
 * takes its state from BalanceController, then picks sprites, tint and text for that state.
 * UpdateInfo runs it again with the stored upgrade. A press passes the upgrade to AlchemistWindow
 * for display. SetState is a separate styling path keyed by an integer code, and it also toggles
 * the lock and circle objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonScienceUpgradeButton : MonoBehaviour
{
	public Image BackImage;
	public Image Icon;

	public GameObject Lock;
	public GameObject Circle;

	public Image Arrow;

	public Sprite GreySprite;
	public Sprite GreenSprite;
	public Sprite RegularSprite;

	public Sprite GreyArrow;
	public Sprite GreenArrow;
	public Sprite RegularArrow;

	public Text UpgradeLabel;

	public int ID;
	public int BranchID;
	GeneralUpgrade Upgrade;

	public Sprite AvailableBackgroundSprite;
	public Sprite LockedBackgroundSprite;
	public Sprite LockSprite;

	public Text Description;

	/// <summary>
	/// The order matters: Initialize casts the integer state from BalanceController directly to
	/// this enum, so 0 means Closed and 3 means ReqPrevUpdate.
	/// </summary>
	public enum ButtonState
	{
		Closed,
		Available,
		Upgraded,
		ReqPrevUpdate
	}

	public ButtonState CurrentButtonState;

	/// <summary>
	/// Does nothing until Initialize has stored an upgrade.
	/// </summary>
	public void UpdateInfo()
	{
		if (Upgrade != null)
		{
			Initialize(Upgrade);
		}
	}

	public void Initialize(GeneralUpgrade upgrade)
	{
		ID = upgrade.ID;
		BranchID = upgrade.BranchID;
		Upgrade = upgrade;

		Sprite ico = Storage.Instance.GetAlchemistIcon(upgrade.ID);
		CurrentButtonState = (ButtonState)BalanceController.Instance.GetCommonScienceUpgradeState(Upgrade);

		switch (CurrentButtonState)
		{
			// A closed upgrade shows the lock sprite, with the capital building name and level
			// that its unlock condition needs, for example "name\nlvl 3".
			case ButtonState.Closed:
			{
					ConditionInfo cond = BalanceController.Instance.getConditionInfo(upgrade.unlock_condition_ID);
					CapitalBuildingInfo capInfo = BalanceController.Instance.GetCapitalBuilding(cond.CapitalBuildingID);
					string name = TextController.Instance.getText(capInfo._Name, false);

					Description.text = string.Empty + name + "\nlvl " + cond.CapitalBuildingLevel;
					BackImage.sprite = GreySprite;
					Arrow.sprite = GreyArrow;
					Icon.sprite = LockSprite;
					Icon.material = AlchemistWindow.Instance.GreyMaterial;
					Icon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
					BackImage.color = new Color(0.7f, 0.7f, 0.7f, 1f);
				}
				break;
			case ButtonState.Available:
				Description.text = string.Empty;
				BackImage.sprite = GreenSprite;
				Arrow.sprite = GreenArrow;
				Icon.sprite = ico;
				Icon.material = null;
				Icon.color = Color.white;
				BackImage.color = Color.white;
				break;
			case ButtonState.Upgraded:
				Description.text = string.Empty;
				BackImage.sprite = RegularSprite;
				Arrow.sprite = RegularArrow;
				Icon.sprite = ico;
				Icon.material = null;
				Icon.color = Color.white;
				BackImage.color = Color.white;
				break;
			// Looks like Closed but keeps the real icon and has no requirement text.
			case ButtonState.ReqPrevUpdate:
				Description.text = string.Empty;
				BackImage.sprite = GreySprite;
				Arrow.sprite = GreyArrow;
				Icon.sprite = ico;
				Icon.material = AlchemistWindow.Instance.GreyMaterial;
				Icon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
				BackImage.color = new Color(0.7f, 0.7f, 0.7f, 1f);
				break;
		}
	}

	public void SetText(string s)
	{
		if (UpgradeLabel != null)
		{
			UpgradeLabel.text = s;
		}
	}

	/// <summary>
	/// Codes 0, 1, 2 and 4 each style the button. Any other value, 3 included, leaves it unchanged.
	/// Code 4 hides the arrow, and nothing in this class shows it again.
	/// </summary>
	public void SetState(int state)
	{
		if (state == 0)
		{
			BackImage.sprite = GreySprite;
			Arrow.sprite = GreyArrow;
			Circle.SetActive(false);
			Lock.SetActive(true);
		}
		else if (state == 1)
		{
			BackImage.sprite = GreySprite;
			Arrow.sprite = GreyArrow;
			Circle.SetActive(true);
			Lock.SetActive(false);
		}
		else if (state == 2)
		{
			BackImage.sprite = GreenSprite;
			Arrow.sprite = GreenArrow;
			Circle.SetActive(true);
			Lock.SetActive(false);
		}
		else if (state == 4)
		{
			BackImage.sprite = GreySprite;
			Arrow.gameObject.SetActive(false);
			Circle.SetActive(true);
			Lock.SetActive(false);
		}
	}

	/// <summary>
	/// Needs Upgrade to be set by Initialize first. It only logs, and only when the building is
	/// found.
	/// </summary>
	public void UpdateState()
	{
		ConditionInfo cond = BalanceController.Instance.getConditionInfo(Upgrade.unlock_condition_ID);
		CapitalBuilding building = CapitalController.Instance.GetBuilding(cond.CapitalBuildingID);
		if (building != null)
		{
			LogController.Log("Requires building", LogController.LogType.Warning);
		}
	}

	public void ButtonPress()
	{
		LogController.Log("Upgrade " + ID + " pressed, at Branch: " + BranchID, LogController.LogType.Info);
		AlchemistWindow.Instance.DisplayScienceUpgrade(Upgrade);

	}
}
