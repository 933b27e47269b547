/*
 * Drives an options screen whose controls write straight into the shared optionsSerializeData held
 * by ShuyanSceneManager and push live values to the audio, music and arena managers. Each stored
 * change raises shouldSave. Show copies the stored values back onto the controls. Hide or
 * OnDestroy writes the data to storage only while shouldSave is set, then clears it. Start
 * captures the active language as currentLang. The toggles switch language at once and Hide
 * reloads the Intro scene if the language no longer matches that snapshot, while the dropdown
 * reloads immediately.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using DG.Tweening;

public class OptionsUI : BaseGameUI
{
    /// <summary>
    /// Hidden from the Inspector and checked for null before each use in SetOptionValuesFromSave,
    /// so a screen without arena input controls still opens.
    /// </summary>
    [HideInInspector]
    public Toggle tapInputToggle;
    [HideInInspector]
    public Toggle joystickInputToggle;
    [HideInInspector]
    public Toggle lockJoystickToggle;
    [HideInInspector]
    public Toggle hideJoystickToggle;

    [Header("Options")]
    public Slider musicSlider;
    public Slider sfxSlider;
    public Slider voSlider;
    public Toggle subtitlesToggle;
    /// <summary>
    /// Filled on the first Show with one entry per Screen.resolutions element, in the same order,
    /// so its index can be passed straight to ResolutionChanged.
    /// </summary>
    public Dropdown resolutions;
    /// <summary>
    /// Filled on the first Show with three entries whose indexes match the 0, 1 and 2 cases in
    /// LanguageChanged.
    /// </summary>
    public Dropdown language;
    public Toggle fullscreenToggle;
    public Toggle LanguageToggle;
    public Toggle ChineseToggle;

    [Header("PC Only")]
    public List<GameObject> pcItems;
    public VerticalLayoutGroup pcLayout;

    [Header("International build")]
    public List<GameObject> tabletItems;

    /// <summary>
    /// Set by handlers that change a stored option; cleared after each Hide or OnDestroy so the
    /// same edits are not written twice.
    /// </summary>
    bool shouldSave = false;

    protected override void Awake()
    {
        base.Awake();
        // Registers only the audio and subtitle controls with the base class's selectableUI list;
        // the language, resolution and fullscreen controls are not added.
        selectableUI.Add(musicSlider);
        selectableUI.Add(sfxSlider);
        selectableUI.Add(voSlider);
        selectableUI.Add(subtitlesToggle);
    }

    private void Start()
    {
        // PC-only items are hidden and tablet items shown unconditionally, whatever the platform.
        foreach (var item in pcItems)
        {
            item.SetActive(false);
        }

        foreach (var item in tabletItems)
        {
            item.SetActive(true);
        }
        // Language snapshot taken when the screen starts; Hide compares against it to decide on a
        // scene reload.
        currentLang = (int)Singleton<LocalizationManager>.Instance.GetLanguage();
        // May find nothing, in which case Hide skips the cutscene volume refresh.
        cutsceneViewer = FindObjectOfType<CutsceneViewer>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Covers the screen being destroyed without Hide, so pending edits still reach storage.
        if (shouldSave && Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
        {
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.SaveOptions();
        }
        shouldSave = false;
    }

    public override void Show(bool playSound = true)
    {
        base.Show(true);
        // Without the scene manager or its data nothing is copied, and the controls keep whatever
        // values they already had.
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
        {
            SetOptionValuesFromSave();
        }
    }

    public override void Hide()
    {
        base.Hide();
        // The cutscene volume is refreshed only after a save, that is, only when some stored
        // option changed while the screen was open.
        if (shouldSave && Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
        {
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.SaveOptions();
            if (cutsceneViewer != null)
            {
                cutsceneViewer.SetAudioVolume();
            }
        }

        // ToggleLanguage and ToggleChinese change the language without reloading; this comparison
        // with the Start snapshot turns such a change into a reload of the Intro scene as the
        // screen closes.
        if ((int)Singleton<LocalizationManager>.Instance.GetLanguage() != currentLang)
        {
            Singleton<ShuyanSceneManager>.Instance.LoadScene(ShuyanSceneManager.CommonScenes.Intro);
        }

        shouldSave = false;
    }

    #region Arena settings

    /// <summary>
    /// The stored flag holds tap input, the inverse of this toggle: isOn true stores
    /// tapInputEnabled false. A value that already matches, such as one echoed back while controls
    /// are set from the save, neither marks the data dirty nor notifies the arena.
    /// </summary>
    public void JoystickInputToggle(bool isOn)
    {
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null &&
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.tapInputEnabled != !isOn)
        {
            shouldSave = true;
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.tapInputEnabled = !isOn;
            ArenaInputChanged();
        }
    }

    /// <summary>
    /// Same pattern as JoystickInputToggle, without the inversion.
    /// </summary>
    public void JoystickLockPositionToggle(bool isOn)
    {
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null &&
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.lockJoystickToggle != isOn)
        {
            shouldSave = true;
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.lockJoystickToggle = isOn;
            ArenaInputChanged();
        }
    }

    public void JoystickHideToggle(bool isOn)
    {
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null &&
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.hideJoystickToggle != isOn)
        {
            shouldSave = true;
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.hideJoystickToggle = isOn;
            ArenaInputChanged();
        }
    }

    #endregion

    #region Main Options

    public void MusicVolumeChanged(Slider musicSlider)
    {
        // The click sound plays before the new volume is applied here, whereas FxVolumeChanged
        // plays it afterwards.
        if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.ButtonPress);

        // Marked dirty even when the save data is missing, in which case only the live music
        // volume changes.
        shouldSave = true;
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
        {
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume = musicSlider.value;
        }

        if (Singleton<MusicManager>.Instance)
        {
            Singleton<MusicManager>.Instance.SetMusicVolume(musicSlider.value);
        }
    }

    public void FxVolumeChanged(Slider fxSlider)
    {
        shouldSave = true;
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
        {
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.sfxVolume = fxSlider.value;
        }

        // The same value goes to each audio manager that exists so the change is heard at once;
        // missing managers are skipped.
        if (Singleton<AudioManager>.Instance)
        {
            Singleton<AudioManager>.Instance.sfxVolume = fxSlider.value;
        }

        if (Singleton<AudioManagerUI>.Instance)
        {
            Singleton<AudioManagerUI>.Instance.sfxVolume = fxSlider.value;
        }

        if (Singleton<MusicManager>.Instance)
        {
            Singleton<MusicManager>.Instance.SetSoundFXVolume(fxSlider.value);
        }

        // Played last, after AudioManagerUI has already received the new volume.
        if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.ButtonPress);
    }

    public void VOVolumeChanged(Slider voSlider)
    {
        shouldSave = true;
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
        {
            // Only the stored value changes here; the cutscene viewer is refreshed through
            // SetAudioVolume when Hide saves.
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.voVolume = voSlider.value;
        }
        if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.ButtonPress);
    }

    public void SubtitlesToggle(bool isOn)
    {
        if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.ButtonPress);

        shouldSave = true;
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
        {
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.subtitlesOn = isOn;
        }
    }

    /// <summary>
    /// The value argument chooses English versus Chinese, while the Chinese variant comes from
    /// ChineseToggle's state. The language takes effect at once, the scene reload waits for Hide,
    /// and shouldSave is not set.
    /// </summary>
    public void ToggleLanguage(bool value)
    {
        print("Language Toggle" + value);
        if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.ButtonPress);

        // ChineseToggle visibility follows LanguageToggle.isOn rather than the value argument.
        if (ChineseToggle && LanguageToggle && LanguageToggle.isOn == false)
            ChineseToggle.gameObject.SetActive(true);
        else if (ChineseToggle)
            ChineseToggle.gameObject.SetActive(false);

        if (value)
        {
            Singleton<LocalizationManager>.Instance.SetLanguage(LocalizationManager.LANGUAGE.en);
        }
        else
        {
            if (ChineseToggle && ChineseToggle.isOn)
                Singleton<LocalizationManager>.Instance.SetLanguage(LocalizationManager.LANGUAGE.zhs);
            else
                Singleton<LocalizationManager>.Instance.SetLanguage(LocalizationManager.LANGUAGE.zht);
        }
    }
    /// <summary>
    /// On selects simplified and off selects traditional. SetOptionValuesFromSave sets this toggle
    /// by the saved language (off for index 1, zht; on for index 2, zhs), so opening the screen
    /// keeps the language variant.
    /// </summary>
    public void ToggleChinese(bool value)
    {
        print("Chinese Toggle" + value);
        if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.ButtonPress);

        if (value)
        {
            Singleton<LocalizationManager>.Instance.SetLanguage(LocalizationManager.LANGUAGE.zhs);
        }
        else
        {
            Singleton<LocalizationManager>.Instance.SetLanguage(LocalizationManager.LANGUAGE.zht);
        }
    }

    public void FullscreenToggle(bool isOn)
    {
        if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.ButtonPress);

        // Applied directly to the screen; not stored in the save data and not marking shouldSave,
        // and SetOptionValuesFromSave reads Screen.fullScreen back onto the toggle.
        Screen.fullScreen = isOn;
    }

    /// <summary>
    /// Stays -1 until Start reads the active language; while it is -1, LanguageChanged ignores
    /// every value.
    /// </summary>
    int currentLang = -1;

    public void LanguageChanged(int value)
    {
        print("Change language" + value);
        // Ignores the index already in use, so selecting currentLang during setup changes nothing.
        // Example: currentLang 0 and value 2 write "zht" to the config file, switch to zht and
        // reload Intro at once. An index outside 0 to 2 still reaches the reload with the language
        // unchanged.
        if (value != currentLang && currentLang != -1)
        {
            if (value == 0)
            {
                Singleton<ConfigFile>.Instance.Set("Language", "en");
                Singleton<LocalizationManager>.Instance.SetLanguage(LocalizationManager.LANGUAGE.en);
            }
            else if (value == 1)
            {
                Singleton<ConfigFile>.Instance.Set("Language", "zhs");
                Singleton<LocalizationManager>.Instance.SetLanguage(LocalizationManager.LANGUAGE.zhs);
            }
            else if (value == 2)
            {
                Singleton<ConfigFile>.Instance.Set("Language", "zht");
                Singleton<LocalizationManager>.Instance.SetLanguage(LocalizationManager.LANGUAGE.zht);
            }
            Singleton<ShuyanSceneManager>.Instance.LoadScene(ShuyanSceneManager.CommonScenes.Intro);
        }
    }
    #endregion

    public void ResolutionChanged(int value)
    {
        // The index refers to Screen.resolutions in the order the dropdown was filled;
        // out-of-range values are ignored and the current fullscreen mode is kept.
        if (value >= 0 && value < Screen.resolutions.Length)
            Screen.SetResolution(Screen.resolutions[value].width, Screen.resolutions[value].height, Screen.fullScreen);
    }

    #region Private Methods

    /// <summary>
    /// Writes the tap input flag without setting shouldSave or notifying the arena.
    /// </summary>
    void SetInputType(bool tapInput)
    {
        if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
        {
            Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.tapInputEnabled = tapInput;
        }
    }

    /// <summary>
    /// Tells the arena UI, when one exists, to re-read the input options.
    /// </summary>
    void ArenaInputChanged()
    {
        if (Singleton<ArenaInterfaceManager>.Instance)
        {
            Singleton<ArenaInterfaceManager>.Instance.ArenaInputChanged();
        }
    }

    /// <summary>
    /// Each control is written only when it differs from the stored value, so unchanged controls
    /// raise no change event and the arena is notified only for settings that really differ.
    /// optionsSerializeData is read without its own null check; Show performs that check before
    /// calling.
    /// </summary>
    void SetOptionValuesFromSave()
    {
        if (tapInputToggle && tapInputToggle.isOn != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.tapInputEnabled)
        {
            tapInputToggle.isOn = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.tapInputEnabled;
            ArenaInputChanged();
        }

        // Set to the inverse of tapInputEnabled, mirroring JoystickInputToggle.
        if (joystickInputToggle && joystickInputToggle.isOn != !Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.tapInputEnabled)
        {
            joystickInputToggle.isOn = !Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.tapInputEnabled;
        }

        if (lockJoystickToggle && lockJoystickToggle.isOn != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.lockJoystickToggle)
        {
            lockJoystickToggle.isOn = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.lockJoystickToggle;
            ArenaInputChanged();
        }

        if (hideJoystickToggle && hideJoystickToggle.isOn != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.hideJoystickToggle)
        {
            hideJoystickToggle.isOn = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.hideJoystickToggle;
            ArenaInputChanged();
        }

        if (musicSlider && musicSlider.value != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume)
        {
            musicSlider.value = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
        }

        if (sfxSlider && sfxSlider.value != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.sfxVolume)
        {
            sfxSlider.value = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.sfxVolume;
        }

        if (voSlider && voSlider.value != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.voVolume)
        {
            voSlider.value = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.voVolume;
        }

        if (subtitlesToggle && subtitlesToggle.isOn != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.subtitlesOn)
        {
            subtitlesToggle.isOn = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.subtitlesOn;
        }

        if (fullscreenToggle)
        {
            // Read from the screen itself, not from the save data.
            fullscreenToggle.isOn = Screen.fullScreen;
        }

        // Built only while the dropdown is empty, so later shows keep whatever selection it has.
        if (resolutions && resolutions.options.Count == 0)
        {
            int idx = 0;
            int cnt = 0;
            List<Dropdown.OptionData> dropdownResolutions = new List<Dropdown.OptionData>();
            foreach (var item in Screen.resolutions)
            {
                Dropdown.OptionData dropdownResolution = new Dropdown.OptionData();
                dropdownResolution.text = " " + item.width + " x " + item.height;
                dropdownResolutions.Add(dropdownResolution);
                // Picks the entry matching the current screen size; with several matches the last
                // one wins, and with none the first entry stays selected. Example: 1280x720,
                // 1920x1080, 1920x1080 on a 1920x1080 screen give idx 2.
                if (Screen.height == item.height && Screen.width == item.width)
                    idx = cnt;
                cnt++;
            }
            resolutions.AddOptions(dropdownResolutions);
            resolutions.value = idx;
        }

        if (language && language.options.Count == 0)
        {
            List<Dropdown.OptionData> resultOption = new List<Dropdown.OptionData>();

            Dropdown.OptionData addOption = new Dropdown.OptionData();
            addOption.text = "English";
            resultOption.Add(addOption);

            addOption = new Dropdown.OptionData();
            addOption.text = "简体中文";
            resultOption.Add(addOption);

            addOption = new Dropdown.OptionData();
            addOption.text = "繁體中文";
            resultOption.Add(addOption);

            language.AddOptions(resultOption);
            // Selects the Start language index; LanguageChanged ignores it because it equals
            // currentLang.
            language.value = currentLang;
        }

        if ((currentLang == 1 || currentLang == 2) && ChineseToggle)
        {
            ChineseToggle.gameObject.SetActive(true);
        }
        else if (ChineseToggle)
        {
            ChineseToggle.gameObject.SetActive(false);
        }
        // Index 0 turns LanguageToggle on and hides ChineseToggle; indexes 1 and 2 turn
        // LanguageToggle off. Setting isOn raises each toggle's change event.
        if (currentLang == 0)
        {
            if (LanguageToggle)
            {
                LanguageToggle.isOn = true;
            }
            if (ChineseToggle)
            {
                ChineseToggle.gameObject.SetActive(false);
            }
        }
        else if (currentLang == 1)
        {
            if (LanguageToggle)
            {
                LanguageToggle.isOn = false;
            }
            if (ChineseToggle)
            {
                ChineseToggle.gameObject.SetActive(true);
                ChineseToggle.isOn = false; //chn
            }
        }
        else if (currentLang == 2)
        {
            if (LanguageToggle)
            {
                LanguageToggle.isOn = false;
            }
            if (ChineseToggle)
            {
                ChineseToggle.gameObject.SetActive(true);
                ChineseToggle.isOn = true; //cht
            }
        }
    }
    /// <summary>
    /// The three navigation actions hand off to the in-game UI manager and do nothing when it is
    /// absent.
    /// </summary>
    public void RestartGame()
    {
        if (Singleton<InGameUIInterfaceManager>.Instance)
        {
            Singleton<InGameUIInterfaceManager>.Instance.ReplayGameHandler(true);
        }
    }

    public void GoToMainMenu()
    {
        if (Singleton<InGameUIInterfaceManager>.Instance)
        {
            Singleton<InGameUIInterfaceManager>.Instance.MainMenuHandler(true);
        }
    }

    public void SkipLevel()
    {
        if (Singleton<InGameUIInterfaceManager>.Instance)
        {
            Singleton<InGameUIInterfaceManager>.Instance.SkipLevelHandler();
        }
    }

    #endregion

    /// <summary>
    /// Found once in Start; null when the scene has no CutsceneViewer.
    /// </summary>
    CutsceneViewer cutsceneViewer;
}
