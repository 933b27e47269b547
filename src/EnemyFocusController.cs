/*
 * Runs one enemy's side of the focus-mode duel with Shuyan: attacking in patterns, blocking,
 * taking hits, casting timed special powers and dying. Each Update, while unpaused and in Focus
 * mode, it checks the volley count, picks a new pattern when idle, ends timed blocks and speed
 * changes, and fires any pending collapse death. Attack numbers go to the Animator through
 * FocusAttackNo, and the Animator's callbacks (FocusAttackStarted, FocusAttackWarmed,
 * FocusAttackHit, ReturnedToIdle) move each attack through telegraph, defensive UI prompt, the hit
 * on Shuyan and cooldown. Shuyan's hits enter through TakeHit, which blocks when the block height
 * matches and otherwise applies damage, with fatal hits leading to a finisher or a timed collapse.
 * Timers are stored as Time.timeSinceLevelLoad stamps where 0 means inactive, and Animator
 * parameters double as state flags.
 */
using System.Collections;
using UnityEngine;

public class EnemyFocusController : MonoBehaviour
{
	public float FocusBlockDuration = 1f;
	public float BaseBlockRate = 100f;

	[Space(10f)]
	public bool DisableFocusAI;

	internal EnemyBase Enemy;

	internal FocusAttackMove CurrentAttack;

	/// <summary>
	/// Number of attack patterns per focus round, copied into CurrentVolley by Reset; CurrentVolley
	/// drops by one each time a pattern ends, and at zero the enemy prepares to return to the
	/// arena.
	/// </summary>
	public int Volley;

	/// <summary>
	/// Set by PrepareReturnArena; while true, Update stops deciding actions and FocusBlock refuses
	/// to block, until Reset clears it.
	/// </summary>
	internal bool ReadyToReturnArena;

	private Animator EnemyAnimator;

	private EnemyTunablesComponent EnemyTunables;

	/// <summary>
	/// Earliest time a new pattern may start; AttackAllowed compares it with the current time.
	/// </summary>
	private float NextAttackTime;

	/// <summary>
	/// Time a timed block ends; 0 means the block has no timeout and lasts until StopBlock is
	/// called.
	/// </summary>
	private float BlockEndTime;

	/// <summary>
	/// Armed when a pattern starts while Shuyan has a blockable attack, or after Shuyan's first
	/// combo hit lands, and consumed by IncomingAttack to raise an accurate block.
	/// </summary>
	private bool BlockNextAttack;

	private float AnimationSpeedModifyEndTime;

	private int CurrentVolley;

	private float CooldownAfterExposure = 0.35f;

	private bool TakingDamage;

	private bool Died;

	internal bool InExposure;

	private Events.EnemyStartedAttack startedAttackEvent;

	/// <summary>
	/// Together with LastTargetAttackisHigh, this holds the heights of Shuyan's last two hits,
	/// which FocusBlock uses to guess a block position when it is not blocking a known attack.
	/// </summary>
	private bool PreviousTargetAttackisHigh;

	private bool LastTargetAttackisHigh = true;

	/// <summary>
	/// Time at which SetCollapseDeath fires; set 0.7 seconds ahead and cleared to 0 once it fires.
	/// </summary>
	private float CollapseDeathTime;

	/// <summary>
	/// Time the current special power expires; 0 means no power is active.
	/// </summary>
	private float SpecialPowerEndTime;

	private float SpecialPowerStartTime;

	/// <summary>
	/// Time of the next Inner Healing tick.
	/// </summary>
	private float InnerHealingUpdateTime;

	/// <summary>
	/// One-shot flag: the next SetAnimationSpeed call sets speed 6 and clears it.
	/// </summary>
	private bool FasterCounter;

	internal bool CastingSpell;

	/// <summary>
	/// Set when the last attack of a pattern hits, so ReturnedToIdle applies the decision cooldown
	/// and idle block once.
	/// </summary>
	private bool PatternEnded;

	/// <summary>
	/// Speed multiplier from the current pattern element, where a value of 0 is treated as 1.
	/// </summary>
	private float CurrentAttackAnimationSpeed = 1f;

	internal bool UseBlockAfterPattern;

	/// <summary>
	/// Successful blocks since the last pattern ended; passing the tunable maximum triggers a
	/// counterattack in TakeHit.
	/// </summary>
	private int TakeHitCountInBlockIdle;

	/// <summary>
	/// Animator parameter ids are hashed once per instance, so each Set or Get call avoids a string
	/// lookup.
	/// </summary>
	private int AnimationSpeedId = Animator.StringToHash("AnimationSpeed");

	private int TechniqueAnimationSpeedId = Animator.StringToHash("TechniqueAnimationSpeed");

	private int AllowReturnIdleId = Animator.StringToHash("AllowReturnIdle");

	private int BlockingId = Animator.StringToHash("Blocking");

	private int AllowFocusBlockId = Animator.StringToHash("AllowFocusBlock");

	private int BlockId = Animator.StringToHash("Block");

	private int BlockTriggerId = Animator.StringToHash("BlockTrigger");

	private int BlockSuccessId = Animator.StringToHash("BlockSuccess");

	private int FocusGreetableId = Animator.StringToHash("FocusGreetable");

	private int FocusAttackId = Animator.StringToHash("FocusAttack");

	private int FocusAttackNoId = Animator.StringToHash("FocusAttackNo");

	private int FocusBlockPositionId = Animator.StringToHash("FocusBlockPosition");

	private int TakeHitId = Animator.StringToHash("TakeHit");

	private int FocusDeathId = Animator.StringToHash("FocusDeath");

	private int DeathNoId = Animator.StringToHash("DeathNo");

	private int DeathId = Animator.StringToHash("Death");

	private int FocusAttackForceId = Animator.StringToHash("FocusAttackForce");

	private int FocusTakeHitHorizontalId = Animator.StringToHash("FocusTakeHitHorizontal");

