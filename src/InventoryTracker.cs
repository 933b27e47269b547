/*
 * Tracks items carried and items delivered for a delivery goal, and shows them in the UI.
 * PickUpItems raises the carried count up to MaxPickUpCapacity and flies icons from the screen
 * position of Shuyan into their slots. DeliverItems adds the carried items to the delivered total,
 * hides their icons and empties the carried count. DropItems removes items from the highest filled
 * slots and is driven by damage and by light, heavy and combat-roll arena events while
 * RemoveItemOnAction is set. Slot index i always belongs to the (i+1)th carried item, so the
 * per-slot arrays built in Awake are indexed by carried count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InventoryTracker : MonoBehaviour
{
	public bool		RemoveItemOnAction =	true;

	public int		MaxDeliverCapacity;
	public int		MaxPickUpCapacity;
	public bool		ShowItemCount =			true;

	public Text		ItemsDeliveredCountText;
	public Text		TotalItemsToDeliverText;

	public Animator[]	ItemsPickedUpAnimators;

	public GameObject	ItemsCountObject;
	public GameObject	ItemsPickedUpLayoutObject;

	public Sprite		JadeFigurineSprite;
	public Sprite		BombSprite;

	public AudioClip	DropItemSound;

	/// <summary>
	/// CurrentItemCount stays between 0 and MaxPickUpCapacity. DeliveredItemCount only grows, and
	/// DeliverItems caps it at MaxDeliverCapacity.
	/// </summary>
	internal int		CurrentItemCount;
	internal int		DeliveredItemCount;

	/// <summary>
	/// These arrays run parallel to ItemsPickedUpAnimators. Each holds the slot's moving icon, that
	/// icon's Image, and its running fly-in coroutine, which is kept so the coroutine can be
	/// stopped when the slot is reused.
	/// </summary>
	private Transform[]	ItemsPickedUpIconTransforms;
	private Image[]		ItemsPickedUpIconImages;
	private IEnumerator[] ItemsPickUpCoroutines;

	int					ShowTriggerId = Animator.StringToHash("Show");
	int					HideTriggerId = Animator.StringToHash("Hide");
	int					BreakTriggerId = Animator.StringToHash("Break");

	void Awake()
	{
		if(ItemsCountObject)
		{
			ItemsCountObject.SetActive(ShowItemCount);
		}

		// With no animators assigned, these arrays stay null and the animation methods do nothing.
		if(ItemsPickedUpAnimators!=null && ItemsPickedUpAnimators.Length>0)
		{
			ItemsPickedUpIconTransforms=		new Transform[ItemsPickedUpAnimators.Length];
			ItemsPickedUpIconImages=			new Image[ItemsPickedUpAnimators.Length];
			ItemsPickUpCoroutines=				new IEnumerator[ItemsPickedUpAnimators.Length];

			for(int i=0; i<ItemsPickedUpAnimators.Length; i++)
			{
				if(ItemsPickedUpAnimators[i]!=null)
				{
					// Each slot animator needs at least one child, because its first child is the
					// icon that moves and changes sprite.
					ItemsPickedUpIconTransforms[i]=			ItemsPickedUpAnimators[i].transform.GetChild(0);
					if(ItemsPickedUpIconTransforms[i])
					{
						ItemsPickedUpIconImages[i]=			ItemsPickedUpIconTransforms[i].GetComponent<Image>();
					}

					ItemsPickUpCoroutines[i]=				null;
				}
			}
		}
	}

	/// <summary>
	/// DeliveredItemCount is not reset here, so the label shows whatever has already been
	/// delivered, against the new target.
	/// </summary>
	public void Initialize(int TotalItemsToDeliver)
	{
		MaxDeliverCapacity=		TotalItemsToDeliver;

		if(ItemsDeliveredCountText!=null)
		{
			ItemsDeliveredCountText.text=			DeliveredItemCount.ToString();
		}

		if(TotalItemsToDeliverText!=null)
		{
			TotalItemsToDeliverText.text=			"/" + MaxDeliverCapacity;
		}

		if(ItemsCountObject)
		{
			ItemsCountObject.SetActive(ShowItemCount);
		}

		// Activating the object runs OnEnable, which subscribes the drop listeners.
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
	}

	void UpdateItemCountText()
	{
		if(ItemsDeliveredCountText!=null)
		{
			ItemsDeliveredCountText.text=			DeliveredItemCount.ToString();
		}
	}

	void OnEnable()
	{
		// OnDisable checks the same condition, so it removes exactly the listeners that were added
		// here.
		if(Events.EventManager.Instance!=null && RemoveItemOnAction)
		{
			Events.EventManager.Instance.AddListener<Events.ShuyanReceivedDamage>(OnShuyanReceivedDamageEvent);
			Events.EventManager.Instance.AddListener<Events.ShuyanArenaActionEvent>(OnShuyanArenaActionEvent);
		}
	}

	void OnDisable()
	{
		if(Events.EventManager.Instance!=null && RemoveItemOnAction)
		{
			Events.EventManager.Instance.RemoveListener<Events.ShuyanReceivedDamage>(OnShuyanReceivedDamageEvent);
			Events.EventManager.Instance.RemoveListener<Events.ShuyanArenaActionEvent>(OnShuyanArenaActionEvent);
		}

		// Stopping coroutines leaves any icon still in flight at its current position.
		StopAllCoroutines();
	}

	public void PickUpItems(int ItemCount, InteractableCarryItem.CarryItemType ItemType)
	{
		int		OldItemCount=					CurrentItemCount;

		// For example, carrying 2 with a capacity of 4 and picking up 3 gives 4, and slots 2 and 3
		// animate. When already full, the count does not change and nothing animates.
		CurrentItemCount=						Mathf.Min(CurrentItemCount+ItemCount, MaxPickUpCapacity);

		if(OldItemCount<CurrentItemCount)
		{
			ShowItemsPickedUpAnimation(OldItemCount, ItemType);
		}
	}

	public void DeliverItems()
	{
		// With 3 delivered, 2 carried and a target of 4, the sum of 5 clamps to 4.
		DeliveredItemCount=						Mathf.Clamp(DeliveredItemCount+CurrentItemCount, CurrentItemCount, MaxDeliverCapacity);
		
		// The hide animation loops up to CurrentItemCount, so it must run before the count is
		// reset to zero.
		UpdateItemCountText();
		DeliverItemsPickedUpAnimation();

		CurrentItemCount=						0;
	}

	public void DropItems(int DropCount)
	{
		int		CurrentItemCountTemp=			CurrentItemCount;

		// The count never goes below zero. The break animation gets the count from before the
		// drop, so it starts at the top filled slot. Carrying 3 and dropping 1 breaks slot 2, and
		// dropping while carrying nothing breaks no slot.
		CurrentItemCount=						Mathf.Max(0, CurrentItemCount-DropCount);

		UpdateItemCountText();
		BreakItemsPickedUpAnimation(CurrentItemCountTemp, DropCount);
	}

	public bool AreAllItemsDelivered()
	{
		// With a capacity of zero, this is true at once.
		return (DeliveredItemCount>=MaxDeliverCapacity);
	}

	void OnShuyanReceivedDamageEvent(Events.ShuyanReceivedDamage ShuyanReceivedDamageEvent)
	{
		DropItems(1);
	}

	void OnShuyanArenaActionEvent(Events.ShuyanArenaActionEvent ShuyanArenaActionEvent)
	{
		// Any other arena action leaves the carried items alone.
		switch(ShuyanArenaActionEvent.ArenaAction)
		{
			case Events.ShuyanArenaActionEvent.ActionType.Light :
			case Events.ShuyanArenaActionEvent.ActionType.Heavy :
			case Events.ShuyanArenaActionEvent.ActionType.CombatRoll :
				DropItems(1);
				break;
		}
	}

	void ShowItemsPickedUpAnimation(int PreviousCount, InteractableCarryItem.CarryItemType ItemType)
	{
		if(ItemsPickedUpAnimators!=null && ItemsPickedUpAnimators.Length>0)
		{
			// ItemWidth is the screen-space spacing between slots. The row is centred on the
			// point, so with 4 slots the first one sits 25*(4/2-0.5)=37.5 left of it, and the
			// slots fall at -37.5, -12.5, 12.5 and 37.5.
			float	ItemWidth=			25.0f;
			Vector3	FirstPos=			Vector3.zero;

			// Without a main camera or Shuyan, FirstPos stays at the screen origin.
			if(Camera.main != null && Singleton<GameManager>.Instance && Singleton<GameManager>.Instance.Shuyan!=null)
			{
				// The start point lies one unit in front of Shuyan and one unit up.
				Vector3 ShuyanPos=		Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position + 
					Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.forward + Vector3.up;

				FirstPos=						Camera.main.WorldToScreenPoint(ShuyanPos);
				FirstPos.x=				FirstPos.x - ItemWidth*((float)ItemsPickedUpAnimators.Length/2.0f-0.5f) ;
			}

			for(int i=PreviousCount; i<CurrentItemCount; i++)
			{
				// The sprite is replaced only for a known item type whose sprite is set; otherwise
				// the slot keeps the sprite it had before.
				if(ItemsPickedUpIconImages!=null && ItemsPickedUpIconImages.Length>0 && ItemsPickedUpIconImages[i]!=null)
				{
					if(ItemType==InteractableCarryItem.CarryItemType.JadeFigurine && JadeFigurineSprite!=null)
					{
						ItemsPickedUpIconImages[i].sprite=		JadeFigurineSprite;
					}
					else if(ItemType==InteractableCarryItem.CarryItemType.Bomb && BombSprite!=null)
					{
						ItemsPickedUpIconImages[i].sprite=		BombSprite;
					}
				}

				if(ItemsPickedUpAnimators[i]!=null)
				{
					// Only jade figurines use the animator; other items switch it off and show the
					// icon directly, so Hide and Break later hide the icon directly.
					if(ItemType==InteractableCarryItem.CarryItemType.JadeFigurine)
					{
						ItemsPickedUpAnimators[i].enabled=		true;

						// Clearing any pending Hide or Break trigger keeps it from firing after
						// the new Show.
						ItemsPickedUpAnimators[i].ResetTrigger(HideTriggerId);
						ItemsPickedUpAnimators[i].ResetTrigger(BreakTriggerId);

						ItemsPickedUpAnimators[i].SetTrigger(ShowTriggerId);
					}
					else
					{
						ItemsPickedUpAnimators[i].enabled=		false;
						ItemsPickedUpIconImages[i].gameObject.SetActive(true);
						ItemsPickedUpIconImages[i].color=		Color.white;
					}
				}
				else
				{
					// A slot without an animator shows its icon directly, whatever the item type.
					ItemsPickedUpIconImages[i].gameObject.SetActive(true);
					ItemsPickedUpIconImages[i].color=		Color.white;
				}

				if(ItemsPickedUpIconTransforms!=null && i<ItemsPickedUpIconTransforms.Length && ItemsPickedUpIconTransforms[i]!=null
					&& ItemsPickUpCoroutines!=null && i<ItemsPickUpCoroutines.Length)
				{
					Vector3		StartPos=							FirstPos;
					// Each slot keeps its icon's own depth and shifts x by its index times
					// ItemWidth, so the icons start in a row.
					StartPos.z=										ItemsPickedUpIconTransforms[i].localPosition.z;
					StartPos.x=										FirstPos.x + i*ItemWidth;
					ItemsPickedUpIconTransforms[i].localPosition=	ItemsPickedUpIconTransforms[i].InverseTransformPoint(StartPos);

					// A fly-in still running from an earlier pickup in this slot is stopped, so
					// two coroutines never move the same icon.
					if(ItemsPickUpCoroutines[i]!=null)
					{
						StopCoroutine(ItemsPickUpCoroutines[i]);
					}

					// The start delay grows by 0.1 s per slot, so slot 0 starts moving at 0.7 s
					// and slot 2 at 0.9 s.
					ItemsPickUpCoroutines[i]=						ItemsPickedUpAnimationCoroutine( ItemsPickedUpIconTransforms[i], 
																								Vector3.zero, 0.7f + i*0.1f);
					StartCoroutine(ItemsPickUpCoroutines[i]);
				}
			}
		}
	}

	/// <summary>
	/// Moves the icon toward TargetPos by 25 local units each frame, whatever the frame rate, and
	/// snaps it there once it is within 2 units. An icon 60 units away goes to 35, then 10, then 0.
	/// </summary>
	IEnumerator ItemsPickedUpAnimationCoroutine(Transform Target, Vector3 TargetPos, float StartDelay=0.0f)
	{
		yield return new WaitForSeconds(StartDelay);

		if(Target!=null)
		{
			while(Vector3.Distance(Target.localPosition, TargetPos)>2.0f)
			{
				Target.localPosition=							Vector3.MoveTowards(Target.localPosition, TargetPos, 25.0f);
				yield return new WaitForEndOfFrame();
			}

			Target.localPosition=							TargetPos;
		}

		yield return null;
	}

	void DeliverItemsPickedUpAnimation()
	{
		if(ItemsPickedUpAnimators!=null && ItemsPickedUpAnimators.Length>0)
		{
			// Slots driven by an enabled animator, which are jade figurines, get the Hide trigger;
			// any other slot just has its icon deactivated.
			for(int i=0; i<CurrentItemCount; i++)
			{
				if(ItemsPickedUpAnimators[i]!=null && ItemsPickedUpAnimators[i].enabled)
				{
					ItemsPickedUpAnimators[i].SetTrigger(HideTriggerId);
				}
				else if(ItemsPickedUpIconImages!=null && i<ItemsPickedUpIconImages.Length && ItemsPickedUpIconImages[i]!=null)
				{
					ItemsPickedUpIconImages[i].gameObject.SetActive(false);
				}
			}
		}
	}

	void BreakItemsPickedUpAnimation(int Count, int BreakCount)
	{
		if(ItemsPickedUpAnimators!=null && ItemsPickedUpAnimators.Length>0)
		{
			// Walks down from the highest filled slot and stops after BreakCount slots or at slot
			// 0. The drop sound plays only for animator-driven slots.
			for(int i=Count-1, BrokenCount=0; i>=0 && BrokenCount<BreakCount; i--, BrokenCount++)
			{
				if(ItemsPickedUpAnimators[i]!=null && ItemsPickedUpAnimators[i].enabled)
				{
					if(DropItemSound && Singleton<AudioManager>.Instance!=null)
					{
						Singleton<AudioManager>.Instance.PlaySfx(DropItemSound, 1.0f);
					}

					ItemsPickedUpAnimators[i].SetTrigger(BreakTriggerId);
				}
				else if(ItemsPickedUpIconImages!=null && i<ItemsPickedUpIconImages.Length && ItemsPickedUpIconImages[i]!=null)
				{
					ItemsPickedUpIconImages[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
