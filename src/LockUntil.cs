/*
 * Shows a button as locked or unlocked. Unlocked means full colour with the overlay hidden; locked
 * means half-grey with the overlay shown. The status is set on Start and again each time
 * UpdateLockStatus is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockUntil : MonoBehaviour 
{

	public Button button;
	public Image image;
	public Text label;
	public Image LockOverlay;
	
	public int unlockEpisode;
	public int unlockScene;

    public BuildConfig buildConfig;

	// Use this for initialization
	void Start () 
	{
		UpdateLockStatus();
	}

	public bool IsLocked()
	{
        // A build config with modes unlocked overrides everything. Otherwise an unlockEpisode of 0
        // or less never locks, and a positive one locks until that episode's scene has been
        // viewed.
        if( buildConfig && !buildConfig.modesLocked)
        {
            return false;
        }
		return (unlockEpisode > 0 && !ShuyanSceneManager.Instance.IsSceneViewed(unlockEpisode, unlockScene));
	}
	public void UpdateLockStatus()
	{
		
		if (!IsLocked())
		{
			if (image != null)
			{
				image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			if (label != null)
			{
				label.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			if(LockOverlay != null)
			{
				LockOverlay.enabled = false;
			}
		}
		else
		{
			if (image != null)
			{
				image.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			}
			if (label != null)
			{
				label.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			}
			if(LockOverlay != null)
			{
				LockOverlay.enabled = true;
			}
		}
	}
}
