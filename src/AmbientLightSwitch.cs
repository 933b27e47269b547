/*
 * Darkens the scene on demand and later brings the light back. Switching off replaces the baked
 * lightmaps and probes with empty ones, sets the lights and ambient to their dark values and swaps
 * two groups of effect objects. Switching on fades the lights and ambient intensity back over
 * several frames. If a blocking quad is set, the baked data is restored behind an opaque black
 * quad that then fades out. The baked data, ambient intensity and ambient color are captured once
 * in Awake, so they must be the lit values at that moment. A positive duration passed to
 * SwitchOffLight is counted down in Update and then switches the light back on.
 */
using System.Collections;
using UnityEngine;
//AmbientLightSwitch
public class AmbientLightSwitch : MonoBehaviour
{
    /// <summary>
    /// Objects enabled along with the baked data and disabled while the scene is dark.
    /// </summary>
    [SerializeField] private GameObject[] objectsToToggle;
    /// <summary>
    /// Baked lightmaps and probes cached in Awake; SetEnabledLightmapAndProbeData puts these back
    /// when the light returns.
    /// </summary>
    private LightmapData[] lightmap_data;
    private LightProbes lightprobe_data;

    [SerializeField] private GameObject blockingQuad;
    private Material blockingQuadMat;
    public float AmbientIntensityInDark;
    public float LightIntensityInDark;
    [SerializeField] private Light[] Lights;
    /// <summary>
    /// Fade-in targets matched to Lights by index; ChangeLightIntensities reads lightIntensities[i]
    /// for every light, so this needs at least as many entries as Lights.
    /// </summary>
    [SerializeField] private float[] lightIntensities;
    private float DefaultAmbientIntensity = 1;
    /// <summary>
    /// Seconds left before the light returns on its own. Zero or below means no timer is running,
    /// so SwitchOffLight with the default -1 or with 0 leaves the scene dark until SwitchOnLight is
    /// called.
    /// </summary>
    private float EffectDuration = -1;
    public GameObject[] EffectsInDark;
    public GameObject[] EffectsInLight;
    /// <summary>
    /// The running quad fade, kept so a later switch or OnDestroy can stop it.
    /// </summary>
    IEnumerator FadeCoroutine;
    private Color oldColor;

    public void Awake()
    {
        DefaultAmbientIntensity = RenderSettings.ambientIntensity;
        oldColor = RenderSettings.ambientLight;
        lightmap_data = LightmapSettings.lightmaps;
        lightprobe_data = LightmapSettings.lightProbes;

        if(blockingQuad)
        {
            blockingQuadMat = blockingQuad.GetComponent<Renderer>().material;
        }
    }

    private void Update()
    {
        if(EffectDuration > 0)
        {
            EffectDuration -= Time.deltaTime;
            // Example: a duration of 3 at 60 fps drops by about 0.0167 a frame and reaches zero
            // after about 180 frames; writing -1 first keeps the timer from firing again.
            if(EffectDuration <= 0)
            {
                EffectDuration = -1;
                SwitchOnLight();
            }
        }
    }

    private void OnDestroy()
    {
        if (FadeCoroutine != null)
        {
            StopCoroutine(FadeCoroutine);
            FadeCoroutine = null;
        }
    }


    /// <summary>
    /// Does nothing unless the game manager and its player exist. Stopping a running quad fade
    /// first keeps it from carrying on over the darkened scene.
    /// </summary>
    public void SwitchOffLight(float Duration = -1)
    {
        if (GameManager.Instance && GameManager.Instance.Shuyan)
        {
            if (FadeCoroutine != null)
            {
                StopCoroutine(FadeCoroutine);
            }

            SetEnabledLightmapAndProbeData(false);
            foreach (Light l in Lights)
                l.intensity = LightIntensityInDark;

            RenderSettings.ambientIntensity = AmbientIntensityInDark;

            // Black ambient while dark; SwitchOnLight restores oldColor at once rather than fading
            // it.
            RenderSettings.ambientLight = new Color(0f, 0f, 0f, 0f);

            if (GameManager.Instance && GameManager.Instance.Shuyan)
            {
                GameManager.Instance.Shuyan.SwitchBlindFightMaterial();
            }

            if (EffectsInDark != null)
            {
                for (int i = 0; i < EffectsInDark.Length; i++)
                {
                    if (EffectsInDark[i] != null)
                    {
                        EffectsInDark[i].SetActive(true);
                    }
                }
            }
            if (EffectsInLight != null)
            {
                for (int i = 0; i < EffectsInLight.Length; i++)
                {
                    if (EffectsInLight[i] != null)
                    {
                        EffectsInLight[i].SetActive(false);
                    }
                }
            }

            EffectDuration = Duration;
        }
    }

