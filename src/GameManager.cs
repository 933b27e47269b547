/*
 * Keeps global game state for a scene. On Awake it creates any missing global services and clears
 * leftover pause state. On Start it finds the scene's mode-specific input, interface, HUD and
 * camera objects and enters either Arena or Focus mode. SwitchToFocus and SwitchToArena toggle
 * those objects, the camera mode and the visibility of enemies and obstacles, then broadcast one
 * reused SwitchedGameMode event, while PrepareSwitchToFocus runs the transition that comes before
 * a focus switch. Pause and UnPause share static flags, so a script pause and a UI pause can
 * overlap, and time resumes only once both are released.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//=============================================================================
/**
 * GameManager
 *
 * This script will handle global game state.
 * This script must be a prefab in your main menu.
 *
**/
//=============================================================================

public class GameManager : Singleton<GameManager> {

    /// <summary>
    /// In Awake this is copied into ShuyanSceneManager, and into a newly created SteamSingleton
    /// (its drm flag and app id); a null value skips the Steam copy.
    /// </summary>
    public BuildConfig buildConfig;
    [HideInInspector]
    private bool bIsDemoBuild;
    [HideInInspector]
    public bool showDebugOptions;

    /// <summary>
    /// Start reads this to pick the starting mode, and SwitchToFocus and SwitchToArena overwrite it
    /// afterwards.
    /// </summary>
    public GameModes GameMode;
    /// <summary>
    /// In Focus mode this makes Start take the starting enemy from TournamentModeManager, and it
    /// makes ShowVictoryScreen pass the tournament's next level to the victory UI.
    /// </summary>
    public bool tournament;
    /// <summary>
    /// Used as the starting focus enemy outside tournaments; if it is null, SwitchToFocus falls
    /// back to SwitchToArena(false).
    /// </summary>
    public EnemyBase StartFocusWithThisEnemy;

    /// <summary>
    /// Swapped onto nearby obstacle renderers during Focus mode; if it is null,
    /// HideFocusObstacleObjects does nothing.
    /// </summary>
    public Material transparentMaterial;

    /// <summary>
    /// Set by PrepareSwitchToFocus to stop the transition from starting twice, and cleared by both
    /// SwitchToFocus and SwitchToArena.
    /// </summary>
    internal bool FocusModeTriggered;
    internal FollowCamera gameCamera;
    internal bool showVictory;
    internal bool isGameOver;
    [HideInInspector]
    public string FinalDemoScene = "NAR_EP01_SEQ07c";

    /// <summary>
    /// A single instance created in Awake and reused for every mode switch, with its GameMode
    /// changed just before each send, so the switch methods need Awake to have run first.
    /// </summary>
    private Events.SwitchedGameMode switchedGameModeEvent;

    public enum GameDifficulty{
        Easy,
        Normal,
        Hard
    }

    public enum GameModes {
        Arena,
        Focus
    }

    private ArenaInputManager arenaInputManager;
    private ArenaInterfaceManager arenaInterfaceManager;
    private FocusInputManager focusInputManager;
    private FocusInterfaceManager focusInterfaceManager;
    private FocusHUDController focusHUD;
    private LevelSpecificParameters levelSpecificParameters;

    /// <summary>
    /// Sum of hard and soft XP for the level, set in CalculateHardAndSoftXP.
    /// </summary>
    private float xpEarnedThisLevel;
    /// <summary>
    /// Passed unchanged to the upgrade system's XP calculation.
    /// </summary>
    public float FocusToFrenzyRatio = 1.3f;
    /// <summary>
    /// True while either scriptPause or uiPause is set. These statics keep their values across
    /// scene loads, which is why Awake resets them.
    /// </summary>
    public static bool IsPaused = false;
    static bool scriptPause;
    static bool uiPause;
    /// <summary>
    /// The time scale saved by a UI pause and restored by a UI unpause; after any full unpause it
    /// goes back to 1.
    /// </summary>
    internal float previousTimeScale = 1;

    public static GameDifficulty Difficulty { get; set; }

    /// <summary>
    /// Looked up lazily and cached. Unity's overloaded null check also makes a destroyed Shuyan
    /// count as null, so a fresh lookup runs after it is destroyed.
    /// </summary>
    public Shuyan Shuyan
    {
        get
        {
            if (shuyan == null)
            {
                shuyan = FindObjectOfType<Shuyan>();
            }
            return shuyan;
        }
    }

