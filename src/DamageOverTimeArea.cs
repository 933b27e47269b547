/*
 * Small behaviours for hazards, doors and enemy visuals. A damage area cycles its trigger collider
 * between off and on periods and plays an intro sound and an inhale effect shortly before each on
 * period. While the area is on, every physics step that the player stays inside adds a Debuff to
 * the player; enemies are also affected when allowed. Debuff spreads a total damage over a number
 * of ticks and reports each tick's damage from Update until it marks itself removable. The other
 * classes hide an object when its enemy dies, set a door's starting animator state, open a door
 * while enemies stand in a trigger, and show an echo effect during certain enemy states.
 */
using System.Collections;
using UnityEngine;
public class DamageOverTimeArea : MonoBehaviour
{
    public Collider AreaCollider;
    public GameObject DisableObject;
    public ParticleSystem PoisonEffect;
    public Debuff.DebuffTypes Type;
    private AudioSource myAudioSource;
    public AudioClip IntroSound;
    public AudioClip OutroSound;

    [Header("Enable/Disable")]
    public float EnabledTimeDuration;
    public float DisabledTimeDuration;
    public bool GiveDamageToEnemy;

    /// <summary>
    /// Level time at which the collider next flips; it also anchors the intro window, which opens
    /// IntroTimeDuration seconds before each enable.
    /// </summary>
    float NextEnableDisableTime;
    internal int EnemyLayer;
    internal int PlayerLayer;

    [Header("Intro Properties")]
    public float IntroTimeDuration;
    public float InhaleEffectOffestTime;
    public ParticleSystem InhaleEffect;

    bool IntroStarted = false;
    bool InhaleStarted = false;

    [Header("Damage Properties")]
    public float Duration = 1.0f;
    /// <summary>
    /// Handed to Debuff, which turns these three values into a tick interval and a damage per tick.
    /// </summary>
    public float TickCount = 1.0f;
    public float TotalDamage = 1.0f;

    private void Awake()
    {
        EnemyLayer = LayerMask.NameToLayer("Enemies");
        PlayerLayer = LayerMask.NameToLayer("Player");
        myAudioSource = GetComponent<AudioSource>();

        // The area starts inactive, and only UpdateActivation turns the collider on, so with
        // EnabledTimeDuration at zero or below it stays off for good.
        AreaCollider.enabled = false;
        if (DisableObject)
        {
            DisableObject.SetActive(false);
        }

        if (PoisonEffect)
        {
            PoisonEffect.Stop(true);
            if (myAudioSource)
            {
                myAudioSource.Stop();
            }
        }
    }

    private void Start()
    {
        // The first on period begins after one full off period.
        NextEnableDisableTime = Time.timeSinceLevelLoad + DisabledTimeDuration;
    }

    private void Update()
    {
        if (EnabledTimeDuration > 0)
        {
            UpdateActivation();
        }
    }

    void UpdateActivation()
    {
        // The intro runs only while the area is off. Example: with 5 s off, a 2 s intro and a 0.5
        // s inhale offset, the sound plays on the first frame past 3 s and the inhale on a later
        // frame past 3.5 s. The two steps sit in an if/else, so they never fire in the same frame.
        if(IntroTimeDuration > 0 && !AreaCollider.enabled)
        {
            if (NextEnableDisableTime - IntroTimeDuration < Time.timeSinceLevelLoad)
            {
                if (!IntroStarted)
                {
                    IntroStarted = true;
                    if (IntroSound)
                    {
                        myAudioSource.PlayOneShot(IntroSound);
                    }
                }
                else if (!InhaleStarted && NextEnableDisableTime - IntroTimeDuration + InhaleEffectOffestTime < Time.timeSinceLevelLoad)
                {
                    InhaleStarted = true;
                    if (InhaleEffect)
                    {
                        InhaleEffect.Play();
                    }
                }
            }
        }

        // On each flip the intro flags are cleared for the next cycle, and the next flip is
        // scheduled from the duration of the state just entered.
        if (NextEnableDisableTime < Time.timeSinceLevelLoad)
        {
            IntroStarted = false;
            InhaleStarted = false;

            AreaCollider.enabled = !AreaCollider.enabled;

            if(AreaCollider.enabled)
            {
                NextEnableDisableTime = Time.timeSinceLevelLoad + EnabledTimeDuration;
            }
            else
            {
                NextEnableDisableTime = Time.timeSinceLevelLoad + DisabledTimeDuration;
            }

            if (PoisonEffect)
            {
                TooglePoison(AreaCollider.enabled);
            }

            if(DisableObject)
            {
                DisableObject.SetActive(AreaCollider.enabled);
            }
        }
    }

