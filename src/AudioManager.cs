/*
 * Plays game sound effects through child AudioSources created in Awake: one looping channel and
 * five one-shot channels. Clips are looked up by SfxType in the sfx list, a random variant is
 * taken from the SoundClip, and volume is sfxVolume times the per-call factor. Awake reads the sfx
 * volume from ShuyanSceneManager options, so that manager must exist first.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : Singleton<AudioManager> {

	public List<SoundClip> sfx;
	public float sfxVolume = 1f;
	
	private AudioSource sfxSource;
	private AudioEchoFilter echo;

	private struct AudioChannel
	{
		public AudioSource audio;
		public GameObject obj;
	}
	/// <summary>
	/// The five one-shot channels; the loop overload of PlaySfx addresses them by the fixed indices
	/// 0 to 4.
	/// </summary>
	private List <AudioChannel> myChannels;
	private AudioChannel myLoopChannel;

	protected override void Awake() {
		base.Awake();

		myChannels = new List<AudioChannel>();
		AudioChannel channel = new AudioChannel();
		channel.obj = new GameObject();
		channel.obj.transform.parent = transform;
		channel.obj.name = "Loop";
		channel.obj.AddComponent<AudioSource>();
		channel.audio = channel.obj.GetComponent <AudioSource> ();
		channel.audio.loop = true;
		myLoopChannel = channel;

		// channel is a struct, so each Add stores a separate copy holding the newly created object
		// and source.
		for (int i=0; i<5; ++i)
		{
			channel.obj = new GameObject();
			channel.obj.transform.parent = transform;
			channel.obj.name = "Audio";
			channel.obj.AddComponent<AudioSource>();
			channel.audio = channel.obj.GetComponent <AudioSource> ();
			channel.audio.loop = false;
			channel.audio.playOnAwake = false;
			channel.audio.volume = sfxVolume;
			myChannels.Add(channel);
		}

		sfxVolume = ShuyanSceneManager.Instance.optionsSerializeData.sfxVolume;



		echo = GetComponent<AudioEchoFilter>();
	}

	void Start() {
	}

	void OnDestroy() {
		echo = null;
		foreach( AudioChannel _audioChannel in myChannels ) {
			_audioChannel.audio.Stop();
			Destroy(_audioChannel.obj);
		}
	}

	/// <summary>
	/// Handles only the loop channel and the one-shot pitch; it does not play a one-shot. A loop
	/// call sets every one-shot channel's pitch to duck, and a non-loop call resets it to 1.
	/// </summary>
	public void PlaySfx(AudioClip clip, float ClipVolume, bool loop, float duck = 1.0f) {

		if( loop ){
			for (int i=0; i<5; ++i) {
				myChannels[i].audio.pitch = duck;
			}
		} else {
			for (int i=0; i<5; ++i) {
				myChannels[i].audio.pitch = 1.0f;
			}
		}

		// We want to loop the clip, so if the loop channel audio is not active, make it so
		if (!myLoopChannel.audio.isPlaying && loop) {
			myLoopChannel.audio.clip = clip;
			myLoopChannel.audio.volume = sfxVolume * ClipVolume;
			myLoopChannel.audio.Play ();
		}
		else if (myLoopChannel.audio.isPlaying && !loop && myLoopChannel.audio.clip == clip) {// We want to stop the loop.
			myLoopChannel.audio.Stop ();
			myLoopChannel.audio.clip = null;
		}
	}

	public void PlaySfx(AudioClip clip, float ClipVolume = 1f) {
		int ii=0;
		foreach( AudioChannel _audioChannel in myChannels ) {
			// Takes the first idle channel; if all five are busy the last one is reused and
			// PlayOneShot layers the new clip over its current sound.
			if( !_audioChannel.audio.isPlaying || ii == myChannels.Count-1) {
				//Check if it's last channel before ForceBuffer


				_audioChannel.audio.volume = sfxVolume * ClipVolume;

				_audioChannel.audio.PlayOneShot(clip);
				break;
			}
			ii++;
		}
	}
	
	//Static interface
	public static void PlaySfx(SfxType ClipType, float ClipVolume = 1f) {
		SoundClip clip = Singleton<AudioManager>.Instance.sfx.Find(a=>a.Type.CompareTo(ClipType)==0);
		if( null == clip ) {
			Debug.LogWarning( string.Format( "Attempt to play \'{0}\' failed. Clip not found.", System.Enum.GetName(typeof(SfxType), ClipType) ) );
			return;
		}

		Singleton<AudioManager>.Instance.PlaySfx(clip.Clip, ClipVolume);
	}

	public static void Echo(bool enable) {
		Singleton<AudioManager>.Instance.echo.enabled = enable;
	}

}

[System.Serializable]
public class SoundClip {
	public SfxType Type;
	public AudioClip[] Clips;
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so with three clips index 0, 1 or 2 is
	/// picked; an empty array logs a warning and gives null.
	/// </summary>
	public AudioClip Clip { get {
			if( Clips.Length == 0 ) {
				Debug.LogWarning("Attempt to play clip but none set");
				return null;
			}
			return Clips[Random.Range(0, Clips.Length)];
		}
	}
}
