/*
 * Runs tournament mode as a persistent singleton over an ordered enemy list. m_iRoundCount is the
 * shared round counter: GenerateEnemy reads it and then increments it, Reload steps it back, and
 * Reset sets it to zero. LevelStart shows the menu and starts HandleMenu. HandleMenu scrolls the
 * ladder, hides the menu, alternates the fight music, sends "MenuComplete" and applies upgrade
 * levels to the input flags. GetNextLevel draws arena scenes at random without repeats until the
 * pool empties. Objective won and lost events play victory or defeat music.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Events;

public class TournamentModeManager : Singleton<TournamentModeManager> {
	
	public enum eTrophyColor{
		NONE,
		BRONZE,
		SILVER,
		GOLD
	}
	
    private int m_iMoveLevel;
    private int m_iMeterLevel;

	[System.Serializable]
	public class EnemyInfo{
		public EnemyBase enemyPrefab;
		public string enemyName;
		public Sprite enemyImage;
		public eTrophyColor trophy;
	}
	
	public List<EnemyInfo> enemyList;
	
    public bool disableEnemies = false;
	
	public static Color goldColor = new Color(212.0f/255.0f,207.0f/255.0f,38.0f/255.0f,1.0f);
	public static Color silverColor = new Color(225.0f/255.0f,255.0f/255.0f,255.0f/255.0f,1.0f);
	public static Color bronzeColor = new Color(205.0f/255.0f,140.0f/255.0f,76.0f/255.0f,1.0f);
	
	public List<string> levels;
	public AudioClip Music;
	public AudioClip Music2;
	public AudioClip MenuMusic;
	public AudioClip Defeat;
	public AudioClip Victory;
	
	public TournamentModeMenu TournamentMenu;

    public bool m_bReload = false;
	 
	/// <summary>
	/// The trophy of the enemy for the current round, set in LevelStart and returned by GetTrophy.
	/// </summary>
	eTrophyColor m_iTrophyValue = eTrophyColor.NONE;
	
    int m_iMusicCount = 0;
    /// <summary>
    /// Levels already drawn; they return to levels once that list empties.
    /// </summary>
    List<string> m_usedlevels;

    int m_iRoundCount;

    EnemyBase m_CurrentEnemy;

    protected override void Awake()
    {
        base.Awake();
		
		
		TournamentMenu = GetComponentInChildren<TournamentModeMenu>();
		m_usedlevels = new List<string>();
		
        // Destroy takes effect at the end of the frame, so a duplicate still runs the rest of
        // Awake; its OnDestroy later removes the listeners it adds.
        if (Singleton<TournamentModeManager>.instance == this)
            DontDestroyOnLoad(gameObject);
        else
        {
            Destroy(gameObject);
		}
		
		if(EventManager.Instance != null){
				EventManager.Instance.AddListener<ObjectiveWonEvent>(ObjectiveWonEventListener);
				EventManager.Instance.AddListener<ObjectiveLostEvent>(ObjectiveLostEventListener);
		}
		
		if (TournamentMenu != null){
			TournamentMenu.AddEnemies(enemyList);
		}
    }
	
	public void Reset(){

        m_iRoundCount = 0;
		if(TournamentMenu!=null){			
				TournamentMenu.Reset();
		}
	}

    /// <summary>
    /// Reverses the next increment, so the following GenerateEnemy spawns the same enemy again;
    /// HandleMenu clears m_bReload.
    /// </summary>
    public void Reload(){
        m_bReload = true;
        m_iRoundCount--;
    }

    public void LevelStart()
    {
		if(TournamentMenu != null)
		{
			TournamentMenu.Show();		
		} else {
			Debug.Log("menu not available");
		}
		
		// Requires m_iRoundCount to be below enemyList.Count, otherwise the list index throws.
		m_iTrophyValue = enemyList[m_iRoundCount].trophy;
		
		// start music
		if (Singleton<MusicManager>.instance != null){
			Singleton<MusicManager>.instance.Play(MenuMusic, MusicManager.MusicCategory.Action, 1, true);
		}

        GameObject cameraTransformObj = GameObject.Find("TournamentPackage/TournamentCamRoot");
        // When the camera root is missing, the method returns before HandleMenu starts, so the
        // menu stays up and "MenuComplete" is never sent.
        if(cameraTransformObj == null){
            Debug.Log("Please add tournament package prefab to the level.");
            return;
        }
        cameraTransformObj.transform.position = Singleton<GameManager>.Instance.Shuyan.transform.position;
        cameraTransformObj.transform.rotation = Singleton<GameManager>.Instance.Shuyan.transform.rotation;
			
        StartCoroutine("HandleMenu");
    }

    /// <summary>
    /// Disables focus input, waits, then either plays the intro (round 1) or scrolls the ladder to
    /// enemyList.Count - m_iRoundCount; for example, 5 enemies at round 3 scroll to index 2.
    /// </summary>
    public IEnumerator HandleMenu()
    {
		yield return new WaitForEndOfFrame();
		Singleton<FocusInputManager>.Instance.ControlEnabled = false;
        yield return new WaitForSeconds(0.5f);
	    if (TournamentMenu)
        {
		
            if (m_iRoundCount == 1)
            {
                TournamentMenu.DoIntro();
            }
            else
            {
                TournamentMenu.ScrollToIndex(enemyList.Count - m_iRoundCount);
            }
			
			// Polls once per frame until the ladder stops scrolling, then holds the result on
			// screen for 2.5 seconds.
			while(TournamentMenu.Scrolling()){
				yield return new WaitForEndOfFrame();
			}
            yield return new WaitForSeconds(2.5f);
            TournamentMenu.Hide();
	
			// start music
			if (Singleton<MusicManager>.instance != null){
				// Even counts play Music and odd counts play Music2; the count only increases
				// while a MusicManager exists.
				if(m_iMusicCount % 2 == 0){
					Singleton<MusicManager>.instance.Play(Music, MusicManager.MusicCategory.Action, 1, true);
				} else {
					Singleton<MusicManager>.instance.Play(Music2, MusicManager.MusicCategory.Action, 1, true);
				}
				m_iMusicCount++;
			}
        }

        Events.EventManager.Instance.SendEvent(new NamedEvent { name = "MenuComplete" });
        
		// Moves are applied before the resource meter, and both are applied only after
		// "MenuComplete" is sent.
		SetMoveLevel();
		SetResourceMeterLevel();
        m_bReload = false;
    }

    public EnemyBase GenerateEnemy()
    {
        // The modulo wraps the rounds, so with 5 enemies round 5 spawns enemy 0 again; an empty
        // list divides by zero.
        int index = m_iRoundCount++ % enemyList.Count;
        EnemyBase go = (EnemyBase)GameObject.Instantiate(enemyList[index].enemyPrefab);
        m_CurrentEnemy = go;

        Transform trans = Singleton<GameManager>.Instance.Shuyan.ShuyanTransform;
        // Places the enemy 10 units ahead along Shuyan's facing before activating it.
        go.transform.position = trans.position + trans.rotation * new Vector3(0, 0, 10.0f);

        // The first win objective must be an ObjectiveKillEnemiesAndDestroyObjects, or the cast
        // throws; its first kill slot then points at the new enemy.
        var objective = (ObjectiveKillEnemiesAndDestroyObjects)Singleton<LevelObjectivesManager>.Instance.winObjectives[0];
        objective.enemiesToKill[0] = go;

        go.gameObject.SetActive(true);

        return go;
    }

    public EnemyBase GetCurrentEnemy()
    {
        return m_CurrentEnemy;
    }

    public void Update()
    {
        if (m_CurrentEnemy)
        {
            // Re-applied every frame, so changing disableEnemies takes effect immediately; the
            // enemy must carry an EnemyFocusController.
            m_CurrentEnemy.gameObject.GetComponent<EnemyFocusController>().enabled = !disableEnemies;
        }
    }

    public string GetNextEnemyName()
    {
		if(m_iRoundCount < enemyList.Count){
        	return enemyList[m_iRoundCount].enemyName;
		}
		return string.Empty;
    }
	
    public void ObjectiveWonEventListener(ObjectiveWonEvent objectiveWonEvent)
    {
		// Both music handlers act only while GameManager is in tournament mode; victory music
		// plays once and defeat music loops.
		if (Singleton<MusicManager>.instance != null && Singleton<GameManager>.Instance.tournament){
			Singleton<MusicManager>.instance.Play(Victory, MusicManager.MusicCategory.Action, 1, false);
		}
    }

    public void ObjectiveLostEventListener(ObjectiveLostEvent objectiveLostEvent)
    {
		if (Singleton<MusicManager>.instance != null && Singleton<GameManager>.Instance.tournament){
			Singleton<MusicManager>.instance.Play(Defeat, MusicManager.MusicCategory.Action, 1, true, 0.2f);
		}
    }
	
	public string GetNextLevel()
	{
		// Returns "intro" once every enemy round has been used.
		if(m_iRoundCount >= enemyList.Count){
			return "intro";
		}
			
		// When the pool is empty, used levels go back into it, so each level plays once per cycle;
		// for example, [A, B, C] gives three distinct draws before refilling. At least one level
		// must exist across both lists.
		if(levels.Count <= 0){
			foreach(string s in m_usedlevels){
				levels.Add(s);
			}
			m_usedlevels.Clear();
		}
		
		int index = UnityEngine.Random.Range(0, levels.Count);
		string levelName = levels[index];
		m_usedlevels.Add(levelName);
		levels.RemoveAt(index);
		
		return levelName;
	}

    public int GetRoundNumber()
    {
        return m_iRoundCount;
    }
	
	public Sprite GetNextEnemyPortrait()
	{
		return null;
	}
	
	public eTrophyColor GetTrophy()
	{
		return m_iTrophyValue;
	}
	
	public static Color GetTrophyColor(eTrophyColor value)
	{
		if(value ==eTrophyColor.GOLD){
			return goldColor;
		}
		if(value ==eTrophyColor.SILVER){
			return silverColor;
		}
		if(value ==eTrophyColor.BRONZE){
			return bronzeColor;
		}
		// NONE and any unmatched value give transparent black.
		return new Color(0,0,0,0);
	}

    private void SetResourceMeterLevel()
    {
        // Without an upgrade system the meter level from the previous call is kept.
        if (Singleton<ShuyanSceneManager>.Instance.upgradeSystem != null)
        {
            m_iMeterLevel = (int)Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetResourceMeterLevel();
        }

        // Both abilities are switched off first so lower levels cannot inherit them; level 0
        // leaves everything off, and every level from 3 up behaves like 3.
        Singleton<GameManager>.Instance.Shuyan.ToggleFocusFrenzyGain(false, false);
        Singleton<GameManager>.Instance.Shuyan.ToggleSpecialPowers(false, false, false);

        if (m_iMeterLevel == 1)
        {
            Singleton<GameManager>.Instance.Shuyan.ToggleFocusFrenzyGain(true, false);
        }
        else if (m_iMeterLevel == 2)
        {
            Singleton<GameManager>.Instance.Shuyan.ToggleFocusFrenzyGain(true, true);
        }
        else if (m_iMeterLevel == 3)
        {
            Singleton<GameManager>.Instance.Shuyan.ToggleFocusFrenzyGain(true, true);
            Singleton<GameManager>.Instance.Shuyan.ToggleSpecialPowers(true, false, true);
        }
        else if (m_iMeterLevel > 3)
        {
            Singleton<GameManager>.Instance.Shuyan.ToggleFocusFrenzyGain(true, true);
            Singleton<GameManager>.Instance.Shuyan.ToggleSpecialPowers(true, false, true);
        }
    }

    private void SetMoveLevel()
    {
		// Without an upgrade system the previous move level is kept.
		if( Singleton<ShuyanSceneManager>.Instance != null && Singleton<ShuyanSceneManager>.Instance.upgradeSystem != null)
        {
            m_iMoveLevel = Singleton<ShuyanSceneManager>.Instance.upgradeSystem.GetCurrentMoveLevel();
        }

        //combat
        Singleton<ArenaInputManager>.Instance.MovementEnabled = false;
        Singleton<ArenaInputManager>.Instance.CombatRollEnabled = false;
        Singleton<ArenaInputManager>.Instance.LightAttackEnabled = false;
        Singleton<ArenaInputManager>.Instance.HeavyAttackEnabled = false;
        Singleton<ArenaInputManager>.Instance.BlockEnabled = false;
        Singleton<ArenaInputManager>.Instance.GreetEnabled = false;

        //focus
        Singleton<FocusInputManager>.Instance.BlockHighEnabled = false;
        Singleton<FocusInputManager>.Instance.BlockLowEnabled = false;
        Singleton<FocusInputManager>.Instance.AttackHighEnabled = false;
        Singleton<FocusInputManager>.Instance.AttackLowEnabled = false;
        Singleton<FocusInputManager>.Instance.GreetEnabled = false;
        Singleton<FocusInputManager>.Instance.GreetCounterEnabled = false;
        Singleton<GameManager>.Instance.Shuyan.FocusController.Combo_HHLLH_Enabled = false;
        Singleton<GameManager>.Instance.Shuyan.FocusController.Combo_LLHHH_Enabled = false;
        Singleton<GameManager>.Instance.Shuyan.FocusController.Combo_LHHLL_Enabled = false;
        Singleton<GameManager>.Instance.Shuyan.FocusController.Combo_HLLHH_Enabled = false;
        Singleton<GameManager>.Instance.Shuyan.FocusController.MultiPunchEnabled = false;
        Singleton<GameManager>.Instance.Shuyan.FocusController.ArmTwistEnabled = false;
        Singleton<GameManager>.Instance.Shuyan.FocusController.ChestFlurryEnabled = false;
        Singleton<GameManager>.Instance.Shuyan.FocusController.ArmBreakEnabled = false;
        Singleton<GameManager>.Instance.Shuyan.CombatController.GreetFlurryEnabled = false;
        Singleton<GameManager>.Instance.Shuyan.CombatController.SweepKickEnabled = false;

        // The loop is inclusive, so level 2 unlocks the moves with enum values 0, 1 and 2; cases
        // run in value order and later ones overwrite earlier ones, so Arm Twist ends up enabled
        // only if LightAttack has the higher value of LightAttack and GreetCounter.
        for (int i = 0; i <= m_iMoveLevel; i++)
        {
            switch ((UpgradeSystem.MovesList)i)
            {
                case UpgradeSystem.MovesList.PhoenixLeap:
                    Singleton<GameManager>.Instance.Shuyan.FocusController.Combo_LLHHH_Enabled = true;
                    break;
                case UpgradeSystem.MovesList.SwayingFists:
                    Singleton<GameManager>.Instance.Shuyan.FocusController.Combo_HLLHH_Enabled = true;
                    break;
                case UpgradeSystem.MovesList.Greet:
                    Singleton<ArenaInputManager>.Instance.GreetEnabled = true;
                    Singleton<FocusInputManager>.Instance.GreetEnabled = true;
                    break;
                case UpgradeSystem.MovesList.GreetCounter:
                    Singleton<FocusInputManager>.Instance.GreetCounterEnabled = true;
                    // replace Arm Twist with Chest Flurry and Multi-Punch
                    Singleton<GameManager>.Instance.Shuyan.FocusController.ArmTwistEnabled = false;
                    Singleton<GameManager>.Instance.Shuyan.FocusController.ChestFlurryEnabled = true;
                    Singleton<GameManager>.Instance.Shuyan.FocusController.MultiPunchEnabled = true;                    
                    Singleton<GameManager>.Instance.Shuyan.FocusController.ArmBreakEnabled = true;
                    break;
                case UpgradeSystem.MovesList.WhipKick:
                    Singleton<GameManager>.Instance.Shuyan.FocusController.Combo_LHHLL_Enabled = true;
                    break;
                case UpgradeSystem.MovesList.HeavyAttack:
                    Singleton<ArenaInputManager>.Instance.HeavyAttackEnabled = true;
                    break;
                case UpgradeSystem.MovesList.ThunderPalm:
                    Singleton<GameManager>.Instance.Shuyan.FocusController.Combo_HHLLH_Enabled = true;
                    break;
                case UpgradeSystem.MovesList.Dodge:
                    Singleton<ArenaInputManager>.Instance.CombatRollEnabled = true;
                    break;
                case UpgradeSystem.MovesList.Block:
                    Singleton<FocusInputManager>.Instance.BlockHighEnabled = true;
                    Singleton<FocusInputManager>.Instance.BlockLowEnabled = true;
                    Singleton<ArenaInputManager>.Instance.BlockEnabled = true;
                    break;
                case UpgradeSystem.MovesList.LightAttack:
                    Singleton<ArenaInputManager>.Instance.LightAttackEnabled = true;
                    Singleton<FocusInputManager>.Instance.AttackHighEnabled = true;
                    Singleton<FocusInputManager>.Instance.AttackLowEnabled = true;
                    // Arm Twist is the focus technique until GreetCounter replaces it.
                    Singleton<GameManager>.Instance.Shuyan.FocusController.ArmTwistEnabled = true;
                    break;
                case UpgradeSystem.MovesList.Movement:
                    Singleton<ArenaInputManager>.Instance.MovementEnabled = true;
                    break;
            }
        }
    }

    private void OnDestroy()
    {
		// Pairs with the listeners added in Awake.
		if(EventManager.Instance != null){
				EventManager.Instance.RemoveListener<ObjectiveWonEvent>(ObjectiveWonEventListener);
				EventManager.Instance.RemoveListener<ObjectiveLostEvent>(ObjectiveLostEventListener);
		}
    }
}
