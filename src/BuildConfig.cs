/*
 * ScriptableObject asset holding per-build settings: build number, mode lock, platform and
 * purchase flags, language and episode restrictions, and an app ID.
 */
using UnityEngine;

public class BuildConfig : ScriptableObject 
{
	public enum EPISODES
	{
		ALL_EPISODES = 0,
		EP1_ONLY = 1
	}
	
	public enum LANGUAGE
	{
		ALL_LANG = 0,
		ENGLISH_ONLY = 1,
		SIMPLIFIED_ONLY = 2,
	}


	#region Properties
	public string BuildNumber;
	
	public bool modesLocked = true;

	public bool steam;

	public bool tgp;

	public bool IAP = true;

	public bool clean;
	
	public LANGUAGE languages = LANGUAGE.ALL_LANG;
	
	public EPISODES episodes;
	
	public uint appID = 0;
	#endregion
}
