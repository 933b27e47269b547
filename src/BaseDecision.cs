/*
 * Base for decisions, offering a weighted random pick of an index.
 */
using UnityEngine;

public class BaseDecision {

	public BaseDecision()
	{
	}

	protected int GetRandomPatternIndex(float[] weights)
	{
		//Calculates the random probability based on the weights passed in
		if (weights == null && weights.Length <= 1)
		{
			return -1;
		}

		float averageWeight = 0f;
		for (int i = 0; i < weights.Length; i++)
		{
			averageWeight += weights[i];
			weights[i] = averageWeight;
		}
		
		// weights now hold running totals, written back into the caller's array: [30, 70] becomes
		// [30, 100], and a roll in 1–100 up to 30 returns 0, otherwise 1.
		float randPatternChance = UnityEngine.Random.Range(1, averageWeight);
		for (int i = 0; i < weights.Length; i++)
		{
			if (randPatternChance <= weights[i])
			{
				return i;
			}
		}
		
		return -1;
	}
}
