/*
 * Renames an objective and can show the objectives display. A localized string stored under the
 * state name plus "_SetObjectiveName" takes priority over the authored name.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory ("Shuyan Custom Actions")]
public class SetObjectiveName : FsmStateAction
{
	[RequiredField]
	public ObjectiveBase objective;
	public string objectiveName;
	public bool showDisplay = true;

    public override void OnEnter ()
    {
		if (objective != null && !string.IsNullOrEmpty (objectiveName)) {
			string key = base.State.Name + "_SetObjectiveName";
			string localizedValue = LocalizationManager.Instance.GetValue (key);

			// An empty lookup result means there is no translation, so the authored name is used.
			if (localizedValue != string.Empty)
				objective.objectiveName = localizedValue;
			else
				objective.objectiveName = objectiveName;

			if (showDisplay)
				FeedbackManager.Instance.ShowObjectives (5);
		} else {
			// A missing objective or name only logs which one was absent, and the action still
			// finishes.
			Debug.LogWarning ("objective is " + (objective != null ? "not null" : "null") + ", name is " + (string.IsNullOrEmpty (objectiveName) ? "null or empty" : "not null or empty"));
		}

		Finish ();

    }
} 
