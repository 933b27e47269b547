using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AttackPattern
{
    public List<AttackTypes> Attacks;

    [Range(1.0f, 100.0f)]
    public float PatternWeight;
	public bool useAsFirst;
	public bool useOnlyOnce;

	/// <summary>
	/// Runtime-only flag; the copy constructor leaves it false, so each copy starts with its
	/// once-only patterns unused.
	/// </summary>
	internal bool alreadyUsed;

    public AttackPattern()
    {
        Attacks = new List<AttackTypes>();
        PatternWeight = 1;
    }

    /// <summary>
    /// Copies the Attacks list element by element, so editing the copy's list does not touch the
    /// source.
    /// </summary>
    public AttackPattern(AttackPattern NewAttackPattern)
    {
        PatternWeight = NewAttackPattern.PatternWeight;
		useAsFirst = NewAttackPattern.useAsFirst;
		useOnlyOnce = NewAttackPattern.useOnlyOnce;
		Attacks = new List<AttackTypes>();
        if (NewAttackPattern.Attacks != null && NewAttackPattern.Attacks.Count > 0)
        {
            for (int x = 0; x < NewAttackPattern.Attacks.Count; x++)
            {
                Attacks.Add(NewAttackPattern.Attacks[x]);
            }
        }
    }
}

[System.Serializable]
public class AttackDecision : BaseDecision {
	
	public string DecisionName;

    public EnemyPositioning Positioning;

    public HealthDecisionRequirement HealthRequirement;

	public bool useAsFirst;
	
	public bool useOnlyOnce;
	
	public float CooldownMin = 1.5f;

    public float CooldownMax = 3f;

    public int Volleys = 1;

    public List<AttackPattern> AttackPatterns;

	internal bool alreadyUsed;

	private int previousAttackPatternIndex = -1;
	
    public AttackDecision()
    {
        HealthRequirement = new HealthDecisionRequirement();
        AttackPatterns = new List<AttackPattern>();
		Positioning = EnemyPositioning.Nearest;
    }

    /// <summary>
    /// Deep copy: patterns are cloned and alreadyUsed and previousAttackPatternIndex are reset to
    /// defaults.
    /// </summary>
    public AttackDecision(AttackDecision NewAttackDecision)
    {
        DecisionName = NewAttackDecision.DecisionName;
        Positioning = NewAttackDecision.Positioning;

        HealthRequirement = new HealthDecisionRequirement(NewAttackDecision.HealthRequirement);

        CooldownMin = NewAttackDecision.CooldownMin;
        CooldownMax = NewAttackDecision.CooldownMax;
		Volleys = NewAttackDecision.Volleys;

		useAsFirst = NewAttackDecision.useAsFirst;
		useOnlyOnce = NewAttackDecision.useOnlyOnce;

        AttackPatterns = new List<AttackPattern>();
		if (NewAttackDecision.AttackPatterns != null && NewAttackDecision.AttackPatterns.Count > 0)
		{
			for (int x = 0; x < NewAttackDecision.AttackPatterns.Count; x++)
			{
				AttackPatterns.Add(new AttackPattern(NewAttackDecision.AttackPatterns[x]));
			}
		}
    }

