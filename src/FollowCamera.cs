using UnityEngine;



/// <summary>
/// Places the main camera each frame according to Mode. Arena modes orbit the follow target at
/// lookAngle and distance. Focus modes move toward a point set on the fighter.
/// </summary>
public class FollowCamera : MonoBehaviour
{
	public enum CameraFollowMode
	{
		None,
		Arena,
		Focus,
		FocusTransition,
		ArenaTransition
	}
	public enum ZoomType
	{
		None,
		ZoomInOut,
		OverheadWhenNotVisible
	}



	// Editor values
	public CameraController AnimationController;
	public CameraShake CameraShake;
	public CameraFollowMode Mode;
	public ZoomType zoomType;
	[Space(10)]
	[Range(1.0f, 15.0f)] public float distanceFromTarget = 7.0f;		// Note: Rely on this as a distance between Shuyan and camera during Arena Mode
	[Range(10 ,90f)] public float lookAngle = 65.0f;					// Arena
	public LayerMask layerMaskForOverheadCamera;
	[Space(10)]
	public float FocusHeight = 1.0f;									// Focus height 
	public Vector3 ArenaTargetOffset = Vector3.zero;					// The offset of the object that the arena camera will follow
	public Vector2 FocusTargetOffset = new Vector2(0.7f, 0.95f);		// The position that the camera needs to look at (Focus mode)
	
	// Internal
	internal float ResourceTransitionAddValue;
	/// <summary>
	/// The most extra distance added while running, in world units.
	/// </summary>
	internal float ShuyanRunDistanceAddValue	= 1.5f;

	/// <summary>
	/// Frame counter that makes zoom and overhead checks run only on every 21st arena update.
	/// </summary>
	int coolDown							= 0;
	int coolDownThreshold					= 20;

	// Cached references
	Transform CameraTransform;
	Transform FollowTarget;
	Transform FocusTarget;
	Transform FocusModeCameraPos;
	ArenaStageLength ArenaStageLengthScript;							// Updates related variables when camera detects its size


	Vector3 targetInitialPos;
	Vector3 targetMidPos;

	Vector3 targetVector;
	/// <summary>
	/// The camera offset direction before tilting. CalculateTargetVector rotates it about the X
	/// axis by the look angle.
	/// </summary>
	Vector3 baseVector						= -Vector3.forward;

	float lerpSpeed							= 2.5f;
	const float focusLerpSpeed				= 9.0f;

	float nearZ;
	float farZ;
	float offsetDistancePercent;

	float initialLookAngle;
	float currentLookAngle;
	float initialDistanceFromTarget;
	float overheadLookAngle					= 90.0f;
	float initialLerpSpeed;

	float waitTimer							= 0.5f;
	float RunAddValue_Distance;
	bool shouldMoveToMidPos					= true;
	bool shouldZoomWhileRunning				= true;
	bool SlowMotionZoomActive;

	GameObject SwipeTrail;


	void Awake()
	{
		CameraTransform						= GetComponent<Transform>();
		ArenaStageLengthScript				= FindObjectOfType<ArenaStageLength>();
		FollowTarget						= GameManager.Instance.Shuyan.transform;
		FocusTarget							= GameManager.Instance.Shuyan.transform;

		

		// Must run before initialDistanceFromTarget is stored. It reads distanceFromTarget while
		// still at its editor value.
		UpdateAndCalculatePositions();

		initialLerpSpeed					= lerpSpeed;
		initialDistanceFromTarget			= distanceFromTarget;

		if(GameManager.Instance && GameManager.Instance.Shuyan)
		{
			FocusModeCameraPos				= GameManager.Instance.Shuyan.FocusModeCameraPos;
		}
		if(FocusModeCameraPos == null)
		{
			// FocusModeCamera position isn't set. Just create one on the fly.
			Debug.LogWarning("FocusModeCamera position is not set in Shuyan");
			FocusModeCameraPos										= new GameObject("FocusModeCameraPos").transform;
			// Parented to the fighter with local coordinates, so the fallback point moves and
			// turns with them.
			FocusModeCameraPos.SetParent(FocusTarget, false);
			FocusModeCameraPos.localPosition						= new Vector3(1.35f, FocusHeight, -1.0f);					// The person's position when serving this as an exampel
			Vector3 TargetPositionForFocusModeCamera				= FocusTarget.position + FocusTarget.forward * FocusTargetOffset.x;
			TargetPositionForFocusModeCamera.y						+= FocusTargetOffset.y;
			Vector3 DirectionVector									= (TargetPositionForFocusModeCamera - FocusModeCameraPos.position).normalized;
			FocusModeCameraPos.rotation								= Quaternion.LookRotation(DirectionVector);
		}


		// Overrides the editor's Y offset. Focus always looks at 80% of FocusHeight.
		FocusTargetOffset.y				= FocusHeight * 0.8f;
	}
	void Start()
	{
		if(ArenaStageLengthScript)
		{
			// The arena length is shrunk by 1 at each end, so zoom is already at its limit 1 unit
			// before the walls.
			nearZ							= ArenaStageLengthScript.nearZValue + 1.0f;
			farZ							= ArenaStageLengthScript.farZValue - 1.0f;
			offsetDistancePercent			= ArenaStageLengthScript.offsetDistancePercent;
		}

		SwipeTrail							= FeedbackManager.Instance.CreateSwipeTrailEffect();
		if(SwipeTrail)														// Hidden until a swipe shows it
		{
			SwipeTrail.SetActive(false);
		}



		if(zoomType == ZoomType.OverheadWhenNotVisible)
		{
			if(Mode == CameraFollowMode.Arena || Mode == CameraFollowMode.ArenaTransition)
			{
				// Sets the starting look angle at once, so an obstacle between camera and fighter
				// is handled from the first frame.
				CameraOverhead();
			}
		}
	}



