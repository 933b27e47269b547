/*
 * Groups registered enemies by WaveNumber and switches whole waves on and off. enemyWaves holds
 * every wave's enemies, activeEnemyWaves the waves currently running, and wavesThatHaveBeenSpawned
 * every wave ever started. SpawnWave activates, optionally resets, and starts the AI of a wave's
 * enemies. SpawnNextWave picks the smallest wave number above the highest one already spawned.
 * HideWave deactivates a wave's living enemies. The query methods report active enemies and
 * whether a wave is finished or down to its last enemy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaveManager
{
    // Stores the enemies of each wave in order of spawning
    Dictionary<int, List<EnemyBase>> enemyWaves;

    // Wave tracking
    List<int> activeEnemyWaves;

    // Waves that have been spawned, cleared when active waves are cleared
    List<int> wavesThatHaveBeenSpawned;
    
    public WaveManager()
    {
        enemyWaves = new Dictionary<int, List<EnemyBase>>();
        activeEnemyWaves = new List<int>();
        wavesThatHaveBeenSpawned = new List<int>();
    }

    #region Updates

    public void Update()
    {
    }

    public void OnEnemyDeath(EnemyBase enemy)
    {
      
    }

    #endregion

    #region Wave Control

    /// <summary>
    /// Example: waves {1, 2, 5} with {1, 2} spawned gives 5. With nothing spawned, the smallest key
    /// is picked. Waves numbered below the highest spawned one are never chosen, even if they were
    /// never spawned. If every wave is already spawned, nothing happens.
    /// </summary>
    public void SpawnNextWave()
    {
        // Get the highest wave that has been spawned
        int highestSpawnedWave = int.MinValue;
        for (int i = 0; i < wavesThatHaveBeenSpawned.Count; i++)
        {
            if (wavesThatHaveBeenSpawned[i] > highestSpawnedWave)
            {
                highestSpawnedWave = wavesThatHaveBeenSpawned[i];
            }
        }

        // Find the next wave to spawn and spawn it
        int nextWaveToSpawn = int.MaxValue;
        bool nextWaveFound = false;
        var enumerator = enemyWaves.GetEnumerator();
        while( enumerator.MoveNext() )
        {
            if (enumerator.Current.Key > highestSpawnedWave)
            {
                if (enumerator.Current.Key < nextWaveToSpawn)
                {
                    nextWaveFound = true;
                    nextWaveToSpawn = enumerator.Current.Key;
                }
            }
        }

        // If a next wave was found, spawn it
        if (nextWaveFound)
        {
            SpawnWave(nextWaveToSpawn);
        }
    }    

    /// <summary>
    /// A wave never spawned is silently ignored. Unlike SpawnWave, this always resets and doesn't
    /// touch the focus timer.
    /// </summary>
    public void RespawnWave(int waveNumber)
    {
        if (!enemyWaves.ContainsKey(waveNumber))
        {
            Debug.LogErrorFormat("Enemy Wave {0} was not found and can not be spawned", waveNumber);
            return;
        }

        // Respawn only restarts waves spawned before: their enemies come back reset, and an ended
        // wave is active again.
        if (wavesThatHaveBeenSpawned.Contains(waveNumber))
        {
            if (!activeEnemyWaves.Contains(waveNumber)) activeEnemyWaves.Add(waveNumber);
            List<EnemyBase> enemies = enemyWaves[waveNumber];
            EnableAIForWave(enemies, true);
        }
    }

    /// <summary>
    /// With useReset false, enemies keep their current state and only get reactivated and
    /// restarted.
    /// </summary>
    public void SpawnWave(int waveNumber, bool useReset = true)
    {
        if (activeEnemyWaves.Contains(waveNumber))
        {
            AIDebugger.ErrorFormat("Attempted to spawn EnemyWave {0} but it's already Active", waveNumber);
            return;
        }

        if (!enemyWaves.ContainsKey(waveNumber))
        {
            Debug.LogErrorFormat("Enemy Wave {0} was not found and can not be spawned", waveNumber);
            return;
        }

        if (!wavesThatHaveBeenSpawned.Contains(waveNumber))
        {
            wavesThatHaveBeenSpawned.Add(waveNumber);
        }

        // Marks the wave active before starting its enemies, so GetActiveEnemies includes them
        // right away.
        activeEnemyWaves.Add(waveNumber);
        List<EnemyBase> enemies = enemyWaves[waveNumber];
        EnableAIForWave(enemies, useReset);

        // Starting a wave restarts EntityManager's focus mode interval timer.
        if(Singleton<EntityManager>.Instance)
            Singleton<EntityManager>.Instance.ResetFocusModeIntervalTimer(false);
    }
    
	public void DamageWave(int waveNumber, int damage = 100)
	{
		// Damage only reaches waves currently active, and only their living enemies.
		if (activeEnemyWaves.Contains(waveNumber))
		{
			List<EnemyBase> enemies = enemyWaves[waveNumber];
			foreach (var enemy in enemies)
			{
				if (enemy != null && !enemy.isDead())
					enemy.TakeDamage(damage, BaseAttackMove.TrailEffectTypes.HardKungFu, false);
			}
		}
	}

    /// <summary>
    /// Null entries are skipped. Dead enemies are still reactivated and their AI restarted, and
    /// when useReset is false they aren't reset.
    /// </summary>
    private void EnableAIForWave(List<EnemyBase> enemies, bool useReset)
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] == null)
            {
                continue;
            }
            enemies[i].gameObject.SetActive(true);
            if (useReset)
            {
                enemies[i].Reset();
            }
            enemies[i].AI.StartAI();
        }    
    }

    public void HideWave(int waveNumber)
    {
        if (!enemyWaves.ContainsKey(waveNumber))
        {
            Debug.LogErrorFormat("Enemy Wave {0} was not found which means it can not be Hidden", waveNumber);
            return;
        }

        // The wave stops counting as active even if its enemies are all dead already.
        activeEnemyWaves.Remove(waveNumber);
        List<EnemyBase> enemies = enemyWaves[waveNumber];

        // Disable the wave
        for (int i = 0; i < enemies.Count; i++)
        {
            // Check for null enemies which can happen when a wave spawns new enemies
            // and we stop the current waves so they are null but we don't remove the null ref
            if (enemies[i] != null && !enemies[i].isDead())
            {
                enemies[i].AI.StopAI();
                enemies[i].gameObject.SetActive(false);
            }
        }    
    }

    /// <summary>
    /// HideWave changes only activeEnemyWaves, not enemyWaves, so the key enumeration isn't
    /// disturbed.
    /// </summary>
    public void HideAllWaves()
    {
        // Disable the wave
        foreach (int waveNumber in enemyWaves.Keys)
        {
            HideWave(waveNumber);
        }
    }

    #endregion

    #region Enemy Waves Tracking

    /// <summary>
    /// Creates the wave's list on first use. A duplicate enemy is logged and not added again.
    /// </summary>
    public void AddEnemyToWaveManager(EnemyBase enemy)
    {
        List<EnemyBase> waveEnemies = null;
        if (!enemyWaves.ContainsKey(enemy.WaveNumber))
        {
            waveEnemies = new List<EnemyBase>();
            enemyWaves.Add(enemy.WaveNumber, waveEnemies);
        }
        else
        {
            waveEnemies = enemyWaves[enemy.WaveNumber];
        }

        if (!waveEnemies.Contains(enemy))
        {
            waveEnemies.Add(enemy);
        }
        else
        {
            Debug.LogError("Tried to add an enemy to a wave it was already in");
        }

        enemyWaves[enemy.WaveNumber] = waveEnemies;
    }

    /// <summary>
    /// The wave's list stays in the dictionary even when emptied, so SpawnNextWave can still pick
    /// it.
    /// </summary>
    public void RemoveEnemyFromWaveManager(EnemyBase enemy)
    {
        if (enemyWaves.ContainsKey(enemy.WaveNumber))
        {
            enemyWaves[enemy.WaveNumber].Remove(enemy);
        }
    }
    
    #endregion

    #region Public Properties

    /// <summary>
    /// Builds a new list on each call. InsertRange at 0 puts later active waves first: active [1,
    /// 2] yields wave 2's enemies, then wave 1's. Null and dead entries are included.
    /// </summary>
    public List<EnemyBase> GetActiveEnemies()
    {
        List<EnemyBase> enemies = new List<EnemyBase>();

        for (int i = 0; i < activeEnemyWaves.Count; i++)
        {
            enemies.InsertRange(0, enemyWaves[activeEnemyWaves[i]]);
        }

        return enemies;
    }

    /// <summary>
    /// Returns the internal dictionary itself, not a copy.
    /// </summary>
    public Dictionary<int, List<EnemyBase>> GetEnemyWaves()
    {
        return enemyWaves;
    }

    /// <summary>
    /// An unknown wave counts as finished. Active status isn't checked, so a never-spawned wave
    /// with living enemies reports false.
    /// </summary>
    public bool IsWaveFinished(int waveNumber)
    {
        if (!enemyWaves.ContainsKey(waveNumber))
        {
            return true;
        }

        List<EnemyBase> enemies = enemyWaves[waveNumber];
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null && !enemies[i].isDead())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True only when exactly one living enemy remains in a wave that is currently active. Unknown
    /// or inactive waves return false.
    /// </summary>
    public bool IsLastEnemyOfWave(int waveNumber)
    {
        if (!enemyWaves.ContainsKey(waveNumber) || !activeEnemyWaves.Contains(waveNumber))
        {
            return false;
        }

        List<EnemyBase> enemies = enemyWaves[waveNumber];
        int aliveEnemyCount = 0;
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null && !enemies[i].isDead())
            {
                aliveEnemyCount++;
            }
        }

        if (aliveEnemyCount == 1)
        {
            return true;
        }

        return false;
    }

    #endregion
}
