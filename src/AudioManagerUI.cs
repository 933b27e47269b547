/*
 * Plays interface sounds on a single 2D AudioSource; the first instance is kept across scene loads
 * and later duplicates are destroyed. The source ignores listener pause, so these sounds still
 * play while AudioListener.pause is set; volume comes from the options in Start and is scaled per
 * call.
 */
using UnityEngine;
using System.Collections.Generic;
public class AudioManagerUI : Singleton<AudioManagerUI> {
	public List<SoundClip> sfx;
	public float sfxVolume = 1f;
	
	private AudioSource sfxSource;
	private AudioEchoFilter echo;
	
	protected override void Awake() {
		base.Awake();
		if (Singleton<AudioManagerUI>.instance == this) {
			DontDestroyOnLoad(gameObject);
		} else
			Destroy(gameObject);

		sfxSource = GetComponent<AudioSource>();
		if (!sfxSource)
			sfxSource = gameObject.AddComponent<AudioSource>();
		sfxSource.ignoreListenerPause = true;
		sfxSource.spatialBlend = 0f;

		echo = GetComponent<AudioEchoFilter>();
	}
	
	void Start () {
		sfxVolume = ShuyanSceneManager.Instance.optionsSerializeData.sfxVolume;
		sfxSource.playOnAwake = false;
		sfxSource.loop = false;
		sfxSource.volume = sfxVolume;
	}
	
	void OnDestroy() {
		sfxSource = null;
		echo = null;
		sfx.Clear();
		sfx = null;
	}
	
	/// <summary>
	/// The source volume is set before each play, so the latest call's factor is the one applied.
	/// </summary>
	void PlaySfx(SoundClip clip, float ClipVolume) {
		sfxSource.volume = sfxVolume * ClipVolume;
		sfxSource.PlayOneShot(clip.Clip);
	}
	
	//Static interface
	public static void PlaySfx(SfxType ClipType, float ClipVolume = 1f) {
		// When there is no instance the call does nothing.
		if (Singleton<AudioManagerUI>.Instance != null)
		{
			SoundClip clip = Singleton<AudioManagerUI>.Instance.sfx.Find(a=>a.Type.CompareTo(ClipType)==0);

			if( null == clip ) {
				Debug.LogWarning( string.Format( "Attempt to play \'{0}\' failed. Clip not found.", System.Enum.GetName(typeof(SfxType), ClipType) ) );
				return;
			}

			Singleton<AudioManagerUI>.Instance.PlaySfx(clip, ClipVolume);
		}
	}
	
	public static void Echo(bool enable) {
		Singleton<AudioManagerUI>.Instance.echo.enabled = enable;
	}
}
