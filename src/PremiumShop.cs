/*
 * Premium shop window. Opening it refreshes tax rates, recomputes every product card's amounts and
 * sends a visit event. Tabs show one content group at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticClasses;

public class PremiumShop : MonoBehaviour
{
	public GameObject GoldStuff;
	public GameObject CrystalStuff;
	public GameObject SaleStuff;
    public GameObject ProdStuff;

    [SerializeField]
    private ProductCard[] allProducts;

    public enum ShopTabs
    {
        SALES, GOLD, CRYSTAL, PROD
    }

    public void Close()
	{
		Interface.Instance.ClosePremiumShop();
	}

    private void UpdateWithTax()
    {
        for (int i = 0; i < allProducts.Length; i++)
        {
            allProducts[i].UpdateItem();
        }
    }

	void OnEnable()
	{
        // Rates must be updated before the cards recompute their taxed amounts.
        MainController.Instance.UpdateTaxPerHour();
        UpdateWithTax();
        GameAnalityc.SendEvent("Shop_Visited");
	}


    #region TAB_CONTROLLER

    /// <summary>
    /// Int overload for UI events; the value is cast straight to ShopTabs.
    /// </summary>
    public void SwitchTab(int tab)
    {
        SwitchTab((ShopTabs)tab);
    }

    public void SwitchTab(ShopTabs tab)
    {
        GoldStuff.SetActive(tab == ShopTabs.GOLD);
        CrystalStuff.SetActive(tab == ShopTabs.CRYSTAL);
        SaleStuff.SetActive(tab == ShopTabs.SALES);
        ProdStuff.SetActive(tab == ShopTabs.PROD);
    }

    /// <summary>
    /// Maps a resource to its tab index in ShopTabs order: Gold 1, Crystals 2, Provision 3, and
    /// anything else 0 (SALES).
    /// </summary>
    public static int ResToTabIndex(ResourceType res)
    {
        switch (res)
        {
            case ResourceType.Gold:
                return 1;
            case ResourceType.Crystals:
                return 2;
            case ResourceType.Provision:
                return 3;
            default:
                return 0;
        }
    }
    #endregion
}
