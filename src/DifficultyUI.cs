/*
 * Difficulty picker that stores the chosen level. On continue, it hands the level to the main UI
 * manager and loads the pending scene for the current episode.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyUI : BaseGameUI 
{
	int difficulty;
	
	public Toggle EasyToggle;
	public Toggle NormalToggle;
	public Toggle HardToggle;
	public Button ContinueButton;
	
	protected override void Awake () 
	{
		base.Awake();
		// Easy is added first, so reselection after a lost selection lands on it.
		selectableUI.Add(EasyToggle);
		selectableUI.Add(NormalToggle);
		selectableUI.Add(HardToggle);
		selectableUI.Add(ContinueButton);
	}
	
	public void ChangeDifficulty (int newdifficulty) 
	{
		if (AudioManagerUI.Instance != null)
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);

		difficulty = newdifficulty;
	}
	
	public void SetDifficultyAndContinue() 
	{
		if(MainUIInterfaceManager.Instance)
		{
			MainUIInterfaceManager.Instance.SetDifficulty((int)difficulty);
			MainUIInterfaceManager.Instance.LoadSpecificScene(MainUIInterfaceManager.Instance.sceneToLoadName, Singleton<ShuyanSceneManager>.Instance.currentEpisodeNumber);
		}
		
		Hide();
		
	}
}
