using UnityEngine;
using Xunit;

public class PlayerDataTests : TestPlayer
{
    [Fact]
    public void SavedPlayerDataIsWhatTheNextLaunchLoads()
    {
        var data = new GameObject("PlayerData").AddComponent<PlayerDataManagement>();
        data.currentData.coin = 345;
        data.currentData.undo = 7;
        data.currentData.remover = 0;
        data.currentData.doubler = 12;
        data.currentData.listUnlockedMode.Add("Zero");
        data.Save();
        Relaunch();

        var next = new GameObject("PlayerData").AddComponent<PlayerDataManagement>().currentData;
        Assert.Equal(345, next.coin);
        Assert.Equal(7, next.undo);
        Assert.Equal(0, next.remover);
        Assert.Equal(12, next.doubler);
        Assert.Equal(new[] { "Classic", "Painter", "Zero" }, next.listUnlockedMode);
    }
}
