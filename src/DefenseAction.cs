/// <summary>
/// Possible responses to a hit: take it, block, counter, dodge or backflip.
/// </summary>
public enum DefenseAction
{
    TakeHit,
    Block,
    Counter,
    Dodge,
    BackFlip
}
