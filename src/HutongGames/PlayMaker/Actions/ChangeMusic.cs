/*
 * Sends a one-shot request to the MusicManager and finishes: with a clip it plays that clip in the
 * chosen category, and with no clip it only fades that category's volume.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Shuyan Custom Actions")]
    public class ChangeMusic : FsmStateAction
    {
        public AudioClip music;
        public MusicManager.MusicCategory category;
        public float volume = 0.25f;
        public bool loop = true;
        public float fadeTime = 0.1f;

        public override void OnEnter()
        {
            if (MusicManager.Instance != null && music != null)
            {
                MusicManager.Instance.Play(music, category, volume, loop, fadeTime);
            }
            else if (MusicManager.Instance != null)
            {
                MusicManager.Instance.ChangeVolume(category, volume, fadeTime);
            }
            // Without a MusicManager neither call runs, yet the action still finishes.
            Finish();
        }
    }
}
