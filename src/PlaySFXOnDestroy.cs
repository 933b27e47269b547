/*
 * Plays clip through AudioManager when this object is destroyed, but only while a
 * ShuyanSceneManager instance still exists.
 */
using UnityEngine;

public class PlaySFXOnDestroy : MonoBehaviour
{
	public AudioClip clip;

	void OnDestroy()
	{
		if (clip != null && AudioManager.Instance != null && ShuyanSceneManager.Instance)
		{
			AudioManager.Instance.PlaySfx(clip);   // AudioManager applies the effects volume
		}
	}
}
