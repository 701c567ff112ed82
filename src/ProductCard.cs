/*
 * Fills a shop card's labels from the in-app pack matched to its PriceUpdater's bundle. Gold and
 * prod are scaled by the hourly tax; crystals and orders show raw values.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticClasses;

public class ProductCard : MonoBehaviour
{
    public Text crystals;
    public Text gold;
    public Text prod;
    public Text units;
    public Text orders;
    [SerializeField]
    private PriceUpdater pu;

    void OnEnable()
    {
        UpdateItem();
    }


    public void UpdateItem()
    {
        var pack = StaticData.Instance.Get.InappByID(pu.BundleID);


        // Each label is optional; unassigned ones are skipped.
        if (gold)
        {
            gold.text = Interface.IntToDecimalString(MainController.GetShopCurrencyWithTax(pack.gold, MainController.goldTaxPerHour, pack.gold_tax_hour));
        }
        if (crystals)
        {
            crystals.text = Interface.IntToDecimalString(pack.donate_currency);
        }

        if (prod)
        {
            prod.text = Interface.IntToDecimalString(MainController.GetShopCurrencyWithTax(pack.gems, MainController.prodTaxPerHour, pack.gems_tax_hour));
        }

        if (units)
        {
            // Units is always cleared for shop packs.
            units.text = string.Empty;
        }

        if (orders)
        {
            orders.text = Interface.IntToDecimalString(pack.magic_dust);
        }

    }
}
