/*
 * Turns player input into actions for Shuyan's combat controller. Each entry point first checks
 * ControlEnabled and, for most actions, a per-action flag, then forwards to
 * GameManager.Instance.Shuyan.CombatController. Before several of these actions it reports the
 * action through one ShuyanArenaActionEvent sent via the EventManager. Start resolves the enemy
 * and destructible layer numbers that CheckEnemyNearTap later uses to find the nearest tappable
 * object, so that check depends on Start having run.
 */
using UnityEngine;

public class ArenaInputManager : Singleton<ArenaInputManager> {
	[HideInInspector]
	public bool LimitRollDirection = false;

	public bool ControlEnabled = true;
	[HideInInspector]
	public bool MovementEnabled = true;
	[HideInInspector]
	public bool CombatRollEnabled = true;
	[HideInInspector]
	public bool LightAttackEnabled = true;
	[HideInInspector]
	public bool HeavyAttackEnabled = true;
	[HideInInspector]
	public bool BlockEnabled = true;
	[HideInInspector]
	public bool GreetEnabled = true;

	int EnemyLayer;
	int DestructiblesLayer;
	float previousSpeed = 0.0f;

	public enum InputTypes {
		Joystick,
		TapInput
	}

	internal InputTypes ArenaInputType = InputTypes.TapInput;

	/// <summary>
	/// A single event object is reused for every send; ArenaAction is overwritten just before each
	/// SendEvent call.
	/// </summary>
	Events.ShuyanArenaActionEvent shuyanArenaActionEvent = new Events.ShuyanArenaActionEvent();

	void Start(){
		EnemyLayer = LayerMask.NameToLayer("Enemies");
		DestructiblesLayer = LayerMask.NameToLayer("Destructibles");
	}

	internal void SetRunSpeed(float Speed){
		if (!ControlEnabled || !MovementEnabled){
			return;
		}

		// Move is reported only when speed rises from about zero: 0 then 0.5 sends it, 0.5 then
		// 0.8 does not, and 0.8, 0, 0.3 sends it again. previousSpeed is left unchanged while
		// movement or control is disabled.
		if (previousSpeed < Mathf.Epsilon && Speed > Mathf.Epsilon){
			TriggerShuyanMoveEvent ();
		}

		previousSpeed = Speed;
		GameManager.Instance.Shuyan.CombatController.Run (Speed);
	}

	internal void SetRotation(float Angle, bool ForceToRotate){
		if (!ControlEnabled){
			return;
		}

		GameManager.Instance.Shuyan.CombatController.SetShuyanRotation (Angle, ForceToRotate, false);
	}

	internal void LightAttackClicked(Attackable AttackTargetObject){
		if (!ControlEnabled || !LightAttackEnabled){
			return;
		}

		shuyanArenaActionEvent.ArenaAction = Events.ShuyanArenaActionEvent.ActionType.TappedOnTarget;
		Events.EventManager.Instance.SendEvent<Events.ShuyanArenaActionEvent>(shuyanArenaActionEvent);

		GameManager.Instance.Shuyan.CombatController.LightAttack(AttackTargetObject);
	}

	internal void HeavyAttackClicked(Attackable AttackTargetObject){
		if (!ControlEnabled){
			return;
		}

		// With heavy attacks disabled a heavy tap becomes a light attack, which checks
		// LightAttackEnabled and sends the one TappedOnTarget itself.
		if (!HeavyAttackEnabled){
			LightAttackClicked(AttackTargetObject);
			return;
		}

		shuyanArenaActionEvent.ArenaAction = Events.ShuyanArenaActionEvent.ActionType.TappedOnTarget;
		Events.EventManager.Instance.SendEvent<Events.ShuyanArenaActionEvent>(shuyanArenaActionEvent);

		GameManager.Instance.Shuyan.CombatController.HeavyAttack(AttackTargetObject);
	}

	internal void InteractWithTargetObject(Interactable InteractTargetObject){
		// Interaction is gated by LightAttackEnabled rather than a flag of its own.
		if (!ControlEnabled || !LightAttackEnabled){
			return;
		}

		GameManager.Instance.Shuyan.CombatController.InteractWithTargetObject(InteractTargetObject);
	}

