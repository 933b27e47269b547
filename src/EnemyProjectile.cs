/*
 * Drives a single thrown enemy projectile. Throw sets the rigidbody velocity according to
 * projectileType: a 30° ballistic arc for bombs, a straight aimed shot for fireballs, and a
 * straight shot along forward otherwise. On a trigger contact, enemies are ignored, the player
 * takes a hit, destructibles are attacked, and anything else plays a wall sound. Every non-enemy
 * contact then calls ThrowComplete, which stops and hides the projectile and destroys it two
 * seconds later. Start also schedules destruction after aliveTime.
 */
using UnityEngine;
using System.Collections.Generic;


public class EnemyProjectile : MonoBehaviour
{
	/// <summary>
	/// Values start at 1, so a default 0 matches no named type.
	/// </summary>
	public enum ProjectileType { Bomb = 1, Knife, Fireball, BlindBomb }
	public ProjectileType projectileType;
	public GameObject impactEffect;           //object to display upon throw impact
	public ArenaAttackMove RangedAttackMove;
	public GameObject VisibleObject;

	[Header("Hit Sounds")]
	public List<AudioClip> WallHitSounds;
	public AudioClip HumanHitSound;

	private EnemyBase owner;
	private Collider projectileCollider;
	private Transform projectileTransform;
	private Rigidbody projectileRigidbody;

	private int EnemyLayer;
	private int PlayerLayer;
	private int DestructiblesLayer;
	private AmbientLightSwitch ambientLightSwitch;

	private AudioSource SoundEffect;

	[Header("Blind bomb effect")]
	public float blindBombEffectDuration = 5f;	

	/// <summary>
	/// Used only when there is no owner, passed to ProjectileTakeHit.
	/// </summary>
	public float DamageMultiplier = 1;

	private float aliveTime = 4f;

	void Awake()
	{
		projectileTransform = transform;
		projectileCollider = GetComponent<Collider>();
		projectileRigidbody = GetComponent<Rigidbody>();
		SoundEffect = GetComponent<AudioSource>();

		// LayerMask.NameToLayer returns -1 for a missing layer name, and no object can be on layer
		// -1.
		EnemyLayer = LayerMask.NameToLayer("Enemies");
		PlayerLayer = LayerMask.NameToLayer("Player");
		DestructiblesLayer = LayerMask.NameToLayer("Destructibles");

		if (projectileType == ProjectileType.BlindBomb)
		{
			// Only blind bombs need the light switch, so other types skip the scene search.
			ambientLightSwitch = FindObjectOfType<AmbientLightSwitch>();
		}
	}

	void Start()
	{
		//destroy object after duration even if it doesn't hit anything
		Destroy(gameObject, aliveTime);
	}

	void FixedUpdate()
	{
		if (projectileType == ProjectileType.Knife)
		{
			Vector3 tempEuler = projectileTransform.eulerAngles;
			// 1 / 0.002 means 500 degrees per second about z. With a 0.02 s fixed step, that is
			// 10° per step.
			tempEuler.z += (Time.fixedDeltaTime * (1f / 0.002f));
			projectileTransform.eulerAngles = tempEuler;
		}

	}

	void OnDestroy()
	{
		owner = null;
	}

	void OnTriggerEnter(Collider other)
	{
		// Enemy contacts are ignored entirely, so the projectile passes through enemies without
		// completing.
		if (other.gameObject.layer == EnemyLayer)
		{
			return;
		}

		if (other.gameObject.layer == PlayerLayer) //if it's the player, deal some damage!
		{
			Shuyan sui = other.GetComponent<Shuyan>();
			if (sui != null)
			{
				// With a living owner, the hit goes through the owner's combat controller. Without
				// one, it uses the projectile's own transform and DamageMultiplier.
				if (owner)
				{
					sui.CombatController.TakeHit(owner.CombatController, RangedAttackMove);
				}
				else
				{
					sui.CombatController.ProjectileTakeHit(RangedAttackMove, projectileTransform, DamageMultiplier);
				}
			}
			
			// The light switch triggers on any player-layer contact, even when no Shuyan component
			// was found.
			if (projectileType == ProjectileType.BlindBomb && ambientLightSwitch != null)
			{
				ambientLightSwitch.SwitchOffLight(blindBombEffectDuration);
			}

			if (SoundEffect != null && HumanHitSound != null)
			{
				SoundEffect.clip = HumanHitSound;
				SoundEffect.Play();
			}
		}
		else if (other.gameObject.layer == DestructiblesLayer)
		{
			Attackable attackable = other.GetComponent<Attackable>();
			if (attackable)
			{
				attackable.TakeHit(RangedAttackMove, projectileTransform);
			}
		}
		else // Environment
		{
			if (SoundEffect != null && WallHitSounds != null && WallHitSounds.Count > 0)
			{
				SoundEffect.clip = WallHitSounds[Random.Range(0, WallHitSounds.Count)];
				SoundEffect.pitch = Random.Range(0.95f, 1.05f);
				SoundEffect.Play();
			}			
		}

		// Runs for every non-enemy contact.
		ThrowComplete();
	}

