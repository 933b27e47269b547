/*
 * A scene button for a scene-select list. Awake marks it as buy or locked, with buy taking
 * precedence, and wires the click to ask the main UI manager to load sceneNumber.
 */
using UnityEngine;

using UnityEngine.UI;

public class SceneSelectUI : BaseGameUI
{
	#pragma warning disable
	public int actNumber;
	public int sceneNumber;
	public bool isLocked;
	
	public bool shouldBuy;

    public Image lockedImage;
    public Image buyImage;

    Button sceneButton;
	Text buttonLabel;
	
	protected override void Awake () 
	{
		base.Awake();
		sceneButton = GetComponent<Button>();
		buttonLabel = GetComponentInChildren<Text>();
		
		if (shouldBuy)
		{
            if (buyImage) { buyImage.gameObject.SetActive(true); }
			if (buttonLabel) { buttonLabel.text = "Buy"; }
		}
		else if (isLocked && lockedImage)
		{
			if (lockedImage) { lockedImage.gameObject.SetActive(true); }
			if (buttonLabel) { buttonLabel.text = "Locked"; }
		}
		
		if (sceneButton)
		{
			// Wired once in Awake; the click passes only sceneNumber, not actNumber.
			sceneButton.onClick.AddListener(SelectSpecificScene);
		}
	}

	public void SelectSpecificScene()
	{
		if (Singleton<MainUIInterfaceManager>.Instance)
		{
			Singleton<MainUIInterfaceManager>.Instance.LoadSpecificScene(sceneNumber);
		}
	}
}
