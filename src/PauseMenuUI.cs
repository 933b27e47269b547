/*
 * Drives the in-game pause menu. Show fills the location label, the objective list and the
 * move-unlock marker from the scene and objectives managers, then starts the menu's own audio;
 * Hide pauses that audio. The music volume is read from the saved options in Start and checked
 * again each frame, but only while the menu is showing. Each button handler plays a press sound
 * and forwards to the in-game UI manager cached in Start, so the handlers do nothing if that
 * manager was missing.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class PauseMenuUI : BaseGameUI
{
	public Text currentLocationText;
	public GameObject moveUnlockIndicator;

	[Space(10)]
	public GameObject objectiveTextLayoutObj;
	public Text[] objectiveTexts;

	[Space(10)]
	public GameObject skipButton;
	public GameObject shuyanButton;
	
	//Private Variables
	InGameUIInterfaceManager inGameUIInterfaceMgr;
	AudioSource pauseAudioSource;
	bool isShowing = false;
	
	/// <summary>
	/// Defaults to full volume when no options data is loaded. It also holds the last volume
	/// applied, which lets Update detect a change.
	/// </summary>
	float musicVolume = 1f;
	
	//===========================================================
	//Function | Init Function
	//===========================================================
	protected override void Awake()
	{
		base.Awake();

		pauseAudioSource = GetComponent<AudioSource>();
		if (pauseAudioSource)
		{
			// Keeps this source audible even while AudioListener.pause is set.
			pauseAudioSource.ignoreListenerPause = true;
		}
	}

	//===========================================================
	//Function | Use this for initialization
	//===========================================================
	void Start()
	{
		inGameUIInterfaceMgr = Singleton<InGameUIInterfaceManager>.Instance;
		
		//Options
		if (Singleton<ShuyanSceneManager>.Instance)
		{
			if (Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
			{
				musicVolume = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
			}
			
			// Episode gates: the skip button goes after episode 3 and the other button after
			// episode 4, so in episode 4 only the skip button is hidden.
			if (skipButton && Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber > 3)
			{
				skipButton.SetActive(false);
			}

            if (shuyanButton != null && Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber > 4)
            {
                shuyanButton.SetActive(false);
            }
		}
		
		//Music
		if (pauseAudioSource)
		{
			pauseAudioSource.volume = musicVolume;
		}

		UpdateMoveUnlockIndicator();
	}

	void Update ()
	{
		//Update music volume when there is a change
		if (isShowing && pauseAudioSource != null && Singleton<ShuyanSceneManager>.Instance)
		{
			if (Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null && musicVolume != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume)
			{
				musicVolume = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
				pauseAudioSource.volume = musicVolume;
			}
		}
	}
	
	//===========================================================
	//Function | Override to Show
	//===========================================================
	public override void Show(bool playSound = true)
	{
		if (currentLocationText && Singleton<ShuyanSceneManager>.Instance)
		{
			string locationName = Singleton<ShuyanSceneManager>.Instance.GetCurrentSequenceName();
			// An empty name leaves the label as it was, which stays hidden if it was never shown.
			if (!string.IsNullOrEmpty(locationName))
			{
				currentLocationText.text = locationName;
				currentLocationText.gameObject.SetActive(true);
			}
		}

		if (Singleton<LevelObjectivesManager>.Instance != null)
		{
			ShowObjectives();
		}
		// A move the level taught since the last pause is marked too.
		UpdateMoveUnlockIndicator();
		
		// Set before base.Show so Update starts following volume changes from the first shown
		// frame.
		isShowing = true;
		base.Show();

		// As in Start, the scene manager and skipButton are checked for null.
		if (skipButton && Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.IsLastSceneInEpisode())
		{
			skipButton.active = false;
		}
		
		if (pauseAudioSource)
		{
			pauseAudioSource.Play();
		}
	}
	
	//===========================================================
	//Function | Override to Hide
	//===========================================================
	public override void Hide()
	{
		if (pauseAudioSource)
		{
			// Paused rather than stopped while hidden; once isShowing is false, Update also stops
			// following the volume.
			pauseAudioSource.Pause();
		}
			
		isShowing = false;
		base.Hide();
	}

	//===========================================================
	//Function | Click Handler
	//===========================================================
	public void RestartGame()
	{
		// Every click handler follows this pattern: the press sound plays only if the audio
		// manager exists, then the action goes through the cached manager.
		if (AudioManagerUI.Instance != null)
		{
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);
		}

		if (inGameUIInterfaceMgr)
		{
			inGameUIInterfaceMgr.ReplayGameHandler(true);
		}
	}
	
	public void GoToMainMenu()
	{
		if (AudioManagerUI.Instance != null)
		{
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);
		}

		if (inGameUIInterfaceMgr)
		{
			inGameUIInterfaceMgr.MainMenuHandler(true);
		}
	}
	
	public void ShowOptions()
	{
		if (AudioManagerUI.Instance != null)
		{
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);
		}

		if (inGameUIInterfaceMgr)
		{
			inGameUIInterfaceMgr.OptionsScreenHandler();
		}
	}

	public void SkipLevel()
	{
		if (AudioManagerUI.Instance != null)
		{
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);
		}

		if (inGameUIInterfaceMgr)
		{
			inGameUIInterfaceMgr.SkipLevelHandler();
		}
	}
	
	public void ResumeGame()
	{
		if (AudioManagerUI.Instance != null)
		{
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);
		}

		if (inGameUIInterfaceMgr)
		{
			inGameUIInterfaceMgr.ResumeGameHandler();
		}
	}

	private void ShowObjectives()
	{
		if (objectiveTextLayoutObj)
		{
			// Hidden first, so it stays hidden on every early return and when no objective
			// produces a line.
			objectiveTextLayoutObj.SetActive(false);
		}

		if ((Singleton<LevelObjectivesManager>.Instance.winObjectives == null || Singleton<LevelObjectivesManager>.Instance.winObjectives.Length == 0)
			&& (Singleton<LevelObjectivesManager>.Instance.loseObjectives == null || Singleton<LevelObjectivesManager>.Instance.loseObjectives.Length == 0))
		{
			return;
		}

		if (objectiveTexts == null || objectiveTexts.Length == 0)
		{
			return;
		}

		List<ObjectiveBase> objectives = new List<ObjectiveBase>();
		if (Singleton<LevelObjectivesManager>.Instance.winObjectives != null)
		{
			objectives.AddRange(Singleton<LevelObjectivesManager>.Instance.winObjectives);
		}

		if (Singleton<LevelObjectivesManager>.Instance.loseObjectives != null)
		{
			objectives.AddRange(Singleton<LevelObjectivesManager>.Instance.loseObjectives);
		}

		int addedTextCount = 0;
		// Win objectives come first, then lose ones. Null or unnamed entries are skipped without
		// using a slot, and objectives beyond the number of text slots are dropped. For example,
		// win names A and an empty name plus lose name B put A in slot 0 and B in slot 1, giving a
		// count of 2.
		for (int i = 0; i < objectives.Count; ++i)
		{
			ObjectiveBase objective = objectives[i];
			if (objective != null && !string.IsNullOrEmpty(objective.objectiveName) && addedTextCount < objectiveTexts.Length 
				&& objectiveTexts[addedTextCount] != null)
			{
				objectiveTexts[addedTextCount].text = objective.objectiveName;
				objectiveTexts[addedTextCount].gameObject.SetActive(true);

				addedTextCount++;
			}
		}

		if (objectiveTextLayoutObj && addedTextCount > 0)
		{
			objectiveTextLayoutObj.SetActive(true);
		}
	}

	public void UpdateMoveUnlockIndicator()
	{
		if (moveUnlockIndicator)
		{
			bool showIndicator = false;
			if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.upgradeSystem != null)
			{
				// Any nonzero count of recently unlocked moves shows the marker. With no scene
				// manager or no upgrade system, it stays hidden.
				showIndicator = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetRecentlyUnlockedMoves() > 0;
			}

			moveUnlockIndicator.SetActive(showIndicator);
		}
	}
}
