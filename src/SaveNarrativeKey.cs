/*
 * Records one narrative decision through the scene manager's player data, passing the integer
 * value as text along with the current episode number, and then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SaveNarrativeKey : FsmStateAction
{
	[HutongGames.PlayMaker.Tooltip("Enter the key to save")]
	public string narrativeKey = string.Empty;

	[HutongGames.PlayMaker.Tooltip("Enter the value to save")]
	public int narrativeValue = 0;

	public override void OnEnter ()
    {
		// An empty key saves nothing yet still finishes.
		if (string.IsNullOrEmpty (narrativeKey)) {
			Finish ();
			return;
		}

		if (ShuyanSceneManager.Instance != null && ShuyanSceneManager.Instance.PlayerData != null)
			ShuyanSceneManager.Instance.PlayerData.SaveDecisionMade (narrativeKey, narrativeValue.ToString (), ShuyanSceneManager.Instance.currentEpisodeNumber);

		Finish ();
    }
}
