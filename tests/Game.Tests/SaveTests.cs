using UnityEngine;
using Xunit;

public class SaveTests : World
{
    [Fact]
    public void NewGameSavesCheckpointOneAndLoadGameReadsItBack()
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.NewGame();
        manager.SetUpgrade(2);

        Assert.True(SaveSystem.SaveExists());
        Assert.Equal(100f, PlayerPrefs.GetFloat("PlayerHealth", 0f));

        manager.SetCurrentLevel(5);
        manager.LoadGame();

        Assert.Equal(1, manager.GetCurrentLevel());
        Assert.Equal(new[] { 0, 0, 1 }, manager.GetUpgrades());
    }
}
