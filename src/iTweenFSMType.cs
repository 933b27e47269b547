/// <summary>
/// Tween kinds to choose from: all, move, rotate, scale, shake, position, value or look.
/// </summary>
public enum iTweenFSMType
{
    all,
    move,
    rotate,
    scale,
    shake,
    position,
    value,
    look
}
