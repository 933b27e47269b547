/*
 * Keeps this object's AudioSource volume at myVolume times the options sfxVolume, set in Awake and
 * refreshed every frame, so myVolume 0.5 with sfxVolume 0.8 gives 0.4. AnimSound plays a one-shot
 * clip only while enabled.
 */
using UnityEngine;

public class SFXAudioSource : MonoBehaviour
{
	public float myVolume = 1;

	private AudioSource myAudioSource;

	void Awake()
	{
		myAudioSource = GetComponent<AudioSource>();
		if (myAudioSource != null)
		{
			myAudioSource.volume = myVolume * ShuyanSceneManager.Instance.optionsSerializeData.sfxVolume;
		}
	}

	void Update()
	{
		// in case volume gets modified during run-time
		if (myAudioSource != null)
		{
			myAudioSource.volume = myVolume * ShuyanSceneManager.Instance.optionsSerializeData.sfxVolume;
		}
	}

	public void AnimSound(AudioClip clip)
	{
		if (myAudioSource != null && this.enabled)
		{
			myAudioSource.PlayOneShot(clip);
		}
	}
}
