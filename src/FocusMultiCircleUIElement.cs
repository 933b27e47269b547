/*
 * Runs a quick multi-tap challenge: ShowMultiCircle converts two world points to screen space,
 * starts a 2.5 s deadline and reveals the first circle near the first point. Each tap, and each
 * 0.25 s without one, reveals the next circle; reaching RequiredTapCount reports success to
 * FocusInterfaceManager, and the deadline passing reports failure. All timers are absolute
 * unscaled-time deadlines, pushed forward while the game is paused, and zero means disarmed.
 */
using UnityEngine;

public class FocusMultiCircleUIElement : MonoBehaviour
{
	public RectTransform[] multiCircleObjs;
	
	internal Vector3 CenterPosition;
	internal Vector3 RefPosition;
	public int RequiredTapCount = 4;
	
	private float totalDurationTimer;
	private float totalDurationThreshold = 2.5f; //Give 2.5 seconds for the player to tap 4 times (need to be at least 0.6 seconds to tap 4 times at 6.6 taps per seconds)
	private float circleDurationTimer = -1;
	private float circleDurationThreshold = 0.25f;
	
	private int currentTapCount;
	private int circleIndex;
	
	void Update()
	{
		if (GameManager.IsPaused) {
			// Adding each paused frame's duration to the deadlines keeps a pause from using up the
			// player's time.
			if (totalDurationTimer > 0) totalDurationTimer += Time.unscaledDeltaTime;
			if (circleDurationTimer > 0) circleDurationTimer += Time.unscaledDeltaTime;
		}
		
		if(totalDurationTimer > 0 && totalDurationTimer < Time.unscaledTime)
		{//The player didn't tap fast enough to achieve the objective
			totalDurationTimer = 0;
			FocusInterfaceManager.Instance.MultiCircleFail();
		}
		
		if(circleDurationTimer > 0 && circleDurationTimer < Time.unscaledTime)
		{//Allow next circle to be displayed
			UpdateDisplay();
		}
	}
	
	public void ShowMultiCircle(Transform point1, Transform point2, int TapCount)
	{
		RequiredTapCount = TapCount;
		circleDurationTimer = -1;
		currentTapCount = 0;
		circleIndex = 0;
		totalDurationTimer = Time.unscaledTime + totalDurationThreshold;
		
		CenterPosition = Camera.main.WorldToScreenPoint(point1.position);
		RefPosition = Camera.main.WorldToScreenPoint(point2.position);
		
		UpdateDisplay();
	}
	
	public void MultiCircleClicked()
	{
		currentTapCount++;
		if(currentTapCount >= RequiredTapCount)
		{//The player has successfully tapped enough times!
			totalDurationTimer = 0;
			FocusInterfaceManager.Instance.MultiCircleSuccess();
		}
		else
		{//Update display
			UpdateDisplay();
		}
	}
	
	private void UpdateDisplay()
	{
		// Zero positions, set by ResetValues, stop any reveal; multiCircleObjs needs at least
		// RequiredTapCount entries. Example: points 300 px apart place a circle within ±60 px
		// horizontally and from 70 px below to 100 px above the first point.
		if(CenterPosition != Vector3.zero && RefPosition != Vector3.zero && circleIndex < RequiredTapCount)
		{
			float totalDist = Vector3.Distance(CenterPosition, RefPosition);
			float widthDist = totalDist/5;
			float heightDist = totalDist/3;
			Vector3 middlepoint = new Vector3(Random.Range(CenterPosition.x-widthDist, CenterPosition.x + widthDist), 
			                                  Random.Range(CenterPosition.y - heightDist*0.7f, CenterPosition.y + heightDist),0);
			// A circle already showing is left in place, but the index still advances.
			if(multiCircleObjs[circleIndex] && !multiCircleObjs[circleIndex].gameObject.activeSelf)
			{
				multiCircleObjs[circleIndex].position = new Vector3(middlepoint.x, middlepoint.y, multiCircleObjs[circleIndex].position.z);
				multiCircleObjs[circleIndex].gameObject.SetActive(true);
			}
			circleIndex++;
			circleDurationTimer = Time.unscaledTime + circleDurationThreshold;
		}
	}
	
	public void ResetValues()
	{
		CenterPosition = Vector3.zero;
		RefPosition = Vector3.zero;
		for(int i = 0; i < multiCircleObjs.Length; i++)
		{
			if(multiCircleObjs[i])
			{
				multiCircleObjs[i].gameObject.SetActive(false);
			}
		}
	}
}
