/*
 * These tests drive the game through World's helpers. Each one reaches a level from a save, feeds
 * commands (key letters, "wait N", "hold Key N", "click name", "show") to the one running game,
 * and asserts on the captured console text, the save, PlayerPrefs or scene objects. Steps build on
 * the state the previous steps left, while World's constructor wipes saves and preferences between
 * tests.
 */
using TMPro;
using UnityEngine;
using Xunit;

// The rules the jobs rest on, related cases grouped.
public class RuleTests : World
{
    [Fact]
    public void CheckpointMovesOnlyOnACheckpointLevel()
    {
        Continue(2);
        // "K" followed by a wait past the loading screen moves on one level, so leaving checkpoint
        // 2's level records checkpoint 3.
        Play("K", "wait 3.1");
        Assert.Equal(3, SaveSystem.LoadGame().lastCheckpoint);
        // Leaving level 3 reaches level 4, yet the save still holds 3, so this level does not move
        // the checkpoint.
        Play("K", "wait 3.1");
        Assert.Equal(4, GameManager.instance.GetCurrentLevel());
        Assert.Equal(3, SaveSystem.LoadGame().lastCheckpoint);
    }

    [Fact]
    public void AtNoHealthThePlayerIsBackAtTheCheckpointWithFullHealth()
    {
        PlayLevel();
        // After these two steps the stored health is 32, so the next step brings it to zero.
        Play("wait 1.2", "wait 1.2");
        Assert.Equal(32f, PlayerPrefs.GetFloat("PlayerHealth", 0f));

        string death = Play("wait 1.2");
        Assert.Contains("You died. Restarting at last checkpoint.", death);
        Assert.Equal(100f, PlayerPrefs.GetFloat("PlayerHealth", 0f));
        // Level 3 is the checkpoint that PlayLevel continued from.
        Assert.Equal(3, GameManager.instance.GetCurrentLevel());
        Assert.Contains("Level3(Clone)", Show());
    }

    [Fact]
    public void TwoEnemiesTouchingTheTutorialPlayerAtOnceCostHealthOnce()
    {
        Continue(2);
        GameObject enemy = Named("Enemy");
        // The clone shares the enemy's position and parent, so both touch the player in the same
        // frame.
        Object.Instantiate(enemy, enemy.transform.position, Quaternion.identity, enemy.transform.parent);
        Find<PlayerControllerTutorial>().transform.position = enemy.transform.position;

        Play("wait 1");
        // 66 is asserted after both enemies touched the player at once.
        Assert.Equal(66f, PlayerPrefs.GetFloat("PlayerHealth", 0f));
    }

    [Fact]
    public void UpgradesChangeTheEnergyRates()
    {
        // Three values make Continue keep them as the upgrades; any other count falls back to
        // zeros.
        PlayLevel(1, 1, 0);
        // The enemy is switched off so only the time modes change the energy bar.
        Named("Enemy").SetActive(false);
        Bar energy = Find<PlayerController>().energyBar;

        Play("Z", "wait 1");
        // A range rather than an exact value leaves room for frame timing.
        Assert.InRange(energy.slider.value, 63.5f, 65.5f);
        Play("C", "wait 1");
        Assert.InRange(energy.slider.value, 87f, 89f);
    }

    [Fact]
    public void FreezeNeedsFullEnergyAndLastsLongerWithItsUpgrade()
    {
        // Only the third upgrade is set, the one that lengthens the freeze.
        PlayLevel(0, 0, 2);
        Transform enemy = Named("Enemy").transform;

        Play("X", "wait 0.5");
        Vector3 frozen = enemy.position;
        Play("wait 1.2");
        Assert.Equal(frozen, enemy.position);
        // 1.9 seconds after freezing, a second "X" plays the error sound because energy is not
        // full again, and the enemy has moved by then.
        Assert.Contains("Sound: swap_error", Play("wait 0.2", "X"));
        Assert.NotEqual(frozen, enemy.position);
    }

    // The enemy's speed a moment into its chase, with the player standing still.
    static float ChaseSpeed(string timeKey)
    {
        // Reloading the prefab puts the enemy back at its start, so each mode is measured from the
        // same place.
        GameManager.instance.LoadLevelPrefab();
        Play(timeKey, "wait 0.4");
        return Named("Enemy").GetComponent<Rigidbody2D>().velocity.magnitude;
    }

