/*
 * Shows the war office cards and refreshes them on enable and whenever ServerController raises
 * OnWarScienceUpdate. The title is the name of capital building 10. The event is subscribed in
 * Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;


public class WarOfficeWindow : MonoBehaviour
{
    [SerializeField] private SoundData soundData;

    public List<WarScienceCard> CardList = new List<WarScienceCard>();

    private void Start()
    {
        ServerController.OnWarScienceUpdate += UpdateWindow;
    }

    private void OnDestroy()
    {
        ServerController.OnWarScienceUpdate -= UpdateWindow;
    }

    private void OnEnable()
    {
        UISound.PlaySoundData(soundData);
        UpdateWindow();
    }

    private void UpdateWindow()
    {
        var ob = BalanceController.Instance.GetCapitalBuilding(10);
        MainPanel.Instance.WindowTitle.text = TextController.Instance.getText(ob._Name);
        foreach (var card in CardList)
            card.UpdateInfo();
    }

    public void Close()
    {
        Interface.Instance.CloseWarOffice();
    }
}
