/*
 * Shows a single tap circle over a body part and reports TapCircleFail once if Duration unscaled
 * seconds pass first; pause time is added to the deadline, and the circle stops following while
 * paused.
 */
using UnityEngine;

public class FocusTapCircleUIElement : MonoBehaviour {
	public RectTransform UIRectTransform;
	
	internal Transform BodyPartTransform;
	
	private float CircleDisappearTime;
	private float CircleDuration = 1.3f;
	
	// Update is called once per frame
	void Update () 
	{
		if (GameManager.IsPaused) {
			if (CircleDisappearTime > 0)
				CircleDisappearTime += Time.unscaledDeltaTime; 
		} else {
			UpdatePosition();
		}
		
		// Zero marks the deadline disarmed, so the failure is reported only once.
		if(CircleDisappearTime > 0 && CircleDisappearTime < Time.unscaledTime)
		{
			CircleDisappearTime = 0;
			FocusInterfaceManager.Instance.TapCircleFail();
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
	
	public void ShowTapCircle(Transform BodyPart, float Duration)
	{
		BodyPartTransform = BodyPart;
		CircleDuration = Duration;
		CircleDisappearTime = Time.unscaledTime + CircleDuration;
		UpdatePosition();
	}
}
