/*
 * Drives the pause menu's buttons. Pausing shows the panel and enables Resume, and resuming
 * unpauses through GameManager and hides the panel. The restart, main menu and options buttons
 * hand scene changes to the ShuyanSceneManager singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    public Button ResumeButton;
    public GameObject PauseMenuPanel;

    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// Resume's interactable state is set again on every pause, since ResumeButtonInteractable is
    /// public and can switch it off from elsewhere.
    /// </summary>
    public void PauseButtonClicked()
    {
        GameManager.Pause(true);
        SetPauseMenuVisible(true);
        ResumeButtonInteractable(true);
    }
    public void SetPauseMenuVisible(bool visible)
    {
        PauseMenuPanel.SetActive(visible);
    }
    #region Pause Menu button clicked functions
    public void RestartClicked()
    {
        Singleton<ShuyanSceneManager>.Instance.ReloadCurrentScene();
    }
    public void MainMenuClicked()
    {
        Singleton<ShuyanSceneManager>.Instance.LoadScene(ShuyanSceneManager.CommonScenes.Intro);
    }
    public void OptionsClicked()
    {
        Singleton<ShuyanSceneManager>.Instance.LoadNextScene();
    }
    public void ResumeClicked()
    {
        GameManager.UnPause(true);
        PauseMenuPanel.SetActive(false);
    }
    #endregion
    public void ResumeButtonInteractable(bool interactable)
    {
        ResumeButton.interactable = interactable;
    }
}