	public void ResourceTransitionCamera(bool Enable)
	{
		if(Enable)
		{
			ResourceTransitionAddValue			= -0.75f;		// Move closer than the default value
		}
		else
		{
			ResourceTransitionAddValue			= 0.0f;
		}
	}
	public void StartFocusTransition()
	{
		FocusTargetOffset.x						= FocusModeManager.Instance.DefaultTargetDistance * 0.5f;
		Mode									= CameraFollowMode.FocusTransition;

		// Switches right away because the arrival check below would otherwise wait for the camera
		// to reach its target.
		if(GameManager.Instance.Shuyan.isInSoftTransition() || GameManager.Instance.Shuyan.isInHardTransition())
		{
			// Short-cut for tutorial - allows switching to focus mode when in transition
			GameManager.Instance.SwitchToFocus(FocusModeManager.Instance.GetFocusEnemy(), false);
		}
	}
	public void ShowSwipeTrail(bool Active)
	{
		if(SwipeTrail)
		{
			SwipeTrail.SetActive(Active);
		}
	}
	void UpdateTrail()
	{
		if(Camera.main && Input.GetMouseButton(0) && SwipeTrail)
		{
			Vector3 WorldPosition						= Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(0.7f);
			SwipeTrail.transform.position				= WorldPosition;
		}
	}



