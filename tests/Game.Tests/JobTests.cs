using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test a job of ../shared/JOBS.md, played through the start.
public class JobTests : World
{
    /// <summary>
    /// Regex.Escape makes the brackets in "BackgroundImage(Clone)" count literally instead of as a
    /// regex group.
    /// </summary>
    static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

    [Fact]
    public void MenuPlaysMusicOffersNoContinueAndScrollsItsBackground()
    {
        Assert.Contains("Sound: music (volume 0.1, loop)", Start());
        string menu = Show();
        Assert.Contains("continueBtn: not clickable", menu);
        Assert.Contains("\"No Save Available\"", menu);
        // The clone count has to rise and then fall again, so a background copy that never spawns
        // or never leaves fails this test.
        Assert.Equal(2, Count(Play("wait 0.1", "show"), "BackgroundImage(Clone)"));

        Play("wait 41");
        Assert.Equal(3, Count(Show(), "BackgroundImage(Clone)"));
        Play("wait 12");
        Assert.Equal(2, Count(Show(), "BackgroundImage(Clone)"));
    }

    [Fact]
    public void NewGameWritesAFreshSaveThenLoadsLevelOne()
    {
        // A save with a later checkpoint and upgrades exists first, so the asserts show New Game
        // overwrites it rather than keeping it.
        SaveSystem.SaveGame(3, new[] { 1, 1, 1 });
        Start();
        Assert.Contains("Deleting Save File From", Play("show", "click newGameBtn", "wait 1.5"));

        SaveSystem.SaveData save = SaveSystem.LoadGame();
        Assert.Equal(1, save.lastCheckpoint);
        // Assert.Equal compares arrays element by element, so this checks all three upgrades are
        // zero.
        Assert.Equal(new int[3], save.upgrades);
        Assert.Equal(100f, PlayerPrefs.GetFloat("PlayerHealth", 0f));
        Assert.Contains("ProgressBar: 1 of 1", Show());
        Play("wait 1.6");
        Assert.Contains("Level1(Clone)", Show());
    }

    [Fact]
    public void ContinueStartsAtTheSavedCheckpointWithItsUpgrades()
    {
        Continue(3, 0, 2, 0);

        Assert.Contains("Level3(Clone)", Show());
        Assert.Equal(new[] { 0, 2, 0 }, GameManager.instance.GetUpgrades());
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        string output = Start("click quitBtn\nshow\n");

        Assert.True(Host.quitRequested);
        // The queued "show" must print no menu, because the program has ended on Quit.
        Assert.DoesNotContain("Scene MenuScene", output);
    }

    [Fact]
    public void SoundButtonsMuteAndSwapTheirSprites()
    {
        Start();
        Play("show", "click MusicBtn", "click SfxBtn");

        string menu = Show();
        Assert.Contains("MusicBtn: clickable, image music_off", menu);
        Assert.Contains("SfxBtn: clickable, image sound_off", menu);
        Assert.Equal(0f, AudioManager.instance.GetComponent<AudioSource>().volume);
        Assert.DoesNotContain("Sound:", Play("hover newGameBtn"));

        Play("click MusicBtn", "click SfxBtn");
        Assert.Contains("MusicBtn: clickable, image music_on", Show());
        Assert.Contains("Sound: hover", Play("hover quitBtn"));
    }

    [Fact]
    public void ButtonsGrowOnHoverShrinkOnLeaveAndSoundOnClick()
    {
        Start();
        Transform button = Named("quitBtn").transform;

        Assert.Contains("Sound: hover", Play("show", "hover quitBtn", "wait 0.2"));
        // Precision 3 means the scale must be within 0.0005 of 1.1 after the 0.2 second grow.
        Assert.Equal(1.1f, button.localScale.x, 3);
        Play("leave quitBtn", "wait 0.2");
        Assert.Equal(1f, button.localScale.x, 3);
        Assert.Contains("Sound: click", Play("click quitBtn"));
    }

