/*
 * A serializable attack pattern: an ordered list of elements plus the flags and weight that
 * FocusAttackDecision uses when choosing among patterns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FocusAttackPattern
{
    public bool UseAsFirstPattern;
    public bool UseOnlyOnce;
    /// <summary>
    /// Range only limits the Inspector slider; the default weight is 100.
    /// </summary>
    [Range(0, 100)]
    public float PatternWeight = 100;
    public List<FocusAttackPatternElement> Attacks;
    /// <summary>
    /// Runtime flag that Unity doesn't serialize because it is internal. It is set when a
    /// UseOnlyOnce pattern is picked.
    /// </summary>
    internal bool IsAlreadyUsed;

    public FocusAttackPattern()
    {
        Attacks = new List<FocusAttackPatternElement>();
    }

    /// <summary>
    /// Copies the elements one by one; IsAlreadyUsed starts false in the copy.
    /// </summary>
    public FocusAttackPattern(FocusAttackPattern NewFocusAttackPattern)
    {
        UseAsFirstPattern = NewFocusAttackPattern.UseAsFirstPattern;
        UseOnlyOnce = NewFocusAttackPattern.UseOnlyOnce;
        PatternWeight = NewFocusAttackPattern.PatternWeight;
        Attacks = new List<FocusAttackPatternElement>();
        if (NewFocusAttackPattern.Attacks != null && NewFocusAttackPattern.Attacks.Count > 0)
        {
            for (int i = 0; i < NewFocusAttackPattern.Attacks.Count; i++)
            {
                Attacks.Add(new FocusAttackPatternElement(NewFocusAttackPattern.Attacks[i]));
            }
        }
    }
}
