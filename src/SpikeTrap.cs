/*
 * Raises and lowers spikes through the animator's Active bool, using two timestamps that
 * FixedUpdate checks. In Trigger mode, a player or enemy in the collider schedules activation
 * after DelayTime and keeps deactivation one second ahead, so the spikes drop a second after
 * contact ends. InvertedTrigger starts the spikes up and swaps both actions. TimeBased mode waits
 * TimeBased_IntroTime, turns the trigger off and then cycles on its own. The Active flag makes
 * each sound play only on a real change of state.
 */
using UnityEngine;
using System.Collections;
using Events;

public class SpikeTrap : MonoBehaviour 
{
	public enum ActionTypes							{ Trigger, TimeBased };

	// Public variables
	public ActionTypes	ActionType;

	public bool			InvertedTrigger;

	public float		DelayTime;

	public float		TimeBased_IntroTime;
	public float		TimeBased_ActiveTime=3.0f;
	public float		TimeBased_DelayTime=2.0f;

	public AudioClip	ActivateSFX;
	public AudioClip	DeactivateSFX;

	// Private variables
	int					ActiveId = Animator.StringToHash("Active");

	Animator			TrapAnimator;

	Collider			TriggerCollider;

	internal			int	EnemyLayer;
	internal			int	PlayerLayer;

	float				SpikeActivateTime;
	float				SpikeDeactivateTime;

	AudioSource			SoundEffects;

	bool				Active;

	void Awake()
	{
		EnemyLayer=			LayerMask.NameToLayer("Enemies");
		PlayerLayer=		LayerMask.NameToLayer("Player");
		TrapAnimator=		GetComponent<Animator>();
		TriggerCollider=	GetComponent<Collider>();
		SoundEffects=		GetComponent<AudioSource>();
	}

	void Start()
	{
		if(ActionType==ActionTypes.TimeBased)
		{
			StartCoroutine(DelayedActivation());
		}
		else if(InvertedTrigger)
		{
			ActivateSpike();
		}
	}

	IEnumerator DelayedActivation()
	{
		yield return new WaitForSeconds(TimeBased_IntroTime);

		// Disabling the trigger stops contacts from changing the timed cycle. This needs a
		// Collider on the object.
		TriggerCollider.enabled=		false;
		ActivateSpike();
	}

	public void FixedUpdate()
	{
		// A timestamp of zero means nothing is scheduled.
		if(SpikeActivateTime>0.0f && SpikeActivateTime<Time.timeSinceLevelLoad)
		{
			if(!InvertedTrigger)
			{
				ActivateSpike();
			}
			else
			{
				DeactivateSpike();
			}
		}

		if(SpikeDeactivateTime>0.0f && SpikeDeactivateTime<Time.timeSinceLevelLoad)
		{
			if(!InvertedTrigger)
			{
				DeactivateSpike();
			}
			else
			{
				ActivateSpike();
			}
		}

		if(ActionType==ActionTypes.TimeBased)
		{
			UpdateTimeBasedActivation();
		}
	}

	void UpdateTimeBasedActivation()
	{

	}

	void ActivateSpike()
	{
		TrapAnimator.SetBool(ActiveId, true);
		// Clearing the pending activation lets the next contact schedule a fresh delay.
		SpikeActivateTime=					0.0f;

		if(ActionType==ActionTypes.TimeBased)
		{
			SpikeDeactivateTime=			Time.timeSinceLevelLoad + TimeBased_ActiveTime;
		}

		if(SoundEffects && !Active)
		{
			SoundEffects.clip=					ActivateSFX;
			SoundEffects.Play();
		}

		Active=								true;
	}

	void DeactivateSpike()
	{
		if(SoundEffects && Active)
		{
			SoundEffects.clip=					DeactivateSFX;
			SoundEffects.Play();
		}

		TrapAnimator.SetBool(ActiveId, false);

		if(ActionType==ActionTypes.TimeBased)
		{
			// With an active time of 3 and a delay of 2, the spikes stay up for 3 s, down for 2 s,
			// and repeat.
			SpikeActivateTime=					Time.timeSinceLevelLoad + TimeBased_DelayTime;
			SpikeDeactivateTime=				0.0f;
		}
		else
		{
			SpikeActivateTime=					0.0f;
		}

		Active=								false;
	}

	public void OnTriggerStay(Collider other)
	{
		GameObject	OtherObject=				other.gameObject;

		if(TrapAnimator)
		{	
			if(OtherObject.layer==PlayerLayer || OtherObject.layer==EnemyLayer)
			{ 
				// Activation is scheduled only when none is pending, so steady contact does not
				// keep pushing it back.
				if(SpikeActivateTime==0.0f)
				{
					SpikeActivateTime=			Time.timeSinceLevelLoad + DelayTime;
				}

				SpikeDeactivateTime=			Time.timeSinceLevelLoad + 1.0f;
			}
		}
	}
	
	public void OnTriggerExit(Collider other)
	{
		GameObject	OtherObject=				other.gameObject;

		if(TrapAnimator)
		{ 
		   // Any object leaving the trigger, on any layer, resets the one-second deactivation.
		   SpikeDeactivateTime=					Time.timeSinceLevelLoad + 1.0f;
		}
	}
}
