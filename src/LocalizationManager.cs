/*
 * Loads key/value text tables for the chosen language from the streaming assets folder and answers
 * string lookups, with a per-level table taking precedence over a general one. Awake keeps the
 * registered instance across scene loads, then picks the language from a single-language build
 * setting, the saved option, or the system language. SetLanguage stores and saves the choice and
 * reloads the general table from four files. LoadLevel reloads the level table, and
 * LevelLoadComplete shows when that read has finished. Both loads run as coroutines, so GetValue
 * can return empty strings until they complete.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class LocalizationManager : Singleton<LocalizationManager>
{
    /// <summary>
    /// The enum names double as folder names under Localization, and their int values are what the
    /// options data stores.
    /// </summary>
    public enum LANGUAGE { en, zht, zhs, xxx };

    /// <summary>
    /// The per-scene table is cleared on every real LoadLevel and is consulted before
    /// myGeneralDict.
    /// </summary>
    private Dictionary<string, string> myLevelDict;
    private Dictionary<string, string> myGeneralDict;
    private LANGUAGE myCurrentLanguage;
    private string myCurrentSceneName;
    private string myCurrentURL;
    public bool LevelLoadComplete;

	// ---------------------------------------------------
	protected override void Awake ()
	{
        base.Awake();

        // Only the registered instance survives scene changes; any other copy's GameObject is
        // destroyed.
        if (Singleton<LocalizationManager>.instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        myGeneralDict = new Dictionary<string, string>();
        myLevelDict = new Dictionary<string, string>();

        // Check here for English only build setup!
        if ((GameManager.Instance != null && GameManager.Instance.buildConfig != null && GameManager.Instance.buildConfig.languages == BuildConfig.LANGUAGE.ENGLISH_ONLY) ||
            (ShuyanSceneManager.Instance != null && ShuyanSceneManager.Instance.buildConfig != null && ShuyanSceneManager.Instance.buildConfig.languages == BuildConfig.LANGUAGE.ENGLISH_ONLY))
        {
            // A single-language setting on either GameManager's or ShuyanSceneManager's build
            // config forces the language and skips the saved option.
            SetLanguage(LANGUAGE.en);
            return;
        }
        // Check here for Simplified Chinese only build setup!
        else if ((GameManager.Instance != null && GameManager.Instance.buildConfig != null && GameManager.Instance.buildConfig.languages == BuildConfig.LANGUAGE.SIMPLIFIED_ONLY) ||
            (ShuyanSceneManager.Instance != null && ShuyanSceneManager.Instance.buildConfig != null && ShuyanSceneManager.Instance.buildConfig.languages == BuildConfig.LANGUAGE.SIMPLIFIED_ONLY))
        {
            SetLanguage(LANGUAGE.zhs);
            return;
        }

        // Options are loaded from storage first so the saved index is current. A negative index
        // means no language was chosen, and the system language decides: Chinese or Simplified
        // Chinese maps to zhs, Traditional to zht, and anything else to en.
        ShuyanSceneManager.Instance.optionsSerializeData.LoadOptions();
        LANGUAGE curLang = (LANGUAGE)ShuyanSceneManager.Instance.optionsSerializeData.language;
        if (curLang < 0)
        {
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                SetLanguage(LANGUAGE.zhs);
            }
            else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                SetLanguage(LANGUAGE.zht);
            }
            else
            {
                SetLanguage(LANGUAGE.en);
            }
        }
        else
        {
            SetLanguage(curLang);
        }
	}

    public static void SetExport(bool value)
    {

    }

    /// <summary>
    /// Reads the language from the config file rather than the options data. An empty value is
    /// filled from the system language and written back. The known codes map to their enum values,
    /// and any other text falls back to en without being written.
    /// </summary>
    private void DoWindowsConfig()
    {
        string cfgLanguage = ConfigFile.Instance.Get("Language");
        if (cfgLanguage == string.Empty)  // If cfg does not have a language value:
        {
            // Set language according to OS language.
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)  // Simplified Chinese
            {
                SetLanguage(LANGUAGE.zhs);
                ConfigFile.Instance.Set("Language", "zhs");
            }
            else if(Application.systemLanguage == SystemLanguage.ChineseTraditional)  // Traditional Chinese
            {
                SetLanguage(LANGUAGE.zht);
                ConfigFile.Instance.Set("Language", "zht");
            }
            else  // Everything else goes to default value English
            {
                SetLanguage(LANGUAGE.en);
                ConfigFile.Instance.Set("Language", "en");
            }
        }
        else if (cfgLanguage == "xxx")
        {
            SetLanguage(LANGUAGE.xxx);
        }
        else if (cfgLanguage == "zhs")
        {
            SetLanguage(LANGUAGE.zhs);
        }
        else if (cfgLanguage == "zht")
        {
            SetLanguage(LANGUAGE.zht);
        }
        else
        {
            SetLanguage(LANGUAGE.en);
        }
    }

    public void SetLanguage(LocalizationManager.LANGUAGE lang)
    {
        myCurrentLanguage = lang;
        // Clearing the scene name makes the next LoadLevel reload even the same scene, so the
        // level table comes back in the new language.
        myCurrentSceneName = null;
        // Every call writes the options file, including the calls Awake makes at startup.
        ShuyanSceneManager.Instance.optionsSerializeData.language = (int)lang;
        ShuyanSceneManager.Instance.optionsSerializeData.SaveOptions();
        LoadGeneralDictionary();        
    }

    public LocalizationManager.LANGUAGE GetLanguage()
    {
        return myCurrentLanguage;
    }

    private void LoadGeneralDictionary()
    {
        // The general table is emptied at once, so lookups that miss the level table return empty
        // until the files arrive.
        myGeneralDict.Clear();
        string generalDictionaryFilePath = Application.streamingAssetsPath + "/Localization/" + myCurrentLanguage.ToString() + "/GeneralDictionary.txt";
        string uiDictionaryFilePath = Application.streamingAssetsPath + "/Localization/" + myCurrentLanguage.ToString() + "/UIDictionary.txt";
        string seqAndLoadNameDictionaryFilePath = Application.streamingAssetsPath + "/Localization/" + myCurrentLanguage.ToString() + "/SeqAndLoadingNamesDictionary.txt";
        string movesUpgradesDictionaryFilePath = Application.streamingAssetsPath + "/Localization/" + myCurrentLanguage.ToString() + "/MovesUpgradesDictionary.txt";
        StartCoroutine(LoadGeneralFile(new string[] { generalDictionaryFilePath, uiDictionaryFilePath, seqAndLoadNameDictionaryFilePath, movesUpgradesDictionaryFilePath }));
    }

    // Handle General Game Data (e.g. Character Names...etc.)
    private IEnumerator LoadGeneralFile(string[] filename)
    {
        for (int i = 0; i < filename.Length; i++)  // A bit more work for Android, so we will use array
        {
            // Files are read one after another. A request that reports an error is skipped, and
            // the next file still loads.
            WWW data = new WWW(filename[i]);
            yield return data;
            if (string.IsNullOrEmpty(data.error))
            {
                var txt = Encoding.UTF8.GetString(data.bytes, 0, data.bytes.Length);
                // All four files feed the same dictionary. A key repeated across them keeps the
                // first file's value, and the later copies are only logged.
                ParseToDictionary(txt.Split('\n'), myGeneralDict);
            }
        }
    }

    // - --------------------------------------------------
    // Handle Level Related Data
	public void LoadLevel(string scenename)
    {
        // Loading the same scene again without a language change in between does nothing, so the
        // level table is kept rather than reloaded.
        if (scenename == myCurrentSceneName)
            return;
        myCurrentSceneName = scenename;

        LevelLoadComplete = false;

        myLevelDict.Clear();

        // Remove _Clean for Levels
        int cleanIndex = scenename.LastIndexOf("_Clean");
        // A _Clean variant shares its base level's file: the name is cut at the last "_Clean", so
        // Forest_Clean reads Forest.txt.
        if (cleanIndex > -1)
        {
            scenename = scenename.Remove(cleanIndex);
        }
        string levelLanguageFilePath = Application.streamingAssetsPath + "/Localization/" + myCurrentLanguage.ToString() + "/" + scenename + ".txt";
        StartCoroutine("LoadNarrativeFile", levelLanguageFilePath);
    }

    // Handle Level Data
    private IEnumerator LoadNarrativeFile(string filename)
    {
        WWW data = new WWW(filename);
        yield return data;
        if (string.IsNullOrEmpty(data.error))
        {
            var txt = Encoding.UTF8.GetString(data.bytes, 0, data.bytes.Length);
            ParseToDictionary(txt.Split('\n'), myLevelDict);
		}
        // The flag is set even when the file is missing or unreadable, so waiting callers are
        // released and GetValue falls back to the general table.
        LevelLoadComplete = true;
        yield return null;
    }
    
    private void ParseToDictionary(string[] lines,Dictionary<string,string> targetDictionary)
    {
        foreach (string line in lines)
        {
            // Each line is split on ":=", and only lines giving exactly two non-empty parts are
            // kept, so a value that itself contains ":=" is dropped. A trailing "\r" from
            // splitting on "\n" stays in the value, and escaped "\n" sequences become real
            // newlines.
            string[] keyvalue = line.Split(new string[] { ":=" }, StringSplitOptions.RemoveEmptyEntries);
            if (keyvalue.Length == 2)
            {
                try
                {
                    // Add throws on a duplicate key. The error and the key are logged, and the
                    // first value stays.
                    targetDictionary.Add(keyvalue[0], keyvalue[1].Replace("\\n", "\n"));
                }
                catch (Exception err)
                {
                    Debug.Log(err);
                    Debug.Log(keyvalue[0]);
                }

            }
        }
    }

    /// <summary>
    /// The level table wins over the general table. A key found in neither returns an empty string,
    /// which the UI manager's callers treat as missing and replace with their own text.
    /// </summary>
    public string GetValue(string key)
    {
        // Properly load default language if Level has no Value
        if (myLevelDict.ContainsKey(key))
        {
            return myLevelDict[key];
        }
        else if (myGeneralDict.ContainsKey(key))
        {
            return myGeneralDict[key];
        }
        return string.Empty;
    }
}