    [Fact]
    public void EnemySpeedFollowsTheTimeModeAndEnemy2TheOtherWayRound()
    {
        PlayLevel();
        float normal = ChaseSpeed("C"), slowed = ChaseSpeed("Z"), frozen = ChaseSpeed("X");
        Assert.True(normal > slowed && slowed > 0);
        Assert.Equal(0f, frozen);

        // In the next level the order reverses: slowed runs faster than normal.
        Play("K", "wait 3.1");
        normal = ChaseSpeed("C");
        slowed = ChaseSpeed("Z");
        frozen = ChaseSpeed("X");
        Assert.True(slowed > normal && normal > 0);
        Assert.Equal(0f, frozen);
    }

    [Fact]
    public void Enemy3ChaseReversesTheControlsUntilItLosesThePlayer()
    {
        PlayLevel();
        // Two level advances reach the Enemy3 level; holding Right during the chase moves the
        // player left.
        Play("K", "wait 3.1", "K", "wait 3.1", "X", "wait 0.3", "hold Right 0.3");
        Assert.True(PlayerAt().x < 0);

        // Moving the player to x = 2 makes the enemy lose it, and Right works normally again.
        Find<PlayerController>().transform.position = new Vector3(2, 0, 0);
        Play("wait 0.1", "hold Right 0.3");
        Assert.True(PlayerAt().x > 2);
    }

    [Fact]
    public void ConversationSkipsLinesWithoutASpeakerAndWaitsOnTheUpgradePanel()
    {
        Start();
        // The replacement text's first line has no "Name:" speaker, so only "Hello there" reaches
        // the chat box.
        GameManager.instance.levelPrefabs[0].GetComponentInChildren<ConversationScript>().conversationFile =
            new TextAsset("Chapter One\nSteve: Hello there");
        Play("show", "click newGameBtn", "wait 3.1", "wait 2.5");
        Assert.Contains("ChatBox: \"Hello there\"", Show());

        // Clears the running game's objects so the second start begins fresh.
        Host.Reset();
        Continue(3);
        Play("wait 2", "Space", "Space", "Space", "Space", "Space", "Space", "Space", "wait 1");
        string panel = Show();
        Assert.Contains("SurgeBtn", panel);
        Assert.Contains("ChatBox: \"\"", panel);
    }

    [Fact]
    public void ContinueButtonFollowsTheCheckpoint()
    {
        SaveSystem.SaveGame(2, new int[3]);
        Start();
        Assert.Contains("continueBtn: clickable", Play("wait 0.1", "show"));
        Assert.Equal("Continue", Named("continueBtn").GetComponentInChildren<TextMeshProUGUI>().text);

        // Checkpoint 1 leaves nothing to continue, and clicking the disabled button loads nothing.
        GameManager.instance.SetCheckpoint(1);
        Assert.Contains("continueBtn: not clickable", Play("wait 0.1", "show"));
        Assert.DoesNotContain("LoadingScreen", Play("click continueBtn", "show"));
    }

    [Fact]
    public void MuteIsRememberedAfterARestartAndInGame()
    {
        SaveSystem.SaveGame(3, new int[3]);
        Start();
        Play("show", "click MusicBtn", "click SfxBtn");

        Host.Reset();
        // Both mutes survive a full restart and carry into the level HUD.
        Assert.Contains("Sound: music (volume 0, loop)", Start());
        Assert.Contains("MusicBtn: clickable, image music_off", Show());
        Play("show", "click continueBtn", "wait 3.1", "K", "wait 3.1");
        string hud = Show();
        Assert.Contains("MusicBtn: clickable, image music_off", hud);
        Assert.Contains("SfxBtn: clickable, image sound_off", hud);
    }

    [Fact]
    public void LoadGameWithNoSaveKeepsTheGameAsItIs()
    {
        Continue(3, 0, 1, 0);
        SaveSystem.DeleteSave();
        GameManager.instance.SetCurrentLevel(5);

        // With no save, LoadGame only prints the message and leaves level and upgrades untouched.
        Assert.Contains("No save. This button should be disabled.", Capture(GameManager.instance.LoadGame));
        Assert.Equal(5, GameManager.instance.GetCurrentLevel());
        Assert.Equal(new[] { 0, 1, 0 }, GameManager.instance.GetUpgrades());
    }
}
