/*
 * Controls one enemy's health, damage, death, shader feedback and arena or focus behaviour on top
 * of sibling Unity components. Awake caches those components and loads health from the tunables.
 * Start and Reset choose arena or focus mode, depending on whether this enemy is the current focus
 * enemy. Damage goes through TakeDamage, which scales hits, clamps health at MinHealth and passes
 * death to whichever of the combat or focus controllers is enabled. Update runs damage-over-time
 * debuffs, per-second spell damage and the delayed fade-out after death. The shader methods share
 * CurrentShaderType, so switching one effect off restores the defaults only if that effect is
 * still the one showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Events;

/// <summary>
/// Awake reads the Rigidbody's constraints without a null check, and later code uses the Animator,
/// renderer and both controllers directly, so those components must be present on the same
/// GameObject.
/// </summary>
public class EnemyBase : MonoBehaviour
{
    /// <summary>
    /// Reading Renderer.material gives this renderer its own material instance, so the outline and
    /// rim color writes in this class affect only this enemy. It must be assigned in the inspector
    /// because Awake reads it at once.
    /// </summary>
    public Renderer EnemyRenderer;
    public EnemyType Type;
    /// <summary>
    /// Sent as TriggerNumber in the EnemyDeathTypeEvent raised by TriggerDeathType.
    /// </summary>
    public int TriggerNo;

    /// <summary>
    /// When set, the telegraph, block, block-ready and default-restore methods skip their color
    /// writes but still update CurrentShaderType. ShowFlashShader skips its coroutine entirely.
    /// </summary>
    public bool DontUseShaderEffect;
    public bool DontUseForceFocus;
    /// <summary>
    /// Checked in EnemyDiedFinished: a Wave enemy without this flag is destroyed seven seconds
    /// after that call.
    /// </summary>
    public bool DontDelete;

    /// <summary>
    /// Chooses the clip set for pain and grunt sounds. Dummy plays a wooden hit for pain and
    /// nothing for grunts.
    /// </summary>
    public enum EnemySoundTypes
    {
        Male1,
        Male2,
        Male3,
        Female1,
        Dummy
    }
    public EnemySoundTypes EnemySoundType;

    public enum EnemyDeathTypes
    {
        Regular,
        Ganbataar,
        Finisher
    }
    public EnemyDeathTypes EnemyDeathType;


    /// <summary>
    /// RegisterEnemy compares this with GameManager.Difficulty by enum order and destroys the enemy
    /// instead of registering it when the current difficulty is lower.
    /// </summary>
    public GameManager.GameDifficulty MinimumDifficulty = GameManager.GameDifficulty.Normal;

    /// <summary>
    /// Set only through SetAttackTarget, to Shuyan's object or an object with an Attackable
    /// component. CheckCurrentAttackTargetValid puts it back to Shuyan once it becomes null.
    /// </summary>
    public GameObject AttackTarget;

    /// <summary>
    /// Read by EnableBottomIndicator. When false, the indicator is hidden instead of created or
    /// shown.
    /// </summary>
    public bool ShowBottomIndicator = false;

    public float MinAttackTime = 4f;
    public float MaxAttackTime = 4f;

    /// <summary>
    /// SetState ignores changes once the state is Death or Knockeddown unless the caller passes
    /// Force, as Reset does. That makes those two states sticky.
    /// </summary>
    public enum EnemyState
    {
        NA,
        Idle,
        Death,
        Blocking,
        Knockeddown,
        Grabbed,
        Flying,
        Attacking,
        TakingDamage
    }

    [Range(0, 100)]
    public int WaveNumber = 1;

    /// <summary>
    /// Divides damage from HardKungFu hits in CalculateTakeDamage: 2 halves the damage and 0.5
    /// doubles it. The Range attribute keeps inspector values at 0.1 or above.
    /// </summary>
    [Range(0.1f, 10f)]
    public float HardResistance = 1f;

    /// <summary>
    /// Divides damage from SoftKungFu hits in the same way HardResistance divides hard hits.
    /// </summary>
    [Range(0.1f, 10f)]
    public float SoftResistance = 1f;

    /// <summary>
    /// Replaced from the tunables in InitializeDifficultyValues when an EnemyTunablesComponent
    /// exists. It is also the cap used by AddHealth and the base of the facial pain formula in
    /// SetCurrentHealth.
    /// </summary>
    internal int MaxHealth = 150;
    internal float CurrentHealth;
    /// <summary>
    /// Lower limit for health in TakeDamage. Start sets it to 0. A higher value keeps health above
    /// zero, so the death branch can then be reached only through FinisherDamage.
    /// </summary>
    internal float MinHealth;
    /// <summary>
    /// GetDamageMultiplier adds DamageMultiplierIncRate to this on every call before returning it.
    /// With a start of 1 and a rate of 0.1, three calls return 1.1, 1.2 and 1.3.
    /// </summary>
    internal float DamageMultiplier = 1f;
    public float DamageMultiplierIncRate;

    /// <summary>
    /// Loaded from the tunables in InitializeDifficultyValues, together with
    /// FocusAttackSpeedMultiplier.
    /// </summary>
    internal float ArenaAttackSpeedMultiplier = 1f;
    internal float FocusAttackSpeedMultiplier = 1f;

    /// <summary>
    /// TakeDamage kills the enemy when the damage equals this value exactly, even if health stays
    /// above MinHealth. For hits that are not damage over time, the comparison uses the damage
    /// after CalculateTakeDamage has scaled it.
    /// </summary>
    internal int FinisherDamage = 123400;

    /// <summary>
    /// Changed only through SetState, so the sticky Death and Knockeddown rule applies to every
    /// change.
    /// </summary>
    private EnemyState State = EnemyState.Idle;

    internal EnemyCombatController CombatController;
    internal EnemyFocusController FocusController;

    internal FacialController EnemyFacialController;
    internal Transform EnemyTransform;
    internal Collider EnemyCollider;
    internal Rigidbody EnemyRigidBody;
    internal EnemyAI AI;
    /// <summary>
    /// Read together with the Animator's BlockIdle float. When both are set (BlockIdle equal to 1),
    /// ReturnDefaultShaderState shows the block-ready look instead of the default colors.
    /// </summary>
    internal bool PlayingIdleAnimation;

    /// <summary>
    /// Captured in Start after the outline width is set. ReturnDefaultShaderState writes this and
    /// DefaultRimShaderColor back. If the material lacks the property, the field keeps its default
    /// value.
    /// </summary>
    private Color32 DefaultOutlineShaderColor;
    /// <summary>
    /// The weak telegraph colors use alpha 200 and the strong ones alpha 255. ShowTelegraph always
    /// writes an outline color and a rim color as a pair.
    /// </summary>
    private Color32 AttackShaderWeakColor = new Color32(250, 140, 0, 200);
    private Color32 AttackShaderStrongColor = new Color32(255, 30, 0, 255);
    private Color32 AttackShaderWeakOutlineColor = new Color32(75, 42, 0, 200);
    private Color32 AttackShaderStrongOutlineColor = new Color32(75, 9, 0, 255);
    private Color32 DefaultRimShaderColor;

    private Color32 BlockShaderColor = new Color32(20, 150, 200, 255);
    /// <summary>
    /// Same RGB as BlockShaderColor, differing only in alpha (200 against 255).
    /// </summary>
    private Color32 BlockReadyShaderColor = new Color32(20, 150, 200, 200);

    private EnemyTunablesComponent EnemyTunablesComponent;

    /// <summary>
    /// TrailEffect and the two arena indicators below are created through FeedbackManager on first
    /// use. Later calls reparent and re-show the same object instead of creating another.
    /// </summary>
    private GameObject TrailEffect;
    private GameObject ArenaLightAttackIndicator;
    private GameObject ArenaHeavyAttackIndicator;
    /// <summary>
    /// Created once by EnableBottomIndicator, then parented to this enemy and toggled on and off.
    /// </summary>
    private GameObject BottomIndicator;
    /// <summary>
    /// First Projector found on this object or its children. It is toggled together with the
    /// renderers.
    /// </summary>
    private Projector BlobShadow;

    #region PlayMaker
    /// <summary>
    /// Hashed once per instance, so Animator calls use integer ids instead of looking up strings
    /// each time.
    /// </summary>
    private int IdleCycleOffsetId = Animator.StringToHash("IdleCycleOffset");
    private int FocusModeId = Animator.StringToHash("FocusMode");
    private int AllowRotationId = Animator.StringToHash("AllowRotation");
    private int BlockIdleId = Animator.StringToHash("BlockIdle");
    #endregion

    /// <summary>
    /// Holds at most one entry per DebuffType, because AddDebuff refreshes an existing entry of the
    /// same type instead of adding another.
    /// </summary>
    private List<Debuff> EnemyDebuffs = new List<Debuff>();

    /// <summary>
    /// Captured in Awake. DisableCollider adds position freezes and ReturnDefaultConstraints
    /// restores this value.
    /// </summary>
    private RigidbodyConstraints DefaultConstraints;
    private Animator EnemyAnimator;
    /// <summary>
    /// The running snap coroutine, kept so that a new SnapToTarget call can stop it. Cleared when
    /// the coroutine finishes.
    /// </summary>
    private IEnumerator Snapper;
    /// <summary>
    /// Optional. When assigned, Awake instantiates it as a child of this enemy and keeps its
    /// ArenaEnemyHealthBar component.
    /// </summary>
    public Transform ArenaEnemyHealthPrefab;
    private ArenaEnemyHealthBar ArenaEnemyHealthBar;

    [Header("Body Part Transforms")]
    public Transform HighBlockPoint;
    public Transform LowBlockPoint;
    public Transform LeftHeadHitPoint;
    public Transform RightHeadHitPoint;
    public Transform BottomHeadHitPoint;
    public Transform LeftLegHitPoint;
    public Transform RightLegHitPoint;
    public Transform ChestHitPoint;
    public Transform LeftHandTrailPoint;
    public Transform RightHandTrailPoint;
    /// <summary>
    /// Used for LeftFoot attacks in GetBodyPartTransform and ShowTapCircle.
    /// </summary>
    public Transform LeftFoodTrailPoint;
    public Transform RightFootTrailPoint;
    public Transform BodyPartPoint_Head;
    public Transform BodyPartPoint_LeftShoulder;
    public Transform BodyPartPoint_RightShoulder;
    public Transform BodyPartPoint_LeftElbow;
    public Transform BodyPartPoint_RightElbow;
    public Transform BodyPartPoint_Chest;

    /// <summary>
    /// Records which effect last set the shader colors. Turning a telegraph or block off restores
    /// the defaults only if that same effect is still current. For example, a block shown after a
    /// telegraph is not cleared when the telegraph is turned off.
    /// </summary>
    private ShaderTypes CurrentShaderType;

    [Space(10)]
    public bool UseRandomSkin;
    /// <summary>
    /// SetRandomSkin assigns one of these at random when UseRandomSkin is set.
    /// </summary>
    public Material[] SkinVarations;
    /// <summary>
    /// Optional child objects that SetRandomSkin shows or hides at random. UpdateMaterial and the
    /// renderer toggles keep them in step with the main renderer.
    /// </summary>
    public GameObject[] ModelVarations;
    public enum EnemySpecialPowers
    {
        None,
        IronSkin,
        KiFist,
        InnerHealing,
        EnergyStrike
    }

    /// <summary>
    /// In this class, IronSkin cuts incoming damage to 30 percent and KiFist raises
    /// GetDamageMultiplier by half. The other powers change nothing here.
    /// </summary>
    internal EnemySpecialPowers CurrentSpecialPower;

    private BaseAttackMove LastTakeHitAttackMove;

    /// <summary>
    /// Transparent diffuse material that carries the main texture. Update swaps it in once the
    /// death delay runs out and then lowers its alpha.
    /// </summary>
    private Material m_deathMat;
    private Material m_origMat;

    private const float deathFadeTime = 2;
    
    public bool FadeOutOnDeath = true;
    /// <summary>
    /// Seconds between entering Death and swapping to the fade material. EnemyDiedFinished sets it
    /// back to 3.
    /// </summary>
    private float deathDelay = 3;
    /// <summary>
    /// Alpha of the death material during the fade. EnemyDiedFinished starts it at 0.8 and Update
    /// lowers it by 0.5 per second, so it reaches zero 1.6 seconds after the swap, about 4.6
    /// seconds after EnemyDiedFinished.
    /// </summary>
    private float deathFadeTimer = 1;


    /// <summary>
    /// Damage per second that UpdateGanbataarSpellDamage applies each frame while SpellDamageActive
    /// is true.
    /// </summary>
    private float SpellDamagePerSecond = 0;
    private bool SpellDamageActive = false;

    /// <summary>
    /// Absolute Time.time at which the spawn cooldown ends, not a remaining duration. Zero means no
    /// cooldown.
    /// </summary>
    private float continuousSpawnCooldownTimer = 0f;

    /// <summary>
    /// Values stored in CurrentShaderType to record which effect last set the rim and outline
    /// colors.
    /// </summary>
    public enum ShaderTypes
    {
        DefaultShader,
        TelegraphShader,
        BlockShader,
        FlashShader,
        BlockReadyShader
    }

    /// <summary>
    /// Runs before Start, so health and cached components exist before any mode switch. Order
    /// matters here: the tunables component is cached before InitializeDifficultyValues reads it,
    /// and SetRandomSkin runs before the material is cached so the cache holds the chosen skin.
    /// </summary>
    private void Awake()
    {
        EnemyTransform = transform;
        EnemyTunablesComponent = GetComponent<EnemyTunablesComponent>();
        EnemyRigidBody = GetComponent<Rigidbody>();
        CombatController = GetComponent<EnemyCombatController>();
        FocusController = GetComponent<EnemyFocusController>();
        EnemyFacialController = GetComponent<FacialController>();
        EnemyCollider = GetComponent<Collider>();
        AI = GetComponent<EnemyAI>();
		EnemyAnimator = GetComponent<Animator>();
        // Captured before any DisableCollider call can add freezes.
        DefaultConstraints = EnemyRigidBody.constraints;
        BlobShadow = GetComponentInChildren<Projector>();

        // Also fills CurrentHealth through SetCurrentHealth.
        InitializeDifficultyValues();

        if (ArenaEnemyHealthPrefab)
        {
            Transform NewPool = Instantiate<Transform>(ArenaEnemyHealthPrefab, ArenaEnemyHealthPrefab.position, ArenaEnemyHealthPrefab.rotation);
            // With worldPositionStays false, the prefab's own position and rotation become the
            // local offset from this enemy.
            NewPool.SetParent(transform, false);
            ArenaEnemyHealthBar = NewPool.GetComponent<ArenaEnemyHealthBar>();
        }
           
        SetRandomSkin();

        // Let's create a cache of original material and a death material
        m_origMat = EnemyRenderer.material;
        // The death material copies the main texture of the current material, so the fade keeps
        // the enemy's look without its outline and rim shader.
        m_deathMat = new Material(Shader.Find("Transparent/Diffuse"));
        m_deathMat.SetTexture("_MainTex", EnemyRenderer.material.GetTexture("_MainTex"));
	}

	
	void Start ()
    {
        // A random start offset between 0 and 0.8 keeps enemies' idle cycles out of step with each
        // other.
        EnemyAnimator.SetFloat(IdleCycleOffsetId, Random.Range(0f, 0.8f));
        // In focus game mode, only the enemy that FocusModeManager returns as focus enemy enters
        // focus mode. Every other enemy stays in arena mode.
        if (GameManager.Instance.GameMode == GameManager.GameModes.Focus && FocusModeManager.Instance.GetFocusEnemy() == this)
        {
            SwitchToFocusMode();
        }
        else
        {
            SwitchToArenaMode();
        }
        SwitchMaterialForGameMode();

        // The defaults are read after the outline width has been set, from the material the
        // renderer now uses. Materials without these properties leave the default fields
        // unchanged.
        if(EnemyRenderer.material.HasProperty("_OutlineColor"))
        {
            DefaultOutlineShaderColor = EnemyRenderer.material.GetColor("_OutlineColor");
        }

        if(EnemyRenderer.material.HasProperty("_RimColor"))
        {
            DefaultRimShaderColor = EnemyRenderer.material.GetColor("_RimColor");
        }

        // Cached again after the mode switch, so Reset and the death fade use the material that
        // Start ends with.
        m_origMat = EnemyRenderer.material;
        m_deathMat = new Material(Shader.Find("Transparent/Diffuse"));
        m_deathMat.SetTexture("_MainTex", EnemyRenderer.material.GetTexture("_MainTex"));

        if (ArenaEnemyHealthBar)
            ArenaEnemyHealthBar.SetEnemy(this);

        // Lets ordinary damage bring health to zero.
        MinHealth = 0;

        EnableBottomIndicator();
    }

    /// <summary>
    /// Writes the Animator's BlockIdle float. A value of exactly 1 is what the block-ready shader
    /// logic checks for.
    /// </summary>
    public void SetIdleType(float TypeValue)
    {
        EnemyAnimator.SetFloat(BlockIdleId, TypeValue);
    }

    /// <summary>
    /// Passes straight to the AI component, so AI must have been found in Awake.
    /// </summary>
    public void SetAttackDecisionVolley(string name, int volleyCount)
    {
        AI.SetAttackDecisionVolleys(name, volleyCount);
    }

    #region Enemy Appearance Setup
    /// <summary>
    /// Does nothing unless UseRandomSkin is set. Each non-null model variation is judged on its
    /// own, so any mix is possible, including all shown or all hidden.
    /// </summary>
    private void SetRandomSkin()
    {
        if(UseRandomSkin == true)
        {
            if((SkinVarations != null) && (SkinVarations.Length > 0))
            {
                // Integer Random.Range excludes its upper bound, so the index stays inside the
                // array.
                int RandomIndex = Random.Range(0, SkinVarations.Length);
                Material NewMaterial = SkinVarations[RandomIndex];
                if (NewMaterial)
                    EnemyRenderer.material = NewMaterial;
            }

            if ((ModelVarations != null) && (ModelVarations.Length > 0))
            {
                for (int Index = 0; Index < ModelVarations.Length; ++Index)
                {
                    if (ModelVarations[Index] != null)
                    {
                        // Random.Range(0, 100) below 40 hides the variation, which is a 40 percent
                        // chance. Values 40 to 99 show it.
                        if (Random.Range(0, 100) < 40)
                        {
                            ModelVarations[Index].SetActive(false);
                        }
                        else
                        {
                            ModelVarations[Index].SetActive(true);
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region Debuffs
    /// <summary>
    /// Runs debuffs first, then spell damage, then the death fade. The fade runs only after the
    /// state has become Death.
    /// </summary>
    void Update()
    {
        UpdateDebuffs();

        if (SpellDamageActive)
            UpdateGanbataarSpellDamage();

        // Two phases: count deathDelay down and swap in the transparent material when it runs out,
        // then lower that material's alpha on later frames by 0.5 per second of scaled time.
        if (State == EnemyState.Death && FadeOutOnDeath)
        {
            if (deathDelay > 0f)
            {
                deathDelay -= Time.deltaTime;
                if (deathDelay <= 0f)
                {
                    UpdateMaterial(m_deathMat);
                }
            }
            else
            {
                deathFadeTimer -= (Time.deltaTime * 0.5f);
                m_deathMat.color = new Color(1, 1, 1, deathFadeTimer);
            }
        }
    }

    /// <summary>
    /// Stops all debuff processing once the enemy is dead. Any remaining entries stay in the list.
    /// </summary>
    private void UpdateDebuffs()
    {
        if (EnemyDebuffs != null && !isDead())
        {
            // Walks backwards so that RemoveAt does not shift an entry that has not been visited
            // yet.
            for (int Index = EnemyDebuffs.Count - 1; Index >= 0; Index--)
            {
                // A debuff flagged ReadyToRemove is dropped without another Update call.
                if (EnemyDebuffs[Index].ReadyToRemove)
                {
                    EnemyDebuffs.RemoveAt(Index);
                    continue;
                }

                var Damage = EnemyDebuffs[Index].Update();
                if (Damage > 0f)
                {
                    // Ticks pass as damage over time, so resistance, the Shuyan multiplier and
                    // IronSkin are skipped, and a tick cannot add another EnergyStrike debuff.
                    TakeDamage(Damage, BaseAttackMove.TrailEffectTypes.None, true);
                    PlayPainSound(0);
                }
            }
        }
    }

    /// <summary>
    /// A new type gets a fresh Debuff. A repeated type only has ResetDebuff called with the tick
    /// count; the new duration and total damage are not passed to the existing entry.
    /// </summary>
    public void AddDebuff(Debuff.DebuffTypes DebuffType, float DebuffDuration, float DebuffTickCount, float DebuffTotalDamage)
    {
        var FoundDebuff = EnemyDebuffs.Find(x => x.DebuffType == DebuffType);
        if (FoundDebuff == null)
        {
            EnemyDebuffs.Add(new Debuff(DebuffType, DebuffDuration, DebuffTickCount, DebuffTotalDamage));
        }
        else
        {
            FoundDebuff.ResetDebuff(DebuffTickCount);
        }
    }
    #endregion

    #region Game Mode Management

    /// <summary>
    /// Destroy takes effect at the end of the frame, as Unity's Destroy does. Enemies of type
    /// NoRegister, and scenes without an EntityManager, skip registration.
    /// </summary>
    public void RegisterEnemy()
    {
        if (MinimumDifficulty > GameManager.Difficulty)
        {
            Destroy(this.gameObject);
        }
        else
        {
            if (EntityManager.Instance && Type != EnemyType.NoRegister)
            {
                EntityManager.Instance.RegisterEnemy(this);
            }
        }
    }

    /// <summary>
    /// Without a tunables component, the field defaults remain: 150 health and a damage multiplier
    /// of 1.
    /// </summary>
    private void InitializeDifficultyValues()
    {
        if (EnemyTunablesComponent)
        {
            MaxHealth = EnemyTunablesComponent.Tunables.MaxHealth;
            DamageMultiplier = EnemyTunablesComponent.Tunables.DamageMultiplier;
            ArenaAttackSpeedMultiplier = EnemyTunablesComponent.Tunables.ArenaAttackSpeedMultiplier;
            FocusAttackSpeedMultiplier = EnemyTunablesComponent.Tunables.FocusAttackSpeedMultiplier;
        }
        SetCurrentHealth(MaxHealth);
    }

    /// <summary>
    /// A dead enemy keeps its physics and combat settings here and only has the focus controller
    /// turned off.
    /// </summary>
    public void SwitchToArenaMode()
    {
        if (!isDead())
        {
            EnablePhysic();
            CombatController.enabled = true;
            EnemyAnimator.SetBool(FocusModeId, false);
            SwitchMaterialForGameMode();
        }
        FocusController.enabled = false;
    }

    /// <summary>
    /// Focus mode makes the body kinematic with no gravity, turns the collider into a trigger and
    /// drops root motion, then starts the focus controller. The combat controller is disabled and
    /// the shader is reset even for a dead enemy.
    /// </summary>
    public void SwitchToFocusMode()
    {
        if (!isDead())
        {
            DisablePhysic();
            DisableArenaIndicators();

            FocusController.enabled = true;
            EnemyAnimator.SetBool(FocusModeId, true);
            FocusController.FocusModeStarted();
            SwitchMaterialForGameMode();
        }
        CombatController.enabled = false;
        ReturnDefaultShaderState();
    }


    /// <summary>
    /// Used on death so that neither controller keeps running.
    /// </summary>
    private void DisableControls()
    {
        CombatController.enabled = false;
        FocusController.enabled = false;
    }

    private void DisablePhysic()
    {
        EnemyRigidBody.isKinematic = true;
        EnemyRigidBody.useGravity = false;
        EnemyCollider.isTrigger = true;
        EnemyAnimator.applyRootMotion = false;
        
    }

    /// <summary>
    /// Exact inverse of DisablePhysic.
    /// </summary>
    public void EnablePhysic()
    {
        EnemyRigidBody.isKinematic = false;
        EnemyRigidBody.useGravity = true;
        EnemyCollider.isTrigger = false;
        EnemyAnimator.applyRootMotion = true;
    }

    #endregion

    #region Target Management

    public bool IsAttackTargetShuyan()
    {
        return (AttackTarget == GameManager.Instance.Shuyan.gameObject);
    }

    /// <summary>
    /// Null targets, and objects that are neither Shuyan nor carry an Attackable component, are
    /// ignored and the previous target stays.
    /// </summary>
    public void SetAttackTarget(GameObject NewTarget)
    {
        if (NewTarget)
        {
            // Which one the enemy can target to?
            //  Shuyan (of course)
            //  Dummy
            if (NewTarget == GameManager.Instance.Shuyan.gameObject ||
                NewTarget.GetComponent<Attackable>() != null)
            {
                AttackTarget = NewTarget;
            }
        }
    }

    /// <summary>
    /// Unity's overloaded null check also treats a destroyed object as null, so a destroyed dummy
    /// target falls back to Shuyan.
    /// </summary>
    public void CheckCurrentAttackTargetValid()
    {
        // If the current target is dead (animation)
        // we don't want to keep on going with it
        // Set it back to shuyan
        if(AttackTarget == null)
        {
            SetAttackTarget(GameManager.Instance.Shuyan.gameObject);
        }
    }
    #endregion

    #region Enemy Death Related Functions

    public void ReturnDefaultConstraints()
    {
        EnemyRigidBody.constraints = DefaultConstraints;
    }

    /// <summary>
    /// Disables the collider and gravity through SetActiveColliders and freezes X and Z movement.
    /// Other constraint flags are kept. ReturnDefaultConstraints removes the freezes.
    /// </summary>
    public void DisableCollider()
    {
        SetActiveColliders(false);
        EnemyRigidBody.constraints |= RigidbodyConstraints.FreezePositionX;
        EnemyRigidBody.constraints |= RigidbodyConstraints.FreezePositionZ;
    }

    /// <summary>
    /// Resets the fade counters before entering Death, so the fade in Update starts from a 3-second
    /// delay and alpha 0.8 each time. SetState is not forced here, so an enemy still in Knockeddown
    /// keeps that state and skips the fade.
    /// </summary>
    public void EnemyDiedFinished()
    {
        deathDelay = 3;
        deathFadeTimer = 0.8f;

        SetState(EnemyState.Death);
        DisableControls();

        if (EntityManager.Instance)
        {
            EntityManager.Instance.OnEnemyDeath(this);

            // Special case where a few of enemies won't exist till the death of parent
            // Since they cause lots of issues, we will remove them after a while
            if (Type == EnemyType.Wave && !DontDelete)
            {
                Destroy(this.gameObject, 7f);
            }
        }

        // Shuyan's focus controller is told only when this enemy is the current focus enemy in
        // focus mode.
        if (GameManager.Instance.GameMode == GameManager.GameModes.Focus && FocusModeManager.Instance.GetFocusEnemy() == this)
        {
            GameManager.Instance.Shuyan.FocusController.EnemyDiedFinished();
        }

        DisableBottomIndicator();
    }

    public void FalltoTheGround()
    {
		// The dust needs the cached transform. The body-fall sound plays in every case.
		if (EnemyTransform)
		{
			FeedbackManager.Instance.ShowSimpleFallDust(EnemyTransform.position);
		}
		AudioManager.PlaySfx(SfxType.BodyFall);
    }
    #endregion

    #region Game Modes

    /// <summary>
    /// Outline width is 0.13 in arena mode and 0.25 in every other mode, set on this renderer's own
    /// material instance.
    /// </summary>
    public void SwitchMaterialForGameMode()
    {
        if (Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Arena)
        {
            EnemyRenderer.material.SetFloat("_Outline", 0.13f);
        }
        else
        {
            EnemyRenderer.material.SetFloat("_Outline", 0.25f);
        }
    }

    #endregion

    #region Get Functions

    public bool isDead()
    {
        return State == EnemyState.Death;
    }
    public bool isKnockedDown()
    {
        return State == EnemyState.Knockeddown;        
    }
    public bool isFlying()
    {
        return State == EnemyState.Flying;
    }
    public bool isGrabbed()
    {
        return State == EnemyState.Grabbed;
    }

    public float GetCurrentHealth()
    {
        return CurrentHealth;
    }

    /// <summary>
    /// Returns false when no EntityManager exists.
    /// </summary>
    public bool HasTriggeredFocusMode()
    {
        var TriggeredFocusMode = false;

        if (EntityManager.Instance)
        {
            TriggeredFocusMode = EntityManager.Instance.HasTriggeredFocusMode(this);
        }

        return TriggeredFocusMode;
    }

    /// <summary>
    /// An active power is cleared first, which hides its feedback before the new one is shown.
    /// Casting None still calls ShowEnemySpecialPower with None.
    /// </summary>
    public void CastSpecialPower(EnemySpecialPowers PowerType)
    {
        if (CurrentSpecialPower != EnemySpecialPowers.None)
        {
            RemoveSpecialPower();
        }
        CurrentSpecialPower = PowerType;
        FeedbackManager.Instance.ShowEnemySpecialPower(PowerType);
    }

    public void RemoveSpecialPower()
    {
        CurrentSpecialPower = EnemySpecialPowers.None;
        FeedbackManager.Instance.HideEnemySpecialPower();
    }

    /// <summary>
    /// Changes state on every call by adding DamageMultiplierIncRate to DamageMultiplier. With a
    /// multiplier of 1, a rate of 0 and KiFist active, the result is 1.5.
    /// </summary>
    public float GetDamageMultiplier()
    {
        float BoostMultiplier = 1f;

        if (CurrentSpecialPower == EnemySpecialPowers.KiFist)
        {
            BoostMultiplier = 1.5f;
        }

        DamageMultiplier += 1 * DamageMultiplierIncRate;
        return (DamageMultiplier * BoostMultiplier);
    }

    /// <summary>
    /// Example: 20 damage from a HardKungFu hit with HardResistance 2, a Shuyan multiplier of 1.5
    /// and IronSkin active gives 20 × 1.5 × 0.3 / 2 = 4.5. Attack types other than soft and hard
    /// use a resistance of 1.
    /// </summary>
    private float CalculateTakeDamage(float Damage, BaseAttackMove.TrailEffectTypes AttackType, bool IgnoreResistance)
    {
        float RegisterResistance = 1f;
        if (AttackType == BaseAttackMove.TrailEffectTypes.SoftKungFu)
        {
            RegisterResistance = SoftResistance;
        }
        else if (AttackType == BaseAttackMove.TrailEffectTypes.HardKungFu)
        {
            RegisterResistance = HardResistance;
        }

        float damage = Damage;

        float ironSkinMultiplier = 1f;
        if (CurrentSpecialPower == EnemySpecialPowers.IronSkin)
        {
            ironSkinMultiplier = 0.3f;
        }

        // Calculate the Shuyan final damage
        float ShuyanDamageMultipler = GameManager.Instance.Shuyan.GetDamageMultiplier();

        return (damage * ShuyanDamageMultipler * ironSkinMultiplier) / RegisterResistance;
    }

    /// <summary>
    /// Damage of zero or less is ignored. Damage-over-time calls skip the scaling and the
    /// EnergyStrike debuff. Health is held at or above MinHealth. When death is reached, Die runs
    /// if the combat controller is enabled, otherwise FocusDie runs if the focus controller is
    /// enabled. With neither enabled, health becomes 0 but no death runs.
    /// </summary>
    public void TakeDamage(float Damage, BaseAttackMove.TrailEffectTypes AttackType, bool DOTDamage = false)
    {
        if (Damage > 0f)
        {
            if (!DOTDamage)
            {
                Damage = CalculateTakeDamage(Damage, AttackType, false);

                // Non-DOT hits while Shuyan has EnergyStrike add or refresh a debuff with duration
                // 3, tick count 12 and total damage 12, in AddDebuff's argument order.
                if (GameManager.Instance.Shuyan.CurrentSpecialPower == Shuyan.ShuyanSpecialPowers.EnergyStrike)
                    AddDebuff(Debuff.DebuffTypes.EnergyStrikeDot, 3f, 12f, 12f);
            }

            var prevHealth = CurrentHealth;
            SetCurrentHealth(Mathf.Max(MinHealth, CurrentHealth - Damage));
            // Either health reached exactly zero or the damage equals FinisherDamage. Setting
            // health to 0 here also covers finishers on enemies whose MinHealth kept health above
            // zero.
            if (CurrentHealth == 0 || Damage == FinisherDamage)
            {
                CurrentHealth = 0f;
				if (CombatController && CombatController.enabled)
                {
                    Die();
                }
                else if (FocusController && FocusController.enabled)
                {
                    FocusDie(DOTDamage);
                }
            }

            if(ArenaEnemyHealthBar && Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Arena)
            {
                // The bar shows only if the enemy had health before the hit and the hit changed
                // it. Hits held back by MinHealth, and hits on an enemy already at zero, do not
                // show it.
                if(prevHealth > 0 && Mathf.Abs(prevHealth - CurrentHealth) > 0)
                    ArenaEnemyHealthBar.ShowArenaHealthBar();
            }
        }
    }

    /// <summary>
    /// Capped at MaxHealth. A negative amount that would take health below zero is ignored by
    /// SetCurrentHealth.
    /// </summary>
    public void AddHealth(float HealthValue)
    {
        SetCurrentHealth(Mathf.Min(MaxHealth, CurrentHealth + HealthValue));
    }

    /// <summary>
    /// A negative value leaves health unchanged but still refreshes facial pain. Minimum pain rises
    /// linearly from 0 at full health to 50 at zero: with MaxHealth 150 and health 75, it is 100 ×
    /// 75 / 300 = 25.
    /// </summary>
    public void SetCurrentHealth(float NewHealth)
    {
        if (NewHealth >= 0)
        {
            CurrentHealth = NewHealth;
        }

        if (EnemyFacialController)
        {
            EnemyFacialController.SetMinPain(Mathf.RoundToInt(((100 * (MaxHealth - CurrentHealth)) / (2 * MaxHealth))));
        }
    }

    private void PlayFacialPain(float Duration, int Value)
    {
		if (EnemyFacialController)
		{
            EnemyFacialController.ShowPain(Duration, Value, 0.07f);
		}
    }

    public void PlayStepSound()
    {
        AudioManager.PlaySfx(SfxType.Steps, 0.4f);
    }

    /// <summary>
    /// Accepts any UnityEngine.Object and does nothing unless it is a FocusAttackMove.
    /// </summary>
    public void PlaySpecialEffect(UnityEngine.Object Obj)
    {
        FocusAttackMove AttackMove = null;
        if (Obj is FocusAttackMove)
        {
            AttackMove = (FocusAttackMove) Obj;
        }

		if (AttackMove)
        {
            PlayAttackHitSound(AttackMove);

            PlayPainSound((int)AttackMove.SoundEffectType);

            ShowTakeHitParticle(AttackMove, GameManager.Instance.Shuyan.ShuyanTransform.rotation);

            // Time is slowed only when the move's TimeScaleValue differs from 1.
            if (AttackMove.TimeScaleValue != 1f)
            {
                Singleton<TimeManager>.Instance.SlowTime(AttackMove.TimeScaleValue, AttackMove.SlowTimeDuration, false);
            }
        }
    }

    /// <summary>
    /// Values that match neither the light nor the heavy effect play no sound and show no facial
    /// pain. Light pain shows facial pain 60 for 0.4 seconds; heavy pain shows 100 for 0.55
    /// seconds.
    /// </summary>
    public void PlayPainSound(int SoundEffectType)
    {
        if (SoundEffectType == (int)BaseAttackMove.HitEffectTypes.LightEffect)
        {
            switch (EnemySoundType)
            {
                case EnemySoundTypes.Male1:
                    AudioManager.PlaySfx(SfxType.LightPain_Male1);
                    break;
                case EnemySoundTypes.Male2:
                    AudioManager.PlaySfx(SfxType.LightPain_Male2);
                    break;
                case EnemySoundTypes.Male3:
                    AudioManager.PlaySfx(SfxType.LightPain_Male2);
                    break;
                case EnemySoundTypes.Female1:
                    AudioManager.PlaySfx(SfxType.LightPain_Female1);
                    break;
                case EnemySoundTypes.Dummy:
                    AudioManager.PlaySfx(SfxType.WoodObjectTakeHit);
                    break;
                default:
                    break;
            }
            PlayFacialPain(0.4f, 60);
        }
        else if (SoundEffectType == (int)BaseAttackMove.HitEffectTypes.HeavyEffect)
        {
            switch (EnemySoundType)
            {
                case EnemySoundTypes.Male1:
                    AudioManager.PlaySfx(SfxType.HeavyPain_Male1);
                    break;
                case EnemySoundTypes.Male2:
                    AudioManager.PlaySfx(SfxType.HeavyPain_Male2);
                    break;
                case EnemySoundTypes.Male3:
                    AudioManager.PlaySfx(SfxType.HeavyPain_Male3);
                    break;
                case EnemySoundTypes.Female1:
                    AudioManager.PlaySfx(SfxType.HeavyPain_Female1);
                    break;
                case EnemySoundTypes.Dummy:
                    AudioManager.PlaySfx(SfxType.WoodObjectTakeHit);
                    break;
                default:
                    break;
            }

            PlayFacialPain(0.55f, 100);
        }
    }

    /// <summary>
    /// A null move is ignored. The Dummy sound type and non-light, non-heavy effect types play
    /// nothing.
    /// </summary>
    public void PlayGrountSound(BaseAttackMove AttackMove)
    {
        if(AttackMove == null)
        {
            return;
        }
        if (AttackMove.SoundEffectType == BaseAttackMove.HitEffectTypes.LightEffect)
        {
            switch (EnemySoundType)
            {
                case EnemySoundTypes.Male1:
                    AudioManager.PlaySfx(SfxType.LightGrunt_Male1);
                    break;
                case EnemySoundTypes.Male2:
                    AudioManager.PlaySfx(SfxType.LightGrunt_Male2);
                    break;
                case EnemySoundTypes.Male3:
                    AudioManager.PlaySfx(SfxType.LightGrunt_Male3);
                    break;
                case EnemySoundTypes.Female1:
                    AudioManager.PlaySfx(SfxType.LightGrunt_Female1);
                    break;
            }
        }

        else if (AttackMove.SoundEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect)
        {
            switch (EnemySoundType)
            {
                case EnemySoundTypes.Male1:
                    AudioManager.PlaySfx(SfxType.HeavyGrunt_Male1);
                    break;
                case EnemySoundTypes.Male2:
                    AudioManager.PlaySfx(SfxType.HeavyGrunt_Male2);
                    break;
                case EnemySoundTypes.Male3:
                    AudioManager.PlaySfx(SfxType.HeavyGrunt_Male3);
                    break;
                case EnemySoundTypes.Female1:
                    AudioManager.PlaySfx(SfxType.HeavyGrunt_Female1);
                    break;
            }
        }
    }

    public void PlayAttackHitSound(BaseAttackMove AttackMove)
    {
        // Special hits play no generic hit sound.
        if (AttackMove.SoundEffectType != BaseAttackMove.HitEffectTypes.Special)
        {
            AudioManager.PlaySfx(SfxType.AttackHit);
        }
    }

    public void PlayWhooshSound()
    {
        AudioManager.PlaySfx(SfxType.Whoosh);
    }

    /// <summary>
    /// Applies the same scaling as a non-DOT TakeDamage but ignores MinHealth and FinisherDamage,
    /// and does not change health. Example: health 10 and scaled damage 10 return true; health
    /// already at 0 returns false.
    /// </summary>
    public bool IsFatalDamage(float Damage, BaseAttackMove.TrailEffectTypes AttackType)
    {
        bool ReturnValue = false;

        Damage = CalculateTakeDamage(Damage, AttackType, false);
        if (CurrentHealth > 0f && CurrentHealth - Damage <= 0f)
        {
            ReturnValue = true;
        }

        return ReturnValue;
    }
    /// <summary>
    /// Death goes through an unforced SetState, so it does not replace Knockeddown. The combat
    /// controller handles the rest.
    /// </summary>
    private void Die()
    {
        ReturnDefaultShaderState();
        SetState(EnemyState.Death);
        if (CombatController)
        {
            CombatController.Die();
        }
    }

    /// <summary>
    /// Does not set the Death state itself. The focus controller is told whether a damage-over-time
    /// tick caused the death.
    /// </summary>
    private void FocusDie(bool byDOT)
    {
        ReturnDefaultShaderState();
        if (FocusController)
        {
            FocusController.FocusDie(byDOT);
        }
    }
    #endregion

    /// <summary>
    /// Gives the main renderer and every model variation that has a Renderer the same material, so
    /// the death fade and Reset cover the whole figure.
    /// </summary>
    private void UpdateMaterial(Material NewMaterial)
    {
        EnemyRenderer.material = NewMaterial;

        if ((ModelVarations != null) && (ModelVarations.Length > 0))
        {
            for (int Index = 0; Index < ModelVarations.Length; ++Index)
            {
                if (ModelVarations[Index] != null)
                {
                    Renderer Render = ModelVarations[Index].GetComponent<Renderer>();
                    if (Render)
                    {
                        Render.material = NewMaterial;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset in
    /// the inspector. Order matters at runtime: the material is restored, health refilled and
    /// renderers enabled before the GameObject is cycled. The state is then forced to Idle and the
    /// game mode is applied again as in Start.
    /// </summary>
    public void Reset()
    {
        // Revert the material on reset
        if (m_origMat != null)
            UpdateMaterial(m_origMat);

        ReturnDefaultConstraints();
        SetCurrentHealth(MaxHealth);
        EnableRenderers();
        // Deactivating and reactivating runs OnDisable and OnEnable on this object's components.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        EnemyAnimator.enabled = true;
        // Forced, because an unforced SetState would be ignored on a dead or knocked-down enemy.
        SetState(EnemyState.Idle, true);
        ReturnDefaultShaderState();
        FocusController.Reset();
        SetActiveColliders(true);
        SwitchMaterialForGameMode();
        if (GameManager.Instance.GameMode == GameManager.GameModes.Focus && FocusModeManager.Instance.GetFocusEnemy() == this)
        {
            SwitchToFocusMode();
        }
        else
        {
            SwitchToArenaMode();
        }

        if (AI && AI.Motor != null){
            AI.Motor.Reset();
        }
    }

    /// <summary>
    /// With Force false, the state stays unchanged while the enemy is dead or knocked down.
    /// </summary>
    public void SetState(EnemyState NewState, bool Force = false)
    {
        if ((!isDead() && !isKnockedDown()) || Force)
        {
            State = NewState;
        }
    }

    public EnemyState GetState()
    {
        return State;
    }

    /// <summary>
    /// Toggles gravity together with the collider. Does nothing when Awake found no collider.
    /// </summary>
    public void SetActiveColliders(bool Value)
    {
        if (EnemyCollider)
        {
            EnemyCollider.enabled = Value;
            EnemyRigidBody.useGravity = Value;
        }
    }

    public void TriggerDeathType(bool SoftDeath)
    {
        EventManager.Instance.SendEvent<EnemyDeathTypeEvent>(new EnemyDeathTypeEvent
        {
            TriggerNumber = TriggerNo,
            SoftDeathType = SoftDeath
        });
    }
    #region Shader Effects

    /// <summary>
    /// Enabling records TelegraphShader even when DontUseShaderEffect skips the colors. Disabling
    /// restores defaults only if the telegraph is still current.
    /// </summary>
    public void ShowTelegraph(bool Enable, bool StrongEffect)
    {
        if (Enable)
        {
            if (StrongEffect)
            {
                if (!DontUseShaderEffect)
                {
                    EnemyRenderer.material.SetColor("_OutlineColor", AttackShaderStrongOutlineColor);
                    EnemyRenderer.material.SetColor("_RimColor", AttackShaderStrongColor);
                }
            }
            else
            {
                if (!DontUseShaderEffect)
                {
                    EnemyRenderer.material.SetColor("_OutlineColor", AttackShaderWeakOutlineColor);
                    EnemyRenderer.material.SetColor("_RimColor", AttackShaderWeakColor);
                }
            }
            CurrentShaderType = ShaderTypes.TelegraphShader;
        }
        else
        {
            if (CurrentShaderType == ShaderTypes.TelegraphShader)
            {
                ReturnDefaultShaderState();
            }
        }
    }
    
    /// <summary>
    /// Arena mode reuses one head indicator per strength. Any other mode creates a new indicator at
    /// the attacking limb on each call. Every effect type other than Heavy counts as light.
    /// </summary>
    public void ShowAttackIndicator(BaseAttackMove AttackObj)
    {
        if (GameManager.Instance.GameMode == GameManager.GameModes.Arena)
        {
            if (AttackObj.HitEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect)
            {
                ShowArenaHeavyAttackIndicator();
            }
            else
            {
                ShowArenaLightAttackIndicator();
            }
        }
        else
        {
            if (AttackObj.HitEffectType == BaseAttackMove.HitEffectTypes.HeavyEffect)
            {
                ShowFocusHeavyAttackIndicator(AttackObj);
            }
            else
            {
                ShowFocusLightAttackIndicator(AttackObj);
            }
        }
    }

    /// <summary>
    /// Disabling restores defaults only if the block shader is still current, so a telegraph shown
    /// later is not cleared.
    /// </summary>
    public void ShowBlockingShader(bool Enable)
    {
        if(Enable)
        {
            if (!DontUseShaderEffect)
            {
                EnemyRenderer.material.SetColor("_OutlineColor", BlockShaderColor);
                EnemyRenderer.material.SetColor("_RimColor", BlockShaderColor);
            }
            CurrentShaderType = ShaderTypes.BlockShader;
        }
        else
        {
            if (CurrentShaderType == ShaderTypes.BlockShader)
            {
                ReturnDefaultShaderState();
            }
        }
    }

    /// <summary>
    /// Acts only in arena mode, and only while BlockIdle is exactly 1 and PlayingIdleAnimation is
    /// set. Otherwise nothing changes.
    /// </summary>
    public void ShowBlockReadyShader()
    {
        if (GameManager.Instance.GameMode == GameManager.GameModes.Arena)
        {
            if (EnemyAnimator.GetFloat(BlockIdleId) == 1 && PlayingIdleAnimation)
            {
                if (!DontUseShaderEffect)
                {
                    EnemyRenderer.material.SetColor("_OutlineColor", BlockReadyShaderColor);
                    EnemyRenderer.material.SetColor("_RimColor", BlockReadyShaderColor);
                }
                CurrentShaderType = ShaderTypes.BlockReadyShader;
            }
        }
    }

    /// <summary>
    /// Acts only while the block-ready shader is current. BlockIdle is dropped to 0 first when
    /// asked; without that, ReturnDefaultShaderState would show block-ready again while the idle
    /// flag is set.
    /// </summary>
    public void RemoveBlockReadyShader(bool ReturnNormalIdleAnimation)
    {
        if (EnemyAnimator.GetFloat(BlockIdleId) == 1 && CurrentShaderType == ShaderTypes.BlockReadyShader)
        {
            if (ReturnNormalIdleAnimation)
            {
                EnemyAnimator.SetFloat(BlockIdleId, 0);
            }

            ReturnDefaultShaderState();
        }
    }

    public void ShowFlashShader()
    {
        if (!DontUseShaderEffect)
        {
            StartCoroutine(FlashShaderEffect(Color.gray));
        }
    }

    /// <summary>
    /// Each frame, alpha moves 2 percent of the way toward 0. Starting from 1, it passes 0.2 after
    /// about 80 frames (0.98^80 ≈ 0.199), so the length of the flash depends on frame rate.
    /// </summary>
    public IEnumerator FlashShaderEffect(Color FlashColor)
    {
        FlashColor.a = 1f;
        EnemyRenderer.material.SetColor("_RimColor", FlashColor);
        while (FlashColor.a > 0.2f)
        {
            // Set on every frame, so another effect that changes the type during the flash is
            // overwritten until the flash ends and defaults are restored.
            CurrentShaderType = ShaderTypes.FlashShader;
            FlashColor.a = Mathf.Lerp(FlashColor.a, 0f, 0.02f);
            EnemyRenderer.material.SetColor("_RimColor", FlashColor);
            yield return null;
        }
        ReturnDefaultShaderState();
    }

    /// <summary>
    /// While BlockIdle is 1 and the idle flag is set, this hands off to ShowBlockReadyShader, which
    /// works only in arena mode. In focus mode neither branch then changes the colors. Arena
    /// indicators are hidden in both cases.
    /// </summary>
    public void ReturnDefaultShaderState()
    {
        if(EnemyAnimator.GetFloat(BlockIdleId) == 1 && PlayingIdleAnimation)
        {
            ShowBlockReadyShader();
        }
        else
        {
            if (!DontUseShaderEffect)
            {
                EnemyRenderer.material.SetColor("_OutlineColor", DefaultOutlineShaderColor);
                EnemyRenderer.material.SetColor("_RimColor", DefaultRimShaderColor);
            }
            CurrentShaderType = ShaderTypes.DefaultShader;
        }
        DisableArenaIndicators();
    }
    #endregion

    #region Particle Effects

    public void ShowBlockParticle(BaseAttackMove AttackMove)
    {
        // Needs both block points. The impact faces opposite to the enemy's forward direction.
        if(HighBlockPoint && LowBlockPoint)
        {
            if (BaseAttackMove.isHighAttack(AttackMove))
            {
                FeedbackManager.Instance.ShowBlockImpact(HighBlockPoint.position, Quaternion.LookRotation(-EnemyTransform.forward));
            }
            else
            {
                FeedbackManager.Instance.ShowBlockImpact(LowBlockPoint.position, Quaternion.LookRotation(-EnemyTransform.forward));
            }
        }
    }

    public void ShowTakeHitParticle(BaseAttackMove AttackMove, Quaternion Rotation)
    {
		if (AttackMove)
		{
            // Effect types with no case below record the move but show no impact.
            LastTakeHitAttackMove = AttackMove;
            Transform AttackPoint = GetAttackHitPoint(AttackMove);

			if (AttackPoint)
			{
				switch (AttackMove.HitEffectType)
				{
					case BaseAttackMove.HitEffectTypes.LightEffect:
						FeedbackManager.Instance.ShowLightHitImpact(AttackPoint.position, Rotation);
						break;
					case BaseAttackMove.HitEffectTypes.HeavyEffect:
						FeedbackManager.Instance.ShowHeavyHitImpact(AttackPoint.position, Rotation);
						break;
					case BaseAttackMove.HitEffectTypes.Special:
						FeedbackManager.Instance.ShowSoftHitImpact(AttackPoint.position, Rotation);
						break;
					default:
						break;
				}
			}
		}
         
    }

    /// <summary>
    /// The healing effect appears at the move's target hit point.
    /// </summary>
    public void ShowSpellEffect(BaseAttackMove AttackMove)
    {
        if (AttackMove)
        {
            var AttackPoint = GetAttackHitPoint(AttackMove);
            if(AttackPoint)
            {
                FeedbackManager.Instance.ShowGanbataarHealingEffect(AttackPoint.position);
            }
        }
    }

    /// <summary>
    /// Created once at the head, then moved to the head and parented to it each time, so it follows
    /// the head while active. BodyPartPoint_Head must be assigned.
    /// </summary>
    public void ShowArenaLightAttackIndicator()
    {
        if(ArenaLightAttackIndicator == null)
        {
            ArenaLightAttackIndicator = FeedbackManager.Instance.CreateEnemyArenaLightAttackIndicator(BodyPartPoint_Head.position, Quaternion.identity);
        }

        if (ArenaLightAttackIndicator)
        {
            ArenaLightAttackIndicator.transform.position = BodyPartPoint_Head.position;
            ArenaLightAttackIndicator.transform.parent = BodyPartPoint_Head;
			ArenaLightAttackIndicator.SetActive(true);
        }
    }

    public void ShowArenaHeavyAttackIndicator()
    {
        if (ArenaHeavyAttackIndicator == null)
        {
            ArenaHeavyAttackIndicator = FeedbackManager.Instance.CreateEnemyArenaHeavyAttackIndicator(BodyPartPoint_Head.position, Quaternion.identity);
        }

        if (ArenaHeavyAttackIndicator)
        {
            ArenaHeavyAttackIndicator.transform.position = BodyPartPoint_Head.position;
            ArenaHeavyAttackIndicator.transform.parent = BodyPartPoint_Head;
			ArenaHeavyAttackIndicator.SetActive(true);
        }
    }

    /// <summary>
    /// A new indicator is created on every call and parented to the attacking limb. This class
    /// keeps no reference to it, so DisableArenaIndicators does not hide it.
    /// </summary>
    public void ShowFocusLightAttackIndicator(BaseAttackMove EnemyAttackMove)
    {
        Transform AttackTransform = GetBodyPartTransform(EnemyAttackMove);

        if (AttackTransform == null)
            return;

        GameObject NewIndicator = FeedbackManager.Instance.CreateEnemyFocusLightAttackIndicator(AttackTransform.position, Quaternion.identity);
        if (NewIndicator)
        {
            NewIndicator.transform.position = AttackTransform.position;
            NewIndicator.transform.parent = AttackTransform;
        }
    }

    public void ShowFocusHeavyAttackIndicator(BaseAttackMove EnemyAttackMove)
    {
        Transform AttackTransform = GetBodyPartTransform(EnemyAttackMove);

        if (AttackTransform == null)
            return;

        GameObject NewIndicator = FeedbackManager.Instance.CreateEnemyFocusHeavyAttackIndicator(AttackTransform.position, Quaternion.identity);
        if (NewIndicator)
        {
            NewIndicator.transform.position = AttackTransform.position;
            NewIndicator.transform.parent = AttackTransform;
        }
    }

    private void DisableArenaIndicators()
    {
        if (ArenaHeavyAttackIndicator)
        {
			ArenaHeavyAttackIndicator.SetActive(false);
		}

        if (ArenaLightAttackIndicator)
        {
			ArenaLightAttackIndicator.SetActive(false);
		}
    }

    /// <summary>
    /// Returns null for any body part other than the two hands and two feet. Every caller in this
    /// class checks for null.
    /// </summary>
    private Transform GetBodyPartTransform(BaseAttackMove EnemyAttackMove)
    {
        Transform ReturnTransform = null;
        switch (EnemyAttackMove.BodyPart)
        {
            case BaseAttackMove.AttackBodyPartTypes.LeftHand:
                ReturnTransform = LeftHandTrailPoint;
                break;
            case BaseAttackMove.AttackBodyPartTypes.RightHand:
                ReturnTransform = RightHandTrailPoint;
                break;
            case BaseAttackMove.AttackBodyPartTypes.LeftFoot:
                ReturnTransform = LeftFoodTrailPoint;
                break;
            case BaseAttackMove.AttackBodyPartTypes.RightFoot:
                ReturnTransform = RightFootTrailPoint;
                break;
        }
        return ReturnTransform;
    }

    public void ShowAttackMissedEffect(BaseAttackMove AttackMove)
    {
        Transform AttackTransform = GetBodyPartTransform(AttackMove);

        if (AttackTransform == null)
            return;

        FeedbackManager.Instance.ShowAttackMissedEffect(AttackTransform.position, AttackTransform.rotation);
    }

    /// <summary>
    /// Hides the current trail first, so a move without a limb transform leaves no trail showing.
    /// </summary>
    public void ShowTrailEffect(BaseAttackMove EnemyAttackMove)
    {
        DisableTrail();

        Transform AttackTransform = GetBodyPartTransform(EnemyAttackMove);

		if (AttackTransform)
		{
			if (TrailEffect == null)
			{
				TrailEffect = FeedbackManager.Instance.CreateEnemyTrailEffect(AttackTransform.position, Quaternion.identity);
			}

			if (TrailEffect)
			{
				TrailEffect.transform.position = AttackTransform.position;
				TrailEffect.transform.parent = AttackTransform;
				TrailEffect.SetActive(true);
			}
		}
    }

    // Used by Animations
    public void ShowTrail()
    {
        // When both controllers are enabled, the focus controller's current attack is used.
        BaseAttackMove ActiveAttackMove = null;
        if (FocusController && FocusController.enabled)
        {
            ActiveAttackMove = FocusController.CurrentAttack;
        }
        else if (CombatController && CombatController.enabled)
        {
            ActiveAttackMove = CombatController.CurrentAttack;
        }

        if (ActiveAttackMove)
        {
            ShowTrailEffect(ActiveAttackMove);
        }
    }

    /// <summary>
    /// Body parts other than hands and feet show no circle.
    /// </summary>
    public void ShowTapCircle(FocusAttackMove AttackMove, FocusUIElementMove UIElement)
    {
        switch (AttackMove.BodyPart)
        {
            case BaseAttackMove.AttackBodyPartTypes.LeftHand:
                Singleton<FocusInterfaceManager>.Instance.ShowTapCircle(LeftHandTrailPoint, UIElement.Duration);
                break;
            case BaseAttackMove.AttackBodyPartTypes.RightHand:
                Singleton<FocusInterfaceManager>.Instance.ShowTapCircle(RightHandTrailPoint, UIElement.Duration);
                break;
            case BaseAttackMove.AttackBodyPartTypes.LeftFoot:
                Singleton<FocusInterfaceManager>.Instance.ShowTapCircle(LeftFoodTrailPoint, UIElement.Duration);
                break;
            case BaseAttackMove.AttackBodyPartTypes.RightFoot:
                Singleton<FocusInterfaceManager>.Instance.ShowTapCircle(RightFootTrailPoint, UIElement.Duration);
                break;
        }
    }

    public void ShowSwipeArrow(FocusAttackMove AttackMove, FocusUIElementMove UIElement, bool isHard)
    {
        // Dodge arrows replace the random angle with 90 degrees for high attacks and 270 for the
        // rest. Other actions keep a random angle between the element's minimum and maximum.
        float ArrowAngle = Random.Range(UIElement.ArrowAngleMin, UIElement.ArrowAngleMax);

        if(UIElement.ActionType == FocusUIElementMove.ActionTypes.Dodge)
        {
            if (BaseAttackMove.isHighAttack(AttackMove))
            {
                ArrowAngle = 90f;
            }
            else
            {
                ArrowAngle = 270f;
            }
        }

        Singleton<FocusInterfaceManager>.Instance.ShowSwipeArrow(ArrowAngle, isHard, UIElement.Duration);
    }

    public void DisableTrail()
    {
        if (TrailEffect)
        {
            TrailEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Position types without a case return null.
    /// </summary>
    public Transform GetTakeHitBodyPosition(FocusTechniqueAttack.BodyPosotionTypes BodyPosotionTypes)
    {
        Transform BodyPosition = null;

        switch (BodyPosotionTypes)
        {
            case FocusTechniqueAttack.BodyPosotionTypes.Head:
                {
                    BodyPosition = BodyPartPoint_Head;
                }
                break;
            case FocusTechniqueAttack.BodyPosotionTypes.LeftElbow:
                {
                    BodyPosition = BodyPartPoint_LeftElbow;
                }
                break;
            case FocusTechniqueAttack.BodyPosotionTypes.LeftShoulder:
                {
                    BodyPosition = BodyPartPoint_LeftShoulder;
                }
                break;
            case FocusTechniqueAttack.BodyPosotionTypes.RightElbow:
                {
                    BodyPosition = BodyPartPoint_RightElbow;
                }
                break;
            case FocusTechniqueAttack.BodyPosotionTypes.RightShoulder:
                {
                    BodyPosition = BodyPartPoint_RightShoulder;
                }
                break;
            case FocusTechniqueAttack.BodyPosotionTypes.Chest:
                {
                    BodyPosition = BodyPartPoint_Chest;
                }
                break;
            default:
                break;
        }
        return BodyPosition;

    }

    public Transform GetAttackHitPoint(BaseAttackMove AttackMove)
    {
        // Starts from the left head point, so target positions without a case fall back to it.
        Transform EffectPoint = LeftHeadHitPoint;
        switch (AttackMove.TargetPosition)
        {
            case BaseAttackMove.TargetPositionTypes.HeadBottom:
                EffectPoint = BottomHeadHitPoint;
                break;
            case BaseAttackMove.TargetPositionTypes.HeadLeft:
                EffectPoint = LeftHeadHitPoint;
                break;
            case BaseAttackMove.TargetPositionTypes.HeadRight:
                EffectPoint = RightHeadHitPoint;
                break;
            case BaseAttackMove.TargetPositionTypes.LowLeft:
                EffectPoint = LeftLegHitPoint;
                break;
            case BaseAttackMove.TargetPositionTypes.LowRight:
                EffectPoint = RightLegHitPoint;
                break;
            case BaseAttackMove.TargetPositionTypes.Chest:
                EffectPoint = ChestHitPoint;
                break;
            case BaseAttackMove.TargetPositionTypes.LeftElbow:
                EffectPoint = BodyPartPoint_LeftElbow;
                break;
            case BaseAttackMove.TargetPositionTypes.RightElbow:
                EffectPoint = BodyPartPoint_RightElbow;
                break;
        }

        return EffectPoint;
    }
    #endregion

    #region Snap to target 
    /// <summary>
    /// Stops a running snap first, so two coroutines never move the enemy at the same time.
    /// </summary>
    public void SnapToTarget(Vector3 TargetPosition)
    {
        if (Snapper != null)
            StopCoroutine(Snapper);

        Snapper = SnapToTargetCoroutine(TargetPosition);
        StartCoroutine(Snapper);
    }

    /// <summary>
    /// EaseTime counts progress and is also the Lerp factor from the current position, so each step
    /// covers more of the remaining distance. At 60 fps it grows by 0.1 per frame and reaches 1
    /// after about ten frames, when Lerp lands on the target.
    /// </summary>
    private IEnumerator SnapToTargetCoroutine(Vector3 TargetPosition)
    {

        float EaseTime = 0f;
        float EaseRate = 6f;
        while (EaseTime < 1.0f)
        {
            EaseTime += Time.deltaTime * EaseRate;
            EnemyTransform.position = Vector3.Lerp(EnemyTransform.position, TargetPosition, EaseTime);
            // Resumes after the frame has been rendered.
            yield return new WaitForEndOfFrame();
        }

        Snapper = null;
    }
    #endregion


    #region UI Elements - Arena Mode

    public void HideArenaHealthBar()
    {
        if(ArenaEnemyHealthBar)
        {
            ArenaEnemyHealthBar.HideArenaHealthBar();
        }
    }

    /// <summary>
    /// Each non-null model variation needs a Renderer here, since GetComponent is used without a
    /// check. Arena and bottom indicators are hidden as well.
    /// </summary>
    public void DisableRenderers()
    {
        EnemyRenderer.enabled = false;
        if ((ModelVarations != null) && (ModelVarations.Length > 0))
        {
            for (int Index = 0; Index < ModelVarations.Length; ++Index)
            {
                if (ModelVarations[Index] != null)
                {
                    ModelVarations[Index].GetComponent<Renderer>().enabled = false;
                }
            }
        }

        if (BlobShadow)
        {
            BlobShadow.enabled = false;
        }

        DisableArenaIndicators();
        DisableBottomIndicator();
    }

    /// <summary>
    /// The bottom indicator comes back only when ShowBottomIndicator is set. Arena attack
    /// indicators are not re-shown.
    /// </summary>
    public void EnableRenderers()
    {
        EnemyRenderer.enabled = true;
        if ((ModelVarations != null) && (ModelVarations.Length > 0))
        {
            for (int Index = 0; Index < ModelVarations.Length; ++Index)
            {
                if (ModelVarations[Index] != null)
                {
                    ModelVarations[Index].GetComponent<Renderer>().enabled = true;
                }
            }
        }
        if (BlobShadow)
        {
            BlobShadow.enabled = true;
        }

        EnableBottomIndicator();
    }
    #endregion

    /// <summary>
    /// Ignored while dead, knocked down or flying, and whenever the Animator's AllowRotation float
    /// is below 1.
    /// </summary>
    public void SetRotation(Quaternion NewRotation)
    {
        if(!isDead() && !isKnockedDown() && !isFlying() && RotationAllowed() == true)
        {
            EnemyTransform.rotation = NewRotation;
        }
    }

    private bool RotationAllowed()
    {
        return EnemyAnimator.GetFloat(AllowRotationId) >= 1;
    }


    #region Cool Down Timer
    /// <summary>
    /// The indicator is created once at the world origin and then parented to this enemy at zero
    /// local offset. Its StayOnGround component, if present, targets the chest point.
    /// </summary>
    private void EnableBottomIndicator()
    {
        if (ShowBottomIndicator)
        {
            if(BottomIndicator == null)
            {
                BottomIndicator = FeedbackManager.Instance.CreateBottomIndicator(Vector3.zero);
            }

            if (BottomIndicator)
            {
                StayOnGround GroundComponent = BottomIndicator.GetComponent<StayOnGround>();
                if (GroundComponent)
                {
                    GroundComponent.TargetTransform = BodyPartPoint_Chest;
                }
                // Reparenting and the zero offset are applied only while the parent differs, so
                // later calls only re-activate it.
                if (BottomIndicator.transform.parent != EnemyTransform)
                {
                    BottomIndicator.transform.SetParent(EnemyTransform, false);
                    BottomIndicator.transform.localPosition = new Vector3(0f, 0f, 0f);
                }
                BottomIndicator.SetActive(true);
            }
        }
        else
        {
            DisableBottomIndicator();
        }
    }

    private void DisableBottomIndicator()
    {
        if (BottomIndicator)
        {
            BottomIndicator.SetActive(false);
        }
    }
    #endregion

    #region Ganbataar Spell Damage

    /// <summary>
    /// Damage is spread over frames as deltaTime × rate: 30 per second at 60 fps gives 0.5 per
    /// frame, applied as damage over time without resistance or multipliers.
    /// </summary>
    public void StartGanbataarSpellDamage(float DamagePerSec)
    {
        SpellDamagePerSecond = DamagePerSec;
        SpellDamageActive = true;
    }

    /// <summary>
    /// Leaves SpellDamagePerSecond as it is. The next StartGanbataarSpellDamage call replaces it.
    /// </summary>
    public void StopGanbataarSpellDamage()
    {
        SpellDamageActive = false;
    }

    private void UpdateGanbataarSpellDamage()
    {
        if (SpellDamagePerSecond > 0f && !isDead())
        {
            TakeDamage(Time.deltaTime * SpellDamagePerSecond, BaseAttackMove.TrailEffectTypes.None, true);
        }
    }

    #endregion

    #region Continuous Spawning Lag Management

    /// <summary>
    /// Starts cooldown timer on a continuous enemy after spawning
    /// </summary>
    /// <param name="cooldownTime">Time in seconds to prevent spawning</param>
    public void StartContinuousSpawnCooldown(float cooldownTime)
    {
        // Stores the end time. A cooldown of 2 started at Time.time 10 stores 12, and
        // IsInContinuousSpawnCooldown stays true until Time.time passes 12.
        continuousSpawnCooldownTimer = Time.time + cooldownTime;
    }

    /// <summary>
    /// Manually reset the cooldown (useful for testing)
    /// </summary>
    public void ResetContinuousSpawnCooldown()
    {
        // Zero never exceeds Time.time, so the check below reports no cooldown.
        continuousSpawnCooldownTimer = 0f;
    }

    /// <summary>
    /// Check if still in cooldown
    /// </summary>
    public bool IsInContinuousSpawnCooldown()
    {
        // Enemies that are not of type Continuous never report a cooldown.
        return Type == EnemyType.Continuous && continuousSpawnCooldownTimer > Time.time;
    }

    #endregion
}
