/*
 * Keeps one persistent instance that wraps the rail SDK's achievement features. Duplicates destroy
 * themselves on Awake. Event registration routes two achievement events to OnRailEvent through the
 * callback helper, and RunEvents pumps rail_api.RailFireEvents on a fixed interval.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using rail;

public class RailSingleton : Singleton<RailSingleton> {
	public bool myEnabled = false;
	public bool mySuccess = false;

	private rail.IRailAchievementHelper myAchievementHelper;
	private rail.IRailPlayerAchievement myPlayerAchievement;

	rail.RailCallBackHelper myCallbackHelper = null;

	protected override void Awake() {
		base.Awake();

		// Runs after base.Awake. The matching instance is kept across scene loads, while any other
		// copy destroys its own GameObject and returns early.
		if (this == instance) {
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
			return;
		}
	}

	void Start() {
	}

	public bool RailInitialize() {
		return true;
	}

	void InitAchievements() {
	}

	public void OnRailEvent(RAILEventID id, EventBase data) {
	}

	/// <summary>
	/// Does nothing while myCallbackHelper is null. UnRegisterRailEvents removes the same two event
	/// IDs.
	/// </summary>
	void RegisterRailEvents() {
		if(myCallbackHelper != null) {
			myCallbackHelper.RegisterCallback(RAILEventID.kRailEventAchievementPlayerAchievementReceived,new RailEventCallBackHandler(OnRailEvent));
			myCallbackHelper.RegisterCallback(RAILEventID.kRailEventAchievementPlayerAchievementStored,new RailEventCallBackHandler(OnRailEvent));
		}
	}

	void UnRegisterRailEvents() {
		if(myCallbackHelper != null) {
			myCallbackHelper.UnregisterCallback(RAILEventID.kRailEventAchievementPlayerAchievementReceived);
			myCallbackHelper.UnregisterCallback(RAILEventID.kRailEventAchievementPlayerAchievementStored);
		}
	}

	/// <summary>
	/// Fires pending rail events about ten times a second. The loop has no exit of its own, so it
	/// runs until the coroutine is stopped.
	/// </summary>
	private IEnumerator RunEvents() {
		while(true) {
			yield return new WaitForSeconds(0.1f);
			rail_api.RailFireEvents();
		}
	}

	void OnApplicationQuit() {
	}

	/// <summary>
	/// Silently does nothing when myPlayerAchievement is null.
	/// </summary>
	public void ResetAchievements() {
		if(myPlayerAchievement != null) {
			myPlayerAchievement.ResetAllAchievements();
		}
	}

	public void ShowWindow() {
	}

	public void TriggerAchievement(string AchievementID) {
	}
}