	void Update()
	{
		UpdateTrail();

		// Handles transition from Arena mode to Focus mode
		if(Mode == CameraFollowMode.FocusTransition)
		{
			Vector3 TargetPosition					= Vector3.zero;
			Quaternion TargetRotation				= Quaternion.identity;

			GetFocusTargetPoint(ref TargetPosition, ref TargetRotation, true);
			

			// MoveTowards gives a constant speed of 9 units per second. Rotation uses an ease at
			// four times that rate.
			CameraTransform.position				= Vector3.MoveTowards(CameraTransform.position, TargetPosition, Time.deltaTime * focusLerpSpeed);
			CameraTransform.rotation				= Quaternion.Slerp(CameraTransform.rotation, TargetRotation, Time.deltaTime * focusLerpSpeed * 4);

			// Reached target
			if(Vector3.Distance(CameraTransform.position, TargetPosition) < 0.1f
			&& Quaternion.Angle(CameraTransform.rotation, TargetRotation) < 0.1f)
			{
				// Focus mode is a one way ticket until the player cancels the focus. The switch that
				// PrepareSwitchToFocus set up (FocusModeTriggered) is carried out on arrival.
				if(GameManager.Instance.FocusModeTriggered)
				{
					GameManager.Instance.SwitchToFocus(FocusModeManager.Instance.GetFocusEnemy(), false);
				}


				Mode								= CameraFollowMode.Focus;
			}
		}
		else if(Mode == CameraFollowMode.Focus)
		{
			FocusModeCamera();
		}
		else
		{
			// Zoom in when in slow mode
			if(Mode == CameraFollowMode.Arena && SlowMotionZoomActive)
			{
				// While slow-motion zoom is active, arena following moves from FixedUpdate to
				// Update. In slow motion, fixed steps come rarely and the camera would stutter.
				ArenaModeCamera(false);
			}
		}
	}
	void FixedUpdate()
	{
		if(Mode == CameraFollowMode.None)
		{
			return;
		}

		// Hard combo - camera handled from animation controller
		if(Mode == CameraFollowMode.Arena && !SlowMotionZoomActive)
		{
			ArenaModeCamera(false);
		}
		else if(Mode == CameraFollowMode.ArenaTransition)
		{
			ArenaModeCamera(true);
		}
	}
	public void SetCameraZoomAndAngle(float Distance)
	{
		distanceFromTarget							= Distance;

		lerpSpeed									= 10.0f;					// For smooth camera transition
		SlowMotionZoomActive						= true;
	}
	public void ResetCameraZoomAndAngle()
	{
		distanceFromTarget							= initialDistanceFromTarget;

		lerpSpeed									= initialLerpSpeed;
		SlowMotionZoomActive						= false;
	}
	void ArenaModeCamera(bool ArenaTransitionActive)
	{
		Vector3 currentPos							= CameraTransform.position;
		Vector3 newPos								= Vector3.zero;

		// If lookAngle has been changed in the editor, reinitialize calculation
		if(Mathf.Abs(initialLookAngle - lookAngle) > 0.02f)
		{
			UpdateAndCalculatePositions();
		}

		// Calculate look distance depending on shuyan's speed.
		// If the camera is already in a zoomed in state, Shuyan's
		// speed is going to be zero, so wait a bit before resetting the camera zoom.
		// Better use IF because of Lerp.
		if(Singleton<GameManager>.Instance.Shuyan.CurrentSpeed > 3.5f)
		{
			// Grows by 1 per second while running and shrinks five times as fast after 0.5 seconds
			// without running. It is clamped to between 0 and 1.5.
			RunAddValue_Distance					+= Time.deltaTime;
			waitTimer								= Time.timeSinceLevelLoad + 0.5f;
		}
		else if(waitTimer < Time.timeSinceLevelLoad)
		{
			RunAddValue_Distance					-= Time.deltaTime * 5.0f;
		}
		RunAddValue_Distance						= Mathf.Clamp(RunAddValue_Distance, 0.0f, ShuyanRunDistanceAddValue);

		if(zoomType == ZoomType.ZoomInOut && coolDown == 0 && !SlowMotionZoomActive)
		{
			CameraZoomInOut();
		}
		else if(zoomType == ZoomType.OverheadWhenNotVisible && coolDown == 0 && !ArenaTransitionActive)
		{
			CameraOverhead();
		}



		targetVector								= CalculateTargetVector(currentLookAngle);
		newPos										= FollowTarget.position + ArenaTargetOffset + targetVector * (distanceFromTarget + ResourceTransitionAddValue + RunAddValue_Distance);
		


		if(ArenaTransitionActive)
		{
			CameraTransform.LookAt(FollowTarget.position + ArenaTargetOffset);
		}
		else
		{
			// Interpolate rotation in every way to move camera to the up position
			float targetRotationX					= Mathf.LerpAngle(CameraTransform.eulerAngles.x,	currentLookAngle, 	lerpSpeed * Time.deltaTime);
			float targetRotationY					= Mathf.LerpAngle(CameraTransform.eulerAngles.y,	0.0f, 				lerpSpeed * Time.deltaTime);
			Vector3 targetEulerAngles				= new Vector3(targetRotationX, targetRotationY, 0.0f);
			CameraTransform.eulerAngles				= targetEulerAngles;
		}




		// Considers distance between current position and target position - moves fast when 2 postions are different (if not slow down needlessly)
		CameraTransform.position					= Vector3.Lerp(currentPos, newPos, (lerpSpeed + Vector3.Distance(currentPos, newPos)/4) * Time.deltaTime);



		if(ArenaTransitionActive)
		{
			if(Vector3.Distance(currentPos, newPos) < 0.1f
			|| Vector3.Angle(-CameraTransform.forward, targetVector) <= 10.0f)
			{
				Mode								= CameraFollowMode.Arena;
			}
		}



		// Cool down for zoom in/out adjustment
		coolDown++;
		if(coolDown > coolDownThreshold)
		{
			coolDown								= 0;
		}
	}
	Vector3 CalculateTargetVector(float angle)
	{
		float alpha									= angle * Mathf.Deg2Rad;
		float alphaSine								= Mathf.Sin(alpha);
		float alphaCosin							= Mathf.Cos(alpha);
		// Rotation about the X axis. For the base (0,0,-1) at 65° this gives (0, 0.906, -0.423):
		// above and behind the target.
		return new Vector3(
			baseVector.x,
			baseVector.y * alphaCosin - baseVector.z * alphaSine,
			baseVector.y * alphaSine + baseVector.z * alphaCosin
		);
	}
	void UpdateAndCalculatePositions()
	{
		initialLookAngle							= lookAngle;
		currentLookAngle							= lookAngle;

		targetVector								= CalculateTargetVector(currentLookAngle);
		targetInitialPos							= ArenaTargetOffset + targetVector * distanceFromTarget;

		// Calculate mid position
		Vector3 targetVectorForMidPos				= CalculateTargetVector((90.0f + currentLookAngle) * 0.5f);
		targetMidPos								= ArenaTargetOffset + targetVectorForMidPos * distanceFromTarget;
	}
	void FocusModeCamera()
	{
		Vector3 targetPosition						= Vector3.zero;
		Quaternion targetRotation					= Quaternion.identity;

		GetFocusTargetPoint(ref targetPosition, ref targetRotation, false);


		CameraTransform.position					= Vector3.Lerp(CameraTransform.position, targetPosition, Time.deltaTime * focusLerpSpeed);
		// The factor 9 is not scaled by deltaTime and Slerp clamps it to 1, so the rotation snaps
		// to the target each frame.
		CameraTransform.rotation					= Quaternion.Slerp(CameraTransform.rotation, targetRotation, focusLerpSpeed);
	}
	public void SetCameraPosition(Transform TargetPoint)
	{
		CameraTransform.position					= TargetPoint.position;
		CameraTransform.rotation					= TargetPoint.rotation;
	}
	public void ForceCameraToTargetPositionRotation()
	{
		Vector3 targetPosition						= Vector3.zero;
		Quaternion targetRotation					= Quaternion.identity;

		GetFocusTargetPoint(ref targetPosition, ref targetRotation, false);

		CameraTransform.position					= targetPosition;
		CameraTransform.rotation					= targetRotation;
	}
	void GetFocusTargetPoint(ref Vector3 targetPosition, ref Quaternion targetRotation, bool isInTransition)
	{
		// Position
		targetPosition								= FocusModeCameraPos.position;
		// An absolute world height, not relative to the fighter. The point's own Y is dropped.
		targetPosition.y							= FocusHeight;

		
		// Rotation - distance between Shuyan and enemy and the height of the focus mode key (basically the CameraFocusPoint of the enemy) influences the angle of the camera
		if(isInTransition)
		{
			Vector3 FocusModeTargetCenter			= FocusTarget.position;
			FocusModeTargetCenter					+= FocusTarget.forward * FocusTargetOffset.x;
			FocusModeTargetCenter.y					+= FocusTargetOffset.y;									// Target's height + offset 
			Vector3 TargetVector					= (FocusModeTargetCenter - CameraTransform.position).normalized;
			
			targetRotation							= Quaternion.LookRotation(TargetVector);
		}
		else
		{
			targetRotation							= Quaternion.LookRotation(FocusModeCameraPos.forward);
		}
	}
	void CameraZoomInOut()				// Needs to be zoomed out when the player is concentrating their attack (→ see the background and foreground)
	{
		// Normalize distance between nearZ and farZ to 0 - 1.
		// InverseLerp returns current position between.
		float distanceOffset						= Mathf.InverseLerp(nearZ, farZ, FollowTarget.position.z);


		// Closer to the back of the arena?
		float offsetValue							= initialDistanceFromTarget * offsetDistancePercent;
		// With initial distance 7 and percent 0.2, the distance runs from 5.6 at nearZ to 8.4 at
		// farZ.
		distanceFromTarget							= Mathf.Lerp(initialDistanceFromTarget - offsetValue, initialDistanceFromTarget + offsetValue, distanceOffset);
	}
	void CameraOverhead()				// When Shuyan goes above obstacles, the camera should over head
	{
		if(CameraTransform && Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.Shuyan != null && Singleton<GameManager>.Instance.Shuyan.ShuyanTransform != null)
		{
			RaycastHit hit;
			Vector3 worldTargetInitialPos			= targetInitialPos + Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position;
			Vector3 worldTargetMidPos				= targetMidPos + Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position;

			// First the normal camera spot is tested for obstacles, then the mid-angle spot. If
			// both are blocked the camera goes straight overhead. If only the first is blocked it
			// uses the mid angle.
			if(Physics.Linecast(worldTargetInitialPos, Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position, out hit, layerMaskForOverheadCamera))
			{
				// Block camera intersection
				shouldZoomWhileRunning				= false;


				if(Physics.Linecast(worldTargetMidPos, Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position, layerMaskForOverheadCamera))
				{
					currentLookAngle				= overheadLookAngle;
					lerpSpeed						= initialLerpSpeed * 2.0f;
					// Once overhead, the camera stays overhead and does not step back to mid
					// angle. That holds until the normal view is clear again.
					shouldMoveToMidPos				= false;
				}
				else if(shouldMoveToMidPos)
				{
					currentLookAngle				= (90.0f + initialLookAngle) * 0.5f;
					lerpSpeed						= initialLerpSpeed * 1.25f;
				}
			}
			else
			{
				currentLookAngle					= initialLookAngle;
				lerpSpeed							= initialLerpSpeed;
				
				shouldMoveToMidPos					= true;
				shouldZoomWhileRunning				= true;
			}
		}
	}
}
