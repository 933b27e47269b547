/// <summary>
/// Objective to defeat the listed enemies; tournament rounds put each new opponent in slot 0.
/// </summary>
public class ObjectiveKillEnemiesAndDestroyObjects : ObjectiveBase
{
    public EnemyBase[] enemiesToKill;
}
