/*
 * Runs an endless spawning mode from a fixed pool of registered enemies. While active, each Update
 * spawns at most one enemy, when fewer than MaxContinuousEnemies are alive and ContinuousCooldown
 * has passed since the last spawn. A dead enemy goes into a fade-out map with a deadline two
 * seconds ahead, and is deactivated once the deadline passes. An enemy can't respawn while it is
 * alive, fading, or in its own per-enemy cooldown. Start and Stop switch the mode on and off.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContinuousWaveManager
{
    /// <summary>
    /// Seconds a dead enemy stays visible before CheckEnemiesWaitingToFadeOut deactivates it.
    /// </summary>
    const float ENEMY_FADEOUT_TIME = 2.0f;

    List<EnemyBase> enemies;
    bool active;

    List<EnemyBase> activeEnemies;
    float lastTimeEnemySpawned;

    /// <summary>
    /// Maps each dead enemy to the Time.time at which it gets deactivated.
    /// </summary>
    Dictionary<EnemyBase, float> enemiesWaitingToFadeOut;

    public ContinuousWaveManager()
    {
        enemies = new List<EnemyBase>();
        active = false;

        activeEnemies = new List<EnemyBase>();
        // float.MinValue plus any cooldown is still at or below Time.time, so the first spawn
        // happens on the first active Update.
        lastTimeEnemySpawned = float.MinValue;

        enemiesWaitingToFadeOut = new Dictionary<EnemyBase, float>();
    }

    #region Update

    public void Update()
    {
        if (!active || GameManager.IsPaused || Singleton<GameManager>.Instance.isGameOver)
        {
            return;
        }

        EntityTunables tunables = Singleton<EntityManager>.Instance.Tunables;

        if (activeEnemies.Count < tunables.MaxContinuousEnemies
            && lastTimeEnemySpawned + tunables.ContinuousCooldown <= Time.time)
        {
            SpawnEnemy();
        }

        CheckEnemiesWaitingToFadeOut();
    }

    /// <summary>
    /// Due enemies are collected first and removed afterwards, because removing from a Dictionary
    /// while enumerating it throws InvalidOperationException.
    /// </summary>
    private void CheckEnemiesWaitingToFadeOut()
    {
        Dictionary<EnemyBase, float>.Enumerator currentEnemies = enemiesWaitingToFadeOut.GetEnumerator();
        List<EnemyBase> deathComplete = new List<EnemyBase>();

        while (currentEnemies.MoveNext())
        {
            if (currentEnemies.Current.Value <= Time.time)
            {
                deathComplete.Add(currentEnemies.Current.Key);
            }
        }

        while (deathComplete.Count > 0)
        {
            int i = deathComplete.Count - 1;
            EnemyBase completedEnemy = deathComplete[i];
            enemiesWaitingToFadeOut.Remove(completedEnemy);

            completedEnemy.gameObject.SetActive(false);

            deathComplete.RemoveAt(i);
        }
    }

    /// <summary>
    /// Picks the first eligible enemy in registration order, not a random one. If none qualify,
    /// lastTimeEnemySpawned is left unchanged, so the next Update tries again.
    /// </summary>
    private void SpawnEnemy()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            EnemyBase curEnemy = enemies[i];

            if (!activeEnemies.Contains(curEnemy) && !enemiesWaitingToFadeOut.ContainsKey(curEnemy)
                && !curEnemy.IsInContinuousSpawnCooldown())
            {
                // Get random spawner position and rotation
                Quaternion spawnerRot;
                Vector3 spawnerPos;
                GameObject[] spawners = Singleton<EntityManager>.Instance.Spawners;
                if (spawners != null && spawners.Length > 0)
                {
                    GameObject spawner = spawners[Random.Range(0, spawners.Length)];
                    spawnerRot = spawner.transform.rotation;
                    spawnerPos = spawner.transform.position;
                }
                else
                {
                    Debug.LogError("No spawners placing enemy at 0,0");
                    spawnerRot = Quaternion.identity;
                    spawnerPos = Vector3.zero;
                }

                // Position and rotation are set before activation and Reset, so the enemy appears
                // at the spawner.
                curEnemy.transform.position = spawnerPos;
                curEnemy.transform.rotation = spawnerRot;

                curEnemy.gameObject.SetActive(true);
                activeEnemies.Add(curEnemy);

                curEnemy.Reset();
                curEnemy.AI.StartAI();

                lastTimeEnemySpawned = Time.time;
                break;
            }
        }
    }

    public void OnEnemyDeath(EnemyBase enemy)
    {
        enemy.AI.StopAI();
        activeEnemies.Remove(enemy);

        // Removing before Add avoids Dictionary.Add throwing on an existing key. A repeated death
        // restarts the fade deadline.
        enemiesWaitingToFadeOut.Remove(enemy);
        enemiesWaitingToFadeOut.Add(enemy, Time.time + ENEMY_FADEOUT_TIME);

        if (Singleton<EntityManager>.Instance != null && Singleton<EntityManager>.Instance.Tunables != null)
        {
            // The same ContinuousCooldown value also serves as this enemy's own respawn delay.
            enemy.StartContinuousSpawnCooldown(Singleton<EntityManager>.Instance.Tunables.ContinuousCooldown);
        }
    }

    #endregion

    #region Enemy Tracking

    public void AddEnemyToWaveManager(EnemyBase enemy)
    {
        enemies.Add(enemy);
    }

    public void RemoveEnemyFromWaveManager(EnemyBase enemy)
    {
        enemies.Remove(enemy);
        activeEnemies.Remove(enemy);
    }

    #endregion

    #region Continuous Wave Controls

    public void Start()
    {
        active = true;
        // Resetting to MinValue lets the first spawn after a restart happen immediately.
        lastTimeEnemySpawned = float.MinValue;
    }

    public void Stop()
    {
        active = false;
        // Clears the alive list and hides every registered enemy. Spawning stops because Update
        // returns early once active is false.
        activeEnemies.Clear();

        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].AI.StopAI();
            enemies[i].gameObject.SetActive(false);
        }
    }

    #endregion

    #region Public Methods

    public bool IsContinuousModeEnabled()
    {
        return active;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers' changes affect spawning counts.
    /// </summary>
    public List<EnemyBase> GetActiveEnemies()
    {
        return activeEnemies;
    }

    #endregion
}