	/// <summary>
	/// Disabling the collider stops further trigger hits during the two seconds before destruction,
	/// so damage applies once.
	/// </summary>
	private void ThrowComplete()
	{
		if (impactEffect)
		{
			Instantiate(impactEffect, projectileTransform.position, Quaternion.identity);
		}

		if (projectileCollider)
		{
			projectileCollider.enabled = false;
		}

		// Tells the thrower's AI that this projectile has stopped.
		if(owner != null && owner.AI != null)
	    	owner.AI.SendAIEvent(EnemyAI.AIEventType.ProjectileStopMoving);

		projectileRigidbody.velocity = Vector3.zero;

		if (VisibleObject)
		{
			VisibleObject.SetActive(false);
		}

		Destroy(gameObject, 2);
	}

	/// <summary>
	/// Speed is ignored for bombs, whose speed comes from ThrowWithAngle instead.
	/// </summary>
	public void Throw(EnemyBase enemy, Vector3 targetPosition, float Speed)
	{
		owner = enemy;
		Vector3 throwVelocity;
		if( projectileType == ProjectileType.Bomb || projectileType == ProjectileType.BlindBomb)
		{
			// Aims one unit above the target point.
			throwVelocity = ThrowWithAngle(targetPosition + Vector3.up, 30f);
		}
		else if (projectileType == ProjectileType.Fireball)
		{
			float y;
			// Targets at or below 0.2 are aimed at height 1.0 instead.
			if (targetPosition.y <= 0.2f)
			{
				y = 1.0f;
			}
			else
			{
				y = targetPosition.y;
			}
			Vector3 direction = new Vector3(targetPosition.x, y, targetPosition.z) - projectileTransform.position;
			// When the target is within 0.1 of the projectile, the direction would be near zero
			// and normalizing it gives no usable aim, so forward is used.
			if (Vector3.Distance(targetPosition, projectileTransform.position) < 0.1f)
			{
				direction = projectileTransform.forward;
			}

			throwVelocity = direction.normalized * Speed;
		}
		else
		{
			throwVelocity = projectileTransform.forward * Speed;
		}
		if (projectileRigidbody)
		{
			projectileRigidbody.velocity = throwVelocity;
		}
	}

	/// <summary>
	/// Signed angle between the direction to the target and its horizontal projection, negative
	/// below. Example: direction (3, 4, 0) gives about 53.13°.
	/// </summary>
	private float GetElevationAngle(Vector3 targetPos)
	{
		var dir = (targetPos - transform.position);
		Vector3 dir2D = new Vector3(dir.x, 0f, dir.z);
		float elevation = Vector3.Angle(dir, dir2D);

		if (dir.y < 0f)
			elevation = -elevation;

		return elevation;
	}

	/// <summary>
	/// Returns a launch velocity at angle degrees above horizontal that lands at targetPos. The
	/// height difference h is folded into an adjusted flat range, d + h/tan θ, and the flat-ground
	/// formula v = √(R·g / sin 2θ) is applied to it. Example: d = 10, h = 0, θ = 30°, g = 9.81
	/// gives v ≈ 10.64. If the adjusted range is zero or negative, the speed is 0 or NaN.
	/// </summary>
	private Vector3 ThrowWithAngle(Vector3 targetPos, float angle)
	{
		var dir = targetPos - transform.position;

		float h = dir.y;
		dir.y = 0f;

		float dist = dir.magnitude;
		float angleRad = angle * Mathf.Deg2Rad;
		dir.y = dist * Mathf.Tan(angleRad);
		dist += h / Mathf.Tan(angleRad);
		float vel = Mathf.Sqrt((dist * Physics.gravity.magnitude) / Mathf.Sin(2f * angleRad));
		Vector3 vel3D = vel * dir.normalized;
		return vel3D;
	}
}
