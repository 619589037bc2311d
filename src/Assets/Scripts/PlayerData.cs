/*
 * Serializable player state: the saved profile with currencies, power-up counts, unlocked modes
 * and a nested PlayerInfo; smaller profile records built from that PlayerInfo or from a
 * dictionary; and per-mode play counters kept for analytics. PlayerData's constructor sets the
 * starting values for a new player, its Coin getter caps the balance, and NumOfDayPlayed derives a
 * day count from the install time. PlayerPropertiesForAnalytic keeps eight counters that SetPlay
 * increments by mode and GetFavoriteMode scans for the largest.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using UnityEngine;
using DG.Tweening;
using System.Security.Cryptography.X509Certificates;

[System.Serializable]
public class PlayerShortInfo
{
    public string id;
    public string userName;
    public string token;
    public int timeZone;
    public int notify;
    public int timeLaunch;

    public PlayerShortInfo()
    {

    }
    /// <summary>
    /// Copies the fields both types share; timeLaunch has no counterpart in PlayerInfo and stays 0.
    /// </summary>
    public PlayerShortInfo(PlayerInfo info)
    {
        id = info.id;
        userName = info.userName;
        token = info.token;
        timeZone = info.timeZone;
        notify = info.notify;
    }
}

[System.Serializable]
public class PlayerInfo
{
    public string id;
    public string userName;
    public string avatarUrl;
    public int highScore;
    public int maxTile;
    public string token;
    public int timeZone;
    public int rank;
    public int notify;

    public PlayerInfo()
    {

    }

    /// <summary>
    /// Reads only the keys present, so missing ones keep their defaults; rank, timeZone and notify
    /// are never read here. Numeric values go through ToString and int.Parse, which throws on text
    /// that is not an integer.
    /// </summary>
    public PlayerInfo(Dictionary<string, object> dic)
    {
        if (dic.ContainsKey("id"))
        {
            id = dic["id"].ToString();
        }

        if (dic.ContainsKey("userName"))
        {
            userName = dic["userName"].ToString();
        }

        if (dic.ContainsKey("avatarUrl"))
        {
            avatarUrl = dic["avatarUrl"].ToString();
        }

        if (dic.ContainsKey("highScore"))
        {
            highScore = int.Parse(dic["highScore"].ToString());
        }

        if (dic.ContainsKey("maxTile"))
        {
            maxTile = int.Parse(dic["maxTile"].ToString());
        }

        if (dic.ContainsKey("token"))
        {
            token = dic["token"].ToString();
        }
    }
}
/// <summary>
/// PlayerData.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public bool fetched;
    public int coin;
    public int undo;
    public int remover;
    public int doubler;
    public bool isRemovedAds;
    public int timeInstallGame;
    public bool enableDefaultMapForNewUser;

    public List<string> listUnlockedMode = new List<string>();

    [OptionalField]
    public PlayerInfo playerInfo;


    /// <summary>
    /// Starting state for a new player: 3 of each power-up, 120 coins and two unlocked modes.
    /// </summary>
    public PlayerData()
    {
        undo = 3;
        remover = 3;
        doubler = 3;
        coin = 120;
        isRemovedAds = false;
        listUnlockedMode = new List<string>();
        listUnlockedMode.Add("Classic");
        listUnlockedMode.Add("Painter");

        playerInfo = new PlayerInfo();
    }

    public int Coin
    {
        get
        {
            // Caps on read and writes the cap back; for example, a stored 120000 is returned and
            // kept as 99999. Direct writes to coin are not checked.
            if (coin > 99999)
            {
                coin = 99999;
            }
            return coin;
        }
        set
        {
            coin = value;
        }
    }

    /// <summary>
    /// Backed by the nested playerInfo, so playerInfo must not be null.
    /// </summary>
    public int DailyHighScore
    {
        get
        {
            return playerInfo.highScore;
        }
        set
        {
            playerInfo.highScore = value;
        }
    }

    public int NumOfDayPlayed()
    {
        // Both of these conditions yield a fixed 10.
        if (!enableDefaultMapForNewUser)
        {
            return 10;
        }

        if (timeInstallGame == 0)
        {
            return 10;
        }

        // Counts started days, with the times treated as seconds by the division: 15 hours after
        // install gives 54000 / 86400 = 0, plus 1 = day 1, and 25 hours gives day 2.
        return (GameUtils.getCurrentTimeSecondLocalTime() - timeInstallGame) / 60 / 60 / 24 + 1;
    }
}

[System.Serializable]
public class PlayerPropertiesForAnalytic
{
    public int totalPlayed;
    public int totalAdsWatched;
    public int totalDollarSpent;
    public List<int> listTimePlayMode;

    /// <summary>
    /// Eight slots: index 0 for the daily challenge and 1 to 7 for the modes mapped in SetPlay.
    /// </summary>
    public PlayerPropertiesForAnalytic()
    {
        listTimePlayMode = new List<int>();
        for (int i = 0; i < 8; i++)
        {
            listTimePlayMode.Add(0);
        }
    }

    public void SetPlay(MapSetting map)
    {
        // A daily-challenge map counts only in slot 0, whatever its gameMode.
        if (map.isDailyChallenge)
        {
            listTimePlayMode[0] += 1;
            return;
        }

        // Modes not listed here, such as Daily or NewUser without the challenge flag, are not
        // counted.
        switch (map.gameMode)
        {
            case GameMode.Classic:
                listTimePlayMode[1] += 1;
                break;
            case GameMode.Frozen:
                listTimePlayMode[5] += 1;
                break;
            case GameMode.Heart:
                listTimePlayMode[7] += 1;
                break;
            case GameMode.Max:
                listTimePlayMode[2] += 1;
                break;
            case GameMode.Painter:
                listTimePlayMode[6] += 1;
                break;
            case GameMode.UniCorn:
                listTimePlayMode[4] += 1;
                break;
            case GameMode.Zero:
                listTimePlayMode[3] += 1;
                break;
        }
    }

    public GameModeForAnalytic GetFavoriteMode()
    {
        int favoriteModeIndex = 0;
        int numOfMaxPlayedMap = 0;
        for (int i = 0; i < listTimePlayMode.Count; i++)
        {
            // The >= comparison lets later slots win ties, so with all counts at 0 the result is
            // slot 7; counts of 2, 5, 5 and then zeros give slot 2.
            if (listTimePlayMode[i] >= numOfMaxPlayedMap)
            {
                favoriteModeIndex = i;
                numOfMaxPlayedMap = listTimePlayMode[i];
            }
        }

        return (GameModeForAnalytic)favoriteModeIndex;
    }
}