    void TooglePoison(bool Enable)
    {
        if (PoisonEffect)
        {
            if (Enable)
            {
                PoisonEffect.Play(true);
                if (myAudioSource)
                {
                    // Turning on starts the source's assigned clip; turning off stops it and then
                    // plays the outro as a one-shot.
                    myAudioSource.PlayDelayed(0);
                }
            }
            else
            {
                PoisonEffect.Stop(true);
                if (myAudioSource)
                {
                    myAudioSource.Stop();
                    myAudioSource.PlayOneShot(OutroSound);
                }
            }
        }
    }

    public void OnTriggerStay(Collider other)
    {
        // No debuffs are added in Focus mode. Otherwise a debuff is requested on every physics
        // step the collider stays inside, so how repeats combine is decided by AddDebuff.
        if (GameManager.Instance.GameMode == GameManager.GameModes.Focus)
            return;
        GameObject collider = other.gameObject;
        if (collider.layer == PlayerLayer)
        {
            GameManager.Instance.Shuyan.AddDebuff(Type, Duration, TickCount, TotalDamage);
        }
        else if (GiveDamageToEnemy && collider.layer == EnemyLayer)
        {
            EnemyBase myEnemy = collider.GetComponent<EnemyBase>();
            if (myEnemy)
            {
                myEnemy.AddDebuff(Type, Duration, TickCount, TotalDamage);
            }

        }
    }

}
/// <summary>
/// Spreads the total damage over TickCount ticks spaced Duration / TickCount seconds apart.
/// Example: a duration of 3, a tick count of 3 and a total of 30 give a 10-damage tick every
/// second.
/// </summary>
public class Debuff
{
    public enum DebuffTypes { StatuePoision, DaggerPoision , EnergyStrikeDot, SpikeDamage};
    public DebuffTypes DebuffType;
    
    public float TickCount;

    float NextDebuffApplyTime;
    float TickRate;
    float TickDamage;

    internal bool ReadyToRemove;
    internal bool DebuffIndicatorCreated;

    public Debuff(DebuffTypes Type, float DebuffDuration, float DebuffTickCount, float DebuffTotalDamage)
    {
        ReadyToRemove = false;
        DebuffType = Type;
        // TickCount is a float, and a tick is paid while it is above zero, so 2.5 pays three ticks
        // (at 2.5, 1.5 and 0.5).
        TickCount = DebuffTickCount;
        TickRate = DebuffDuration / DebuffTickCount;
        TickDamage = DebuffTotalDamage / DebuffTickCount;
        // The first tick is due at creation, but the check in Update is strict, so it comes on a
        // later frame once level time has moved on.
        NextDebuffApplyTime = Time.timeSinceLevelLoad;
    }

    public void ResetDebuff(float DebuffTickCount)
    {
        // Re-applying refreshes the remaining ticks, except for spike damage, whose count is left
        // to run out.
        if(DebuffType != DebuffTypes.SpikeDamage)
            TickCount = DebuffTickCount;
    }

    /// <summary>
    /// Returns the damage due on this call, or 0. After the last tick, the next due call sets
    /// ReadyToRemove instead; with a tick count of 0, that happens on the first due call and no
    /// damage is dealt.
    /// </summary>
    public float Update()
    {
        float DamageToHandle = 0;
        if (NextDebuffApplyTime < Time.timeSinceLevelLoad)
        {
            if(TickCount > 0)
            {
                NextDebuffApplyTime = Time.timeSinceLevelLoad + TickRate;
                TickCount -= 1;
                DamageToHandle = TickDamage;
            }
            else
            {
                ReadyToRemove = true;
            }
        }
        return DamageToHandle;
    }

}
/// <summary>
/// Polls the parent enemy each frame and hides this object once the enemy is dead; a hidden object
/// gets no more Update calls, so it stays hidden.
/// </summary>
public class DisableObjectWhenDie : MonoBehaviour {
    EnemyBase Enemy;

    private void Awake()
    {
        Enemy = GetComponentInParent<EnemyBase>();
    }

