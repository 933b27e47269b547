/*
 * Starts every configured level sound through MusicManager when the level begins. Entries with a
 * positive startDelay go through a coroutine that waits first, the rest play at once, and entries
 * without a clip are skipped. Disabling the component cancels delayed sounds not yet started, and
 * destroying it stops the ambience category.
 */
using System.Collections;
using UnityEngine;

public class LevelAudioSystem : MonoBehaviour
{
	public AudioParameters[] levelAudioParameters;

	void Start()
	{
		PlayAllAudio();
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	void OnDestroy()
	{
		// stop all ambient sounds
		if (MusicManager.Instance)
		{
			MusicManager.Instance.StopMusic(MusicManager.MusicCategory.Ambience, 2);
		}
	}

	void PlayAllAudio()
	{
		if (levelAudioParameters != null && levelAudioParameters.Length > 0)
		{
			for (int i = 0; i < levelAudioParameters.Length; i++)
			{
				if (levelAudioParameters[i] != null && levelAudioParameters[i].audioClip != null)
				{
					if (levelAudioParameters[i].startDelay > 0)
					{
						StartCoroutine(PlayAudioDelayed(levelAudioParameters[i]));
					}
					else
					{
						PlayAudio(levelAudioParameters[i]);
					}
				}
			}
		}
	}

	void PlayAudio(AudioParameters audioParameter)
	{
		if (MusicManager.Instance && audioParameter != null)
		{
			MusicManager.Instance.Play(audioParameter.audioClip, audioParameter.audioCategory,
				audioParameter.audioVolume, audioParameter.loop, audioParameter.fadeTime);
		}
	}

	IEnumerator PlayAudioDelayed(AudioParameters audioParameter)
	{
		if (audioParameter != null)
		{
			yield return new WaitForSeconds(audioParameter.startDelay);
			PlayAudio(audioParameter);
		}
		yield return null;
	}
}

/// <summary>
/// One sound entry set in the Inspector. By default it loops at full volume with a fadeTime of 3,
/// and all of it is passed straight to MusicManager.Play.
/// </summary>
[System.Serializable]
public class AudioParameters
{
	public AudioClip audioClip;
	public MusicManager.MusicCategory audioCategory;
	[Range(0f, 1f)]
	public float audioVolume = 1f;
	public float startDelay;
	public float fadeTime = 3;
	public bool loop = true;
}
