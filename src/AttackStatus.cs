/// <summary>
/// Lists the attack states: attacking, inner or outer circle, two focus modes, or none.
/// </summary>
public enum AttackStatus
{
    Attack,
    InnerCircle,
    OuterCircle,
    FocusModeEnemy,
    FocusMode,
    None
}
