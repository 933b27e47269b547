/*
 * Drives a loading overlay that persists across scene changes. The first instance registers itself
 * as Instance and is kept across loads, and later copies destroy themselves. Callers set the image
 * or its colour, call Show, optionally push progress and a scene name, then call Hide. Hide also
 * clears the image, so image setup must come after each Hide. While showing without progress mode,
 * Update spins LoadingSpin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
#region PUBLIC VARIABLES
	/// <summary>
	/// If these values are passed to SetLoadingImage as ints, None (0) gives a plain black image
	/// and MarketPlace (1) picks the first sprite.
	/// </summary>
	public enum LoadingSceneIndex
	{
		None            = 0,
		MarketPlace     = 1,
		TrainingArena   = 2,
		BambooArena     = 3,
		WallGate        = 4,
		PalaceTunnels   = 5,
		PalaceHallway   = 6,
		EmpressChamber  = 7,
		PalaceRedRoom   = 8,
		ThroneRoom      = 9,
		MarketPlaceRuined = 10,
		WallGateDestroyed = 11,
		ForestMountainPass = 12,
		MountainTempleTraining = 13,
		Cliffside = 14,
		WhiteTigerTemple = 15,
		PhoenixHead = 16
	}

	public Image BlackBackgroundImage;
	public Image LoadingImage;
	public Image LoadingSpin;
	public GameObject LoadingText;
	public Slider LoadingSlider;
	public Text LoadingLocationNameText;
	public Text LoadingSceneNameText;
	public GameObject LoadingNameSeparator;
	public Sprite[] LoadingSceneImages;

	[HideInInspector]
	public bool showLoadingProgress = false;

	/// <summary>
	/// LoadIntroScene applies this colour before Show; its 0.2 alpha leaves the image mostly
	/// see-through.
	/// </summary>
	public Color LoadingColorFromIntro = new Color(0, 0, 0, 0.2f);
#endregion

	private static LoadingScreen instance = null;

	public static LoadingScreen Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Drives both the spin in Update and the loop in LoadingAnimation.
	/// </summary>
	private bool showing = false;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		Hide();

		if (LoadingSceneImages == null || LoadingSceneImages.Length == 0)
		{
			Debug.LogWarning("LoadingSceneImages is not set");
		}
	}

	void OnDestroy()
	{
		if (LoadingSceneImages != null)
		{
			LoadingSceneImages = null;
		}

		// Only the registered instance clears Instance, so a destroyed duplicate leaves the live
		// one in place.
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Degrees per second on unscaled time, so the spinner keeps turning when Time.timeScale is 0;
	/// half a second adds 30 degrees.
	/// </summary>
	const float LOADING_SPIN_SPEED = 60;
	void Update()
	{
		if (showing && !showLoadingProgress)
		{
			Vector3 rotation = LoadingSpin.transform.localEulerAngles;
			rotation.z += LOADING_SPIN_SPEED * Time.unscaledDeltaTime;
			LoadingSpin.transform.localEulerAngles = rotation;
		}
	}

	public void Show()
	{
        if (SystemInfo.operatingSystem.Contains("XP"))
        {
            if(Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.zhs || 
                Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.zht )
            {
                List<Text> textLst = new List<Text>();
                Utilities.FindNodes<Text>(gameObject.transform, textLst, -1);
                foreach (var text in textLst)
                {
                    text.font = Resources.Load<Font>("simhei");
                }
            }
        }

        // The black backing is turned on only when LoadingImage already has a sprite, so a
        // colour-only image such as the intro tint shows without it.
        if (BlackBackgroundImage)
		{
			BlackBackgroundImage.gameObject.SetActive(false);
		}

		if (LoadingImage)
		{
			LoadingImage.gameObject.SetActive(true);
			if (LoadingImage.sprite != null && BlackBackgroundImage)
			{
				BlackBackgroundImage.gameObject.SetActive(true);
			}
		}

		if (LoadingSpin && !showLoadingProgress)
		{
			LoadingSpin.gameObject.SetActive(true);
		}

		if (LoadingText)
		{
			LoadingText.SetActive(true);
			// LoadingText is expected to carry a LocalizationTextUI component, and that component
			// is refreshed on every Show.
			LoadingText.GetComponent<LocalizationTextUI>().ForceUpdate();
		}
		showing = true;
	}

	public void Hide()
	{
		if (LoadingImage)
		{
			LoadingImage.gameObject.SetActive(false);
		}

		if (LoadingSpin)
		{
			LoadingSpin.gameObject.SetActive(false);
		}

		if (LoadingText)
		{
			LoadingText.SetActive(false);
		}

		if (LoadingSlider)
		{
			// The slider, texts and image are reset here, so the next Show starts with zero
			// progress, no names and a black image.
			LoadingSlider.value = 0;
			LoadingSlider.gameObject.SetActive(false);
		}

		if (LoadingLocationNameText)
		{
			LoadingLocationNameText.text = string.Empty;
			LoadingLocationNameText.gameObject.SetActive(false);
		}

		if (LoadingSceneNameText)
		{
			LoadingSceneNameText.text = string.Empty;
			LoadingSceneNameText.gameObject.SetActive(false);
		}

		if (LoadingNameSeparator)
		{
			LoadingNameSeparator.SetActive(false);
		}

		if (BlackBackgroundImage)
		{
			BlackBackgroundImage.gameObject.SetActive(false);
		}

		showing = false;

		ResetLoadingImage();
	}

	IEnumerator LoadingAnimation()
	{
		while (showing)
		{
			Vector3 rotation = LoadingSpin.transform.localEulerAngles;
			rotation.z += 5;
			LoadingSpin.transform.localEulerAngles = rotation;
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// imageIndex is 1-based: with three sprites, index 3 shows element 2. Index 0, index 4 or a
	/// null slot keeps the current sprite and only sets the colour to black.
	/// </summary>
	public void SetLoadingImage(int imageIndex)
	{
		if (LoadingImage)
		{
			if (LoadingSceneImages != null && LoadingSceneImages.Length > 0 && imageIndex > 0 &&
				(imageIndex - 1) < LoadingSceneImages.Length && LoadingSceneImages[imageIndex - 1] != null)
			{
				LoadingImage.sprite = LoadingSceneImages[imageIndex - 1];
				LoadingImage.color = Color.white;
			}
			else
			{
				LoadingImage.color = Color.black;
			}
		}
	}

	public void SetLoadingImageColor(Color loadingColor)
	{
		if (LoadingImage)
		{
            LoadingImage.color = loadingColor;
		}
	}

	public void ResetLoadingImage()
	{
		if (LoadingImage)
		{
			LoadingImage.sprite = null;
			LoadingImage.color = Color.black;
		}
	}

	public void SetLoadingAmount(float amount)
	{
		if (LoadingSlider)
		{
			// The first progress update reveals the slider, and Hide turns it off again.
			if (!LoadingSlider.gameObject.activeSelf)
			{
				LoadingSlider.gameObject.SetActive(true);
			}
			LoadingSlider.value = amount;
		}
	}

	/// <summary>
	/// Splits at the first ';' into location and scene name. "Palace;Throne Room" shows both parts
	/// plus the separator, "Palace" shows only the location, and "a;b;c" puts "b;c" in the scene
	/// text. Nothing is shown if LoadingLocationNameText is missing.
	/// </summary>
	public void SetLoadingSceneName(string sceneName)
	{
		if (LoadingLocationNameText && !string.IsNullOrEmpty(sceneName))
		{
			char[] separator = { ';' };
			string[] split = sceneName.Split(separator, 2);
			if (!string.IsNullOrEmpty(split[0]))
			{
				LoadingLocationNameText.text = split[0];
				LoadingLocationNameText.gameObject.SetActive(true);
			}

			if (LoadingSceneNameText != null && split.Length > 1 && !string.IsNullOrEmpty(split[1]))
			{
				LoadingSceneNameText.text = split[1];
				LoadingSceneNameText.gameObject.SetActive(true);

				if (LoadingNameSeparator != null)
				{
					LoadingNameSeparator.SetActive(true);
				}
			}
		}
	}
}