    /// <summary>
    /// Returns null when no pattern qualifies, including when every pattern is empty or used up.
    /// </summary>
    public AttackPattern GetRandomAttackPattern(bool cautiousRetreat = false, bool rangedAttack = false)
    {
        //Do not use AttackPatterns that have a count of 0!! Always make sure you have attacks on a pattern that you plan to use
        if (AttackPatterns == null || AttackPatterns.Count == 0)
        {
            return null;
        }

        AttackPattern pattern = null;

		#region Weight Attack Pattern
		List<int> previousAttackPatternIndexs = new List<int>();
		for (int i = 0; i < AttackPatterns.Count; i++)
		{
			// Patterns with no attacks are skipped outright and can never be chosen.
			if (AttackPatterns[i] == null || AttackPatterns[i].Attacks == null || AttackPatterns[i].Attacks.Count <= 0)
			{
				continue;
			}
			
			#region CautiousRetreat
			if (cautiousRetreat)
			{
				if (rangedAttack)
				{
					// Ranged retreat takes the first ranged pattern in list order, with no
					// weighting and without updating previousAttackPatternIndex.
					if (AttackPatterns[i].Attacks.Contains(AttackTypes.RangedAttack))
					{
						pattern = AttackPatterns[i];
						break;
					}
				}
				else
				{
					if (!AttackPatterns[i].Attacks.Contains(AttackTypes.RangedAttack))
					{
						previousAttackPatternIndexs.Add(i);
					}
				}
			}
			#endregion
			
			#region Normal Combat
			else
			{
				// A useAsFirst pattern wins only while nothing has been picked yet; the earliest
				// such pattern in list order is returned.
				if ( previousAttackPatternIndex == -1)
				{
                    if (AttackPatterns[i].useAsFirst)
                    {
					    //Forced to start with this attack
						previousAttackPatternIndex = i;
						if ( AttackPatterns[i].useOnlyOnce )
						{
							AttackPatterns[i].alreadyUsed = true;
						}
						return AttackPatterns[i];
					}
				}
				// Once-only patterns drop out of the pool after their first use.
				if ( AttackPatterns[i].useOnlyOnce && AttackPatterns[i].alreadyUsed )
				{
					continue;
				}
				previousAttackPatternIndexs.Add(i);
			}
			#endregion
		}
		
		//Enemies have multiple attacks that they can randomly attack with.
		//Our current logic is as follows:
		//Every enemy has a weight assigned to them. This weight is configured
		//within the enemy's individual prefab. Enemies in the same group
		//share weights.
		//Some possible scenarios:
		//1. Come and attack - you don't want the enemies who run up first to attack
		//	 you right away. Hence, we want the first attack to be weighted higher, maybe
		//   by giving it a weight of 70.
		//2. Enemy Dies - to make sure the other enemies will keep attacking, configure
		//   the enemy prefabs with a weight of 100 to increase the probability of them
		//	 attacking.
		
		//Calculates the random probability for the Attack Pattern which was chosen
		if (previousAttackPatternIndexs.Count > 0)
		{
            // Avoids repeating the last pattern twice running, but only when another candidate
            // remains.
            if (previousAttackPatternIndexs.Count > 1 && previousAttackPatternIndexs.Contains(previousAttackPatternIndex))
            {
                previousAttackPatternIndexs.Remove(previousAttackPatternIndex);
            }

            int chosenAttackPatternIndex = 0;
            if (previousAttackPatternIndexs.Count > 0)
            {
                // Weights are collected in pool order so the returned index maps back through
                // previousAttackPatternIndexs.
                float[] weights = new float[previousAttackPatternIndexs.Count];
			    for (int i = 0; i < weights.Length; i++)
			    {
				    weights[i] = AttackPatterns[previousAttackPatternIndexs[i]].PatternWeight;
			    }
			
			    int ChosenIndex = GetRandomPatternIndex(weights);
                if (ChosenIndex < 0)
                {
                    // Fallback when weighted selection fails: repeat the last pattern, or take
                    // pattern 0 on the first pick.
                    chosenAttackPatternIndex = previousAttackPatternIndex >= 0 ? previousAttackPatternIndex : 0;
                }
                else
                {
				    chosenAttackPatternIndex = previousAttackPatternIndexs[ChosenIndex];
                }
            }

			if (AttackPatterns[chosenAttackPatternIndex].useOnlyOnce)
			{
				AttackPatterns[chosenAttackPatternIndex].alreadyUsed = true;
			}

			previousAttackPatternIndex = chosenAttackPatternIndex;
            pattern = AttackPatterns[chosenAttackPatternIndex];
		}
		#endregion
		
        return pattern;
    }

	
	public float GetCurrentDecisionCooldown()
	{
        // Float Random.Range is inclusive of both ends; e.g. 1.5 to 3 gives any value in that
        // range.
        return Random.Range(CooldownMin, CooldownMax);
	}

	public bool DidMeetVolleyRequirement(int volleyCount)
	{
		// With Volleys at 0 or below, the requirement is already met at a count of 0.
		return volleyCount >= Volleys;
	}
}
