/*
 * Hands this object's AudioSource to MusicManager in Awake, marked as a sound effect or not by
 * isSoundFX.
 */
using UnityEngine;

public class RegisterAudioSource : MonoBehaviour
{
	public bool isSoundFX;

	void Awake()
	{
		AudioSource audioSrc = GetComponent<AudioSource>();
		if (audioSrc && MusicManager.Instance)
		{
			MusicManager.Instance.RegisterAudioSource(audioSrc, isSoundFX);
		}
	}
}
