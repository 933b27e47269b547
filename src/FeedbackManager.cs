/*
 * Central point for combat feedback: gameplay code calls these methods to spawn copies of prefabs
 * assigned in the Inspector, or to forward calls to the HUD controllers, the screen flash and the
 * game camera. Start looks up the ScreenFlash, FocusHUDController and HUDController once, and each
 * forwarding method checks its cached reference, so the call does nothing if that component was
 * not in the scene at Start. Every Instantiate is guarded by a null check on its prefab, so an
 * empty slot produces nothing, and methods that return the instance return null in that case.
 * Special-power and aura methods pair a one-shot activate effect with a loop effect and return
 * only the loop.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Other scripts reach this class through the Singleton base, as the shown code does with
/// Singleton&lt;GameManager&gt;.Instance.
/// </summary>
public class FeedbackManager : Singleton<FeedbackManager>
{
	public GameObject TappedOnGround;
	
	public GameObject Block;
	
	public GameObject PerfectBlock;
	
	public GameObject PerfectDefense;
	
	public GameObject ShuyanRunDust;
	
	public GameObject ShuyanRollDust;
	
	public GameObject SimpleFallDust;
	
	/// <summary>
	/// BottomIndicator, like the dust, poison, teleport and power prefabs, is spawned with the
	/// prefab's own rotation, so callers control only the position.
	/// </summary>
	public GameObject BottomIndicator;
	
	[Header("Hit Impacts")]
	public GameObject LightHitImpact;
	
	public GameObject HeavyHitImpact;
	
	public GameObject SoftHitImpact;
	
	public GameObject AttackMissed;
	
	[Header("AttackIndicators")]
	public GameObject EnemyArenaLightAttackIndicator;
	
	public GameObject EnemyArenaHeavyAttackIndicator;
	
	public GameObject EnemyFocusLightAttackIndicator;
	
	public GameObject EnemyFocusHeavyAttackIndicator;
	
	[Header("Trails")]
	public GameObject SwipeTrail;
	
	public GameObject EnemyAttackTrail;
	
	public GameObject ShuyanHardTrail;
	
	public GameObject ShuyanSoftTrail;
	
	[Header("Special")]
	public GameObject CrackGround;
	
	public GameObject ChargeSonic;
	
	public GameObject ChargeTail;
	
	public GameObject PoisonedIndicator;
	
	[Header("Magic Power Effects")]
	public GameObject GanbataarHealingActivate;
	
	/// <summary>
	/// Each Activate prefab is spawned once with its Y taken from the prefab's own position. Its
	/// Loop partner keeps the full caller position and is returned so the caller holds the only
	/// reference.
	/// </summary>
	public GameObject InnerHealingActivate;
	public GameObject InnerHealingLoop;
	
	public GameObject SpiritShieldActivate;
	public GameObject SpiritShieldLoop;
	
	public GameObject KiFistActivate;
	public GameObject KiFistLoop;
	
	[Header("Hard / Soft Effects")]
	public GameObject FrenzyActivate;
	public GameObject FrenzyLoop;
	
	public GameObject FocusActivate;
	public GameObject FocusLoop;
	
	[Header("Power Up Icons")]
	public Sprite[] PowerIcons;
	
	[Header("Teleport Effects")]
	public GameObject EnemyTeleportIn;
	public GameObject EnemyTeleportOut;
	
	
	/// <summary>
	/// Cached in Start. Stays null when no ScreenFlash exists, which makes ScreenTakeDamageFlash do
	/// nothing.
	/// </summary>
	private ScreenFlash ScreenFlashObj;
	
	/// <summary>
	/// Both HUD references are filled once in Start. Every HUD forwarder below checks its reference
	/// before each call.
	/// </summary>
	private FocusHUDController FocusHudControllerScript;
	private HUDController HudControllerScript;
	
	protected override void Awake()
	{		
	}
	
	// Use this for initialization
	void Start ()
	{
		// FindObjectOfType scans the scene only here, so the per-hit methods stay cheap. A HUD or
		// flash created after Start is never picked up.
		ScreenFlashObj = FindObjectOfType<ScreenFlash>();
		
		FocusHudControllerScript = FindObjectOfType<FocusHUDController>();
		
		HudControllerScript = FindObjectOfType<HUDController>();
	}
	
	public void EnableFinishingMomentEffect()
	{
	}
	
	public void DisableFinishingMomentEffect()
	{
	}
	
	/// <summary>
	/// Passes intensity through with a fixed 0.4 as the second Shake argument. It does nothing
	/// while GameManager has no gameCamera.
	/// </summary>
	public void ShakeCamera(float intensity)
	{
		if(Singleton<GameManager>.Instance.gameCamera)
		{
			Singleton<GameManager>.Instance.gameCamera.CameraShake.Shake(intensity, .4f);
		}
	}
	
	/// <summary>
	/// This method and ShowSwipeTrail only relay a flag to the game camera and skip silently when
	/// no camera is set.
	/// </summary>
	public void TransitionCameraZoom(bool Enable)
	{
		if(Singleton<GameManager>.Instance.gameCamera)
		{
			Singleton<GameManager>.Instance.gameCamera.ResourceTransitionCamera(Enable);
		}
	}
	
	public void ShowSwipeTrail(bool Active)
	{
		if(Singleton<GameManager>.Instance.gameCamera)
		{
			Singleton<GameManager>.Instance.gameCamera.ShowSwipeTrail(Active);
		}
	}
			
	/// <summary>
	/// Always uses HeavyFlash, whatever damage was taken.
	/// </summary>
	public void ScreenTakeDamageFlash()
	{
		if(ScreenFlashObj)
		{
			ScreenFlashObj.ShowFlash(ScreenFlash.FlashIntensity.HeavyFlash);
		}
	}
	
	public void ShowTappedOnGroundEffect(Vector3 Position)
	{
		// Vector3 is a struct, so raising Position by 0.02 changes only this copy, not the
		// caller's vector.
		Position.y += 0.02f;
		
		if(TappedOnGround)
		{
			GameObject obj = Instantiate(TappedOnGround, Position, Quaternion.identity) as GameObject;
		}
	}
	
	public void ShowSimpleFallDust(Vector3 Position)
	{
		if(SimpleFallDust)
		{
			// Ignores any caller rotation and always uses a fixed 90-degree rotation about X.
			GameObject obj = Instantiate(SimpleFallDust, Position, Quaternion.Euler(90.0f, 0.0f, 0.0f)) as GameObject;
		}
	}
	
	/// <summary>
	/// The impact, miss and block methods spawn at the exact pose given and return nothing, so
	/// callers cannot reach the instance afterwards.
	/// </summary>
	public void ShowLightHitImpact(Vector3 Position, Quaternion Rotation)
	{
		if(LightHitImpact)
		{
			GameObject obj = Instantiate(LightHitImpact, Position, Rotation) as GameObject;
		}
	}
	
	public void ShowHeavyHitImpact(Vector3 Position, Quaternion Rotation)
	{
		if(HeavyHitImpact)
		{
			GameObject obj = Instantiate(HeavyHitImpact, Position, Rotation) as GameObject;
		}
	}
	
	public void ShowSoftHitImpact(Vector3 Position, Quaternion Rotation)
	{
		if(SoftHitImpact)
		{
			GameObject obj = Instantiate(SoftHitImpact, Position, Rotation) as GameObject;
		}
	}
	
	public void ShowAttackMissedEffect(Vector3 Position, Quaternion Rotation)
	{
		if(AttackMissed)
		{
			GameObject obj = Instantiate(AttackMissed, Position, Rotation) as GameObject;
		}
	}
	
	public void ShowBlockImpact(Vector3 Position, Quaternion Rotation)
	{
		if(Block)
		{
			GameObject obj = Instantiate(Block, Position, Rotation) as GameObject;
		}
	}
	
	public void ShowPerfectBlockImpact(Vector3 Position, Quaternion Rotation)
	{
		if(PerfectBlock)
		{
			GameObject obj = Instantiate(PerfectBlock, Position, Rotation) as GameObject;
		}
	}
	
	public void ShowPerfectDefenseImpact(Vector3 Position, Quaternion Rotation)
	{
		if(PerfectDefense)
		{
			GameObject obj = Instantiate(PerfectDefense, Position, Rotation) as GameObject;
		}
	}
	
	/// <summary>
	/// The Create* methods return the new instance, or null when the prefab slot is empty. Callers
	/// must null-check the result before using it.
	/// </summary>
	public GameObject CreateEnemyTrailEffect(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(EnemyAttackTrail)
		{
			obj = Instantiate(EnemyAttackTrail, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateSwipeTrailEffect()
	{
		GameObject obj = null;
		
		if(SwipeTrail)
		{
			// Instantiate with no position or rotation keeps the prefab's own transform values.
			obj = Instantiate(SwipeTrail) as GameObject;
		}
		
		return obj;
	}
	
	/// <summary>
	/// There are four indicator variants (arena or focus, light or heavy), and the caller picks
	/// which one to use. All of them spawn at the supplied pose.
	/// </summary>
	public GameObject CreateEnemyArenaLightAttackIndicator(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(EnemyArenaLightAttackIndicator)
		{
			obj = Instantiate(EnemyArenaLightAttackIndicator, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateEnemyArenaHeavyAttackIndicator(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(EnemyArenaHeavyAttackIndicator)
		{
			obj = Instantiate(EnemyArenaHeavyAttackIndicator, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateEnemyFocusLightAttackIndicator(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(EnemyFocusLightAttackIndicator)
		{
			obj = Instantiate(EnemyFocusLightAttackIndicator, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateEnemyFocusHeavyAttackIndicator(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(EnemyFocusHeavyAttackIndicator)
		{
			obj = Instantiate(EnemyFocusHeavyAttackIndicator, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateShuyanHardTrailEffect(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(ShuyanHardTrail)
		{
			obj = Instantiate(ShuyanHardTrail, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateShuyanSoftTrailEffect(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(ShuyanSoftTrail)
		{
			obj = Instantiate(ShuyanSoftTrail, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateShuyanRollDustEffect(Vector3 Position)
	{
		GameObject obj = null;
		
		if(ShuyanRollDust)
		{
			// Only the position comes from the caller. The rotation is copied from the prefab
			// asset.
			obj = Instantiate(ShuyanRollDust, Position, ShuyanRollDust.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateShuyanRunDustEffect(Vector3 Position)
	{
		GameObject obj = null;
		
		if(ShuyanRunDust)
		{
			obj = Instantiate(ShuyanRunDust, Position, ShuyanRunDust.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject CreateBottomIndicator(Vector3 Position)
	{
		GameObject obj = null;
		
		if(BottomIndicator)
		{
			obj = Instantiate(BottomIndicator, Position, BottomIndicator.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	/// <summary>
	/// ComboCount is forwarded unchanged. Any formatting or range handling belongs to
	/// HUDController.
	/// </summary>
	public void ShowComboHit(int ComboCount)
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowHitCombo(ComboCount);
		}
	}
	
	public void ShowGreetSuccess()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowGreetSuccess();
		}
	}
	
	public void ShowGreetEarly()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowGreetEarly();
		}
	}
	
	public void ShowPerfectBlock()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowPerfectBlock();
		}
	}
	
	public void ShowKiStun()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowKiStun();
		}
	}
	
	public void ShowBullrush()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowBullrush();
		}
	}
	
	public void ShowPerfectDefense()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowPerfectDefense();
		}
	}
	
	public void ShowPerfectGreet()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowPerfectGreet();
		}
	}
	
	public void ShowPerfectGreetCounter()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowPerfectGreetCounter();
		}
	}
	
	/// <summary>
	/// The tutorial, tap, block and combo-UI calls go to FocusHUDController, not HUDController.
	/// </summary>
	public void ShowInputTutorialUI(bool IsBlock, bool IsHigh, string TutorialText)
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.ShowInputTutorialUI(IsBlock, IsHigh, TutorialText);
		}
	}
	
	public void HideInputTutorialUI()
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.HideInputTutorialUI();
		}
	}
	
	public void ShowFocusTapResponse(bool High)
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.ShowFocusTapResponse(High);
		}
	}
	
	public void ShowFocusBlockResponse()
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.ShowFocusBlockResponse();
		}
	}
	
	public void HideFocusBlockResponse()
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.HideFocusBlockResponse();
		}
	}
	
	public void ShowComboUI(FocusAttackMove CurrentAttack)
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.ShowComboUI(CurrentAttack);
		}
	}
	
	/// <summary>
	/// Combo names go to HUDController, while ShowComboUI above goes to FocusHUDController.
	/// </summary>
	public void ShowComboName(string ComboName)
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowComboName(ComboName);
		}
	}
	
	public void ShowBlockBroken()
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowBlockBroken();
		}
	}
	
	/// <summary>
	/// Shows nothing when the number has no mapping or no HUD exists. For example, TechNo 3
	/// resolves through key PIERCING_NEEDLES, and TechNo 7 yields an empty name, so the method
	/// returns silently.
	/// </summary>
	public void ShowTechniqueName(int TechNo)
	{
		string TechName = GetTechniqueName(TechNo);
		
		if(!string.IsNullOrEmpty(TechName) && HudControllerScript)
		{
			HudControllerScript.ShowTechniqueName(TechName);
		}
	}
	
	/// <summary>
	/// Only 1 to 4 are mapped; any other number returns string.Empty. The literal name in each case
	/// is a fallback used when localization gives nothing.
	/// </summary>
	string GetTechniqueName(int TechNo)
	{
		string name = string.Empty;
		string id = string.Empty;
		
		switch(TechNo)
		{
			case 1:
				id = "CHAIN_STRIKES";	//Localization key
				name = "Chain Strikes"; //Original Tutorial name, kept for backup
			break;
			
			case 2:
				id = "FOE_BENDER";	//Localization key
				name = "Foe Bender";	//Original Tutorial name, kept for backup
			break;
			
			case 3:
				id = "PIERCING_NEEDLES";	//Localization key
				name = "Piercing Needles";	//Original Tutorial name, kept for backup
			break;
			
			case 4:
				id = "POISE_BREAKER";	//Localization key
				name = "Poise Breaker";	//Original Tutorial name, kept for backup
			break;
		}
		
		//Fetch the name from the localization dictionary if one exists
		if(!string.IsNullOrEmpty(id) && LocalizationManager.Instance)
		{
			// The localized value replaces the fallback only when it is non-empty. A missing key
			// or a missing LocalizationManager therefore still shows the literal name, e.g. "Chain
			// Strikes" for TechNo 1.
			string localizedName = LocalizationManager.Instance.GetValue(id);
			
			if(!string.IsNullOrEmpty(localizedName))
			{
				name = localizedName;
			}
		}
		
		return name;
	}
	
	public void ShowCrackGround(Vector3 Position, Quaternion Rotation)
	{
		if(CrackGround)
		{
			GameObject obj = Instantiate(CrackGround, Position, Rotation) as GameObject;
		}
	}
	
	/// <summary>
	/// Despite the Show prefix, this method and ShowChargeTail return the instance (or null), like
	/// the Create methods.
	/// </summary>
	public GameObject ShowChargeSonic(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(ChargeSonic)
		{
			obj = Instantiate(ChargeSonic, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	public GameObject ShowChargeTail(Vector3 Position, Quaternion Rotation)
	{
		GameObject obj = null;
		
		if(ChargeTail)
		{
			obj = Instantiate(ChargeTail, Position, Rotation) as GameObject;
		}
		
		return obj;
	}
	
	/// <summary>
	/// Returned to the caller and spawned with the prefab's rotation.
	/// </summary>
	public GameObject ShowPoisonedIndicator(Vector3 Position)
	{
		GameObject obj = null;
		
		if(PoisonedIndicator)
		{
			obj = Instantiate(PoisonedIndicator, Position, PoisonedIndicator.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	#region Shuyan Skill
	
	/// <summary>
	/// Reuses the InnerHealing one-shot activate effect only. No loop is spawned and nothing is
	/// returned.
	/// </summary>
	public void ShowHealingPoolEffect(Vector3 Position)
	{
		ShowInnerHealingActivate(Position);
	}
	
	
	/// <summary>
	/// Only X and Z come from the argument. For example, argument (3, 1.5, -2) with a prefab Y of
	/// 0.1 spawns at (3, 0.1, -2), so the effect height does not follow the caller's height.
	/// </summary>
	public void ShowGanbataarHealingEffect(Vector3 Position)
	{
		if(GanbataarHealingActivate)
		{
			//Clone the pos and TWEAK it's Y height to match the height of the effect prefab.
			Vector3 TempPosition = Position;
			TempPosition.y = GanbataarHealingActivate.transform.position.y;
			
			GameObject obj = Instantiate(GanbataarHealingActivate, TempPosition, GanbataarHealingActivate.transform.rotation) as GameObject;
		}
	}
	
	/// <summary>
	/// The loop helpers keep the caller's full position, including Y, unlike the activate helpers,
	/// which swap in the prefab's Y.
	/// </summary>
	GameObject ShowInnerHealingLoop(Vector3 Position)
	{	
		GameObject obj = null;
		
		if(InnerHealingLoop)
		{
			obj = Instantiate(InnerHealingLoop, Position, InnerHealingLoop.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	void ShowInnerHealingActivate(Vector3 Position)
	{
		if(InnerHealingActivate)
		{
			//Clone the pos and TWEAK it's Y height to match the height of the effect prefab.
			Vector3 TempPosition = Position;
			TempPosition.y = InnerHealingActivate.transform.position.y;
			
			GameObject obj = Instantiate(InnerHealingActivate, TempPosition, InnerHealingActivate.transform.rotation) as GameObject;
		}
	}
	
	GameObject ShowSpiritShieldLoop(Vector3 Position)
	{
		GameObject obj = null;
		
		if(SpiritShieldLoop)
		{
			obj = Instantiate(SpiritShieldLoop, Position, SpiritShieldLoop.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	void ShowSpiritShieldActivate(Vector3 Position)
	{	
		if(SpiritShieldActivate)
		{
			//Clone the pos and TWEAK it's Y height to match the height of the effect prefab.
			Vector3 TempPosition = Position;
			TempPosition.y = SpiritShieldActivate.transform.position.y;
			
			GameObject obj = Instantiate(SpiritShieldActivate, TempPosition, SpiritShieldActivate.transform.rotation) as GameObject;
		}
	}
	
	GameObject ShowKiFistLoop(Vector3 Position)
	{
		GameObject obj = null;
		
		if(KiFistLoop)
		{
			obj = Instantiate(KiFistLoop, Position, KiFistLoop.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	void ShowKiFistActivate(Vector3 Position)
	{	
		if(KiFistActivate)
		{
			//Clone the pos and TWEAK it's Y height to match the height of the effect prefab.
			Vector3 TempPosition = Position;
			TempPosition.y = KiFistActivate.transform.position.y;
			
			GameObject obj = Instantiate(KiFistActivate, TempPosition, KiFistActivate.transform.rotation) as GameObject;
		}
	}
	#endregion
	
	#region HardSoft Mode
	GameObject ShowFocusLoop(Vector3 Position)
	{
    	GameObject obj = null;
		
		if(FocusLoop)
		{
			obj = Instantiate(FocusLoop, Position, FocusLoop.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	void ShowFocusActivate(Vector3 Position)
	{	
		if(FocusActivate)
		{
			//Clone the pos and TWEAK it's Y height to match the height of the effect prefab.
			Vector3 TempPosition = Position;
			TempPosition.y = FocusActivate.transform.position.y;
			
			GameObject obj = Instantiate(FocusActivate, TempPosition, FocusActivate.transform.rotation) as GameObject;
		}
	}
	
	GameObject ShowFrenzyLoop(Vector3 Position)
	{
		GameObject obj = null;
		
		if(FrenzyLoop)
		{
			obj = Instantiate(FrenzyLoop, Position, FrenzyLoop.transform.rotation) as GameObject;
		}
		
		return obj;
	}
	
	void ShowFrenzyActivate(Vector3 Position)
	{	
		if(FrenzyActivate)
		{
			//Clone the pos and TWEAK it's Y height to match the height of the effect prefab.
			Vector3 TempPosition = Position;
			TempPosition.y = FrenzyActivate.transform.position.y;
			
			GameObject obj = Instantiate(FrenzyActivate, TempPosition, FrenzyActivate.transform.rotation) as GameObject;
		}
	}
	#endregion
	
	/// <summary>
	/// Shows the power on the HUD, then spawns the activate and loop pair at Shuyan's current
	/// position. Unlike the camera methods, it reads GameManager's Shuyan without a null check, so
	/// it must be called only while Shuyan exists.
	/// </summary>
	public GameObject ShowShuyanSpecialPower(Shuyan.ShuyanSpecialPowers ShuyanPower)
	{
		if(HudControllerScript)
		{
			HudControllerScript.ShowShuyanPower(ShuyanPower);
		}
		
		Vector3 ShuyanPosition = Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position;
		Transform ShuyanTransform = Singleton<GameManager>.Instance.Shuyan.ShuyanTransform;
		
		GameObject SpecialPowerLoop = null;
		
		// Any power not listed gets only the HUD display and a null return. A listed power also
		// returns null if its loop prefab slot is empty.
		switch(ShuyanPower)
		{
			case Shuyan.ShuyanSpecialPowers.InnerHealing:
				ShowInnerHealingActivate(ShuyanPosition);
				SpecialPowerLoop = ShowInnerHealingLoop(ShuyanPosition);
			break;
			
			case Shuyan.ShuyanSpecialPowers.SpiritShield:
				ShowSpiritShieldActivate(ShuyanPosition);
				SpecialPowerLoop = ShowSpiritShieldLoop(ShuyanPosition);
			break;
			
			case Shuyan.ShuyanSpecialPowers.KiFist:
				ShowKiFistActivate(ShuyanPosition);
				SpecialPowerLoop = ShowKiFistLoop(ShuyanPosition);
			break;
		}
		
		return SpecialPowerLoop;
		
	}
	
	/// <summary>
	/// Plays the one-shot activate effect and returns the new loop aura. The Max variant below
	/// replays only the activate effect and creates no second loop.
	/// </summary>
	public GameObject ShowFrenzyTransitionAura(Vector3 Position)
	{
		ShowFrenzyActivate(Position);
		return ShowFrenzyLoop(Position);
	}
	
	public void ShowFrenzyMaxEffect(Vector3 Position)
	{
		ShowFrenzyActivate(Position);
	}
	
	/// <summary>
	/// Same pattern as Frenzy: activate effect plus a returned loop. ShowFocusMaxEffect replays
	/// only the activate effect.
	/// </summary>
	public GameObject ShowFocusTransitionAura(Vector3 Position)
	{
		ShowFocusActivate(Position);
		return ShowFocusLoop(Position);
	}
	
	public void ShowFocusMaxEffect(Vector3 Position)
	{
		ShowFocusActivate(Position);
	}
	
	/// <summary>
	/// FillAmount is forwarded as given. No clamping happens here.
	/// </summary>
	public void UpdateShuyanSpecialPowerTimer(float FillAmount)
	{
		if(HudControllerScript)
		{
			HudControllerScript.UpdateShuyanPowerTimer(FillAmount);
		}
	}
	
	public void HideShuyanSpecialPower()
	{
		if(HudControllerScript)
		{
			HudControllerScript.HideShuyanPower();
		}
	}
	
	/// <summary>
	/// Enemy power display and its timer go to FocusHUDController, while Shuyan's power uses
	/// HUDController.
	/// </summary>
	public void ShowEnemySpecialPower(EnemyBase.EnemySpecialPowers EnemyPower)
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.ShowEnemyPower(EnemyPower);
		}
	}
	
	public void UpdateEnemySpecialPowerTimer(float FillAmount)
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.UpdateEnemyPowerTimer(FillAmount);
		}
	}
	
	public void HideEnemySpecialPower()
	{
		if(FocusHudControllerScript)
		{
			FocusHudControllerScript.HideEnemyPower();
		}
	}
	
	/// <summary>
	/// Checks both the HUD and its objectivesUIScript, because either may be absent. DisplayTime
	/// passes through unchanged.
	/// </summary>
	public void ShowObjectives(float DisplayTime)
	{
		if(HudControllerScript != null && HudControllerScript.objectivesUIScript != null)
		{
			HudControllerScript.objectivesUIScript.ShowObjectives(DisplayTime);
		}
	}
	
	/// <summary>
	/// The teleport effects use the prefab's rotation and are not returned.
	/// </summary>
	public void ShowTeleportOutEffect(Vector3 Position)
	{
		if(EnemyTeleportOut)
		{
			GameObject obj = Instantiate(EnemyTeleportOut, Position, EnemyTeleportOut.transform.rotation) as GameObject;
		}
	}
	
	public void ShowTeleportInEffect(Vector3 Position)
	{
		if(EnemyTeleportIn)
		{
			GameObject obj = Instantiate(EnemyTeleportIn, Position, EnemyTeleportIn.transform.rotation) as GameObject;
		}
	}
}
