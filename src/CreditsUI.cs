/*
 * Credits panel that auto-scrolls its ScrollRect downward starting one second after Show and
 * pauses while the user drags. It returns the text to its starting height on Hide or when
 * disabled. OnDrag sets a dragging flag, which Update clears after a second with no new drag
 * events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CreditsUI : BaseGameUI 
{

	public float scrollSpeed = .1f;
	public Text creditsText;
	public ScrollRect scrollRect;
	float scrollSpeedThreshold = 5.0f;
	RectTransform creditsRectTransform;
	float startPosY;
	bool dragging = false;
	float dragResetTimer = 0;
	float dragResetThreshold = 1.0f;
	bool updateScrolling = false;
	float waitTimer = 0;
	const float waitTimerThreshold = 1.0f;
    protected bool bPlaySound = false;

	protected override void Awake () 
	{
		base.Awake();
		if (scrollRect == null)
		{
			scrollRect = GetComponentInChildren<ScrollRect>();
		}
		if (creditsText)
		{
			creditsRectTransform = creditsText.rectTransform;
		}
	}
	// Use this for initialization
	void Start () 
	{
		if (creditsRectTransform)
		{
			startPosY = creditsRectTransform.localPosition.y;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		waitTimer += Time.deltaTime;
		// Show zeroes waitTimer, so scrolling starts only once one second has passed since
		// opening.
		if (updateScrolling && waitTimer > waitTimerThreshold)
		{
			if (!dragging)
			{
				if (scrollRect)
				{
					// Skipped while the ScrollRect's y velocity is at or above 5. At scrollSpeed
					// 0.1 the position falls from 1 (top) to 0 (bottom) in about 10 seconds.
					if (scrollRect.velocity.y < scrollSpeedThreshold)
					{
						scrollRect.verticalNormalizedPosition -= Time.deltaTime * scrollSpeed;
					}
				}
			}
			else
			{
				dragResetTimer += Time.deltaTime;
				// Auto-scroll resumes after more than a second without an OnDrag call.
				if (dragResetTimer > dragResetThreshold)
				{
					dragging = false;
				}
			}
		}
	}

	void OnDisable()
	{
		if (creditsRectTransform)
		{
			creditsRectTransform.localPosition = new Vector3(creditsRectTransform.localPosition.x,
			                                                 startPosY,
			                                                 creditsRectTransform.localPosition.z);
		}
	}

	public override void Show (bool playSound = true)
	{
		// Opens without the menu sound.
		base.Show(false);
		waitTimer = 0;
		updateScrolling = true;
	}
	
	public override void Hide ()
	{
        
		base.Hide();
		if (creditsRectTransform)
		{
			creditsRectTransform.localPosition = new Vector3(creditsRectTransform.localPosition.x,
			                                                 startPosY,
			                                                 creditsRectTransform.localPosition.z);
		}
		updateScrolling = false;
	}


	public void OnDrag(BaseEventData eventData)
	{
		dragging = true;
		dragResetTimer = 0;
	}
}
