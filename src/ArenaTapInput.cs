/*
 * Turns arena pointer input into Shuyan's commands on ArenaInterfaceManager. OnPointerDown
 * raycasts once to classify the press as an attackable, an interactable or the floor, and stores
 * the result in TargetObject, TapPoint and tappedOnEnemy. While the press lasts, Update runs
 * ProcessTapHold, which may turn it into a swipe, a heavy attack or a drag-to-move. OnPointerUp
 * finishes whatever the press still holds: a light attack, an interaction or a queued move. A
 * right mouse button blocks instead, and while the component is enabled it sets AimBlockAngle to
 * 360, restoring the saved value on disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArenaTapInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public LayerMask floorLayer;

	private Transform shuyanTransform;

	private ShuyanCombatController shuyanCombatController;

	private LayerMask raycastLayerMask;

	private int EnemyLayer;

	private int DestructiblesLayer;

	private int InteractablesLayer;

	private float tapTimer;

	private float tapThreshold = 0.1f;

	private bool ScreenTaped;

	public float maxEnemyAttackDistance = 100f;

	private int originalBlockAngle;

	private bool StartMoveOnPointerUp;

	private Vector3 StartMovePoint;

	private float swipeTimer;

	private float swipeThreshold = 0.15f;

	/// <summary>
	/// Minimum swipe distance in pixels: on a 1080-pixel-high screen this is 1080 * 0.12 = 129.6.
	/// </summary>
	private float SwipeLength = (float)Screen.height * 0.12f;

	private Vector3 TapPoint;

	private bool tappedOnEnemy;

	private Interactable TargetObject;

	private Vector2 pressPosition;

	private Vector2 previousPressPosition;

	private Vector2 currentPointerPos;

	private Vector2 FirstSwipePosition;

	/// <summary>
	/// Time of the last tap; while it is 0 or below, the tap handlers skip the double-tap test.
	/// </summary>
	private float doubleTapTimer = -1f;

	private float doubleTapThreshold = 0.35f;

	private float doubleTapRange = (float)Screen.height * 0.2f;

	private void Awake()
	{
		EnemyLayer = LayerMask.NameToLayer("Enemies");
		DestructiblesLayer = LayerMask.NameToLayer("Destructibles");
		InteractablesLayer = LayerMask.NameToLayer("Interactables");
		// The press raycasts use this combined mask, while the drag raycast in ProcessTapHold uses
		// floorLayer alone.
		raycastLayerMask = (1 << EnemyLayer) | (1 << DestructiblesLayer) | (1 << InteractablesLayer) | floorLayer;
	}

	private void Start()
	{
		shuyanTransform = Singleton<GameManager>.Instance.Shuyan.ShuyanTransform;
		shuyanCombatController = Singleton<GameManager>.Instance.Shuyan.CombatController;
		// Saved so OnDisable can restore it; Start sets 360 itself because on first enable
		// OnEnable runs before the controller has been fetched.
		originalBlockAngle = shuyanCombatController.AimBlockAngle;
		shuyanCombatController.AimBlockAngle = 360;
	}

	private void Update()
	{
		if (ScreenTaped)
		{
			ProcessTapHold();
		}
	}

	private void OnEnable()
	{
		if (shuyanCombatController)
		{
			shuyanCombatController.AimBlockAngle = 360;
		}
		Singleton<ArenaInterfaceManager>.Instance.SetInputType(ArenaInputManager.InputTypes.TapInput);
	}

	private void OnDisable()
	{
		if (shuyanCombatController)
		{
			shuyanCombatController.AimBlockAngle = originalBlockAngle;
		}
	}

	private void ProcessTapHold()
	{
		// Unscaled time keeps the tap and swipe windows in real seconds whatever the time scale.
		tapTimer += Time.unscaledDeltaTime;
		swipeTimer += Time.unscaledDeltaTime;
		// A move beyond SwipeLength within 0.15 s counts as a swipe and cancels any move queued
		// for release.
		if (Vector2.Distance(pressPosition, currentPointerPos) > SwipeLength && swipeTimer < swipeThreshold)
		{
			SuccessfulSwipe();
			StartMoveOnPointerUp = false;
		}
		else if (tapTimer > tapThreshold && tappedOnEnemy && TargetObject is Attackable)
		{
			// Holding on an enemy past 0.1 s becomes a heavy attack; clearing ScreenTaped stops
			// further hold processing and keeps OnPointerUp from also sending a light attack.
			ScreenTaped = false;
			Singleton<ArenaInterfaceManager>.Instance.HeavyAttackClicked((Attackable)TargetObject);
			StartMoveOnPointerUp = false;
		}
		else
		{
			if (tappedOnEnemy)
			{
				return;
			}
			RaycastHit hitInfo = default(RaycastHit);
			// Otherwise the pointer drags a move target that only floor hits can set, and targets
			// within 0.5 units of Shuyan are ignored.
			if (Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(currentPointerPos.x, currentPointerPos.y, 0f)), out hitInfo, 1000f, floorLayer))
			{
				TapPoint = hitInfo.point;
				TapPoint.y = 0f;
				if (Vector3.Distance(shuyanTransform.position, TapPoint) > 0.5f)
				{
					// Past the swipe window the press is a drag, so the release move is dropped
					// and the ground marker shows only every eighth frame.
					if (swipeTimer > swipeThreshold)
					{
						StartMoveOnPointerUp = false;
						if (Time.frameCount % 8 == 0)
						{
							Singleton<FeedbackManager>.Instance.ShowTappedOnGroundEffect(hitInfo.point);
						}
					}
					StartMovePoint = TapPoint;
					Singleton<ArenaInterfaceManager>.Instance.SetMoveToTarget(TapPoint, true);
				}
			}
		}
	}

	public void ShuyanBlockDown()
	{
		Singleton<ArenaInterfaceManager>.Instance.BlockButtonDown();
	}

	public void ShuyanBlockUp()
	{
		Singleton<ArenaInterfaceManager>.Instance.BlockButtonUp();
	}

	private void SuccessfulSwipe()
	{
		ScreenTaped = false;
		tappedOnEnemy = false;
		doubleTapTimer = 0f;
		swipeTimer = 0f;
		// swipeTimer stays 0 because ScreenTaped is cleared, which tells OnDrag and OnPointerUp to
		// keep aiming the throw angle from this swipe's start; zeroing doubleTapTimer keeps the
		// next press from counting as a double tap.
		FirstSwipePosition = pressPosition;
		float greetAngle = GetGreetAngle(pressPosition, currentPointerPos);
		Singleton<ArenaInterfaceManager>.Instance.SetThrowAngle(greetAngle);
		Singleton<ArenaInterfaceManager>.Instance.GreetClicked(greetAngle);
	}

	private float GetLookingAngle(Vector3 lookPoint)
	{
		// Angle on the ground plane measured from +z toward +x: a point straight along +z gives
		// atan2 90 and returns 0, and one along +x gives atan2 0 and returns 90.
		Vector3 direction = lookPoint - shuyanTransform.position;
		float angle = Mathf.Atan2(direction.z, direction.x) * Mathf.Rad2Deg;
		return 90f - angle;
	}

	private float GetGreetAngle(Vector2 FirstPosition, Vector2 TargetPosition)
	{
		// Same convention in screen space: an upward swipe (0, 1) returns 0, a rightward one (1,
		// 0) returns 90 and a leftward one returns 90 - 180 = -90.
		Vector2 direction = TargetPosition - FirstPosition;
		float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		return 90f - angle;
	}

	private void SuccessfulDoubleTap(Vector3 lookPoint)
	{
		Singleton<ArenaInterfaceManager>.Instance.CombatRollClicked(GetLookingAngle(TapPoint));
	}

	private bool IsDoubleTap(Vector2 eventDataPressPos)
	{
		// Example: two presses 100 pixels and 0.2 s apart on a 1080-pixel-high screen pass both
		// checks, since 100 < 216 and 0.2 < 0.35.
		if (Vector2.Distance(previousPressPosition, eventDataPressPos) < doubleTapRange && Mathf.Abs(doubleTapTimer - Time.timeSinceLevelLoad) < doubleTapThreshold)
		{
			return true;
		}
		return false;
	}

	private bool IsAttackable(GameObject Object)
	{
		if (Object)
		{
			Attackable attackable = Object.GetComponent<Attackable>();
			if (attackable)
			{
				return attackable.AllowShuyanAttack;
			}
		}
		return false;
	}

	private void DoRaycast(Vector2 eventDataPressPos)
	{
		TargetObject = null;
		RaycastHit hitInfo = default(RaycastHit);
		if (!Camera.main || !Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(eventDataPressPos.x, eventDataPressPos.y, 0f)), out hitInfo, 1000f, raycastLayerMask))
		{
			return;
		}
		// Order matters: attackables win over interactables, and a hit on anything else snaps to a
		// nearby enemy if ArenaInterfaceManager reports one, before falling back to a floor tap.
		if (hitInfo.transform && (hitInfo.transform.gameObject.layer == EnemyLayer || IsAttackable(hitInfo.transform.gameObject)))
		{
			TappedOnAttackable(hitInfo.transform, hitInfo.point, eventDataPressPos);
		}
		else if (hitInfo.transform && hitInfo.transform.gameObject.layer == InteractablesLayer)
		{
			TappedOnInteractable(hitInfo.transform, hitInfo.point, eventDataPressPos);
		}
		else
		{
			Transform nearEnemy = Singleton<ArenaInterfaceManager>.Instance.CheckEnemyNearTap(hitInfo.point);
			if (nearEnemy)
			{
				TappedOnAttackable(nearEnemy, hitInfo.point, eventDataPressPos);
			}
			else
			{
				TappedOnFloor(hitInfo.point, eventDataPressPos);
			}
		}
	}

	private void TappedOnAttackable(Transform TappedObject, Vector3 TapPosition, Vector2 eventDataPressPos)
	{
		bool isDoubleTap = false;
		if (doubleTapTimer > 0f)
		{
			isDoubleTap = IsDoubleTap(eventDataPressPos);
		}
		doubleTapTimer = Time.timeSinceLevelLoad;
		TargetObject = TappedObject.GetComponent<Attackable>();
		float tapDistance = Vector3.Distance(shuyanTransform.position, TapPoint);
		if (isDoubleTap && tapDistance > 2.5f)
		{
			SuccessfulDoubleTap(TapPoint);
		}
		else if (TargetObject is EnemyCombatController)
		{
			EnemyCombatController enemyCombatController = (EnemyCombatController)TargetObject;
			float enemyDistance = Vector3.Distance(shuyanTransform.position, enemyCombatController.transform.position);
			if (enemyCombatController.isKnockedDown() || enemyCombatController.isDead() || enemyDistance > maxEnemyAttackDistance)
			{
				// Zeroing the timer keeps TappedOnFloor from rolling for a close double tap or an
				// out-of-range enemy; otherwise TappedOnFloor compares against the time just
				// stored, so only the press distance decides.
				if ((isDoubleTap && tapDistance < 2.5f) || enemyDistance > maxEnemyAttackDistance)
				{
					doubleTapTimer = 0f;
				}
				TappedOnFloor(TapPosition, eventDataPressPos);
			}
			else
			{
				// Locks onto the enemy's ground position; a release then sends a light attack and
				// a long hold sends a heavy one.
				TapPoint = TappedObject.position;
				TapPoint.y = 0f;
				tappedOnEnemy = true;
			}
		}
		else
		{
			TapPoint = TappedObject.position;
			TapPoint.y = 0f;
			tappedOnEnemy = true;
		}
	}

	private void TappedOnInteractable(Transform TappedObject, Vector3 TapPosition, Vector2 eventDataPressPos)
	{
		TapPoint = TappedObject.position;
		tappedOnEnemy = false;
		TapPoint.y = 0f;
		TargetObject = TappedObject.GetComponent<Interactable>();
	}

	private Vector3 DoRaycastAndGetThePoint(Vector2 eventDataPressPos)
	{
		Vector3 result = Vector3.zero;
		RaycastHit hitInfo = default(RaycastHit);
		if (Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(eventDataPressPos.x, eventDataPressPos.y, 0f)), out hitInfo, 1000f, raycastLayerMask))
		{
			result = hitInfo.point;
			result.y = 0f;
		}
		return result;
	}

	private void TappedOnFloor(Vector3 TapPosition, Vector2 eventDataPressPos)
	{
		tappedOnEnemy = false;
		TapPoint = TapPosition;
		TapPoint.y = 0f;
		bool isDoubleTap = false;
		if (doubleTapTimer > 0f)
		{
			isDoubleTap = IsDoubleTap(eventDataPressPos);
		}
		doubleTapTimer = Time.timeSinceLevelLoad;
		if (isDoubleTap)
		{
			SuccessfulDoubleTap(TapPoint);
		}
		else if (Vector3.Distance(shuyanTransform.position, TapPoint) > 1.2f)
		{
			// A tap more than 1.2 units from Shuyan queues a move for release and turns the throw
			// angle toward it; closer floor taps queue nothing.
			StartMoveOnPointerUp = true;
			StartMovePoint = TapPoint;
			Singleton<ArenaInterfaceManager>.Instance.SetThrowAngle(GetLookingAngle(StartMovePoint));
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Right mouse button: face the clicked point unless focus mode is on or the current camera
		// has no FollowCamera, then block; ScreenTaped is not set, so no tap logic follows.
		if (Input.GetMouseButton(1))
		{
			Vector3 lookPoint = DoRaycastAndGetThePoint(eventData.position);
			if (!Singleton<GameManager>.Instance.FocusModeTriggered && Camera.current != null && Camera.current.GetComponent<FollowCamera>() != null)
			{
				Singleton<ArenaInterfaceManager>.Instance.SetRotation(GetLookingAngle(lookPoint), false);
			}
			ShuyanBlockDown();
			return;
		}
		tapTimer = 0f;
		swipeTimer = 0f;
		// The old press position is saved before being replaced so IsDoubleTap can compare the two
		// presses.
		previousPressPosition = pressPosition;
		pressPosition = eventData.pressPosition;
		currentPointerPos = pressPosition;
		DoRaycast(eventData.pressPosition);
		ScreenTaped = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (Input.GetMouseButtonUp(1))
		{
			ShuyanBlockUp();
		}
		if (ScreenTaped && TargetObject)
		{
			if (TargetObject is Attackable)
			{
				if (tappedOnEnemy)
				{
					Singleton<ArenaInterfaceManager>.Instance.LightAttackClicked((Attackable)TargetObject);
				}
			}
			else if (!tappedOnEnemy)
			{
				Singleton<ArenaInterfaceManager>.Instance.InteractWithTargetObject(TargetObject);
			}
		}
		if (StartMoveOnPointerUp && ScreenTaped)
		{
			Singleton<ArenaInterfaceManager>.Instance.SetMoveToTarget(StartMovePoint, false);
			Singleton<FeedbackManager>.Instance.ShowTappedOnGroundEffect(StartMovePoint);
			StartMoveOnPointerUp = false;
		}
		// swipeTimer is still 0 after a swipe, so the final pointer position sets the throw angle.
		if (swipeTimer == 0f)
		{
			Singleton<ArenaInterfaceManager>.Instance.SetThrowAngle(GetGreetAngle(FirstSwipePosition, currentPointerPos));
		}
		ScreenTaped = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		currentPointerPos = eventData.position;
		if (swipeTimer == 0f)
		{
			Singleton<ArenaInterfaceManager>.Instance.SetThrowAngle(GetGreetAngle(FirstSwipePosition, currentPointerPos));
		}
	}
}
