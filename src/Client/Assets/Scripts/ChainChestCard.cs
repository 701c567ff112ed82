/*
 * Renders one card in an offer chain. The card's 1-based position among its siblings is compared
 * with the active chain step. That comparison picks the border sprites, the background sprite, the
 * gray material, the arrow and the status text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChainChestCard : MonoBehaviour
{
    [SerializeField]
    private Image cardBG;

    [SerializeField]
    private Image[] cardBorders;

    [SerializeField]
    private GameObject arrow;

    [SerializeField]
    private Text name;

    [SerializeField]
    private Text state;

    [SerializeField]
    private Sprite[] bgSprites;


    public void SetNode(int activeID, bool isCurrChestPurchased)
    {
        // Card numbers come from hierarchy order, so the first child is card 1. Reordering the
        // children renumbers the cards.
        int curCardID = transform.GetSiblingIndex() + 1;
        StaticClasses.ChainChests chest = StaticData.Instance.Get.GetChest(activeID);

        // Only the active step is highlighted, and only while it is not yet purchased. For
        // example, activeID 3 with isCurrChestPurchased false highlights card 3 alone.
        bool isActive = !isCurrChestPurchased && activeID == curCardID;

        Sprite[] borders = isActive ? Storage.Instance.greenBorder : Storage.Instance.greyBorder;
        // Cards after the active step get the gray material; the active card and earlier ones get
        // none.
        cardBG.material = curCardID > activeID ? Storage.Instance.grayMaterial : null;

        // The loop runs over the borders array, so cardBorders needs at least as many entries as
        // the storage border arrays.
        for (int x = 0; x < borders.Length;++x)
            cardBorders[x].sprite = borders[x];

        arrow.SetActiveSafe(isActive);
        cardBG.sprite = bgSprites[isActive ? 1 : 0];

        name.text = string.Format("{0}. {1}", curCardID, TextController.Instance.getText("Label_Offer_Package"));
        // The active card shows Available. When the current step is purchased, every card shows
        // Bought, including later ones: with activeID 3, card 5 reads Bought. Otherwise, earlier
        // cards show Bought and later cards show not available.
        state.text = TextController.Instance.getText(isActive ? "Label_Available" : (isCurrChestPurchased || curCardID < activeID ? "Label_Bought" : "Label_Not_Awail"));
    }
}
