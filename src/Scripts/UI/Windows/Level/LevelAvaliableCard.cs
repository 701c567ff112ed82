/*
 * Shows one upgrade as a card with its localized name and an icon looked up by the upgrade ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelAvaliableCard : MonoBehaviour
{
    public Text NameLabel;
    public Image IconName;

    public int ID;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void SetUpgrade(GeneralUpgrade upgrade)
    {
        NameLabel.text = TextController.Instance.getText(upgrade.Name);

        var ic = Storage.Instance.GetAlchemistIcon(upgrade.ID);

        // When no icon exists, the sprite already on the image is kept.
        if (ic != null) IconName.sprite = ic;
    }
}
