/*
 * Fills one common science branch column: it sets the branch title from the text table, then
 * builds one card per upgrade ID of the branch from the prefab and stores each card's button in
 * the alchemist window's table under that upgrade ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralBranch : MonoBehaviour
{
    public int ID;
    public Text BranchName;
    public Transform CardsRoot;

    /// <summary>
    /// Creates a card for each upgrade of the common science branch
    /// </summary>
    public void Initialize(int branchID, GameObject cardPrefab)
    {
        ID = branchID;
        BranchName.text = TextController.Instance.getText("science.name." + branchID);
        GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(branchID);
        // An unknown branch ID leaves only the title set and creates no cards.
        if (branch == null)
        {
            return;
        }
        foreach (int upgradeID in branch.UpgradeList)
        {
            GameObject card = Instantiate(cardPrefab) as GameObject;
            card.transform.SetParent(CardsRoot, false);
            card.SetActive(true);
            CommonScienceUpgradeButton button = card.GetComponent<CommonScienceUpgradeButton>();
            button.Initialize(branch.GetUpgrade(upgradeID));
            AlchemistWindow.Instance.UpgradeButtons[upgradeID] = button;
        }
    }
}
