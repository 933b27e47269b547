/*
 * Holds a named defense decision made of a health requirement plus weighted lists of defense
 * actions, one of which is picked at random by weight through GetRandomPatternIndex. The copy
 * constructor builds a new requirement and new PatternList objects from the source.
 */
using System;
using UnityEngine;

[Serializable]
public class DefenseDecision : BaseDecision
{
    public string DecisionName;

    public HealthDecisionRequirement HealthRequirement;

    public PatternList[] DefensePatterns;

    public DefenseDecision()
    {
        HealthRequirement = new HealthDecisionRequirement();
        DefensePatterns = new PatternList[0];
    }

    public DefenseDecision(DefenseDecision NewDefenseDecision)
    {
        DecisionName = NewDefenseDecision.DecisionName;

        HealthRequirement = new HealthDecisionRequirement(NewDefenseDecision.HealthRequirement);

        DefensePatterns = new PatternList[NewDefenseDecision.DefensePatterns.Length];

        for (int i = 0; i < NewDefenseDecision.DefensePatterns.Length; ++i)
        {
            DefensePatterns[i] = new PatternList(NewDefenseDecision.DefensePatterns[i]);
        }
    }

    public PatternList GetRandomPatternList()
    {
        // Weights are gathered in list order, so the index that comes back maps straight into
        // DefensePatterns.
        float[] weights = new float[DefensePatterns.Length];
        for (int i = 0; i < weights.Length; i++)
        {
            weights[i] = DefensePatterns[i].PatternWeight;
        }

        // A failed roll (all weights 0, as a new list holds) falls back to the first list.
        return DefensePatterns[Mathf.Max(0, GetRandomPatternIndex(weights))];
    }
}

[Serializable]
public class PatternList
{    
    public DefenseAction[] Patterns;

    [Range(0,100)]
    public float PatternWeight;

    public PatternList()
    {
        Patterns = new DefenseAction[0];
        PatternWeight = 0;
    }

    public PatternList(PatternList NewPatternList)
    {
        // The array reference is shared, not cloned, so changing an element through one copy shows
        // in the other.
        Patterns = NewPatternList.Patterns;
        PatternWeight = NewPatternList.PatternWeight;
    }
}
