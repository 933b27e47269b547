/*
 * A serializable focus-mode attack decision holding a health requirement, a block limit, a volley
 * count, a cooldown range and a list of weighted attack patterns. GetRandomAttackPattern picks the
 * next pattern. On the first call it prefers a pattern flagged as first. It then excludes the
 * previous pick and spent single-use patterns from the weighted candidates, and keeps UI-element
 * patterns out for a number of picks after the last UI pick.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class FocusAttackDecision : BaseDecision
{
    /// <summary>
    /// Number of picks, counted from the start or after a UI-element pick, during which UI-element
    /// patterns are excluded from the candidates.
    /// </summary>
    private const int TurnCountForAllowingUIElement = 2;
    public string DecisionName;
    public HealthDecisionRequirement HealthRequirement;

    // How many times the enemy can block in a row.
    public int MaxBlockCount;

    // In this case, FocusAttackPattern are ortogonal to Volleys..
    public List<FocusAttackPattern> AttackPatterns;
    /// <summary>
    /// Decremented on each pick without a UI element and reset to TurnCountForAllowingUIElement on
    /// a pick with one. While it is above zero, UI patterns are filtered out; zero or below allows
    /// them.
    /// </summary>
    private int DontAllowUIElement;

    // Number of volleys (attack patterns) from the enemy before losing their turn.
    public int Volleys = 1;

    // Minimum length in seconds for the enemy after they have attacked before attacking again.
    public float CooldownMin = 2;

    // Maximum length in seconds for the enemy after they have attacked before attacking again.
    public float CooldownMax = 4;

    /// <summary>
    /// Index of the previous pick, -1 until the first pick. Only while it is -1 can a
    /// UseAsFirstPattern pattern win outright.
    /// </summary>
    private int LastAttackPatternIndex = -1;

    public FocusAttackDecision()
    {
        HealthRequirement = new HealthDecisionRequirement();
        AttackPatterns = new List<FocusAttackPattern>();
        DontAllowUIElement = TurnCountForAllowingUIElement;
    }

    /// <summary>
    /// Deep-copies the patterns without their IsAlreadyUsed flags. Unlike the default constructor,
    /// it leaves DontAllowUIElement at 0, so the copy may pick UI patterns straight away.
    /// </summary>
    public FocusAttackDecision(FocusAttackDecision NewFocusAttackDecision)
    {
        DecisionName = NewFocusAttackDecision.DecisionName;
        HealthRequirement = new HealthDecisionRequirement(NewFocusAttackDecision.HealthRequirement);
        Volleys = NewFocusAttackDecision.Volleys;
        CooldownMin = NewFocusAttackDecision.CooldownMin;
        CooldownMax = NewFocusAttackDecision.CooldownMax;
        MaxBlockCount = NewFocusAttackDecision.MaxBlockCount;

        AttackPatterns = new List<FocusAttackPattern>();
        if (NewFocusAttackDecision.AttackPatterns != null && NewFocusAttackDecision.AttackPatterns.Count > 0)
        {
            for (int i = 0; i < NewFocusAttackDecision.AttackPatterns.Count; i++)
            {
                AttackPatterns.Add(new FocusAttackPattern(NewFocusAttackDecision.AttackPatterns[i]));
            }
        }
    }

    public FocusAttackPattern GetRandomAttackPattern()
    {
        if (AttackPatterns == null || AttackPatterns.Count == 0)
            return null;

        List<int> CandidatePatterns = new List<int>();

        for (int i = 0; i < AttackPatterns.Count; i++)
        {
            // The lowest-index UseAsFirstPattern pattern is returned at once. This ignores the
            // single-use and UI filters and leaves DontAllowUIElement unchanged.
            if (LastAttackPatternIndex == -1 && AttackPatterns[i].UseAsFirstPattern)
            {
                LastAttackPatternIndex = i;
                if (AttackPatterns[i].UseOnlyOnce)
                {
                    AttackPatterns[i].IsAlreadyUsed = true;
                }

                return AttackPatterns[i];
            }
            else
            {
                if (AttackPatterns[i].UseOnlyOnce && AttackPatterns[i].IsAlreadyUsed)
                    continue;

                if (LastAttackPatternIndex != i)
                {
                    if (DontAllowUIElement > 0)
                    {
                        if (!IsPatternContainsUIElement(AttackPatterns[i]))
                            CandidatePatterns.Add(i);
                    }
                    else
                    {
                        CandidatePatterns.Add(i);
                    }
                }
            }
        }

        int ChosenIndex = -1;
        if (CandidatePatterns.Count > 0)
        {
            var Weights = new float[CandidatePatterns.Count];
            for (var i = 0; i < Weights.Length; i++)
            {
                Weights[i] = AttackPatterns[CandidatePatterns[i]].PatternWeight;
            }

            // A negative index from the weighted roll falls back to the previous pattern.
            int RandomPatternIndex = GetRandomPatternIndex(Weights);
            if (RandomPatternIndex < 0)
            {
                ChosenIndex = LastAttackPatternIndex;
            }
            else
            {
                ChosenIndex = CandidatePatterns[RandomPatternIndex];
            }
        }
        else
        {
            // Just in case we decided to handle all of the pattern restriction.. for example if dontAllowUIElement > 0 and Candidate == 0
            ChosenIndex = 0;
        }

        // Covers a -1 fallback when no pick has happened yet. With no candidates, index 0 is used
        // even if it is the previous, a used or a UI pattern.
        if (ChosenIndex < 0)
        {
            ChosenIndex = 0;
        }

        // Example: starting at 2, two picks without a UI element bring the counter to 0, after
        // which UI patterns are candidates again. Picking one resets it to 2.
        if (IsPatternContainsUIElement(AttackPatterns[ChosenIndex]))
        {
            DontAllowUIElement = TurnCountForAllowingUIElement;
        }
        else
        {
            DontAllowUIElement--;
        }

        LastAttackPatternIndex = ChosenIndex;

        if (AttackPatterns[ChosenIndex].UseOnlyOnce)
        {
            AttackPatterns[ChosenIndex].IsAlreadyUsed = true;
        }

        return AttackPatterns[ChosenIndex];
    }

    /// <summary>
    /// True when any attack in the pattern has a UIElement; false for a null pattern or a null
    /// attack list.
    /// </summary>
    public bool IsPatternContainsUIElement(FocusAttackPattern Pattern)
    {
        bool IsUIElement = false;

        if (Pattern != null && Pattern.Attacks != null)
        {

            for (int i = 0; i < Pattern.Attacks.Count; i++)
            {
                if (Pattern.Attacks[i].UIElement != null)
                    return true;
            }
        }
        return IsUIElement;
    }

    public float GetCurrentDecisionCooldown()
    {
        // The float overload of Random.Range includes both ends, so the defaults give 2 to 4
        // seconds.
        return UnityEngine.Random.Range(CooldownMin, CooldownMax);
    }

    public int GetCurrentDecisionMaxBlockCount()
    {
        return MaxBlockCount;
    }

    /// <summary>
    /// Met once VolleyCount reaches Volleys; with the default of 1, a single volley suffices.
    /// </summary>
    internal bool DidMeetVolleyRequirement(int VolleyCount)
    {
        return VolleyCount >= Volleys;
    }
}
