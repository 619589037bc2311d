/*
 * Logs game events and user properties to Firebase Analytics under fixed event and parameter
 * names. Booleans are sent as 1 or 0, and enums as their member names. User properties take
 * strings, so UpdateUserProperties converts each number and the favorite mode with ToString.
 */
using Firebase.Analytics;
using UnityEngine;

public class AnalyticManager : Singleton<AnalyticManager>
{
    public void SetEventFirstLaunch(bool isNewPlayer)
    {
        FirebaseAnalytics.LogEvent("first_launch", new Parameter("new_player", isNewPlayer ? 1 : 0));
    }

    public void SetEventEndgame(MapSetting map, int totalScore, int bestTile, int undoUsed, int removeUsed, int x2Used, bool resultShared)
    {
        // The map id and mode are read from map, so a null map throws. The counts pass through as
        // given; for example, resultShared true logs result_shared = 1.
        FirebaseAnalytics.LogEvent("end_game",
            new Parameter("map", map.mapID),
            new Parameter("mode", map.gameMode.ToString()),
            new Parameter("score", totalScore),
            new Parameter("best_tile", bestTile),
            new Parameter("undo_used", undoUsed),
            new Parameter("remove_used", removeUsed),
            new Parameter("x2_used", x2Used),
            new Parameter("result_shared", resultShared ? 1 : 0));
    }

    public void SetEventRestart()
    {
        FirebaseAnalytics.LogEvent("restart");
    }

    public void SetEventMoreGame()
    {
        FirebaseAnalytics.LogEvent("more_game");
    }

    public void SetEventRateGame(string answer)
    {
        FirebaseAnalytics.LogEvent("rate_game", new Parameter("answer", answer));
    }

    public void SetEventUnlockNewMode(GameMode mode)
    {
        // The mode is logged by member name, so GameMode.Frozen is sent as "Frozen".
        FirebaseAnalytics.LogEvent("unlock_mode", new Parameter("mode", mode.ToString()));
    }

    public void SetEventPowerupsPurchase(string powerUp, int quantity, string currency)
    {
        FirebaseAnalytics.LogEvent("powerups_purchase", new Parameter("powerup", powerUp), new Parameter("quantity", quantity), new Parameter("currency", currency));
    }

    public void SetEventCoinPurchase(int coins)
    {
        FirebaseAnalytics.LogEvent("coin_purchase", new Parameter("coins", coins));
    }

    public void SetEventRewardedAds()
    {
        FirebaseAnalytics.LogEvent("rewarded_ads");
    }

    public void SetEventViewLeaderboard(int rank)
    {
        FirebaseAnalytics.LogEvent("view_leaderboard", new Parameter("rank", rank));
    }

    public void SetEventShareLeaderboard()
    {
        FirebaseAnalytics.LogEvent("share_leaderboard");
    }

    /// <summary>
    /// Each property keeps only its latest value, so a later call replaces the totals set by an
    /// earlier one.
    /// </summary>
    public void UpdateUserProperties(PlayerPropertiesForAnalytic properties)
    {
        FirebaseAnalytics.SetUserProperty("total_played", properties.totalPlayed.ToString());
        FirebaseAnalytics.SetUserProperty("total_ads_watched", properties.totalAdsWatched.ToString());
        FirebaseAnalytics.SetUserProperty("total_dollar_spent", properties.totalDollarSpent.ToString());
        FirebaseAnalytics.SetUserProperty("favorite_mode", properties.GetFavoriteMode().ToString());
    }
}
