/*
 * Animates a swipe hint in screen space from the start object's on-screen position toward the end
 * object's. StartSwipeAnimation places the hint and fires the Animator start trigger, or starts
 * moving at once when there is no Animator; with an Animator, movement waits for a separate
 * StartSwipeMovement call. The coroutine eases toward the end point and fires the stop trigger on
 * arrival. In Focus mode without isVerticalSwipe, both points are pinned to the screen's vertical
 * centre.
 */
using System.Collections;
using UnityEngine;

public class TutorialSwipeUI : MonoBehaviour
{
	public GameObject swipeStartObj;
    public GameObject swipeEndObj;
    public float swipeSpeed;

    [Header("Focus mode only")]
    public bool isVerticalSwipe;
    
	private Animator animator;
	private IEnumerator swipeCoroutine;

    private int swipeStartTriggerID = Animator.StringToHash("SwipeStartTrigger");
    private int swipeStopTriggerID = Animator.StringToHash("SwipeStopTrigger");
    private Vector3 swipeStartPos;
    private Vector3 swipeEndPos;
    private Vector3 screenCenter;

	void Awake()
	{
		animator = GetComponent<Animator>();
        // Taken once in Awake: 1920x1080 gives (960, 540), which is also the start position when
        // no start object is set.
        screenCenter = new Vector3(Screen.width, Screen.height, 0) * 0.5f;
        swipeStartPos = screenCenter;

        if(swipeSpeed == 0)
        {
            swipeSpeed = 5;
        }
	}

	void Start()
	{
	}

	void OnDisable()
	{
        if (swipeCoroutine != null)
		{
			StopCoroutine(swipeCoroutine);
		}
	}

	void OnDestroy()
	{
        if (swipeCoroutine != null)
		{
			StopCoroutine(swipeCoroutine);
		}
	}

	public void StartSwipeAnimation()
	{
		StartSwipeAnimation(swipeStartObj, swipeEndObj);
	}

    public void StartSwipeAnimation(GameObject swipeStart, GameObject swipeEnd)
    {
        swipeStartObj = swipeStart;
        swipeEndObj = swipeEnd;

        if(swipeStartObj != null)
        {
            swipeStartPos = Camera.main.WorldToScreenPoint(swipeStartObj.transform.position);
        }
        
        
        if(GameManager.Instance.GameMode == GameManager.GameModes.Focus && !isVerticalSwipe)
        {
            swipeStartPos.y = screenCenter.y;
        }
        
        swipeStartPos.z = 0;
        transform.position = swipeStartPos;

        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (animator)
        {
            animator.SetTrigger(swipeStartTriggerID);
        }
        else
        {
            StartSwipeMovement();
        }
    }
    
    public void StartSwipeMovement()
    {
        // Stops a running swipe so two coroutines never move the hint at the same time.
        if (swipeCoroutine != null)
        {
            StopCoroutine(swipeCoroutine);
        }

        swipeCoroutine = SwipeCoroutine();
        StartCoroutine(swipeCoroutine);
    }
    
    IEnumerator SwipeCoroutine()
    {
        if (swipeStartObj == null || swipeEndObj == null)
        {
            yield break;
        }
     
        swipeEndPos = Camera.main.WorldToScreenPoint(swipeEndObj.transform.position);
        
        if (GameManager.Instance.GameMode == GameManager.GameModes.Focus && !isVerticalSwipe)
        {
            swipeEndPos.y = screenCenter.y;
        }
        
        swipeEndPos.z = 0;
        
        // Arrival means within 1.5% of screen height, 16.2 pixels at 1080. Unscaled time keeps the
        // ease running while paused, covering about 8% of the remaining distance per frame at 60
        // fps with speed 5.
        while (Vector3.Distance(transform.position, swipeEndPos) > Screen.height * 0.015f)
        {
            transform.position = Vector3.Lerp(transform.position, swipeEndPos, Time.unscaledDeltaTime * swipeSpeed);
            
            yield return null;
        }

        if(animator)
        {
            animator.SetTrigger(swipeStopTriggerID);
        }
    }
    
    public void RestartSwipe()
    {
        transform.position = swipeStartPos;
        StartSwipeAnimation();
    }
}
