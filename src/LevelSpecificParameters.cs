/*
 * Holds one level's XP settings as data only, and nothing here computes XP. Every field except
 * totalXPForLevel is hidden from the Inspector but still serialized, so values saved on the
 * component keep loading.
 */
using UnityEngine;

/// <summary>
/// Level Specific Parameters - contains XP setting and other laval specific setting
/// </summary>
public class LevelSpecificParameters : MonoBehaviour
{
	[Tooltip("Finish fight within this time (seconds) to get extra XP")]
	[HideInInspector]
	public float combatTimeThreshold = 1000;

	[Tooltip("Finish fight with or more than this % of health to get extra XP")]
	[HideInInspector]
	[Range(0, 100)]
	public int minimumHealthPercentage = 0;

	/// <summary>
	/// This is the only field here left visible for editing per level in the Inspector.
	/// </summary>
	[Tooltip("Total XP that can be earned in this level")]
	public int totalXPForLevel = 0;

	[Tooltip("XP earned when combat/fight is finished")]
	[HideInInspector]
	public int combatXPForLevel = 0;

	[Tooltip("XP earned when shuyan's health is equal or more than the % specified")]
	[HideInInspector]
	public int healthXPForLevel = 0;

	[Tooltip("XP earned when combat/fight is finished within the specified time")]
	[HideInInspector]
	public int timeXPForLevel = 0;
}
