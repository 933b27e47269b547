/*
 * Shows a popup with a message, an optional icon and up to two buttons whose actions are supplied
 * on each call. Every ShowPopUp overload passes null for what it omits and ends in the
 * five-argument version, where a null handler hides its button and a null icon hides the image.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;

public class PopUpUI : BaseGameUI
{	
	public Text popUpText;
	public Image popUpIcon;
	
	public Button yesButton;
	public Button noButton;
	public Text	popUpSubHeadingText;

	void Start ()
	{
		if (popUpText == null)
		{
		}
		
		if (popUpIcon == null)
		{
		}
		
		if (yesButton == null)
		{
		}
		
		if (noButton == null)
		{
		}
	}
	
	//===========================================================
	//Function | Popup
	//===========================================================
	public void ShowPopUp(string title, string popUpStr)
	{
		ShowPopUp(title, popUpStr, null, null, null);
	}
	
	public void ShowPopUp(string title, string popUpStr, UnityAction yesHandler)
	{
		ShowPopUp(title, popUpStr, null, yesHandler, null);
	}

	public void ShowPopUp(string title, string popUpStr, Sprite popUpIcon, UnityAction yesHandler)
	{
		ShowPopUp(title, popUpStr, popUpIcon, yesHandler, null);
	}

	public void ShowPopUp(string title, string popUpStr, UnityAction yesHandler, UnityAction noHandler)
	{
		ShowPopUp(title, popUpStr, null, yesHandler, noHandler);
	}
	
	public void ShowPopUp(string title, string popUpStr, Sprite newIcon, UnityAction yesHandler, UnityAction noHandler) 
	{
		// A null or empty title leaves the previous heading text in place. For English the first
		// letter is enlarged, so "Delete" becomes <size=35>D</size><size=30>elete</size>.
		if (!string.IsNullOrEmpty(title))
		{
			string firstChar = title[0].ToString();
			string remainingStr = title.Substring(1);
			if (Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.en)
			{
				string formattedTitle = "<size=35>" + firstChar + "</size>" + "<size=30>" + remainingStr + "</size>";
				popUpSubHeadingText.text = formattedTitle;
			}
			else
			{
				popUpSubHeadingText.text = title;
			}
		}

		popUpText.text = popUpStr;
		if (newIcon != null)
		{
			popUpIcon.sprite = newIcon;
			popUpIcon.gameObject.SetActive(true);
		}
		else
		{
			popUpIcon.sprite = null;
			popUpIcon.gameObject.SetActive(false);
		}
		
		if (yesHandler != null)
		{
			// Clearing first stops handlers from earlier popups firing again. ClosePopUp is added
			// after the handler, so the popup closes once the action has run.
			yesButton.onClick.RemoveAllListeners();
			yesButton.onClick.AddListener(yesHandler);
			yesButton.onClick.AddListener(this.ClosePopUp);
			yesButton.gameObject.SetActive(true);
		}
		else
		{
			yesButton.gameObject.SetActive(false);
		}

		if (noHandler != null)
		{
			noButton.onClick.RemoveAllListeners();
			noButton.onClick.AddListener(noHandler);
			noButton.onClick.AddListener(this.ClosePopUp);
			noButton.gameObject.SetActive(true);
		}
		else
		{
			noButton.gameObject.SetActive(false);
		}
		
		
		Show(true);
	}
	
	public void ClosePopUp()
	{
		// Clears the message before hiding; the next ShowPopUp resets the icon and buttons.
		popUpText.text = string.Empty;
		Hide();
	}
}
