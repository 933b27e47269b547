/*
 * Keeps per-episode and per-scene progress in the active save game of a SaveGameManager, loading
 * or creating the given slot on construction. Episodes are numbered 1 to 3 and stored at Number -
 * 1, while scenes are stored at their own zero-based number. Lookups can pad the lists with new
 * entries up to the one asked for. Each method that records a decision, an episode or a scene
 * result writes the active file right after changing it. Slot, unlock and trophy calls are
 * forwarded to SaveGameManager.
 */
using SaveFileData;

public class PlayerDataManager
{
	private SaveGameManager saveGameManager;

	public PlayerDataManager(string savename, int slot = 0)
	{
		saveGameManager = new SaveGameManager();
		saveGameManager.SetSaveName(savename);

		// Loading or creating here gives the accessors below, which use ActiveSaveGame without a
		// null check, a save to work on.
		LoadOrCreateSaveGame(slot);
	}

	#region Episode Accessors

	/// <summary>
	/// Returns null for a Number below 1 or above 3, and for a missing episode when bCreateMissing
	/// is false.
	/// </summary>
	public SaveFileData.Episode GetEpisode(int Number, bool bCreateMissing = true)
	{
		if (Number >= 4)
		{
			return null;
		}

		int index = Number - 1;
		if(index < 0)
		{
			return null;
		}
		if (index >= saveGameManager.ActiveSaveGame.Episodes.Count)
		{	
			if (bCreateMissing)
			{
				//create episodes within the list until the required episode number is there
				int count = (index - saveGameManager.ActiveSaveGame.Episodes.Count + 1);
				for (int i = 0; i < count; ++i )
				{
					Episode e = new Episode();
					e.Number = saveGameManager.ActiveSaveGame.Episodes.Count + 1;
					saveGameManager.ActiveSaveGame.Episodes.Add(e);
				}
			}
			else
			{
				return null;
			}
		}
	
		return saveGameManager.ActiveSaveGame.Episodes[index];
	}
	#endregion

	#region Scene Accessors

	/// <summary>
	/// Scene numbers are zero-based indexes; the episode is fetched, or created if allowed, through
	/// GetEpisode with the same bCreateMissing.
	/// </summary>
	public SaveFileData.Scene GetScene(int episodeNumber, int sceneNumber, bool bCreateMissing = true)
	{
		if( sceneNumber < 0)
		{
			return null;
		}
		SaveFileData.Episode episode = GetEpisode(episodeNumber, bCreateMissing);
		if (null == episode)
		{
			return null;
		}
		if (sceneNumber >= episode.Scenes.Count)
		{
			if (bCreateMissing)
			{
				//create scenes within until required scene number reached
				int count = (sceneNumber - episode.Scenes.Count + 1);
				for (int i = 0; i < count; ++i)
				{
					Scene scene = new Scene();
					scene.Number = episode.Scenes.Count;
					episode.Scenes.Add(scene);
				}
			}
			else
			{
				return null;
			}
		}

		return episode.Scenes[sceneNumber];
	}
	#endregion

	#region Scene/Episode Decisions
    /// <summary>
    /// Get and Set Decisions are working with the SaveGame object, not directly with PlayerPrefs.
    /// </summary>
	public string GetDecision(string name, int episodeNumber)
	{
		if (saveGameManager.IsSaveGameLoaded() == false)
		{
			return null;
		}

		
		// Passing false keeps a read from adding new episodes to the save.
		SaveFileData.Episode episode = GetEpisode(episodeNumber, false);
		if (null != episode && episode.Decisions.ContainsKey(name))
		{			
			return episode.Decisions[name];
		}
		return null;
		 
	}
	#endregion

	#region Saving Methods

	/// <summary>
	/// Overwrites any earlier choice under the same name and creates the episode if needed. The
	/// file is written even when the episode number is out of range and nothing changed.
	/// </summary>
	public void SaveDecisionMade(string name, string choice, int episodeNumber)
	{
		if (saveGameManager.IsSaveGameLoaded() == false)
		{
			return;
		}
		
		SaveFileData.Episode episode = GetEpisode(episodeNumber, true);
		if (null != episode)
		{
			episode.Decisions[name] = choice;			
		}
		saveGameManager.SaveActiveFile();

	}

