/*
 * Drives a focus-mode opponent through hashed Animator parameters, deciding on each physics step
 * whether to attack, block or wait. FixedUpdate runs the AI only while both fighters live and AI
 * and movement are enabled. Within that, it ends expired blocks or else calls DecideAction, which
 * starts an attack once the cooldown passes or rolls for a block. Animation events call
 * FocusAttackStarted, FocusAttackHit and ReturnedToIdle, which set CurrentAttack, restart
 * cooldowns and load the next attack number. TakeHit checks incoming blows against the block
 * position and raises the block chance.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
public class DummyFighterController : MonoBehaviour
{
	public GameObject AttackTarget;

	private Animator EnemyAnimator;

	private FocusAttackMove CurrentAttack;

	public bool DisableFocusAI;

	public FocusAttackMove DummyAttackMove;

	private EnemyTunablesComponent EnemyTunables;

	/// <summary>
	/// Level time after which an attack may start. Blocking also reads it and needs half a block
	/// duration of slack before it.
	/// </summary>
	private float NextAttackTime;
	/// <summary>
	/// Bounds for the random wait after each landed hit.
	/// </summary>
	public float CooldownAfterPatternMin = 2.0f;
	public float CooldownAfterPatternMax = 4.0f;

	public float CooldownAfterExposure = 2.0f;

	public float FocusBlockDuration = 1.2f;

	/// <summary>
	/// Parameter names are hashed once per instance, so each Get or Set call uses the integer ID.
	/// </summary>
	private int FocusModeId = Animator.StringToHash("FocusMode");
	private int AnimationSpeedId = Animator.StringToHash("AnimationSpeed");
	/// <summary>
	/// Zero means no timed block is running; FixedUpdate acts on it only when it is above zero.
	/// </summary>
	private float BlockEndTime;
	private int BlockingId = Animator.StringToHash("Blocking");
	private int BlockId = Animator.StringToHash("Block");
	private int BlockTriggerId = Animator.StringToHash("BlockTrigger");
	private int BlockSuccessId = Animator.StringToHash("BlockSuccess");

	private float NextBlockDecideTime;
	private int InterruptableId = Animator.StringToHash("Interruptable");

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

	/// <summary>
	/// The last two incoming attack heights, shifted on every TakeHit, choose the block position in
	/// FocusBlock.
	/// </summary>
	private bool LastTargetAttackisHigh = true;
	private bool PreviousTargetAttackisHigh;
	private float TempBlockChangeIncrease;
	private int ExposureId = Animator.StringToHash("Exposure");
	/// <summary>
	/// Zero when no animation speed change is pending.
	/// </summary>
	private float AnimationSpeedModifyEndTime;
	private bool Died;
	private float CollapseDeathTime;

	void Awake()
	{
		EnemyAnimator = gameObject.GetComponent<Animator>();
		EnemyTunables = GetComponent<EnemyTunablesComponent>();
	}

	/// <summary>
	/// Gives CooldownAfterExposure seconds before the first attack and clears exposure, death and
	/// attack flags from earlier.
	/// </summary>
	public void FocusModeStarted()
	{
		StartAttackCooldown(CooldownAfterExposure);
		EnemyAnimator.SetBool(ExposureId, false);
		EnemyAnimator.SetBool(DeathId, false);
		EnemyAnimator.SetBool(FocusAttackId, false);
	}

	public void Start()
	{
		StartAttackCooldown(CooldownAfterExposure);
		EnemyAnimator.SetBool(FocusModeId, true);
	}

	public void Reset()
	{
		Died = false;
	}

	void FixedUpdate()
	{
		// All AI, including timed block ends and speed resets, pauses while either fighter is dead
		// or EntityManager disables AI or movement; the collapse timer below still runs.
		if (!isDead() && !DisableFocusAI && !Singleton<GameManager>.Instance.Shuyan.isDead() && !Singleton<EntityManager>.Instance.DisableAllAI && !Singleton<EntityManager>.Instance.DisableAllMovement)
		{
			if (isBlocking())
			{
				if (BlockEndTime > 0 && BlockEndTime < Time.timeSinceLevelLoad)
				{
					StopBlock();
				}
			}
			else if (!Singleton<GameManager>.Instance.Shuyan.isDead() && Singleton<GameManager>.Instance.Shuyan.MidFightFocusMode == Shuyan.MidFightFocusModes.None)
			{
				// New decisions wait until the player's mid-fight focus mode is None.
				DecideAction();
			}

			if (AnimationSpeedModifyEndTime > 0 && AnimationSpeedModifyEndTime < Time.timeSinceLevelLoad)
			{
				ResetAnimationSpeed();
			}
		}

		// The time is cleared before acting, so the collapse fires once.
		if (CollapseDeathTime > 0 && CollapseDeathTime < Time.timeSinceLevelLoad)
		{
			CollapseDeathTime = 0;
			SetCollapseDeath();
		}
	}

	void DecideAction()
	{
		if (AttackAllowed())
		{
			StartFocusAttack();
		}
		else if (NextBlockDecideTime <= Time.timeSinceLevelLoad
			&& BlockAllowed())
		{
			// Random.Range(0, 100) gives 0 to 99, so with no hits taken the chance is 15 percent.
			// After two hits it is 15 + 50 = 65, and after four hits (115) it always succeeds.
			if (UnityEngine.Random.Range(0, 100) < 15 + TempBlockChangeIncrease)
			{
				FocusBlock(true);
			}
			// The cooldown starts whether or not the roll succeeded, so rolls come at most every
			// 0.6 s.
			StartBlockDecideCooldown();
		}
	}

	bool BlockAllowed()
	{
		// With FocusBlockDuration 1.2, an attack due in 0.5 s forbids a block and one due in 0.7 s
		// allows it. Blocking is also refused while the player's focus sequence runs.
		bool bCanBlock = NextAttackTime >= (Time.timeSinceLevelLoad + (FocusBlockDuration / 2.0f)) 
			&& !Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence;

		return bCanBlock;
	}

	private bool AttackAllowed()
	{
		// CurrentAttack is cleared by ReturnedToIdle or TakeDamage, so both it and the cooldown
		// gate the next attack.
		return CurrentAttack == null && NextAttackTime <= Time.timeSinceLevelLoad;
	}

	bool isAttacking()
	{
		return EnemyAnimator.GetBool(FocusAttackId);
	}

	public void StartBlockDecideCooldown()
	{
		NextBlockDecideTime = Time.timeSinceLevelLoad + 0.6f;
	}

	public void StartAttackCooldown(float WaitTime)
	{
		NextAttackTime = Time.timeSinceLevelLoad + WaitTime;
	}

	void StartFocusAttack()
	{
		if (!EnemyAnimator.GetBool(FocusAttackId))
		{
			// The dummy just attacked, so the hit-based bonus on the block roll starts over.
			TempBlockChangeIncrease = 0;

			SelectAttackType();
			EnemyAnimator.SetBool(FocusAttackId, true);
		}
	}

	void StopFocusAttack()
	{
		EnemyAnimator.SetBool(FocusAttackId, false);
	}

	/// <summary>
	/// Returns true only when damage was taken. A block, a null move or a dead player gives false,
	/// and HitsAlways moves skip the block check.
	/// </summary>
	public bool TakeHit(FocusAttackMove HitAttack)
	{
		bool bRetVal = false;

		if (HitAttack && !Singleton<GameManager>.Instance.Shuyan.isDead())
		{
			bool bIsHighAttack = BaseAttackMove.isHighAttack(HitAttack);
			PreviousTargetAttackisHigh = LastTargetAttackisHigh;
			LastTargetAttackisHigh = bIsHighAttack;

			if (HitAttack.HitsAlways)
			{
				TakeDamage(HitAttack);

				bRetVal = true;
			}
			else if (isHighBlocking() && (bIsHighAttack) || (isLowBlocking()) && (!bIsHighAttack))
			{
				// A successful block zeroes NextAttackTime, so a counterattack can start on the
				// next decision if CurrentAttack is null.
				EnemyAnimator.SetTrigger(BlockSuccessId);

				NextAttackTime = 0;
				StartBlockDecideCooldown();
			}
			else
			{
				TakeDamage(HitAttack);					

				bRetVal = true;
			}
		}

		return bRetVal;
	}

	void TakeDamage(FocusAttackMove HitAttack)
	{
		// Any hit ends a running block and clears CurrentAttack, letting AttackAllowed pass again.
		StopBlock();

		// Each hit taken adds 25 to the block chance. It is cleared only when an attack starts.
		TempBlockChangeIncrease += 25;

		CurrentAttack = null;

		if (HitAttack == null)
		{
			return;
		}

		// An unblockable hit delays the next block roll by 0.6 s. Any other hit allows a roll at
		// once, overriding the cooldown StopBlock just set.
		if (HitAttack.HitsAlways)
		{
			StartBlockDecideCooldown();
		}
		else
		{
			NextBlockDecideTime = 0;
		}

		StartTakeHitAnimation(HitAttack);
	}

	void StartTakeHitAnimation(FocusAttackMove HitAttack)
	{
		// The take-hit pose is skipped during the player's focus sequence, while the bookkeeping
		// above still happens.
		if (!Singleton<GameManager>.Instance.Shuyan.FocusController.InSequence)
		{
			float Horizontal;
			float Vertical;

			BaseAttackMove.GetTakeHitPositionsAnimation(HitAttack, out Horizontal, out Vertical);

			EnemyAnimator.SetInteger(FocusTakeHitHorizontalId, (int)Horizontal);
			EnemyAnimator.SetInteger(FocusTakeHitVerticalId, (int)Vertical);

			EnemyAnimator.SetInteger(FocusAttackForceId, HitAttack.AttackForce);
			EnemyAnimator.SetTrigger(TakeHitId);
		}
	}

	void StartDeathAnimation(FocusAttackMove HitAttack, int DeathNo)
	{
		if (!EnemyAnimator.GetBool(DeathId))
		{
			if (DeathNo != 0)
			{
				EnemyAnimator.SetInteger(DeathNoId, DeathNo);
			}
			else if (BaseAttackMove.isHighAttack(HitAttack))
			{
				// Integer Random.Range excludes its maximum: high attacks pick 3 or 4 and others 5
				// or 6, unless a nonzero DeathNo is given.
				EnemyAnimator.SetInteger(DeathNoId, Random.Range(3, 5));
			}
			else
			{
				EnemyAnimator.SetInteger(DeathNoId, Random.Range(5, 7));
			}

			EnemyAnimator.SetTrigger(FocusDeathId);
			EnemyAnimator.SetBool(DeathId, true);
		}
	}

	void SetCollapseDeath()
	{
		if (!EnemyAnimator.GetBool(DeathId))
		{
			// Picks 1 or 2. The Death bool keeps both death paths from firing twice.
			EnemyAnimator.SetInteger(DeathNoId, Random.Range(1, 3));
			EnemyAnimator.SetBool(DeathId, true);
		}
	}

	/// <summary>
	/// Sets only the flag, which stops the AI in FixedUpdate.
	/// </summary>
	public void FocusDie()
	{
		Died = true;
	}

	/// <summary>
	/// Keeps AttackAllowed false until idle or a hit, and a non-null move ends any block.
	/// </summary>
	public void FocusAttackStarted(FocusAttackMove AttackObj)
	{
		print(AttackObj);
		CurrentAttack = AttackObj;

		if (AttackObj)
		{
			StopBlock();
		}
	}

	public void FocusAttackWarmed()
	{
	}

	void SetAnimationSpeed(FocusAttackMove AttackMove)
	{
		// A zero or negative duration leaves the speed unchanged.
		if (AttackMove.AnimationSpeedDuration > 0)
		{
			EnemyAnimator.SetFloat(AnimationSpeedId, AttackMove.AnimationSpeed);

			AnimationSpeedModifyEndTime = Time.timeSinceLevelLoad + AttackMove.AnimationSpeedDuration;
		}
	}

	void ResetAnimationSpeed()
	{
		EnemyAnimator.SetFloat(AnimationSpeedId, 1);

		AnimationSpeedModifyEndTime = 0;
	}

	public void ShowTrail()
	{
		if (CurrentAttack)
		{
		}
	}

	public void FocusAttackHit()
	{
		// The attack and its cooldown end and start when the hit lands, not when the attack
		// animation ends. The next move is picked right away so the animator already holds it.
		StopFocusAttack();
		StartAttackCooldown(UnityEngine.Random.Range(CooldownAfterPatternMin, CooldownAfterPatternMax));

		// Damage goes straight to AttackTarget's Attackable using DummyAttackMove, whichever
		// attack animation played.
		if (DummyAttackMove && AttackTarget)
		{
			Attackable TestAttackable = AttackTarget.GetComponent<Attackable>();

            if (TestAttackable)
			{
				TestAttackable.TakeHit(DummyAttackMove, transform);
			}
		}

		SelectAttackType();
	}

	public void FocusAttackFinished()
	{
	}

	void SelectAttackType()
    {
        // A null element leaves FocusAttackNo unchanged, so the previous number stays.
        FocusAttackPatternElement PatternElement = EnemyTunables.GetNextFocusAttack();

        if (PatternElement != null)
        {
            int AttackType = (int)PatternElement.AttakType;
            // A type of 0 is replaced with a random number from 1 to 28.
            if (AttackType == 0)
            {
                AttackType = UnityEngine.Random.Range(1, 29);
            }

            EnemyAnimator.SetInteger(FocusAttackNoId, AttackType);
        }
    }

	void FocusBlock(bool Accurate)
	{
		// An existing block is not extended.
		if (EnemyAnimator.GetBool(BlockId))
		{
			return;
		}

		int BlockPosition = 1;

		// Two high attacks give position 1, which isHighBlocking checks, and two low attacks give
		// 2. Mixed heights pick 1 or 2; the starting values (last high, previous not) make the
		// first blocks random.
		if (PreviousTargetAttackisHigh && LastTargetAttackisHigh)
		{
			BlockPosition = 1;
		}
		else if (!PreviousTargetAttackisHigh && !LastTargetAttackisHigh)
		{
			BlockPosition = 2;
		}
		else
		{
			BlockPosition = UnityEngine.Random.Range(1, 3);
		}

		EnemyAnimator.SetInteger(FocusBlockPositionId, BlockPosition);
		EnemyAnimator.SetTrigger(BlockTriggerId);

		EnemyAnimator.SetBool(BlockId, true);

		BlockEndTime = Time.timeSinceLevelLoad + FocusBlockDuration;
	}

	void StopBlock()
	{
		// isBlocking reads the separate Blocking float, not this bool.
		EnemyAnimator.SetBool(BlockId, false);
		BlockEndTime = 0;

		StartBlockDecideCooldown();
	}

	/// <summary>
	/// Idle frees the attack slot, allows an immediate block roll and restores normal speed,
	/// without clearing AnimationSpeedModifyEndTime.
	/// </summary>
	public void ReturnedToIdle()
	{
		CurrentAttack = null;
		NextBlockDecideTime = 0;

		EnemyAnimator.SetFloat(AnimationSpeedId, 1);
	}

	public void ExitFromIdle()
	{
	}

	bool isInterruptable()
	{
		// These float parameters count as set at 1 or more.
		return EnemyAnimator.GetFloat(InterruptableId) >= 1;
	}

	bool isBlocking()
	{
		return EnemyAnimator.GetFloat(BlockingId) >= 1;
	}

	public bool isHighBlocking()
	{
		return isBlocking() && EnemyAnimator.GetInteger(FocusBlockPositionId) == 1;
	}

	public bool isLowBlocking()
	{
		return isBlocking() && EnemyAnimator.GetInteger(FocusBlockPositionId) == 2;
	}

	public bool isDead()
	{
		return Died;
	}

	public void DisableTrail()
	{

	}
}
