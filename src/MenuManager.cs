using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Menu helper that persists across scene loads.
/// </summary>
public class MenuManager : Singleton<MenuManager>
{
	List<BaseGameUI> UIStack;
	bool m_bHadController;
	GameObject m_LastSelected;

	// Use this for initialization
	protected override void Awake () 
	{
		base.Awake ();
		// Only the first instance survives scene loads, and later duplicates destroy themselves.
		// The stack is still allocated on a duplicate that is about to be destroyed.
		if(this == instance) 
		{
			DontDestroyOnLoad(this.gameObject);//If this is the original one then leave it alone
		}
		else // We should have only one of these
		{
			Destroy (this.gameObject);
		}
		UIStack = new List<BaseGameUI>();
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}

	public void SetSelectionInCurrentMenu()
	{
	}

	public void HandleControllerChanges()
	{
	}

	public void HandleMenuStack()
	{
	}

	public void AddToUIStack(BaseGameUI Menu)
	{
	}
	public void RemoveFromUIStack(BaseGameUI Menu)
	{
	}

	public bool HasController()
	{
        return false;
	}

	public void ConfigureSelectables(List<Selectable> selectables)
	{
		// HasController is checked once, so every entry in the list gets the same setting.
		bool bController = HasController();
		if(selectables != null)
		{
			foreach( Selectable current in selectables)
			{
				EnableSelection(current, bController);
			}
		}
	}

	protected void EnableSelection(Selectable selectable, bool enable)
	{
		// Null entries in the list are skipped.
		if(selectable == null)
		{
			return;
		}
		selectable.GetComponent<Selectable>().transition = Selectable.Transition.None;
	}
}
