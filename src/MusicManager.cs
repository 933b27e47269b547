/*
 * Plays music in four categories, each with an array of AudioSources that Play cycles through, so
 * a new clip starts on a different source than the one fading out. Volumes are stored as unscaled
 * levels from 0 to 1. They are multiplied by the options music volume from ShuyanSceneManager when
 * set, or on each step of a fade. Fades run as coroutines, at most one per source, tracked in
 * fadingAudioSources so that a new fade or an immediate change replaces the running one. With
 * useSnapshots set, Play and StopMusic hand the crossfade to AudioMixer snapshots instead. Other
 * registered sources keep a saved base volume that is scaled by the options music or sound effect
 * volume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : Singleton<MusicManager>
{
	public bool bFromIntro;
	public enum MusicCategory
	{
		Background,
		Action,
		Relax,
		Ambience
	}

	#region Editor Variables

	[Header("Audio Mixer and Snapshots")]
	public UnityEngine.Audio.AudioMixer backgroundMusicMixer;
	public UnityEngine.Audio.AudioMixer actionMusicMixer;
	public UnityEngine.Audio.AudioMixer relaxMusicMixer;
	public UnityEngine.Audio.AudioMixer ambienceMixer;
	/// <summary>
	/// Names looked up with FindSnapshot: the low one by StopMusic, music1 and music2 by Play on
	/// the snapshot path for source index 0 and any other index, and the full one by Play on the
	/// manual path, on the new source's own mixer.
	/// </summary>
	public string musicLowSnapshotName;
	public string musicFullSnapshotName;
	public string music1FullSnapshotName;
	public string music2FullSnapshotName;

	[Header("Audio Sources")]
	public AudioSource[] backgroundAudioSources;
	public AudioSource[] actionAudioSources;
	public AudioSource[] relaxAudioSources;
	public AudioSource[] ambienceAudioSources;
	/// <summary>
	/// When true and the category has a mixer, Play and StopMusic switch snapshots rather than
	/// fading source volumes in coroutines, and the old source is neither faded nor stopped by this
	/// class.
	/// </summary>
	public bool useSnapshots = false;


	#endregion

	#region Private Variables

	/// <summary>
	/// Parallel lists: entry i of the volume list is the volume that source i had when registered,
	/// its base level that SetMusicVolume scales, so both lists must keep the same length and
	/// order.
	/// </summary>
	private List<AudioSource> musicAudioSourceList = new List<AudioSource>();
	private List<float> musicAudioSouceVolumeList = new List<float>();
	/// <summary>
	/// Same pairing as the music lists, scaled by SetSoundFXVolume.
	/// </summary>
	private List<AudioSource> soundFXAudioSourceList = new List<AudioSource>();
	private List<float> soundFXAudioSourceVolumeList = new List<float>();
	/// <summary>
	/// Maps each source to its running fade. CheckAndStartPlayback replaces an entry after stopping
	/// the old coroutine, StopPlayback removes it, and a finished fade removes its own entry, so a
	/// listed source is mid-fade.
	/// </summary>
	private Dictionary<AudioSource, IEnumerator> fadingAudioSources = new Dictionary<AudioSource, IEnumerator>();

	AudioSource currentBackgroundSource = null;
	AudioSource currentActionSource = null;
	AudioSource currentRelaxSource = null;
	AudioSource currentAmbienceSource = null;

	/// <summary>
	/// Unscaled level last asked for in each category, 0 to 1 or 0 after a stop; the volume applied
	/// is this times the options music volume.
	/// </summary>
	float backgroundVol;
	float actionVol;
	float relaxVol;
	float ambienceVol;

	/// <summary>
	/// Index, in each category's array, of the source now in use; Play advances it modulo the array
	/// length.
	/// </summary>
	int currentBackgroundIndex = 0;
	int currentActionIndex = 0;
	int currentRelaxIndex = 0;
	int currentAmbienceIndex = 0;

	#endregion





	protected override void Awake()
	{
		// Only the instance the singleton keeps survives scene loads; any other one destroys its
		// game object, though SetUpInitialParameters still runs for it.
		base.Awake();

		// Make sure this instance isn't a duplicate...
		if (instance == this)
		{
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Destroy(gameObject);
		}

		SetUpInitialParameters();
	}

	void Start()
	{
		// At the start of the game, as soon as the ShuyanSceneManager is set up,
		// grab the saved preferences for music and sfx volumes...
		SetAudioSourceVolumes();
	}


	/// <summary>
	/// Zeroing every category source means none is heard until Play or ChangeVolume raises it; null
	/// arrays and null entries are skipped.
	/// </summary>
	void SetUpInitialParameters()
	{
		// All audio sources should be set to zero volume at first...
		if (backgroundAudioSources != null && backgroundAudioSources.Length > 0)
		{
			for (int i = 0; i < backgroundAudioSources.Length; ++i)
			{
				if (backgroundAudioSources[i] != null)
				{
					backgroundAudioSources[i].volume = 0f;
				}
			}
		}

		if (actionAudioSources != null && actionAudioSources.Length > 0)
		{
			for (int i = 0; i < actionAudioSources.Length; ++i)
			{
				if (actionAudioSources[i] != null)
				{
					actionAudioSources[i].volume = 0f;
				}
			}
		}

		if (relaxAudioSources != null && relaxAudioSources.Length > 0)
		{
			for (int i = 0; i < relaxAudioSources.Length; ++i)
			{
				if (relaxAudioSources[i] != null)
				{
					relaxAudioSources[i].volume = 0f;
				}
			}
		}

		if (ambienceAudioSources != null && ambienceAudioSources.Length > 0)
		{
			for (int i = 0; i < ambienceAudioSources.Length; ++i)
			{
				if (ambienceAudioSources[i] != null)
				{
					ambienceAudioSources[i].volume = 0f;
				}
			}
		}
	}



	void SetAudioSourceVolumes()
	{
		// This should only be called at the start of the game when the ShuyanSceneManager is set up...
		if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
		{
			float vol = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
			SetMusicVolume(vol);

			vol = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.sfxVolume;
			SetSoundFXVolume(vol);
		}
	}

	/// <summary>
	/// musicVol is the options music volume, used as a multiplier on each saved level; for example,
	/// a source registered at 0.5 with musicVol 0.8 plays at 0.4.
	/// </summary>
	public void SetMusicVolume(float musicVol)
	{
		// set all the musicAudioSources to the correct master music volume, using their saved individual volumes...
		for (int i = 0; i < musicAudioSourceList.Count; ++i)
		{
			if (musicAudioSourceList[i] != null)
			{
				musicAudioSourceList[i].volume = musicAudioSouceVolumeList[i] * musicVol;
			}
		}

		// but if there are any music audio sources that aren't yet registered, set their volumes regardless...
		if (currentBackgroundSource)
		{
			// A source mid-fade is skipped, because its coroutine re-reads the options volume on
			// each step and retargets itself.
			if (!fadingAudioSources.ContainsKey(currentBackgroundSource))
			{
				currentBackgroundSource.volume = backgroundVol * musicVol;
			}
			// Raising the master from 0 restarts a current source that is not playing, provided
			// its new volume is above 0.
			if (currentBackgroundSource.volume > 0f && !currentBackgroundSource.isPlaying)
			{
				currentBackgroundSource.Play();
			}
		}

		if (currentActionSource)
		{
			if (!fadingAudioSources.ContainsKey(currentActionSource))
			{
				currentActionSource.volume = actionVol * musicVol;
			}
			if (currentActionSource.volume > 0f && !currentActionSource.isPlaying)
			{
				currentActionSource.Play();
			}
		}
		
		if (currentRelaxSource)
		{
			if (!fadingAudioSources.ContainsKey(currentRelaxSource))
			{
				currentRelaxSource.volume = relaxVol * musicVol;
			}
			if (currentRelaxSource.volume > 0f && !currentRelaxSource.isPlaying)
			{
				currentRelaxSource.Play();
			}
		}

		if (currentAmbienceSource)
		{
			if (!fadingAudioSources.ContainsKey(currentAmbienceSource))
			{
				currentAmbienceSource.volume = ambienceVol * musicVol;
			}
			if (currentAmbienceSource.volume > 0f && !currentAmbienceSource.isPlaying)
			{
				currentAmbienceSource.Play();
			}
		}
	}

	/// <summary>
	/// Works like SetMusicVolume but only for registered sound effect sources; category sources are
	/// not touched.
	/// </summary>
	public void SetSoundFXVolume(float soundVolume)
	{
		// set all the soundFXAudioSources to the correct master sound fx volume, using their saved individual volumes...
		for (int i = 0; i < soundFXAudioSourceList.Count; ++i)
		{
			if (soundFXAudioSourceList[i] != null)
			{
				soundFXAudioSourceList[i].volume = soundFXAudioSourceVolumeList[i] * soundVolume;
			}
		}
	}

	/// <summary>
	/// volume is the unscaled level, clamped to 0 to 1, and a fadeTime of 0 or less switches at
	/// once. The method returns early only for a null clip or when Background already plays this
	/// clip.
	/// </summary>
	public void Play(AudioClip newClip, MusicCategory category, float volume = 1f, bool loopMusic = true, float fadeTime = 2f)
	{
		if (null == newClip)
		{
			Debug.LogError("cannot play null clip");
			return;
		}

		AudioSource oldSource = null;
		AudioSource newSource = null;
		
		volume = Mathf.Clamp01(volume);

		UnityEngine.Audio.AudioMixer mixer = null;
		string snapshot = string.Empty;

		switch (category)
		{
		case MusicCategory.Background:
			if (null == currentBackgroundSource)
			{
				currentBackgroundIndex = 0;
			}
			else
			{
				// Only Background checks for the same clip, and then only changes its level; the
				// other categories move to the next source even for an identical clip.
				if (currentBackgroundSource.clip == newClip && currentBackgroundSource.isPlaying)
				{
					if (backgroundVol != volume)
					{
						backgroundVol = volume;
						ChangeVolume(category, volume, fadeTime);
					}
					
					return;
				}
				
				// Pre-increment then wrap: with two sources the index goes 0, 1, 0, 1. With one
				// source, old and new are the same, and the fade-in below replaces the fade-out in
				// fadingAudioSources. Each array needs at least one source for the modulo and
				// index.
				currentBackgroundIndex = ++currentBackgroundIndex % backgroundAudioSources.Length;
			}
			
			oldSource = currentBackgroundSource;
			currentBackgroundSource = backgroundAudioSources[currentBackgroundIndex];
			newSource = currentBackgroundSource;
			
			backgroundVol = volume;
			mixer = backgroundMusicMixer;
			// Index 0 picks the music1 snapshot and any other index music2, so with two sources
			// the mixer alternates between them.
			snapshot = currentBackgroundIndex == 0 ? music1FullSnapshotName : music2FullSnapshotName;
			break;
			
		case MusicCategory.Action:
			if (null == currentActionSource)
			{
				currentActionIndex = 0;
			}
			else
			{
				currentActionIndex = ++currentActionIndex % actionAudioSources.Length;
			}
			
			oldSource = currentActionSource;
			currentActionSource = actionAudioSources[currentActionIndex];
			newSource = currentActionSource;
			
			actionVol = volume;
			mixer = actionMusicMixer;
			snapshot = currentActionIndex == 0 ? music1FullSnapshotName : music2FullSnapshotName;
			break;
			
		case MusicCategory.Relax:
			if (null == currentRelaxSource)
			{
				currentRelaxIndex = 0;
			}
			else
			{
				currentRelaxIndex = ++currentRelaxIndex % relaxAudioSources.Length;
			}
			oldSource = currentRelaxSource;
			currentRelaxSource = relaxAudioSources[currentRelaxIndex];
			newSource = currentRelaxSource;
			
			relaxVol = volume;
			mixer = relaxMusicMixer;
			snapshot = currentRelaxIndex == 0 ? music1FullSnapshotName : music2FullSnapshotName;
			break;
			
		case MusicCategory.Ambience:
			if (null == currentAmbienceSource)
			{
				currentAmbienceIndex = 0;
			}
			else
			{
				currentAmbienceIndex = ++currentAmbienceIndex % ambienceAudioSources.Length;
			}
			
			oldSource = currentAmbienceSource;
			currentAmbienceSource = ambienceAudioSources[currentAmbienceIndex];
			newSource = currentAmbienceSource;
			
			ambienceVol = volume;
			mixer = ambienceMixer;
			snapshot = currentAmbienceIndex == 0 ? music1FullSnapshotName : music2FullSnapshotName;
			break;
			
		default:
			{
				oldSource = null;
				newSource = null;
				mixer = null;
				break;
			}
		}

		// Snapshot path: the new source starts at its level times the options volume, and the
		// mixer transition over fadeTime does the crossfade.
		if (useSnapshots && null != mixer)
		{
			newSource.clip = newClip;
			newSource.loop = loopMusic;
			if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
			{
				volume *= Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
			}
			newSource.volume = volume;
			newSource.Play();
			
			UnityEngine.Audio.AudioMixerSnapshot targetSnapshot = mixer.FindSnapshot(snapshot);
			if (targetSnapshot != null)
			{
				targetSnapshot.TransitionTo(fadeTime);
			}
		}
		else
		{
			// in case the oldSource was not fully faded out, stop it before starting the new playback
			if (oldSource != null && oldSource.isPlaying)
			{
				// With no fade time, the old source is silenced and stopped at once; otherwise it
				// fades to 0 and is left playing silently.
				if (fadeTime <= 0f)
				{
					oldSource.volume = 0f;
					oldSource.Stop();
				}
				else
				{
					IEnumerator fadeOut = AudioPlayback(oldSource, 0, fadeTime);
					CheckAndStartPlayback(oldSource, fadeOut);
				}
			}
			
			if (newSource != null)
			{
				// If the new source routes through a mixer, that mixer jumps at once to the
				// snapshot named by musicFullSnapshotName.
				if (newSource.outputAudioMixerGroup != null
					&& newSource.outputAudioMixerGroup.audioMixer != null)
				{
					UnityEngine.Audio.AudioMixerSnapshot musicSnapshot = newSource.outputAudioMixerGroup.audioMixer.FindSnapshot(musicFullSnapshotName);
					if (musicSnapshot)
					{
						musicSnapshot.TransitionTo(0);
					}
				}
				
				newSource.clip = newClip;
				newSource.loop = loopMusic;
				
				if (fadeTime <= 0f)
				{
					if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
					{
						volume *= Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
					}
					// Any running fade on the source is stopped first, or it would keep moving the
					// volume set here.
					StopPlayback(newSource);
					newSource.volume = volume;
					newSource.Play();
				}
				else
				{
					// The fade starts from the source's current volume, 0 after
					// SetUpInitialParameters or a finished fade-out, and rises to the unscaled
					// volume times the options volume.
					newSource.Play();
					IEnumerator fadeIn = AudioPlayback(newSource, volume, fadeTime);
					CheckAndStartPlayback(newSource, fadeIn);
				}
			}
		}
	}

	/// <summary>
	/// StartCoroutine runs the new fade up to its first yield at once, so a fade with fadeTime 0
	/// reaches its final volume inside this call.
	/// </summary>
	void CheckAndStartPlayback(AudioSource audioSource, IEnumerator playbackCoroutine)
	{
		if (null == audioSource || null == playbackCoroutine)
		{
			return;
		}

		IEnumerator value = null;
		if (fadingAudioSources.TryGetValue(audioSource, out value))
		{
			if (value != null)
			{
				StopCoroutine(value);
				value = null;
			}
			
			fadingAudioSources[audioSource] = playbackCoroutine;
		}
		else
		{
			fadingAudioSources.Add(audioSource, playbackCoroutine);
		}

		StartCoroutine(playbackCoroutine);
	}

	/// <summary>
	/// Stops the source's running fade, if any, so that a volume set at once is not faded over.
	/// </summary>
	void StopPlayback(AudioSource audioSource)
	{
		IEnumerator value = null;
		if (fadingAudioSources.TryGetValue(audioSource, out value))
		{
			StopCoroutine(value);
			fadingAudioSources.Remove(audioSource);
		}
	}

	/// <summary>
	/// Fades toward targetVol times the options volume and starts the source if it is stopped. Each
	/// step adds the remaining distance times timestep divided by the remaining time, which makes
	/// the fade linear. For example, from 0 to 1 over 2 with timestep 0.02, the first step adds 1 ×
	/// 0.01 and the next adds 0.99 × 0.02 / 1.98, also 0.01, giving 100 equal steps.
	/// </summary>
	IEnumerator AudioPlayback(AudioSource audioSource, float targetVol, float fadeTime)
	{
		if (audioSource != null)
		{
			float optionsMusicVol = 1f;
			if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
			{
				optionsMusicVol = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
			}
			// The fade runs on the unscaled level, as targetVol is; the source plays it times the
			// options volume.
			float currentVol = optionsMusicVol > 0f ? audioSource.volume / optionsMusicVol : 0f;
			float target = targetVol * optionsMusicVol;
			if (!audioSource.isPlaying)
			{
				audioSource.Play();
			}

			// timestep is different if we are wiping in or out the music - use the timestep of the longest one to run in sync
			float timestep = Time.unscaledDeltaTime;
			// A zero delta would leave the fade stuck, so fixedDeltaTime is used instead. timestep
			// is read only once, so the fade's length is counted in frames at this first value.
			if (0 == timestep)
			{
				timestep = Time.fixedDeltaTime;
			}
			// The loop ends once the volume is within 0.001 of the target, or once the fade time
			// is used up.
			while (Mathf.Abs(audioSource.volume - target) > 0.001f && fadeTime > 0)
			{
				// Each step covers its share of what is left, the last (shorter) one reaching the
				// target exactly rather than overshooting it.
				currentVol += (targetVol - currentVol) * Mathf.Min(1f, timestep / fadeTime);
				fadeTime -= timestep;
				audioSource.volume = currentVol * optionsMusicVol;
				// If the options volume changes mid-fade, the unscaled level carries on and only
				// the scale and the target change.
				if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null &&
				    optionsMusicVol != Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume)
				{
					optionsMusicVol = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
					target = targetVol * optionsMusicVol;
				}
				yield return new WaitForEndOfFrame();
			}
			// The source snaps to the exact target and the fade drops its entry; a fade to 0
			// leaves the source playing, not stopped.
			audioSource.volume = target;
			fadingAudioSources.Remove(audioSource);
		}
		
		yield return null;
	}

	/// <summary>
	/// The current volume is saved as the source's base level before the options scaling below is
	/// applied, so a later SetMusicVolume gives the same result. Registering a source twice adds
	/// two entries.
	/// </summary>
	public void RegisterAudioSource(AudioSource audioSource, bool isSoundFX = false)
	{
		if (audioSource)
		{
			if (isSoundFX)
			{
				soundFXAudioSourceList.Add(audioSource);
				soundFXAudioSourceVolumeList.Add(audioSource.volume);
			}
			else
			{
				musicAudioSourceList.Add(audioSource);
				musicAudioSouceVolumeList.Add(audioSource.volume);
			}
			// The options' volume applies from the start, not only from the next slider move.
			if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
			{
				OptionsSerialize options = Singleton<ShuyanSceneManager>.Instance.optionsSerializeData;
				audioSource.volume *= isSoundFX ? options.sfxVolume : options.musicVolume;
			}
		}
	}

	/// <summary>
	/// Immediate changes are scaled by the options volume here; fades pass the unscaled level and
	/// let AudioPlayback scale it.
	/// </summary>
	public void ChangeVolume(MusicCategory category, float volume, float fadeTime = 2)
	{
		AudioSource audioSource = null;
		volume = Mathf.Clamp01(volume);
		
		switch (category)
		{
		case MusicCategory.Background:
			audioSource = currentBackgroundSource;
			backgroundVol = volume;
			break;
			
		case MusicCategory.Action:
			audioSource = currentActionSource;
			actionVol = volume;
			break;
			
		case MusicCategory.Relax:
			audioSource = currentRelaxSource;
			relaxVol = volume;
			break;
			
		case MusicCategory.Ambience:
			audioSource = currentAmbienceSource;
			ambienceVol = volume;
			break;
			
		default:
			audioSource = null;
			break;
		}

		if (audioSource != null)
		{
			if (fadeTime <= 0)
			{
				if (Singleton<ShuyanSceneManager>.Instance && Singleton<ShuyanSceneManager>.Instance.optionsSerializeData != null)
				{
					volume *= Singleton<ShuyanSceneManager>.Instance.optionsSerializeData.musicVolume;
				}
				StopPlayback(audioSource);
				audioSource.volume = volume;
			}
			else
			{
				IEnumerator updateCoroutine = AudioPlayback(audioSource, volume, fadeTime);
				CheckAndStartPlayback(audioSource, updateCoroutine);
			}
		}
	}

	/// <summary>
	/// Zeroing the category level keeps the source silent on a later SetMusicVolume rather than
	/// restoring the old level.
	/// </summary>
	public void StopMusic(MusicCategory category, float fadeTime = 2)
	{
		AudioSource audioSource = null;
		UnityEngine.Audio.AudioMixer mixer = null;
		UnityEngine.Audio.AudioMixerSnapshot snapshot = null;

		// as we will be fading out, change the playback volume value in the audiosource to 0
		switch (category)
		{
		case MusicCategory.Background:
			audioSource = currentBackgroundSource;
			backgroundVol = 0f;
			mixer = backgroundMusicMixer;
			break;
			
		case MusicCategory.Action:
			audioSource = currentActionSource;
			actionVol = 0f;
			mixer = actionMusicMixer;
			break;
			
		case MusicCategory.Relax:
			audioSource = currentRelaxSource;
			relaxVol = 0f;
			mixer = relaxMusicMixer;
			break;
			
		case MusicCategory.Ambience:
			audioSource = currentAmbienceSource;
			ambienceVol = 0f;
			mixer = ambienceMixer;
			break;
			
		default:
			audioSource = null;
			mixer = null;
			snapshot = null;
			break;
		}
		if (useSnapshots && null != mixer)
		{
			// This path only moves the mixer to the low snapshot; source volumes and playback are
			// left untouched.
			snapshot = mixer.FindSnapshot(musicLowSnapshotName);
			if (snapshot)
			{
				snapshot.TransitionTo(fadeTime);
			}
		}
		else
		{
			// only fade out manually if muscic source is on and is playing - else leave it alone...
			if (audioSource != null && audioSource.volume > 0f && audioSource.isPlaying)
			{
				IEnumerator stopCoroutine = AudioPlayback(audioSource, 0, fadeTime);
				CheckAndStartPlayback(audioSource, stopCoroutine);
			}
		}
	}
	
	/// <summary>
	/// An immediate stop halts every registered music source as well as the four current ones. A
	/// timed stop goes through StopMusic for each category, so the snapshot path applies there, and
	/// faded sources keep playing at zero volume.
	/// </summary>
	public void StopAllMusic(float fadeTime = 2f)
	{
		if (fadeTime <= 0f)
		{
			// can also just stop all audio sources that have been registered with this music manager...
			for (int i = 0; i < musicAudioSourceList.Count; ++i)
			{
				if (musicAudioSourceList[i] != null)
				{
					musicAudioSourceList[i].Stop();
				}
			}

			if (currentBackgroundSource)
			{
				backgroundVol = 0f;
				currentBackgroundSource.volume = 0f;
				currentBackgroundSource.Stop();
			}

			if (currentActionSource)
			{
				actionVol = 0f;
				currentActionSource.volume = 0f;
				currentActionSource.Stop();
			}
			
			if (currentRelaxSource)
			{
				relaxVol = 0f;
				currentRelaxSource.volume = 0f;
				currentRelaxSource.Stop();
			}

			if (currentAmbienceSource)
			{
				ambienceVol = 0f;
				currentAmbienceSource.volume = 0f;
				currentAmbienceSource.Stop();
			}
		}
		else
		{
			// if there is an actual fade time, need to do it manually for each audio source...
			StopMusic(MusicCategory.Background, fadeTime);
			StopMusic(MusicCategory.Action, fadeTime);
			StopMusic(MusicCategory.Relax, fadeTime);
			StopMusic(MusicCategory.Ambience, fadeTime);
		}
	}
}
