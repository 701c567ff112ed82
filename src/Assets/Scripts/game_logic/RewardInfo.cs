/// <summary>
/// Reward row; CityBalance adds TaxBonusCrystal to provision and TaxBonusGold to gold when it sums
/// a city's tax.
/// </summary>
public class RewardInfo
{
    public int ID;
    public int Gold;
    public int Crystals;
    public int CrystalsMin;
    public int CrystalsMax;
    public int GoldMin;
    public int GoldMax;
    public int DonateCurrency;
    public int Exp;
    public int MagicDust;
    public int MissionPoint;
    public int QuestPoints;
    public int TaxBonusCrystal;
    public int TaxBonusGold;
    public int UnitsCount;
    public int expeditionExp;
}
