using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Scene flow and progress: loads the story scenes in order, tracks the current episode and scene,
/// and holds the options, the save game, XP and the upgrades. Lives across scene loads, so it must
/// wake before LocalizationManager (which reads the options in its Awake).
/// </summary>
public class ShuyanSceneManager : Singleton<ShuyanSceneManager>
{
    public enum CommonScenes { Intro, Custom }

    /// <summary>
    /// One story scene: its Unity scene name and the picture shown while it loads.
    /// </summary>
    [Serializable]
    public class SceneEntry
    {
        public string sceneName;
        public LoadingScreen.LoadingSceneIndex loadingImage;
    }

    /// <summary>
    /// The scenes of one episode in play order; episodes[0] is episode 1.
    /// </summary>
    [Serializable]
    public class EpisodeEntry
    {
        public List<SceneEntry> scenes = new List<SceneEntry>();
    }

    // Only these episodes are kept in the save file (PlayerDataManager.GetEpisode accepts 1 to 3).
    private const int savedEpisodes = 3;
    private const string saveName = "SAVE_GAME_SLOT_{0}";
    private const string saveSlotKey = "CurrentSaveSlot";
    private const string difficultyKey = "Difficulty_";

    public List<EpisodeEntry> episodes = new List<EpisodeEntry>();
    public string introSceneName = "intro";
    public BuildConfig buildConfig;
    public OptionsSerialize optionsSerializeData = new OptionsSerialize();

    public PlayerDataManager PlayerData;
    public UpgradeSystem upgradeSystem;
    public UpgradeElements upgradeElements;

    // Episode numbers are 1-based (0 means no story episode, e.g. tournament), scene numbers are
    // 0-based within the episode and -1 when the loaded scene is not in the list.
    [HideInInspector] public int currentEpisodeNumber;
    [HideInInspector] public int currentSceneNumber = -1;
    [HideInInspector] public int currentSaveSlot;

    // Progress at the start of the current scene, so the victory screens can show what changed.
    [HideInInspector] public int previousUpgradeLevel;
    [HideInInspector] public int previousMoveLevel;
    [HideInInspector] public int previousTotalXP;

    private int totalXP;

    protected override void Awake()
    {
        base.Awake();
        if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        optionsSerializeData.LoadOptions();
        LoadOrCreateSaveGame(PlayerPrefs.GetInt(saveSlotKey, 0));
    }

    #region Scene flow

    public string GetCurrentSceneName()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// All story scene names in play order, episode after episode.
    /// </summary>
    public List<string> GetScenesList()
    {
        List<string> list = new List<string>();
        foreach (EpisodeEntry episode in episodes)
        {
            foreach (SceneEntry scene in episode.scenes)
            {
                list.Add(scene.sceneName);
            }
        }
        return list;
    }

    /// <summary>
    /// Called by GameManager.Start in every scene: finds the loaded scene in the list and keeps the
    /// progress at its start.
    /// </summary>
    public void SetCurrentScene()
    {
        FindScene(GetCurrentSceneName());
        previousTotalXP = totalXP;
        if (upgradeSystem != null)
        {
            previousUpgradeLevel = upgradeSystem.GetCurrentUpgradeLevel();
            previousMoveLevel = upgradeSystem.GetCurrentMoveLevel();
            upgradeSystem.ResetXpEarnedThisLevel();
        }
    }

    public bool IsLastSceneInEpisode()
    {
        SceneEntry scene = GetEntry(currentEpisodeNumber, currentSceneNumber);
        return scene != null && currentSceneNumber == episodes[currentEpisodeNumber - 1].scenes.Count - 1;
    }