	/// <summary>
	/// Only episodes 1 to 3 are recorded. Scene 0 of the episode is created if needed and set to
	/// Incomplete, and the upgrade state and totalXP are copied into the episode before the file is
	/// written. Without an upgradeSystem, only the scene change is saved.
	/// </summary>
	public void SaveEpisodeComplete(UpgradeSystem upgradeSystem, int totalXP)
	{
		if (Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber > 0 &&
		    Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber < 4)
		{
			SaveFileData.Scene scene0 = GetScene(Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber, 0, true);
			scene0.Result = SceneResult.Incomplete;

			SaveFileData.Episode episode = GetEpisode(Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber,true);
			// save current Upgrade skills and XP levels if there is an Upgrade System...
			if (upgradeSystem != null)
			{
				episode.ShuyanSaveParameters.hardXP = (int)upgradeSystem.GetHardXP(UpgradeSystem.XpEarned.Total);
				episode.ShuyanSaveParameters.softXP = (int)upgradeSystem.GetSoftXP(UpgradeSystem.XpEarned.Total);
				episode.ShuyanSaveParameters.upgradeLevel = upgradeSystem.GetCurrentUpgradeLevel();
				episode.ShuyanSaveParameters.totalXP = totalXP;
				episode.ShuyanSaveParameters.moveLevel = upgradeSystem.GetCurrentMoveLevel();
				episode.ShuyanSaveParameters.recentlyUnlockedMoves = upgradeSystem.GetRecentlyUnlockedMoves();
				episode.ShuyanSaveParameters.resourceMeterLevel = (int)upgradeSystem.GetResourceMeterLevel();
			}

			saveGameManager.SaveActiveFile();
		}

	}

	/// <summary>
	/// Marks the current scene Completed, creating missing episodes and scenes up to it; for an
	/// episode number of 0 or less nothing is written.
	/// </summary>
	public void SaveCurrentSceneComplete()
	{
		if (!saveGameManager.IsSaveGameLoaded())
		{
			UnityEngine.Debug.LogWarning("No save game loaded");
			return;
		}

		if (Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber > 0)
		{
			SaveFileData.Scene scene = GetScene(Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber, Singleton<ShuyanSceneManager>.Instance.currentSceneNumber, true);
			scene.Result = SceneResult.Completed;     
			//overwrite savegame file here
            saveGameManager.SaveActiveFile();
		}
	}	
	#endregion
	
	#region saveGameManager acessors

	public bool LoadSaveGame(int slot)
	{
		return saveGameManager.LoadSaveGame(slot);
	}

	public void CreateSaveGame(int slot)
	{
		saveGameManager.CreateSaveGame(slot);
	}

	public bool DeleteSaveGame(int slot)
	{
		return saveGameManager.DeleteSaveGame(slot);
	}

	/// <summary>
	/// After wiping the episode's data, LoadParameters is called with episode - 1. For episodes
	/// above 1, that episode becomes the current one and the current upgrade state and XP are saved
	/// into it through SaveEpisodeComplete, which also resets its scene 0 to Incomplete.
	/// </summary>
	public void DeleteEpisodeData(int episode)
	{
		saveGameManager.DeleteEpisodeData(episode);

		//set prefs to the load defaults
		Singleton<ShuyanSceneManager>.Instance.LoadParameters(episode - 1);
      
		if (episode > 1)
		{
			Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber = episode;
			//now we just saving this over the wipe
			SaveEpisodeComplete(Singleton<ShuyanSceneManager>.Instance.upgradeSystem,
				Singleton<ShuyanSceneManager>.Instance.GetTotalXP());
		}
	}



	public bool IsSaveGameActive()
	{
		return saveGameManager.IsSaveGameLoaded();
	}

	public SaveGame GetActiveSaveGame()
	{
		return saveGameManager.ActiveSaveGame;
	}

	public void SaveActiveGame()
	{
		saveGameManager.SaveActiveFile();
	}
	#endregion

	#region Loading Functions

	/// <summary>
	/// If loading fails, a new save is created in the slot and loaded again; the result of that
	/// second load is not checked.
	/// </summary>
	public void LoadOrCreateSaveGame(int slot)
	{
		if (!saveGameManager.LoadSaveGame(slot))
		{
			saveGameManager.CreateSaveGame(slot);
			saveGameManager.LoadSaveGame(slot);
		}
	}

	public SaveGame GetLastSavedSession(int slot)
	{
		if (saveGameManager != null)
		{
			return saveGameManager.GetLastSavedSession(slot);
		}

		return null;
	}

	#endregion

	#region Unlocks

	/// <summary>
	/// Each unlock and trophy accessor forwards to SaveGameManager, and the getters return 0 or
	/// eTrophyColor.NONE when there is no manager.
	/// </summary>
	public void SetAdventureUnlocked()
	{
		if (saveGameManager != null)
		{
			saveGameManager.SetAdventureUnlocked();
		}
		

	}

	public int GetAdventureUnlocked()
	{
		if (saveGameManager != null)
		{
			return saveGameManager.GetAdventureUnlocked();
		}
		else
		{
			return 0;
		}
	}

	public void SetTournamentUnlocked( )
	{
		if (saveGameManager != null)
		{
			saveGameManager.SetTournamentUnlocked();
		}
	}


	public int GetTournamentUnlocked()
	{
		if (saveGameManager != null)
		{
			return saveGameManager.GetTournamentUnlocked();
		}
		else
		{
			return 0;
		}
	}

	public void SetTrophy(int level)
	{
		if (saveGameManager != null)
		{
			saveGameManager.SetTrophy(level);
		}
	}

	public TournamentModeManager.eTrophyColor GetTrophy()
	{
		if (saveGameManager != null)
		{
			return saveGameManager.GetTrophy();
		}
		else
		{
			return TournamentModeManager.eTrophyColor.NONE;
		}
	}


	#endregion
}
