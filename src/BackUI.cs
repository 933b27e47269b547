/*
 * Keeps a stack of back-button handlers: each press runs and removes the handler added most
 * recently, and hides the back UI once none remain. Start links the button to OnClick; Show and
 * Hide use the base class animation when an animator is set, otherwise they toggle the button's
 * own object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public class BackUI : BaseGameUI
{
    public Button backButton;

    private List<UnityAction> backButtonListenerList;

	protected override void Awake() 
	{
		base.Awake();

        backButtonListenerList = new List<UnityAction>();
	}

    // Use this for initialization
    void Start()
    {
        if(backButton != null)
        {
            backButton.onClick.AddListener(OnClick);
        }
    }

    public void AddListenerToBackButton (UnityAction newBackHandler)
    {
        if(backButton != null && newBackHandler != null) {
            backButtonListenerList.Add(newBackHandler);
        }
    }

    public void OnClick()
    {
        if(backButtonListenerList.Count > 0)
        {
            // Example: with three handlers, the one at index 2 runs and is removed; the UI hides
            // only after the index 0 handler runs.
            int CurrentIndex = backButtonListenerList.Count-1;
            backButtonListenerList[CurrentIndex].Invoke();
            backButtonListenerList.RemoveAt(CurrentIndex);

            //Remove current Back UI if it's not needed anymore
            if (backButtonListenerList.Count == 0 || CurrentIndex == 0) {
                Hide();
            }
        }
    }

    public override void Show(bool playSound = true)
	{
        if (animator) {
            base.Show(true);
        }
        else if (backButton) { 
            backButton.gameObject.SetActive (true);
        }
	}

    public override void Hide()
	{
        if (animator) {
            base.Hide();
        }
        else if (backButton) { 
            backButton.gameObject.SetActive (false);
        }
	}
}