	private int FocusTakeHitVerticalId = Animator.StringToHash("FocusTakeHitVertical");

	private int ExposureActiveId = Animator.StringToHash("ExposureActive");

	private int SeqTechInterruptId = Animator.StringToHash("SeqTechInterrupt");

	private int SeqTechCollapseId = Animator.StringToHash("SeqTechCollapse");

	private int SeqTechStartId = Animator.StringToHash("SeqTechStart");

	private int SeqTechNoId = Animator.StringToHash("SeqTechNo");

	private int SeqFinisherId = Animator.StringToHash("SeqFinisher");

	private int SoftDeathId = Animator.StringToHash("SoftDeath");

	/// <summary>
	/// Caches the sibling components and builds one attack event object that is reused for every
	/// attack; only its FocusAttack field changes before each send.
	/// </summary>
	private void Awake()
	{
		Enemy = GetComponent<EnemyBase>();
		EnemyTunables = GetComponent<EnemyTunablesComponent>();
		EnemyAnimator = base.gameObject.GetComponent<Animator>();
		startedAttackEvent = new Events.EnemyStartedAttack();
		startedAttackEvent.Entity = Enemy;
		startedAttackEvent.AttackType = Events.EnemyStartedAttack.EventAttackType.Focus;
	}

	/// <summary>
	/// Sets a short 0.05 second delay before the first attack and clears the death, exposure and
	/// return-to-arena state for a new round.
	/// </summary>
	public void FocusModeStarted()
	{
		StartAttackCooldown(0.05f);
		Reset();
	}

	public void Start()
	{
		StartAttackCooldown(0.05f);
	}

	public void SetDisableFocusAI(bool Disable)
	{
		DisableFocusAI = Disable;
		if (Disable)
		{
			StopFocusAttack();
		}
	}

	/// <summary>
	/// Restores the volley count and clears the death and exposure flags; it leaves NextAttackTime,
	/// the block and CurrentAttack as they are.
	/// </summary>
	public void Reset()
	{
		Died = false;
		CurrentVolley = Volley;
		CollapseDeathTime = 0f;
		CollapseDeathTime = 0f;
		InExposure = false;
		ReadyToReturnArena = false;
		EnemyAnimator.SetFloat(ExposureActiveId, 0f);
		EnemyAnimator.SetBool(DeathId, false);
		EnemyAnimator.SetBool(FocusAttackId, false);
	}

