using UnityEngine;

/// <summary>
/// Drives the face's pain, anger and smirk blend shapes. Intensities are blend shape weights (0 to
/// 100). Each change blends in over its blend time, holds for its duration once reached (a duration
/// of 0 or less holds until the next change), then blends back over the same time to rest: zero,
/// or for pain the minimum pain set from the character's health.
/// </summary>
public class FacialController : MonoBehaviour
{
    public SkinnedMeshRenderer FaceRenderer;
    public int PainBlendShape = 0;
    public int AngryBlendShape = 1;
    public int SmirkBlendShape = 2;

    // Blend time used when the minimum pain changes while no pain is shown.
    private const float MinPainBlendTime = 0.5f;

    private class Expression
    {
        public float Weight;
        public float Target;
        public float Speed;
        public float Rest;
        public float HoldTime;
        public float BlendTime;
        public bool Dirty = true;
    }

    // Created with the component, so health changes reaching SetMinPain before Awake are kept.
    private readonly Expression Pain = new Expression();
    private readonly Expression Angry = new Expression();
    private readonly Expression Smirk = new Expression();

    private void Awake()
    {
        if (!FaceRenderer)
        {
            FaceRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        }
    }

    public void ShowPain(float Duration, int Intensity, float BlendTime)
    {
        // Pain never shows below the current minimum.
        Play(Pain, Mathf.Max(Intensity, Pain.Rest), BlendTime, Duration);
    }

    public void SetMinPain(int Intensity)
    {
        bool AtRest = Pain.HoldTime <= 0f && Pain.Target == Pain.Rest;
        Pain.Rest = Mathf.Clamp(Intensity, 0, 100);
        if (AtRest)
        {
            Play(Pain, Pain.Rest, MinPainBlendTime, 0f);
        }
    }

    public void SetAngry(int Intensity, float BlendTime, float Duration)
    {
        Play(Angry, Intensity, BlendTime, Duration);
    }

    public void SetSmirk(int Intensity, float BlendTime, float Duration)
    {
        Play(Smirk, Intensity, BlendTime, Duration);
    }

    private void Play(Expression Face, float Intensity, float BlendTime, float Duration)
    {
        Face.Target = Mathf.Clamp(Intensity, 0f, 100f);
        Face.BlendTime = BlendTime;
        Face.HoldTime = Duration;
        if (BlendTime > 0f)
        {
            Face.Speed = Mathf.Abs(Face.Target - Face.Weight) / BlendTime;
        }
        else
        {
            Face.Weight = Face.Target;
            Face.Dirty = true;
        }
    }

    private void Update()
    {
        Step(Pain, PainBlendShape);
        Step(Angry, AngryBlendShape);
        Step(Smirk, SmirkBlendShape);
    }

    private void Step(Expression Face, int BlendShape)
    {
        if (Face.Weight != Face.Target)
        {
            Face.Weight = Mathf.MoveTowards(Face.Weight, Face.Target, Face.Speed * Time.deltaTime);
            Face.Dirty = true;
        }
        else if (Face.HoldTime > 0f)
        {
            // The hold starts once the target is reached; afterwards the face eases back to rest.
            Face.HoldTime -= Time.deltaTime;
            if (Face.HoldTime <= 0f)
            {
                Play(Face, Face.Rest, Face.BlendTime, 0f);
            }
        }

        if (Face.Dirty && FaceRenderer && BlendShape >= 0)
        {
            FaceRenderer.SetBlendShapeWeight(BlendShape, Face.Weight);
            Face.Dirty = false;
        }
    }
}
