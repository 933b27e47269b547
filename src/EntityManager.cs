/*
 * Acts as the hub for enemies. It creates a WaveManager, a ContinuousWaveManager and an
 * AttackManager in Awake and ticks them every Update. Enemies register, unregister and die through
 * it and are routed to the wave or continuous manager by their Type, and the attack manager is
 * told about unregistrations and deaths. Start asks every active EnemyBase in the scene to
 * register, shows wave 0 and hides all other waves. An optional timer raises a focus-mode flag on
 * an interval; other code polls the flag through ShouldTriggerFocusMode and clears it through
 * ResetFocusModeIntervalTimer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EntityManager : Singleton<EntityManager>
{
    public float InnerCircleDistance = 1.4f;
    public float OuterCircleDistance = 4f;

    public bool DisableAllAI;
    public bool DisableAllMovement;

    [Space(10)]
    public bool doNotReturnToArena;

    [Space(10)]
    public GameObject[] Spawners;

    [Space(20)]
    public bool triggerFocusAtSpecificIntervals;
    public float focusModeStartIntervalInSec = 30f;
    public int triggerFocusModeVolleys = 1;
    /// <summary>
    /// A negative value means the timer is not running; the update step then starts it. Otherwise
    /// it holds an absolute Time.timeSinceLevelLoad deadline.
    /// </summary>
    private float focusModeStartTimer = -1f;
    private bool triggerFocusMode;

    /// <summary>
    /// Only OnEnemyDeath increments this, and nothing here resets it.
    /// </summary>
    internal int numEnemiesKilled;

    private WaveManager waveManager;
    public WaveManager WaveManager { get { return waveManager; } }

    private ContinuousWaveManager continuousWaveManager;
    public ContinuousWaveManager ContinuousWaveManager { get { return continuousWaveManager; } }

    private AttackManager attackManager;
    public AttackManager AttackManager { get { return attackManager; } }

    private EntityTunablesComponent entityTunables;
    /// <summary>
    /// Awake only logs a missing EntityTunablesComponent, so reading Tunables without one throws.
    /// </summary>
    public EntityTunables Tunables { get { return entityTunables.Tunables; } }

    /// <summary>
    /// Holds enemies killed since the last HideDeadEnemies call, which clears the list.
    /// </summary>
    private List<EnemyBase> deadEnemies;

    protected override void Awake()
    {
        base.Awake();
        // The managers are created here so they already exist when Start makes the scene's enemies
        // register.
        entityTunables = GetComponent<EntityTunablesComponent>();
        if (entityTunables == null) { Debug.LogError("EntityManager does not have EntityTunablesComponent"); }

        waveManager = new WaveManager();
        continuousWaveManager = new ContinuousWaveManager();
        attackManager = new AttackManager();
        deadEnemies = new List<EnemyBase>();
    }

    void Start()
    {
        EnemyBase[] e = FindObjectsOfType<EnemyBase>();

        if(e != null)
        {
            for(int i = 0; i < e.Length; i++)
            {
                if(e[i] != null)
                {
                    e[i].RegisterEnemy();
                }
            }
        }

        // Shows wave 0 and hides every other wave key that GetEnemyWaves reports.
        waveManager.SpawnWave(0, false);
        foreach (KeyValuePair<int, List<EnemyBase>> kvp in waveManager.GetEnemyWaves())
        {
            if (kvp.Key != 0)
            {
                waveManager.HideWave(kvp.Key);
            }
        }

        continuousWaveManager.Start();

        // The forced reset sets the first focus deadline one full interval after level load, for
        // example 30 s with the default.
        ResetFocusModeIntervalTimer(true);
    }
	
	// Update is called once per frame
	void Update()
    {
        if(waveManager != null)
        {
            waveManager.Update();
        }

        if(continuousWaveManager != null)
        {
            continuousWaveManager.Update();
        }

        if(attackManager != null)
        {
            attackManager.Update();
        }

        UpdateFocusModeIntervalTimer();
    }

    /// <summary>
    /// An enemy whose type is neither Wave nor Continuous is only logged and is not stored
    /// anywhere.
    /// </summary>
    public void RegisterEnemy(EnemyBase enemy)
    {
        switch(enemy.Type)
        {
            case EnemyType.Wave:
                waveManager.AddEnemyToWaveManager(enemy);
                break;
            case EnemyType.Continuous:
                continuousWaveManager.AddEnemyToWaveManager(enemy);
                break;
            default:
                Debug.LogErrorFormat("Enemy with invalid type \"{0}\" attempted to Register with EnemyManager", enemy.Type);
                break;
        }
    }

    public void UnregisterEnemy(EnemyBase enemy)
    {
        // The attack manager is told first, even when the type turns out to be invalid.
        attackManager.OnEnemyUnregistered(enemy);

        switch (enemy.Type)
        {
            case EnemyType.Wave:
                waveManager.RemoveEnemyFromWaveManager(enemy);
                break;
            case EnemyType.Continuous:
                continuousWaveManager.RemoveEnemyFromWaveManager(enemy);
                break;
            default:
                Debug.LogErrorFormat("Enemy with type \"{0}\" attempted to Unregister with EnemyManager", enemy.Type);
                break;
        }
    }

    public List<EnemyBase> GetActiveEnemies()
    {
        List<EnemyBase> activeEnemies = new List<EnemyBase>();
        // The result is a new list each call; continuous enemies are inserted at the front, so
        // they come before wave enemies.
        activeEnemies.InsertRange(0, waveManager.GetActiveEnemies());
        activeEnemies.InsertRange(0, continuousWaveManager.GetActiveEnemies());

        return activeEnemies;
    }

    public void OnEnemyDeath(EnemyBase enemy)
    {
        numEnemiesKilled++;
        deadEnemies.Add(enemy);
        attackManager.OnEnemyDeath(enemy);
        // There is no default case, but an enemy of any other type is still counted and queued in
        // deadEnemies.
        switch (enemy.Type)
        {
            case EnemyType.Wave:
                waveManager.OnEnemyDeath(enemy);
                break;
            case EnemyType.Continuous:
                continuousWaveManager.OnEnemyDeath(enemy);
                break;
        }
    }
    public void ReturnToArenaMode() {
        if(!this.doNotReturnToArena) {
            GameManager.Instance.SwitchToArena(false);
        }
    }

    public void SwitchEnemyMaterialsForGameMode()
    {
        List<EnemyBase> enemies = GetActiveEnemies();
        for(int i = 0; i < enemies.Count; i++)
        {
            if(enemies[i] != null)
            {
                enemies[i].SwitchMaterialForGameMode();
            }
        }
    }

    public void HideActiveEnemies()
    {
        List<EnemyBase> enemies = GetActiveEnemies();
        for(int i = 0; i < enemies.Count; i++)
        {
            if(enemies[i] != null)
                enemies[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only enemies still reporting isDead get their renderers disabled, yet the whole list is
    /// cleared, so an enemy no longer dead is dropped without being hidden.
    /// </summary>
    public void HideDeadEnemies()
    {
        if(deadEnemies == null || deadEnemies.Count <= 0)
        {
            return;
        }

        for(int i = 0; i<deadEnemies.Count; i ++)
        {
            if(deadEnemies[i] != null && deadEnemies[i].isDead())
            {
                deadEnemies[i].DisableRenderers();
            }
        }

        deadEnemies.Clear();
    }

    public bool HasTriggeredFocusMode(EnemyBase enemy)
    {
        if(attackManager == null) { return false; }

        return attackManager.HasTriggeredFocusMode(enemy);
    }

    public bool IsLastEnemyOfWave(EnemyBase enemy)
    {
        // A non-wave enemy always gets false, whatever its WaveNumber holds.
        if (enemy.Type != EnemyType.Wave || waveManager == null) { return false; }

        return waveManager.IsLastEnemyOfWave(enemy.WaveNumber);
    }

    private void UpdateFocusModeIntervalTimer()
    {
        // The timer only advances while the feature is on and the game is not already in Focus
        // mode. Once the deadline passes, the flag stays latched true until
        // ResetFocusModeIntervalTimer clears it.
        if (triggerFocusAtSpecificIntervals && GameManager.Instance.GameMode != GameManager.GameModes.Focus)
        {
            if (focusModeStartTimer < 0f)
            {
                ResetFocusModeIntervalTimer(true);
                return;
            }

            if (focusModeStartTimer < Time.timeSinceLevelLoad && !triggerFocusMode)
            {
                triggerFocusMode = true;
            }
        }
    }
    internal void ResetFocusModeIntervalTimer(bool forceReset = false)
    {
        if (triggerFocusAtSpecificIntervals)
        {
            // A forced reset, or a reset after the flag was raised, sets a full interval.
            // Otherwise, if less than 5 s remain, which includes a deadline already passed or the
            // -1 start value, the deadline moves to 4–6 s from now; with more time left it is kept
            // as is. For example, with no flag raised at t=100 and a deadline of 103, the new
            // deadline lands between 104 and 106. The flag is cleared in every case.
            if (forceReset || triggerFocusMode)
            {
                focusModeStartTimer = Time.timeSinceLevelLoad + focusModeStartIntervalInSec;
            } else if((focusModeStartTimer - Time.timeSinceLevelLoad) < 5f)
            {
                focusModeStartTimer = Time.timeSinceLevelLoad + UnityEngine.Random.Range(4f, 6f);
            }
            triggerFocusMode = false;
        }
    }

    public bool ShouldTriggerFocusMode()
    {
        return triggerFocusAtSpecificIntervals && triggerFocusMode;
    }
}