    /// <summary>
    /// Maps each obstacle renderer that HideFocusObstacleObjects made transparent to its material
    /// from before the swap, so ShowFocusObstacleObjects can put it back.
    /// </summary>
    Dictionary<Renderer, Material> potentialObjectsToHide = new Dictionary<Renderer, Material>();

    /// <summary>
    /// A true argument marks a script pause; false marks a UI pause, which also pauses audio. Time
    /// is frozen only by the first pause request, and later requests just set their own flag.
    /// </summary>
    public static void Pause(bool scriptPauseValue = true)
    {
        if (scriptPauseValue)
        {
            scriptPause = true;
        }
        else
        {
            uiPause = true;
        }

        if (scriptPauseValue == false)
        {
            AudioListener.pause = true;
        }
        // When a second pause request arrives, the early return means a UI pause no longer saves
        // the time scale, because it is already 0.
        if (IsPaused)  // already paused
            return;
        // Example: with the time scale at 0.5, Pause(false) saves 0.5 and sets 0, and the matching
        // UnPause(false) restores 0.5 if no script pause is still set.
        if (scriptPauseValue == false)
        {
            Instance.previousTimeScale = Time.timeScale;
        }
        IsPaused = true;
        Time.timeScale = 0f;
    }
    [HideInInspector]
    public float timer = 0f;

    Vector2 lastScreenSize;

    /// <summary>
    /// Each frame this sends a ResolutionChangeEvent when the screen size differs from the last one
    /// seen, and sends a DebugEvent while P, Z and Y are all held. Awake sets lastScreenSize first,
    /// so no event fires on the first frame unless the size has already changed.
    /// </summary>
    public void Update()
    {
        var thisScreenSize = new Vector2(Screen.width, Screen.height);
        if (lastScreenSize != thisScreenSize)
        {
            lastScreenSize = thisScreenSize;
            Events.ResolutionChangeEvent e = new Events.ResolutionChangeEvent();
            Events.EventManager.Instance.SendEvent(e);
        }

        if(Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.Z) && Input.GetKey(KeyCode.Y))
        {
            showDebugOptions = true;
            Events.DebugEvent e = new Events.DebugEvent();
            Events.EventManager.Instance.SendEvent(e);
        }

