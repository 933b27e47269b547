/*
 * Keeps a circle over a world transform and starts tracking once the circle has been pressed for
 * more than 0.1 unscaled seconds; StartTracking then clears the 1 s deadline that ShowCircle set.
 * TrackingCircleExit cancels a press in progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusTrackingUIElement : MonoBehaviour {
	public RectTransform UIRectTransform;
	public Image TrackingImage;
	
	internal Transform TrackingTransform;
	
	private float CircleClickedTime;
	private float TrackingEndTime;
	private float CircleClickTreshold = 0.1f;
	
	private float TrackingDuration = 1f;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdatePosition();
		// After the deadline passes, while it is still set, this branch skips the press check, so
		// a late press never starts tracking.
		if(TrackingEndTime > 0 && TrackingEndTime < Time.unscaledTime)
		{//The focus has faded without being clicked
		}
		else if(CircleClickedTime > 0 && CircleClickedTime + CircleClickTreshold < Time.unscaledTime)
		{//The focus has been clicked long enough
			CircleClickedTime = 0;
			StartTracking();
		}
	}
	
	public void UpdatePosition()
	{
		if(TrackingTransform)
		{
			Vector3 screenPosition = Camera.main.WorldToScreenPoint(TrackingTransform.position);
			UIRectTransform.position = new Vector2(screenPosition.x, screenPosition.y);
		}
	}

	public void ShowCircle(bool UseBulletTime)
	{
		CircleClickedTime = 0;
		TrackingEndTime = Time.unscaledTime + TrackingDuration;
	}
	
	public void TrackingCircleClicked()
	{
		CircleClickedTime = Time.unscaledTime;
	}
	
	public void TrackingCircleExit()
	{
		CircleClickedTime = 0;
	}
	
	private void StartTracking()
	{
		TrackingEndTime = 0;
	}
}
