/*
 * Mirrors Shuyan's health on this object's Slider and keeps a second feedbackSlider that lags
 * behind after a loss. Start syncs both bars once. Update then re-reads health every frame and
 * shakes on bigger drops. After a pause, it lets the feedback bar slide down to the new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShuyanHealthBar : MonoBehaviour
{

    private Slider HealthSlider;
    public Slider feedbackSlider;

    /// <summary>
    /// Amount taken off the feedback bar per frame, not per second, once waitTimeThreshold seconds
    /// have passed since the last health change.
    /// </summary>
    private float feedbackSpeed = 2.0f;
    private float health;

    private float waitTime = 0.0f;
    private float waitTimeThreshold = 0.5f;

    private float minDamageToShake = 5.0f;
    private CameraShake shakeScript;

    private void Awake()
    {
        HealthSlider = GetComponent<Slider>();
        shakeScript = GetComponent<CameraShake>();
    }
    private void Start()
    {
        if (HealthSlider)
        {
            //Player Values 
            if (Singleton<GameManager>.Instance != null &&
                Singleton<GameManager>.Instance.Shuyan != null)
            {
                HealthSlider.maxValue = Singleton<GameManager>.Instance.Shuyan.MaxHealth;
                HealthSlider.value = Singleton<GameManager>.Instance.Shuyan.CurrentHealth;
                health = Singleton<GameManager>.Instance.Shuyan.CurrentHealth;
            }
            if (feedbackSlider)
            {
                feedbackSlider.minValue = HealthSlider.minValue;
                feedbackSlider.maxValue = HealthSlider.maxValue;
                feedbackSlider.value = health;
            }
        }
    }



    private void Update()
    {
        if (HealthSlider)
        {
            //Player Values 
            if (Singleton<GameManager>.Instance != null &&
                Singleton<GameManager>.Instance.Shuyan != null)
            {
                // Shuyan adds her upgrades' extra health in her own Start, which may come after
                // this one's: both bars keep to her maximum.
                HealthSlider.maxValue = Singleton<GameManager>.Instance.Shuyan.MaxHealth;
                if (feedbackSlider) feedbackSlider.maxValue = HealthSlider.maxValue;
                if (health != GameManager.Instance.Shuyan.CurrentHealth)
                {
                    // Only drops of more than minDamageToShake shake: 100 to 94 shakes, while 100
                    // to 95 or any gain does not.
                    if (shakeScript && health > Singleton<GameManager>.Instance.Shuyan.CurrentHealth &&
                       Mathf.Abs(health - Singleton<GameManager>.Instance.Shuyan.CurrentHealth) > minDamageToShake)
                    {
                        shakeScript.Shake(2000, 0.4f);
                    }

                    HealthSlider.value = Singleton<GameManager>.Instance.Shuyan.CurrentHealth;
                    health = Singleton<GameManager>.Instance.Shuyan.CurrentHealth;
                    // Each change restarts the delay before the feedback bar starts to catch up.
                    waitTime = 0.0f;
                }
            }

            waitTime += Time.deltaTime;
            //Feedback Values
            if (feedbackSlider &&
                feedbackSlider.value != health && waitTime >= waitTimeThreshold)
            {
                // Example: health going from 80 to 61 with feedback at 80 steps 80, 78 … 62, then
                // 60, which is below 61 and is snapped up to it. After a heal the first step
                // already lands below health, so the bar jumps straight up.
                feedbackSlider.value -= feedbackSpeed;


                if (feedbackSlider.value < health)
                {
                    feedbackSlider.value = health;
                    waitTime = 0.0f;
                }
            }
        }
    }


    public void StartPowerEffect(Shuyan.ShuyanSpecialPowers Power)
    {
        // Only InnerHealing sets the Animator's healing flag, while StopPowerEffect clears it
        // whatever the power.
        if (Power == Shuyan.ShuyanSpecialPowers.InnerHealing)
        {
            GetComponent<Animator>().SetBool("healing", true);
        }

    }

    public void StopPowerEffect()
    {
        GetComponent<Animator>().SetBool("healing", false);
    }
}
