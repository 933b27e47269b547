/*
 * Holds the player's input, audio, subtitle and language settings and stores them in PlayerPrefs
 * under fixed keys. SaveOptions writes every field and flushes, and LoadOptions overwrites every
 * field, using its own fallback for any key not yet saved.
 */
using UnityEngine;
using System;

[Serializable]
public class OptionsSerialize
{
    public bool tapInputEnabled;
    public bool lockJoystickToggle;
    public bool hideJoystickToggle;
    /// <summary>
    /// The constructor replaces the -1 initializer with 0; only LoadOptions can leave -1, when no
    /// language was saved.
    /// </summary>
    public int language = -1;

    // Audio
    public float musicVolume;
    public float sfxVolume;
    public float voVolume;

    // VO Set
    public bool subtitlesOn;

    // Keys
    private string tapInputEnabledKey = "TapInputEnabled";
    private string lockJoystickToggleKey = "LockJoystickToggle";
    private string hideJoystickToggleKey = "HideJoystickToggle";

    private string musicVolumeKey = "MusicVolume";
    private string sfxVolumeKey = "SfxVolume";
    private string voVolumeKey = "VoVolume";

    private string subtitlesOnKey = "SubtitlesOn";

    private string languageKey = "Language";

    public OptionsSerialize() {
        tapInputEnabled = true;
        lockJoystickToggle = true;
        hideJoystickToggle = false;
        musicVolume = 0.5f;
        sfxVolume = 0.5f;
        voVolume = 0.5f;
        subtitlesOn = false;
        language = 0;
    }

    public void SaveOptions() {
        // Booleans are stored as ints, 1 for true and 0 for false.
        PlayerPrefs.SetInt(tapInputEnabledKey, Convert.ToInt32(tapInputEnabled));
        PlayerPrefs.SetInt(lockJoystickToggleKey, Convert.ToInt32(lockJoystickToggle));
        PlayerPrefs.SetInt(hideJoystickToggleKey, Convert.ToInt32(hideJoystickToggle));
        PlayerPrefs.SetFloat(musicVolumeKey, musicVolume);
        PlayerPrefs.SetFloat(sfxVolumeKey, sfxVolume);
        PlayerPrefs.SetFloat(voVolumeKey, voVolume);
        PlayerPrefs.SetInt(subtitlesOnKey, Convert.ToInt32(subtitlesOn));
        PlayerPrefs.SetInt(languageKey, language);

        // Writes the preferences to disk now rather than waiting for application exit.
        PlayerPrefs.Save();
    }

    public void LoadOptions() {
        // Missing keys fall back to tap and joystick lock on, hide off, volumes 1.0, subtitles on
        // and language -1; any nonzero stored int reads as true.
        tapInputEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(tapInputEnabledKey, 1));
        lockJoystickToggle = Convert.ToBoolean(PlayerPrefs.GetInt(lockJoystickToggleKey, 1));
        hideJoystickToggle = Convert.ToBoolean(PlayerPrefs.GetInt(hideJoystickToggleKey, 0));
        musicVolume = PlayerPrefs.GetFloat(musicVolumeKey, 1.0f);
        sfxVolume = PlayerPrefs.GetFloat(sfxVolumeKey, 1.0f);
        voVolume = PlayerPrefs.GetFloat(voVolumeKey, 1.0f);
        subtitlesOn = Convert.ToBoolean(PlayerPrefs.GetInt(subtitlesOnKey, 1));
        language = PlayerPrefs.GetInt(languageKey, -1);
    }
}
