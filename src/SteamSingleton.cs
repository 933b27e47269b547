/*
 * Keeps one Steamworks helper alive across scene loads and reports achievements through the
 * SteamUserStats API. The first instance survives scene changes and later copies destroy
 * themselves. When the drm flag is set and SteamManager reports it is ready, Update asks once for
 * the user's current stats. TriggerAchievement sets an achievement and stores stats straight away.
 * DeleteSteamAppID removes steam_appid.txt from the working directory and quits if the file cannot
 * be removed.
 */
using UnityEngine;
using System.IO;
using Steamworks;

public class SteamSingleton : Singleton<SteamSingleton>
{
    public AppId_t appID = (AppId_t)594680;
	public bool drm = false;

    private bool m_bRequestedStats;
    private bool m_bStatsValid;

    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    protected override void Awake()
    {
        base.Awake();

        // The base Awake decides which instance is the singleton, so this check must run after it;
        // a duplicate is destroyed and returns before doing anything else.
        if (Singleton<SteamSingleton>.instance == this)
            DontDestroyOnLoad(gameObject);
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    private void Start()
    {
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        // Only this handler sets the flag, and nothing in this class clears it.
        m_bStatsValid = true;
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
    }

    private void OnAchievementStored (UserAchievementStored_t pCallback)
    {
    }

    private void DeleteSteamAppID()
    {
        // The relative path resolves against the process working directory.
        if (File.Exists("steam_appid.txt"))
        {
            try
            {
                File.Delete("steam_appid.txt");
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }

            // The second existence check catches failures that did not throw, so the application
            // quits whenever the file survives.
            if (File.Exists("steam_appid.txt"))
            {
                Debug.LogError("Cannot delete steam_appid.txt. Quitting...");
                Application.Quit();
            }
        }
    }

    public void Update()
    {
		if(!drm)
			return;

        if (!SteamManager.Initialized)
            return;

        // The flag takes the request's result, so a failed request is tried again on the next
        // frame until one succeeds.
        if (!m_bRequestedStats)
        {
            // Is Steam loaded? If not we can't get stats.
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }
            // Request user stats.
            bool bSuccess = SteamUserStats.RequestCurrentStats();
            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again just incase.
            m_bRequestedStats = bSuccess;
        }


        if (!m_bStatsValid)
            return;
    }

    public void TriggerAchievement(string AchievementID)
    {
        // Does nothing before Steam is initialised; each call sets one achievement and stores
        // stats right away.
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(AchievementID);
            SteamUserStats.StoreStats();
        }
    }

}