	/// <summary>
	/// The AI is driven only while the game is unpaused and in Focus mode.
	/// </summary>
	private void Update()
	{
		if (GameManager.IsPaused || Singleton<GameManager>.Instance.GameMode != GameManager.GameModes.Focus)
		{
			return;
		}
		if (!isDead() && !Singleton<GameManager>.Instance.Shuyan.isDead())
		{
			// The exhausted volley is acted on only once AttackAllowed holds, so the enemy is idle
			// with no current attack before it leaves for the arena.
			if (CurrentVolley <= 0 && AttackAllowed())
			{
				PrepareReturnArena();
			}
			if (!DisableFocusAI && !Singleton<EntityManager>.Instance.DisableAllAI && !Singleton<EntityManager>.Instance.DisableAllMovement)
			{
				// While the Animator reports blocking, no new attack is chosen; only a timed block
				// with a passed BlockEndTime is ended here.
				if (isBlocking())
				{
					if (BlockEndTime > 0f && BlockEndTime < Time.timeSinceLevelLoad)
					{
						StopBlock();
					}
				}
				else if (!InExposure && Singleton<GameManager>.Instance.Shuyan.MidFightFocusMode == Shuyan.MidFightFocusModes.None && !ReadyToReturnArena && !Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
				{
					DecideAction();
				}
				if (AnimationSpeedModifyEndTime > 0f && AnimationSpeedModifyEndTime < Time.timeSinceLevelLoad)
				{
					ResetAnimationSpeed();
				}
			}
		}
		// The collapse timer is checked outside the alive check so it still fires after the enemy
		// is marked dead.
		if (CollapseDeathTime > 0f && CollapseDeathTime < Time.timeSinceLevelLoad)
		{
			CollapseDeathTime = 0f;
			SetCollapseDeath();
		}
		UpdateSpecialPowers();
	}

	/// <summary>
	/// Starts a pattern only when AttackAllowed holds.
	/// </summary>
	private void DecideAction()
	{
		if (AttackAllowed())
		{
			StartFocusAttack();
		}
	}

	private void UpdateSpecialPowers()
	{
		if (SpecialPowerEndTime > 0f)
		{
			// Inner Healing adds 2 health every 0.2 seconds, about 10 per second, or roughly 200
			// over the 20 second power.
			if (Enemy.CurrentSpecialPower == EnemyBase.EnemySpecialPowers.InnerHealing && InnerHealingUpdateTime <= Time.timeSinceLevelLoad)
			{
				InnerHealingUpdateTime = Time.timeSinceLevelLoad + 0.2f;
				Enemy.AddHealth(2f);
			}
			if (SpecialPowerEndTime < Time.timeSinceLevelLoad)
			{
				SpecialPowerEndTime = 0f;
				Enemy.RemoveSpecialPower();
			}
			// The bar fraction is 1 minus (end time minus the current time) divided by the 20
			// second power length, so it shows how much of the power has elapsed.
			Singleton<FeedbackManager>.Instance.UpdateEnemySpecialPowerTimer(1f - (SpecialPowerEndTime - Time.timeSinceLevelLoad) / 20f);
		}
	}

	/// <summary>
	/// Lowers the FocusAttack flag and drops any block so the enemy settles while the return to the
	/// arena is pending.
	/// </summary>
	private void PrepareReturnArena()
	{
		ReadyToReturnArena = true;
		EnemyAnimator.SetBool(FocusAttackId, false);
		StopFocusAttack();
		StopBlock();
	}

	/// <summary>
	/// True when the Animator's AllowFocusBlock float reaches 1.
	/// </summary>
	private bool FocusBlockAllowed()
	{
		return EnemyAnimator.GetFloat(AllowFocusBlockId) >= 1f;
	}

	/// <summary>
	/// A pattern may start only with no attack in progress, the cooldown passed, the enemy in Idle,
	/// no focus UI element active and Shuyan in the no-greet state.
	/// </summary>
	private bool AttackAllowed()
	{
		if (CurrentAttack == null && NextAttackTime <= Time.timeSinceLevelLoad && InIdle() && !Singleton<FocusModeManager>.Instance.IsUIElementActive())
		{
			return Singleton<GameManager>.Instance.Shuyan.FocusController.GetGreetState() == ShuyanFocusController.FousGreetStates.NoGreet;
		}
		return false;
	}

	private bool isAttacking()
	{
		return EnemyAnimator.GetBool(FocusAttackId);
	}

	public void StartAttackCooldown(float WaitTime)
	{
		NextAttackTime = Time.timeSinceLevelLoad + WaitTime;
	}

	/// <summary>
	/// Does nothing while FocusAttack is already raised. Otherwise it may arm BlockNextAttack
	/// against Shuyan's current blockable attack, then sets the first attack number before raising
	/// FocusAttack so the Animator sees both together.
	/// </summary>
	private void StartFocusAttack()
	{
		if (DisableFocusAI)
		{
			return;
		}
		if (CurrentVolley <= 0)
		{
			PrepareReturnArena();
		}
		else if (!isAttacking())
		{
			UseBlockAfterPattern = true;
			PatternEnded = false;
			FocusAttackMove currentAttack = Singleton<GameManager>.Instance.Shuyan.FocusController.CurrentAttack;
			if (!isBlocking() && currentAttack != null && !currentAttack.HitsAlways && !Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
			{
				BlockNextAttack = true;
			}
			SelectAttackType();
			EnemyAnimator.SetBool(FocusAttackId, true);
		}
	}

	/// <summary>
	/// Lowers the attack flag and disarms the pending block, hides the telegraph, clears any
	/// registered defensive UI move and tells Shuyan's controller the attack is over.
	/// </summary>
	public void StopFocusAttack()
	{
		EnemyAnimator.SetBool(FocusAttackId, false);
		BlockNextAttack = false;
		// Unity's object bool test skips the telegraph when the EnemyBase component is missing or
		// destroyed.
		if (Enemy)
		{
			Enemy.ShowTelegraph(false, false);
		}
		if (Singleton<FocusModeManager>.Instance.GetUIDeffensiveMove())
		{
			Singleton<FocusModeManager>.Instance.ResetUIMove();
		}
		Singleton<GameManager>.Instance.Shuyan.FocusController.EnemyStoppedAttacking();
	}

	/// <summary>
	/// Blocks only Shuyan's combo hits 1 and 2 while the enemy is attacking, using an accurate 0.5
	/// second block; always-hitting moves and exposure are excluded.
	/// </summary>
	public void IncomingAttack(FocusAttackMove HitAttack)
	{
		if (BlockNextAttack && !isBlocking() && HitAttack != null && isAttacking() && !HitAttack.HitsAlways && HitAttack.ComboNo > 0 && HitAttack.ComboNo < 3 && !InExposure)
		{
			FocusBlock(true, 0.5f);
		}
	}

	public void ShuyanCastingSpell()
	{
		StopFocusAttack();
		StopBlock();
	}

	/// <summary>
	/// Returns true when damage was applied and false when the hit was blocked or ignored. Hits are
	/// ignored while either fighter is dead, the enemy is casting, Shuyan is in a sequence or
	/// Shuyan is blocking.
	/// </summary>
	public bool TakeHit(FocusAttackMove HitAttack)
	{
		bool result = false;
		if (HitAttack && !Enemy.isDead() && !Singleton<GameManager>.Instance.Shuyan.isDead() && !CastingSpell && !Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence && !Singleton<GameManager>.Instance.Shuyan.FocusController.isBlocking())
		{
			bool bIsHighAttack = BaseAttackMove.isHighAttack(HitAttack);
			// The height history is shifted before the block test, so a blocked hit still counts
			// toward the next guessed block position.
			PreviousTargetAttackisHigh = LastTargetAttackisHigh;
			LastTargetAttackisHigh = bIsHighAttack;
			if (HitAttack.HitsAlways)
			{
				TakeDamage(HitAttack);
				result = true;
			}
			else if ((isHighBlocking() && bIsHighAttack) || (isLowBlocking() && !bIsHighAttack))
			{
				AudioManager.PlaySfx(SfxType.Block);
				EnemyAnimator.SetTrigger(BlockSuccessId);
				Enemy.ShowBlockParticle(HitAttack);
				TakeHitCountInBlockIdle++;
				// Counterattacks when blocking mid-attack or when the idle block count passes the
				// maximum; with a maximum of 2, the third block in idle triggers it, clearing
				// Shuyan's input, locking it for 1 second and slowing time.
				if (isAttacking() || TakeHitCountInBlockIdle > EnemyTunables.GetCurrentDecisionMaxBlockCount())
				{
					Singleton<GameManager>.Instance.Shuyan.FocusController.ClearAttackBuffer();
					Singleton<GameManager>.Instance.Shuyan.FocusController.DisableAttackforSec(1f);
					FasterCounter = true;
					StartFocusAttack();
					Singleton<TimeManager>.Instance.SlowTime(0.1f, 0.4f);
				}
			}
			else
			{
				// A hit taken while not attacking delays the next pattern by 0.3 seconds.
				if (!isAttacking())
				{
					StartAttackCooldown(0.3f);
				}
				Singleton<GameManager>.Instance.Shuyan.FocusController.HitSuccessful(HitAttack);
				TakeDamage(HitAttack);
				result = true;
				// After Shuyan's first combo hit lands during an enemy attack, the block is
				// re-armed so IncomingAttack can stop the second.
				if (HitAttack.ComboNo < 2 && isAttacking() && !InExposure)
				{
					BlockNextAttack = true;
				}
			}
			// The ExposureActive float is raised here on every hit during exposure;
			// StopExposureMode later fades it back to 0.
			if (InExposure)
			{
				EnemyAnimator.SetFloat(ExposureActiveId, 1f);
			}
		}
		return result;
	}

	/// <summary>
	/// Any hit cancels the block and the current attack. The fatal check uses the move's base
	/// Damage, while the damage applied at the end includes the combo and greet multipliers.
	/// </summary>
	private void TakeDamage(FocusAttackMove HitAttack)
	{
		StopBlock();
		CurrentAttack = null;
		if (HitAttack == null)
		{
			return;
		}
		float damage = HitAttack.Damage;
		// Combo hit 5 is scaled by the scene's last-combo multiplier.
		if (HitAttack.ComboNo == 5 && Singleton<ShuyanSceneManager>.Instance)
		{
			damage *= Singleton<ShuyanSceneManager>.Instance.GetLastComboDamageMultiplier();
		}
		// An always-hitting soft hit with combo number 0 is scaled by the scene's greet
		// multiplier.
		if (HitAttack.ComboNo == 0 && HitAttack.HitEffectType == BaseAttackMove.HitEffectTypes.SoftEffect && HitAttack.HitsAlways && Singleton<ShuyanSceneManager>.Instance)
		{
			damage *= Singleton<ShuyanSceneManager>.Instance.GetGreetDamageMultiplier();
		}
		Enemy.PlayAttackHitSound(HitAttack);
		bool finisherPlayed = false;
		if (IsFatalDamage(HitAttack) || isDead())
		{
			finisherPlayed = CheckFinisher(HitAttack);
		}
		// When a finisher death animation started, the take-hit animation, pain sound, slow time
		// and camera shake are skipped.
		if (!finisherPlayed)
		{
			StartTakeHitAnimation(HitAttack);
			Enemy.PlayPainSound((int)HitAttack.HitEffectType);
			if (HitAttack.SlowTimeMode == FocusAttackMove.SlowTimeModeTypes.AttackHit)
			{
				Singleton<TimeManager>.Instance.SlowTime(HitAttack.TimeScaleValue, HitAttack.SlowTimeDuration);
			}
			// Shake strength is the move's AttackForce, multiplied by four for heavy hits; a force
			// of 3 gives 3, or 12 when heavy.
			int shakeMagnitude = HitAttack.AttackForce;
			if (HitAttack.HitEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect)
			{
				shakeMagnitude *= 4;
			}
			Singleton<FeedbackManager>.Instance.ShakeCamera(shakeMagnitude);
		}
		Quaternion rotation = Singleton<GameManager>.Instance.Shuyan.FocusController.transform.rotation;
		// The particle direction adds the move's X impact angle to Shuyan's pitch and keeps
		// Shuyan's yaw, with no roll.
		Quaternion impactDirection = Quaternion.Euler(HitAttack.HitImpactXAngle + rotation.eulerAngles.x, rotation.eulerAngles.y, 0f);
		Enemy.ShowTakeHitParticle(HitAttack, impactDirection);
		TakeDamage(damage, HitAttack.TrailEffectType);
	}

	private void TakeDamage(float Damage, BaseAttackMove.TrailEffectTypes AttackType)
	{
		Enemy.TakeDamage(Damage, AttackType);
	}

	/// <summary>
	/// Returns true only when a death animation was chosen. A move with no finisher type, or a
	/// Ganbataar enemy, instead enters exposure and schedules a collapse 0.7 seconds later,
	/// returning false so the normal hit reaction still plays.
	/// </summary>
	private bool CheckFinisher(FocusAttackMove HitAttack)
	{
		bool result = false;
		if (HitAttack.FinisherType == FocusAttackMove.FinisherTypes.None || Enemy.EnemyDeathType == EnemyBase.EnemyDeathTypes.Ganbataar)
		{
			if (!InExposure)
			{
				StartExposureMode();
			}
			CollapseDeathTime = Time.timeSinceLevelLoad + 0.7f;
			if (HitAttack.TrailEffectType == BaseAttackMove.TrailEffectTypes.SoftKungFu)
			{
				EnemyAnimator.SetBool(SoftDeathId, true);
			}
		}
		else
		{
			switch (HitAttack.FinisherType)
			{
			case FocusAttackMove.FinisherTypes.Regular:
				StartDeathAnimation(HitAttack, 0);
				break;
			case FocusAttackMove.FinisherTypes.HHLLH:
				if (Singleton<CameraControlManager>.Instance)
				{
					Singleton<CameraControlManager>.Instance.StartHardComboFinisher(7);
				}
				StartDeathAnimation(HitAttack, 7);
				AudioManager.PlaySfx(SfxType.DeathBlow);
				break;
			case FocusAttackMove.FinisherTypes.HLLHH:
				StartDeathAnimation(HitAttack, 8);
				AudioManager.PlaySfx(SfxType.DeathBlow);
				break;
			case FocusAttackMove.FinisherTypes.LLHHH:
				if (Singleton<CameraControlManager>.Instance)
				{
					Singleton<CameraControlManager>.Instance.StartHardComboFinisher(9);
				}
				StartDeathAnimation(HitAttack, 9);
				AudioManager.PlaySfx(SfxType.DeathBlow);
				break;
			case FocusAttackMove.FinisherTypes.LHHLL:
				StartDeathAnimation(HitAttack, 10);
				AudioManager.PlaySfx(SfxType.DeathBlow);
				break;
			case FocusAttackMove.FinisherTypes.Finisher1:
				StartDeathAnimation(HitAttack, 11);
				AudioManager.PlaySfx(SfxType.DeathBlow);
				break;
			}
			// Any finisher type other than None returns true, even one not matched by the switch.
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Skipped while Shuyan is in a sequence. The hit position values are truncated to whole
	/// numbers for the Animator.
	/// </summary>
	private void StartTakeHitAnimation(FocusAttackMove HitAttack)
	{
		if (!Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
		{
			Enemy.ShowTelegraph(false, false);
			float HorizontalPosition;
			float VerticalPosition;
			BaseAttackMove.GetTakeHitPositionsAnimation(HitAttack, out HorizontalPosition, out VerticalPosition);
			EnemyAnimator.SetInteger(FocusTakeHitHorizontalId, (int)HorizontalPosition);
			EnemyAnimator.SetInteger(FocusTakeHitVerticalId, (int)VerticalPosition);
			EnemyAnimator.SetInteger(FocusAttackForceId, HitAttack.AttackForce);
			EnemyAnimator.SetTrigger(TakeHitId);
		}
	}

	/// <summary>
	/// Guarded by the Death bool, so only the first call starts a death. Random.Range with ints
	/// excludes its maximum, so a DeathNo of 0 becomes 3 or 4 for high attacks and 5 or 6
	/// otherwise.
	/// </summary>
	private void StartDeathAnimation(FocusAttackMove HitAttack, int DeathNo)
	{
		if (!EnemyAnimator.GetBool(DeathId))
		{
			StopFocusAttack();
			Enemy.EnablePhysic();
			if (DeathNo != 0)
			{
				EnemyAnimator.SetInteger(DeathNoId, DeathNo);
			}
			else if (HitAttack && BaseAttackMove.isHighAttack(HitAttack))
			{
				EnemyAnimator.SetInteger(DeathNoId, UnityEngine.Random.Range(3, 5));
			}
			else
			{
				EnemyAnimator.SetInteger(DeathNoId, UnityEngine.Random.Range(5, 7));
			}
			EnemyAnimator.SetTrigger(FocusDeathId);
			EnemyAnimator.SetBool(DeathId, true);
			Singleton<FocusInterfaceManager>.Instance.ActivateScreenClick(false);
			Enemy.SetState(EnemyBase.EnemyState.Death);
			Enemy.TriggerDeathType(false);
		}
	}

	/// <summary>
	/// Runs once, guarded by the Death bool. A Ganbataar enemy gets death number 12 with the
	/// FocusDeath trigger, others get 1 or 2 without the trigger, and the SoftDeath flag decides
	/// the death type passed on.
	/// </summary>
	private void SetCollapseDeath()
	{
		if (!EnemyAnimator.GetBool(DeathId))
		{
			Enemy.EnablePhysic();
			EnemyAnimator.SetBool(DeathId, true);
			Singleton<FocusInterfaceManager>.Instance.ActivateScreenClick(false);
			Enemy.SetState(EnemyBase.EnemyState.Death);
			if (Enemy.EnemyDeathType == EnemyBase.EnemyDeathTypes.Ganbataar)
			{
				EnemyAnimator.SetInteger(DeathNoId, 12);
				EnemyAnimator.SetTrigger(FocusDeathId);
			}
			else
			{
				EnemyAnimator.SetInteger(DeathNoId, UnityEngine.Random.Range(1, 3));
			}
			Enemy.TriggerDeathType(EnemyAnimator.GetBool(SoftDeathId));
		}
	}

	/// <summary>
	/// Only a first death caused by damage over time plays the collapse here; every call marks the
	/// enemy dead.
	/// </summary>
	public void FocusDie(bool byDOT)
	{
		if (!Died && byDOT)
		{
			SetCollapseDeath();
		}
		Died = true;
	}

	public void SetTakingDamage(bool Value)
	{
		TakingDamage = Value;
	}

	/// <summary>
	/// Numbers up to 103 cast a special power lasting 20 seconds and lock Shuyan's attacks for 2
	/// seconds; higher numbers only lock them for 0.5 seconds. A number that matches no case casts
	/// the None power and leaves the end time unchanged.
	/// </summary>
	private void CastSpellOrCue(int SpellType)
	{
		if (SpellType <= 103)
		{
			CastingSpell = true;
			EnemyBase.EnemySpecialPowers NewPower = EnemyBase.EnemySpecialPowers.None;
			switch ((FocusAttackTypes)SpellType)
			{
			case FocusAttackTypes.Spell_IronSkin:
				NewPower = EnemyBase.EnemySpecialPowers.IronSkin;
				SpecialPowerEndTime = Time.timeSinceLevelLoad + 20f;
				break;
			case FocusAttackTypes.Spell_KiFist:
				NewPower = EnemyBase.EnemySpecialPowers.KiFist;
				SpecialPowerEndTime = Time.timeSinceLevelLoad + 20f;
				break;
			case FocusAttackTypes.Spell_InnerHealing:
				NewPower = EnemyBase.EnemySpecialPowers.InnerHealing;
				SpecialPowerEndTime = Time.timeSinceLevelLoad + 20f;
				break;
			case FocusAttackTypes.Spell_EnergyStrike:
				NewPower = EnemyBase.EnemySpecialPowers.EnergyStrike;
				SpecialPowerEndTime = Time.timeSinceLevelLoad + 20f;
				break;
			}
			SpecialPowerStartTime = Time.timeSinceLevelLoad;
			Enemy.CastSpecialPower(NewPower);
			Singleton<GameManager>.Instance.Shuyan.FocusController.DisableAttackforSec(2f);
		}
		else
		{
			Singleton<GameManager>.Instance.Shuyan.FocusController.DisableAttackforSec(0.5f);
		}
		Singleton<GameManager>.Instance.Shuyan.FocusController.ClearAttackBuffer();
	}

	/// <summary>
	/// CurrentAttack is assigned before the null check, so a missing move clears it. Attack numbers
	/// of 100 and above are sent to CastSpellOrCue and skip the telegraph and Shuyan's
	/// notification.
	/// </summary>
	public void FocusAttackStarted(FocusAttackMove AttackObj)
	{
		CurrentAttack = AttackObj;
		if (!AttackObj || !Singleton<GameManager>.Instance.Shuyan.FocusController)
		{
			return;
		}
		StopBlock();
		if (CurrentAttack.SlowTimeMode == FocusAttackMove.SlowTimeModeTypes.AttackStart)
		{
			Singleton<TimeManager>.Instance.SlowTime(CurrentAttack.TimeScaleValue, CurrentAttack.SlowTimeDuration);
		}
		int integer = EnemyAnimator.GetInteger(FocusAttackNoId);
		if (integer >= 100)
		{
			CastSpellOrCue(integer);
			return;
		}
		Enemy.ShowTelegraph(true, AttackObj.HitEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect);
		Enemy.ShowAttackIndicator(AttackObj);
		Enemy.PlayGrountSound(CurrentAttack);
		Singleton<GameManager>.Instance.Shuyan.FocusController.EnemyAttackStarted(CurrentAttack, CurrentVolley);
		// The AttackStart speed change applies only when Shuyan's offensive UI element has not
		// succeeded; otherwise speed returns to 1.
		if (CurrentAttack.AnimationSpeedModifyMode == FocusAttackMove.AnimationSpeedModifyTypes.AttackStart && !Singleton<GameManager>.Instance.Shuyan.FocusController.UIElementOffensiveSuccessed)
		{
			SetAnimationSpeed(CurrentAttack);
		}
		else
		{
			ResetAnimationSpeed();
		}
	}

	/// <summary>
	/// Sends the started-attack event with the Animator's attack number. With no defensive UI move,
	/// or after Shuyan's offensive success, it applies the AnticEnd slow time and speed; otherwise
	/// it shows a tap circle or swipe arrow prompt instead.
	/// </summary>
	public void FocusAttackWarmed()
	{
		ResetAnimationSpeed();
		if (CurrentAttack && Singleton<GameManager>.Instance.Shuyan.FocusController)
		{
			startedAttackEvent.FocusAttack = (FocusAttackTypes)EnemyAnimator.GetInteger(FocusAttackNoId);
			Events.EventManager.Instance.SendEvent(startedAttackEvent);
			FocusUIElementMove defensiveMove = Singleton<FocusModeManager>.Instance.GetUIDeffensiveMove();
			if (defensiveMove == null || Singleton<GameManager>.Instance.Shuyan.FocusController.UIElementOffensiveSuccessed)
			{
				if (CurrentAttack.SlowTimeMode == FocusAttackMove.SlowTimeModeTypes.AnticEnd)
				{
					Singleton<TimeManager>.Instance.SlowTime(CurrentAttack.TimeScaleValue, CurrentAttack.SlowTimeDuration);
				}
				if (CurrentAttack.AnimationSpeedModifyMode == FocusAttackMove.AnimationSpeedModifyTypes.AnticEnd)
				{
					SetAnimationSpeed(CurrentAttack);
				}
			}
			else if (defensiveMove.UIElementType == FocusUIElementMove.UIElementTypes.TapCircle)
			{
				Singleton<FocusModeManager>.Instance.SetActiveUIMoveType(FocusModeManager.ActiveUIMoveTypes.Deffensive);
				Enemy.ShowTapCircle(CurrentAttack, defensiveMove);
			}
			else if (defensiveMove.UIElementType == FocusUIElementMove.UIElementTypes.SwipeArrow)
			{
				Singleton<FocusModeManager>.Instance.SetActiveUIMoveType(FocusModeManager.ActiveUIMoveTypes.Deffensive);
				Enemy.ShowSwipeArrow(CurrentAttack, defensiveMove, defensiveMove.ForceHardArrow);
			}
			Enemy.PlayWhooshSound();
			Singleton<GameManager>.Instance.Shuyan.FocusController.EnemyAttackWarmed();
		}
	}

	public float GetAnimationSpeed()
	{
		return EnemyAnimator.GetFloat(AnimationSpeedId);
	}

	/// <summary>
	/// The counter speed of 6 sets no end time, so it lasts until ResetAnimationSpeed. Otherwise
	/// speed is the enemy multiplier times the move speed times the element speed for the move's
	/// duration; for example 1.2 × 1.5 × 1 gives 1.8. A duration of 0 leaves speed unchanged.
	/// </summary>
	private void SetAnimationSpeed(FocusAttackMove AttackMove)
	{
		if (FasterCounter)
		{
			FasterCounter = false;
			EnemyAnimator.SetFloat(AnimationSpeedId, 6f);
		}
		else if (AttackMove.AnimationSpeedDuration > 0f)
		{
			float animationSpeed = Enemy.FocusAttackSpeedMultiplier * CurrentAttack.AnimationSpeed * CurrentAttackAnimationSpeed;
			EnemyAnimator.SetFloat(AnimationSpeedId, animationSpeed);
			AnimationSpeedModifyEndTime = Time.timeSinceLevelLoad + AttackMove.AnimationSpeedDuration;
		}
	}

	internal void ResetAnimationSpeed()
	{
		EnemyAnimator.SetFloat(AnimationSpeedId, 1f);
		AnimationSpeedModifyEndTime = 0f;
	}

	/// <summary>
	/// Only attack numbers below 100 strike Shuyan, and slow time applies only when Shuyan's
	/// TakeHit returns true. Every call advances the pattern.
	/// </summary>
	public void FocusAttackHit()
	{
		int integer = EnemyAnimator.GetInteger(FocusAttackNoId);
		if (integer < 100)
		{
			StartAttackCooldown(0.15f);
			if (CurrentAttack && Enemy.AttackTarget && Singleton<GameManager>.Instance.Shuyan.FocusController.TakeHit(CurrentAttack) && CurrentAttack.SlowTimeMode == FocusAttackMove.SlowTimeModeTypes.AttackHit)
			{
				Singleton<TimeManager>.Instance.SlowTime(CurrentAttack.TimeScaleValue, CurrentAttack.SlowTimeDuration);
			}
		}
		GotoNextAttack();
	}

	/// <summary>
	/// Damages Shuyan without advancing the pattern, so one attack can land several hits; objects
	/// that are not a FocusAttackMove are ignored.
	/// </summary>
	public void FocusMultiAttackHit(UnityEngine.Object Obj)
	{
		FocusAttackMove focusAttackMove = null;
		if (Obj is FocusAttackMove)
		{
			focusAttackMove = (FocusAttackMove)Obj;
		}
		if (focusAttackMove)
		{
			StartAttackCooldown(0.15f);
			Singleton<GameManager>.Instance.Shuyan.FocusController.TakeHit(focusAttackMove);
		}
	}

	/// <summary>
	/// CurrentVolley drops once per finished pattern, and a pattern also ends early when Shuyan is
	/// dead.
	/// </summary>
	private void GotoNextAttack()
	{
		if (EnemyTunables.IsLastAttackInPattern() || Singleton<GameManager>.Instance.Shuyan.isDead())
		{
			CurrentVolley--;
			StopFocusAttack();
			PatternEnded = true;
		}
		else
		{
			SelectAttackType();
		}
	}

	public bool IsLastAttackInPattern()
	{
		return EnemyTunables.IsLastAttackInPattern();
	}

	public void FocusAttackFinished()
	{
		CastingSpell = false;
		Enemy.DisableTrail();
	}

	/// <summary>
	/// A null element leaves the previous attack number in place. Type 0 picks a random attack from
	/// 1 to 28, since the int Range excludes 29. The element's UI move is registered, or the
	/// midfight arrow check runs when it has none.
	/// </summary>
	private void SelectAttackType()
	{
		FocusAttackPatternElement focusAttackPatternElement = EnemyTunables.GetNextFocusAttack();
		if (focusAttackPatternElement != null)
		{
			CurrentAttackAnimationSpeed = focusAttackPatternElement.AnimSpeed;
			if (CurrentAttackAnimationSpeed == 0f)
			{
				CurrentAttackAnimationSpeed = 1f;
			}
			int attackNumber = (int)focusAttackPatternElement.AttakType;
			if (attackNumber == 0)
			{
				attackNumber = UnityEngine.Random.Range(1, 29);
			}
			FocusUIElementMove uiElement = focusAttackPatternElement.UIElement;
			if (uiElement != null)
			{
				Singleton<FocusModeManager>.Instance.RegisterUIDeffensiveMove(uiElement);
			}
			else
			{
				Singleton<FocusModeManager>.Instance.CheckTriggerMidfightArrow();
			}
			EnemyAnimator.SetInteger(FocusAttackNoId, attackNumber);
		}
	}

	/// <summary>
	/// Blocks when the Animator allows a focus block or no block is raised, and no UI element,
	/// death, return, spell or exposure is in the way. Position 1 is high and 2 is low. An accurate
	/// block copies the height of Shuyan's current attack and arms the fast counter; otherwise two
	/// high hits give 1, two low hits give 2, and mixed heights give 1 or 2 at random.
	/// </summary>
	private void FocusBlock(bool Accurate, float Duration)
	{
		if ((FocusBlockAllowed() || !EnemyAnimator.GetBool(BlockId)) && !Singleton<FocusModeManager>.Instance.IsUIElementActive() && !isDead() && !ReadyToReturnArena && !CastingSpell && !InExposure)
		{
			int blockPosition = 1;
			if (Accurate)
			{
				FasterCounter = true;
				FocusAttackMove currentAttack = Singleton<GameManager>.Instance.Shuyan.FocusController.CurrentAttack;
				if (currentAttack)
				{
					blockPosition = ((!BaseAttackMove.isHighAttack(currentAttack)) ? 2 : 1);
				}
			}
			else if (PreviousTargetAttackisHigh && LastTargetAttackisHigh)
			{
				blockPosition = 1;
			}
			else if (!PreviousTargetAttackisHigh && !LastTargetAttackisHigh)
			{
				blockPosition = 2;
			}
			else
			{
				blockPosition = UnityEngine.Random.Range(1, 3);
			}
			EnemyAnimator.SetInteger(FocusBlockPositionId, blockPosition);
			EnemyAnimator.SetTrigger(BlockTriggerId);
			EnemyAnimator.SetBool(BlockId, true);
			BlockEndTime = Time.timeSinceLevelLoad + Duration;
		}
	}

	private void StopBlock()
	{
		EnemyAnimator.SetBool(BlockId, false);
		BlockEndTime = 0f;
	}

	/// <summary>
	/// Sets Idle unless dead. When a pattern has just ended and no attack is raised, the decision
	/// cooldown both delays the next pattern and sets the guessing block's length; a cooldown of
	/// 1.5 means no attack and a block for 1.5 seconds. CurrentAttack, speed and Shuyan's
	/// notification are handled on every call.
	/// </summary>
	public void ReturnedToIdle()
	{
		if (!isDead())
		{
			Enemy.SetState(EnemyBase.EnemyState.Idle);
		}
		if (!isAttacking())
		{
			if (Singleton<CameraControlManager>.Instance)
			{
				Singleton<CameraControlManager>.Instance.DisableMidFightFocusCamera();
			}
			if (PatternEnded)
			{
				float currentDecisionCooldown = EnemyTunables.GetCurrentDecisionCooldown();
				StartAttackCooldown(currentDecisionCooldown);
				if (currentDecisionCooldown > 0f)
				{
					FocusBlock(false, currentDecisionCooldown);
				}
				PatternEnded = false;
				TakeHitCountInBlockIdle = 0;
			}
		}
		CurrentAttack = null;
		ResetAnimationSpeed();
		Singleton<GameManager>.Instance.Shuyan.FocusController.EnemyIdleStarted();
	}

	/// <summary>
	/// Leaving Idle makes InIdle false, which stops AttackAllowed until ReturnedToIdle runs; a
	/// Death state is never overwritten.
	/// </summary>
	public void ExitFromIdle()
	{
		if (!isDead() && Enemy.GetState() != EnemyBase.EnemyState.Death)
		{
			Enemy.SetState(EnemyBase.EnemyState.NA);
		}
	}

	public Transform GetTakeHitBodyPosition(FocusTechniqueAttack.BodyPosotionTypes BodyPosotionTypes)
	{
		return Enemy.GetTakeHitBodyPosition(BodyPosotionTypes);
	}

	public float GetGreetSpeed()
	{
		return EnemyAnimator.GetFloat(FocusGreetableId);
	}

	/// <summary>
	/// The greet window is an Animator value from 0.4 to 5 inclusive. A query below 0.4 during an
	/// attack also shows the early-greet feedback, so calling this has a side effect.
	/// </summary>
	public bool isGreetable()
	{
		float @float = EnemyAnimator.GetFloat(FocusGreetableId);
		if (@float < 0.4f && CurrentAttack != null)
		{
			Singleton<FeedbackManager>.Instance.ShowGreetEarly();
		}
		if (@float >= 0.4f)
		{
			return @float <= 5f;
		}
		return false;
	}

	/// <summary>
	/// Reads the Animator's Blocking float rather than the Block bool, so blocking follows the
	/// animation state.
	/// </summary>
	private bool isBlocking()
	{
		return EnemyAnimator.GetFloat(BlockingId) >= 1f;
	}

	public bool isHighBlocking()
	{
		if (isBlocking())
		{
			return EnemyAnimator.GetInteger(FocusBlockPositionId) == 1;
		}
		return false;
	}

	public bool isLowBlocking()
	{
		if (isBlocking())
		{
			return EnemyAnimator.GetInteger(FocusBlockPositionId) == 2;
		}
		return false;
	}

	public bool InIdle()
	{
		return Enemy.GetState() == EnemyBase.EnemyState.Idle;
	}

	/// <summary>
	/// Reflects only the Died flag set by FocusDie, not the enemy's health.
	/// </summary>
	public bool isDead()
	{
		return Died;
	}

	public bool IsFatalDamage(FocusAttackMove AttackMove)
	{
		float attackDamage = AttackMove.Damage;
		return Enemy.IsFatalDamage(attackDamage, AttackMove.TrailEffectType);
	}

	public bool IsFatalDamage(FocusTechniqueAttack AttackMove)
	{
		float attackDamage = AttackMove.Damage;
		return Enemy.IsFatalDamage(attackDamage, AttackMove.TrailEffectType);
	}

	public bool IsFatalDamage(float Damage, BaseAttackMove.TrailEffectTypes AttackType)
	{
		return Enemy.IsFatalDamage(Damage, AttackType);
	}

	public void TechniqueStartAnimation(int TechNo)
	{
		EnemyAnimator.SetInteger(SeqTechNoId, TechNo);
		EnemyAnimator.SetTrigger(SeqTechStartId);
		StopFocusAttack();
	}

	/// <summary>
	/// The enemy may attack again 0.35 seconds after an interrupted technique.
	/// </summary>
	public void TechniqueInterruptAnimation()
	{
		EnemyAnimator.SetTrigger(SeqTechInterruptId);
		StartAttackCooldown(CooldownAfterExposure);
	}

	public void TechniqueCollapseAnimation()
	{
		EnemyAnimator.SetTrigger(SeqTechCollapseId);
		EnemyAnimator.SetBool(SoftDeathId, true);
		SetCollapseDeath();
	}

	public void SetTechniqueAnimationSpeed(float AnimationSpeed)
	{
		EnemyAnimator.SetFloat(TechniqueAnimationSpeedId, AnimationSpeed);
	}

	public void SetAllowReturnIdle(bool Value)
	{
		EnemyAnimator.SetBool(AllowReturnIdleId, Value);
	}

	public void StartFinisher()
	{
		Enemy.EnablePhysic();
		EnemyAnimator.SetTrigger(SeqFinisherId);
		Enemy.TriggerDeathType(true);
	}

	public void StartExposureMode()
	{
		StopFocusAttack();
		InExposure = true;
	}

	/// <summary>
	/// A fatal technique hit with no visual type, while return to idle is allowed, schedules a soft
	/// collapse 0.7 seconds later; the damage is applied in all cases.
	/// </summary>
	public void TechniqueAttackHit(FocusTechniqueAttack AttackObj)
	{
		if (IsFatalDamage(AttackObj) && EnemyAnimator.GetBool(AllowReturnIdleId) && AttackObj.VisualType == FocusTechniqueAttack.VisualTypes.None)
		{
			EnemyAnimator.SetBool(SoftDeathId, true);
			CollapseDeathTime = Time.timeSinceLevelLoad + 0.7f;
		}
		TakeDamage(AttackObj.Damage, AttackObj.TrailEffectType);
	}

	public void StopExposureMode()
	{
		InExposure = false;
		StartCoroutine(ReturnRegularIdleAnimation());
	}

	/// <summary>
	/// Clearing NextAttackTime lets a new pattern start at once; a volley of 0 also drops any
	/// block.
	/// </summary>
	public void SetVolley(int NewVolley)
	{
		CurrentVolley = NewVolley;
		NextAttackTime = 0f;
		if (NewVolley == 0)
		{
			StopBlock();
		}
	}

	/// <summary>
	/// Lowers ExposureActive by 0.08 per frame; from 1 it steps 1, 0.92 … 0.04 over 13 frames, then
	/// sets 0 and starts the post-exposure attack cooldown.
	/// </summary>
	private IEnumerator ReturnRegularIdleAnimation()
	{
		float Value = EnemyAnimator.GetFloat(ExposureActiveId);
		while (Value > 0f)
		{
			EnemyAnimator.SetFloat(ExposureActiveId, Value);
			Value = Mathf.Max(0f, EnemyAnimator.GetFloat(ExposureActiveId) - 0.08f);
			yield return new WaitForEndOfFrame();
		}
		EnemyAnimator.SetFloat(ExposureActiveId, 0f);
		StartAttackCooldown(CooldownAfterExposure);
	}
}
