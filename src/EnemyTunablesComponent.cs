/*
 * Stores easy, normal and hard EnemyTunables for one enemy and serves the set matching the current
 * game difficulty, along with a sequencer for focus attacks. GetNextFocusAttack walks the current
 * focus pattern one attack at a time. It picks a new random pattern when the current one runs out,
 * and a new decision when the health requirement fails or the volley requirement is met. The
 * cooldown and block-count getters read the decision chosen there.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EnemyTunablesComponent : MonoBehaviour
{
    [SerializeField]
    private EnemyTunables normal = new EnemyTunables();
    [SerializeField]
    private EnemyTunables hard = new EnemyTunables();
    [SerializeField]
    private EnemyTunables easy = new EnemyTunables();

    /// <summary>
    /// Index of the last attack returned from CurrentFocusPattern. -1 means none yet, so the next
    /// call starts at 0.
    /// </summary>
    int FocusAttackIndex = -1;
    private EnemyBase Enemy;
    private FocusAttackPattern CurrentFocusPattern;
    private FocusAttackDecision CurrentFocusDecision;
    /// <summary>
    /// Number of patterns picked since the decision last changed. GetRandomFocusDecision resets it
    /// to zero.
    /// </summary>
    private int VolleyCount;

    public GameManager.GameDifficulty EditingMode { get; set; }

    void Start()
    {
        Enemy = gameObject.GetComponent<EnemyBase>();
    }

    /// <summary>
    /// Re-evaluated on every read, so callers get the set for the difficulty at that moment. An
    /// unrecognised difficulty logs an error and falls back to normal.
    /// </summary>
    public EnemyTunables Tunables
    {
        get
        {
            switch (GameManager.Difficulty)
            {
                case GameManager.GameDifficulty.Hard:
                    return hard;
                case GameManager.GameDifficulty.Normal:
                    return normal;
                case GameManager.GameDifficulty.Easy:
                    return easy;
                default:
                    Debug.LogErrorFormat("Unsupported GameDifficulty: {0}", GameManager.Difficulty);
                    return normal;
            }
        }
    }

    public void ClearCurrentDecision()
    {
        CurrentFocusDecision = null;
    }

    public EnemyTunables NormalTunables
    {
        get
        {
            return normal;
        }
        set
        {
            normal = value;
        }
    }
    public EnemyTunables HardTunables
    {
        get
        {
            return hard;
        }
        set
        {
            hard = value;
        }
    }
    public EnemyTunables EasyTunables
    {
        get
        {
            return easy;
        }
        set
        {
            easy = value;
        }
    }

    /// <summary>
    /// Overwrites only the current difficulty's attack decisions. The replacement is one decision
    /// valid from 0 to 100 percent health, holding a single weight-100 pattern of two attacks.
    /// </summary>
    public void UseDefaultAttackPattern ()
    {
        Tunables.AttackDecisions = new AttackDecision [1];
        Tunables.AttackDecisions [0] = new AttackDecision ();
        Tunables.AttackDecisions [0].HealthRequirement.UpperPercent = 100f;
        Tunables.AttackDecisions [0].HealthRequirement.LowerPercent =  0f;
        Tunables.AttackDecisions [0].AttackPatterns.Add (new AttackPattern ());
        Tunables.AttackDecisions [0].AttackPatterns [0].PatternWeight = 100f;
        Tunables.AttackDecisions [0].AttackPatterns [0].Attacks.Add (AttackTypes.Thug_Light_Hook_HeadLeft);
        Tunables.AttackDecisions [0].AttackPatterns [0].Attacks.Add (AttackTypes.Thug_Light_Jap_HeadRight);
    }

    public void UseDefaultDefensePattern ()
    {
        // setup a DefenseDecision and defense pattern that allows the player
        // to enter focus mode
        Tunables.DefenseDecisions = new DefenseDecision [1];
        Tunables.DefenseDecisions [0] = new DefenseDecision ();
        Tunables.DefenseDecisions [0].HealthRequirement.UpperPercent = 100f;
        Tunables.DefenseDecisions [0].HealthRequirement.LowerPercent =  0f;
        Tunables.DefenseDecisions [0].DefensePatterns = new PatternList [1];
        Tunables.DefenseDecisions [0].DefensePatterns [0] = new PatternList ();
        Tunables.DefenseDecisions [0].DefensePatterns [0].PatternWeight = 100f;
        Tunables.DefenseDecisions [0].DefensePatterns [0].Patterns = new DefenseAction [1];
        Tunables.DefenseDecisions [0].DefensePatterns [0].Patterns [0] = DefenseAction.TakeHit;
    }

    public FocusAttackPatternElement GetNextFocusAttack()
    {
        // Example: a pattern of three attacks yields indexes 0, 1 and 2. After index 2,
        // IsLastAttackInPattern is true (3 >= 3), so the next call picks a new pattern, resets the
        // index to -1 and returns index 0. Clamping keeps the index inside a shorter pattern.
        if (CurrentFocusDecision == null || !CurrentFocusDecision.HealthRequirement.IsRequirementMet(Enemy))
        {
            CurrentFocusDecision = GetRandomFocusDecision();
            GetRandomFocusPattern();
        }
        else if (IsLastAttackInPattern())
        {
            GetRandomFocusPattern();
        }

        FocusAttackPatternElement retVal = null;
        // Returns null when no pattern has been chosen or the pattern has no attacks.
        if (CurrentFocusPattern != null && CurrentFocusPattern.Attacks != null && CurrentFocusPattern.Attacks.Count > 0)
        {
            FocusAttackIndex = Mathf.Clamp(FocusAttackIndex + 1, 0, CurrentFocusPattern.Attacks.Count - 1);
            retVal = CurrentFocusPattern.Attacks[FocusAttackIndex];
        }
        return retVal;
    }

    public bool IsLastAttackInPattern()
    {
        bool retVal = true;
        if (CurrentFocusPattern != null && CurrentFocusPattern.Attacks != null)
        {
            // With no pattern the answer is true, which makes GetNextFocusAttack pick one.
            retVal = (FocusAttackIndex + 1) >= CurrentFocusPattern.Attacks.Count;
        }
        return retVal;
    }

    private void GetRandomFocusPattern()
    {
        FocusAttackIndex = -1;
        if (CurrentFocusDecision != null)
        {
            if (CurrentFocusDecision.DidMeetVolleyRequirement(VolleyCount))
                CurrentFocusDecision = GetRandomFocusDecision();
            FocusAttackPattern focusAttackPattern = CurrentFocusDecision.GetRandomAttackPattern();
            // A null pattern from the decision leaves the previous CurrentFocusPattern in place.
            // VolleyCount is incremented whether or not a pattern was found.
            if (focusAttackPattern != null)
            {
                CurrentFocusPattern = focusAttackPattern;
            }
        }
        ++VolleyCount;
    }

    private FocusAttackDecision GetRandomFocusDecision()
    {
        ResetVolleyCount();
        List<int> possibleIndexes = new List<int>();
        FocusAttackDecision decision = null;
        for (int i = 0; i < Tunables.FocusAttackDecisions.Length; ++i)
        {
            decision = Tunables.FocusAttackDecisions[i];
            // A candidate must differ from the current decision, meet the health requirement and
            // have Volleys of 0 or more. One candidate is picked uniformly. With none, the current
            // decision is kept, and it may be null.
            if (decision != null && decision != CurrentFocusDecision && decision.HealthRequirement.IsRequirementMet(Enemy) && decision.Volleys > -1)
                possibleIndexes.Add(i);
        }

        int nextIndex = -1;
        if (possibleIndexes.Count > 0)
        {
            int i = UnityEngine.Random.Range(0, possibleIndexes.Count);
            nextIndex = Mathf.Clamp(possibleIndexes[i], 0, Tunables.FocusAttackDecisions.Length - 1);
        }

        FocusAttackDecision retVal = CurrentFocusDecision;
        if (nextIndex >= 0)
            retVal = Tunables.FocusAttackDecisions[nextIndex];
        return retVal;
    }

    private void ResetVolleyCount()
    {
        VolleyCount = 0;
    }

    /// <summary>
    /// Without a decision, these fall back to a 2 second cooldown and a block count of 1.
    /// </summary>
    public float GetCurrentDecisionCooldown()
    {
        if (CurrentFocusDecision != null)
        {
            return CurrentFocusDecision.GetCurrentDecisionCooldown ();
        }
        else return 2f;
    }
    public int GetCurrentDecisionMaxBlockCount()
    {
        if (CurrentFocusDecision != null)
        {
            return CurrentFocusDecision.GetCurrentDecisionMaxBlockCount ();
        }
        else return 1;
    }
}
