// Kind of an expedition commander's bonus (locale key "CommanderBonus" + value), in the order of the static bonus fields.
public enum ExpeditionCommanderBonus
{
    GOLD,
    FOOD,
    CRYSTALS,
    ORDERS,
    EXP,
    EXPEDIOTION_EXP,
    COME_BACK,
    EXPED_VALUE,
    INFANTRY,
    SHOOTER,
    CAVALERY
}