        if (Input.GetMouseButtonDown(0))
        {
            if(Input.mousePosition.x < 30f)
            {
                if(Input.mousePosition.y < 30f)
                {
                    tapcount++;
                    if (tapcount > 10)
                    {
                    }
                }
            }
        }
    }

    private int tapcount;

    /// <summary>
    /// Clears only the flag for the given kind of pause. Audio resumes on any UI unpause, even when
    /// a script pause keeps time frozen. Time restarts only when both flags are clear.
    /// </summary>
    public static void UnPause(bool scriptPauseValue = true)
    {
        if(scriptPauseValue)
        {
            scriptPause = false;
        } else
        {
            uiPause = false;
        }

        // IsPaused is recomputed from both flags, so releasing one pause while the other is still
        // held keeps the game paused.
        IsPaused = scriptPause || uiPause;
        
        if (scriptPauseValue == false)
        {
            AudioListener.pause = false;
        }

        // The assignment below only matters when neither flag is set.
        if (IsPaused)  // no op if pause is still requested
            return;

        IsPaused = false;
        // A script unpause always returns the time scale to 1, while a UI unpause restores the
        // value Pause saved.
        if (scriptPauseValue)
        {
            Time.timeScale = 1;
        } else
        {
            Time.timeScale = Instance.previousTimeScale;
        }
        // Resetting here means a later unpause with nothing saved falls back to a normal time
        // scale.
        Instance.previousTimeScale = 1f;
    }

    /// <summary>
    /// Creates each global service whose singleton instance is missing, so a scene can be started
    /// directly and still have them, then clears pause state left in the static flags.
    /// </summary>
    protected override void Awake()
    {

        base.Awake();

        switchedGameModeEvent = new Events.SwitchedGameMode();
        lastScreenSize = new Vector2(Screen.width, Screen.height);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The build configuration is applied only to a SteamSingleton created here, and only if
        // its instance exists right after AddComponent.
        if(Singleton<SteamSingleton>.Instance == null)
        {
            GameObject newSteamSingle = new GameObject("SteamSingleton");
            newSteamSingle.AddComponent<SteamSingleton>();
            if (Singleton<SteamSingleton>.Instance && buildConfig)
            {
                Singleton<SteamSingleton>.Instance.drm = buildConfig.steam;
                Singleton<SteamSingleton>.Instance.appID = new Steamworks.AppId_t(buildConfig.appID);
            }
        }

        if (Singleton<MenuManager>.Instance == null)
        {
            GameObject newMenuManager = new GameObject("MenuManager");
            newMenuManager.AddComponent<MenuManager>();
        }

        if (Singleton<AnalyticsManager>.Instance == null)
        {
            var newAnalyticsManager = new GameObject("Analytics");
            newAnalyticsManager.AddComponent<AnalyticsManager>();
            WWW www = new WWW("https://www.game-site.example/steamremarketing");

        }

        if (Singleton<ConfigFile>.Instance == null)
        {
            GameObject newConfig = new GameObject("Config");
            newConfig.AddComponent<ConfigFile>();
            
        }

        if (Singleton<LocalizationManager>.Instance == null)
        {
            GameObject newLocalizationMan = new GameObject("Localization");
            newLocalizationMan.AddComponent<LocalizationManager>();
        }
        if(Singleton<MusicManager>.Instance == null)
        {
            // Unlike the others, the music manager comes from a prefab in Resources rather than a
            // new empty GameObject.
            GameObject m = Instantiate(Resources.Load<GameObject>("MusicManager"));
        }

        if (Singleton<AchievementManager>.Instance == null)
        {
            GameObject newAchievementMan = new GameObject("AchievementManager");
            newAchievementMan.AddComponent<AchievementManager>();
        }

        if (Singleton<ShuyanSceneManager>.Instance)
            Singleton<ShuyanSceneManager>.Instance.buildConfig = buildConfig;

        // Clearing scriptPause first and then UnPause(false) clears both flags. This restores the
        // time scale from previousTimeScale, which is 1 for a fresh instance, and unpauses audio.
        scriptPause = false;
        UnPause(false);
    }

    void SetupDemoBuild()
    {
        Singleton<ShuyanSceneManager>.Instance.SetupDemoBuild();
    }

    public bool IsDemoBuild()
    {
        return bIsDemoBuild;
    }

    /// <summary>
    /// The order matters. The current scene is set before demo setup and the localization load read
    /// it, and the mode switch needs the objects found just above it. Obstacles are collected last,
    /// so during the first switch focusObstacleObjs is still null and no obstacle gets hidden.
    /// </summary>
    void Start()
    {

        if (LoadingScreen.Instance)
        {
            LoadingScreen.Instance.Hide();
        }

        if(Singleton<ShuyanSceneManager>.Instance)
        {
            Singleton<ShuyanSceneManager>.Instance.SetCurrentScene();
        }

        if ( IsDemoBuild() )
        {
            SetupDemoBuild();
        }

        // This call needs both LocalizationManager and ShuyanSceneManager; Awake creates
        // the former but not the latter, so it is skipped when no scene manager exists.
        if (Singleton<ShuyanSceneManager>.Instance)
            Singleton<LocalizationManager>.Instance.LoadLevel(Singleton<ShuyanSceneManager>.Instance.GetCurrentSceneName());

        levelSpecificParameters = GameObject.FindObjectOfType<LevelSpecificParameters>();

        // don't find the objects for mode switching in Cutscene mode:
        if (FindObjectOfType<CutsceneViewer>() == null)
        {
            gameCamera = GameObject.FindObjectOfType<FollowCamera>();
            focusHUD = GameObject.FindObjectOfType<FocusHUDController>();
            focusInputManager = GameObject.FindObjectOfType<FocusInputManager>();
            arenaInputManager = GameObject.FindObjectOfType<ArenaInputManager>();
            focusInterfaceManager = GameObject.FindObjectOfType<FocusInterfaceManager>();
            arenaInterfaceManager = GameObject.FindObjectOfType<ArenaInterfaceManager>();

            // Only Focus mode needs an enemy. Every other value of GameMode starts in Arena.
            if (GameMode == GameModes.Focus)
            {
                if (tournament)
                {
                    if (TournamentModeManager.Instance)
                    {
                        TournamentModeManager.Instance.LevelStart();
                        // If the tournament manager is missing, no switch happens at all, so the
                        // mode objects keep whatever active state the scene gave them.
                        SwitchToFocus(TournamentModeManager.instance.GenerateEnemy(), true);
                    }                   
                }
                else
                {
                    SwitchToFocus(StartFocusWithThisEnemy, true);
                }
                
            }
            else
            {
                SwitchToArena(true);
            }
        }

        // Make sure all PlayMakerFSMs are set to be enabled on start
        // because sometimes we activate globally disabled FSM objects to test animations etc. and forget to set them back to active.
        var FSMs = FindObjectsOfType<PlayMakerFSM>();

        // Forces every PlayMakerFSM returned by the search to an active GameObject and an enabled
        // component.
        for (int i = 0; i < FSMs.Length; i++)
        {
            if (!FSMs[i].gameObject.activeSelf)
            {
                FSMs[i].gameObject.SetActive(true);
            }
            if (!FSMs[i].enabled)
            {
                FSMs[i].enabled = true;
            }
        }

        focusObstacleObjs = GameObject.FindGameObjectsWithTag(focusObstacleTag);
    }

    private string focusObstacleTag = "Obstacle";
    private GameObject[] focusObstacleObjs;
    private Shuyan shuyan;

    /// <summary>
    /// Drops scene object references so this instance holds nothing from the scene after it is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        shuyan = null;
        StartFocusWithThisEnemy = null;
        gameCamera = null;
        arenaInputManager = null;
        focusInputManager = null;
        focusInterfaceManager = null;
        arenaInterfaceManager = null;
        focusHUD = null;
    }

    /// <summary>
    /// Marks the game as over and passes the continue choice to the in-game UI, if that UI exists.
    /// </summary>
    public void ShowGameOverScreen(bool showContinueWhenFailed)
	{
        isGameOver = true;

        if (InGameUIInterfaceManager.Instance)
        {
            InGameUIInterfaceManager.Instance.GameOverHandler(showContinueWhenFailed);
        }

    }

    public void ShowVictoryScreen(bool showVictoryParams)
    {


        isGameOver = true;

        // XP is awarded and level-up checked only when the scene manager exists and reports that
        // the current scene is not yet complete.
        if ( Singleton<ShuyanSceneManager>.Instance && !Singleton<ShuyanSceneManager>.Instance.IsCurrentSceneComplete() )
        {
            CalculateHardAndSoftXP();
            CheckForLevelUp();
        }

        if (showVictory)
            showVictory = false;



        if (InGameUIInterfaceManager.Instance)
        {
            // A tournament victory always passes true, false and true to the handler along with
            // the next level, which stays null when there is no TournamentModeManager.
            if (tournament)
            {
                string nextLevel = null;
                if (TournamentModeManager.Instance)
                {
                    nextLevel = TournamentModeManager.Instance.GetNextLevel();
                }

                InGameUIInterfaceManager.Instance.VictoryHandler(true, false, nextLevel, true);
            }
            else
            {
                InGameUIInterfaceManager.Instance.VictoryHandler(true, showVictoryParams);
            }
        }
        else if (Singleton<ShuyanSceneManager>.Instance) // WE are using an editor scene. load the next maindemo scene
        {
            Singleton<ShuyanSceneManager>.Instance.SetParametersAndSave(true);
            Singleton<ShuyanSceneManager>.Instance.LoadNextScene();
        }
    }

    /// <summary>
    /// Needs levelSpecificParameters, which Start finds, and the scene manager. Without an upgrade
    /// system it still calls AddXP, but with 0.
    /// </summary>
    public void CalculateHardAndSoftXP()
    {
        if (levelSpecificParameters != null && Singleton<ShuyanSceneManager>.Instance)
        {

            xpEarnedThisLevel = 0;

            if (Singleton<ShuyanSceneManager>.Instance.upgradeSystem != null)
            {
                Singleton<ShuyanSceneManager>.Instance.upgradeSystem.CalculateHardAndSoftXP(levelSpecificParameters.totalXPForLevel, FocusToFrenzyRatio);
				xpEarnedThisLevel = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetHardXP(UpgradeSystem.XpEarned.InThisLevel) + 
					Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetSoftXP(UpgradeSystem.XpEarned.InThisLevel);
            }
            // The cast truncates the float sum, so for example 12.7 hard plus 3.6 soft XP gives
            // 16.3 and adds 16.
            Singleton<ShuyanSceneManager>.Instance.AddXP((int)xpEarnedThisLevel);
        }
        
    }

    public void CheckForLevelUp()
    {

        // Check for level up if a level up is available
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.upgradeSystem != null)
        {
            Singleton<ShuyanSceneManager>.Instance.upgradeSystem.CheckForLevelUp();
        }
	}

    /// <summary>
    /// Stops Shuyan and hides the Arena input and interface. Shuyan is stopped only when an Arena
    /// input manager was found. Every active enemy's Arena health bar is hidden.
    /// </summary>
    public void DisableArenaModeControls()
    {
        if (arenaInputManager != null)
        {
            Shuyan.CombatController.ShuyanStop();
            arenaInputManager.ControlEnabled = false;
            arenaInputManager.gameObject.SetActive(false);
        }

        if(arenaInterfaceManager != null)
        {
            arenaInterfaceManager.gameObject.SetActive(false);
        }

        if(EntityManager.Instance != null)
        {
            List<EnemyBase> enemies = EntityManager.Instance.GetActiveEnemies();
            for(int i = 0; i < enemies.Count; i++)
            {
                enemies[i].HideArenaHealthBar();
            }
        }
    }

    /// <summary>
    /// Starts the camera transition into Focus mode against the given enemy. It does nothing unless
    /// the camera, the enemy, the enemy's combat controller and FocusModeManager all exist, and
    /// nothing while a transition is already pending; SwitchToFocus later clears that pending flag.
    /// </summary>
    public void PrepareSwitchToFocus(EnemyBase enemy)
    {
        if (gameCamera && enemy && enemy.CombatController && !FocusModeTriggered
            && FocusModeManager.Instance != null)
        {
            FocusModeTriggered = true;


            Shuyan.CombatController.TriggerFocusMode();
            enemy.CombatController.TriggerFocusMode();
            DisableArenaModeControls();

            FocusModeManager.Instance.SetFocusModeEnemy(enemy);
            FocusModeManager.Instance.PositionPlayerAndEnemy(enemy);

            gameCamera.StartFocusTransition();
        }
    }

    /// <summary>
    /// Enters Focus mode against FocusEnemy, or calls SwitchToArena(false) when it is null. A true
    /// StartWithFocusMode is the setup path used by Start: the camera snaps straight to its target
    /// and no mode-switch event is sent.
    /// </summary>
    public void SwitchToFocus(EnemyBase FocusEnemy, bool StartWithFocusMode)
    {
        FocusModeTriggered = false;
        if (FocusEnemy)
        {
            if (Shuyan.CombatController)
            {
                Shuyan.CombatController.StartFocusMode();
            }
            if (FocusEnemy.CombatController)
            {
                FocusEnemy.CombatController.StartFocusMode();
            }

            GameMode = GameModes.Focus;
            DisableArenaModeControls();

            if (FocusModeManager.Instance != null)
            {
                FocusModeManager.Instance.SetFocusModeEnemy(FocusEnemy);
                FocusModeManager.Instance.PositionPlayerAndEnemy(FocusEnemy);
            }

            // Enemies close to Shuyan or to the focus enemy, and nearby obstacles, are hidden
            // here; SwitchToArena reverses both.
            HideFocusEnemies(FocusEnemy);
            if (EntityManager.Instance)
            {
                EntityManager.Instance.HideDeadEnemies();
            }

            HideFocusObstacleObjects();

            if (StartWithFocusMode && gameCamera)
            {
                gameCamera.ForceCameraToTargetPositionRotation();
                gameCamera.Mode = FollowCamera.CameraFollowMode.Focus;
            }
            if (focusHUD != null)
            {
                focusHUD.Show();
            }

            if (focusInputManager != null)
            {
                focusInputManager.gameObject.SetActive(true);
                focusInputManager.ControlEnabled = true;
            }

            if (focusInterfaceManager != null)
            {
                focusInterfaceManager.gameObject.SetActive(true);
            }

            if (FocusModeManager.Instance != null)
            {
                FocusModeManager.Instance.StartFocusMode();
            }

            // Only switches during play broadcast the event; the initial switch from Start stays
            // silent.
            if (!StartWithFocusMode)
            {
                switchedGameModeEvent.GameMode = GameManager.GameModes.Focus;
                Events.EventManager.Instance.SendEvent(switchedGameModeEvent);
            }
        }
        else
        {
            SwitchToArena(false);
        }
    }

    /// <summary>
    /// Returns to Arena mode. Hidden enemies and obstacle materials are restored first, then the
    /// focus objects are turned off and the Arena objects turned on. A true StartWithFocusMode
    /// stops the event broadcast, as in SwitchToFocus.
    /// </summary>
    public void SwitchToArena(bool StartWithFocusMode)
    {
        ShowFocusEnemies();
        ShowFocusObstacleObjects();

        FocusModeTriggered = false;
        GameMode = GameModes.Arena;

        if (FocusModeManager.Instance != null)
        {
            FocusModeManager.Instance.EndFocusMode();
        }

        if (EntityManager.Instance != null && EntityManager.Instance.AttackManager != null)
        {
            EntityManager.Instance.AttackManager.FocusModeEnded();
        }

        if (focusInputManager != null)
        {
            focusInputManager.ControlEnabled = false;
            focusInputManager.gameObject.SetActive(false);
        }

        if (focusInterfaceManager != null)
        {
            focusInterfaceManager.gameObject.SetActive(false);
        }

        if (focusHUD != null)
        {
            focusHUD.Hide();
        }

        if(EntityManager.Instance != null)
        {
            EntityManager.Instance.SwitchEnemyMaterialsForGameMode();
        }

        if (gameCamera)
        {
            // The camera goes into the ArenaTransition mode rather than straight to Arena.
            gameCamera.Mode = FollowCamera.CameraFollowMode.ArenaTransition;
        }
        if (arenaInputManager != null)
        {
            arenaInputManager.gameObject.SetActive(true);
            arenaInputManager.ControlEnabled = true;
        }
        if (arenaInterfaceManager != null)
        {
            arenaInterfaceManager.gameObject.SetActive(true);
        }

        if (Shuyan != null)
        {
            Shuyan.SwitchToArenaMode();
        }

        if (!StartWithFocusMode)
        {
            switchedGameModeEvent.GameMode = GameManager.GameModes.Arena;
            Events.EventManager.Instance.SendEvent(switchedGameModeEvent);
        }

    }

    /// <summary>
    /// Swaps transparentMaterial onto each tagged obstacle within 3 units of Shuyan on the
    /// horizontal plane and records the material it replaced.
    /// </summary>
    private void HideFocusObstacleObjects()
    {
        if (transparentMaterial == null)
        {
            return;
        }

        if (focusObstacleObjs == null)
        {
            // This is normal for example if in middle game scene, so no need for a warning here
            return;
        }

        // Any earlier records are dropped without being restored, so each call keeps only the
        // obstacles it hides itself.
        if (potentialObjectsToHide.Count > 0)
        {
            potentialObjectsToHide.Clear();
        }

        for (int i = 0; i < focusObstacleObjs.Length; i++)
        {
            if (focusObstacleObjs[i] != null)
            {
                // The obstacle's height is replaced by Shuyan's, so only horizontal distance
                // counts. For example, an obstacle at (2, 5, 2) with Shuyan at (0, 0, 0) is
                // measured from (2, 0, 2), about 2.83 units away, so it is hidden.
                Vector3 objPosition = new Vector3(focusObstacleObjs[i].transform.position.x, 
                                                    Shuyan.transform.position.y, 
                                                    focusObstacleObjs[i].transform.position.z);
                float distance = Vector3.Distance(objPosition, Shuyan.transform.position);
                if (distance <= 3f)
                {
                    Renderer rend = focusObstacleObjs[i].GetComponent<Renderer>();

                    if (rend)
                    {
                        // Reading rend.material gives the renderer's own material instance, and
                        // that instance is what ShowFocusObstacleObjects puts back.
                        potentialObjectsToHide.Add(rend, rend.material);
                        rend.material = transparentMaterial;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts each recorded renderer's material back, skipping renderers that have since been
    /// destroyed, then empties the record.
    /// </summary>
    private void ShowFocusObstacleObjects()
    {
        // Obstacle objects did not exist, or they weren't hidden, so no need for any changes
        if (focusObstacleObjs == null || potentialObjectsToHide == null || potentialObjectsToHide.Count <= 0)
        {
            return;
        }

        foreach (KeyValuePair<Renderer, Material> kvp in potentialObjectsToHide)
        {
            var rend = kvp.Key;
            if (rend != null)
            {
                rend.material = kvp.Value;
            }
        }

        potentialObjectsToHide.Clear();
    }

    /// <summary>
    /// The enemies that HideFocusEnemies disabled, kept so that ShowFocusEnemies can re-enable
    /// exactly those.
    /// </summary>
    List<EnemyBase> focusEnemiesToHide = new List<EnemyBase>();
    /// <summary>
    /// Disables the renderers of other active enemies near Shuyan or near FocusEnemy. FocusEnemy
    /// must not be null, because its position is read for every enemy.
    /// </summary>
    private void HideFocusEnemies(EnemyBase FocusEnemy)
    {
        if (focusEnemiesToHide == null)
        {
            focusEnemiesToHide = new List<EnemyBase>();
        }
        if (focusEnemiesToHide.Count > 0)
        {
            focusEnemiesToHide.Clear();
        }

        if (EntityManager.Instance)
        {
            List<EnemyBase> enemies = EntityManager.Instance.GetActiveEnemies();
            if (enemies != null)
            {
                for (int i = 0; i < enemies.Count; i++)
                {
                    EnemyBase enemy = enemies[i];
                    if (enemy != null && enemy != FocusEnemy)
                    {
                        float distance = Vector3.Distance(Shuyan.ShuyanTransform.position, enemy.EnemyTransform.position);
                        float distanceToFocusEnemy = Vector3.Distance(FocusEnemy.EnemyTransform.position, enemy.EnemyTransform.position);

                        Vector3 v2 = enemy.EnemyTransform.position - Shuyan.ShuyanTransform.position;

                        // The unsigned angle from Shuyan's forward direction takes the sign of the
                        // cross product's up component, which is positive for enemies on Shuyan's
                        // right.
                        float angle = Vector3.Angle(Shuyan.ShuyanTransform.forward, v2);
                        angle *= Mathf.Sign(Vector3.Dot(Vector3.up, Vector3.Cross(Shuyan.ShuyanTransform.forward, v2)));

                        // Negative angles wrap into the 180 to 360 range. For example, an enemy
                        // straight to the left gives -90, which becomes 270.
                        if (angle < 0)
                            angle = 360 + angle;

                        // dont' hide enemies inside the target attack boundaries ie enemies directly behind us
                        if (((angle >= 0 && angle <= 220) && distance <= 3f)
                            || distanceToFocusEnemy <= 1.5f)
                        {
                            // An enemy is hidden if it is within 3 units and lies between 0 and
                            // 220 degrees, measured clockwise from ahead through the right and
                            // behind; this leaves out the 140-degree arc on the front-left. Any
                            // enemy within 1.5 units of the focus enemy is hidden too. For
                            // example, an enemy 2 units to the right (90 degrees) is hidden, while
                            // one 2 units to the left (270 degrees) is hidden only if it is near
                            // the focus enemy.
                            enemy.DisableRenderers();
                            focusEnemiesToHide.Add(enemy);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-enables the renderers of each enemy that is still alive in the hidden list, then empties
    /// the list so a second call does nothing.
    /// </summary>
    private void ShowFocusEnemies()
    {
        if (focusEnemiesToHide == null || focusEnemiesToHide.Count <= 0)
        {
            // No enemies to show, maybe they didn't get hidden
            return;
        }

        for (int i = 0; i < focusEnemiesToHide.Count; i++)
        {
            EnemyBase enemy = focusEnemiesToHide[i];
            if (enemy != null)
            {
                enemy.EnableRenderers();
            }
        }

        focusEnemiesToHide.Clear();
    }
}
