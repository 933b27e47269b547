/*
 * Tints the screen with a full-screen Image whose alpha reacts to damage. ShowFlash either starts
 * a one-off flash that Update fades out, or, while Shuyan's health is under 30% of her maximum,
 * hands off to PulseFlash, which makes Update pulse the alpha around a base that grows as health
 * falls. The isFlashing and isPulsating flags choose Update's branch, and a pulse clears
 * isFlashing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ScreenFlash : MonoBehaviour
{
    public enum FlashIntensity
    {
        LightFlash, MediumFlash, HeavyFlash
    }
    private Image flashImage;
    private bool isFlashing;
    private bool isPulsating;
    private AnimationCurve pulseCurve;
    private float lightFlashStart = 0.4f;
    private float mediumFlashStart = 0.7f;
    private float heavyFlashStart = 0.9f;
    private float lightFlashDuration = 0.35f;
    private float mediumFlashDuration = 0.6f;
    private float heavyFlashDuration = 1.0f;
    private float currentDuration = 1.0f;
    /// <summary>
    /// Serves two roles: the alpha below which a fading flash snaps to zero, and the base alpha the
    /// pulse swings around; ShowFlash restores 0.025 after PulseFlash raises it.
    /// </summary>
    private float alphaThreshold = 0.025f;

    void Awake()
    {
        flashImage = GetComponent<Image>();
        if (flashImage)
        {
            flashImage.color = new Color(flashImage.color.r, flashImage.color.g, flashImage.color.b, 0.0f);
        }
        CreatePulseCurve();
    }

    void Update()
    {
        if (isFlashing)
        {
            Color tempColor = flashImage.color;
            // Fades one full alpha per currentDuration seconds, so a heavy flash from 0.9 over 1.0
            // s hits the 0.025 cutoff after about 0.875 s, and a light one from 0.4 over 0.35 s
            // after about 0.13 s.
            tempColor.a -= Time.deltaTime / currentDuration;
            if (tempColor.a <= alphaThreshold)
            {
                tempColor.a = 0;
                isFlashing = false;
            }
            flashImage.color = tempColor;
        }
        if (isPulsating)
        {
            if (isFlashing)
            {
                isFlashing = false;
            }
            Color tempColor = flashImage.color;
            // Pulsing ends once health is back at or above 30% of the maximum, clearing the tint;
            // otherwise the curve swings alpha about 0.1 either way around alphaThreshold.
            if (GameManager.Instance.Shuyan.CurrentHealth >=
                (GameManager.Instance.Shuyan.MaxHealth * 0.3f))
            {
                isPulsating = false;
                tempColor.a = 0.0f;
            }
            else
            {
                tempColor.a = alphaThreshold + pulseCurve.Evaluate(Time.time);
            }
            flashImage.color = tempColor;
        }
    }
    public void ShowFlash(FlashIntensity flashIntensity)
    {
        Color currentColor = flashImage.color;
        // Below 30% health the requested intensity is ignored, and the pulse is started or
        // refreshed instead.
        if (GameManager.Instance.Shuyan.CurrentHealth <
            (GameManager.Instance.Shuyan.MaxHealth * 0.3f))
        {
            PulseFlash();
        }
        else {
            switch (flashIntensity)
            {
                case FlashIntensity.LightFlash:
                    currentDuration = lightFlashDuration;
                    currentColor.a = lightFlashStart;
                    break;
                case FlashIntensity.MediumFlash:
                    currentDuration = mediumFlashDuration;
                    currentColor.a = mediumFlashStart;
                    break;
                case FlashIntensity.HeavyFlash:
                    currentDuration = heavyFlashDuration;
                    currentColor.a = heavyFlashStart;
                    break;
                default:
                    break;
            }
            alphaThreshold = 0.025f;
            flashImage.color = currentColor;
            isFlashing = true;
            isPulsating = false;
        }
    }
    private void PulseFlash()
    {
        if (pulseCurve.length == 0)
        {
            CreatePulseCurve();
        }
        Color currentColor = flashImage.color;
        //start pulse when Shuyan's Current Health is below 30% 
        if (GameManager.Instance.Shuyan.CurrentHealth < (GameManager.Instance.Shuyan.MaxHealth * 0.3f))
        {
            // With MaxHealth 100 and CurrentHealth 20 the base becomes 100/20 × 0.1 = 0.5; at 10
            // it would be 1.0, which the clamp cuts to 0.9. At zero health the division is skipped
            // and the previous value is kept.
            if (GameManager.Instance.Shuyan.CurrentHealth > 0)
            {
                //flash inverse proportional to Current Health - closer they are to having no health, more flash they are
                alphaThreshold = (GameManager.Instance.Shuyan.MaxHealth / GameManager.Instance.Shuyan.CurrentHealth) * 0.1f;
            }
            //clamp alpha color tint for the ScreenFlash slightly
            alphaThreshold = Mathf.Clamp(alphaThreshold, 0.0f, 0.9f);
            currentColor.a = alphaThreshold;
            currentDuration = heavyFlashDuration * 3.0f;
        }
        isFlashing = false;
        isPulsating = true;
    }
    private void CreatePulseCurve()
    {
        // One cycle dips to -0.1 at 0.25 s and rises to 0.1 at 0.75 s; PingPong wrap plays
        // Time.time past 1 s back and forth over it.
        pulseCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f),
                                        new Keyframe(0.25f, -0.1f),
                                        new Keyframe(0.75f, 0.1f),
                                        new Keyframe(1.0f, 0.0f));
        pulseCurve.SmoothTangents(0, 1);
        pulseCurve.SmoothTangents(pulseCurve.length - 1, 1);
        pulseCurve.postWrapMode = WrapMode.PingPong;
    }
}
