/*
 * Game-over panel that picks which buttons to show before opening and forwards each button's
 * action to the in-game UI manager.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameOverUI : BaseGameUI 
{
	public Button replayButton;
	public Button mainMenuButton;
	public Button continueButton;
	public Text gameOverText;
	internal CanvasGroup gameOverUICanvasGroup;
	
    protected override void Awake () 
	{
		base.Awake();
		gameOverUICanvasGroup = GetComponent<CanvasGroup>();
	}
    
	
    /// <summary>
    /// Not an override, so only calls made through a GameOverUI reference reach it. Replay is
    /// always shown. Main menu is shown when showContinueWhenFailed is false, and continue is shown
    /// when it is true.
    /// </summary>
    public void Show(bool showContinueWhenFailed)
    {

        if (replayButton && replayButton.gameObject.activeSelf == false)
        {
            replayButton.gameObject.SetActive(true);
        }
        if (mainMenuButton && showContinueWhenFailed == false)
        {
            mainMenuButton.gameObject.SetActive(true);
        }
        else
        {
            mainMenuButton.gameObject.SetActive(false);
        }

        if (continueButton && showContinueWhenFailed)
        {
            continueButton.gameObject.SetActive(true);
        }
        else
        {

            continueButton.gameObject.SetActive(false);
        }

        // Opens with the menu sound, after the buttons are set.
        base.Show();


    }

	public void ReplayGame()
	{
		if (InGameUIInterfaceManager.Instance)
		{
            InGameUIInterfaceManager.Instance.ReplayGameHandler(false);
		}
	}

    public void GoToMainMenu()
	{
        if (InGameUIInterfaceManager.Instance)
        {
            InGameUIInterfaceManager.Instance.MainMenuHandler(false);
        }
	}
    public void ContinueGame()
    {
        if (InGameUIInterfaceManager.Instance)
        {
			InGameUIInterfaceManager.Instance.ContinueGameHandler();
        }
    }
}
