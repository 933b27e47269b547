/// <summary>
/// Names each attack and defensive move by fighter style, strength, move and target side.
/// </summary>
public enum AttackTypes
{
    None,
    Thug_Light_Jap_HeadLeft,
    Thug_Light_Jap_HeadRight,
    Thug_Light_Hook_HeadLeft,
    Thug_Light_Hook_HeadRight,
    Thug_Light_StraightKick_HeadLeft,
    Thug_Light_StraightKick_HeadRight,
    Thug_Heavy_WheelKick_HeadLeft,
    Thug_Heavy_WheelKick_HeadRight,
    Thug_Heavy_SuperHeavy_HeadLeft,
    Thug_Heavy_SuperHeavy_LowLeft,
    Thug_TornadoKick_HeadLeft,
    Thug_TornadoKick_HeadRight,
    Block,
    Fake,
    Dodge,
    FocusMode,
    RangedAttack,
    BackFlip,
    /// <summary>
    /// Values before this run 0 to 18, so 19 to 24 stay unused; this group runs 25 to 28, and the
    /// Special group runs 40 to 42.
    /// </summary>
    KungFu_Light_Jab_HeadRight = 25,
    KungFu_Light_RoundKick_LowRight,
    KungFu_Light_StraightKick_LowLeft,
    KungFu_Heavy_WheelKick_HeadLeft,
    Special_BullRush = 40,
    Special_QuickBullRush,
    Special_GanbataarBullRush
}
