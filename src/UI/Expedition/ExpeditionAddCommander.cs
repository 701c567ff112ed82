/*
 * Panel for choosing commanders for a new expedition and buying more. Its pool of slot cards
 * starts at 10 and is sized to the total commander count on each refresh; the list and buy panel
 * refresh on activation and after each ServerController.OnCommanderBought event, which Awake
 * subscribes to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionAddCommander : MonoBehaviour, IExpeditionAddPanel
{
	[SerializeField]
	private Transform container;
	[SerializeField]
	private GameObject prefab;

	[SerializeField]
	private Text commanderPrice;
	[SerializeField]
	private Text commanderRank;
	[SerializeField]
	private Image commanderIco;

	private Pool<ExpeditionCommanderAddSlot> pool;

    private int curSlot;
	
	void Awake()
	{
		pool = new Pool<ExpeditionCommanderAddSlot>(prefab, container, 10);
		ServerController.OnCommanderBought += UpdateWindow;
	}

	public void ActivatePanel()
	{
		gameObject.SetActiveSafe(true);
		UpdateWindow();
	}

	private void UpdateWindow()
	{
		UpdateAllCommamders();
		UpdateBuyPanel();
	}

	private void UpdateBuyPanel()
	{
		// Price, rank label and icon all come from the price entry for ExpeditionController's
		// CommanderValue; rank id 3, for example, reads the text key general_ranks3.
		StaticClasses.ExpeditionCommanderPrice commanderPriceParams = StaticData.Instance.Get.GetExpeditionCommanderPrice(ExpeditionController.Instance.CommanderValue);
		commanderPrice.text = commanderPriceParams.donate_currancy.ToString();
		commanderRank.text = TextController.Instance.getText ("general_ranks" + commanderPriceParams.commander_rank_id);
		commanderIco.sprite = ExpeditionController.Instance.GetCommanderIco (commanderPriceParams.commander_rank_id);
	}

	private void UpdateAllCommamders()
	{		
        pool.CheckSize(ExpeditionController.Instance.TotalCommanderCount);
        if (ExpeditionController.Instance.FreeExpeditionCommaders == null)
        {
            pool.DeactiveAll();
            return;
        }

        List<ExpeditionUserCommander> totalCommanders = ExpeditionController.Instance.FreeExpeditionCommaders;
        List<int> freeCommanders = new List<int>();

        // Skips commanders the new expedition already uses and keeps list order, so pool slot i
        // shows the i-th remaining commander.
        for (int i = 0; i < totalCommanders.Count; i++)
        {
            if (ExpeditionController.NewExpedition.IsCommanderUsed(totalCommanders[i].commanderID))
                continue;

            freeCommanders.Add(totalCommanders[i].commanderID);
        }

        for (int i = 0; i < freeCommanders.Count; i++)
        {
            pool[i].SetUnit(freeCommanders[i]);
        }
        pool.DeactNonActive();
	}

	public void BuyCommander()
	{
		// Uses the same price entry as the buy panel; with too few crystals no server request is
		// sent.
		if (!Interface.Instance.HasEnoughRes(StaticData.Instance.Get.GetExpeditionCommanderPrice(ExpeditionController.Instance.CommanderValue).donate_currancy, ResourceType.Crystals))
		{
			return;
		}
		ServerController.Instance.ExpeditionBuyCommander();
	}

	public GameObject GetPanelGO()
	{
		return gameObject;
	}
}