    /// <summary>
    /// Intro loads the main menu scene; Custom loads the named scene.
    /// </summary>
    public void LoadScene(CommonScenes scene, string sceneName = null)
    {
        if (scene == CommonScenes.Intro)
        {
            sceneName = introSceneName;
        }
        if (string.IsNullOrEmpty(sceneName))
        {
            return;
        }
        if (sceneName == introSceneName)
        {
            // Back at the menu, progress that was not saved is dropped.
            LoadParameters(GetCurrentEpisode());
        }

        FindScene(sceneName);
        if (LoadingScreen.Instance)
        {
            SceneEntry entry = GetEntry(currentEpisodeNumber, currentSceneNumber);
            LoadingScreen.Instance.SetLoadingImage(entry != null ? (int)entry.loadingImage : 0);
            LoadingScreen.Instance.SetLoadingSceneName(GetLocalizedName(sceneName));
            LoadingScreen.Instance.Show();
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
    }

    public void LoadCustomScene(string sceneName)
    {
        LoadScene(CommonScenes.Custom, sceneName);
    }

    public void ReloadCurrentScene()
    {
        LoadScene(CommonScenes.Custom, GetCurrentSceneName());
    }

    /// <summary>
    /// Next scene of the current episode; after an episode's last scene, the main menu. Outside the
    /// story list (main menu, test or tournament scenes) it continues the saved story, or starts
    /// episode 1 on a new save.
    /// </summary>
    public void LoadNextScene()
    {
        string next = null;
        if (GetEntry(currentEpisodeNumber, currentSceneNumber) == null)
        {
            next = CheckAndGetSceneToStartGame();
            if (next == null && GetCurrentEpisode() == 0 && GetEntry(1, 0) != null)
            {
                next = GetEntry(1, 0).sceneName;
            }
        }
        else if (!IsLastSceneInEpisode())
        {
            next = GetEntry(currentEpisodeNumber, currentSceneNumber + 1).sceneName;
        }

        if (string.IsNullOrEmpty(next))
        {
            LoadScene(CommonScenes.Intro);
        }
        else
        {
            LoadCustomScene(next);
        }
    }

    /// <summary>
    /// The first scene not yet completed in the saved current episode; null on a new save or when
    /// that episode is complete.
    /// </summary>
    public string CheckAndGetSceneToStartGame()
    {
        int episode = GetCurrentEpisode();
        if (episode < 1 || episode > episodes.Count)
        {
            return null;
        }
        List<SceneEntry> scenes = episodes[episode - 1].scenes;
        for (int i = 0; i < scenes.Count; i++)
        {
            if (!IsSceneViewed(episode, i))
            {
                return scenes[i].sceneName;
            }
        }
        return null;
    }

    /// <summary>
    /// The demo ends after GameManager.FinalDemoScene: later scenes and episodes are dropped.
    /// </summary>
    public void SetupDemoBuild()
    {
        if (Singleton<GameManager>.Instance == null)
        {
            return;
        }
        int episode, scene;
        if (TryFindScene(Singleton<GameManager>.Instance.FinalDemoScene, out episode, out scene))
        {
            List<SceneEntry> scenes = episodes[episode - 1].scenes;
            scenes.RemoveRange(scene + 1, scenes.Count - scene - 1);
            episodes.RemoveRange(episode, episodes.Count - episode);
        }
    }

    /// <summary>
    /// Localized name of the current scene's location, for the pause menu.
    /// </summary>
    public string GetCurrentSequenceName()
    {
        return GetLocalizedName(GetCurrentSceneName()).Split(';')[0];
    }

    // The sequence and loading names (SeqAndLoadingNamesDictionary) are keyed by scene name and
    // read "location;scene", as LoadingScreen.SetLoadingSceneName expects.
    private string GetLocalizedName(string sceneName)
    {
        return Singleton<LocalizationManager>.Instance ? Singleton<LocalizationManager>.Instance.GetValue(sceneName) : string.Empty;
    }

    private SceneEntry GetEntry(int episode, int scene)
    {
        if (episode < 1 || episode > episodes.Count || scene < 0 || scene >= episodes[episode - 1].scenes.Count)
        {
            return null;
        }
        return episodes[episode - 1].scenes[scene];
    }

    private bool TryFindScene(string sceneName, out int episode, out int scene)
    {
        for (episode = 1; episode <= episodes.Count; episode++)
        {
            for (scene = 0; scene < episodes[episode - 1].scenes.Count; scene++)
            {
                if (episodes[episode - 1].scenes[scene].sceneName == sceneName)
                {
                    return true;
                }
            }
        }
        episode = 0;
        scene = -1;
        return false;
    }

    // A listed scene sets the episode and scene numbers; any other keeps the episode number.
    private void FindScene(string sceneName)
    {
        int episode, scene;
        if (TryFindScene(sceneName, out episode, out scene))
        {
            currentEpisodeNumber = episode;
        }
        currentSceneNumber = scene;
    }

    #endregion

    #region Save game

    public void LoadOrCreateSaveGame(int slot)
    {
        currentSaveSlot = slot;
        PlayerPrefs.SetInt(saveSlotKey, slot);
        PlayerPrefs.Save();
        if (PlayerData == null)
        {
            PlayerData = new PlayerDataManager(saveName, slot);
        }
        else
        {
            PlayerData.LoadOrCreateSaveGame(slot);
        }
        GameManager.Difficulty = (GameManager.GameDifficulty)PlayerPrefs.GetInt(difficultyKey + slot, (int)GameManager.GameDifficulty.Easy);
        LoadParameters(GetCurrentEpisode());
    }

    /// <summary>
    /// The last episode the save has reached (1 to 3), 0 on a new save.
    /// </summary>
    public int GetCurrentEpisode()
    {
        return PlayerData != null && PlayerData.GetActiveSaveGame() != null ? PlayerData.GetActiveSaveGame().Episodes.Count : 0;
    }

    /// <summary>
    /// A scene counts as viewed once it is saved as Completed.
    /// </summary>
    public bool IsSceneViewed(int episode, int scene)
    {
        SaveFileData.Scene saved = PlayerData != null ? PlayerData.GetScene(episode, scene, false) : null;
        return saved != null && saved.Result == SceneResult.Completed;
    }

    public bool IsCurrentSceneComplete()
    {
        return IsSceneViewed(currentEpisodeNumber, currentSceneNumber);
    }

    /// <summary>
    /// Tells whether the slot holds a started game, with its last episode and save time.
    /// </summary>
    public bool GetLastSavedSession(int slot, out int episode, out DateTime date)
    {
        SaveFileData.SaveGame save = PlayerData != null ? PlayerData.GetLastSavedSession(slot) : null;
        bool used = save != null && save.Episodes.Count > 0;
        episode = used ? save.Episodes.Count : 0;
        date = used ? save.LastSaved : DateTime.MinValue;
        return used;
    }

    /// <summary>
    /// Saves the progress after a won scene: the scene as completed, XP and upgrades into its
    /// episode, and after an episode's last scene opens the next episode. In the tournament the
    /// trophy is kept if it beats the saved one.
    /// </summary>
    public void SetParametersAndSave(bool sceneComplete)
    {
        if (PlayerData == null)
        {
            return;
        }

        TournamentModeManager tournament = Singleton<TournamentModeManager>.Instance;
        if (Singleton<GameManager>.Instance && Singleton<GameManager>.Instance.tournament && tournament && tournament.GetTrophy() > PlayerData.GetTrophy())
        {
            PlayerData.SetTrophy((int)tournament.GetTrophy());
            PlayerData.SaveActiveGame();
        }

        if (currentEpisodeNumber < 1 || currentEpisodeNumber > savedEpisodes || currentSceneNumber < 0)
        {
            return;
        }
        if (sceneComplete)
        {
            PlayerData.SaveCurrentSceneComplete();
        }

        ShuyanSaveData data = PlayerData.GetEpisode(currentEpisodeNumber).ShuyanSaveParameters;
        data.hardXP = (int)upgradeSystem.GetHardXP(UpgradeSystem.XpEarned.Total);
        data.softXP = (int)upgradeSystem.GetSoftXP(UpgradeSystem.XpEarned.Total);
        data.upgradeLevel = upgradeSystem.GetCurrentUpgradeLevel();
        data.totalXP = totalXP;
        data.moveLevel = upgradeSystem.GetCurrentMoveLevel();
        data.recentlyUnlockedMoves = upgradeSystem.GetRecentlyUnlockedMoves();
        data.resourceMeterLevel = (int)upgradeSystem.GetResourceMeterLevel();

        if (sceneComplete && IsLastSceneInEpisode() && currentEpisodeNumber < savedEpisodes)
        {
            // SaveEpisodeComplete writes the episode named by currentEpisodeNumber, so it is
            // pointed at the next one for the call: that episode starts with this progress.
            currentEpisodeNumber++;
            PlayerData.SaveEpisodeComplete(upgradeSystem, totalXP);
            currentEpisodeNumber--;
        }
        PlayerData.SaveActiveGame();
    }

    /// <summary>
    /// Drops the progress made since the last save (before replaying a won level).
    /// </summary>
    public void ResetCurrentLevelProgress()
    {
        LoadParameters(GetCurrentEpisode());
    }

    /// <summary>
    /// Wipes the given episode and the later ones from the save (see PlayerDataManager).
    /// </summary>
    public void DeleteEpisodeData(int episode)
    {
        if (PlayerData != null)
        {
            PlayerData.DeleteEpisodeData(episode);
        }
    }

    /// <summary>
    /// Sets XP and upgrades from the given episode's saved data; defaults when there is none (0).
    /// </summary>
    public void LoadParameters(int episode)
    {
        SaveFileData.Episode saved = PlayerData != null && episode > 0 ? PlayerData.GetEpisode(episode, false) : null;
        ShuyanSaveData data = saved != null ? saved.ShuyanSaveParameters : new ShuyanSaveData();

        // The upgrade replay below writes into upgradeElements, so it must be fresh first.
        upgradeElements = new UpgradeElements();
        upgradeSystem = new UpgradeSystem(data.hardXP, data.softXP);
        upgradeSystem.SetUpgradeElements((UpgradeSystem.UpgradesList)data.upgradeLevel);
        upgradeSystem.SetCurrentMoveLevel(data.moveLevel);
        upgradeSystem.SetRecentlyUnlockedMoves(data.recentlyUnlockedMoves);
        upgradeSystem.SetResourceMeterLevel((UpgradeSystem.eResourceMeterLevel)data.resourceMeterLevel);
        totalXP = data.totalXP;
    }

    public void SetAdventureUnlocked()
    {
        PlayerData.SetAdventureUnlocked();
        PlayerData.SaveActiveGame();
    }

    public int GetAdventureUnlocked()
    {
        return PlayerData != null ? PlayerData.GetAdventureUnlocked() : 0;
    }

    public void SetTournamentUnlocked()
    {
        PlayerData.SetTournamentUnlocked();
        PlayerData.SaveActiveGame();
    }

    public int GetTournamentUnlocked()
    {
        return PlayerData != null ? PlayerData.GetTournamentUnlocked() : 0;
    }

    public TournamentModeManager.eTrophyColor GetTrophy()
    {
        return PlayerData != null ? PlayerData.GetTrophy() : TournamentModeManager.eTrophyColor.NONE;
    }

    // The difficulty is kept per save slot in PlayerPrefs (the save file has no field for it); a
    // slot with none is on Easy, the picker's default.
    public void SaveCurrentDifficulty()
    {
        PlayerPrefs.SetInt(difficultyKey + currentSaveSlot, (int)GameManager.Difficulty);
        PlayerPrefs.Save();
    }

    public GameManager.GameDifficulty GetCurrentDifficulty()
    {
        return GameManager.Difficulty;
    }

    #endregion

    #region XP and upgrades

    public void AddXP(int xp)
    {
        totalXP += xp;
    }

    public int GetTotalXP()
    {
        return totalXP;
    }

    /// <summary>
    /// End of a narrative scene: adds the XP of the choices made (once per scene), then shows the
    /// victory flow, which saves and loads sceneToLoad (or the next scene).
    /// </summary>
    public void ShowNarrativeXPEarned(float hardXP, float softXP, string sceneToLoad)
    {
        if (!IsCurrentSceneComplete() && upgradeSystem != null)
        {
            upgradeSystem.AddHardXP(hardXP);
            upgradeSystem.AddSoftXP(softXP);
            AddXP((int)(hardXP + softXP));
            upgradeSystem.CheckForLevelUp();
        }

        if (InGameUIInterfaceManager.Instance && InGameUIInterfaceManager.Instance.victoryUIScript)
        {
            InGameUIInterfaceManager.Instance.VictoryHandler(true, true, sceneToLoad);
            return;
        }
        SetParametersAndSave(true);
        if (string.IsNullOrEmpty(sceneToLoad))
        {
            LoadNextScene();
        }
        else
        {
            LoadCustomScene(sceneToLoad);
        }
    }

    public float GetExtraHealth()
    {
        return upgradeElements != null ? upgradeElements.MoreHealth1 + upgradeElements.MoreHealth2 : 0f;
    }

    public float GetStaminaMultiplier()
    {
        return upgradeElements != null ? upgradeElements.MoreStamina : 1f;
    }

    public float GetFrenzyPenaltyMultiplier()
    {
        return upgradeElements != null ? upgradeElements.FrenzyPenaltyMultiplier : 1f;
    }

    public float GetResourceGainMultiplier()
    {
        return upgradeElements != null ? upgradeElements.ResourceGainMultiplier : 1f;
    }

    public float GetLastComboDamageMultiplier()
    {
        return upgradeElements != null ? upgradeElements.LastComboMultiplier : 1f;
    }

    public float GetGreetDamageMultiplier()
    {
        return upgradeElements != null ? upgradeElements.GreetDamageMultiplier : 1f;
    }

    public bool GetSweepKickEnabled()
    {
        return upgradeElements != null && upgradeElements.SweepKickEnabled;
    }

    public bool GetGreetFlurryEnabled()
    {
        return upgradeElements != null && upgradeElements.GreetFlurryEnabled;
    }

    #endregion
}
