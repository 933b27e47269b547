/// <summary>
/// Enemy categories: Wave, Continuous or NoRegister.
/// </summary>
public enum EnemyType
{
    Wave,
    Continuous,
    NoRegister
}
