// Stand-in for the ad network: interstitials and banners are only recorded; a rewarded video
// counts as watched at once.
using System;

namespace Ads
{
    public static class AdService
    {
        private static bool bannerShown;

        public static void ShowInterstitial()
        {
            DeviceLog.Write("ads: interstitial shown");
        }

        public static void ShowBanner()
        {
            if (!bannerShown)
            {
                bannerShown = true;
                DeviceLog.Write("ads: banner shown");
            }
        }

        public static void HideBanner()
        {
            bannerShown = false;
            DeviceLog.Write("ads: banner removed");
        }

        public static bool IsRewardedVideoReady()
        {
            return true;
        }

        public static void ShowRewardedVideo(Action<bool> onClosed)
        {
            DeviceLog.Write("ads: rewarded video watched");
            onClosed(true);
        }
    }
}
