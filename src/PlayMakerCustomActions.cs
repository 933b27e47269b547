/*
 * PlayMaker state actions for the game's scripted sequences. Most of them subscribe a handler for
 * one event type on the EventManager singleton in OnEnter and remove it in OnExit. Their handlers
 * filter or count the incoming events. Once a handler's condition is met, it sends a configured
 * FsmEvent to the owning FSM and calls Finish. Actions that count events reset their counters in
 * OnEnter, so each visit to the state starts from zero. The last two actions listen for nothing:
 * they raise a level in the scene's upgrade system at most once and finish right away.
 */
using Events;
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

	/// <summary>
	/// Counts focus inputs by kind and fires once every count reaches its own threshold. For
	/// example, with Block=2, AttackHigh=1 and the rest 0, the inputs BlockLow, BlockHigh,
	/// AttackHigh send the event on the third input.
	/// </summary>
	[ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnFocusAttack : FsmStateAction
	{

		/// <summary>
		/// Sent once every counter has reached its threshold; the action then finishes.
		/// </summary>
		[RequiredField]
		[Tooltip("The Event that will be triggered Focus Attacks complete")]
		public FsmEvent EventToTrigger;

		[Tooltip("The amount of \"Blocks\" that needs to be performed before event is triggered")]
		public int Block;

		[Tooltip("The amount of \"High Attacks\" that needs to be performed before event is triggered")]
		public int AttackHigh;

		[Tooltip("The amount of \"Low Attacks\" that needs to be performed before event is triggered")]
		public int AttackLow;

		[Tooltip("The amount of \"Greet\" that needs to be performed before event is triggered")]
		public int GreetSuccess;

		[Tooltip("The amount of \"Greet Counter\" that needs to be performed before event is triggered")]
		public int GreetCounterSuccessful;

		[Tooltip("The amount of \"Greets FollowUp\" that needs to be performed before event is triggered")]
		public int GreetFollowupSuccessful;

		[Tooltip("The amount of \"Greets Failed\" that needs to be failed before event is triggered")]
		public int GreetFailed;

        /// <summary>
        /// Running totals for the current visit to the state, each compared with the public
        /// threshold of the same name in CheckAttacksComplete.
        /// </summary>
        private int numBlock;
        private int numAttackHigh;
        private int numAttackLow;
        private int numGreetSuccess;
        private int numGreetCounterSuccessful;
        private int numGreetFollowupSuccessful;
        private int numGreetFailed;

        /// <summary>
        /// Resets every counter on each entry, so inputs from an earlier visit to this state never
        /// count toward the thresholds.
        /// </summary>
        public override void OnEnter()
		{
			// Without an EventManager no listener is added, so no input is counted and this action
			// never sends its event.
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<PlayerFocusInput>(OnPlayerFocusInput);
			}

            numBlock = 0;
            numAttackHigh = 0;
            numAttackLow = 0;
            numGreetSuccess = 0;
            numGreetCounterSuccessful = 0; 
            numGreetFollowupSuccessful = 0;
            numGreetFailed = 0; 
        }

		/// <summary>
		/// Removing the listener stops the handler from counting and sending events after the FSM
		/// has left this state.
		/// </summary>
		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<PlayerFocusInput>(OnPlayerFocusInput);
			}
		}

		/// <summary>
		/// Runs once per PlayerFocusInput event while the state is active: it bumps one counter,
		/// then re-tests all thresholds.
		/// </summary>
		private void OnPlayerFocusInput(PlayerFocusInput playerFocusInput)
		{
            switch (playerFocusInput.PlayerInput)
            {
                case PlayerFocusInput.FocusInput.AttackHigh:
                    numAttackHigh++;
                    break;
                case PlayerFocusInput.FocusInput.AttackLow:
                    numAttackLow++;
                    break;
                // High and low blocks both count toward the single Block threshold.
                case PlayerFocusInput.FocusInput.BlockHigh:
                case PlayerFocusInput.FocusInput.BlockLow:
                    numBlock++;
                    break;
                case PlayerFocusInput.FocusInput.GreetSuccessful:
                    numGreetSuccess++;
                    break;
                case PlayerFocusInput.FocusInput.GreetCounterSuccessful:
                    numGreetCounterSuccessful++;
                    break;
                case PlayerFocusInput.FocusInput.GreetFollowupSuccessful:
                    numGreetFollowupSuccessful++;
                    break;
                case PlayerFocusInput.FocusInput.GreetFailed:
                    numGreetFailed++;
                    break;
                // An unsupported input is logged and counted nowhere, but completion is still
                // tested below.
                default:
                    Debug.LogErrorFormat("Unsupported FocusInput Type {0}", playerFocusInput.PlayerInput);
                    break;
            }

            // Completion is only tested when an input arrives, so even all-zero thresholds wait
            // for the first focus input before firing.
            if (CheckAttacksComplete())
            {
                Fsm.Event(EventToTrigger);
                Finish();
            }
            
        }

        /// <summary>
        /// Returns false at the first counter still below its threshold and true only when every
        /// counter has reached its own. A threshold of zero or less is met from the start.
        /// </summary>
        bool CheckAttacksComplete()
        {

            if (numBlock < Block)
            {
                return false;
            }

            if (numAttackHigh < AttackHigh)
            {
                return false;
            }

            if (numAttackLow < AttackLow)
            {
                return false;
            }
            
            if (numGreetSuccess < GreetSuccess)
            {
                return false;
            }

            if (numGreetCounterSuccessful < GreetCounterSuccessful)
            {
                return false;
            }

            if (numGreetFollowupSuccessful < GreetFollowupSuccessful)
            {
                return false;
            }

            if (numGreetFailed < GreetFailed)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Waits for the game to switch into Arena mode, then sends EventToTrigger and finishes.
    /// Switches to any other mode are ignored.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnFocusModeEnd : FsmStateAction
	{
		public FsmEvent EventToTrigger;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<SwitchedGameMode>(OnSwitchedGameMode);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<SwitchedGameMode>(OnSwitchedGameMode);
			}
		}
		public void OnSwitchedGameMode(SwitchedGameMode switchedGameMode)
		{
			// Only a switch to Arena completes this action.
			if (switchedGameMode.GameMode == GameManager.GameModes.Arena)
			{
				if (EventManager.Instance != null)
				{
					// The listener is removed here before the event is sent, and OnExit removes it
					// again when the state is left.
					EventManager.Instance.RemoveListener<SwitchedGameMode>(OnSwitchedGameMode);
				}

				Fsm.Event(EventToTrigger);
				Finish();
			}
		}

		
	}

    /// <summary>
    /// Fires on the first FrenzyCompleteEvent of any kind. No fields of the event are read.
    /// </summary>
    [ActionCategoryAttribute("Shuyan Custom Actions")]
    public class TriggerEventOnFrenzyEnd : FsmStateAction
    {
        public FsmEvent EventToTrigger;

        public override void OnEnter()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.AddListener<FrenzyCompleteEvent>(OnFrenzyCompleteEvent);
            }
        }

        public override void OnExit()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.RemoveListener<FrenzyCompleteEvent>(OnFrenzyCompleteEvent);
            }
        }

        /// <summary>
        /// Unsubscribes, sends the event and finishes, so at most one FrenzyCompleteEvent is
        /// handled per entry.
        /// </summary>
        void OnFrenzyCompleteEvent(FrenzyCompleteEvent frenzyCompleteEvent)
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.RemoveListener<FrenzyCompleteEvent>(OnFrenzyCompleteEvent);
            }

            Fsm.Event(EventToTrigger);
            Finish();
        }
    }

    /// <summary>
    /// Fires on a hard combo hit. The HitType setting decides which hits qualify.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class TriggerEventOnHardComboHit : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The Event that will be triggered after one hit in a hard combo")]
        public FsmEvent EventToTrigger;

        /// <summary>
        /// Only when this is LastHit does the filter below apply; any other value accepts every hit
        /// regardless of its type.
        /// </summary>
        public HardComboHitEvent.HitTypes HitType;

        public override void OnEnter()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.AddListener<HardComboHitEvent>(HardComboHitListener);
            }
        }

        public override void OnExit()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.RemoveListener<HardComboHitEvent>(HardComboHitListener);
            }
        }

        void HardComboHitListener(HardComboHitEvent hardComboHitEvent)
        {
            // With LastHit selected, hits that are not the last one are ignored and the action
            // keeps waiting.
            if (HitType == HardComboHitEvent.HitTypes.LastHit && hardComboHitEvent.HitType != HardComboHitEvent.HitTypes.LastHit)
            {
                return;
            }
            Fsm.Event(EventToTrigger);
            Finish();
        }
    }

    /// <summary>
    /// Fires when an InteractableTriggeredEvent carries a matching InteractableNumber. Only the
    /// number is compared, not the interactable's type.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnInteractableButtonPressed : FsmStateAction
	{
		public FsmEvent eventToTrigger;

		[Tooltip("Which button/switch the player should press to send the event")]
		public int switchNumber;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<InteractableTriggeredEvent>(OnInteractableTriggeredEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<InteractableTriggeredEvent>(OnInteractableTriggeredEvent);
			}
		}

		void OnInteractableTriggeredEvent(InteractableTriggeredEvent buttonPressedEvent)
		{
			if (buttonPressedEvent.InteractableNumber == switchNumber)
			{
				// With no event assigned the action still finishes on a matching switch, so the
				// state can complete without sending anything.
				if (eventToTrigger != null)
				{
					Fsm.Event(eventToTrigger);
				}
				
				Finish();
			}
		}
	}

	/// <summary>
	/// Like the button action, but an InteractableTriggeredEvent must match both the number and the
	/// action type here.
	/// </summary>
	[ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnInteractableItem : FsmStateAction
	{
		public FsmEvent eventToTrigger;

		[Tooltip("Which interactable the player should interact to send the event")]
		public Interactable.ActionTypes interactableType;
		/// <summary>
		/// Compared together with interactableType; both must equal the incoming event's values.
		/// </summary>
		public int interactableNumber;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<InteractableTriggeredEvent>(OnInteractableTriggeredEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<InteractableTriggeredEvent>(OnInteractableTriggeredEvent);
			}
		}

		void OnInteractableTriggeredEvent(InteractableTriggeredEvent interactableItemEvent)
		{
			// An event with the right number but a different type, or the reverse, is ignored.
			if ((interactableItemEvent.InteractableNumber == interactableNumber)
				&& interactableItemEvent.InteractableType == interactableType)
            {
				if (eventToTrigger != null)
				{
					Fsm.Event(eventToTrigger);
				}
				
				Finish();
			}
		}
	}

	/// <summary>
	/// Uses the same event type and the same number-only test as
	/// TriggerEventOnInteractableButtonPressed, so the two behave alike for the same number.
	/// </summary>
	[ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnInteractablePickUpDropOff : FsmStateAction
	{
		public FsmEvent eventToTrigger;

		[Tooltip("Which interactable (pick up/drop off) the player should interact to send the event")]
		public int interactableNumber;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<InteractableTriggeredEvent>(OnInteractableTriggeredEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<InteractableTriggeredEvent>(OnInteractableTriggeredEvent);
			}
		}

		void OnInteractableTriggeredEvent(InteractableTriggeredEvent pickUpDropOffEvent)
		{
			if (pickUpDropOffEvent.InteractableNumber == interactableNumber)
			{
				if (eventToTrigger != null)
				{
					Fsm.Event(eventToTrigger);
				}
				
				Finish();
			}
		}
	}

	/// <summary>
	/// Fires only when a MagicPressedEvent reports the configured magic type. Presses of other
	/// types are ignored and the action keeps waiting.
	/// </summary>
	[ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnMagicPressed : FsmStateAction
	{
		[RequiredField]
		public FsmEvent eventToTrigger;

		public Shuyan.ShuyanSpecialPowers CurrentMagicType;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<MagicPressedEvent>(OnMagicPressedEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<MagicPressedEvent>(OnMagicPressedEvent);
			}
		}

		void OnMagicPressedEvent(MagicPressedEvent magicPressedEvent)
		{
			if (magicPressedEvent.CurrentMagicType != CurrentMagicType)
			{
                return;
            }

            // Unsubscribes before sending, so a second matching press cannot send the event again
            // during this visit.
            if (EventManager.Instance != null)
            {
                EventManager.Instance.RemoveListener<MagicPressedEvent>(OnMagicPressedEvent);
            }
            Fsm.Event(eventToTrigger);

            Finish();
        }
	}

    /// <summary>
    /// Routes a lost objective to one of three events by its kind and, for protected objects, by
    /// its index.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class TriggerEventOnObjectiveLost : FsmStateAction
    {

        [Tooltip("The Event that will be triggered after an Objective is Lost")]
        public FsmEvent DoNotDieEvent;

        [Tooltip("The Event that will be triggered after an Objective is Lost")]
        public FsmEvent ProtectObject1Event;

        [Tooltip("The Event that will be triggered after an Objective is Lost")]
        public FsmEvent ProtectObject2Event;

        public override void OnEnter()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.AddListener<ObjectiveLostEvent>(ObjectiveLostEventListener);
            }
        }

        public override void OnExit()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.RemoveListener<ObjectiveLostEvent>(ObjectiveLostEventListener);
            }
        }

        /// <summary>
        /// Finishes on the first ObjectiveLostEvent, even when it is null or has an objective kind
        /// not handled below; in those cases no event is sent.
        /// </summary>
        void ObjectiveLostEventListener(ObjectiveLostEvent objectiveLostEvent)
        {
            if (objectiveLostEvent != null)
            {
                switch(objectiveLostEvent.Objective)
                {
                    case ObjectiveLostEvent.ObjectiveLost.DoNotDie:
                        Fsm.Event(DoNotDieEvent);
                        break;
                    case ObjectiveLostEvent.ObjectiveLost.ProtectObjects:
                        // Only index 0 maps to the first protected object. Every other index, for
                        // example 1 or 5, goes to ProtectObject2Event.
                        if (objectiveLostEvent.ObjectIndex == 0)
                        {
                            Fsm.Event(ProtectObject1Event);
                        }
                        else
                        {
                            Fsm.Event(ProtectObject2Event);
                        }
                        break;
                }
            }

            Finish();
        }
    }

    /// <summary>
    /// Fires on the first ObjectiveWonEvent without reading its contents.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class TriggerEventOnObjectiveWon : FsmStateAction
    {

        [RequiredField]
        [Tooltip("The Event that will be triggered after a Win Objective is completed")]
        public FsmEvent EventToTrigger;

        public override void OnEnter()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.AddListener<ObjectiveWonEvent>(ObjectiveWonEventListener);
            }
        }

        public override void OnExit()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.RemoveListener<ObjectiveWonEvent>(ObjectiveWonEventListener);
            }
        }

        void ObjectiveWonEventListener(ObjectiveWonEvent objectiveWonEvent)
        {
            Fsm.Event(EventToTrigger);
            Finish();
        }

    }

	/// <summary>
	/// Sends one of two events depending on which resource was executed, then unsubscribes and
	/// finishes.
	/// </summary>
	[ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnResourceExecute : FsmStateAction
	{
		public FsmEvent focusExecuteEvent;
		public FsmEvent frenzyExecuteEvent;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<ResourceExecuteEvent>(OnResourceExecuteEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<ResourceExecuteEvent>(OnResourceExecuteEvent);
			}
		}

		/// <summary>
		/// A null event sends nothing, but the listener is still removed and the action still
		/// finishes.
		/// </summary>
		void OnResourceExecuteEvent(ResourceExecuteEvent resourceFullEvent)
		{
			if (resourceFullEvent != null)
			{
				// The test uses ResourceFullEvent's ResourceType enum. Any value other than Focus
				// falls to the frenzy branch.
				if (resourceFullEvent.CurrentResourceType == ResourceFullEvent.ResourceType.Focus)
				{
					Fsm.Event(focusExecuteEvent);
				}
				else
				{
					Fsm.Event(frenzyExecuteEvent);
				}
			}

			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<ResourceExecuteEvent>(OnResourceExecuteEvent);
			}

			Finish();
		}
	}

	/// <summary>
	/// Same routing as TriggerEventOnResourceExecute, but it waits for a ResourceFullEvent instead.
	/// </summary>
	[ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnResourceFull : FsmStateAction
	{
		public FsmEvent focusFullEvent;
		public FsmEvent frenzyFullEvent;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<ResourceFullEvent>(OnResourceFullEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<ResourceFullEvent>(OnResourceFullEvent);
			}
		}

		void OnResourceFullEvent(ResourceFullEvent resourceFullEvent)
		{
			if (resourceFullEvent != null)
			{
				// Focus goes to focusFullEvent; every other resource type goes to frenzyFullEvent.
				if (resourceFullEvent.CurrentResourceType == ResourceFullEvent.ResourceType.Focus)
				{
					Fsm.Event(focusFullEvent);
				}
				else
				{
					Fsm.Event(frenzyFullEvent);
				}
			}

			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<ResourceFullEvent>(OnResourceFullEvent);
			}

			Finish();
		}
	}

    /// <summary>
    /// Fires on the first ResourcePressedEvent without reading it.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnResourcePressed : FsmStateAction
	{
		[RequiredField]
		public FsmEvent eventToTrigger;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<ResourcePressedEvent>(OnResourcePressedEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<ResourcePressedEvent>(OnResourcePressedEvent);
			}
		}

		/// <summary>
		/// Unsubscribes first, so only one press is handled per entry.
		/// </summary>
		void OnResourcePressedEvent(ResourcePressedEvent resourcePressedEvent)
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<ResourcePressedEvent>(OnResourcePressedEvent);
			}
			Fsm.Event(eventToTrigger);

			Finish();
		}
	}

	/// <summary>
	/// Counts successful blocks from one of two event sources, picked by BlockType, and fires when
	/// the count reaches SuccessfulBlocks.
	/// </summary>
	[ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnSuccessfulBlock : FsmStateAction
	{
		/// <summary>
		/// Selects which event type is listened for: arena block results or focus blocks.
		/// </summary>
		public enum eBlockType
		{
			ARENA,
			FOCUS
		};

		/// <summary>
		/// Read in both OnEnter and OnExit to choose the listener, so it must not change while the
		/// state is active or OnExit will remove the wrong one.
		/// </summary>
		public eBlockType BlockType = eBlockType.ARENA;

		[RequiredField]
		[Tooltip("The Event that will be triggered when block is successful")]
		public FsmEvent EventToTrigger;

		[Tooltip("Number of successful blocks required")]
		public int SuccessfulBlocks;

		/// <summary>
		/// Only read by the focus handler; arena results ignore it.
		/// </summary>
		[Tooltip("Is a perfect block required (focus only)")]
		public bool Perfect = false;

		/// <summary>
		/// Reset in OnEnter; shared by both handlers, though only one is subscribed at a time.
		/// </summary>
		int numSuccessfulBlocks = 0;

		public override void OnEnter()
		{
			numSuccessfulBlocks = 0;
			if (EventManager.Instance != null)
			{
				if (BlockType == eBlockType.ARENA)
				{
					EventManager.Instance.AddListener<ArenaShuyanBlockResult>(OnArenaShuyanBlockResult);
				}
				else
				{
					EventManager.Instance.AddListener<ShuyanBlocked>(OnFocusBlockResult);
				}
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				if (BlockType == eBlockType.ARENA)
				{
					EventManager.Instance.RemoveListener<ArenaShuyanBlockResult>(OnArenaShuyanBlockResult);
				}
				else
				{
					EventManager.Instance.RemoveListener<ShuyanBlocked>(OnFocusBlockResult);
				}
			}
		}

		/// <summary>
		/// Failed arena blocks are neither counted nor tested, so with SuccessfulBlocks=0 the
		/// action still needs one success to fire.
		/// </summary>
		void OnArenaShuyanBlockResult(ArenaShuyanBlockResult blockResult)
		{
			if (blockResult.Successful)
            {
                numSuccessfulBlocks++;
                // For example, SuccessfulBlocks=3 fires on the third successful result during this
                // visit.
                if (numSuccessfulBlocks >= SuccessfulBlocks)
                {
                    Fsm.Event(EventToTrigger); 
                    Finish();
                }
            }
		}

        /// <summary>
        /// Every focus block counts unless Perfect is set, in which case only perfect ones do.
        /// </summary>
        void OnFocusBlockResult(ShuyanBlocked blockResult)
        {
            if (!Perfect || blockResult.Perfect)
            {
                numSuccessfulBlocks++;
            }
            // Tested on every block, counted or not. With Perfect=true and SuccessfulBlocks=2, the
            // inputs perfect, imperfect, perfect fire on the third block.
            if (numSuccessfulBlocks >= SuccessfulBlocks)
            {
                Fsm.Event(EventToTrigger);
                Finish();
            }
        }
    }

    /// <summary>
    /// Sends a success or failure event based on the first TechniqueFinishedEvent, then finishes.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class TriggerEventOnTechniqueFinished : FsmStateAction
    {

        [RequiredField]
        [Tooltip("The Event that will be triggered after Technique success")]
        public FsmEvent techniqueSuccessEvent;

        [RequiredField]
        [Tooltip("The Event that will be triggered after Technique failed")]
        public FsmEvent techniqueFailedEvent;

        public override void OnEnter()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.AddListener<TechniqueFinishedEvent>(OnTechniqueFinishedEvent);
            }
        }

        public override void OnExit()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.RemoveListener<TechniqueFinishedEvent>(OnTechniqueFinishedEvent);
            }
        }

        /// <summary>
        /// Exactly one of the two events is sent per finished technique, chosen by its Successful
        /// flag.
        /// </summary>
        void OnTechniqueFinishedEvent(TechniqueFinishedEvent techniqueFinishedEvent)
        {
            if (techniqueFinishedEvent.Successful)
            {
                Fsm.Event(techniqueSuccessEvent);
            }
            else
            {
                Fsm.Event(techniqueFailedEvent);
            }
            Finish();
        }

    }

    /// <summary>
    /// Fires when the entered trigger area's number matches triggerNumber. Other areas are ignored.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventOnTriggerAreaEntered : FsmStateAction
	{
		public FsmEvent eventToTrigger;

		[Tooltip("Which trigger the player/enemy should enter to send the event")]
		public int triggerNumber;

		public override void OnEnter()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<TriggerAreaEnteredEvent>(OnTriggerAreaEnteredEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<TriggerAreaEnteredEvent>(OnTriggerAreaEnteredEvent);
			}
		}

		void OnTriggerAreaEnteredEvent(TriggerAreaEnteredEvent triggerAreaEnteredEvent)
		{
			// A null eventToTrigger still lets the action finish on a matching area.
			if (triggerAreaEnteredEvent.TriggerNumber == triggerNumber)
			{
				if (eventToTrigger != null)
				{
					Fsm.Event(eventToTrigger);
				}
				
				Finish();
			}
		}
	}

	/// <summary>
	/// Counts damage events against Shuyan and fires once numOfHits is reached.
	/// </summary>
	[ActionCategory("Shuyan Custom Actions")]
	public class TriggerEventWhenShuyanReceivedDamage : FsmStateAction
	{

		public FsmEvent eventToTrigger;

		[Tooltip("Number of times shuyan should get hit to trigger the event")]
		public int numOfHits = 1;
		/// <summary>
		/// Like the block counters, this one is reset in OnEnter, so hits from earlier
		/// visits to this state do not count toward the total.
		/// </summary>
		private int hits;

		public override void OnEnter()
		{
			hits = 0;
			if (EventManager.Instance != null)
			{
				EventManager.Instance.AddListener<ShuyanReceivedDamage>(OnShuyanReceivedDamageEvent);
			}
		}

		public override void OnExit()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.RemoveListener<ShuyanReceivedDamage>(OnShuyanReceivedDamageEvent);
			}
		}

		/// <summary>
		/// Each ShuyanReceivedDamage counts as one hit; the event's contents are not read.
		/// </summary>
		void OnShuyanReceivedDamageEvent(ShuyanReceivedDamage shuyanReceivedDamageEvent)
		{
			hits++;

			if (hits >= numOfHits)
			{
				// Unsubscribes before sending, so extra hits after the threshold are not counted
				// or acted on.
				if (EventManager.Instance != null)
				{
					EventManager.Instance.RemoveListener<ShuyanReceivedDamage>(OnShuyanReceivedDamageEvent);
				}
				Fsm.Event(eventToTrigger);
				Finish();
			}
		}
	}

    /// <summary>
    /// Unlocks a move in the scene's upgrade system, but only if it raises the current move level,
    /// then finishes in the same call.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class UnlockMove : FsmStateAction
    {

        public UpgradeSystem.MovesList moveToUnlock;

        public override void OnEnter()
        {
            // Does nothing when the scene manager or its upgrade system is missing, or when the
            // chosen move is None.
            if (ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.upgradeSystem != null && moveToUnlock != UpgradeSystem.MovesList.None)
            {
                int level = ShuyanSceneManager.Instance.upgradeSystem.GetCurrentMoveLevel();
                // The enum's numeric value is the move's level. For example, at level 3 a move
                // with value 5 is unlocked, while at level 5 or above nothing changes, so a move
                // level is never lowered.
                if (level < (int)moveToUnlock)
                {
                    ShuyanSceneManager.Instance.upgradeSystem.UnlockMove(moveToUnlock);
                }
            }
            // Runs whether or not anything was unlocked, so the state never waits here.
            Finish();
        }

    }


    /// <summary>
    /// Raises the resource meter level to meterLevel if it is currently lower, then finishes at
    /// once.
    /// </summary>
    [ActionCategory("Shuyan Custom Actions")]
    public class UnlockResourceMeter : FsmStateAction
    {

        public UpgradeSystem.eResourceMeterLevel meterLevel;

        public override void OnEnter()
        {
            if (ShuyanSceneManager.Instance && ShuyanSceneManager.Instance.upgradeSystem != null && meterLevel != UpgradeSystem.eResourceMeterLevel.None)
            {
                int level = (int)ShuyanSceneManager.Instance.upgradeSystem.GetResourceMeterLevel();
                // Both sides are compared as integers. An equal or higher current level is left as
                // it is, so the meter is never lowered.
                if (level < (int)meterLevel)
                {
                    ShuyanSceneManager.Instance.upgradeSystem.SetResourceMeterLevel(meterLevel);
                }
            }
            Finish();
        }
    }
