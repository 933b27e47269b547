/*
 * Routes in-game menu button presses and level-end events to the panels it holds references to,
 * and to the scene, game and audio singletons. Pausing hides the combat HUD and the result
 * overlays, pauses the game, and shows the pause and debug panels. Resuming reverses that, and
 * brings the combat HUD back only when no victory or game over is active. Replay and main menu can
 * first show a localized confirmation pop-up whose confirm callback does the real work, and both
 * read victoryScreenShown to decide whether level progress is reset or saved. VictoryHandler and
 * GameOverHandler share levelFinishedScreenShown, so only the first end screen is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using HutongGames.PlayMaker;
using Events;

/// <summary>
/// Other scripts reach this class through the singleton Instance. Every panel and asset reference
/// below may be left unassigned, because each use checks it before calling it.
/// </summary>
public class InGameUIInterfaceManager : Singleton<InGameUIInterfaceManager>
{
    [Space(10)]
    public PauseMenuUI pauseMenuUIScript;
    public VictoryUI victoryUIScript;
    public GameOverUI gameOverUIScript;
    public OptionsUI optionsUIScript;
    public ShuyanMovesUpgradesUI shuyanUIScript;
    public PopUpUI popUpUIScript;
    public UpgradePopUpUI upgradePopUpUIScript;
    [Space(10)]
    public AudioClip victorySound;
    [Range(0, 1)]
    public float victorySoundVolume = 0.5f;
    [Space(10)]
    public MovesUpgradesScriptableObject movesListScriptableObj;
    public MovesUpgradesScriptableObject upgradesListScriptableObj;

    // --Player Stuff--
    [Space(10)]
    public CanvasGroup combatUIGroup;

    // --Debug Stuff--
    [Header("Debug Options")]
    [Space(10)]
    public DebugScenesListUI debugScenesListUIScript;
    [Space(5)]
    public GameObject debugDifficultySelectObj;
    public Toggle easyDifficultyToggle;
    public Toggle normalDifficultyToggle;
    public Toggle hardDifficultyToggle;

    // --Others--
    private bool victoryScreenShown = false;
    /// <summary>
    /// Set by whichever of VictoryHandler or GameOverHandler runs first with its panel present,
    /// after which both return early. Nothing in this class clears it.
    /// </summary>
    private bool levelFinishedScreenShown = false;

    // Strings
    private const string areYouSureStr = "Are You Sure?";
    private const string replayConfirmationStr = "Do you want to replay this section?";
    private const string mainMenuConfirmationStr = "Do you want to go to main menu?";
    private const string currentProgressLostStr = "Current progress will be lost";
    private const string currentProgressSaveStr = "Current progress will be saved";

    // Cache
    static UnityEngine.Events.UnityAction gc;
    static UnityEngine.Events.UnityAction gd;

    // ========================================================================================
	protected override void Awake()
    {
        base.Awake();

        // Registers OnControllerChanged for GameControllerEvent broadcasts sent through the event
        // manager.
        EventManager.Instance.AddListener<GameControllerEvent>(OnControllerChanged);
	}

    // ========================================================================================
    public void OnControllerChanged(GameControllerEvent controllerState)
    {
        if (controllerState.ConnectionState)
        {
        }
    }

    // ========================================================================================
    // PauseMenu functions
    public void PauseMenuHandler()
    {
        // The combat HUD and the victory/game-over overlays are hidden before pausing, so only the
        // pause panel shows. CloseMinimalPopUp runs last and acts only after a victory.
        HideCombatUI();
        HideInGameUI();
        // The UI's pause (false): it mutes the game and leaves a level script's pause alone.
        GameManager.Pause(false);

        ShowPauseScreen();
        ShowDebuggingOptions();
        CloseMinimalPopUp();
    }
    public void ResumeGameHandler()
    {
        // Undoes PauseMenuHandler in order: the debug and pause panels close, the UI-level pause
        // is lifted, then the overlays hidden on pause reappear.
        HideDebuggingOptions();
        HidePauseScreen();
        GameManager.UnPause(false);

        if (AudioManagerUI.Instance != null)
        {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }

        ShowInGameUI();
        // The combat HUD comes back only when no victory is recorded and GameManager is not in
        // game over. A VictoryHandler call with isVictory false leaves victoryScreenShown false,
        // so that case does not block the HUD here.
        if (!victoryScreenShown && !(Singleton<GameManager>.Instance.isGameOver))
        {
            ShowCombatUI();
        }
    }
    public void ReplayGameHandler(bool askConfirmation = false)
    {
        if (AudioManagerUI.Instance != null)
        {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }

        // With confirmation on, the header and body are built from localized keys, falling back to
        // the English constants one key at a time. RestartGame becomes the pop-up's confirm
        // action, with an empty cancel action. Without confirmation the game restarts at once.
        if (askConfirmation)
        {
            string confirmationTextHeader = areYouSureStr;
            string confirmationText = replayConfirmationStr;
            string confirmationLossProgressStr = currentProgressLostStr;
            if (LocalizationManager.Instance)
            {
                string displayStr = LocalizationManager.Instance.GetValue("ARE_YOU_SURE");
                if (!string.IsNullOrEmpty(displayStr))
                {
                    confirmationTextHeader = displayStr;
                }
                displayStr = LocalizationManager.Instance.GetValue("REPLAY_CONFIRMATION");
                if (!string.IsNullOrEmpty(displayStr))
                {
                    confirmationText = displayStr;
                }
                displayStr = LocalizationManager.Instance.GetValue("PROGRESS_LOST");
                if (!string.IsNullOrEmpty(displayStr))
                {
                    confirmationLossProgressStr = displayStr;
                }
            }

            if (popUpUIScript)
            {
                // The body is the question and the progress warning on two lines. If no pop-up is
                // assigned, nothing happens, including no restart.
                popUpUIScript.ShowPopUp(confirmationTextHeader, confirmationText + "\n" + confirmationLossProgressStr, RestartGame, () => {});
            }
        }
        else
        {
            RestartGame();
        }
    }
    private void RestartGame()
    {
        if (ShuyanSceneManager.Instance)
        {
            // After a victory the current level's progress is reset before the reload, so
            // replaying a won section starts it fresh. Otherwise only the scene reloads.
            if (victoryScreenShown)
            {
                ShuyanSceneManager.Instance.ResetCurrentLevelProgress();
            }
            ShuyanSceneManager.Instance.ReloadCurrentScene();
        }
        // This is checked separately from the scene manager, so when both singletons exist both
        // reloads run, scene first.
        if (TournamentModeManager.Instance)
        {
            TournamentModeManager.Instance.Reload();
        }
    }

    public void MainMenuHandler(bool askConfirmation = false)
    {
        if (AudioManagerUI.Instance != null)
        {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }

        if (askConfirmation)
        {
            string confirmationTextHeader = areYouSureStr;
            string confirmationText = mainMenuConfirmationStr;
            // The warning depends on victoryScreenShown. After a win the player is told progress
            // will be saved, otherwise that it will be lost, which matches what GoToMainMenu does.
            string confirmationLossProgressStr = victoryScreenShown ? currentProgressSaveStr : currentProgressLostStr;
            if (LocalizationManager.Instance)
            {
                string displayStr = LocalizationManager.Instance.GetValue("ARE_YOU_SURE");
                if (!string.IsNullOrEmpty(displayStr))
                {
                    confirmationTextHeader = displayStr;
                }
                displayStr = LocalizationManager.Instance.GetValue("MAINMENU_CONFIRMATION");
                if (!string.IsNullOrEmpty(displayStr))
                {
                    confirmationText = displayStr;
                }
                // The localized key is chosen by the same flag, so the fallback and the
                // translation always agree on saved versus lost.
                displayStr = LocalizationManager.Instance.GetValue(victoryScreenShown ? "PROGRESS_SAVE" : "PROGRESS_LOST");
                if (!string.IsNullOrEmpty(displayStr))
                {
                    confirmationLossProgressStr = displayStr;
                }
            }
            string fullDisplayText = confirmationText + "\n" + confirmationLossProgressStr;

            if (popUpUIScript)
            {
                popUpUIScript.ShowPopUp(confirmationTextHeader, fullDisplayText, GoToMainMenu, () => {});
            }
        }
        else
        {
            GoToMainMenu();
        }
    }
    private void GoToMainMenu()
    {
        if (ShuyanSceneManager.Instance)
        {
            // Progress is saved only after a victory, and before the intro scene loads. Without a
            // scene manager nothing is saved or loaded.
            if (victoryScreenShown)
            {
                ShuyanSceneManager.Instance.SetParametersAndSave(true);
            }
            ShuyanSceneManager.Instance.LoadScene(ShuyanSceneManager.CommonScenes.Intro);
        }
    }
    // ========================================================================================
    // Victory functions
    public void SkipLevelHandler()
    {
        if (AudioManagerUI.Instance != null)
        {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }

        // Loads the next scene without calling SetParametersAndSave, unlike ContinueGameHandler.
        if (ShuyanSceneManager.Instance)
        {
            ShuyanSceneManager.Instance.LoadNextScene();
        }
    }
    public void ContinueGameHandler()
    {
        if (AudioManagerUI.Instance != null)
        {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }

        if (ShuyanSceneManager.Instance)
        {
            // The save is issued before LoadNextScene, so the level's results are stored before
            // the scene changes.
            ShuyanSceneManager.Instance.SetParametersAndSave(true);
            ShuyanSceneManager.Instance.LoadNextScene();
        }
    }

    public void GameOverHandler(bool showContinueWhenFailed)
    {
        // Only the first end screen is shown. A game over arriving after a victory, or the
        // reverse, is ignored.
        if (levelFinishedScreenShown)
            return;

        if (gameOverUIScript)
        {
            // The flag is set only when the panel exists, so with no gameOverUIScript a later
            // VictoryHandler can still show its screen.
            levelFinishedScreenShown = true;
            HideCombatUI();
            gameOverUIScript.Show(showContinueWhenFailed);
        }
    }

    public void VictoryHandler(bool isVictory = true, bool showVictoryParams = true, string sceneToLoad = null, bool tournament = false)
    {
        if (levelFinishedScreenShown)
            return;

        if (victoryUIScript)
        {
            levelFinishedScreenShown = true;
            HideCombatUI();
            // sceneToLoad is handed to the panel before Show, and a null value is passed through
            // unchanged.
            victoryUIScript.sceneToLoad = sceneToLoad;
            victoryUIScript.Show(isVictory, showVictoryParams, tournament);
            // Records whether this was a real win. A call with isVictory false shows the panel but
            // leaves replay and main menu treating the level as unfinished.
            victoryScreenShown = isVictory;

            // The jingle needs an assigned clip, a win and showVictoryParams. The music manager is
            // told to stop all music before the clip plays.
            if (victorySound && isVictory && showVictoryParams)
            {
                if (MusicManager.Instance)
                {
                    MusicManager.Instance.StopAllMusic(2.0f);
                }
                // The reference volume is the saved music volume, or 1 without options data.
                // PlayClipAtPoint spawns a temporary audio source at the world origin. For
                // example, 0.8 × 0.5 plays at 0.4.
                float victorySoundRefVolume = ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.optionsSerializeData != null ? ShuyanSceneManager.Instance.optionsSerializeData.musicVolume : 1.0f;
                AudioSource.PlayClipAtPoint(victorySound, Vector3.zero, victorySoundRefVolume * victorySoundVolume);
            }
        }
    }

    // ========================================================================================
    // Options screen functions
    public void OptionsScreenHandler()
    {
        ShowOptionsScreen();
    }

    // ========================================================================================
    // Shuyan moves screen functions
    public void ShuyanScreenHandler()
    {
        ShowShuyanScreen();
    }

    // ========================================================================================
    // Others
    public bool IsLevelFinishedScreenShown()
    {
        return levelFinishedScreenShown;
    }

	// ----------------------------------------------------------------------------------------
    // Difficulty Setting functions (Debug only)
    public void ChangeDifficultyToNormal(bool isOn)
    {
        // Each difficulty setter ignores toggle-off events and repeats of the current value, so
        // only a real change is written and saved.
        if(isOn && GameManager.Difficulty != GameManager.GameDifficulty.Normal)
        {
            GameManager.Difficulty = GameManager.GameDifficulty.Normal;
            if (ShuyanSceneManager.Instance)
            {
                ShuyanSceneManager.Instance.SaveCurrentDifficulty();
            }
        }
    }

    public void ChangeDifficultyToHard(bool isOn)
    {
        if (isOn && GameManager.Difficulty != GameManager.GameDifficulty.Hard)
        {
            GameManager.Difficulty = GameManager.GameDifficulty.Hard;
            if (ShuyanSceneManager.Instance)
            {
                ShuyanSceneManager.Instance.SaveCurrentDifficulty();
            }
        }
    }

    public void ChangeDifficultyToEasy(bool isOn)
    {
        if (isOn && GameManager.Difficulty != GameManager.GameDifficulty.Easy)
        {
            GameManager.Difficulty = GameManager.GameDifficulty.Easy;
            if (ShuyanSceneManager.Instance)
            {
                ShuyanSceneManager.Instance.SaveCurrentDifficulty();
            }
        }
    }

    // Indicator
    public void UpdatePauseMenuUnlockIndicator()
    {
        if (pauseMenuUIScript)
        {
            pauseMenuUIScript.UpdateMoveUnlockIndicator();
        }
    }

	// ----------------------------------------------------------------------------------------
    public string GetMoveName(int index)
    {
        string name = string.Empty;
        // An out-of-range or negative index, a missing asset, an empty list or a null entry all
        // return an empty string. For example, index 3 on a three-element list fails the index <
        // Count test.
        if (index >= 0 && movesListScriptableObj != null && movesListScriptableObj.elementsList != null && 
            movesListScriptableObj.elementsList.Count > 0 && index < movesListScriptableObj.elementsList.Count && movesListScriptableObj.elementsList[index] != null)
        {
            name = movesListScriptableObj.elementsList[index].name;

            if (!string.IsNullOrEmpty(name) && LocalizationManager.Instance)
            {
                // The key is the element's name plus "_Name", so an element named Kick looks up
                // Kick_Name. An empty translation leaves the raw name in place.
                string displayStr = LocalizationManager.Instance.GetValue(name + "_Name");
                if (!string.IsNullOrEmpty(displayStr))
                {
                    name = displayStr;
                }
            }
        }
        return name;
    }

	// ----------------------------------------------------------------------------------------
    // Options Screen
    private void ShowOptionsScreen()
    {
        if (optionsUIScript)
        {
            optionsUIScript.Show(true);
        }
    }
    private void HideOptionsScreen()
    {
        if (optionsUIScript)
        {
            optionsUIScript.Hide();
        }
    }

    // Pause Screen
    private void ShowPauseScreen()
    {
        if (pauseMenuUIScript)
        {
            pauseMenuUIScript.Show(true);
        }
    }
    private void HidePauseScreen()
    {
        if (pauseMenuUIScript)
        {
            pauseMenuUIScript.Hide();
        }
    }

    // Shuyan Screen
    private void ShowShuyanScreen()
    {
        if (shuyanUIScript)
        {
            shuyanUIScript.Show(true);
        }
    }
    private void HideShuyanScreen()
    {
        if (shuyanUIScript)
        {
            shuyanUIScript.Hide();
        }
    }

    // Debugging Show & Hide
    private void ShowDebuggingOptions()
    {
        // Showing requires debug options on and a non-demo build, while HideDebuggingOptions
        // checks only showDebugOptions.
        if (Singleton<GameManager>.Instance.showDebugOptions && !Singleton<GameManager>.Instance.IsDemoBuild())
        {
            if (debugScenesListUIScript)
            {
                debugScenesListUIScript.Show(true);
            }
            if (debugDifficultySelectObj)
            {
                debugDifficultySelectObj.SetActive(true);

                // Only the toggle matching the current difficulty is switched on. If its change
                // event calls the matching ChangeDifficultyTo method, that call returns without
                // saving because the difficulty already matches.
                if (GameManager.Difficulty == GameManager.GameDifficulty.Normal && normalDifficultyToggle != null)
                {
                    normalDifficultyToggle.isOn = true;
                }
                else if (GameManager.Difficulty == GameManager.GameDifficulty.Hard && hardDifficultyToggle != null)
                {
                    hardDifficultyToggle.isOn = true;
                }
                else if (GameManager.Difficulty == GameManager.GameDifficulty.Easy && easyDifficultyToggle != null)
                {
                    easyDifficultyToggle.isOn = true;
                }
            }
        }
    }
    private void HideDebuggingOptions()
    {
        if (Singleton<GameManager>.Instance.showDebugOptions)
        {
            if (debugScenesListUIScript)
            {
                debugScenesListUIScript.Hide();
            }
            if (debugDifficultySelectObj)
            {
                debugDifficultySelectObj.SetActive(false);
            }
        }
    }

    // ========================================================================================
    // UI Show & Hide
    private void ShowCombatUI()
    {
        if (combatUIGroup)
        {
            combatUIGroup.alpha = 1.0f;
        }
    }
    private void HideCombatUI()
    {
        if (combatUIGroup)
        {
            combatUIGroup.alpha = 0.0f;
        }
    }

    private void ShowInGameUI()
    {
        // Restores only the alpha of the victory and game-over canvas groups. The panels' own
        // shown state is untouched, so this reveals whichever one was already open.
        if (victoryUIScript != null && victoryUIScript.victoryUICanvasGroup != null)
        {
            victoryUIScript.victoryUICanvasGroup.alpha = 1.0f;
        }
        if (gameOverUIScript != null && gameOverUIScript.gameOverUICanvasGroup != null)
        {
            gameOverUIScript.gameOverUICanvasGroup.alpha = 1.0f;
        }
    }
    private void HideInGameUI()
    {
        if (victoryUIScript != null && victoryUIScript.victoryUICanvasGroup != null)
        {
            victoryUIScript.victoryUICanvasGroup.alpha = 0.0f;
        }
        if (gameOverUIScript != null && gameOverUIScript.gameOverUICanvasGroup != null)
        {
            gameOverUIScript.gameOverUICanvasGroup.alpha = 0.0f;
        }
    }

    // ========================================================================================
    // Minimal pop up assistant Handler
    private void CloseMinimalPopUp()
    {
        // Acts only after a victory: the upgrade pop-up is asked to check for and close its
        // minimal pop-up when the game is paused.
        if (victoryScreenShown && upgradePopUpUIScript != null)
        {
            upgradePopUpUIScript.CheckAndCloseMinimalPopUp();
        }
    }
}
