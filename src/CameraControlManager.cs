/*
 * Gives other code one place to drive camera animations. Every method looks up
 * GameManager.Instance.gameCamera and, only when it exists, forwards to its animation controller,
 * so calls made while there is no game camera are dropped. Several requests share a MidFocusCamera
 * mode number rather than having a controller call of their own.
 */
using UnityEngine;

public class CameraControlManager : Singleton<CameraControlManager> {

	public void MoveCameraLeft(){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.MoveCameraLeft ();
		}
	}

	public void MoveCameraRight(){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.MoveCameraRight ();
		}
	}

	public void StartTechniqueCamera(int TechNo){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.StartTechniqueCamera (TechNo);
		}
	}

	public void SetTechniqueAnimationSpeed(float AnimationSpeed){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.SetTechniqueAnimationSpeed (AnimationSpeed);
		}
	}

	public void SetAllowReturnIdle(bool Value){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.SetAllowReturnIdle (Value);
		}
	}

	public void StartTechFinisherCamera(){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.StartTechFinisherCamera ();
		}
	}

	public void TechInterruptCamera(){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.TechInterruptCamera ();
		}
	}

	public void ResetCameraAnimation(){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.ResetCamera ();
		}
	}

	public void DisableMidFightFocusCamera(){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.DisableMidFightFocusCamera ();
		}
	}

	/// <summary>
	/// Greet and dodge both request focus mode 1; the offensive mid-fight animation requests mode
	/// 2.
	/// </summary>
	public void StartGreetAnimation(bool isHigh){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.MidFocusCamera (1);
		}
	}
	
	public void StartHardComboFinisher(int FinisherNo){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.StartHardComboFinisher (FinisherNo);
		}
	}

	public void StartDodgeAnimation(bool isJump){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.MidFocusCamera (1);
		}
	}

	public void StartOffensiveMidFightAnimation(){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.AnimationController.MidFocusCamera (2);
		}
	}

	/// <summary>
	/// Follow mode is cleared before placing the camera at TargetPoint, so it is no longer in a
	/// follow mode there; the victory animation then runs only if an animation controller is
	/// attached.
	/// </summary>
	public void StartVictoryAnimation(Transform TargetPoint){
		if (GameManager.Instance.gameCamera) {
			GameManager.Instance.gameCamera.Mode = FollowCamera.CameraFollowMode.None;
			GameManager.Instance.gameCamera.SetCameraPosition(TargetPoint);
			if (GameManager.Instance.gameCamera.AnimationController){
				GameManager.Instance.gameCamera.AnimationController.VictoryAnimation();
			}
		}
	}
}
