/*
 * Makes an enemy flip between a solid and an ethereal state on random timers, and teleport between
 * fixed points on a second timer. Start caches the renderer's original materials, the teleport
 * positions and both timers. Update counts the timers down, switches state and asks the combat
 * controller to teleport. UpdateSolid applies a state by toggling the collider, swapping materials
 * and toggling mist emission. Focus mode forces the solid state, StayGhost keeps it ethereal, and
 * a dead enemy or a finished game freezes all of it.
 */
using UnityEngine;
using System.Collections.Generic;


public class GhostGuer : MonoBehaviour {

    /// <summary>
    /// Setting this also marks the state ethereal without calling UpdateSolid; Update's collider
    /// check applies the change on the next frame.
    /// </summary>
    public bool StayGhost
    {
        get { return stayGhost; }
        set
        {
            stayGhost = value;
            solid = false;
        }
    }
    
    public float minChangeTime;
    public float maxChangeTime;
    /// <summary>
    /// An ethereal phase lasts this fraction of a randomly drawn phase time; with a 4–10 second
    /// range it lasts 2.4–6 seconds.
    /// </summary>
    public float etherealWeight = 0.6f;
    public bool solid = true;
    public Collider Collider;

    public GameObject Mist;
    private ParticleSystem m_mist;

    AudioSource myAudioSource;
    public AudioClip Ethereal;
    public AudioClip Solid;
    public AudioClip Teleport;

    /// <summary>
    /// Int bounds passed to the int overload of Random.Range, whose maximum is exclusive: 3 and 6
    /// give 3, 4 or 5 seconds.
    /// </summary>
    public int minTeleportTime;
    public int maxTeleportTime;

    public List<GameObject> teleports;
    private List<Vector3> teleportPointsList = new List<Vector3>();
    private float m_timer;
    private float m_teleportTimer;
    private bool stayGhost;

    
    private EnemyBase enemy;

    private LayerMask m_LayerMask;


    private SkinnedMeshRenderer SkinnedMesh;
    public Material ghostMaterial;
    private Material[] m_origMaterials;
    private Material[] m_ghostMaterials;


    // Use this for initialization
    void Start () 
    {
		SkinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();
		m_ghostMaterials = new Material[] { ghostMaterial };
		// Copy of the original materials, restored whenever the enemy turns solid.
		m_origMaterials = new Material[SkinnedMesh.materials.Length];
		for (int i = 0; i < SkinnedMesh.materials.Length; i++)
		{
			m_origMaterials[i] = SkinnedMesh.materials[i];
		}

        m_LayerMask = LayerMask.NameToLayer("Enemies");
        m_LayerMask &= 1 << LayerMask.NameToLayer("Player");

        m_timer = Random.Range(minChangeTime, maxChangeTime);
        m_teleportTimer = Random.Range(minTeleportTime, maxTeleportTime);

        if (Mist != null)
        {
            m_mist = Mist.GetComponent<ParticleSystem>();
        }

        enemy = gameObject.GetComponentInChildren<EnemyBase>();

        enemy.FadeOutOnDeath = false;

        // Positions are read once here, so moving a teleport object later has no effect; null
        // entries are skipped.
        if (teleports != null && teleports.Count > 0)
        {
            for (int i = 0; i < teleports.Count; ++i)
            {
                if(teleports[i] != null)
                    teleportPointsList.Add(teleports[i].transform.position);
            }
        }

        myAudioSource = GetComponent<AudioSource>();

        playSound(Ethereal);

    }


    // Update is called once per frame
    void Update()
    {
        if (Singleton<GameManager>.Instance != null)
        {
            if (Singleton<GameManager>.Instance.isGameOver || Singleton<GameManager>.Instance.Shuyan.isDead())
            {
                return;
            }
        }
        // The state timer runs only while the mesh is being rendered.
        if (SkinnedMesh.isVisible)
        {
            m_timer -= Time.deltaTime;
        }

        // A dead enemy turns its mist off and makes no further state changes or teleports.
        if (enemy.isDead())
        {
            if (m_mist != null)
            {
                var emis = m_mist.emission;
                emis.enabled = false;
            }
            return;
        }

        // This is to combat an apparent bug where the ghost guers sometimes just turn solid for no good reason.
        if (Collider.enabled != solid)
        {
            // This check also applies a state set through StayGhost.
            UpdateSolid();
        }

        // Switching happens only in Arena mode, outside triggered focus, with health left and
        // StayGhost off.
        if (m_timer <= 0 && enemy.GetCurrentHealth() > 0 && !Singleton<GameManager>.Instance.FocusModeTriggered && Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Arena && !stayGhost)
        {
            if (solid)
            {
                // Prevent weirdness when going from ethereal to solid if we're doing weird stuff like animating
                // or running
                if (enemy != null && enemy.CombatController != null && !enemy.CombatController.CanTeleportOrDisappear())
                    return;


                // Reached only when the controller allows it. Otherwise the early return leaves
                // the timer at or below zero, so the switch is retried each frame, and the
                // teleport countdown is skipped for that frame.
                m_timer = Random.Range(minChangeTime, maxChangeTime) * etherealWeight;
                playSound(Ethereal);
            }
            else
            {
                m_timer = Random.Range(minChangeTime, maxChangeTime);
                playSound(Solid);
            }

            solid = !solid;

            UpdateSolid();
        }
        else if (Singleton<GameManager>.Instance.GameMode == GameManager.GameModes.Focus || Singleton<GameManager>.Instance.FocusModeTriggered)
        {
            // Force solid while in focus mode
            if (!solid && !stayGhost)
            {
                solid = true;
                UpdateSolid();
            }
        }

        // Counts down whether or not the mesh is visible.
        m_teleportTimer -= Time.deltaTime;

        if (m_teleportTimer < 0 && enemy != null && enemy.CombatController != null)
        {
			// A failed teleport or an empty point list leaves the timer negative, so the attempt
			// repeats every frame.
			if(teleportPointsList != null && teleportPointsList.Count > 0 && enemy.CombatController.Teleport(EnemyCombatController.TeleportType.TeleportInside, teleportPointsList))
            {
                m_teleportTimer = Random.Range(minTeleportTime, maxTeleportTime);
                playSound(Teleport);
            }

        }
        
    }


    private static float nextSound = 0;
    void playSound(AudioClip sound)
    {

        // A clip is dropped, not queued, when the source is already playing; the pitch varies by
        // up to ±5% per play.
        if (myAudioSource != null && !myAudioSource.isPlaying)
        {
            myAudioSource.pitch = Random.Range(0.95f, 1.05f);
            myAudioSource.clip = sound;
            myAudioSource.Play();
        }

    }

    /// <summary>
    /// Materials are swapped only when ghostMaterial is assigned; the collider and mist follow the
    /// state either way.
    /// </summary>
    void UpdateSolid()
    {
        if (solid)
        {
            Collider.enabled = true;
            if (ghostMaterial != null)
            {
                SkinnedMesh.materials = m_origMaterials;
            }
            if (m_mist != null)
            {
                var emission = m_mist.emission;
                emission.enabled = false;
            }
        }
        else
        {
            Collider.enabled = false;
            if (ghostMaterial != null)
            {
                SkinnedMesh.materials = m_ghostMaterials;
            }
            if (m_mist != null)
            {
                var emission = m_mist.emission;
                emission.enabled = true;
            }

        }
    }
}
