//Mono and Unity Headers
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UpgradePopUpUI : BaseGameUI
{
	[System.Serializable]
	public class UpgradePopUpElement
	{
		public string name;
		public Sprite sprite;
		public string description;

		public UpgradePopUpElement()
		{
			name = string.Empty;
			sprite = null;
			description = string.Empty;
		}
	}

	[Header("Upgrades")]
	public Image upgradeIconBackgroundImage;
	public Color softUpgradeColor;
	public Color hardUpgradeColor;
	public Image upgradeIconImage;
	public Text upgradeNameText;
	public Text upgradeDescriptionText;
	public Button upgradeContinueButton;

	[Space(5)]
	public Image moveIconBackground;
	public Image moveIconImage;

	[Space(5)]
	public UpgradePopUpElement[] upgradesUnlock;
	[HideInInspector]
	public UpgradePopUpElement[] hardUpgrades;
	[HideInInspector]
	public UpgradePopUpElement[] softUpgrades;
	[HideInInspector]
	public UpgradePopUpElement[] movesUnlock;

	public AudioClip PopupSFX;

	[Header("Minimal Upgrades")]
	public GameObject minimalUpgradeLayoutObj;
	public Image[] minimalUpgradeIconImages;
	public Text[] minimalUpgradeNameTexts;

	private int previousMoveLevel;
	private int currentMoveLevel;
	private int previousUpgradeLevel;
	private int currentUpgradeLevel;

	/// <summary>
	/// Counts the popups shown by UpgradeHandler since Start. It is used to step through the levels
	/// gained, one call at a time.
	/// </summary>
	private int upgradesShown;
	/// <summary>
	/// Set by MoveUnlockHandler. When true, the move popup chain hands off to UpgradeHandler after
	/// its last move.
	/// </summary>
	private bool showUpgradesAfterMoves;

	/// <summary>
	/// True only while the last ShowMinimalUpgradePopUp placed at least one entry.
	/// CheckAndCloseMinimalPopUp reads it.
	/// </summary>
	private bool minimalUpgradePopUpShown;

	private void Start()
	{
		upgradesShown = 0;
		SetUpUpgrades();
	}

	private void ShowUpgradePopUp(bool isUpgrade,
								bool isHardUpgrade,
								UpgradePopUpElement upgradePopUpElement,
								UnityAction tapToContinueHandler)
	{
		// Upgrades use the tinted background icon and moves use the move icon. Exactly one of the
		// two backgrounds ends up active.
		if(isUpgrade)
		{
			if(upgradeIconBackgroundImage)
			{
				if(isHardUpgrade)
				{
					upgradeIconBackgroundImage.color = hardUpgradeColor;
				}
				else
				{
					upgradeIconBackgroundImage.color = softUpgradeColor;
				}
			}
			if(upgradeIconImage)
			{
				upgradeIconImage.sprite = upgradePopUpElement != null ? upgradePopUpElement.sprite : null;
			}
		}
		else
		{
			if(moveIconImage)
			{
				moveIconImage.sprite = upgradePopUpElement != null ? upgradePopUpElement.sprite : null;
			}
		}

		if(upgradeIconBackgroundImage)
		{
			upgradeIconBackgroundImage.gameObject.SetActive(isUpgrade);
		}
		if(moveIconBackground)
		{
			moveIconBackground.gameObject.SetActive(!isUpgrade);
		}
		
		string upgradeName = string.Empty;
		string upgradeDescription = string.Empty;

		if(upgradePopUpElement != null)
		{
			upgradeName = upgradePopUpElement.name;
			upgradeDescription = upgradePopUpElement.description;

			if(LocalizationManager.Instance)
			{
				string localizedText = string.Empty;
				// The description is localized only when the name is non-empty, because both keys
				// are built from the name.
				if(!string.IsNullOrEmpty(upgradeName))
				{
					string tmpKey = upgradePopUpElement.name + "_Name";
					localizedText = LocalizationManager.Instance.GetValue(tmpKey);
					if(!string.IsNullOrEmpty(localizedText))
					{
						upgradeName = localizedText;
					}

					tmpKey = upgradePopUpElement.name + "_BriefDescription";
					localizedText = LocalizationManager.Instance.GetValue(tmpKey);
					if(!string.IsNullOrEmpty(localizedText))
					{
						upgradeDescription = localizedText;
					}
				}
			}

			if(!string.IsNullOrEmpty(upgradeName))
			{
				upgradeName = upgradeName.ToUpper();
			}
		}

		if(upgradeNameText)
		{
			upgradeNameText.text = upgradeName;
		}

		if(upgradeDescriptionText)
		{
			upgradeDescriptionText.text = upgradeDescription;
		}

		if(upgradeContinueButton)
		{
			// Replacing every listener makes a tap run only the handler for this popup. That is
			// how ShowNextUnlockMove chains itself.
			upgradeContinueButton.onClick.RemoveAllListeners();
			upgradeContinueButton.onClick.AddListener(tapToContinueHandler);
		}
		
		Show();
	}

	internal void UpgradeHandler()
	{
		if(InGameUIInterfaceManager.Instance &&
			ShuyanSceneManager.Instance &&
			ShuyanSceneManager.Instance.upgradeSystem != null)
		{
			UpgradePopUpElement tmpUpgradeElement = new UpgradePopUpElement();

			previousUpgradeLevel = ShuyanSceneManager.Instance.previousUpgradeLevel;
			currentUpgradeLevel = ShuyanSceneManager.Instance.upgradeSystem.GetCurrentUpgradeLevel();

			// Each call shows at most one popup. Its continue button resumes the victory flow
			// rather than calling back here. Example: previous 2, current 4. The first call makes
			// upgradesShown 1 and shows index 2. The next call makes it 2, clears didUnlockUpgrade
			// and shows index 3.
			if(ShuyanSceneManager.Instance.upgradeSystem.didUnlockUpgrade &&
				previousUpgradeLevel + upgradesShown < currentUpgradeLevel)
			{
				upgradesShown++;

				if(previousUpgradeLevel + upgradesShown >= currentUpgradeLevel)
				{
					ShuyanSceneManager.Instance.upgradeSystem.didUnlockUpgrade = false;
				}

				// The element for the level just reached sits one below previous + shown, because
				// level N's popup uses array slot N-1.
				int previousUpgradeLevelSpecific = previousUpgradeLevel + upgradesShown - 1;
				if(previousUpgradeLevelSpecific >= 0 &&
					upgradesUnlock != null &&
					upgradesUnlock.Length > 0 &&
					previousUpgradeLevelSpecific < upgradesUnlock.Length &&
					upgradesUnlock[previousUpgradeLevelSpecific] != null)
				{
					tmpUpgradeElement = upgradesUnlock[previousUpgradeLevelSpecific];
				}

				// Always passed as a hard upgrade, so the hard color is used. A missing entry
				// shows the blank default element.
				ShowUpgradePopUp(true, true, tmpUpgradeElement, ResumeVictoryHandler);

				return;
			}
		}

		// Reached when no upgrade is pending or the scene objects are missing, so the victory flow
		// continues without a popup.
		ResumeVictoryHandler();
	}

	internal bool MinimalUpgradeHandler()
	{
		minimalUpgradePopUpShown = false;

		if(InGameUIInterfaceManager.Instance &&
			ShuyanSceneManager.Instance &&
			ShuyanSceneManager.Instance.upgradeSystem != null)
		{
			previousUpgradeLevel = ShuyanSceneManager.Instance.previousUpgradeLevel;
			currentUpgradeLevel = ShuyanSceneManager.Instance.upgradeSystem.GetCurrentUpgradeLevel();

			// Unlike UpgradeHandler, all pending upgrades are collected at once, and the flag is
			// cleared immediately. Example: previous 1, current 3 gives slots 1 and 2.
			int upgradeDiff = currentUpgradeLevel - previousUpgradeLevel;

			if(ShuyanSceneManager.Instance.upgradeSystem.didUnlockUpgrade && upgradeDiff > 0)
			{
				ShuyanSceneManager.Instance.upgradeSystem.didUnlockUpgrade = false;

				List<UpgradePopUpElement> upgradesToShowList = new List<UpgradePopUpElement>();

				for (int i = 0; i < upgradeDiff; i++)
				{
					int upgradeIndex = previousUpgradeLevel + i;
					if(upgradeIndex >= 0 &&
						upgradesUnlock != null &&
						upgradesUnlock.Length > 0 &&
						upgradeIndex < upgradesUnlock.Length &&
						upgradesUnlock[upgradeIndex] != null)
					{
						upgradesToShowList.Add(upgradesUnlock[upgradeIndex]);
					}
				}

				return ShowMinimalUpgradePopUp(upgradesToShowList);
			}
		}

		return false;
	}

	private bool ShowMinimalUpgradePopUp(List<UpgradePopUpElement> upgradesToShowList)
	{
		if(upgradesToShowList == null ||
			upgradesToShowList.Count == 0 ||
			minimalUpgradeIconImages == null ||
			minimalUpgradeIconImages.Length == 0 ||
			minimalUpgradeNameTexts == null ||
			minimalUpgradeNameTexts.Length == 0)
		{
			return false;
		}

		if(PopupSFX != null)
		{
			AudioManager.Instance.PlaySfx(PopupSFX);
		}

		bool shownAtLeastOne = false;

		for (int i = 0; i < upgradesToShowList.Count; i++)
		{
			// List item i fills slot i. Items beyond the number of slots are skipped.
			if(i < minimalUpgradeIconImages.Length &&
				minimalUpgradeIconImages[i] != null)
			{
				minimalUpgradeIconImages[i].sprite = upgradesToShowList[i].sprite;
			}

			if(i < minimalUpgradeNameTexts.Length &&
				minimalUpgradeNameTexts[i] != null)
			{
				string upgradeName = string.Empty;

				if(upgradesToShowList != null)
				{
					upgradeName = upgradesToShowList[i].name;

					if(LocalizationManager.Instance)
					{
						string localizedText = string.Empty;
						if(!string.IsNullOrEmpty(upgradeName))
						{
							string tmpKey = upgradesToShowList[i].name + "_Name";
							localizedText = LocalizationManager.Instance.GetValue(tmpKey);
							if(!string.IsNullOrEmpty(localizedText))
							{
								upgradeName = localizedText;
							}
						}
					}

					if(!string.IsNullOrEmpty(upgradeName))
					{
						upgradeName = upgradeName.ToUpper();
					}
				}

				minimalUpgradeNameTexts[i].text = upgradeName;
				// Each filled slot turns on its own parent container. Unused slots keep their
				// existing state.
				minimalUpgradeNameTexts[i].transform.parent.gameObject.SetActive(true);
				shownAtLeastOne = true;
			}
		}

		if(minimalUpgradeLayoutObj && shownAtLeastOne)
		{
			minimalUpgradeLayoutObj.SetActive(true);
		}

		minimalUpgradePopUpShown = shownAtLeastOne;
		return shownAtLeastOne;
	}

	private void ResumeVictoryHandler()
	{
		if(InGameUIInterfaceManager.Instance &&
			InGameUIInterfaceManager.Instance.victoryUIScript != null)
		{
			InGameUIInterfaceManager.Instance.victoryUIScript.ResumeVictoryHandler();
		}
	}

	public IEnumerator DelayUpgradeHandler(float delay)
	{
		yield return new WaitForSeconds(delay);
		UpgradeHandler();
	}

	public void MoveUnlockHandler(bool showUpgrades)
	{
		showUpgradesAfterMoves = showUpgrades;

		if(ShuyanSceneManager.Instance &&
			ShuyanSceneManager.Instance.upgradeSystem != null)
		{
			// Without an upgrade system, the stored levels from the previous run are reused.
			previousMoveLevel = ShuyanSceneManager.Instance.previousMoveLevel;
			currentMoveLevel = ShuyanSceneManager.Instance.upgradeSystem.GetCurrentMoveLevel();
		}

		ShowNextUnlockMove();
	}

	private void ShowNextUnlockMove()
	{
		if(previousMoveLevel < currentMoveLevel)
		{
			// The level is incremented before the lookup, so the popup shows the newly reached
			// move. Example: previous 1, current 3 shows slot 2, then slot 3 on the next tap, then
			// ends the chain.
			previousMoveLevel ++;
			UpgradePopUpElement tmpUpgradeElement = new UpgradePopUpElement();

			if(movesUnlock != null &&
				movesUnlock.Length > 0 &&
				previousMoveLevel < movesUnlock.Length &&
				movesUnlock[previousMoveLevel] != null)
			{
				tmpUpgradeElement = movesUnlock[previousMoveLevel];
			}

			// The continue handler is this method itself, so each tap advances to the next move
			// until the levels meet.
			ShowUpgradePopUp(false, false, tmpUpgradeElement, ShowNextUnlockMove);
		}
		else if(showUpgradesAfterMoves)
		{
			UpgradeHandler();
		}
	}

	private void SetUpUpgrades()
	{
		if(InGameUIInterfaceManager.Instance &&
			InGameUIInterfaceManager.Instance.upgradesListScriptableObj != null &&
			InGameUIInterfaceManager.Instance.upgradesListScriptableObj.elementsList != null &&
			InGameUIInterfaceManager.Instance.upgradesListScriptableObj.elementsList.Count > 0)
		{
			// Null list elements leave null slots. Both upgrade handlers skip those slots.
			upgradesUnlock = new UpgradePopUpElement[InGameUIInterfaceManager.Instance.upgradesListScriptableObj.elementsList.Count];
			
			for (int i = 0; i < upgradesUnlock.Length; i++)
			{
				BaseMoveUpgradeElement element = InGameUIInterfaceManager.Instance.upgradesListScriptableObj.elementsList[i];
				if(element != null)
				{
					upgradesUnlock[i] = new UpgradePopUpElement();
					upgradesUnlock[i].name = element.name;
					upgradesUnlock[i].description = element.briefDescription;
					upgradesUnlock[i].sprite = element.sprite;
				}
			}
		}
	}

	public void CheckAndCloseMinimalPopUp()
	{
		// Only the outer layout is hidden. Slot parents and the flag keep their state.
		if(minimalUpgradePopUpShown && minimalUpgradeLayoutObj)
		{
			minimalUpgradeLayoutObj.SetActive(false);
		}
	}
}
