/*
 * Decides which enemies may attack Shuyan and how each one behaves around the player. Each Update
 * rebuilds attackerQueue from EntityManager's active enemies, drops those that can't attack, and
 * sorts the rest with AttackPriorityComparer, so the nearest or already comboing enemies come
 * first. StartCombo hands out a limited number of attack slots under two cooldowns, and
 * GetAttackStatus maps an enemy's queue position to Attack, InnerCircle or OuterCircle. Focus mode
 * is recorded in NextFocusEnemy. A granted combo can also start a random focus mode that overrides
 * the enemy's volley count until FocusModeEnded restores it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackManager
{
    /// <summary>
    /// Enemy picked for focus mode but not yet in it. While it is non-null, TriggerFocusMode
    /// refuses a new enemy and GetAttackStatus reports focus statuses.
    /// </summary>
    EnemyBase NextFocusEnemy;
    /// <summary>
    /// Rebuilt and re-sorted on every Update. Index 0 is the highest attack priority.
    /// </summary>
    List<EnemyBase> attackerQueue;
    AttackPriorityComparer priorityComparer;
    /// <summary>
    /// Enemies currently holding an attack slot. Its size is capped by SimultaneousAttackingEnemies
    /// in StartCombo.
    /// </summary>
    List<EnemyBase> currentAttackersSlot;
    EnemyAttackControl overrideAttackControl;
    bool isAttackControlOverridden;

    EnemyBase lastEnemyToAttack;
    /// <summary>
    /// float.MaxValue means no attack has been granted yet. It makes the first StartCombo check
    /// false, and the second check excludes it explicitly.
    /// </summary>
    float timeWhenLastAttackHappened = float.MaxValue;

    EnemyBase lastRandomFocusEnemy;
    /// <summary>
    /// Volley value the enemy had before a random focus mode overwrote it. FocusModeEnded writes it
    /// back.
    /// </summary>
    int lastRandomFocusEnemyVolley;

    public AttackManager()
    {
        attackerQueue = new List<EnemyBase>();
        priorityComparer = new AttackPriorityComparer();
        currentAttackersSlot = new List<EnemyBase>();
        NextFocusEnemy = null;
        // At this point no override is set, so this resets the tunables' default attack control.
        // EntityManager and its Tunables must already exist when this is constructed.
        GetAttackControl().Reset();
    }

    #region Queue Updates

    /// <summary>
    /// The queue must be rebuilt before anything reads it, because GetAttackStatus and StartCombo
    /// both depend on its contents from this call.
    /// </summary>
    public void Update()
    {
        SortPriorityQueue();
        ResetAttackControlIfRequired();
    }

    /// <summary>
    /// Frees the enemy's slot and drops it from the queue straight away, so it counts nowhere until
    /// the next Update rebuilds the queue.
    /// </summary>
    public void OnEnemyDeath(EnemyBase enemy)
    {
        EndedCombo(enemy);
        attackerQueue.Remove(enemy);
    }
    
    public void OnEnemyUnregistered(EnemyBase enemy)
    {
        EndedCombo(enemy);
        attackerQueue.Remove(enemy);
    }

    /// <summary>
    /// Returns true if the enemy may attack now, and records it as the last attacker. Worked trace:
    /// a grant at t=10 means the same enemy is refused at t=12 (inside 1–5 s) when others are
    /// queued. Any enemy is refused at t=10.05 (inside 0.1 s). The same enemy is allowed again at
    /// t=16.
    /// </summary>
    public bool StartCombo(EnemyBase enemy)
    {
        // Do not allow the same enemy to attack more than once in a row
        // and no less than 1 second ago and no more than 5
        if (lastEnemyToAttack == enemy && attackerQueue.Count > 1
            && timeWhenLastAttackHappened + 1.0f < Time.time
            && timeWhenLastAttackHappened + 5.0f > Time.time)
        {
            return false;
        }

        // Secondary cool down
        if (timeWhenLastAttackHappened != float.MaxValue
            && timeWhenLastAttackHappened + 0.1f > Time.time)
        {
            return false;
        }

        // If the enemy is already in the list of attackers then return true
        if (currentAttackersSlot.Contains(enemy))
        {
            lastEnemyToAttack = enemy;
            timeWhenLastAttackHappened = Time.time;
            CheckAndTriggerRandomFocusMode(enemy);
            return true;
        }

        // Otherwise, if we have free slots
        if ((attackerQueue.Count > 0)
            && (currentAttackersSlot.Count < Singleton<EntityManager>.Instance.Tunables.SimultaneousAttackingEnemies))
        {
            currentAttackersSlot.Add(enemy);
            lastEnemyToAttack = enemy;
            timeWhenLastAttackHappened = Time.time;
            CheckAndTriggerRandomFocusMode(enemy);
            return true;
        }
        else
        {
            return false;
        }
    }

    public void EndedCombo(EnemyBase enemy)
    {
        if (currentAttackersSlot.Contains(enemy))
        {
            currentAttackersSlot.Remove(enemy);
        }
    }

    public bool IsComboing(EnemyBase enemy)
    {
        return currentAttackersSlot.Contains(enemy);
    }

    #endregion

    /// <summary>
    /// Priorities are computed into the comparer's dictionary before sorting, because Compare only
    /// looks values up and never computes them.
    /// </summary>
    private void SortPriorityQueue()
    {
        attackerQueue = Singleton<EntityManager>.Instance.GetActiveEnemies();

        for (int i = 0; i < attackerQueue.Count; i++)
        {
            EnemyBase currentAttacker = attackerQueue[i];
            // If enemy not in a state where we want to track it, skip it
            if (ShouldRemoveFromQueue(currentAttacker))
            {
                // Removing in place and stepping i back keeps the next element from being skipped
                // after the shift.
                attackerQueue.RemoveAt(i);
                i--;
            }
        }

        priorityComparer.UpdateAttackPriorities(attackerQueue);
        attackerQueue.Sort(priorityComparer);
    }

    private bool ShouldRemoveFromQueue(EnemyBase enemy)
    {
        // Excludes enemies that are null, dead, disabled, following a path, have an inactive
        // behaviour tree, or aren't targeting Shuyan.
        if (enemy == null || enemy.AI == null || enemy.isDead() || enemy.AI.IsAIDisabled() || enemy.AI.IsMovementDisabled() || enemy.AI.Motor == null 
            || enemy.AI.Motor.IsFollowingPath() 
            || !enemy.AI.IsBehaviourTreeActive
            || !enemy.IsAttackTargetShuyan())
        {
            return true;
        }

        var currentDecision = enemy.AI.GetCurrentDecision();

        if (currentDecision == null)
        {
            return true;
        }

        // If the enemy decision position mode right is retreat, don't want to track it either

        if (currentDecision.Positioning == EnemyPositioning.Retreat)
        {
            return true;
        }
        if (currentDecision.Positioning == EnemyPositioning.CautiousRetreat)
        {
            return true;
        }

        // Otherwise, keep tracking it
        return false;
    }

    /// <summary>
    /// Focus mode takes precedence over queue position. Otherwise, with
    /// SimultaneousAttackingEnemies = 2 and MaxEnemiesInInnerCircle = 5, indices 0–2 get Attack
    /// (the +1 allows one extra), 3–4 get InnerCircle, and 5 or more, or absence from the queue,
    /// gets OuterCircle.
    /// </summary>
    public AttackStatus GetAttackStatus(EnemyBase enemy)
    {
        if (InFocusModeOrFocusModeTriggered())
        {
            // Reads NextFocusEnemy through EntityManager's AttackManager rather than this
            // instance's field.
            if (Singleton<EntityManager>.Instance.AttackManager.NextFocusEnemy == enemy || Singleton<FocusModeManager>.Instance.GetFocusEnemy() == enemy)
            {
                return AttackStatus.FocusModeEnemy;
            }

            return AttackStatus.FocusMode;
        }

        int attackQueueIndex = GetAttackerQueueIndex(enemy);

        if (attackQueueIndex < 0)
        {
            return AttackStatus.OuterCircle;
        }
        else if (attackQueueIndex < Singleton<EntityManager>.Instance.Tunables.SimultaneousAttackingEnemies + 1)
        {
            return AttackStatus.Attack;
        }
        else if (attackQueueIndex < Singleton<EntityManager>.Instance.Tunables.MaxEnemiesInInnerCircle)
        {
            return AttackStatus.InnerCircle;
        }
        else
        {
            return AttackStatus.OuterCircle;
        }
    }

    /// <summary>
    /// Linear scan that returns -1 when the enemy was filtered out or never queued.
    /// </summary>
    private int GetAttackerQueueIndex(EnemyBase enemy)
    {
        for (int i = 0; i < attackerQueue.Count; i++)
        {
            if (attackerQueue[i] == enemy)
            {
                return i;
            }
        }
        return -1;
    }

    #region Attack Control

    public void SetAttackControlOverride(EnemyAttackControl attackControl)
    {
        if (attackControl == null)
        {
            // Clearing the override restarts the default control from a fresh state.
            Singleton<EntityManager>.Instance.Tunables.DefaultAttackControl.Reset();
            overrideAttackControl = null;
            isAttackControlOverridden = false;
        }
        else
        {
            overrideAttackControl = attackControl;
            isAttackControlOverridden = true;
        }
    }

    public EnemyAttackControl GetAttackControl()
    {
        return isAttackControlOverridden ? overrideAttackControl
            : Singleton<EntityManager>.Instance.Tunables.DefaultAttackControl;
    }

    /// <summary>
    /// Only the default control is recycled once it completes. An override stays as it is until
    /// SetAttackControlOverride(null) is called.
    /// </summary>
    private void ResetAttackControlIfRequired()
    {
        if (GetAttackControl().IsAttackControlComplete() && !isAttackControlOverridden)
        {
            GetAttackControl().Reset();
        }
    }

    #endregion

    #region Focus Mode

    /// <summary>
    /// Only records the enemy as the next focus target. Returns false for a dead or disabled enemy,
    /// or if any focus mode is pending or running.
    /// </summary>
    public bool TriggerFocusMode(EnemyBase enemy)
    {
        if (enemy == null || enemy.isDead() || enemy.AI.IsAIDisabled() || enemy.AI.IsMovementDisabled()
            || InFocusModeOrFocusModeTriggered())
        {
            return false;
        }
        
        NextFocusEnemy = enemy;
        return true;
    }

    public void FocusModeEnded()
    {
        NextFocusEnemy = null;

        // Restores the volley count saved by TriggerRandomFocusModeWithVolleys, then forgets that
        // enemy so the value isn't restored twice.
        if (lastRandomFocusEnemy != null && lastRandomFocusEnemy.FocusController != null)
        {
            lastRandomFocusEnemy.FocusController.Volley = lastRandomFocusEnemyVolley;
            lastRandomFocusEnemy = null;
            lastRandomFocusEnemyVolley = 0;
        }

        if(Singleton<EntityManager>.Instance)
            Singleton<EntityManager>.Instance.ResetFocusModeIntervalTimer(false);
    }

    /// <summary>
    /// Halts movement before starting the focus attack, and returns whatever FocusStartAttack
    /// reports.
    /// </summary>
    public bool BeginFocusAnimation(EnemyBase enemy)
    {
        if (enemy == null || enemy.AI == null || enemy.AI.Motor == null || enemy.CombatController == null)
        {
            return false;
        }

        enemy.AI.Motor.ForceStop();
        return enemy.CombatController.FocusStartAttack();
    }

    private bool InFocusModeOrFocusModeTriggered()
    {
        return FocusModeTriggered() || Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Focus || Singleton<GameManager>.Instance.FocusModeTriggered;
    }

    private bool FocusModeTriggered()
    {
        return NextFocusEnemy != null;
    }

    public bool HasTriggeredFocusMode(EnemyBase enemy)
    {
        return enemy == NextFocusEnemy;
    }

    #endregion

    #region Force Focus Mode With Volleys

    /// <summary>
    /// Runs only after StartCombo grants an attack. EntityManager's ShouldTriggerFocusMode decides
    /// whether a forced focus mode happens.
    /// </summary>
    private void CheckAndTriggerRandomFocusMode(EnemyBase enemy)
    {
        if (Singleton<EntityManager>.Instance == null || enemy.DontUseForceFocus)
        {
            return;
        }

        if (Singleton<EntityManager>.Instance.ShouldTriggerFocusMode())
        {
            TriggerRandomFocusModeWithVolleys(enemy, Singleton<EntityManager>.Instance.triggerFocusModeVolleys);
        }
    }

    private bool TriggerRandomFocusModeWithVolleys(EnemyBase enemy, int volleys)
    {
        // Zero or negative volleys, or an empty queue, never trigger focus mode.
        if (enemy == null || attackerQueue == null || attackerQueue.Count <= 0 || volleys <= 0)
        {
            return false;
        }

        bool isFocusTriggerSuccessful = TriggerFocusMode(enemy);

        if (isFocusTriggerSuccessful)
        {
            lastRandomFocusEnemy = enemy;
            if (enemy.FocusController != null)
            {
                // The old volley is saved before it is overwritten, so FocusModeEnded can put it
                // back.
                lastRandomFocusEnemyVolley = enemy.FocusController.Volley;
                enemy.FocusController.Volley = volleys;
            }
        }

        return isFocusTriggerSuccessful;
    }

    #endregion
}

public class AttackPriorityComparer : IComparer<EnemyBase>
{
    Dictionary<EnemyBase, int> attackPriorities;

    public AttackPriorityComparer()
    {
        attackPriorities = new Dictionary<EnemyBase, int>();
    }

    /// <summary>
    /// Priority is |round(distance − threshold)|, where lower means sooner. Example: at distance
    /// 7.4 with threshold 2, this gives 5. At 1.2, round(−0.8) = −1 gives 1. Comboing enemies get
    /// 0, and every enemy gets 0 when there is no Shuyan.
    /// </summary>
    private int CalculateAttackPriority(EnemyBase enemy, bool isComboing = false)
    {
        // Player must exist! If so, use the distance
        if (Singleton<GameManager>.Instance && Singleton<GameManager>.Instance.Shuyan)
        {
            float distanceThreshold = 0f;

            if (enemy.AI != null)
            {
                distanceThreshold = enemy.AI.GetCurrentDistanceThreshold();
            }

            int distanceToPlayer = Mathf.RoundToInt(Vector3.Distance(Singleton<GameManager>.Instance.Shuyan.transform.position, enemy.EnemyTransform.position) - distanceThreshold);
            if (isComboing)
            {
                // Top priority if that enemy is comboing! So that they are first in the queue and maintain their priority
                distanceToPlayer = 0;
            }

            return Mathf.Abs(distanceToPlayer);
        }

        return 0;
    }

    public int Compare(EnemyBase a, EnemyBase b)
    {
        int aPriority;
        // An enemy missing from the dictionary reads as 0, which is the top priority.
        attackPriorities.TryGetValue(a, out aPriority);

        int bPriority;
        attackPriorities.TryGetValue(b, out bPriority);

        if (aPriority < bPriority)
        {
            // A has higher attack priority because it has a smaller distance to shuyan
            return -1;
        }
        else if (aPriority > bPriority)
        {
            // B has higher attack priority
            return 1;
        }

        // They are the same priority
        return 0;
    }

    /// <summary>
    /// Rebuilt from scratch on each sort. Dictionary.Add throws if the list holds the same enemy
    /// twice.
    /// </summary>
    public void UpdateAttackPriorities(List<EnemyBase> attackers)
    {
        attackPriorities.Clear();

        for (int i = 0; i < attackers.Count; i++)
        {
            EnemyBase currentAttacker = attackers[i];

            bool isComboing = false;

            if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
            {
                // Looks up comboing state through EntityManager's AttackManager, not through a
                // reference to the caller.
                isComboing = Singleton<EntityManager>.Instance.AttackManager.IsComboing(currentAttacker);
            }

            attackPriorities.Add(currentAttacker, CalculateAttackPriority(currentAttacker, isComboing));
        }
    }
}