    void Update () {
        if (Enemy == null) return;
        if (Enemy.isDead())
        {
            gameObject.SetActive(false);
        }
    }

}
public class DoorStatus : MonoBehaviour {

    private int ActiveId = Animator.StringToHash("Active");
    public Animator DoorAnimator;
    public DoorStates DoorState;
    public bool PlayOnStart;
    private SFXAudioSource SoundSource;
    public enum DoorStates { Close, Open };

    /// <summary>
    /// Unless PlayOnStart is set, the child sound source stays off for 4 seconds after Start; the
    /// animator's Active bool then mirrors DoorState.
    /// </summary>
    void Start()
    {
        SoundSource = GetComponentInChildren<SFXAudioSource>();
        if(SoundSource)
        {
            if(PlayOnStart)
            {
                SoundSource.enabled = true;
            }
            else
            {
                StartCoroutine(ActivateSoundAfterWait());
            }
        }

        if (DoorState == DoorStates.Open)
        {
            DoorAnimator.SetBool(ActiveId, true);
        }
        else
        {
            DoorAnimator.SetBool(ActiveId, false);
        }
    }

    IEnumerator ActivateSoundAfterWait()
    {
        yield return new WaitForSeconds(4f);
        SoundSource.enabled = true;
    }
}
/// <summary>
/// Counts enemies inside the trigger, so the open sound plays only for the first to enter and the
/// close sound only when the last one leaves.
/// </summary>
public class EnemyDoorTrigger : MonoBehaviour {

    private int ActiveId = Animator.StringToHash("Active");

    int EnemyLayer;
    AudioSource myAudioSource;

    public Animator TargetAnimator;

    public AudioClip OpenSound;
    public AudioClip CloseSound;

    private int EnemyCount;

    private void Awake()
    {
        EnemyLayer = LayerMask.NameToLayer("Enemies");
        myAudioSource = GetComponent<AudioSource>();
    }

    public void OnTriggerEnter(Collider other)
    {
        GameObject collider = other.gameObject;
        if (collider.layer == EnemyLayer)
        {
            if (myAudioSource && OpenSound && EnemyCount == 0)
            {
                myAudioSource.PlayOneShot(OpenSound);
            }
            EnemyCount++;
        }
    }

    public void OnTriggerStay(Collider other)
    {
        // Any collider staying inside, on any layer, sets Active to true each physics step, so an
        // enemy leaving sets it false only until the next stay callback from something still
        // inside.
        TargetAnimator.SetBool(ActiveId, true);
    }

    public void OnTriggerExit(Collider other)
    {
        GameObject collider = other.gameObject;
        if (collider.layer == EnemyLayer)
        {
            TargetAnimator.SetBool(ActiveId, false);
            EnemyCount--;

            if (myAudioSource && CloseSound && EnemyCount == 0)
            {
                myAudioSource.PlayOneShot(CloseSound);
            }
        }
    }
}
/// <summary>
/// Shows the echo effect while the parent enemy attacks, is knocked down or takes damage, and keeps
/// it on for at least 0.7 seconds after it appears; in other states it is hidden once that time has
/// passed.
/// </summary>
public class EnemyEcho : MonoBehaviour
{
    public GameObject EchoEffect;
    EnemyBase Enemy;
    EnemyBase.EnemyState CurrentState;
    EnemyBase.EnemyState PreviousState;

    public void Awake()
    {
        Enemy = GetComponentInParent<EnemyBase>();
    }

    float DisableTime;
    
    void Update()
    {
        if (Enemy == null || EchoEffect == null) return;

        CurrentState = Enemy.GetState();
        if (CurrentState == EnemyBase.EnemyState.Attacking || CurrentState == EnemyBase.EnemyState.Knockeddown || CurrentState == EnemyBase.EnemyState.TakingDamage)
        {
            if (!EchoEffect.activeSelf)
            {
                EchoEffect.SetActive(true);
                // The time is stamped only when the effect turns on, not each frame the state
                // lasts, so a long attack keeps the effect on throughout and it hides on the first
                // frame after the state ends.
                DisableTime = Time.timeSinceLevelLoad + 0.7f;
            }
        }
        else if (EchoEffect.activeSelf && DisableTime < Time.timeSinceLevelLoad)
        {
            EchoEffect.SetActive(false);
        }

        PreviousState = CurrentState;
    }
}