    [Fact]
    public void StoryLevelTypesItsLinesWithPortraitsThenLoadsTheNextLevel()
    {
        Start();
        Play("show", "click newGameBtn", "wait 3.1", "Space");
        Assert.Contains("GameSaved(Clone): alpha", Show());

        Assert.Contains("Sound: typing", Play("wait 2.1"));
        string typing = Show();
        Assert.Contains("Unknown: image Unknown", typing);
        // While typing runs, the chat box does not yet hold the full line; Space then completes
        // it.
        Assert.DoesNotContain("\"Steve... can you hear me?\"", typing);
        Play("Space");
        Assert.DoesNotContain("GameSaved", Play("wait 2.2", "show"));

        Play("Space", "Space");
        string next = Show();
        Assert.Contains("Steve: image Steve", next);
        Assert.Contains("ChatBox: \"Who is there? Where am I?\"", next);
        Assert.Contains("ContinuePrompt", next);

        // Nine Spaces run through the remaining lines, and the 3.6 second wait covers the change
        // to the next level.
        Play(Enumerable.Repeat("Space", 9).Append("wait 3.6").ToArray());
        Assert.Contains("Level2(Clone)", Show());
    }

    [Fact]
    public void UpgradeChoiceAddsOneSavesItAndTheStoryGoesOn()
    {
        Continue(3, 1, 0, 0);
        Play("wait 2", "Space", "Space", "Space", "Space", "Space", "Space");

        string panel = Show();
        Assert.Contains("SurgeCount: \"x1\"", panel);
        Assert.Contains("DriftCount: \"x0\"", panel);
        Assert.Contains("Sound: click", Play("click DriftBtn", "wait 0.5"));

        Assert.Equal(new[] { 1, 1, 0 }, SaveSystem.LoadGame().upgrades);
        Assert.Equal("x1", Find<ConversationScript>().chronoDriftText.text);
        string story = Show();
        Assert.DoesNotContain("UpgradePanel", story);
        Assert.Contains("ChatBox: \"I can feel time", story);
    }

    [Fact]
    public void TutorialUnlocksEachPowerInTurnAndItsPadLeads()
    {
        Continue(2);
        Transform player = Find<PlayerControllerTutorial>().transform;
        Play("wait 2.5", "hold Right 0.3", "Z");
        // Before the tutorial unlocks movement, holding Right leaves the player at x 0.
        Assert.Equal(0f, player.position.x);

        Play("Space", "wait 0.5", "hold Right 0.3");
        Assert.True(player.position.x > 0);
        // Z makes no swap sound until its power is unlocked by a later Space.
        Assert.DoesNotContain("Sound: swap", Play("wait 0.5", "Z"));
        Play("Space", "wait 1");
        Assert.Contains("DriftIcon", Play("Z", "show"));
        Assert.Contains("Sound: swap", Play("wait 1", "C"));
        Play("wait 5", "X");
        Assert.Contains("FreezeIcon", Show());
        Assert.Contains("Step on the pad", Play("wait 1", "show"));

        Transform dummy = Named("Dummy").transform;
        // The dummy is placed at y -2, and after one second it must be at y -4.
        dummy.position = new Vector3(3, -2, 0);
        Play("wait 1");
        Assert.Equal(new Vector3(3, -4, 0), dummy.position);

        Play("hold Right 2");
        Assert.Contains("Press E to teleport", Show());
        Play("E", "wait 3.7");
        Assert.Contains("Level3(Clone)", Show());
    }

    [Fact]
    public void PlayerMovesAndSwitchesTimeModes()
    {
        PlayLevel();
        // The enemy is disabled so a touch cannot restart the level in the middle of the energy
        // checks.
        Named("Enemy").SetActive(false);
        Bar energy = Find<PlayerController>().energyBar;

        Play("hold Right 0.5");
        Assert.True(PlayerAt().x > 0.5f);
        Assert.Contains("DriftIcon", Play("Z", "wait 1", "show"));
        // Ranges rather than exact values allow for frame timing. One second of Drift leaves about
        // 67, and one second back in Normal refills to about 87.5.
        Assert.InRange(energy.slider.value, 66f, 68f);
        Assert.Contains("NormalIcon", Play("C", "wait 1", "show"));
        Assert.InRange(energy.slider.value, 86.5f, 88.5f);
        // X is refused below full energy. Another second of refill lets it through.
        Assert.Contains("Sound: swap_error", Play("X"));
        Play("wait 1");
        Assert.Contains("FreezeIcon", Play("X", "show"));
    }

    [Fact]
    public void EnemyChasesAfterADelayAndSteersAroundObstacles()
    {
        Assert.Contains("Sound: detected", PlayLevel());
        Transform enemy = Named("Enemy").transform;
        // The obstacle sits between the enemy at x -2.5 and the player, so a straight chase would
        // keep y at 0.
        Named("Obstacle").transform.position = new Vector3(-1.6f, 0, 0);

        Assert.Equal(-2.5f, enemy.position.x);
        Play("wait 0.3");
        Assert.True(enemy.position.x > -2.5f);
        Assert.NotEqual(0f, enemy.position.y);
    }

