/*
 * Runs the opening screen. Start makes sure the config and localization singletons exist,
 * schedules the music after musicdelay, and begins a timed coroutine that fades out, shows the
 * loading screen and loads the intro scene. Load is the early-skip path, allowed only after
 * allowskipafter seconds since the scene loaded; it stops the timed coroutine and performs the
 * same loading steps itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadIntroScene : MonoBehaviour
{
    public string introSceneName = "intro";
    public float allowskipafter = 2f;

	public float delay;
	public AudioClip musicclip;
	public float musicdelay;
	public BuildConfig buildConfig;
	IEnumerator loadIntroSceneCoroutine;

	void Start()
	{
        if (Singleton<ConfigFile>.Instance == null)
        {
            var config = new GameObject("Config");
            config.AddComponent<ConfigFile>();
        }
        if (Singleton<LocalizationManager>.Instance == null)
        {
            var config = new GameObject("Localization");
            config.AddComponent<LocalizationManager>();
        }
        if (Singleton<MusicManager>.Instance != null)
            Invoke("StartMusic", musicdelay);


        // When the OS string contains "XP" and Simplified or Traditional Chinese is selected,
        // every Text under this object is switched to the simhei font from Resources.
        if (SystemInfo.operatingSystem.Contains("XP"))
        {
            if (Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.zhs ||
           Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.zht)
            {
                List<Text> textLst = new List<Text>();
                Utilities.FindNodes<Text>(gameObject.transform, textLst, -1);
                foreach (var text in textLst)
                {
                    text.font = Resources.Load<Font>("simhei");
                }
            }
        }

        loadIntroSceneCoroutine = LoadIntro();
        StartCoroutine(loadIntroSceneCoroutine);
	}

	public void StartMusic()
	{
        Singleton<MusicManager>.Instance.Play(musicclip, MusicManager.MusicCategory.Background,
                    0.8f, true, 0);
	}

    public void RailBail()
    {
        // rail sdk bail out
        if (!Singleton<RailSingleton>.Instance.mySuccess)
        {
            Application.Quit();
        }
    }

	IEnumerator LoadIntro()
	{
		// With delay 3, the scene load begins about 3.3 seconds after Start: the delay, then the
		// fadeout bool on the Animator this object must carry, then 0.3 seconds for the fade.
		yield return new WaitForSeconds(delay);
		GetComponent<Animator>().SetBool("fadeout", true);
		yield return new WaitForSeconds(0.3f);
        LoadingScreen.Instance.SetLoadingImageColor(LoadingScreen.Instance.LoadingColorFromIntro);
        LoadingScreen.Instance.Show();
        Singleton<LocalizationManager>.Instance.LoadLevel("intro");
        SceneManager.LoadScene(introSceneName);
	}

    public void Load()
    {
        if (Time.timeSinceLevelLoad > allowskipafter)
        {
            // Stops LoadIntro so it cannot load the scene a second time after this skip.
            StopAllCoroutines();
            LoadingScreen.Instance.SetLoadingImageColor(LoadingScreen.Instance.LoadingColorFromIntro);
            LoadingScreen.Instance.Show();
            Singleton<LocalizationManager>.Instance.LoadLevel("intro");
            SceneManager.LoadScene(introSceneName);
        }
    }
}
