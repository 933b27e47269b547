/*
 * Acts as the public front for arena input: every action method forwards unchanged to the
 * ArenaInputManager singleton, whose flags decide whether anything happens. It also holds the tap
 * and joystick input objects and, on Start and whenever ArenaInputChanged is called, shows one or
 * the other and configures both joysticks from the saved options.
 */
using UnityEngine;

public class ArenaInterfaceManager : Singleton<ArenaInterfaceManager> {
    public GameObject JoystickInput;
    public GameObject TapInput;
    public ArenaJoystickInput JoystickLockedInput;
    public ArenaJoystickInput JoystickFreeInput;

	void Start(){
		ArenaInputChanged ();
	}

	/// <summary>
	/// Only records the type; which input object is active is set by ArenaInputChanged from the
	/// options.
	/// </summary>
	public void SetInputType(ArenaInputManager.InputTypes InputType){
		ArenaInputManager.Instance.ArenaInputType = InputType;
	}

	public void SetRunSpeed(float Speed){
		ArenaInputManager.Instance.SetRunSpeed (Speed);
	}

	public void SetRotation(float Angle, bool ForceToRotate){
		ArenaInputManager.Instance.SetRotation (Angle, ForceToRotate);
	}

	public void LightAttackClicked(Attackable AttackTargetObject){
		ArenaInputManager.Instance.LightAttackClicked (AttackTargetObject);
	}

	public void HeavyAttackClicked(Attackable AttackTargetObject){
		ArenaInputManager.Instance.HeavyAttackClicked (AttackTargetObject);
	}

	public void InteractWithTargetObject(Interactable InteractTargetObject){
		ArenaInputManager.Instance.InteractWithTargetObject (InteractTargetObject);
	}

	public void BlockButtonDown(){
		ArenaInputManager.Instance.BlockClicked ();
	}

	public void BlockButtonUp(){
		ArenaInputManager.Instance.BlockFinished ();
	}

	public void CombatRollClicked(float Angle){
		ArenaInputManager.Instance.CombatRollClicked (Angle);
	}

	public void GreetClicked(float Angle){
		ArenaInputManager.Instance.GreetClicked (Angle);
	}
	
	public Transform CheckEnemyNearTap(Vector3 TapPoint){
		return ArenaInputManager.Instance.CheckEnemyNearTap (TapPoint);
	}

	public void SetMoveToTarget(Vector3 MoveToPos, bool ClearBuffer){
		ArenaInputManager.Instance.SetMoveToTarget (MoveToPos, ClearBuffer);
	}

	public void SetThrowAngle(float Angle){
		ArenaInputManager.Instance.SetThrowAngle (Angle);
	}

	/// <summary>
	/// Does nothing unless the scene manager and its options data exist. With tapInputEnabled true
	/// the tap input is active and the joystick input inactive, and the reverse when false; each
	/// reference is null-checked so a missing one is skipped.
	/// </summary>
	public void ArenaInputChanged(){
		if( ShuyanSceneManager.Instance != null && ShuyanSceneManager.Instance.optionsSerializeData != null ) {
			if(TapInput) TapInput.SetActive(ShuyanSceneManager.Instance.optionsSerializeData.tapInputEnabled);
			if(JoystickInput)JoystickInput.SetActive(!ShuyanSceneManager.Instance.optionsSerializeData.tapInputEnabled);
			// Both joystick variants get the same settings: the lock toggle as stored, and
			// visibility as the inverse of hideJoystickToggle.
			if(JoystickLockedInput)JoystickLockedInput.SetJoystickInput(ShuyanSceneManager.Instance.optionsSerializeData.lockJoystickToggle, !ShuyanSceneManager.Instance.optionsSerializeData.hideJoystickToggle);
			if(JoystickFreeInput)JoystickFreeInput.SetJoystickInput(ShuyanSceneManager.Instance.optionsSerializeData.lockJoystickToggle, !ShuyanSceneManager.Instance.optionsSerializeData.hideJoystickToggle);
        }
    }
}
