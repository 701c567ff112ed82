/*
 * Shows a store price for bundleID and optionally buys it when its own Button is clicked. The
 * price refreshes on enable, on every ShopController.PricesUpdate and whenever BundleID is
 * assigned. The listener is added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PriceUpdater : MonoBehaviour
{
    [SerializeField]
    private Text price;
    [SerializeField]
    private string bundleID;
    [SerializeField]
    private bool useCurrentButton = true;


    public string BundleID
    {
        get
        {
            return bundleID;
        }
        set
        {
            bundleID = value;
            UpdatePrice();
        }
    }

    void Awake()
    {
        // When false, Buy must be wired to a button elsewhere.
        if (useCurrentButton)
        {
            GetComponent<Button>().onClick.AddListener(Buy);
        }
        Debug.Log("Add listener to price update");
        ShopController.PricesUpdate += UpdatePrice;
    }

    void OnEnable()
    {
        UpdatePrice();
    }

    void OnDestroy()
    {
        ShopController.PricesUpdate -= UpdatePrice;
    }

    void UpdatePrice()
    {
        Debug.Log("Price updated " + bundleID);
        price.text = ShopController.GetPrice(bundleID);
    }

    public void Buy()
    {
        ShopController.Instance.BuyProductID(bundleID);
    }
}
