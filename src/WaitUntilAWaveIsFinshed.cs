/*
 * This PlayMaker action finishes once the EntityManager's WaveManager reports waveNumber as
 * finished. It checks on entry and again on every update.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("Valdatix Custom Actions")]
public class WaitUntilAWaveIsFinshed : FsmStateAction {

	public int waveNumber;

	public override void OnEnter() {
		CheckWave();
	}

	public override void OnUpdate() {
		CheckWave();
	}

	private void CheckWave() {
		if(Singleton<EntityManager>.Instance != null && Singleton<EntityManager>.Instance.WaveManager != null) {
			if(Singleton<EntityManager>.Instance.WaveManager.IsWaveFinished(waveNumber)) {
				Finish();
			}
		} else {
			Finish();
		}
	}
}
