/*
 * Drives the title screen. It shows and hides sub-panels (save slots, credits, options,
 * difficulty, buy episodes, busy, pop-ups) through assigned UI script references, and each call
 * does nothing if its reference is unassigned. SetMainMenuPlayButtonStatus sets each episode
 * button's state from the scene manager's current episode and the purchase manager. StartGame uses
 * the same data to decide whether a click scrolls, opens the store, warns, offers to erase
 * progress, asks for difficulty or loads a scene. SetMainMenuPlayButtonStatus fills
 * sceneToLoadName, which StartGame reads, so the status pass must run before a play click.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MainUIInterfaceManager : Singleton<MainUIInterfaceManager>
{
	public MainMenuUI mainMenuUIScript;
	public SaveSlotsUI saveSlotsUIScript;
	public CreditsUI creditsUIScript;
	public OptionsUI optionsUIScript;
	public DifficultyUI difficultyUIScript;
	public PopUpUI popUpUIScript;
	public BusyUI busyUIScript;
	public BuyEpisodesUI buyEpisodesUIScript;
	public BuildConfig.EPISODES buildEpisodes;

	internal string websiteURL = "http://www.game-site.example/";
	internal string twitterURL = "https://twitter.com/examplegame";
	internal string facebookURL = "https://www.facebook.com/examplegame";

	private Animator animationController;
	
	/// <summary>
	/// Null or empty means the scene manager picks the next scene itself; DeferredLoadScene makes
	/// that choice.
	/// </summary>
	internal string sceneToLoadName = string.Empty;

	/// <summary>
	/// The Animator parameter names are hashed once here, so later SetBool and SetTrigger calls
	/// pass integers instead of strings.
	/// </summary>
	private int ShowHeadphone = Animator.StringToHash("ShowHeadphone");
	private int HideHeadphone = Animator.StringToHash("HideHeadphone");
	private int Hide = Animator.StringToHash("Hide");

	/// <summary>
	/// Integer copy of GameManager.Difficulty. It is -1 until Start or LoadSpecificScene(int)
	/// copies the real value.
	/// </summary>
	private int difficulty = -1;

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		// This is a substring test on the OS description. When it matches and the language is
		// Simplified or Traditional Chinese, every Text under this object is switched to the
		// "simhei" font from Resources.
		if (SystemInfo.operatingSystem.Contains("XP"))
		{
			if (Singleton<LocalizationManager>.Instance.GetLanguage () == LocalizationManager.LANGUAGE.zhs || Singleton<LocalizationManager>.Instance.GetLanguage () == LocalizationManager.LANGUAGE.zht) {
				List<UnityEngine.UI.Text> _texts= new List<UnityEngine.UI.Text>();
				Utilities.FindNodes<UnityEngine.UI.Text>(this.gameObject.transform, _texts);
				foreach (var _text in _texts) {
					_text.font = Resources.Load<Font>("simhei");
				}
			}
		}

		animationController = GetComponent<Animator>();
        // GetInt returns 0 when the key is absent, so the headphone notice shows only on the first
        // launch. The flag is written before the check, so later launches skip the notice even if
        // this one ends early.
        int value = PlayerPrefs.GetInt("ShowedHeadphone");
        PlayerPrefs.SetInt("ShowedHeadphone", 1);
        bool _result = value == 0;
        if (_result) {
			animationController.SetBool(ShowHeadphone, true);
			// Invoke looks the method up by its name string, so renaming HideHeadphoneMsg silently
			// stops the notice from hiding after 5 seconds.
			Invoke("HideHeadphoneMsg", 5f);
        }
    }

    void Start() {
		difficulty = (int)GameManager.Difficulty;
    }

	public void HideHeadphoneMsg()
    {
		animationController.SetTrigger(HideHeadphone);
    }

    private void ShowMainMenuScreen()
	{
		if (mainMenuUIScript) {
			mainMenuUIScript.Show(true);
		}
    }
    private void HideMainMenuScreen()
    {
        if (mainMenuUIScript) {
            mainMenuUIScript.Hide();
		}
    }
	private void ShowSaveScreen()
    {
		if (saveSlotsUIScript) {
			saveSlotsUIScript.Show(true);
        }
    }
	private void HideSaveScreen()
	{
		if (saveSlotsUIScript) {
			saveSlotsUIScript.Hide();
        }
	}


	private void ShowCreditsScreen()
    {
		if (creditsUIScript) {
			creditsUIScript.Show(true);
        }
    }
	private void HideCreditsScreen()
	{
		if (creditsUIScript) {
			creditsUIScript.Hide();
		}
	}

	private void ShowOptionsScreen()
    {
		if (optionsUIScript) {
			optionsUIScript.Show(true);
		}
    }
	private void HideOptionsScreen()
	{
		if (optionsUIScript) {
			optionsUIScript.Hide();
        }
	}
    private void ShowDifficultyScreen()
    {
        if (difficultyUIScript)
        {
            difficultyUIScript.Show(true);
        }
    }
    private void HideDifficultyScreen()
    {
        if (difficultyUIScript)
        {
            difficultyUIScript.Hide();
        }
    }

    private void ShowBuyEpisodesScreen()
    {
        if (buyEpisodesUIScript)
        {
            buyEpisodesUIScript.Show(true);
        }
    }
    private void HideBuyEpisodesScreen()
    {
        if (buyEpisodesUIScript)
        {
            buyEpisodesUIScript.Hide();
        }
    }

    public void ShowBusyScreen()
    {
        if (busyUIScript)
        {
            busyUIScript.Show(true);
        }
    }
    public void HideBusyScreen()
    {
        if (busyUIScript)
        {
            busyUIScript.Hide();
        }
    }

    public int GetEpisodePage()
    {
        if (mainMenuUIScript)
        {
            // Returns 0 when there is no main menu script. A click on episodes 1 to 3 then never
            // matches the page, so StartGame only calls SetEpisodePage, which also does nothing.
            return mainMenuUIScript.GetEpisodePage();
        }
        return 0;
    }

	public void SetEpisodePage(int page)
	{
		if (mainMenuUIScript)
        {
			// Zero or a negative page means the current episode. For example, SetEpisodePage(0)
			// with current episode 2 shows page 2.
			if (page <= 0)
            {
				page = Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode();
            }
			mainMenuUIScript.SetEpisodePage(page);
		}
	}


	public void QuitHandler() {
		if (popUpUIScript) {
            // The second callback only logs, so cancelling leaves the game running. Without a
            // pop-up script, QuitHandler does nothing at all.
            popUpUIScript.ShowPopUp(Singleton<LocalizationManager>.Instance.GetValue("ARE_YOU_SURE"), Singleton<LocalizationManager>.Instance.GetValue("QUIT_GAME"),  QuitGame, () =>
            {
                Debug.Log("don't erase"); return;
            });
		}
	}
	public void QuitGame() {
		// Application.Quit has no effect in the Unity Editor.
		Application.Quit();
	}

	public void SaveScreenHandler()
	{
		ShowSaveScreen();
	}
	public void CreditsScreenHandler()
	{
		ShowCreditsScreen();
	}
	public void OptionsScreenHandler()
	{
		ShowOptionsScreen();
    }
    public void DifficultyScreenHandler()
    {
        ShowDifficultyScreen();
    }

    public void SetMainMenuPlayButtonStatus()
    {
		// Cleared first so that a value from an earlier pass does not survive when the scene
		// manager is absent.
		sceneToLoadName = null;
		if (Singleton<ShuyanSceneManager>.Instance)
        {
            sceneToLoadName = Singleton<ShuyanSceneManager>.Instance.CheckAndGetSceneToStartGame();
        }
        int currentEpisode = Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode();
        bool firstSceneViewed = Singleton<ShuyanSceneManager>.Instance.IsSceneViewed(1, 0);
        SetEpisodePage(currentEpisode); 

        if (mainMenuUIScript)
        {
			// Traced cases: current 0 gives PLAY; current 1 with scene (1,0) not yet viewed gives
			// PLAY; current 1 after viewing gives CONTINUE; current 2 or more gives COMPLETE.
			if(currentEpisode == 0 || (currentEpisode == 1 && !firstSceneViewed))
            {
                mainMenuUIScript.SetPlayButtonStatus(1, MainMenuUI.eButtonStatus.PLAY);
            }
            else if (currentEpisode == 1)
            {
                mainMenuUIScript.SetPlayButtonStatus(1, MainMenuUI.eButtonStatus.CONTINUE);
            }
            else
            {
                mainMenuUIScript.SetPlayButtonStatus(1, MainMenuUI.eButtonStatus.COMPLETE);
            }

            


            // Episode 2 counts as owned through its own product or the pack. If owned, current 1
            // gives PENDING, 2 gives CONTINUE and 3 gives COMPLETE. If not owned, it shows
            // AVAILABLE or COMING_SOON.
            if (PurchaseManager.Get().IsPurchased(PurchaseManager.PRODUCT_EPISODE2)||PurchaseManager.Get().IsPurchased(PurchaseManager.PRODUCT_EPISODEPACK))
            {
                if (currentEpisode < 2)
                {
                    mainMenuUIScript.SetPlayButtonStatus(2, MainMenuUI.eButtonStatus.PENDING);
                }
                else if (currentEpisode == 2)
                {
                    mainMenuUIScript.SetPlayButtonStatus(2, MainMenuUI.eButtonStatus.CONTINUE);
                }
                else
                {
                    mainMenuUIScript.SetPlayButtonStatus(2, MainMenuUI.eButtonStatus.COMPLETE);
                }
            }
            else if (PurchaseManager.Get().IsAvailable(PurchaseManager.PRODUCT_EPISODE2))
            {
                mainMenuUIScript.SetPlayButtonStatus(2, MainMenuUI.eButtonStatus.AVAILABLE);
            }
            else
            {
                mainMenuUIScript.SetPlayButtonStatus(2, MainMenuUI.eButtonStatus.COMING_SOON);
            }

			// Unlike episode 2, current episode 3 gives CONTINUE only while
			// CheckAndGetSceneToStartGame still returns a scene; null gives COMPLETE. Availability
			// also accepts the pack product.
			if (PurchaseManager.Get().IsPurchased(PurchaseManager.PRODUCT_EPISODE3)||PurchaseManager.Get().IsPurchased(PurchaseManager.PRODUCT_EPISODEPACK))
			{
				if (currentEpisode < 3)
				{
					mainMenuUIScript.SetPlayButtonStatus(3, MainMenuUI.eButtonStatus.PENDING);
				}
				else if (currentEpisode == 3 && Singleton<ShuyanSceneManager>.Instance.CheckAndGetSceneToStartGame() != null)
				{
                    mainMenuUIScript.SetPlayButtonStatus(3, MainMenuUI.eButtonStatus.CONTINUE);
				}
				else
				{
					mainMenuUIScript.SetPlayButtonStatus(3, MainMenuUI.eButtonStatus.COMPLETE);
				}
			}
			else if (PurchaseManager.Get().IsAvailable(PurchaseManager.PRODUCT_EPISODE3) || PurchaseManager.Get().IsAvailable(PurchaseManager.PRODUCT_EPISODEPACK))
			{
				mainMenuUIScript.SetPlayButtonStatus(3, MainMenuUI.eButtonStatus.AVAILABLE);
			}
			else
			{
				mainMenuUIScript.SetPlayButtonStatus(3, MainMenuUI.eButtonStatus.COMING_SOON);
			}
        }
    }

	public void StartGame(int EpisodeNum){
		// Checks run in this order: page, ownership, earlier episode unfinished, replay, start. A
		// first click on an episode other than the shown page only scrolls to it; a click on the
		// shown page acts.
		if(GetEpisodePage() != EpisodeNum){
			SetEpisodePage(EpisodeNum);
		}else if(!CheckPurchased(EpisodeNum)){
			ShowBuyEpisodesScreen();
			Debug.Log ("PURCHASE REQUIRED");
		}else if(EpisodeNum > 1 && EpisodeNum > Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode()){
			if (popUpUIScript) {
				popUpUIScript.ShowPopUp(Singleton<LocalizationManager>.Instance.GetValue("HOLD_ON"), Singleton<LocalizationManager>.Instance.GetValue("FINISH_PREVIOUS"), YesHandler);
			}
		}else if(EpisodeNum != 0 && EpisodeNum < Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode() && Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode() != 0
                || (EpisodeNum == 3 && Singleton<ShuyanSceneManager>.Instance.CheckAndGetSceneToStartGame() == null)){
			if (popUpUIScript) {
				// Stored before the pop-up opens because EraseChoices runs later, from the confirm
				// callback, and reads it then.
				requestedEpisode = EpisodeNum;
				popUpUIScript.ShowPopUp(Singleton<LocalizationManager>.Instance.GetValue("ARE_YOU_SURE"), Singleton<LocalizationManager>.Instance.GetValue("RESTART_WARNING"), EraseChoices, ()=>{ Debug.Log("don't erase"); return; } );
			}
        }
        else
        {
            // A fresh save (no resolved scene and current episode 0) goes to the difficulty screen
            // first. Every other case loads the cached sceneToLoadName, not a scene chosen from
            // EpisodeNum.
            if (string.IsNullOrEmpty(sceneToLoadName) && Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode() == 0)
            {
                DifficultyScreenHandler();
            }
            else
            {
                LoadSpecificScene(sceneToLoadName,EpisodeNum);
            }
        }
        
	}

	public void YesHandler(){
	}

	int requestedEpisode;

	public void EraseChoices(){
		// After the episode data is deleted, the button pass recomputes statuses and
		// sceneToLoadName from the remaining progress.
		Singleton<ShuyanSceneManager>.instance.DeleteEpisodeData(requestedEpisode);
		SetMainMenuPlayButtonStatus ();
	}

	bool CheckPurchased(int episodeNum){
		// Episode 1 is always allowed. Any number other than 1 to 3 returns false, so StartGame
		// sends it to the buy screen.
		if(episodeNum == 1){
			return true;
		}else if(episodeNum == 2){
			return PurchaseManager.Get ().IsPurchased (PurchaseManager.PRODUCT_EPISODE2)||PurchaseManager.Get ().IsPurchased (PurchaseManager.PRODUCT_EPISODEPACK);
		}else if(episodeNum == 3){
			return PurchaseManager.Get ().IsPurchased (PurchaseManager.PRODUCT_EPISODE3)||PurchaseManager.Get ().IsPurchased (PurchaseManager.PRODUCT_EPISODEPACK);
		}
		return false;
	}

	/// <summary>
	/// Number 1 loads the next scene and 2 to 7 load fixed named scenes. Any other number loads
	/// nothing but still refreshes the cached difficulty.
	/// </summary>
	public void LoadSpecificScene(int sceneNo)
	{
        difficulty = (int)GameManager.Difficulty;
        if (Singleton<ShuyanSceneManager>.Instance)
        {
            if (sceneNo == 1)
            {
                Singleton<ShuyanSceneManager>.Instance.LoadNextScene();
            }
            else if (sceneNo == 2)
            {
				Singleton<ShuyanSceneManager>.Instance.LoadCustomScene("ArenaMode_TestScene");
			}
			else if (sceneNo == 3)
			{
				Singleton<ShuyanSceneManager>.Instance.LoadCustomScene("FocusMode_TestScene");
			}
			else if (sceneNo == 4)
			{
				Singleton<ShuyanSceneManager>.Instance.LoadCustomScene("ImageQualityTestMedium");
			}
			else if (sceneNo == 5)
			{
				Singleton<ShuyanSceneManager>.Instance.LoadCustomScene("ImageQualityTestHigh");
			}
			else if (sceneNo == 6)
			{
				Singleton<ShuyanSceneManager>.Instance.LoadCustomScene("ImageQualityTestLow");
			}
			else if (sceneNo == 7)
			{
				Singleton<ShuyanSceneManager>.Instance.LoadCustomScene("ImageQualityTestHigher");
			}
        }
	}

	public void LoadSpecificScene(string sceneName, int EpisodeNum)
	{
		if (Singleton<ShuyanSceneManager>.Instance)
		{
			Dictionary<string, object> customParameters = new Dictionary<string, object>() ;
			customParameters.Add("episodeNum", EpisodeNum);
			// The difficulty is logged by its enum name, not its integer value.
			customParameters.Add("difficulty", GameManager.Difficulty.ToString());
			Singleton<AnalyticsManager>.Instance.LogEvent("Play", customParameters);

			// An empty name tells DeferredLoadScene to call LoadNextScene instead of
			// LoadCustomScene.
			if (sceneName == null) {
				sceneName = string.Empty;
			}

			if (mainMenuUIScript)
			{
				// Input is disabled before the delayed load, so clicks during the one-second wait
				// cannot start another load.
				mainMenuUIScript.DisableInput ();
			}

			// The coroutine is started by name string, so renaming DeferredLoadScene breaks this
			// call, and only this string form can be stopped with
			// StopCoroutine("DeferredLoadScene").
			StartCoroutine ("DeferredLoadScene", sceneName);

		}
	}

	IEnumerator DeferredLoadScene(string scene)
	{
		animationController.SetTrigger(Hide);
		// The Hide trigger is set first, then the wait, then the music stop and the scene change.
		yield return new WaitForSeconds(1);
		StopMusic ();
		if (string.IsNullOrEmpty (scene)) {
			Singleton<ShuyanSceneManager>.Instance.LoadNextScene ();
		} else {
			Singleton<ShuyanSceneManager>.Instance.LoadCustomScene (scene);
		}
	}

    public void SetDifficulty(int newDifficulty)
    {
        difficulty = newDifficulty;
        // GameManager.Difficulty is written and the difficulty saved only when the value actually
        // changes, so picking the current difficulty saves nothing.
        if ((int)GameManager.Difficulty != difficulty)
        {
            GameManager.Difficulty = (GameManager.GameDifficulty)difficulty;
            if (Singleton<ShuyanSceneManager>.Instance)
                Singleton<ShuyanSceneManager>.Instance.SaveCurrentDifficulty();
        }

    }
    private void StopMusic()
    {
        if (Singleton<MusicManager>.Instance)
        {
            // Only the Background music category is stopped; other categories keep playing through
            // the scene change.
            Singleton<MusicManager>.Instance.StopMusic(MusicManager.MusicCategory.Background, 1.0f);
        }
    }
}
