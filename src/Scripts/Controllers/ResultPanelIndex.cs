// Index of the sub-panel in the result windows' SwitchPanel.
public enum ResultPanelIndex
{
    Quest = 0,
    City = 1,
    League = 2,
    ClanWar = 3,
    Rush = 4
}
