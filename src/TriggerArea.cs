/*
 * Sends a TriggerAreaEnteredEvent carrying TriggerNo when an object on the Player or Enemies layer
 * enters and TriggerSource accepts that layer. Objects on any other layer are ignored.
 */
using UnityEngine;
using Events;

public class TriggerArea : MonoBehaviour 
{
	public enum TriggerSources						{ OnlyShuyan, OnlyEnemy, Both };

	public TriggerSources	TriggerSource;
	public int				TriggerNo;
	public bool				UseOnceOnly=		true;

	internal			int	EnemyLayer;
	internal			int	PlayerLayer;

	void Awake()
	{
		EnemyLayer=			LayerMask.NameToLayer("Enemies");
		PlayerLayer=		LayerMask.NameToLayer("Player");
	}

	public void OnTriggerEnter(Collider other)
	{
		GameObject	OtherObject=				other.gameObject;

		if(OtherObject.layer==PlayerLayer)
		{
			if(TriggerSource==TriggerSources.OnlyShuyan || TriggerSource==TriggerSources.Both)
			{	 
				EventManager.Instance.SendEvent(new TriggerAreaEnteredEvent { TriggerNumber=TriggerNo });

				if(UseOnceOnly)
				{
					// Deactivating the object stops all further trigger callbacks, so with
					// UseOnceOnly the event fires only on the first accepted entry.
					gameObject.SetActive(false);
				}
			}
		}
		else if(OtherObject.layer==EnemyLayer)
		{
			if(TriggerSource==TriggerSources.OnlyEnemy || TriggerSource==TriggerSources.Both)
			{	 
				EventManager.Instance.SendEvent(new TriggerAreaEnteredEvent { TriggerNumber=TriggerNo });

				if(UseOnceOnly)
				{
					gameObject.SetActive(false);
				}
			}
		}
	}
}
