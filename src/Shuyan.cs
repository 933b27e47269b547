/*
 * Drives the player character: it holds health, stamina and the Focus and Frenzy resources,
 * switches between arena combat and focus mode by enabling one of two sibling controllers, and
 * runs special powers, debuffs and visual and sound feedback. Awake caches sibling components and
 * looks up the health bar by name, then Start applies scene-manager upgrades (for the Shuyan
 * player type only) and fills health and stamina. Each Update, skipped once dead, blends the idle
 * animation, ends expired transition windows with a 20% resource decay, regenerates stamina unless
 * blocking, and ticks powers and debuffs. Damage goes through TakeDamage, which applies
 * resistance, may call Die, and broadcasts one reused ShuyanReceivedDamage event. Many paths call
 * the FeedbackManager and FocusInterfaceManager instances without checking them, so both must
 * exist in the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Events;

public class Shuyan : MonoBehaviour {
	/// <summary>
	/// Start applies the scene-manager upgrades only for the Shuyan value; Jade keeps the inspector
	/// values.
	/// </summary>
	public enum PlayerTypes
	{
		Shuyan,
		Jade
	}

	/// <summary>
	/// KiFist and SpiritShield raise outgoing damage 1.5x in GetDamageMultiplier; SpiritShield also
	/// zeroes resisted incoming damage and lasts 60% of the base duration; InnerHealing heals 1
	/// point every 0.2 s.
	/// </summary>
	public enum ShuyanSpecialPowers
	{
		None,
		SpiritShield,
		KiFist,
		InnerHealing,
		EnergyStrike
	}

	/// <summary>
	/// Soft and hard transition timers only start while this is None; SwitchToArenaMode sets it
	/// back to None.
	/// </summary>
	public enum MidFightFocusModes
	{
		None,
		Frenzy,
		Focus
	}

	public PlayerTypes PlayerType;

	/// <summary>
	/// When true, TakeDamage drops every hit, including debuff ticks.
	/// </summary>
	public bool Invulnurable;
	[Space(10)]
	public Transform FocusModeCameraPos;

	[Header("Materials")]
	public Material DefaultMaterial;
	public Material FocusTranstionMaterial;
	public Material FrenzyTranstionMaterial;
	public Material BlindFightMaterial;

	[Header("Body Part Transforms")]
	public Transform SpinePoint;
	public Transform HighBlockPoint;
	public Transform LowBlockPoint;
	public Transform LeftHeadHitPoint;
	public Transform RightHeadHitPoint;
	public Transform LeftLegHitPoint;
	public Transform RightLegHitPoint;
	public Transform TrailPoint_LeftHand;
	public Transform TrailPoint_RightHand;
	public Transform TrailPoint_LeftFoot;
	public Transform TrailPoint_RightFoot;

	/// <summary>
	/// These flags gate changes to Focus and Frenzy in AddToFocus and AddToFrenzy, but not the
	/// point counters; with both false the focus bar is hidden.
	/// </summary>
	public bool FocusGain;
	public bool FrenzyGain;
	public bool InnerHealingPowerEnabled;
	public bool IronSkinPowerEnabled;
	public bool KiFistPowerEnabled;

	[Range(1, 4)]
	public float MaximumSpeed = 4;
	[Header("Arena Resource Values")]
	public float ArenaGreetFocus = 20;
	/// <summary>
	/// Both take-hit penalties are scaled once by the frenzy penalty multiplier in
	/// InitializeUpgrades, e.g. -10 with a multiplier of 0.5 becomes -5.
	/// </summary>
	public float ArenaTakeHitFrenzy = -10;
	public float ArenaAttackHitFrenzy = 15;
	[Header("Focus Resource Values")]
	public float FocusGreetDodgeFocus = 10;
	public float FocusGreetCounterFocus = 5;
	public float FocusGreetFollowUpFocus = 8;
	public float FocusTakeHitFrenzy = -10;
	public float FocusAttackHitFrenzy = 12;

	internal float CurrentSpeed;
	/// <summary>
	/// Kept in 0..100 by the clamps in AddToFocus and AddToFrenzy, cut by 20% when a transition
	/// window expires, and zeroed by ResetResources.
	/// </summary>
	internal float Focus;
	internal float Frenzy;

	/// <summary>
	/// Sum every positive value passed to AddToFocus and AddToFrenzy, even when the gain is off or
	/// blocked; only Start zeroes them.
	/// </summary>
	internal float FocusPointCounter;
	internal float FrenzyPointCounter;

	internal float CurrentHealth;
	/// <summary>
	/// Float so the upgrade multiplier can scale it (100 * 1.5 = 150); StaminaCount is an int
	/// clamped to it.
	/// </summary>
	internal float MaxStaminaCount = 100;
	internal int StaminaCount;
	/// <summary>
	/// Added every 0.33 s while not blocking, so about 3 stamina per second.
	/// </summary>
	internal int StaminaIncreaseAmountByTime = 1;
	internal float MaxHealth = 250;

	internal ShuyanSpecialPowers CurrentSpecialPower;
	internal MidFightFocusModes MidFightFocusMode;

	internal bool HoldingBlock = false;
	/// <summary>
	/// Applied to every value GetDamageMultiplier returns, on top of the special-power bonus.
	/// </summary>
	internal float PlaymakerDamageMultiplier = 1;
	
	internal ShuyanCombatController CombatController;
	internal ShuyanFocusController FocusController;
	internal FacialController ShuyanFacialController;

	internal Transform ShuyanTransform;
	internal Rigidbody ShuyanRigidBody;
	internal int AttackCount = 0;
	
	private Animator ShuyanAnimator;
	/// <summary>
	/// Hashed once, so animator calls skip a string lookup on every access.
	/// </summary>
	private int AllowInterruptionId = Animator.StringToHash("AllowInterruption");
	private int BlockingId = Animator.StringToHash("Blocking");
	private int FocusModeId = Animator.StringToHash("FocusMode");
	private int VictoryId = Animator.StringToHash("Victory");
	private int VictoryNoId = Animator.StringToHash("VictoryNo");
	private int IdleTypeId = Animator.StringToHash("IdleType");
	/// <summary>
	/// Hold the running coroutines so that a new call can stop the previous run before starting
	/// another.
	/// </summary>
	private IEnumerator Snapper;
	private IEnumerator EffectOnShuyan;
	private Renderer ShuyanRenderer;
	private Collider ShuyanCollider;
	/// <summary>
	/// Holds at most one debuff per type, because AddDebuff refreshes an existing entry of the same
	/// type instead of adding a second.
	/// </summary>
	private List<Debuff> ShuyanDebuffs = new List<Debuff>();
	private GameObject HardTrailEffect;
	private GameObject SoftTrailEffect;
	private GameObject RunDustEffect;
	private GameObject RollDustEffect;
	private GameObject SpecialPowerAuraEffect;
	private GameObject TransitionAuraEffect;
	private GameObject DebuffIndicatorEffect;
	/// <summary>
	/// Private and set only in Die, so once true Update stops doing anything for this object.
	/// </summary>
	private bool Dead = false;
	private float ResourceGainMultiplier = 1;
	/// <summary>
	/// Multiplies every non-debuff hit in CalculateTakeDamage; starts at 1 and is only changed by
	/// upgrades.
	/// </summary>
	private float DamageReductionFromUpgrade = 1;
	/// <summary>
	/// Zero means no window is running; otherwise each holds the level time at which its transition
	/// window ends.
	/// </summary>
	private float SoftTransitionWaitEndTime = 0;
	private float HardTransitionWaitEndTime = 0;
	/// <summary>
	/// Level time of the next stamina tick; SetStaminaIncreasetime can only move it later.
	/// </summary>
	private float StaminaCountIncreaseTime = 0;
	/// <summary>
	/// Base length in seconds of a special power; CurrentPowerDuration holds the active power's
	/// actual length for the timer ratio.
	/// </summary>
	private float SpecialPowerDuration = 20;
	private float CurrentPowerDuration = 20;
	/// <summary>
	/// Zero means no power is timing out.
	/// </summary>
	private float SpecialPowerEndTime = 0;
	private float InnerHealingUpdateTime = 0;
	private float PlayDifferentIdleTime;
	/// <summary>
	/// The value 3 is sticky: only a forced SetIdleType call replaces it, and Update's random idle
	/// switch skips it.
	/// </summary>
	private float IdleType;
	private ShuyanHealthBar healthbar;
	/// <summary>
	/// One instance is reused for every damage event, so its Damage field is overwritten on each
	/// hit.
	/// </summary>
	private Events.ShuyanReceivedDamage shuyanReceivedDamage = new Events.ShuyanReceivedDamage();

	/// <summary>
	/// GameObject.Find returns null when no object named ShuyanHealthBar exists, and the
	/// GetComponent call on it then throws, so the scene must contain that object.
	/// </summary>
	void Awake() {
		ShuyanTransform = transform;
		ShuyanAnimator = GetComponent<Animator>();
		ShuyanRigidBody = GetComponent<Rigidbody>();
		CombatController = GetComponent<ShuyanCombatController>();
		FocusController = GetComponent<ShuyanFocusController>();
		ShuyanFacialController = GetComponent<FacialController>();
		ShuyanRenderer = GetComponentInChildren<Renderer>();
		ShuyanCollider = GetComponent<Collider>();
		healthbar = GameObject.Find("ShuyanHealthBar").GetComponent<ShuyanHealthBar>();
	}

	// Use this for initialization
	void Start () {
		if (PlayerType == PlayerTypes.Shuyan) {
			InitializeUpgrades();
		}
		// Runs after InitializeUpgrades, so the extra health and stamina multiplier are already in
		// MaxHealth and MaxStaminaCount.
		CurrentHealth = MaxHealth;
		// The cast truncates a fractional upgraded maximum, e.g. 137.5 gives 137 starting stamina.
		StaminaCount = (int)MaxStaminaCount;
		SwitchMaterialForGameMode();
		FocusPointCounter = 0;
		FrenzyPointCounter = 0;
		// The first stamina tick comes one second after the level starts.
		SetStaminaIncreasetime(1);
		if (!FocusGain && !FrenzyGain && FocusInterfaceManager.Instance) {
			FocusInterfaceManager.Instance.DisableFocusModeBar();
		}
	}

	void InitializeUpgrades() {
		MaxHealth += Singleton<ShuyanSceneManager>.Instance.GetExtraHealth();
		MaxStaminaCount *= Singleton<ShuyanSceneManager>.Instance.GetStaminaMultiplier();
		ArenaTakeHitFrenzy *= Singleton<ShuyanSceneManager>.Instance.GetFrenzyPenaltyMultiplier();
		FocusTakeHitFrenzy *= Singleton<ShuyanSceneManager>.Instance.GetFrenzyPenaltyMultiplier();
		ResourceGainMultiplier *= Singleton<ShuyanSceneManager>.Instance.GetResourceGainMultiplier();
		// Falls back to 1, no reduction, when the scene manager has no upgradeElements.
		DamageReductionFromUpgrade *= Singleton<ShuyanSceneManager>.Instance.upgradeElements?.DamageReductionMultiplier ?? 1f;
        // The combat controller is optional here; without it the kick and flurry unlocks are not
        // applied.
        if (CombatController)
        {
            CombatController.SweepKickEnabled = Singleton<ShuyanSceneManager>.Instance.GetSweepKickEnabled();
            CombatController.GreetFlurryEnabled = Singleton<ShuyanSceneManager>.Instance.GetGreetFlurryEnabled();
        }
	}

    public void SetIdleType(float TypeValue)
	{
		// Routes through the two-argument overload unforced, so a current idle type of 3 is kept.
		SetIdleType(TypeValue, false);
	}

	public void SetIdleType(float TypeValue, bool ForceChange)
	{
		// The int overload of Random.Range excludes its maximum, so the next random idle comes 4
		// to 7 whole seconds later; the timer is reset even when the change is refused below.
		PlayDifferentIdleTime = Time.timeSinceLevelLoad + Random.Range(4, 8);
		if (IdleType == 3 && !ForceChange)
		{
			return;
		}

		IdleType = TypeValue;
		// Zero snaps the animator value straight to 0; other values are eased in by Update.
		if (TypeValue == 0)
		{
			ShuyanAnimator.SetFloat(IdleTypeId, 0);
		}
	}

	/// <summary>
	/// The parameters come frenzy first, then focus, the reverse of the field order.
	/// </summary>
	public void ToggleFocusFrenzyGain(bool ToggleFrenzy, bool ToggleFocus)
	{
		FocusGain = ToggleFocus;
		FrenzyGain = ToggleFrenzy;
		if (FocusInterfaceManager.Instance)
		{
			if (!FocusGain && !FrenzyGain)
			{
				FocusInterfaceManager.Instance.DisableFocusModeBar();
			}
			else
			{
				FocusInterfaceManager.Instance.EnableFocusModeBar();
			}
		}
	}

	public void ToggleSpecialPowers(bool ToggleInnerHealing, bool ToggleIronSkin, bool ToggleKiFist)
	{
		InnerHealingPowerEnabled = ToggleInnerHealing;
		IronSkinPowerEnabled = ToggleIronSkin;
		KiFistPowerEnabled = ToggleKiFist;
	}
	// Update is called once per frame
	void Update () {
		if (isDead()) {
			return;
		}

		// Random.Range(1, 3) with int arguments returns 1 or 2, so the automatic idle switch never
		// picks 0 or the sticky 3.
		if (IdleType < 3 && PlayDifferentIdleTime > 0 && PlayDifferentIdleTime < Time.timeSinceLevelLoad)
		{
            SetIdleType((int)Random.Range(1, 3));
		}
		
		// Each frame moves the animator value a fraction 10 * deltaTime of the way toward
		// IdleType, e.g. one sixth of the gap at 60 fps; when IdleType is 0 and the value has
		// dropped to 0.1 or less, it is set straight to 0.
		var TargetIdleType = 0f;
		if (ShuyanAnimator.GetFloat(IdleTypeId) > 0.1f || IdleType > 0)
		{
			TargetIdleType = Mathf.Lerp(ShuyanAnimator.GetFloat(IdleTypeId), IdleType, Time.deltaTime * 10);
		}
		ShuyanAnimator.SetFloat(IdleTypeId, TargetIdleType);

		// A nonzero end time that has passed marks an expired window. Both resources lose 20%
		// (Focus 50 becomes 40), and ResetTransitionTimer zeroes the timers so the decay happens
		// only once.
		if ((HardTransitionWaitEndTime > 0 && !isInHardTransition()) || (SoftTransitionWaitEndTime > 0 && !isInSoftTransition())) {
			Frenzy = Frenzy * 0.8f;
			Focus = Focus * 0.8f;
			ResetTransitionTimer();
		}

		if (!HoldingBlock) {
			// When a tick is due, one step of stamina is added and the next tick is set 0.33 s
			// ahead.
			if (StaminaCountIncreaseTime > 0 && StaminaCountIncreaseTime < Time.timeSinceLevelLoad) {
				AddStaminaCount(StaminaIncreaseAmountByTime);
				SetStaminaIncreasetime(0.33f);
			}
		} else {
			// Holding block pushes the next tick at least 0.5 s ahead every frame, so regeneration
			// resumes only 0.5 s after the block is released.
			SetStaminaIncreasetime(0.5f);
		}

		UpdateSpecialPowers();
		UpdateDebuffs();
	}

	void UpdateDebuffs() {
		if (ShuyanDebuffs != null) {
			// The loop runs backwards so RemoveAt does not shift entries that are still to be
			// visited.
			for (int i = ShuyanDebuffs.Count - 1; i >= 0; i--) {
				if (ShuyanDebuffs[i].ReadyToRemove) {
					if (ShuyanDebuffs[i].DebuffIndicatorCreated) {
						// Only a debuff that created the poison indicator starts the fade of that
						// indicator.
						StartCoroutine("RemoveDebuffEffect");
					}
					ShuyanDebuffs.RemoveAt(i);
				}
				else {
					// The tick damage goes in as debuff damage, which skips the SpiritShield and
					// upgrade reduction in CalculateTakeDamage.
					float DebuffDamage = ShuyanDebuffs[i].Update();
					if (DebuffDamage > 0) {
						TakeDamage(DebuffDamage, true);
					}
				}
			}
		}
	}

	public void AddDebuff(Debuff.DebuffTypes DebuffType, float DebuffDuration, float DebuffTickCount, float DebuffTotalDamage) {
		// Debuffs are matched by type alone, so a second application of the same type refreshes
		// the first.
		Debuff TargetDebuff = ShuyanDebuffs.Find(x => x.DebuffType == DebuffType);
		if (TargetDebuff == null) {
			TargetDebuff = new Debuff(DebuffType, DebuffDuration, DebuffTickCount, DebuffTotalDamage);
			ShuyanDebuffs.Add(TargetDebuff);
			if (DebuffType == Debuff.DebuffTypes.SpikeDamage) {
                if (CombatController && CombatController.enabled)
                {
                    // The take-hit animation is played through the GameManager's Shuyan reference,
                    // but only when this object's combat controller is enabled.
                    Singleton<GameManager>.Instance.Shuyan.CombatController.PlayTakeHitAnimation();
                }
			}
		    // The poison indicator appears only for more than one tick, and the flag makes the
		    // later removal fade it out.
		    if (DebuffType == Debuff.DebuffTypes.StatuePoision && DebuffTickCount > 1) {
				TargetDebuff.DebuffIndicatorCreated = true;	
				ShowPoisonedIndicator();	
			}
		}
		else {
			// ResetDebuff gets only the new tick count; the duration and total damage of a repeat
			// application are not passed on.
			TargetDebuff.ResetDebuff(DebuffTickCount);
		}
	}
	
	IEnumerator RemoveDebuffEffect() {
		// The field is cleared before fading, so a new indicator can be stored while this one
		// fades out.
		GameObject localDebuff = DebuffIndicatorEffect;
		DebuffIndicatorEffect = null;

		if (localDebuff != null) {
			// Disabling emission lets particles already emitted finish instead of vanishing at
			// once.
			foreach (var p in localDebuff.GetComponentsInChildren<ParticleSystem>()) {
				var em = p.emission;
				em.enabled = false;
			}
		}

		SFXAudioSource sound = localDebuff != null ? localDebuff.GetComponentInChildren<SFXAudioSource>() : null;
		float fadeout = 2;
		while (fadeout > 0) {
			fadeout -= Time.deltaTime;
			if (sound != null) {
				// The volume falls linearly from 1 to 0 over the two-second fade, e.g. 0.5 after
				// one second.
				sound.myVolume = fadeout / 2;
			}
			yield return new WaitForTick();
		}

		Destroy(localDebuff);
	}

	void ShowPoisonedIndicator() {
		if (Singleton<FeedbackManager>.Instance != null) {
			// The indicator is lifted 0.35 above the spine point and parented to it, so it follows
			// the body.
			DebuffIndicatorEffect = Singleton<FeedbackManager>.Instance.ShowPoisonedIndicator(SpinePoint.position);
			DebuffIndicatorEffect.transform.position = new Vector3(DebuffIndicatorEffect.transform.position.x, DebuffIndicatorEffect.transform.position.y + 0.35f, DebuffIndicatorEffect.transform.position.z);
			DebuffIndicatorEffect.transform.parent = SpinePoint;
		}
	}
	
	void UpdateSpecialPowers() {
		if (SpecialPowerEndTime > 0) {
			// InnerHealingUpdateTime starts at 0, so the first heal comes at once; after that 1
			// point every 0.2 s gives 5 per second, or 100 over a 20 s power.
			if (CurrentSpecialPower == ShuyanSpecialPowers.InnerHealing && InnerHealingUpdateTime <= Time.timeSinceLevelLoad) {
				InnerHealingUpdateTime = Time.timeSinceLevelLoad + 0.2f;
				AddHealth(1);
			}

			if (SpecialPowerEndTime < Time.timeSinceLevelLoad) {
				SpecialPowerEndTime = 0;
				RemoveSpecialPower();
			}
			else if (Singleton<FeedbackManager>.Instance != null)
			{
				// Fraction of the power used up, e.g. with 20 s total and 5 s left: 1 - 5/20 =
				// 0.75.
				float ratio = (1 - (SpecialPowerEndTime - Time.timeSinceLevelLoad) / CurrentPowerDuration);
				Singleton<FeedbackManager>.Instance.UpdateShuyanSpecialPowerTimer(ratio);	
			}
		}
	}

	void SetCurrentPowerDuration(ShuyanSpecialPowers Power) {
		CurrentPowerDuration = SpecialPowerDuration;

		if (Power == ShuyanSpecialPowers.SpiritShield) {
			// SpiritShield lasts 20 * 0.6 = 12 s by default.
			CurrentPowerDuration *= 0.6f;
		}
	}

	public void ActivateSpecialPower(ShuyanSpecialPowers Power) {
		// An active power is removed first, so its aura and health bar effect are cleared before
		// the new one starts.
		if (CurrentSpecialPower != ShuyanSpecialPowers.None) {
			RemoveSpecialPower();
		}

		CurrentSpecialPower = Power;
		SetCurrentPowerDuration(Power);
		SpecialPowerEndTime = Time.timeSinceLevelLoad + CurrentPowerDuration;
		// The cast animation goes to the combat controller when it is enabled, otherwise to the
		// focus controller.
		if (CombatController && CombatController.enabled) {
			CombatController.CastSpell();
		}
		else if (FocusController && FocusController.enabled) {
			FocusController.CastSpell();
		}

		if (healthbar != null) {
			healthbar.StartPowerEffect(Power);
		}
		if (Singleton<FeedbackManager>.Instance != null) {		
			SpecialPowerAuraEffect = Singleton<FeedbackManager>.Instance.ShowShuyanSpecialPower(Power);
			// The aura is parented to the body and kept just above the ground. Energy Strike has
			// none (null), as has a power whose effect prefab is unassigned.
			if (SpecialPowerAuraEffect) {
				SpecialPowerAuraEffect.transform.parent = ShuyanTransform;
				SpecialPowerAuraEffect.transform.localPosition = new Vector3(0, 0.02f, 0);
			}
		}
	}

	public void RemoveSpecialPower() {
		// The power is cleared even without a FeedbackManager, but the aura and health bar effect
		// are only cleaned up when it exists.
		CurrentSpecialPower = ShuyanSpecialPowers.None;
		if (Singleton<FeedbackManager>.Instance != null) {
			Singleton<FeedbackManager>.Instance.HideShuyanSpecialPower();
			Destroy(SpecialPowerAuraEffect);
			if (healthbar != null) {
				healthbar.StopPowerEffect();
			}
		}
	}

	public void SwitchToFocusMode(EnemyBase FocusEnemy) {
		// The stop runs while the combat controller is still enabled; the body then becomes
		// kinematic, gravity-free and a trigger, and root motion is off, so the focus controller
		// alone places the character.
		CombatController.ShuyanStop();
		ShuyanRigidBody.isKinematic = true;
		ShuyanRigidBody.useGravity = false;
		FocusController.enabled = true;
		CombatController.enabled = false;
		ShuyanCollider.isTrigger = true;
		ShuyanAnimator.applyRootMotion = false;
		ShuyanAnimator.SetBool(FocusModeId, true);
		// The focus controller starts after the animator's FocusMode flag is set, and any pending
		// transition is cancelled, which also restores the default material.
		FocusController.FocusModeStarted(FocusEnemy);
		ResetTransitionTimer();
		SwitchMaterialForGameMode();
	}

	public void SwitchToArenaMode() {
		// Returning the camera to idle is blocked while the body is switched back and allowed
		// again at the end.
		if (CameraControlManager.Instance) {
			CameraControlManager.Instance.SetAllowReturnIdle(false);	
		}
		MidFightFocusMode = MidFightFocusModes.None;
		ShuyanAnimator.applyRootMotion = true;
		ShuyanRigidBody.isKinematic = false;
		ShuyanRigidBody.useGravity = true;
		FocusController.enabled = false;
		CombatController.enabled = true;
		ShuyanCollider.isTrigger = false;
		ShuyanAnimator.SetBool(FocusModeId, false);
		if (CameraControlManager.Instance) {
			CameraControlManager.Instance.SetAllowReturnIdle(true);	
		}
		SwitchMaterialForGameMode();
	}

	public void ResetComboHitCount() {
		AttackCount = 0;
	}

	public void IncreaseComboHitCount() {
		AttackCount += 1;

		// The combo counter is shown from the third hit on.
		if (AttackCount > 2 && FeedbackManager.Instance) {
			FeedbackManager.Instance.ShowComboHit(AttackCount);
		}
		// Every fifth hit in a combo (5, 10, 15...) adds 10 stamina.
		if (AttackCount > 0 && AttackCount % 5 == 0) {
			AddStaminaCount(10);
		}
	}

	public bool InterruptionAllowed() {
		// Reads an animator float that the animations drive; interruption is allowed at 1 or
		// above.
		return ShuyanAnimator.GetFloat(AllowInterruptionId) >= 1;
	}

	void PlayFacialSmile(int Value) {
		if (ShuyanFacialController) {
			ShuyanFacialController.SetSmirk(Value, 0.07f, 0);
		}
	}

	void SwitchMaterialForGameMode() {
		if (Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Arena) {
			// Reading renderer.material gives this renderer its own material instance, so the
			// outline width changes only this character: 0.25 in Arena mode, 0.13 otherwise.
			ShuyanRenderer.material.SetFloat("_Outline", 0.25f);

		} else {
			ShuyanRenderer.material.SetFloat("_Outline", 0.13f);
		}
	}

	public void AddStaminaCount(float Amount) {
		// Clamps to 0..MaxStaminaCount and truncates to int, e.g. 95 + 10 with a maximum of 100
		// gives 100, and 5 + 0.5 stays 5; negative amounts spend stamina.
		StaminaCount = (int)Mathf.Clamp(StaminaCount + Amount, 0, MaxStaminaCount);
		// Running out of stamina delays the next regeneration tick by at least 3 s.
		if (StaminaCount == 0) {
			SetStaminaIncreasetime(3);
		}
	}

	public void SetStaminaIncreasetime(float DelayTime) {
		// Mathf.Max means a delay can only push the next tick later, e.g. a 0.5 s blocking delay
		// cannot shorten a 3 s exhaustion delay.
		StaminaCountIncreaseTime = Mathf.Max(StaminaCountIncreaseTime, Time.timeSinceLevelLoad + DelayTime);
	}
	
	public void StartSoftTransitionTimer(float Duration) {
		// Each timer only checks its own end time, so a soft and a hard window can run at once; a
		// window already running is not extended.
		if (MidFightFocusMode == MidFightFocusModes.None) {
			if (SoftTransitionWaitEndTime == 0) {
				SoftTransitionWaitEndTime = Time.timeSinceLevelLoad + Duration;
				ShowFocusTransitionShader();
			}
		}
	}

	public void StartHardTransitionTimer(float Duration) {
		if (MidFightFocusMode == MidFightFocusModes.None) {		
			if (HardTransitionWaitEndTime == 0) {
				HardTransitionWaitEndTime = Time.timeSinceLevelLoad + Duration;
				ShowFrenzyTransitionShader();
			}
		}
	}

	public void ResetTransitionTimer() {
		ReturnDefaultShaderState();
		SoftTransitionWaitEndTime = 0;
		HardTransitionWaitEndTime = 0;
		// FocusInterfaceManager.Instance is used unchecked here, so it must exist whenever a timer
		// is reset.
		FocusInterfaceManager.Instance.ResetGlows();
	}

	public bool isBlocking() {
		// Like InterruptionAllowed, this reads an animator float driven by the animations.
		return ShuyanAnimator.GetFloat(BlockingId) >= 1;
	}

	public bool isInSoftTransition() {
		return SoftTransitionWaitEndTime > Time.timeSinceLevelLoad;
	}

	public bool isInHardTransition() {
		return HardTransitionWaitEndTime > Time.timeSinceLevelLoad;
	}

	public bool isInSequence() {
		// Only the focus controller has sequences; in arena mode this is always false.
		if (FocusController && FocusController.enabled) {
			return FocusController.InSequence;	
		}

		return false;
	}

	/// <summary>
	/// The counter sees only gains, before any gating below.
	/// </summary>
	public void AddToFocus(float Value) {
		if (Value > 0)
		{
			FocusPointCounter += Value;
		}
		// Nothing changes while the resource glow is active; while the resource run is active only
		// losses apply.
		if (!FocusGain || FocusInterfaceManager.Instance.isResourceGlowActive()) {
			return;
		}
		if (Value > 0 && FocusInterfaceManager.Instance.isResourceRunActive()) {
			return;
		}


		// Inside a transition window the value is frozen. Losses are scaled by
		// ResourceGainMultiplier as well, e.g. -10 at 1.2 becomes -12, and 10 at 1.2 on 95 clamps
		// to 100.
		if (!isInSoftTransition() && !isInHardTransition())
		{
			Focus = Mathf.Clamp(Focus + Value * ResourceGainMultiplier, 0, 100);
		}
	}
	
	public void AddToFrenzy(float Value) {
		if (Value > 0)
		{
			FrenzyPointCounter += Value;
		}
		// Same gating as AddToFocus: the glow blocks all changes, the run blocks only gains, and a
		// transition window freezes the value.
		if (!FrenzyGain || FocusInterfaceManager.Instance.isResourceGlowActive()) {
			return;
		}
		if (Value > 0 && FocusInterfaceManager.Instance.isResourceRunActive()) {
			return;
		}

		if (!isInSoftTransition() && !isInHardTransition())
		{
			Frenzy = Mathf.Clamp(Frenzy + Value * ResourceGainMultiplier, 0, 100);
		}
	}

	public void ResetResources() {
		Frenzy = 0;
		Focus = 0;
	}

	public bool isDead() {
		return Dead;
	}

	public void ShuyanDied() {
	}

	public float GetCapsuleColliderRadius() {
		// 0.3 is used when the attached collider is not a CapsuleCollider.
		float Radius = 0.3f;
		if (GetComponent<Collider>() as CapsuleCollider is CapsuleCollider) {
			Radius = ((GetComponent<Collider>() as CapsuleCollider).radius);
		}
		return Radius;
	}

	public float GetDamageMultiplier() {
		float Multiplier = 1;
		// The power bonus and PlaymakerDamageMultiplier multiply, e.g. KiFist with a multiplier of
		// 2 gives 1.5 * 2 = 3.
		if (CurrentSpecialPower == ShuyanSpecialPowers.KiFist || CurrentSpecialPower == ShuyanSpecialPowers.SpiritShield) {
			Multiplier = 1.5f;
		}
		return Multiplier * PlaymakerDamageMultiplier;
	}

	float CalculateTakeDamage(float Damage, bool IgnoreResistance) {
		float DamageMultiplier = DamageReductionFromUpgrade;
		// SpiritShield wipes the whole hit, otherwise the upgrade reduction applies, e.g. 20
		// damage at 0.8 gives 16.
		if (!IgnoreResistance && CurrentSpecialPower == ShuyanSpecialPowers.SpiritShield) {
			DamageMultiplier = 0;
		}
		return Damage * DamageMultiplier;
	}

	public void AddHealth(float HealthValue) {
		// Healing is capped at MaxHealth, e.g. 249 + 5 with a maximum of 250 gives 250.
		CurrentHealth = Mathf.Min(MaxHealth, CurrentHealth + HealthValue);
	}

	public void TakeDamage(float Damage, bool DOTDamage) {
		// Any positive hit breaks the combo, even one the shield then reduces to 0.
		if (Damage > 0 && !Invulnurable) {
			ResetComboHitCount();

			if (!DOTDamage) {
				// Debuff ticks skip this step, so shields and upgrades do not reduce them.
				Damage = CalculateTakeDamage(Damage, false);
			}

			// Health never goes below 0; the damage event is sent after Die, so listeners also see
			// the killing blow.
			CurrentHealth = Mathf.Max(0, CurrentHealth - Damage);
			if (CurrentHealth <= 0) {
				Die(DOTDamage);
			}

			shuyanReceivedDamage.Damage = Damage;
			EventManager.Instance.SendEvent<ShuyanReceivedDamage>(shuyanReceivedDamage);
		}
	}

	public void PlayStepSound() {
		AudioManager.PlaySfx(SfxType.Steps, 1);
	}

	public void PlayPainSound(BaseAttackMove.HitEffectTypes SoundEffectType) {
		// SoftEffect hits, and any other type, play no pain sound.
		if (SoundEffectType == BaseAttackMove.HitEffectTypes.LightEffect) {
			AudioManager.PlaySfx(SfxType.LightPain_Female1, 1);
		}
		else if (SoundEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect) {
			AudioManager.PlaySfx(SfxType.HeavyPain_Female1, 1);
		}
	}

	public void PlayGruntSound(BaseAttackMove AttackMove) {
		if (AttackMove == null) {
			return;
		}
		if (AttackMove.SoundEffectType == BaseAttackMove.HitEffectTypes.LightEffect) {
			AudioManager.PlaySfx(SfxType.LightGrunt_Female1, 1);
		}
		else if (AttackMove.SoundEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect) {
			AudioManager.PlaySfx(SfxType.HeavyGrunt_Female1, 1);
		}
	}

	public void PlayAttackHitSound(BaseAttackMove AttackMove) {
		AudioManager.PlaySfx(SfxType.AttackHit, 1);
	}
	
	public void PlayWooshSound() {
		AudioManager.PlaySfx(SfxType.Whoosh, 1);
	}

	void Die(bool DOTDamage) {
		Dead = true;
		
		// Death is handed to whichever controller is enabled, combat first, and the transition
		// material is removed.
		if (CombatController && CombatController.enabled) {
			CombatController.Die(DOTDamage);
		}
		else if (FocusController && FocusController.enabled) {
			FocusController.FocusDie(DOTDamage);
		}
		ReturnDefaultShaderState();
	}
	public void ShowBlockParticle(BaseAttackMove AttackMove, bool Perfect = false, bool Final = false) {
		// High attacks show the impact at the high block point, all others at the low one; a
		// perfect final block uses the defense impact, and every impact faces opposite the
		// character's forward.
		if (BaseAttackMove.isHighAttack(AttackMove)) {
			if (Perfect) {
				if (Final) {
					Singleton<FeedbackManager>.Instance.ShowPerfectDefenseImpact(HighBlockPoint.position, Quaternion.LookRotation(-ShuyanTransform.forward));
				} else {
					Singleton<FeedbackManager>.Instance.ShowPerfectBlockImpact(HighBlockPoint.position, Quaternion.LookRotation(-ShuyanTransform.forward));
				}
			} else {
				Singleton<FeedbackManager>.Instance.ShowBlockImpact(HighBlockPoint.position, Quaternion.LookRotation(-ShuyanTransform.forward));
			}
		} else {
			if (Perfect) {
				if (Final) {
					Singleton<FeedbackManager>.Instance.ShowPerfectDefenseImpact(LowBlockPoint.position, Quaternion.LookRotation(-ShuyanTransform.forward));
				} else {
					Singleton<FeedbackManager>.Instance.ShowPerfectBlockImpact(LowBlockPoint.position, Quaternion.LookRotation(-ShuyanTransform.forward));
				}
			} else {
				Singleton<FeedbackManager>.Instance.ShowBlockImpact(LowBlockPoint.position, Quaternion.LookRotation(-ShuyanTransform.forward));
			}
		}
	}

	public void ShowTakeHitParticle(BaseAttackMove AttackMove, Quaternion Rotation) {
		Transform HitPoint = GetAttackHitPoint(AttackMove);
		// Effect types without a case show nothing.
		switch (AttackMove.HitEffectType) {
			case BaseAttackMove.HitEffectTypes.LightEffect:
				Singleton<FeedbackManager>.Instance.ShowLightHitImpact(HitPoint.position, Rotation);
				break;
			case BaseAttackMove.HitEffectTypes.HeavyEffect:
				Singleton<FeedbackManager>.Instance.ShowHeavyHitImpact(HitPoint.position, Rotation);
				break;
			case BaseAttackMove.HitEffectTypes.SoftEffect:
				Singleton<FeedbackManager>.Instance.ShowSoftHitImpact(HitPoint.position, Rotation);
				break;
		}
	}

	Transform GetAttackHitPoint(BaseAttackMove AttackMove) {
		// The left head point is the fallback for HeadBottom and for any unlisted target position.
		Transform HitPoint = LeftHeadHitPoint;
		switch (AttackMove.TargetPosition) {
			case BaseAttackMove.TargetPositionTypes.HeadLeft:
			case BaseAttackMove.TargetPositionTypes.HeadBottom:
				HitPoint = LeftHeadHitPoint;
				break;
			case BaseAttackMove.TargetPositionTypes.HeadRight:
				HitPoint = RightHeadHitPoint;
				break;
			case BaseAttackMove.TargetPositionTypes.LowLeft:
				HitPoint = LeftLegHitPoint;
				break;
			case BaseAttackMove.TargetPositionTypes.LowRight:
				HitPoint = RightLegHitPoint;
				break;
		}
		return HitPoint;
	}

	Transform GetBodyPartTransform(BaseAttackMove AttackMove) {
		// The left hand is the fallback for unlisted body parts.
		Transform BodyPart = TrailPoint_LeftHand;
		switch (AttackMove.BodyPart) {
			case BaseAttackMove.AttackBodyPartTypes.LeftHand:
				BodyPart = TrailPoint_LeftHand;
				break;
			case BaseAttackMove.AttackBodyPartTypes.RightHand:
				BodyPart = TrailPoint_RightHand;
				break;
			case BaseAttackMove.AttackBodyPartTypes.LeftFoot:
				BodyPart = TrailPoint_LeftFoot;
				break;
			case BaseAttackMove.AttackBodyPartTypes.RightFoot:
				BodyPart = TrailPoint_RightFoot;
				break;
		}
		return BodyPart;
	}

	public void ShowAttackMissedEffect(BaseAttackMove AttackMove) {
		Transform BodyPart = GetBodyPartTransform(AttackMove);
		Singleton<FeedbackManager>.Instance.ShowAttackMissedEffect(BodyPart.position, BodyPart.rotation);
	}

	public void ShowTrailEffect(BaseAttackMove AttackMove) {
		// Both trails are hidden first, so only one shows at a time; any type other than
		// HardKungFu gets the soft trail.
		DisableTrail();
		Transform BodyPart = GetBodyPartTransform(AttackMove);
		if (AttackMove.TrailEffectType == BaseAttackMove.TrailEffectTypes.HardKungFu) {
			ShowHardTrail(BodyPart);
		}
		else {
			ShowSoftTrail(BodyPart);
		}
	}

	void ShowHardTrail(Transform TrailPosition) {
		// The trail is created once, then reused and moved to the new body part on each call.
		if (HardTrailEffect == null) {
			HardTrailEffect = Singleton<FeedbackManager>.Instance.CreateShuyanHardTrailEffect(TrailPosition.position, Quaternion.identity);
		}
		if (HardTrailEffect) {
			HardTrailEffect.transform.position = TrailPosition.position;
			HardTrailEffect.transform.parent = TrailPosition;
			HardTrailEffect.SetActive(true);
		}
	}

	void ShowSoftTrail(Transform TrailPosition) {
		if (SoftTrailEffect == null) {
			SoftTrailEffect = Singleton<FeedbackManager>.Instance.CreateShuyanSoftTrailEffect(TrailPosition.position, Quaternion.identity);
		}
		if (SoftTrailEffect) {
			SoftTrailEffect.transform.position = TrailPosition.position;
			SoftTrailEffect.transform.parent = TrailPosition;
			SoftTrailEffect.SetActive(true);
		}
	}
	
	public void ShowTrail() {
		BaseAttackMove AttackMove = GetCurrentAttack();
		if (AttackMove) {
			ShowTrailEffect(AttackMove);
		}
	}

	public BaseAttackMove GetCurrentAttack() {
		BaseAttackMove AttackMove = null;
		// In focus mode the focus controller is asked first, and its technique move is used during
		// a sequence; otherwise the combat controller's attack is used, and null when neither
		// controller is enabled.
		if (FocusController && FocusController.enabled) {
			if (FocusController.InSequence) {
				AttackMove = FocusController.CurrentTechniqueMove;
			}
			else {
				AttackMove = FocusController.CurrentAttack;
			}
		}
		else if (CombatController && CombatController.enabled) {
			AttackMove = CombatController.CurrentAttack;
		}
		return AttackMove;
	}

	public void DisableTrail() {
		if (HardTrailEffect) {
			HardTrailEffect.SetActive(false);
		}
		if (SoftTrailEffect) {
			SoftTrailEffect.SetActive(false);
		}
	}

	public void ShowCombatRollDustEffect() {
		// The dust object is created and parented once, then replayed on later calls.
		if (RollDustEffect == null) {
			RollDustEffect = Singleton<FeedbackManager>.Instance.CreateShuyanRollDustEffect(ShuyanTransform.position);
			if (RollDustEffect) {
				RollDustEffect.gameObject.transform.parent = ShuyanTransform;
			}
		}
		if (RollDustEffect) {
			RollDustEffect.GetComponent<ParticleSystem>().Play();
		}
	}

	public void DisableCombatRollDustEffect() {
		if (RollDustEffect) {
			RollDustEffect.GetComponent<ParticleSystem>().Stop();
		}
	}

	public void FalltoTheGround() {
		if (ShuyanTransform) {
			Singleton<FeedbackManager>.Instance.ShowSimpleFallDust(ShuyanTransform.position);
		}
		AudioManager.PlaySfx(SfxType.BodyFall, 1);
	}

	public void ShowRunDustEffect() {
		if (RunDustEffect == null) {
			RunDustEffect = Singleton<FeedbackManager>.Instance.CreateShuyanRunDustEffect(ShuyanTransform.position);
			if (RunDustEffect) {
				RunDustEffect.gameObject.transform.parent = ShuyanTransform;
			}
		}
		if (RunDustEffect) {
			RunDustEffect.GetComponent<ParticleSystem>().Play();
		}
	}

	public void DisableRunDustEffect() {
		if (RunDustEffect) {
			RunDustEffect.GetComponent<ParticleSystem>().Stop();
		}
	}

	public void ShowFocusRunActiveEffect() {
		// A running effect is stopped, so a new call restarts the full 15 s.
		if (EffectOnShuyan != null) {
			StopCoroutine(EffectOnShuyan);
		}
		EffectOnShuyan = FocusRunActiveEffect();
		StartCoroutine(EffectOnShuyan);
	}

	public void DisableFocusRunActiveEffect() {
		if (EffectOnShuyan != null) {
			StopCoroutine(EffectOnShuyan);
		}
		EffectOnShuyan = null;
		ReturnDefaultShaderState();
	}
	
	//Frenzy Mode Transition shader switching
	public void ShowFrenzyTransitionShader() {
		ShuyanRenderer.material = FrenzyTranstionMaterial;
		Singleton<FeedbackManager>.Instance.TransitionCameraZoom(true);
		// The aura is spawned at ground height under the spine, then parented and moved to 0.02
		// above the character's origin.
		Vector3 FakeSpinePoint = SpinePoint.position;
		FakeSpinePoint.y = 0;
		TransitionAuraEffect = Singleton<FeedbackManager>.Instance.ShowFrenzyTransitionAura(FakeSpinePoint);
		TransitionAuraEffect.transform.parent = ShuyanTransform;
		TransitionAuraEffect.transform.localPosition = new Vector3(0, 0.02f, 0);
	}

	//Focus Mode Transition shader switching
	public void ShowFocusTransitionShader() {
		ShuyanRenderer.material = FocusTranstionMaterial;
		Singleton<FeedbackManager>.Instance.TransitionCameraZoom(true);
		Vector3 FakeSpinePoint = SpinePoint.position;
		FakeSpinePoint.y = 0;
		TransitionAuraEffect = Singleton<FeedbackManager>.Instance.ShowFocusTransitionAura(FakeSpinePoint);
		TransitionAuraEffect.transform.parent = ShuyanTransform;
		TransitionAuraEffect.transform.localPosition = new Vector3(0, 0.02f, 0);
	}
	
	public void SwitchBlindFightMaterial() {
		ShuyanRenderer.material = BlindFightMaterial;
	}

	//Return to default shader
	public void ReturnDefaultShaderState() {
		// The outline width is applied again after the swap, because the default material does not
		// keep the value set on the earlier instance.
		ShuyanRenderer.material = DefaultMaterial;
		Singleton<FeedbackManager>.Instance.TransitionCameraZoom(false);
		SwitchMaterialForGameMode();
		if (TransitionAuraEffect) {
			Destroy(TransitionAuraEffect);
		}
	}
	
	// Victory animation
	public void StartVictoryAnimation() {
		// Victory animation 5 is used when no LevelObjectivesManager exists; otherwise the victory
		// type's enum value picks the animation.
		int VictoryAnimationNo = 5;
		if (LevelObjectivesManager.Instance != null) {
			VictoryAnimationNo = (int)LevelObjectivesManager.Instance.victoryType;
		}
		ShuyanAnimator.SetInteger(VictoryNoId, VictoryAnimationNo);
		ShuyanAnimator.SetTrigger(VictoryId);

	}
	
	// Shuyan transform copy from another object
	public void TeleportShuyan(Transform TargetTransform) {
		// Sets the transform directly rather than moving through the rigidbody.
		ShuyanTransform.position = TargetTransform.position;
		ShuyanTransform.rotation = TargetTransform.rotation;
	}

	public void SnapToTarget(Vector3 TargetPosition) {
		if (Snapper != null) {
			StopCoroutine(Snapper);
		}
		Snapper = SnapToTargetCoroutine(TargetPosition);
		StartCoroutine(Snapper);
	}

	IEnumerator SnapToTargetCoroutine(Vector3 TargetPosition) {
		float EaseTime = 0;
		float EaseRate = 6;
		// EaseTime grows by 6 * deltaTime each frame, so the snap takes about a sixth of a second
		// (10 frames at 60 fps). Each step interpolates from the current position, and Lerp clamps
		// the fraction to 1, so the last step lands exactly on the target.
		while (EaseTime < 1) {
			EaseTime += Time.deltaTime * EaseRate;
			ShuyanTransform.position = Vector3.Lerp(ShuyanTransform.position, TargetPosition, EaseTime);
			yield return new WaitForEndOfFrame();
		}
		Snapper = null;
	}

	IEnumerator FocusRunActiveEffect() {
		// The focus transition material is kept for 15 s of level time, then the default state is
		// restored.
		float EndTime = Time.timeSinceLevelLoad + 15;
		ShuyanRenderer.material = FocusTranstionMaterial;
		while (EndTime > Time.timeSinceLevelLoad) {
			yield return null;
		}
		ReturnDefaultShaderState();
		EffectOnShuyan = null;
	}
}
