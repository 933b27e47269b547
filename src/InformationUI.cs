/*
 * Info panel: ShowInfoWindow sets the text, makes the window fully opaque, opens the panel and
 * restarts one coroutine. That coroutine waits, fades the canvas group to transparent and then
 * hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InformationUI : BaseGameUI 
{

	public Transform infoWindow;
	public Text infoText;
	IEnumerator hideInfoWindow;
	CanvasGroup infoCanvasGroup;

	protected override void Awake () 
	{	
		base.Awake();
		if (infoWindow)
		{
			infoCanvasGroup = infoWindow.GetComponent<CanvasGroup>();
		}
	}
	void Start()
	{
		hideInfoWindow = HideInfoWindow(0, 0);
	}
	
	public void ShowInfoWindow(string str = "Info text", float waitTime = 1.0f)
	{
		if (infoText)
		{
			infoText.text =str;
		}

		if (infoCanvasGroup)
		{
			infoCanvasGroup.alpha = 1.0f;
		}

		Show();

		// Stopping the previous fade gives a new message its full wait time.
		if (hideInfoWindow != null)
		{
			StopCoroutine(hideInfoWindow);
		}

		hideInfoWindow = HideInfoWindow(waitTime, 0);

		StartCoroutine(hideInfoWindow);

	}

	IEnumerator HideInfoWindow(float waitTime, float targetAlpha)
	{
		yield return new WaitForSeconds(waitTime);
		if (infoCanvasGroup)
		{
			while (Mathf.Abs(infoCanvasGroup.alpha - targetAlpha) > 0.1f)
			{
				// At 60 fps each frame keeps about 83% of the alpha, so it falls below 0.1 in
				// roughly 13 frames and then snaps to the target.
				infoCanvasGroup.alpha = Mathf.Lerp(infoCanvasGroup.alpha, targetAlpha, Time.deltaTime * 10.0f);
				yield return null;
			}
			infoCanvasGroup.alpha = targetAlpha;
		}
		Hide();
	}
}
