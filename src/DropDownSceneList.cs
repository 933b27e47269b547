/*
 * Scrolls the dropdown's list so the current scene's entry is in view, on Start and on each value
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DropDownSceneList : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		ValueChanged();
	}
	
	public void ValueChanged()
	{
		if (ShuyanSceneManager.Instance != null)
		{
			List<string> listScenes = ShuyanSceneManager.Instance.GetScenesList();
			if (listScenes != null && listScenes.Count > 0)
			{				
				string currSceneName = ShuyanSceneManager.Instance.GetCurrentSceneName();
				int currSceneInList = -1;

				for (int i = 0; i < listScenes.Count; i++)
				{
					if (currSceneName == listScenes[i])
					{
						currSceneInList = i;
					}
				}

				if (currSceneInList > 0)
				{
					// The position counts down from the top: with 4 scenes and the current one at
					// index 2, 2/4 = 0.5 gives a position of 0.5.
					float valNormPos = currSceneInList * 1.0f / listScenes.Count;
					ScrollRect scrollRect = GetComponentInChildren<ScrollRect>();

					scrollRect.verticalNormalizedPosition = 1.0f - valNormPos;
					
				}
			}
		}
	}

	void Update () 
	{
	
	}
}
