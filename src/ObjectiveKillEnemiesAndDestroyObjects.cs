using Events;

/// <summary>
/// Objective to defeat the listed enemies; tournament rounds put each new opponent in slot 0.
/// It is won when every listed enemy is dead or destroyed, which sends ObjectiveWonEvent once; a
/// new living enemy in the list arms it again.
/// </summary>
public class ObjectiveKillEnemiesAndDestroyObjects : ObjectiveBase
{
    public EnemyBase[] enemiesToKill;

    private bool won;

    void Update()
    {
        bool allDown = enemiesToKill != null && enemiesToKill.Length > 0
            && System.Array.TrueForAll(enemiesToKill, enemy => enemy == null || enemy.isDead());
        if (allDown && !won)
        {
            EventManager.Instance.SendEvent(new ObjectiveWonEvent());
        }
        won = allDown;
    }
}
