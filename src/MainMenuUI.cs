/*
 * Drives the main menu screen. It registers its buttons with the menu manager for controller
 * navigation, sets the label and animation of each of the three episode play buttons, and shows
 * unlock prompts and the trophy colour for the adventure and tournament buttons. Button presses
 * are forwarded to the main UI interface manager. Awake builds the selectable list and input
 * wiring, and then Start caches the interface manager, asks it to set the play button status and
 * applies build restrictions. A shared input-disable flag makes most press handlers return early.
 */
using Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenuUI : BaseGameUI, ISelectHandler {

    /// <summary>
    /// Each value picks the localized text that SetPlayButtonStatus writes on an episode button;
    /// for example, PENDING shows the FINISH_LAST string.
    /// </summary>
    public enum eButtonStatus { PLAY, CONTINUE, COMPLETE, COMING_SOON, AVAILABLE, PENDING };
    /// <summary>
    /// Index 0, 1 and 2 are the episode 1, 2 and 3 buttons: OnSelect, Reselect and SetEpisodePage
    /// all map episode n to index n - 1.
    /// </summary>
    public UnityEngine.UI.Button[] playButtons;
    public Text ep1PlayButtonText;
    public Text ep2PlayButtonText;
    public Text ep3PlayButtonText;
    public Button profileButton;
    public Button optionsButton;
    public Button quitButton;
    public Button tournamentButton;
    public Button adventureButton;
    public GameObject DebugButtons;
    /// <summary>
    /// Turned off while a controller is connected so pointer events stop reaching this canvas, and
    /// turned back on when none is.
    /// </summary>
    public GraphicRaycaster CanvasRaycaster;

    private MainUIInterfaceManager mainUIInterfaceMgr;

    /// <summary>
    /// Found among the children in Start, so it is still null during Awake.
    /// </summary>
    PageScrollRectUI episodeScroll;
    Animator animatorEp1;
    Animator animatorEp2;
    Animator animatorEp3;

    /// <summary>
    /// Set by DisableInput and cleared by OnBecameVisible. While it is set, the play, tournament,
    /// quit, save, options, credits and link handlers return without acting.
    /// </summary>
    bool m_bDisableInput = false;
    /// <summary>
    /// Last control picked with a controller, recorded in OnSelect; Reselect prefers it over the
    /// current episode's button.
    /// </summary>
    Selectable lastSelected;

    protected override void Awake() {
        base.Awake();
        // build list of selectables
        foreach (Button b in playButtons) {
            selectableUI.Add(b);
        }
        selectableUI.Add(profileButton);
        selectableUI.Add(optionsButton);
        if (quitButton) {
            selectableUI.Add(quitButton);
        }
        selectableUI.Add(tournamentButton);

        // Episode 1 text may be unassigned, which leaves its animator null; episodes 2 and 3 are
        // read without a check.
        if (ep1PlayButtonText) {
            animatorEp1 = ep1PlayButtonText.GetComponent<Animator>();
        }
        animatorEp2 = ep2PlayButtonText.GetComponent<Animator>();
        animatorEp3 = ep3PlayButtonText.GetComponent<Animator>();

        // The screen goes on the menu stack before its selectables are configured.
        Singleton<MenuManager>.Instance.AddToUIStack(this);
        Singleton<MenuManager>.Instance.ConfigureSelectables(selectableUI);

        EventManager.Instance.AddListener<GameControllerEvent>(OnControllerChanged);
        // If a controller is already connected when the menu opens, pointer raycasts start
        // disabled; later changes arrive through OnControllerChanged.
        if (Singleton<MenuManager>.Instance.HasController() && CanvasRaycaster) {
            CanvasRaycaster.enabled = false;
        }

        // Demo builds keep only episode 1 playable. The debug buttons are hidden, and episodes 2
        // and 3 and adventure become non-interactive but stay visible.
        if (Singleton<GameManager>.Instance.IsDemoBuild()) {
            DebugButtons.active = false;
            playButtons[1].interactable = false;
            playButtons[2].interactable = false;                
            adventureButton.interactable = false;
        }
    }

    void Start() {
        // Cached for the press handlers; several of them check it before use because the instance
        // may be missing.
        mainUIInterfaceMgr = Singleton<MainUIInterfaceManager>.Instance;
        if (mainUIInterfaceMgr) {
            mainUIInterfaceMgr.SetMainMenuPlayButtonStatus();
        }

        // Music keeps playing only when arriving straight from the intro. The flag is then
        // cleared, so any later arrival at the menu stops all music.
        if (!Singleton<MusicManager>.Instance.bFromIntro)
            Singleton<MusicManager>.Instance.StopAllMusic(0.1f);

        Singleton<MusicManager>.Instance.bFromIntro = false;

        episodeScroll = GetComponentInChildren<PageScrollRectUI>();

        // Episode-1-only builds remove episodes 2 and 3 by hiding each button's parent object,
        // hide adventure and tournament, and pin the episode scroll to page 1.
        if (Singleton<GameManager>.Instance.buildConfig.episodes == BuildConfig.EPISODES.EP1_ONLY) {
            DebugButtons.active = false;
            playButtons[1].interactable = false;
            playButtons[1].transform.parent.gameObject.SetActive(false);
            playButtons[2].interactable = false;
            playButtons[2].transform.parent.gameObject.SetActive(false);
            adventureButton.interactable = false;
            adventureButton.gameObject.SetActive(false);
            tournamentButton.interactable = false;
            tournamentButton.gameObject.SetActive(false);
            episodeScroll.LockToPage(1);
        }
    }

    public override void OnControllerChanged(GameControllerEvent controllerState) {
        base.OnControllerChanged(controllerState);
        if (CanvasRaycaster) {
            // The raycaster is enabled exactly when the event reports no controller connected.
            CanvasRaycaster.enabled = !controllerState.ConnectionState;
        }
    }

    /// <summary>
    /// Falls back to the current episode's play button. An episode with no matching button selects
    /// episode 1's button: current episode 0 gives index -1, and episode 4 gives index 3 with three
    /// buttons.
    /// </summary>
    protected override void Reselect() {
        if (lastSelected != null) {
            lastSelected.Select();
        }
        else {
            int buttonIndex = Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode() - 1;
            if (buttonIndex >= playButtons.Length || buttonIndex < 0) {
                buttonIndex = 0;
            }
            playButtons[buttonIndex].Select();
        }
    }

    public void OnSelect(BaseEventData data) {
        // Pointer selection is ignored, so it neither updates lastSelected nor scrolls. Selecting
        // episode n's play button scrolls to page n, which also rewires navigation.
        if (!Singleton<MenuManager>.Instance.HasController()) {
            return;
        }

        lastSelected = data.selectedObject.GetComponent<Selectable>();
        if (data.selectedObject == playButtons[0].gameObject) {
            SetEpisodePage(1);
        }
        else if (data.selectedObject == playButtons[1].gameObject) {
            SetEpisodePage(2);
        }
        else if (data.selectedObject == playButtons[2].gameObject) {
            SetEpisodePage(3);
        }
    }

    public void OnBecameVisible() {
        m_bDisableInput = false;
    }

    public void DisableInput() {
        m_bDisableInput = true;
    }

    public void UnlockAdventure() {
        // Runs half a second after SetPlayButtonStatus records the first unlock, and only in
        // all-episode builds with a popup available. The body is the unlock text with the
        // difficulty name on a second line; a difficulty other than Easy, Normal or Hard adds no
        // line.
        if (mainUIInterfaceMgr.popUpUIScript && Singleton<GameManager>.Instance.buildConfig.episodes == BuildConfig.EPISODES.ALL_EPISODES) {
            string message = Singleton<LocalizationManager>.Instance.GetValue("ADVENTURE_UNLOCKED");
            if (Singleton<ShuyanSceneManager>.Instance.GetCurrentDifficulty() == GameManager.GameDifficulty.Easy) {
                message += "\n" + Singleton<LocalizationManager>.Instance.GetValue("MODE_EASY");
            }
            else if (Singleton<ShuyanSceneManager>.Instance.GetCurrentDifficulty() == GameManager.GameDifficulty.Normal) {
                message += "\n" + Singleton<LocalizationManager>.Instance.GetValue("MODE_NORMAL");
            }
            else if (Singleton<ShuyanSceneManager>.Instance.GetCurrentDifficulty() == GameManager.GameDifficulty.Hard) {
                message += "\n" + Singleton<LocalizationManager>.Instance.GetValue("MODE_DIFFICULT");
            }
            mainUIInterfaceMgr.popUpUIScript.ShowPopUp(Singleton<LocalizationManager>.Instance.GetValue("AVAILABLE_NOW"),
                                                       message,
                                                       YesHandler);
        }
    }

    public void UnlockTournament() {
        // Same as UnlockAdventure but with the tournament unlock text.
        if (mainUIInterfaceMgr.popUpUIScript && Singleton<GameManager>.Instance.buildConfig.episodes == BuildConfig.EPISODES.ALL_EPISODES) {
            string message = Singleton<LocalizationManager>.Instance.GetValue("TOURNAMENT_UNLOCKED");
            if (Singleton<ShuyanSceneManager>.Instance.GetCurrentDifficulty() == GameManager.GameDifficulty.Easy) {
                message += "\n" + Singleton<LocalizationManager>.Instance.GetValue("MODE_EASY");
            }
            else if (Singleton<ShuyanSceneManager>.Instance.GetCurrentDifficulty() == GameManager.GameDifficulty.Normal) {
                message += "\n" + Singleton<LocalizationManager>.Instance.GetValue("MODE_NORMAL");
            }
            else if (Singleton<ShuyanSceneManager>.Instance.GetCurrentDifficulty() == GameManager.GameDifficulty.Hard) {
                message += "\n" + Singleton<LocalizationManager>.Instance.GetValue("MODE_DIFFICULT");
            }
            mainUIInterfaceMgr.popUpUIScript.ShowPopUp(Singleton<LocalizationManager>.Instance.GetValue("AVAILABLE_NOW"),
                                                       message,
                                                       YesHandler);
        }
    }

    // 1 - Episode 1, 2 - Episode 2 etc
    public void SetPlayButtonStatus(int episodeNum, eButtonStatus status) {
        // Each call also refreshes adventure and tournament: their lock status, a one-time unlock
        // record and prompt, and the trophy colour. Only episodes 1 to 3 have a label, so any
        // other number returns after that refresh without changing text.
        Text buttonText = null;

        // adventure
        if (adventureButton && adventureButton.GetComponent<LockUntil>()) {
            adventureButton.GetComponent<LockUntil>().UpdateLockStatus();
            // The first time the button reads unlocked while the stored flag is still 0, the
            // unlock is saved so the prompt appears once. A button with unlockEpisode of 0 or less
            // saves the unlock without a prompt.
            if (!adventureButton.GetComponent<LockUntil>().IsLocked() && Singleton<ShuyanSceneManager>.Instance.GetAdventureUnlocked() == 0) {
                Singleton<ShuyanSceneManager>.Instance.SetAdventureUnlocked();
                if (adventureButton.GetComponent<LockUntil>().unlockEpisode > 0) {
                    // prompt after a half second delay
                    Invoke("UnlockAdventure", 0.5f);
                }
            }
        }

        // tournament
        TournamentModeManager.eTrophyColor currentTrophy = Singleton<ShuyanSceneManager>.Instance.GetTrophy();
        if (tournamentButton != null && tournamentButton.GetComponent<LockUntil>()) {
            tournamentButton.GetComponent<LockUntil>().UpdateLockStatus();
            // Same one-time unlock as for adventure, but it schedules UnlockTournament.
            if (!tournamentButton.GetComponent<LockUntil>().IsLocked() && Singleton<ShuyanSceneManager>.Instance.GetTournamentUnlocked() == 0) {
                Singleton<ShuyanSceneManager>.Instance.SetTournamentUnlocked();
                if (tournamentButton.GetComponent<LockUntil>().unlockEpisode > 0) {
                    // prompt after a half second delay
                    Invoke("UnlockTournament", 0.5f);
                }
            }          

            // A child named Trophy, if present, is hidden for NONE and otherwise tinted with that
            // trophy's colour and shown.
            Transform trophyTransform = tournamentButton.transform.Find("Trophy");
            if (trophyTransform) {
                switch (currentTrophy) {
                    case TournamentModeManager.eTrophyColor.NONE:
                        trophyTransform.gameObject.SetActive(false);
                        break;
                    case TournamentModeManager.eTrophyColor.BRONZE:
                        trophyTransform.gameObject.GetComponent<Image>().color = TournamentModeManager.GetTrophyColor(TournamentModeManager.eTrophyColor.BRONZE);
                        trophyTransform.gameObject.SetActive(true);
                        break;
                    case TournamentModeManager.eTrophyColor.SILVER:
                        trophyTransform.gameObject.GetComponent<Image>().color = TournamentModeManager.GetTrophyColor(TournamentModeManager.eTrophyColor.SILVER);
                        trophyTransform.gameObject.SetActive(true);
                        break;
                    case TournamentModeManager.eTrophyColor.GOLD:
                        trophyTransform.gameObject.GetComponent<Image>().color = TournamentModeManager.GetTrophyColor(TournamentModeManager.eTrophyColor.GOLD);
                        trophyTransform.gameObject.SetActive(true);
                        break;
                }                
            }
        }

        if (episodeNum == 1) {
            buttonText = ep1PlayButtonText;
            if (animatorEp1) {
                // Episode 1's text animates when it is the current episode or when the current
                // episode is 0, the value the tournament and adventure starts set. Episodes 2 and
                // 3 animate only when current.
                animatorEp1.enabled = Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode() == episodeNum || Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode() == 0;
            }
        }
        else if (episodeNum == 2) {
            buttonText = ep2PlayButtonText;
            if (animatorEp2) {
                animatorEp2.enabled = Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode() == episodeNum;
            }
        }
        else if (episodeNum == 3) {
            buttonText = ep3PlayButtonText;
            if (animatorEp3) {
                animatorEp3.enabled = Singleton<ShuyanSceneManager>.Instance.GetCurrentEpisode() == episodeNum;
            }
        }

        // Reached for episode numbers other than 1, 2 and 3, or when the matching text is
        // unassigned.
        if (buttonText == null) {
            return;
        }

        switch (status) {
            case eButtonStatus.PLAY:
                buttonText.text = Singleton<LocalizationManager>.Instance.GetValue("TAP_TO_PLAY");
                break;
            case eButtonStatus.CONTINUE:
                buttonText.text = Singleton<LocalizationManager>.Instance.GetValue("CONTINUE");
                break;
            case eButtonStatus.COMPLETE:
                buttonText.text = Singleton<LocalizationManager>.Instance.GetValue("COMPLETE");
                break;
            case eButtonStatus.COMING_SOON:
                buttonText.text = Singleton<LocalizationManager>.Instance.GetValue("COMING_SOON");
                break;
            case eButtonStatus.AVAILABLE:
                buttonText.text = Singleton<LocalizationManager>.Instance.GetValue("AVAILABLE_NOW");
                break;
            case eButtonStatus.PENDING:
                buttonText.text = Singleton<LocalizationManager>.Instance.GetValue("FINISH_LAST");
                break;
        }
    }

    public void StartTournament() {
        if (m_bDisableInput) {
            return;
        }

        // A locked tournament shows a popup and stops. Otherwise the tournament manager is reset
        // and the episode number set to 0 before the intro scene loads with that number.
        if (mainUIInterfaceMgr) {
            if (tournamentButton.GetComponent<LockUntil>().IsLocked()) {
                if (mainUIInterfaceMgr.popUpUIScript) {
                    mainUIInterfaceMgr.popUpUIScript.ShowPopUp(Singleton<LocalizationManager>.Instance.GetValue("HOLD_ON"),
                                                               Singleton<LocalizationManager>.Instance.GetValue("TOURNAMENT_LOCKED"),
                                                               YesHandler);
                }
                return;
            }

            if (Singleton<TournamentModeManager>.Instance != null) {
                Singleton<TournamentModeManager>.Instance.Reset();
            }

            Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber = 0;
            mainUIInterfaceMgr.LoadSpecificScene("COM_TournamentIntro", Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber);
            if (Singleton<AudioManagerUI>.Instance != null) {
                AudioManagerUI.PlaySfx(SfxType.ButtonPress);
            }
        }
    }

    /// <summary>
    /// Empty callback given to every popup here, so dismissing one does nothing further.
    /// </summary>
    public void YesHandler() {
        // do nothing
    }

    public void StartAdventure() {
        // Works like StartTournament, but a missing LockUntil counts as unlocked and no tournament
        // state is reset.
        if (mainUIInterfaceMgr) {
            if (adventureButton && adventureButton.GetComponent<LockUntil>() && adventureButton.GetComponent<LockUntil>().IsLocked()) {
                if (mainUIInterfaceMgr.popUpUIScript) {
                    mainUIInterfaceMgr.popUpUIScript.ShowPopUp(Singleton<LocalizationManager>.Instance.GetValue("HOLD_ON"),
                                                               Singleton<LocalizationManager>.Instance.GetValue("ADVENTURE_LOCKED"),
                                                               YesHandler);
                }
                return;
            }

            Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber = 0;
            mainUIInterfaceMgr.LoadSpecificScene("NAR_ADVENTURE_SEQ01", Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber);
            if (Singleton<AudioManagerUI>.Instance != null) {
                AudioManagerUI.PlaySfx(SfxType.ButtonPress);
            }
        }
    }

    public void StartGame(int EpisodeNum) {
        if (m_bDisableInput) {
            return;
        }

        // Choosing and loading the episode is left to the interface manager; the press sound plays
        // even if that manager is missing.
        if (mainUIInterfaceMgr) {
            mainUIInterfaceMgr.StartGame(EpisodeNum);
        }
        if (Singleton<AudioManagerUI>.Instance != null) {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }
    }

    public void QuitHandler() {
        if (m_bDisableInput) {
            return;
        }

        if (mainUIInterfaceMgr) {
            mainUIInterfaceMgr.QuitHandler();
        }
        if (Singleton<AudioManagerUI>.Instance != null) {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }
    }

    public void SaveScreenHandler() {
        if (m_bDisableInput) {
            return;
        }

        if (mainUIInterfaceMgr) {
            mainUIInterfaceMgr.SaveScreenHandler();
        }
        if (Singleton<AudioManagerUI>.Instance != null) {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }
    }

    public void OpenWebsite(string url = "") {
        if (m_bDisableInput) {
            return;
        }

        // A null or empty url falls back to the interface manager's websiteURL; the press sound
        // plays before the URL is opened.
        if (string.IsNullOrEmpty(url)) {
            url = mainUIInterfaceMgr.websiteURL;
        }
        if (Singleton<AudioManagerUI>.Instance != null) {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }
        Application.OpenURL(url);
    }

    public void CreditsScreenHandler() {
        if (m_bDisableInput) {
            return;
        }

        // Forwards to the interface manager without playing the press sound.
        if (mainUIInterfaceMgr) {
            mainUIInterfaceMgr.CreditsScreenHandler();
        }
    }

    public void OpenTwitter() {
        if (m_bDisableInput) {
            return;
        }

        if (mainUIInterfaceMgr) {
            Application.OpenURL(mainUIInterfaceMgr.twitterURL);
        }
        if (Singleton<AudioManagerUI>.Instance != null) {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }
    }

    public void OpenFacebook() {
        if (m_bDisableInput) {
            return;
        }

        if (mainUIInterfaceMgr) {
            Application.OpenURL(mainUIInterfaceMgr.facebookURL);
        }
        if (Singleton<AudioManagerUI>.Instance != null) {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }
    }

    public void OptionsScreenHandler() {
        if (m_bDisableInput) {
            return;
        }

        if (mainUIInterfaceMgr) {
            mainUIInterfaceMgr.OptionsScreenHandler();
        }
        if (Singleton<AudioManagerUI>.Instance != null) {
            AudioManagerUI.PlaySfx(SfxType.ButtonPress);
        }
    }

    public int GetEpisodePage() {
        // Converts the scroll's 0-based page back to 1-based episode numbering, so page 0 returns
        // 1.
        return episodeScroll.currentPage + 1;
    }

    public void SetEpisodePage(int page) {
        // Takes a 1-based episode page: 3 scrolls to index 2, and 0 or any negative number clamps
        // to index 0. When that index has a play button, profile and options move down to it and
        // tournament moves up to it.
        if (page > 0) {
            page--; // convert to 0 based
        }
        else {
            page = 0;
        }
        if (episodeScroll) {
            episodeScroll.ScrollTo(page);
        }
        if (playButtons != null && page >= 0 && page < playButtons.Length && playButtons[page] != null) {
            // Navigation is a struct, so each button's copy is edited and then assigned back;
            // editing the copy alone would change nothing.
            Navigation navigation;
            if (profileButton) {
                navigation = profileButton.navigation;
                navigation.selectOnDown = playButtons[page];
                profileButton.navigation = navigation;
            }
            if (optionsButton) {
                navigation = optionsButton.navigation;
                navigation.selectOnDown = playButtons[page];
                optionsButton.navigation = navigation;
            }
            if (tournamentButton) {
                navigation = tournamentButton.navigation;
                navigation.selectOnUp = playButtons[page];
                tournamentButton.navigation = navigation;
            }
        }
    }
}
