/*
 * Debug panel that lists the scene manager's scenes in a dropdown, preselects the current one and
 * loads whichever entry is chosen. It can also toggle a set of HUD objects. The options are built
 * in the same order as sceneList, so the dropdown value doubles as the list index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;


public class DebugScenesListUI : BaseGameUI
{
	public Dropdown dropDown;
	public List<GameObject> HUD;

	List<string> sceneList;

	void Start()
	{
		if (dropDown == null)
		{
			Debug.LogWarning("assign drop down component");
		}
		if (dropDown != null)
		{
			SetDropDownValues();
		}
	}

	public void ToggleHUD(bool on)
	{
		Debug.Log (on);
		foreach(GameObject tempGO in HUD)
		{
			tempGO.SetActive(on);
		}
	}

	void SetDropDownValues()
	{
		if (ShuyanSceneManager.Instance != null)
		{
			sceneList = ShuyanSceneManager.Instance.GetScenesList();
			if (sceneList != null && sceneList.Count > 0)
			{
				string currSceneName = ShuyanSceneManager.Instance.GetCurrentSceneName();
				List<string> listOptions = new List<string>();

				int currSceneInList = -1;

				for (int i = 0; i < sceneList.Count; i++)
				{
					if (currSceneName == sceneList[i])
					{
						currSceneInList = i;
					}
					listOptions.Add(i + " . " + sceneList[i]);
				}

				dropDown.ClearOptions();
				dropDown.AddOptions(listOptions);

				// The current scene is preselected only when it is found past the first entry.
				if (currSceneInList > 0)
				{
					dropDown.value = currSceneInList;
				}

				dropDown.RefreshShownValue();
			}
		}
	}

	public void LoadSelectedScene()
	{
		if (dropDown != null)
		{
			int selectedScene = dropDown.value;
			if (sceneList != null && sceneList.Count > 0)
			{
				ShuyanSceneManager.Instance.LoadCustomScene(sceneList[selectedScene]);
			}
		}
	}

	public void OnPointerClickHandler(BaseEventData eventData)
	{
		int length = dropDown.options.Count - 1;


		if (dropDown.template != null && length > 0)
		{
			ScrollRect[] scrollRects = dropDown.GetComponentsInChildren<ScrollRect>();

			if (scrollRects != null && scrollRects.Length > 0)
			{
				for (int i = 0; i < scrollRects.Length; i++)
				{
					if (scrollRects[i] != dropDown.template)
					{
						// Maps the selected index to a scroll position with the first option at
						// the top: with 5 options and value 1, 1 - 1/4 = 0.75.
						float valNormPos = 1.0f - (dropDown.value * 1.0f / length);
						scrollRects[i].verticalNormalizedPosition = valNormPos;
						break;
					}
				}
			}
		}

	}
}
