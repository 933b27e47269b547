/*
 * Drives the moves-and-upgrades screen. Each Show refreshes the XP bar and level from the scene's
 * upgrade system, reveals move entries up to the current move level and lights indicators for
 * recently unlocked moves. Moves and upgrades share one detail panel: ShowMoveInfo and
 * ShowUpgradeInfo each hide the other's icon area and store their own index, so the next Show
 * re-displays the same selection. Panel text comes from the manager's list assets, with localized
 * strings replacing the defaults when found. A move's detail also picks a combo-input graphic and
 * a colored type indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShuyanMovesUpgradesUI : BaseGameUI
{
	public Slider totalXPSlider;
	public Text totalXPAmountText;
	public Text xpToNextUpgradeText;

	[HideInInspector]
	public Slider softXPSlider;
	[HideInInspector]
	public Slider hardXPSlider;
	[HideInInspector]
	public Text softXPAmountText;
	[HideInInspector]
	public Text hardXPAmountText;

	public Scrollbar movesScrollBar;
	public ScrollRect moveScrollRect;

	public GameObject xpSliderContentObj;
	public GameObject unlockedAllUpgradesObj;

	[Space(10)]
	public GameObject[] upgradeDisabledObjs;
	[HideInInspector]
	public GameObject[] softUpgradeDisabledObjs;
	[HideInInspector]
	public GameObject[] hardUpgradeDisabledObjs;
	/// <summary>
	/// Indexed by move number. The same index is passed to IsMoveRecentlyUnlocked and
	/// ResetMoveUnlockedFlag. Each entry's parent object is the move's list entry, which
	/// ShowUnlockedMoves activates.
	/// </summary>
	public GameObject[] moveUnlockedIndicatorObjs;

	[Header("Upgrades")]
	public GameObject upgradesInfoIconParentObj;
	public GameObject upgradeDisabledInfoIconObj;
	public Image upgradeInfoIcon;

	[Header("Moves")]
	public GameObject movesInfoIconParentObj;
	public Image movesInfoIcon;
	public GameObject[] movesComboInputObjs;
	public Image moveInfoIconIndicator;
	public Color softMoveIndicatorColor;
	public Color hardMoveIndicatorColor;

	[Header("Name and Descriptions")]
	public Text nameText;
	public Text briefDescriptionText;
	public Text additionalHeading1Text;
	public Text additionalDescription1Text;
	public Text additionalHeading2Text;
	public Text additionalDescription2Text;
	public GameObject additionalDescription1LayoutObj;
	public GameObject additionalDescription2LayoutObj;


	/// <summary>
	/// -1 means no move is selected. Start and SetXPSlidersAndLevel use it to decide which panel to
	/// restore.
	/// </summary>
	private int movesIndex = -1;
	/// <summary>
	/// 0 serves as the "no upgrade selected" value. DisableUpgradeInfo resets it to 0, and only
	/// values above 0 are re-shown on Show.
	/// </summary>
	private int upgradesIndex;

	/// <summary>
	/// Stays true until the first SetXPSlidersAndLevel finishes, so the move list scrolls to the
	/// top only on the first Show.
	/// </summary>
	private bool firstTime;

	protected override void Awake()
	{
		base.Awake();
		firstTime = true;

		// Passing true also finds toggles on inactive children, so entries that are activated
		// later still play the click sound.
		Toggle[] tmpToggles = GetComponentsInChildren<Toggle>(true);
		foreach(var toggle in tmpToggles)
		{
			toggle.onValueChanged.AddListener(ToggleClicked);
		}
	}

	private void Start()
	{
		// Only when neither panel has a selection yet, the first move is chosen so the detail area
		// is not empty. A selection made before Start is kept.
		if(movesIndex <= -1 && upgradesIndex <= 0)
		{
			movesIndex = 0;
			ShowMoveInfo(movesIndex);
		}
	}

	public override void Show(bool playSound = true)
	{
		base.Show(true);

		// Order matters here. SetXPSlidersAndLevel also re-displays the saved selection, and the
		// indicator pass runs last so it reflects the upgrade system's current flags.
		SetXPSlidersAndLevel();
		ShowUnlockedMoves();
		CheckAndShowUnlockIndicators();
	}

	public override void Hide()
	{
		if(InGameUIInterfaceManager.Instance)
		{
			// Refreshes the pause menu's own unlock badge before closing, which picks up any flags
			// cleared here through DisableMoveUnlockIndicator.
			InGameUIInterfaceManager.Instance.UpdatePauseMenuUnlockIndicator();
		}

		base.Hide();
	}

	#region UI Responses
	public void ToggleClicked(bool on)
	{
		// Sound plays only when a toggle turns on. A toggle group swap, where one toggle turns off
		// and another on, therefore plays it once.
		if(on && AudioManagerUI.Instance != null)
		{
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);
		}
	}
	#endregion UI Responses

	#region Setup UI functions
	private void SetXPSlidersAndLevel()
	{
		// These defaults are used when no scene manager or upgrade system exists: an empty bar out
		// of 1000 at level 0.
		float hardXp = 0f;
		float softXp = 0f;

		float currentXpThreshold = 1000f;
		int upgradeLevel = 0;
		float totalXpEarnedForLevel = 0f;
		bool isLastMaxedUpgrade = false;

		if(ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.upgradeSystem != null)
		{
			currentXpThreshold = ShuyanSceneManager.Instance.upgradeSystem.GetXPThreshold();
			hardXp = ShuyanSceneManager.Instance.upgradeSystem.GetHardXP(UpgradeSystem.XpEarned.Total);
			softXp = ShuyanSceneManager.Instance.upgradeSystem.GetSoftXP(UpgradeSystem.XpEarned.Total);

			upgradeLevel = ShuyanSceneManager.Instance.upgradeSystem.GetCurrentUpgradeLevel();
			isLastMaxedUpgrade = ShuyanSceneManager.Instance.upgradeSystem.IsThisLastUpgrade(upgradeLevel);
			// This is the XP gained inside the current level. Example: hard 700 + soft 900 = 1600,
			// minus a cumulative threshold of 1000, gives 600. The bar then shows 600 of 1000 and
			// the text reads "600/1000".
			totalXpEarnedForLevel = hardXp + softXp - ShuyanSceneManager.Instance.upgradeSystem.GetCumulativeXpThreshold(upgradeLevel);
		}

		// A zero or negative threshold would make an unusable slider range, so it falls back to
		// 1000.
		if(currentXpThreshold <= 0f)
		{
			currentXpThreshold = 1000f;
		}

		// At the final upgrade the whole bar area is swapped for the "all unlocked" object, and
		// the bar and texts are left as they were.
		if(isLastMaxedUpgrade)
		{
			if(xpSliderContentObj)
			{
				xpSliderContentObj.SetActive(false);
			}
			if(unlockedAllUpgradesObj)
			{
				unlockedAllUpgradesObj.SetActive(true);
			}
		}
		else
		{
			if(totalXPSlider)
			{
				// maxValue is assigned only when it differs, so an unchanged range is not reset
				// before the value is written.
				if(totalXPSlider.maxValue != currentXpThreshold)
				{
					totalXPSlider.maxValue = currentXpThreshold;
				}

				totalXPSlider.value = totalXpEarnedForLevel;
			}

			if(totalXPAmountText)
			{
				totalXPAmountText.text = totalXpEarnedForLevel + "/" + currentXpThreshold;
			}

			if(xpToNextUpgradeText)
			{
				// Despite the field name, this text shows the current upgrade level number.
				xpToNextUpgradeText.text = upgradeLevel.ToString();
			}
		}

		if(moveScrollRect && firstTime)
		{
			moveScrollRect.verticalNormalizedPosition = 1f;
		}

		if(upgradeDisabledObjs != null)
		{
			for (int i = 0; i < upgradeDisabledObjs.Length; i++)
			{
				if(upgradeDisabledObjs[i] != null)
				{
					// Entries below the current level are hidden. Example: at level 3, indices 0–2
					// are hidden and 3 onward are shown. At level 0, every entry stays visible.
					if(i <= upgradeLevel - 1)
					{
						upgradeDisabledObjs[i].SetActive(false);
					}
					else
					{
						upgradeDisabledObjs[i].SetActive(true);
					}
				}
			}
		}

		// Restores the last selection. A move takes priority, and an upgrade is restored only when
		// its index is above 0.
		if(movesIndex > -1)
		{
			ShowMoveInfo(movesIndex);
		}
		else if(upgradesIndex > 0)
		{
			ShowUpgradeInfo(upgradesIndex);
		}

		if (firstTime)
		{
			firstTime = false;
		}
	}
	#endregion Setup UI functions

	#region Indicator Functions
	public void CheckAndShowUnlockIndicators()
	{
		if (ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.upgradeSystem != null)
		{
			if (moveUnlockedIndicatorObjs != null && moveUnlockedIndicatorObjs.Length > 0)
			{
				for (int i = 0; i < moveUnlockedIndicatorObjs.Length; i++)
				{
					// Queries a flag for every slot, including ones with no object, and toggles
					// the badge to match.
					bool isMoveUnlocked = ShuyanSceneManager.Instance.upgradeSystem.IsMoveRecentlyUnlocked(i);

					if(moveUnlockedIndicatorObjs[i] != null)
					{
						moveUnlockedIndicatorObjs[i].SetActive(isMoveUnlocked);
					}

				}
			}
		}
	}

	public void DisableMoveUnlockIndicator(int moveIndex)
	{
		// Indices above 10 are rejected before the array length is checked.
		if(moveIndex < 0 ||
			moveIndex > 10)
		{
			return;
		}

		if(moveUnlockedIndicatorObjs == null ||
			moveUnlockedIndicatorObjs.Length == 0 ||
			moveIndex >= moveUnlockedIndicatorObjs.Length)
		{
			return;
		}

		if(moveUnlockedIndicatorObjs[moveIndex] != null)
		{
			// Hides the badge, then clears the persistent flag, so the badge stays off the next
			// time CheckAndShowUnlockIndicators runs.
			moveUnlockedIndicatorObjs[moveIndex].SetActive(false);

			if(ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.upgradeSystem != null)
			{
				ShuyanSceneManager.Instance.upgradeSystem.ResetMoveUnlockedFlag(moveIndex);
			}
		}
	}
	#endregion Indicator Functions

	private void ShowUnlockedMoves()
	{
		int moveLevel = 0;

		if(ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.upgradeSystem != null)
		{
			moveLevel = ShuyanSceneManager.Instance.upgradeSystem.GetCurrentMoveLevel();
		}

		// The loop is inclusive. Move level 2 reveals entries 0, 1 and 2. The move entry is the
		// badge object's parent.
		for (int i = 0; i <= moveLevel; i++)
		{
			if(moveUnlockedIndicatorObjs[i] != null && moveUnlockedIndicatorObjs[i].transform.parent.gameObject.activeSelf == false)
			{
				moveUnlockedIndicatorObjs[i].transform.parent.gameObject.SetActive(true);
			}
		}
	}

	#region Move Info Functions
	public void ShowMoveInfo(int index)
	{
		if(InGameUIInterfaceManager.Instance &&
			InGameUIInterfaceManager.Instance.movesListScriptableObj != null &&
			InGameUIInterfaceManager.Instance.movesListScriptableObj.elementsList.Count > 0 &&
			index >= 0 &&
			index < InGameUIInterfaceManager.Instance.movesListScriptableObj.elementsList.Count)
		{
			// The index is a position in the moves list asset, which is the same numbering
			// CheckAndEnableMoveInput casts to MovesList.
			BaseMoveUpgradeElement element = InGameUIInterfaceManager.Instance.movesListScriptableObj.elementsList[index];

			if(element != null)
			{
				// Clearing the upgrade panel first also resets upgradesIndex to 0, so only this
				// move is restored on the next Show.
				DisableUpgradeInfo();
				
				// Save for next time
				movesIndex = index;

				if(movesInfoIcon)
				{
					movesInfoIcon.sprite = element.sprite;
				}

				if(moveInfoIconIndicator)
				{
					if(element.indicator != BaseMoveUpgradeElement.IndicatorType.None)
					{
						// Focus moves get the soft color. Any other non-None type gets the hard
						// color.
						moveInfoIconIndicator.color = element.indicator == BaseMoveUpgradeElement.IndicatorType.Focus ? softMoveIndicatorColor : hardMoveIndicatorColor;
						moveInfoIconIndicator.gameObject.SetActive(true);
					}
					else
					{
						moveInfoIconIndicator.gameObject.SetActive(false);
					}
				}

				CheckAndEnableMoveInput(index);
				EnableMoveInfo();

				SetNameAndDescriptions(element);
			}
		}
	}

	private void EnableMoveInfo()
	{
		if(movesInfoIconParentObj)
		{
			movesInfoIconParentObj.SetActive(true);
		}
	}

	private void DisableMoveInfo()
	{
		// Resetting to -1 marks that no move is selected, so SetXPSlidersAndLevel will not re-show
		// one.
		movesIndex = -1;
		if(movesInfoIconParentObj)
		{
			movesInfoIconParentObj.SetActive(false);
		}
	}

	private void CheckAndEnableMoveInput(int index)
	{
		if(movesComboInputObjs != null && movesComboInputObjs.Length > 0)
		{
			int comboIndex = -1;
			// The list index is read as a MovesList value. The four moves named here map to combo
			// slots 0–3. Any other move maps to -1, which hides every combo object.
			switch((UpgradeSystem.MovesList)index)
			{
				case UpgradeSystem.MovesList.ThunderPalm:
					comboIndex = 0;
					break;
				case UpgradeSystem.MovesList.WhipKick:
					comboIndex = 1;
					break;
				case UpgradeSystem.MovesList.SwayingFists:
					comboIndex = 2;
					break;
				case UpgradeSystem.MovesList.PhoenixLeap:
					comboIndex = 3;
					break;
				default:
					comboIndex = -1;
					break;
			}

			for (int i = 0; i < movesComboInputObjs.Length; i++)
			{
				if(movesComboInputObjs[i] != null)
				{
					// Exactly one combo object, the matched one, ends up active. Every other
					// non-null slot is turned off.
					if(i != comboIndex)
					{
						movesComboInputObjs[i].SetActive(false);
					}
					else
					{
						movesComboInputObjs[i].SetActive(true);
					}
				}
			}
		}
	}
	#endregion Move Info Functions

	private void SetNameAndDescriptions(BaseMoveUpgradeElement currentElement)
	{
		if(currentElement != null)
		{
			//Intialize to default
			string name = currentElement.name;
			string briefDescription = currentElement.briefDescription;
			string additionalHeading1 = currentElement.additionalHeading1;
			string additionalDescription1 = currentElement.additionalDescription1;
			string additionalHeading2 = currentElement.additionalHeading2;
			string additionalDescription2 = currentElement.additionalDescription2;

			//Fetch localization if any
			if(LocalizationManager.Instance && !string.IsNullOrEmpty(name))
			{
				// The default field values stay whenever a lookup returns null or empty. Lookups
				// are skipped entirely when the element name is empty.
				string localizedText = string.Empty;
				
				string tmpKey = currentElement.name + "_Name";
				localizedText = LocalizationManager.Instance.GetValue(tmpKey);
				if(!string.IsNullOrEmpty(localizedText))
				{
					name = localizedText;
				}

				tmpKey = currentElement.name + "_BriefDescription";
				localizedText = LocalizationManager.Instance.GetValue(tmpKey);
				if(!string.IsNullOrEmpty(localizedText))
				{
					briefDescription = localizedText;
				}

				// The two heading keys are fixed rather than built from the element name, so every
				// element shares the same localized headings.
				tmpKey = "AdditionalHeading1";
				localizedText = LocalizationManager.Instance.GetValue(tmpKey);
				if(!string.IsNullOrEmpty(localizedText))
				{
					additionalHeading1 = localizedText;
				}

				tmpKey = currentElement.name + "_AdditionalDesc1";
				localizedText = LocalizationManager.Instance.GetValue(tmpKey);
				if(!string.IsNullOrEmpty(localizedText))
				{
					additionalDescription1 = localizedText;
				}

				tmpKey = "AdditionalHeading2";
				localizedText = LocalizationManager.Instance.GetValue(tmpKey);
				if(!string.IsNullOrEmpty(localizedText))
				{
					additionalHeading2 = localizedText;
				}

				tmpKey = currentElement.name + "_AdditionalDesc2";
				localizedText = LocalizationManager.Instance.GetValue(tmpKey);
				if(!string.IsNullOrEmpty(localizedText))
				{
					additionalDescription2 = localizedText;
				}
			}

			if(nameText)
			{
				nameText.text = name;
			}

			if(briefDescriptionText)
			{
				briefDescriptionText.text = briefDescription;
			}

			// Section visibility follows the element's unlocalized description. A localized string
			// alone will not show an empty-default section.
			bool additionalLayoutShow = !string.IsNullOrEmpty(currentElement.additionalDescription1);

			if(additionalHeading1Text)
			{
				additionalHeading1Text.text = additionalHeading1;
			}

			if(additionalDescription1Text)
			{
				additionalDescription1Text.text = additionalDescription1;
			}
			if(additionalDescription1LayoutObj)
			{
				additionalDescription1LayoutObj.SetActive(additionalLayoutShow);
			}

			additionalLayoutShow = !string.IsNullOrEmpty(currentElement.additionalDescription2);

			if(additionalHeading2Text)
			{
				additionalHeading2Text.text = additionalHeading2;
			}

			if(additionalDescription2Text)
			{
				additionalDescription2Text.text = additionalDescription2;
			}
			if(additionalDescription2LayoutObj)
			{
				additionalDescription2LayoutObj.SetActive(additionalLayoutShow);
			}
		}
	}

	#region Upgrade Info Functions
	public void ShowUpgradeInfo(int index)
	{
		if(InGameUIInterfaceManager.Instance &&
			InGameUIInterfaceManager.Instance.upgradesListScriptableObj != null &&
			InGameUIInterfaceManager.Instance.upgradesListScriptableObj.elementsList.Count > 0 &&
			index >= 0 &&
			index < InGameUIInterfaceManager.Instance.upgradesListScriptableObj.elementsList.Count)
		{
			BaseMoveUpgradeElement element = InGameUIInterfaceManager.Instance.upgradesListScriptableObj.elementsList[index];

			if(element != null)
			{
				// Hides the move panel and sets movesIndex to -1, so this upgrade wins on the next
				// Show. Index 0 is stored but not restored later.
				DisableMoveInfo();

				// Save for later uses
				upgradesIndex = index;

				if(upgradeInfoIcon)
				{
					upgradeInfoIcon.sprite = element.sprite;
				}

				EnableUpgradeInfo();
				SetNameAndDescriptions(element);
			}
		}
	}

	private void EnableUpgradeInfo()
	{
		if(upgradesInfoIconParentObj)
		{
			upgradesInfoIconParentObj.SetActive(true);
		}
	}

	private void DisableUpgradeInfo()
	{
		// Setting 0 marks that no upgrade is selected.
		upgradesIndex = 0;
		if(upgradesInfoIconParentObj)
		{
			upgradesInfoIconParentObj.SetActive(false);
		}
	}
	#endregion Upgrade Info Functions
}
