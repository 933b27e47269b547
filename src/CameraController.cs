/*
 * Drives a camera Animator by writing parameters whose names are hashed once into integer IDs.
 * Most shots are chosen by setting a number parameter and then firing the matching trigger. A
 * single stored coroutine blends the idle float toward -1, 0 or 1, and every new blend stops the
 * previous one first. Awake must run before any other call, because it caches the Animator and
 * seeds the coroutine handle.
 */
using UnityEngine;
using System.Collections;



#pragma warning disable 0108	// Disable "New keyword hides parent class" warning

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Taken in Awake from this GameObject; only VictoryAnimation checks it for null before use.
	/// </summary>
	Animator CameraAnimator;

	
	// Cached IDs used here
	int TechniqueNoId						= Animator.StringToHash("TechniqueNo");				// (int)
	int SofTechId							= Animator.StringToHash("SofTech");					// (trigger)
	int SoftTechFinisherId					= Animator.StringToHash("SoftTechFinisher");		// (trigger)
	int SoftTechInterruptId					= Animator.StringToHash("SoftTechInterrupt");		// (trigger)
	int IdleBlendNoId						= Animator.StringToHash("IdleBlendNo");				// (float)
	int ArenaStartTriggerId					= Animator.StringToHash("ArenaStartTrigger");		// (trigger)
	int ArenaStartNoId						= Animator.StringToHash("ArenaStartNo");			// (int)
	int ArenaEndTriggerId					= Animator.StringToHash("ArenaEndTrigger");			// (trigger)
	int ArenaEndNoId						= Animator.StringToHash("ArenaEndNo");				// (int)
	int FocusStartTriggerId					= Animator.StringToHash("FocusStartTrigger");		// (trigger)
	int FocusStartNoId						= Animator.StringToHash("FocusStartNo");			// (int)
	int FocusEndTriggerId					= Animator.StringToHash("FocusEndTrigger");			// (trigger)
	int FocusEndNoId						= Animator.StringToHash("FocusEndNo");				// (int)
	int MidFocusTriggerId					= Animator.StringToHash("MidFocusTrigger");			// (trigger)
	int MidFocusNoId						= Animator.StringToHash("MidFocusNo");				// (int)
	int MidFocusEndId						= Animator.StringToHash("MidFocusEnd");				// (bool)
	int VictoryTriggerId					= Animator.StringToHash("VictoryTrigger");			// (trigger)
	int TechniqueAnimationSpeedId			= Animator.StringToHash("TechniqueAnimationSpeed");	// (float)
	int AllowReturnIdleId					= Animator.StringToHash("AllowReturnIdle");			// (bool)
	// Hard combo only
	int HardComboFinisherTriggerId			= Animator.StringToHash("HardComboFinisherTrigger");	// (trigger)
	int HardComboNoId						= Animator.StringToHash("HardComboNo");				// (int)


	/// <summary>
	/// Seeded in Awake, so the first StopCoroutine in MoveCameraLeft, MoveCameraRight or
	/// ResetCamera always has a handle to stop.
	/// </summary>
	IEnumerator IdleBlendCoroutine;


	void Awake()
	{
		CameraAnimator						= gameObject.GetComponent<Animator>();
		IdleBlendCoroutine					= IdleBlend(0);
	}


	public void MoveCameraLeft()
	{
		StopCoroutine(IdleBlendCoroutine);
		IdleBlendCoroutine					= IdleBlend(-1);
		StartCoroutine(IdleBlendCoroutine);
	}
	public void MoveCameraRight()
	{
		StopCoroutine(IdleBlendCoroutine);
		IdleBlendCoroutine					= IdleBlend(1);
		StartCoroutine(IdleBlendCoroutine);
	}
	/// <summary>
	/// Eases toward the target with factor deltaTime * 6, for example 0.1 at 60 fps: 0 to 1 goes
	/// 0.1, 0.19, 0.27 and so on. It stops within 0.01 of the target or after 1.1 seconds,
	/// whichever comes first.
	/// </summary>
	IEnumerator IdleBlend(int TargetValue)
	{
		float CurrentValue					= CameraAnimator.GetFloat(IdleBlendNoId);
		float TimeDuration					= Time.timeSinceLevelLoad + 1.1f;

		// Transition camera to target value
		while(Mathf.Abs(CurrentValue - TargetValue) > 0.01f && TimeDuration > Time.timeSinceLevelLoad)
		{
			CurrentValue					= Mathf.Lerp(CurrentValue, TargetValue, Time.deltaTime * 6.0f);
			CameraAnimator.SetFloat(IdleBlendNoId, CurrentValue);
			
			yield return null;
		}

		// Snaps to the exact value, since the loop can end up to 0.01 short or on timeout.
		CameraAnimator.SetFloat(IdleBlendNoId, TargetValue);

		// Wait before resetting camera
		if(TargetValue != 0)
		{
			// For a sideways target, holds until the 1.1 second window ends and then blends back
			// to 0; a blend to 0 ends here with no further reset.
			while(TimeDuration > Time.timeSinceLevelLoad)
			{
				yield return null;
			}

			ResetCamera();
		}
	}
	public void ResetCamera()
	{
		StopCoroutine(IdleBlendCoroutine);
		IdleBlendCoroutine						= IdleBlend(0);
		StartCoroutine(IdleBlendCoroutine);

		// Resetting also ends any mid-fight focus shot, so ResetCamera and
		// DisableMidFightFocusCamera both set this bool.
		CameraAnimator.SetBool(MidFocusEndId, true);
	}
	public void DisableMidFightFocusCamera()
	{
		CameraAnimator.SetBool(MidFocusEndId, true);
	}



	public void StartTechniqueCamera(int TechNo)
	{
		// Blends the idle back to centre and ends mid-focus before the technique shot is
		// triggered.
		ResetCamera();
		CameraAnimator.SetInteger(TechniqueNoId, TechNo);
		CameraAnimator.SetTrigger(SofTechId);
	}
	public void SetTechniqueAnimationSpeed(float AnimationSpeed)
	{
		CameraAnimator.SetFloat(TechniqueAnimationSpeedId, AnimationSpeed);
	}
	public void SetAllowReturnIdle(bool Value)
	{
		CameraAnimator.SetBool(AllowReturnIdleId, Value);
	}
	public void StartTechFinisherCamera()
	{
		CameraAnimator.SetTrigger(SoftTechFinisherId);
	}
	public void TechInterruptCamera()
	{
		CameraAnimator.SetTrigger(SoftTechInterruptId);
	}
	public void ArenaStartCamera(int AnimNo = -1)
	{
		if(AnimNo < 0)
		{
			// The integer Random.Range excludes its upper bound, so this picks 1, 2 or 3.
			AnimNo = Random.Range(1, 4); // 3 types available so far
		}

		CameraAnimator.SetInteger(ArenaStartNoId, AnimNo);
		CameraAnimator.SetTrigger(ArenaStartTriggerId);
	}
	public void ArenaEndCamera(int AnimNo = 0)
	{
		CameraAnimator.SetInteger(ArenaEndNoId, AnimNo);
		CameraAnimator.SetTrigger(ArenaEndTriggerId);
	}
	public void FocusStartCamera(int AnimNo = -1)
	{
		if(AnimNo < 0)
		{
			AnimNo = Random.Range(1, 4); // 3 types available so far
		}

		CameraAnimator.SetInteger(FocusStartNoId, AnimNo);
		CameraAnimator.SetTrigger(FocusStartTriggerId);
	}
	public void FocusEndCamera(int AnimNo = 0)
	{
		CameraAnimator.SetInteger(FocusEndNoId, AnimNo);
		CameraAnimator.SetTrigger(FocusEndTriggerId);
	}
	public void MidFocusCamera(int AnimNo = 1)
	{
		// Cleared here so the mid-focus shot holds until ResetCamera or DisableMidFightFocusCamera
		// sets it again.
		CameraAnimator.SetBool(MidFocusEndId, false);
		CameraAnimator.SetInteger(MidFocusNoId, AnimNo);
		CameraAnimator.SetTrigger(MidFocusTriggerId);
	}
	
	
	// Hard combo only
	public void StartHardComboFinisher(int FinisherNo)
	{
		// Blocks the return to idle until SetAllowReturnIdle(true) is called.
		CameraAnimator.SetBool(AllowReturnIdleId, false);
		CameraAnimator.SetInteger(HardComboNoId, FinisherNo);
		CameraAnimator.SetTrigger(HardComboFinisherTriggerId);
	}



	public void VictoryAnimation()
	{
		// Unity's null check; without an Animator the victory screen is shown at once through
		// ShowVictoryUI.
		if(CameraAnimator)
		{
			CameraAnimator.SetTrigger(VictoryTriggerId);
		}
		else
		{
			// Device is probably too slow
			ShowVictoryUI();
		}
	}
	public void ShowVictoryUI()
	{
		// Does nothing when no LevelObjectivesManager instance exists.
		if(LevelObjectivesManager.Instance)
		{
			LevelObjectivesManager.Instance.ShowVictoryScreen(true);
		}
	}
}
