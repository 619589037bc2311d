using System.Collections.Generic;
using Firebase.RemoteConfig;
using SmartLocalization;
using UnityEngine;
using Xunit;

public class MenuTests : TestPlayer
{
    [Theory]
    [InlineData(150, true)]
    [InlineData(50, false)]
    public void LockedModeIsUnlockedOnlyWithEnoughCoins(int coins, bool enough)
    {
        SaveBoard("Classic", ".", coins);
        // Taking Zero out of the saved player data locks it again for this launch.
        var data = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("ATAD_REYALP"));
        data.listUnlockedMode.Remove("Zero");
        PlayerPrefs.SetString("ATAD_REYALP", JsonUtility.ToJson(data));
        PlayerPrefs.Save();
        Launch();
        // The unlock costs 120: 150 leaves 30, and 50 is too little.
        Assert.Equal(enough ? "tap to unlock" : "locked", TextOf("ZeroState"));

        Player.Click("Zero");
        Engine.Step();
        if (enough)
        {
            Assert.Equal("menu + unlock panel", Player.Screen());
            // The unlock is confirmed twice.
            Player.Click("Yes");
            Engine.Step();
            Do("click Yes");
            Assert.Equal(30, Data.coin);
            Assert.Single(Data.listUnlockedMode, "Zero");
            Assert.Equal("30", TextOf("CoinText"));
            Assert.Contains("analytics: unlock_mode mode=Zero", DeviceLog.Take());
            Relaunch();
            Launch();
            Assert.Contains("Zero", Data.listUnlockedMode);
            Assert.False(Game.mainMenuController.allMainMenuButton[1].coinBarObj.activeSelf);
        }
        else
        {
            // The refusal shows only for a while and then goes back to "locked".
            Assert.Equal("not enough coins", TextOf("ZeroState"));
            Player.Settle();
            Assert.Equal("locked", TextOf("ZeroState"));
            Assert.Equal(50, Data.coin);
            Assert.DoesNotContain("Zero", Data.listUnlockedMode);
        }
    }

    [Fact]
    public void TogglesAndLanguageAreKeptForTheNextLaunch()
    {
        SaveBoard("Classic", ".");
        Launch();
        Do("click Classic", "click Play", "click Option", "click Music", "click Sound");
        Assert.False(SoundManager.Instance.MusicEnable);
        Assert.True(SoundManager.Instance.backgroudMusicAudioSource.mute);
        Assert.False(SoundManager.Instance.SoundEnable);
        Do("click Credits");
        Assert.StartsWith("2048 Daily Challenges", TextOf("CreditsText"));
        // Credits are reopened while the close still runs; the panel must still take input.
        Player.Click("CloseCredits");
        Engine.Step();
        Do("click Credits");
        Assert.True(Game.gameUIController.credit.canvasGroup.interactable);
        Do("click CloseCredits", "click Language", "click Tiếng Việt");
        Assert.Equal("Tiếng Việt", TextOf("LanguageName"));
        Assert.Equal("Cổ điển", TextOf("Board4x4Mode"));
        DeviceLog.Take();
        // With sound off, a move must log no sound.
        Do("click Resume", "key UpArrow");
        Assert.DoesNotContain(DeviceLog.Take(), l => l.StartsWith("sound:"));
        Relaunch();

        Launch();
        Assert.False(SoundManager.Instance.MusicEnable);
        Assert.False(SoundManager.Instance.SoundEnable);
        Assert.Equal("vi", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        // Texts load from the chosen language after a relaunch too.
        Assert.Equal("đã khóa", GameTextManager.Instance.LoadTextFromId(TEXT_ID.LOCKED));
        Do("click Classic");
        Assert.Equal("Cổ điển", TextOf("Board4x4Mode"));
    }

    [Theory]
    [InlineData("click Classic|click Play", "menu")]
    [InlineData("click Classic|click Play|click Option", "game")]
    [InlineData("click Classic|click Play|click Shop", "game")]
    [InlineData("click Classic|click Play|click DailyLeaderboard", "game")]
    [InlineData("click Wheel", "menu")]
    [InlineData("", "menu + dialog")]
    public void BackKeyLeavesEachScreen(string setup, string after)
    {
        SaveBoard("Classic", ".");
        Launch();
        // RemoveEmptyEntries turns "" into no steps, so Escape hits the menu itself and opens the
        // quit dialog.
        Do(setup.Split('|', System.StringSplitOptions.RemoveEmptyEntries));
        Do("key Escape");
        Assert.Equal(after, Player.Screen());
        // Leaving a game with Escape saves its board.
        if (setup.Contains("Play") && after == "menu")
        {
            Assert.NotEmpty(PlayerPrefs.GetString("RECORD_Classic"));
        }
    }

    [Fact]
    public void QuitDialogAnswersAndASecondEscapeCancelsIt()
    {
        SaveBoard("Classic", ".");
        Launch();
        Do("key Escape", "answer No");
        Assert.Equal("menu", Player.Screen());
        // The second Escape closes the quit dialog without quitting.
        Do("key Escape", "key Escape");
        Assert.Equal("menu", Player.Screen());
        Do("key Escape", "answer Yes");
        Assert.True(Engine.QuitRequested);
    }

    [Theory]
    [InlineData(false, "Later")]
    [InlineData(true, "Update")]
    public void NewerVersionOffersTheUpdate(bool closeApp, string answer)
    {
        SaveBoard("Classic", ".");
        Launch();
        Assert.False(NativeDialog.IsOpen);
        // The announcement is read again on resume, hence the pause and resume below; only
        // CloseAppRequire true quits and opens the store.
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object>
        {
            { "announcements_2048", "{\"Version\":18000000,\"CloseAppRequire\":" + (closeApp ? "true" : "false") + "}" }
        });
        DeviceLog.Take();
        Do("pause", "resume");
        Assert.Contains(DeviceLog.Take(), l => l.StartsWith("dialog: Update"));
        Do("answer " + answer);
        Assert.Equal(closeApp, Engine.QuitRequested);
        Assert.Equal(closeApp, DeviceLog.Take().Contains("open url: market://details?id=com.tornelin.daily2048"));
    }
}