    [Fact]
    public void EnemyTouchCostsHealthAndRestartsTheLevel()
    {
        PlayLevel();

        // 1.2 seconds is enough for the enemy to reach the player. One touch takes health from 100
        // to 66.
        string death = Play("wait 1.2");
        Assert.Contains("Sound: die", death);
        Assert.Contains("You died. Restarting current level.", death);
        Assert.Contains("HealthBar: 66 of 100", Show());
        Assert.Equal(66f, PlayerPrefs.GetFloat("PlayerHealth", 0f));
    }

    [Fact]
    public void PadTeleportsToTheNextLevelAndTheLastLeadsToTheEnd()
    {
        PlayLevel();
        Play("Z", "hold Right 1.9");
        Assert.Contains("Prompt: \"Press E to teleport\"", Show());

        Play("E", "wait 3.7");
        Assert.Contains("Level5(Clone)", Show());
        // Level 4 is not a checkpoint level, so reaching level 5 leaves the checkpoint at 3.
        Assert.Equal(3, SaveSystem.LoadGame().lastCheckpoint);
        Assert.Contains("Sound: beep", Play("K", "wait 3.1"));
        Assert.Contains("Sound: cheering", Play("K", "wait 0.1"));
        Assert.Equal("EndScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HudShowsBarsCountsAndGameSavedOnlyOnACheckpoint()
    {
        PlayLevel(1, 2, 3);
        string hud = Show();
        Assert.Contains("HealthBar: 100 of 100", hud);
        Assert.Contains("EnergyBar: 100 of 100", hud);
        Assert.Contains("SurgeCount: \"x1\"", hud);
        Assert.Contains("DriftCount: \"x2\"", hud);
        Assert.Contains("FreezeCount: \"x3\"", hud);
        Assert.DoesNotContain("GameSaved", hud);

        // The world is cleared so the second Continue starts from the menu again.
        Host.Reset();
        Continue(4);
        Assert.Contains("GameSaved(Clone)", Show());
    }

    [Fact]
    public void ChatShowsEachPairOnceWithItsSpeakersPortraits()
    {
        PlayLevel();
        Named("Enemy").SetActive(false);
        // Each line is split on '|'. Fields 1 and 3 are the two chat lines the loop looks for.
        string[][] pairs = System.IO.File.ReadAllLines(System.AppContext.BaseDirectory + "Assets/Text/GameChat.txt").Select(l => l.Split('|')).ToArray();
        string shown = "";
        int appearances = 0;

        // 120 samples half a second apart cover 60 seconds of chat.
        for (int i = 0; i < 120; i++)
        {
            string text = Find<GameChatController>().chatText.text.Trim();
            string[] pair = pairs.FirstOrDefault(p => p[1] == text || p[3] == text);
            // A line counts only when it differs from the previous sample, so a line held over
            // several samples counts once.
            if (pair != null && text != shown)
            {
                appearances++;
                Assert.True(Named(pair[1] == text ? "Steve" : "ChronoSyndicate").activeSelf);
            }
            shown = text;
            Play("wait 0.5");
        }
        // Each pair adds two appearances, one per line.
        Assert.Equal(pairs.Length * 2, appearances);
    }

    [Fact]
    public void PauseStopsGameTimeAndResumeGoesOn()
    {
        PlayLevel();
        AudioSource music = AudioManager.instance.GetComponent<AudioSource>();

        Assert.Contains("PauseMenu", Play("Escape", "show"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0.05f, music.volume);
        Vector3 enemy = Named("Enemy").transform.position;
        // With time scale 0, two seconds pass without the enemy moving or killing the player.
        Assert.DoesNotContain("Sound: die", Play("wait 2"));
        Assert.Equal(enemy, Named("Enemy").transform.position);

        Assert.DoesNotContain("PauseMenu", Play("P", "show"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.15f, music.volume);

        Assert.Contains("Sound: click", Play("click PauseBtn"));
        Assert.Equal(0f, Time.timeScale);
        Play("click ResumeBtn");
        Assert.Equal(1f, Time.timeScale);
        Play("P", "click MainMenuBtn");
        Assert.Contains("Scene MenuScene", Show());
        // Leaving through the main menu must put the time scale back to 1, or the menu would stay
        // frozen.
        Assert.Equal(1f, Time.timeScale);
    }
}