	internal void BlockClicked(){
		if (!ControlEnabled || !BlockEnabled){
			return;
		}

		shuyanArenaActionEvent.ArenaAction = Events.ShuyanArenaActionEvent.ActionType.Block;
		Events.EventManager.Instance.SendEvent<Events.ShuyanArenaActionEvent>(shuyanArenaActionEvent);

		GameManager.Instance.Shuyan.CombatController.ArenaBlockHold(true);
	}

	internal void BlockFinished(){
		if (!ControlEnabled || !BlockEnabled){
			return;
		}

		GameManager.Instance.Shuyan.CombatController.ArenaBlockHold(false);
	}

	internal void CombatRollClicked(float Angle){
		if (!ControlEnabled || !CombatRollEnabled){
			return;
		}

		// With LimitRollDirection set, only angles strictly inside -20..20 or 160..200 roll: 10
		// and 175 pass, 90 is dropped, and 340 is dropped too because angles are not wrapped.
		if (!LimitRollDirection || (Angle > -20 && Angle < 20) || (Angle > 160 && Angle < 200) ){
			GameManager.Instance.Shuyan.CombatController.CombatRoll(Angle);
		}
	}

	internal void GreetClicked(float Angle){
		if (!ControlEnabled || !GreetEnabled){
			return;
		}

		shuyanArenaActionEvent.ArenaAction = Events.ShuyanArenaActionEvent.ActionType.Greet;
		Events.EventManager.Instance.SendEvent<Events.ShuyanArenaActionEvent>(shuyanArenaActionEvent);

		GameManager.Instance.Shuyan.CombatController.StartGreet(Angle);
	}

	/// <summary>
	/// Returns true only for an object on the Destructibles layer whose Destructible component
	/// allows Shuyan to attack it; a null object or a missing component gives false.
	/// </summary>
	bool isAllowedDestructible(GameObject Object){
		bool Result = false;
		
		if (Object && Object.layer == DestructiblesLayer){
			Destructible destructible  = Object.GetComponent<Destructible>();
			if (destructible && destructible.AllowShuyanAttack){
				Result = true;
			}
		}
		return Result;
	}

	/// <summary>
	/// Finds the enemy or attackable destructible whose transform is closest to the tap, or returns
	/// null when nothing qualifies within range.
	/// </summary>
	internal Transform CheckEnemyNearTap(Vector3 TapPoint){
		float CheckTapRange = 0.9f;
		// Lifting the centre by the radius puts the sphere's lowest point at the tap height, so it
		// covers the 1.8 units above the point; distances below are measured from this raised
		// centre.
		TapPoint.y+=CheckTapRange;
		Collider[] hitColliders = Physics.OverlapSphere(TapPoint, CheckTapRange, 1 << EnemyLayer | 1 << DestructiblesLayer);
		Transform NearestHit = null;
		float NearestDistance = float.PositiveInfinity;
		foreach (Collider col in hitColliders){
			// Destructibles that do not allow attack are skipped; objects on the enemy layer are
			// not filtered.
			if (col.gameObject.layer == DestructiblesLayer && !isAllowedDestructible(col.gameObject)){
				continue;
			}

			float CurrentDistance = Vector3.Distance(TapPoint, col.transform.position);
			if (CurrentDistance < NearestDistance){
				NearestHit = col.transform;
				NearestDistance = CurrentDistance;
			}
		}
		return NearestHit;
	}

	internal void SetMoveToTarget(Vector3 MoveToPos, bool ClearBuffer){
		if (!ControlEnabled || !MovementEnabled){
			return;
		}

		// Unlike SetRunSpeed, every accepted move target sends a Move event.
		TriggerShuyanMoveEvent ();

		GameManager.Instance.Shuyan.CombatController.SetMoveTargetPosition (MoveToPos, ClearBuffer);
	}

	/// <summary>
	/// Forwards without checking ControlEnabled or any action flag.
	/// </summary>
	internal void SetThrowAngle(float Angle){
		GameManager.Instance.Shuyan.CombatController.SetThrowAngle (Angle);
	}

	void TriggerShuyanMoveEvent(){
		shuyanArenaActionEvent.ArenaAction = Events.ShuyanArenaActionEvent.ActionType.Move;
		Events.EventManager.Instance.SendEvent<Events.ShuyanArenaActionEvent>(shuyanArenaActionEvent);
	}
}
