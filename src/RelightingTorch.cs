/*
 * A torch that goes out when hit and relights itself once RetriggerTime seconds pass without
 * another hit. Each change toggles the flames, plays its sound and sends an
 * InteractableTriggeredEvent, numbered 0 for out and 1 for lit. While out, the object sits on
 * layer 0 instead of Destructibles.
 */
using Events;
using UnityEngine;

public class RelightingTorch : Attackable
{
	public ParticleSystem[] Flames;
	public AudioClip LightSound;
	public AudioClip ExtinguishSound;
	public bool PlaySound = true;
	public float SoundVolume = 1;
	public float RetriggerTime = 1;
	private bool Active = true;
	private int AttackableLayer;
	private float RetriggerTimer = 0;

	void Awake()
	{
		AttackableLayer = LayerMask.NameToLayer("Destructibles");
	}

	void Update()
	{
		if (!Active)
		{
			RetriggerTimer += Time.deltaTime;
			if (RetriggerTimer >= RetriggerTime)
			{
				RetriggerTimer = 0;
				Active = true;
				EnableParticles(true);
				if (LightSound)
				{
					Singleton<AudioManager>.Instance.PlaySfx(LightSound, 1);
				}
				EventManager.Instance.SendEvent(new InteractableTriggeredEvent() { InteractableType = Interactable.ActionTypes.PushItem, InteractableNumber = 1 });
			}
		}
	}

	void EnableParticles(bool enable)
	{
		for (int i = 0; i < Flames.Length; i++)
		{
			Flames[i].enableEmission = enable;
		}
		gameObject.layer = AttackableLayer;
	}

	public override void TakeHit(BaseAttackMove AttackObj, Transform TargetTransform)
	{
		if (Active)
		{
			Active = false;
			EnableParticles(false);
			if (ExtinguishSound)
			{
				Singleton<AudioManager>.Instance.PlaySfx(ExtinguishSound, 1);
			}
			EventManager.Instance.SendEvent(new InteractableTriggeredEvent() { InteractableType = Interactable.ActionTypes.PushItem, InteractableNumber = 0 });
			// This must come after EnableParticles(false), which sets the Destructibles layer
			// whatever its argument.
			gameObject.layer = 0;
		}
		// Every hit restarts the countdown, even while the torch is already out. With
		// RetriggerTime 1, a hit 0.8 s after going out moves relighting to 1.8 s.
		RetriggerTimer = 0;
	}
}
