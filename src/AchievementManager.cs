/*
 * Keeps one AchievementManager alive across scene loads and destroys any later duplicate object in
 * Awake.
 */
using Events;
using UnityEngine;

public class AchievementManager : Singleton<AchievementManager>
{
	protected override void Awake()
	{
		base.Awake();

		if(instance == this)
		{
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void TriggerAchievement(string AchievementID)
	{
		if(AchievementID==string.Empty)
		{
			return;
		}
	}
}
