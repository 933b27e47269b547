/*
 * Base behaviour for menu panels: Awake caches the Animator, creates the empty selectable list
 * that subclasses fill, and subscribes to no-selection and controller-change events. Show and Hide
 * either fire animator triggers or, when there is no Animator, turn the GameObject on or off. They
 * then push the panel onto the MenuManager UI stack or pop it off. Show and controller changes
 * hand the selectables to the MenuManager, and OnDestroy pops the panel and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Events;

public class BaseGameUI : MonoBehaviour 
{
	protected Animator animator;
	/// <summary>
	/// Trigger and tag names are hashed once per instance so the animator calls use ints.
	/// </summary>
	private int  showId = Animator.StringToHash("Show");
	private int  hideId = Animator.StringToHash("Hide");
	private int  showTagId = Animator.StringToHash("ShowUITag");
	protected List<Selectable> selectableUI;

	public bool CloseableMenu = true;

	protected virtual void Awake () 
	{
		animator = GetComponent<Animator>();
		selectableUI = new List<Selectable>();
		EventManager.Instance.AddListener<NoSelectedEvent>(OnNoSelection);
		EventManager.Instance.AddListener<GameControllerEvent>(OnControllerChanged);
	}
	
	public virtual void Show (bool playSound = true) 
	{
		if (AudioManagerUI.Instance != null && playSound)
			AudioManagerUI.PlaySfx(SfxType.MenuOpen);
		
		if (animator) 
		{
			// Clearing a pending Hide trigger keeps a quick Hide-then-Show from closing the panel
			// again.
			animator.ResetTrigger(hideId);
			// Show fires only when the layer-0 state is not tagged ShowUITag, so an already open
			// panel is not retriggered.
			if(animator.GetCurrentAnimatorStateInfo(0).tagHash != showTagId)
			{
				if(!animator.GetCurrentAnimatorStateInfo(0).IsTag("ShowUITag")){
					animator.SetTrigger(showId);
				}
			}
		} else 
		{
			gameObject.SetActive(true);
		}

		MenuManager.Instance.AddToUIStack (this);
		MenuManager.Instance.ConfigureSelectables(selectableUI);
	}

	public virtual void Hide () 
	{
		if (AudioManagerUI.Instance != null)
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);
		if (AudioManagerUI.Instance != null)
			AudioManagerUI.PlaySfx(SfxType.MenuClose);

		if (animator) 
		{
			animator.ResetTrigger(showId);
			animator.SetTrigger(hideId);
		} 
		else 
		{
			gameObject.SetActive(false);
		}

		MenuManager.Instance.RemoveFromUIStack (this);
	}

	public virtual void OnControllerChanged(GameControllerEvent controllerState)
	{
		if (selectableUI.Count > 0)
		{
			MenuManager.Instance.ConfigureSelectables(selectableUI);
		}
	}

	public virtual void OnNoSelection(NoSelectedEvent noSelection)
	{
		// Panels are matched by GameObject name. After a 0.1 s delay, Reselect selects the first
		// registered selectable.
		if (noSelection.MenuName == gameObject.name)
		{
			Invoke("Reselect", .1f);
		}
	}

	protected virtual void Reselect()
	{
		if (selectableUI.Count > 0)
		{
			selectableUI[0].Select();
		}
	}

	protected virtual void OnDestroy() 
	{
		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.RemoveFromUIStack (this);
		}
		EventManager.Instance.RemoveListener<NoSelectedEvent>(OnNoSelection);
		EventManager.Instance.RemoveListener<GameControllerEvent>(OnControllerChanged);
	}
}
