/*
 * Tests the lucky wheel: where a spin stops, what a claim adds to PlayerData, when the next free
 * spin is due and which notifications are scheduled. OpenWheel saves a player's data, then
 * launches with a seed that fixes the spin result. The wheel has eight 45-degree slices. Result n
 * stops between 45(n-1) and 45n degrees, and result 0 is drawn as slice 8, the reward at index 0.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.RemoteConfig;
using UnityEngine;
using Xunit;

public class WheelTests : TestPlayer
{
    private SpinnerController Spinner
    {
        get { return Game.spinnerController; }
    }

    private void OpenWheel(int seed)
    {
        SaveBoard("Classic", ".");
        Launch(seed);
        Do("click Wheel");
        Assert.Equal("spinner + wheel", Player.Screen());
    }

    private void AssertWheelStoppedOnSlice(int result)
    {
        float z = Spinner.wheelController.transform.eulerAngles.z;
        // For example, result 3 must stop between 90 and 135 degrees.
        Assert.InRange(z, 45f * (result - 1), 45f * result);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(4)]
    public void SpinStopsOnTheChosenSliceAndClaimSavesItsReward(int seed)
    {
        OpenWheel(seed);
        var before = JsonUtility.ToJson(Data);
        Do("click Spin");
        var reward = Spinner.rewardController.reward;
        int slice = System.Array.IndexOf(Spinner.listReward, reward);
        // The won reward must be one of the first seven entries of listReward.
        Assert.True(slice >= 0 && slice < 7, "seed " + seed + " wins a reward");
        AssertWheelStoppedOnSlice(slice == 0 ? 8 : slice);

        Player.Click("Claim");
        Player.Click("Claim"); // a second tap before the reward is saved gives nothing more
        Player.Settle();
        var was = JsonUtility.FromJson<PlayerData>(before);
        // A jackpot adds 300 coins and 3 of each power-up. A Powerup reward adds its quantity only
        // to its own type, and a Coin reward adds its quantity to the coins.
        int jackpot = reward.rewardType == SpinRewardType.Jackpot ? 1 : 0;
        int Gain(PowerUpType type) => (reward.rewardType == SpinRewardType.Powerup && reward.powerupType == type ? reward.quantity : 0) + 3 * jackpot;
        Assert.Equal(was.coin + (reward.rewardType == SpinRewardType.Coin ? reward.quantity : 0) + 300 * jackpot, Data.coin);
        Assert.Equal(was.remover + Gain(PowerUpType.Remover), Data.remover);
        Assert.Equal(was.doubler + Gain(PowerUpType.Doubler), Data.doubler);
        Assert.Equal(was.undo + Gain(PowerUpType.Undo), Data.undo);
    }

    [Fact]
    public void ResultZeroIsTheEighthSlice()
    {
        OpenWheel(1);
        // Putting all the weight on the first entry makes CalculateSpinResult return 8, which pays
        // listReward[0].
        Spinner.listPercent = new[] { 100f, 0, 0, 0, 0, 0, 0, 0 };
        Assert.Equal(8, Spinner.CalculateSpinResult());
        Do("click Spin");
        AssertWheelStoppedOnSlice(8);
        Assert.Same(Spinner.listReward[0], Spinner.rewardController.reward);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void SpinningSetsTheNextSpinTimeFromRemoteConfig(int resetAtTomorrow)
    {
        OpenWheel(1);
        // A timeResetSpin of 4 sets the next spin 4 hours ahead, with a minute of slack. A
        // resetSpinAtTomorow of 1 sets it to tomorrow's start instead.
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object> { { "timeResetSpin", 4 }, { "resetSpinAtTomorow", resetAtTomorrow } });
        int now = GameUtils.getCurrentTimeSecondLocalTime();
        Do("click Spin");
        int next = PlayerPrefs.GetInt(GameConts.DEFAULT_NEXT_TIME_LUCKY_WHEEL);
        if (resetAtTomorrow == 1)
        {
            Assert.Equal(GameUtils.getTomorrowTimeSecond(), next);
        }
        else
        {
            Assert.InRange(next - now, 4 * 3600, 4 * 3600 + 60);
        }
        // After a spin, the wheel button is hidden and its countdown is shown.
        Assert.False(Game.mainMenuController.luckyWheelMenuButton.activeSelf);
        Assert.True(Game.mainMenuController.luckyWheelCounterObj.activeSelf);
    }

    [Fact]
    public void LaunchSchedulesTodaysChallengeForMidnightAndASpinTheNextFreeSpin()
    {
        OpenWheel(1);
        int untilMidnight = (int)(System.DateTime.Today.AddDays(1) - System.DateTime.Now).TotalSeconds;
        var launch = DeviceLog.Take().Single(l => l.StartsWith("notification: \"2048 Daily Challenges\""));
        // The sixth space-separated field of the log line is the delay in seconds, which must fall
        // within 2 seconds of midnight.
        Assert.InRange(int.Parse(launch.Split(' ')[5]), untilMidnight - 2, untilMidnight + 2);

        Do("click Spin");
        // 14400 seconds is the 4-hour default spin interval.
        Assert.Contains("notification: \"Lucky Wheel\" in 14400 s: Your free spin is ready!", DeviceLog.Take());
    }
}
