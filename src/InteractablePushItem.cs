/*
 * Pushes an object one fixed step along a world axis chosen by where the player stands. Interact
 * picks the axis, announces the push and starts a coroutine. The coroutine waits briefly, speeds
 * the object up toward the target and ends the interaction on arrival. FinishMovement cuts the
 * push short when the player is hurt, rolls or moves away, or when a trigger reports an obstacle
 * ahead on one of the blocking layers. Mover holds the running coroutine, and both restarts and
 * obstacle checks test it.
 */
using System.Collections;
using UnityEngine;
public class InteractablePushItem : Interactable
{
    public float MaxSpeed = 1.5f;

    /// <summary>
    /// Step lengths in world units for each direction; the negative ones are entered as positive
    /// numbers and negated in GetTargetDistance.
    /// </summary>
    public float Z_PositiveDistance;
    public float Z_NegativeeDistance;
    public float X_PositiveDistance;
    public float X_NegativeDistance;

    public int TriggerNumber;
    private IEnumerator Mover;
    private Vector3 MoveDirection = Vector3.zero;

    int DestructiblesLayer;
    int CameraBlockerLayer;
    int EnemyLayer;
    int BlockingVolumesLayer;

    public AudioClip StartSound;
    public AudioClip StopSound;
    private AudioSource myAudioSource;

    private void Awake()
    {
        DestructiblesLayer = LayerMask.NameToLayer("Destructibles");
        CameraBlockerLayer = LayerMask.NameToLayer("CameraBlocker");
        BlockingVolumesLayer = LayerMask.NameToLayer("BlockingVolumes");

        myAudioSource = GetComponent<AudioSource>();
    }

    public override void Interact()
    {
        MoveToDirection();

        if(myAudioSource)
        {
            if (StartSound)
            {
                myAudioSource.PlayOneShot(StartSound);
            }
            myAudioSource.Play();
        }
    }

    /// <summary>
    /// Compares the vector from the player to the object with +Z, -Z, +X and -X in turn, and the
    /// first one within 46 degrees wins, so a player exactly on a diagonal pushes along Z. The
    /// vector keeps its height component, so a large height difference can leave every angle at 46
    /// or more and return zero.
    /// </summary>
    private Vector3 GetTargetDistance()
    {
        Vector3 TargetPos = Vector3.zero;
        float angle = 0;
        
        Vector3 ShuyanDir = transform.position - GameManager.Instance.Shuyan.ShuyanTransform.position;
        angle = Vector3.Angle(ShuyanDir, new Vector3(0, 0, 1));
        if (angle < 46)
        {
            return new Vector3(0, 0, Z_PositiveDistance);
        }
        
        angle = Vector3.Angle(ShuyanDir, new Vector3(0, 0, -1));
        if (angle < 46)
        {
            return new Vector3(0, 0, -Z_NegativeeDistance);
        }
       
        angle = Vector3.Angle(ShuyanDir, new Vector3(1, 0, 0));
        if (angle < 46)
        {
            return new Vector3(X_PositiveDistance, 0, 0);
        }
        
        angle = Vector3.Angle(ShuyanDir, new Vector3(-1, 0, 0));
        if (angle < 46)
        {
            return new Vector3(-X_NegativeDistance, 0, 0);
        }
        
        return TargetPos;
    }

    private void MoveToDirection()
    {
        MoveDirection = GetTargetDistance();
        // A zero step means no usable side, so the interaction ends without moving.
        if (MoveDirection == Vector3.zero)
        {
            GameManager.Instance.Shuyan.CombatController.InteractionFinished();
            return;
        }

        Events.EventManager.Instance.SendEvent<Events.InteractableTriggeredEvent>(new Events.InteractableTriggeredEvent { InteractableType = Interactable.ActionTypes.PushItem, InteractableNumber = TriggerNumber });
        
        if (Mover != null)
            StopCoroutine(Mover);
        
        Mover = null;
        Mover = MoveToTargetCoroutine(transform.position + MoveDirection);
        StartCoroutine(Mover); 
    }

    public void FinishMovement()
    {
        if (Mover != null)
        {
            StopCoroutine(Mover);
            Mover = null;
            GameManager.Instance.Shuyan.CombatController.InteractionFinished();

            if (myAudioSource)
            {
                myAudioSource.Stop();
                if (StopSound)
                {
                    myAudioSource.PlayOneShot(StopSound);
                }
            }
        }
    }

    private IEnumerator MoveToTargetCoroutine(Vector3 TargetPosition)
    {
        // Speed starts at 0.1 and rises by 0.1 each frame up to MaxSpeed; with the default of 1.5,
        // it gets there after 14 frames. Each step is the unit direction times speed times frame
        // time, so speed is in units per second.
        float CurrentSpeed = 0.1f;
        Vector3 Direction = TargetPosition - transform.position;
        Direction.Normalize();
        
        yield return new WaitForSeconds(0.2f);
        // Arrival counts as being within 0.2 units of the target.
        while(Vector3.Distance(transform.position, TargetPosition) > 0.2)
        {
            // The push stops if the player takes damage, rolls, or is more than 1.2 units from the
            // object.
            if(GameManager.Instance.Shuyan.CombatController.TakingDamage || GameManager.Instance.Shuyan.CombatController.Rolling || Vector3.Distance(transform.position, GameManager.Instance.Shuyan.ShuyanTransform.position) > 1.2f)
            {
                FinishMovement();
            }

            CurrentSpeed = Mathf.Clamp(CurrentSpeed + 0.1f,CurrentSpeed, MaxSpeed);

            transform.position += Direction * (Time.deltaTime * CurrentSpeed);
            yield return new WaitForEndOfFrame();
        }

        GameManager.Instance.Shuyan.CombatController.InteractionFinished();

        if (myAudioSource)
        {
            myAudioSource.Stop();
            if (StopSound)
            {
                myAudioSource.PlayOneShot(StopSound);
            }
        }
    }


    private void CollisionCheck(GameObject CollideObject)
    {
        if (Mover != null)
        {
            if (CollideObject)
            {
                if (CollideObject.layer == DestructiblesLayer || CollideObject.layer == CameraBlockerLayer || CollideObject.layer == BlockingVolumesLayer )
                {
                    Vector3 MyObjectPosition = CollideObject.transform.position - transform.position;

                    // An angle under 85 degrees means the obstacle lies ahead of the push;
                    // obstacles beside or behind do not stop it.
                    float angle = Vector3.Angle(MyObjectPosition, MoveDirection);
                    if (angle < 85.0f)
                    {
                        FinishMovement();
                    }
                }
            }
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        CollisionCheck(other.gameObject);
    }

    public void OnTriggerStay(Collider other)
    {
        CollisionCheck(other.gameObject);
    }
}
