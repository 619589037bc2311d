/*
 * Keeps the current PlayerData and analytics counters in memory and stores each as a JSON string
 * in PlayerPrefs under its own key. Load runs in Awake, so both objects exist before other scripts
 * read them in Start. Changes are written only when Save is called.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayerDataManagement : Singleton<PlayerDataManagement>
{
    private const string DEFAULT_DATA_KEY = "ATAD_REYALP";
    private const string DEFAULT_ANALYTIC_KEY = "DATA_ANALYTIC";
    public PlayerData currentData;
    public PlayerPropertiesForAnalytic currentDataForAnalytic;

    protected override void Awake()
    {
        base.Awake();
        Load();
    }

    public void Save()
    {
        var serializedGroupPlayerData = JsonUtility.ToJson(currentData);
        PlayerPrefs.SetString(DEFAULT_DATA_KEY, serializedGroupPlayerData);

        var serializedDataForAnalytic = JsonUtility.ToJson(currentDataForAnalytic);
        PlayerPrefs.SetString(DEFAULT_ANALYTIC_KEY, serializedDataForAnalytic);
    }

    public void Load()
    {
        var serializedGroupPlayerData = PlayerPrefs.GetString(DEFAULT_DATA_KEY, string.Empty);
        if (string.IsNullOrEmpty(serializedGroupPlayerData))
        {
            currentData = new PlayerData();
            // On first launch, backdates the install time by the current hour plus one. For
            // example, at 14:30 it lands at 23:30 the previous day, so NumOfDayPlayed returns 1
            // now and 2 after the next midnight.
            currentData.timeInstallGame = GameUtils.getCurrentTimeSecondLocalTime() - (DateTime.Now.Hour + 1) * 60 * 60;
        }
        else
        {
            currentData = JsonUtility.FromJson<PlayerData>(serializedGroupPlayerData);
        }


        var serializedDataForAnalytic = PlayerPrefs.GetString(DEFAULT_ANALYTIC_KEY, string.Empty);
        // Missing analytics data starts fresh with eight zero counters.
        if (string.IsNullOrEmpty(serializedDataForAnalytic))
        {
            currentDataForAnalytic = new PlayerPropertiesForAnalytic();
        }
        else
        {
            currentDataForAnalytic = JsonUtility.FromJson<PlayerPropertiesForAnalytic>(serializedDataForAnalytic);
        }
    }
}
