// Global events reside here and can be accessed from anywhere.
namespace Events
{
    /// <summary>
    /// Common base for all event payloads; with a protected constructor, only derived classes can
    /// be created.
    /// </summary>
    public abstract class Event
    {
        protected Event()
        { }
    }

    public class ArenaShuyanBlockResult : Event
    {
        public ArenaShuyanBlockResult()
        {
            // Successful starts false and reports success only once a sender sets it.
            Successful = false;
        }

        public bool Successful { get; set; }
    }

    public class ShuyanArenaActionEvent : Event
    {
        public enum ActionType
        {
            Light,
            Heavy,
            Block,
            Move,
            Greet,
			CombatRoll,
			GreetGrab,
			TappedOnTarget
        }

        public ShuyanArenaActionEvent()
        { }

        /// <summary>
        /// Which ActionType value this event carries.
        /// </summary>
        public ActionType ArenaAction { get; set; }
    }



	/// <summary>
	/// Has no explicit constructor, so its public fields start at their defaults. AttackType names
	/// the mode, while ArenaAttack and FocusAttack both exist side by side, and the class enforces
	/// no link between them.
	/// </summary>
	public class EnemyStartedAttack : Event
	{
		public enum EventAttackType
		{
			Arena,
			Focus
		}

        public EnemyBase Entity;
		public EventAttackType AttackType;
		public AttackTypes ArenaAttack;
		public FocusAttackTypes FocusAttack;
	}



	public class DebugEvent : Event
	{
	}

    public class ArenaShuyanAttackBlocked : Event
    {
        public ArenaShuyanAttackBlocked()
        { }
    }

    public class EnemyStunned : Event
    {
        /// <summary>
        /// Combat controller of the enemy that was stunned.
        /// </summary>
        public EnemyCombatController stunnedEnemy;
    }

    public class ShuyanBrokeBlock : Event
    {
        public ShuyanBrokeBlock()
        { }
    }

    public class ShuyanReceivedDamage : Event
    {
        public ShuyanReceivedDamage()
        { }

        /// <summary>
        /// Stays 0 until the sender sets it.
        /// </summary>
        public float Damage { get; set; }
    }

    public class ShuyanBlocked : Event
    {
        public ShuyanBlocked()
        { }

        public bool Perfect { get; set; }
    }

    public class SwitchedGameMode : Event
    {
        public SwitchedGameMode()
        { }

        /// <summary>
        /// Mode that was switched to.
        /// </summary>
        public GameManager.GameModes GameMode { get; set; }
    }
    public class GameControllerEvent : Event
    {
        public GameControllerEvent() { }

        public bool ConnectionState { get; set; }

    }

    public class ResolutionChangeEvent : Event
    {
        public ResolutionChangeEvent() { }
    }

    public class NoSelectedEvent : Event
    {
        public NoSelectedEvent() { }

        /// <summary>
        /// Null until set.
        /// </summary>
        public string MenuName { get; set; }
    }

    public class FocusModeStartedEvent : Event
    {
        public FocusModeStartedEvent()
        { }
    }

    public class PlayerFocusInput : Event
    {
        public enum FocusInput
        {
            BlockHigh,
            BlockLow,
			AttackHigh,
			AttackLow,
			GreetSuccessful,
			GreetCounterSuccessful,
			GreetFollowupSuccessful,
			GreetFailed,
        }

        public PlayerFocusInput()
        { }

        public FocusInput PlayerInput { get; set; }
    }

	public class FrenzyCompleteEvent : Event
	{
		public FrenzyCompleteEvent () {}
	}


    public class HardComboHitEvent : Event
    {
        public enum HitTypes
        {
            /// <summary>
            /// Explicit values 0 and 1 keep the numbers fixed if the members are reordered.
            /// </summary>
            AnyHit = 0,
            LastHit = 1
        };

        public HitTypes HitType;
    }

	public class ObjectiveWonEvent : Event
	{
		public ObjectiveWonEvent() {}
	}

	public class ObjectiveLostEvent : Event
	{
		public enum ObjectiveLost
		{
			DoNotDie,
			ProtectObjects
		}

		public ObjectiveLostEvent() {}

		public ObjectiveLost Objective {get; set;}

		/// <summary>
		/// A plain field alongside the Objective property; nothing in the class ties it to a
		/// particular ObjectiveLost value.
		/// </summary>
		public int ObjectIndex;
	}

	public class ResourceFullEvent : Event
	{
        public enum ResourceType
        {
            Focus,
            Frenzy
        }

		public ResourceFullEvent() {}

        /// <summary>
        /// Kind of resource that filled.
        /// </summary>
        public ResourceType CurrentResourceType;
	}


	public class ResourcePressedEvent : Event
	{
		public ResourcePressedEvent(){}
	}

	public class MagicPressedEvent : Event
	{
		public MagicPressedEvent(){}

		public Shuyan.ShuyanSpecialPowers CurrentMagicType;
	}

	public class ResourceExecuteEvent : Event
	{
		public ResourceExecuteEvent(){}
		
		/// <summary>
		/// Reuses ResourceFullEvent.ResourceType, so full and execute events share one set of
		/// resource kinds.
		/// </summary>
		public ResourceFullEvent.ResourceType CurrentResourceType;
	}


	public class TechniqueFinishedEvent : Event
	{
		/// <summary>
		/// Successful defaults to false until set.
		/// </summary>
		public TechniqueFinishedEvent () { Successful = false; }

		public bool Successful {get; set;}
	}

	public class FinishingMomentStartedEvent : Event
	{
		public FinishingMomentStartedEvent () { }
	}


	public class TriggerAreaEnteredEvent : Event
	{
		public TriggerAreaEnteredEvent() { }

		/// <summary>
		/// Plain int field, 0 until the sender sets it.
		/// </summary>
		public int TriggerNumber;
	}

    public class InteractableTriggeredEvent : Event
    {
        public InteractableTriggeredEvent() { }

        /// <summary>
        /// Both fields keep their defaults until the sender fills them.
        /// </summary>
        public Interactable.ActionTypes InteractableType;
        public int InteractableNumber;
    }


	public class NamedEvent : Event
	{
		public NamedEvent () { }

		/// <summary>
		/// Lower-case public field, null until set.
		/// </summary>
		public string name;
	}

	public class EnemyDeathTypeEvent : Event
	{
		public EnemyDeathTypeEvent () { }

		/// <summary>
		/// Default to 0 and false until the sender sets them.
		/// </summary>
		public int TriggerNumber;
		public bool SoftDeathType;
	}
}