    public void SwitchOnLight()
    {
        // Light and ambient intensities fade in coroutines that run alongside the quad fade.
        StartCoroutine(ChangeLightIntensities());

        if (FadeCoroutine != null)
        {
            StopCoroutine(FadeCoroutine);
        }

        RenderSettings.ambientLight = oldColor;
        StartCoroutine(ChangeAmbientIntensity(DefaultAmbientIntensity));

        // With a quad, the baked data comes back inside FadeOutBlockingQuad while the quad is
        // fully black; without one it comes back immediately.
        if (blockingQuad)
        {
            FadeCoroutine = FadeOutBlockingQuad();
            StartCoroutine(FadeCoroutine);
        }
        else
        {
            SetEnabledLightmapAndProbeData(true);
        }

        if (GameManager.Instance && GameManager.Instance.Shuyan)
        {
            GameManager.Instance.Shuyan.ReturnDefaultShaderState();
        }

        if (EffectsInDark != null)
        {
            for (int i = 0; i < EffectsInDark.Length; i++)
            {
                if (EffectsInDark[i] != null)
                {
                    EffectsInDark[i].SetActive(false);
                }
            }
        }
        if (EffectsInLight != null)
        {
            for (int i = 0; i < EffectsInLight.Length; i++)
            {
                if (EffectsInLight[i] != null)
                {
                    EffectsInLight[i].SetActive(true);
                }
            }
        }
    }

    IEnumerator ChangeAmbientIntensity(float TargetValue)
    {
        // Each frame closes 2% of the remaining gap, so the change slows near the target; going
        // from 0.2 toward 1, the first frame gives 0.216. Once within 0.05, the value is set
        // exactly.
        while (Mathf.Abs(RenderSettings.ambientIntensity - TargetValue) > 0.05f)
        {
            RenderSettings.ambientIntensity = Mathf.Lerp(RenderSettings.ambientIntensity, TargetValue, 0.02f);
            yield return null;
        }
        RenderSettings.ambientIntensity = TargetValue;
        yield return null;
    }

    IEnumerator ChangeLightIntensities()
    {
        // Only the first light's gap decides when the loop ends; the other lights are then snapped
        // to their targets below, whatever gap they still have.
        while(Mathf.Abs(Lights[0].intensity - lightIntensities[0]) > 0.05f)
        {
            for (int i = 0; i < Lights.Length; i++)
            {
               Lights[i].intensity = Mathf.Lerp(Lights[i].intensity, lightIntensities[i], 0.02f);
            }
            yield return null;
        }

        for (int i = 0; i < Lights.Length; i++)
        {
            Lights[i].intensity = lightIntensities[i];
        }
        yield return null;
    }


    void SetEnabledBlockingQuad(bool value)
    {
        blockingQuad.SetActive(value);
    }

    IEnumerator FadeOutBlockingQuad()
    {
        // Starts opaque black and restores the baked data behind it, so the lighting swap happens
        // while the quad covers the view.
        Color wantedColor = Color.black;
        blockingQuadMat.color = wantedColor;
        SetEnabledBlockingQuad(true);
        SetEnabledLightmapAndProbeData(true);

        while (wantedColor.a > 0.05f)
        {
            // Alpha shrinks by 2% a frame, so getting from 1 to below 0.05 takes about 149 frames;
            // it is then zeroed and the quad is hidden.
            wantedColor.a = Mathf.Lerp(wantedColor.a, 0, 0.02f);
            blockingQuadMat.color = wantedColor;
            yield return null;
        }
        wantedColor.a = 0;
        blockingQuadMat.color = wantedColor;
        SetEnabledBlockingQuad(false);
        yield return null;
    }

    void SetEnabledLightmapAndProbeData(bool value)
    {
        foreach (GameObject o in objectsToToggle)
            o.SetActive(value);

        // When dark, the lightmaps become a single empty LightmapData and the probes a new empty
        // LightProbes; when lit, the data cached in Awake is put back.
        LightmapSettings.lightmaps = value ? lightmap_data : new LightmapData[] { new LightmapData() };
       LightmapSettings.lightProbes = value ? lightprobe_data : new LightProbes();
    }

}
/// <summary>
/// When a listed object on the Interactables layer enters this trigger, it is moved to the
/// BlockingVolumes layer, which InteractablePushItem treats as an obstacle, and this checker then
/// destroys its own GameObject.
/// </summary>
public class CheckMoveableObjectLocation : MonoBehaviour
{
    public GameObject[] CheckObjectList;

    private int InteractablesLayer;
    private int BlockingVolumesLayer;

    private void Awake()
    {
        InteractablesLayer = LayerMask.NameToLayer("Interactables");
        BlockingVolumesLayer = LayerMask.NameToLayer("BlockingVolumes");
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == InteractablesLayer)
        {
            if (CheckObjectList != null && CheckObjectList.Length > 0)
            {
                for (int i = 0; i < CheckObjectList.Length; i++)
                {
                    if (CheckObjectList[i] != null && CheckObjectList[i] == other.gameObject)
                    {
                        other.gameObject.layer = BlockingVolumesLayer;
                        // Destroy takes effect after the current frame, so the loop still checks
                        // the remaining entries.
                        Destroy(gameObject);
                    }
                }
            }
        }
    }
}
