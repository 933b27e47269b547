/*
 * Runs a mash challenge: the circle follows a body part on screen, and the player has 4 unscaled
 * seconds, extended while paused, to tap 15 times; success or failure goes to
 * FocusInterfaceManager once, because the deadline is zeroed. Meanwhile FixedUpdate plays the
 * technique animation forward after taps and backward otherwise.
 */
using UnityEngine;

public class FocusMultiTapCircleUIElement : MonoBehaviour {
	public RectTransform UIRectTransform;
	
	internal Transform BodyPartTransform;
	
	private float CircleDisappearTime;
	private float CircleDuration = 4.0f;
	
	private int RequiredTapCount = 15;
	private int CurrentTapCount;
	
	private int ForwardPlayCount;
	
	// Update is called once per frame
	void Update () 
	{
		if (GameManager.IsPaused) {
			if (CircleDisappearTime > 0) CircleDisappearTime += Time.unscaledDeltaTime; 
		} else {
			UpdatePosition();
		}
		
		if(CircleDisappearTime > 0 && CircleDisappearTime < Time.unscaledTime)
		{
			CircleDisappearTime = 0;
			FocusInterfaceManager.Instance.MultiTapCircleFail();
		}
	}
	
	void FixedUpdate()
	{
		// Each tap sets the counter to 6, giving six physics steps at 0.45 before it drops to zero
		// and the speed turns to -0.35.
		if(ForwardPlayCount <= 0) FocusInterfaceManager.Instance.SetTechniqueAnimationSpeed (-0.35f);
		else FocusInterfaceManager.Instance.SetTechniqueAnimationSpeed (0.45f);
		
		ForwardPlayCount --;
	}
	public void CicleClicked()
	{
		CurrentTapCount++;
		ForwardPlayCount = 6;
		if(CircleDisappearTime > 0 && CurrentTapCount >= RequiredTapCount)
		{
			CircleDisappearTime = 0;
			FocusInterfaceManager.Instance.MultiTapCircleSuccess();
		}
	}
	
	public void UpdatePosition()
	{
		if(BodyPartTransform)
		{
			Vector3 screenPosition = Camera.main.WorldToScreenPoint(BodyPartTransform.position);
			UIRectTransform.position = new Vector2(screenPosition.x, screenPosition.y);
		}
	}
	
	public void ShowMultiTapCircle(Transform BodyPart)
	{
		ForwardPlayCount = 5;
		CurrentTapCount = 0;
		CircleDisappearTime = Time.unscaledTime + CircleDuration;
		BodyPartTransform = BodyPart;
		UpdatePosition();
	}
}
