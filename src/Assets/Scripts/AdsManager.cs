/*
 * Routes ads through AdService. Interstitials and banner requests are skipped while player data
 * marks ads as removed, but hiding the banner and rewarded videos ignore that flag. A rewarded
 * video that reports watched raises the analytics ad tally, then runs the caller's callback.
 */
using System;
using Ads;
using UnityEngine;

public class AdsManager : Singleton<AdsManager>
{
    private const string DEFAULT_REWARD = "REWARD_ADS_";
    private const int MAX_VIDEO_CAN_WATCH_IN_GAME = 1;

    private bool IsRemovedAds
    {
        get { return Singleton<PlayerDataManagement>.Instance.currentData.isRemovedAds; }
    }

    public void ShowInterstitial()
    {
        if (!IsRemovedAds)
        {
            AdService.ShowInterstitial();
        }
    }

    public void RequestBanner()
    {
        if (!IsRemovedAds)
        {
            AdService.ShowBanner();
            Singleton<GameController>.Instance.AlignGameUIWithBanner();
        }
    }

    public void RemoveBanner()
    {
        AdService.HideBanner();
    }

    public bool IsVideoReady()
    {
        return AdService.IsRewardedVideoReady();
    }

    public bool IsVideoReadyInGame()
    {
        var map = Singleton<GameController>.Instance.currentMap;
        // Counts are stored under REWARD_ADS_ plus the map id. With a cap of 1, a video is offered
        // only while that map's count is 0; with no current map, only readiness counts.
        return IsVideoReady() && (map == null || PlayerPrefs.GetInt(DEFAULT_REWARD + map.mapID, 0) < MAX_VIDEO_CAN_WATCH_IN_GAME);
    }

    public void ResetTimeWatchVideo(string mapId)
    {
        PlayerPrefs.SetInt(DEFAULT_REWARD + mapId, 0);
    }

    public void ShowRewardBasedVideo(Action callback)
    {
        AdService.ShowRewardedVideo(watched =>
        {
            if (!watched)
            {
                return;
            }
            Singleton<PlayerDataManagement>.Instance.currentDataForAnalytic.totalAdsWatched++;
            if (callback != null)
            {
                callback();
            }
        });
    }
}
