/*
 * Drives the game from the console in place of the Unity player. It registers the built scenes,
 * loads MenuScene, then hands each line read from standard input to Play. Play turns a line into
 * key presses, pointer events, a wait, or a printed dump of the active scene, parsing times with
 * Seconds and keys with Key. Every accepted command advances the world through Host.Run, so it
 * costs at least one frame, and Show walks the active hierarchy for the show command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: does the Unity player's part. Registers the scenes, loads MenuScene, then plays
// frames from the commands typed on standard input, one a line, until input ends or the game quits.
public static class Program
{
    public static void Main(string[] args)
    {
        // The scene builders must be registered before LoadScene names one of them.
        Scenes.Register();
        SceneManager.LoadScene("MenuScene");
        // The frame that loads MenuScene, then its first frame: what the player first sees.
        Host.Run(2 * Host.FrameTime);
        string line;
        // The loop ends when standard input ends, or as soon as a command quits the game through
        // Application.Quit, even with input left.
        while (!Host.quitRequested && (line = Console.ReadLine()) != null)
        {
            Play(line);
        }
    }

    // Runs one command, then its time; a command that names no time runs one frame.
    public static void Play(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds = 0f;
        if (words.Length == 0)
        {
            return;
        }
        // Host.Run rounds seconds to whole frames, so "wait 0.05" runs 3 frames and "wait 0" still
        // runs one.
        if (words.Length == 2 && words[0] == "wait" && Seconds(words[1], out seconds))
        {
            Host.Run(seconds);
        }
        else if (words.Length == 3 && words[0] == "hold" && Key(words[1], out KeyCode held) && Seconds(words[2], out seconds))
        {
            // The key is pressed before the time runs, so the first frame sees it as just pressed
            // and every frame of the span sees it held. It is released only afterwards, and no
            // frame runs for the release.
            Host.Press(held);
            Host.Run(seconds);
            Host.Release(held);
        }
        else if (words.Length >= 2 && (words[0] == "hover" || words[0] == "leave" || words[0] == "click"))
        {
            // Object names may hold spaces, so every word after the action is joined back with
            // single spaces; runs of spaces in a name collapse to one.
            string name = string.Join(" ", words.Skip(1));
            if (!Host.Point(words[0], name))
            {
                Console.WriteLine("Error: no active object named " + name);
                return;
            }
            Host.Run(0);
        }
        else if (words.Length == 1 && words[0] == "show")
        {
            Console.WriteLine("Scene " + SceneManager.GetActiveScene().name);
            if (AudioManager.instance != null)
            {
                AudioSource music = AudioManager.instance.GetComponent<AudioSource>();
                Console.WriteLine($"Music: {music.clip.name} (volume {music.volume:0.##}, pitch {music.pitch:0.##})");
            }
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                Show(root.transform, 1);
            }
            Host.Run(0);
        }
        else if (words.Length == 1 && Key(words[0], out KeyCode key))
        {
            Host.Press(key);
            Host.Run(0);
            Host.Release(key);
        }
        else
        {
            Console.WriteLine("Error: unknown command: " + command.Trim());
        }
    }

    // An active object, indented by hierarchy, with what a player would see of it.
    static void Show(Transform item, int depth)
    {
        // An inactive object is skipped together with all its children, whatever their own state.
        if (!item.gameObject.activeSelf)
        {
            return;
        }
        List<string> seen = new List<string>();
        TextMeshProUGUI text = item.GetComponent<TextMeshProUGUI>();
        Slider slider = item.GetComponent<Slider>();
        Button button = item.GetComponent<Button>();
        Image image = item.GetComponent<Image>();
        CanvasGroup group = item.GetComponent<CanvasGroup>();
        if (text != null)
        {
            seen.Add("\"" + text.text.Trim() + "\"");
        }
        if (slider != null)
        {
            seen.Add($"{slider.value:0.#} of {slider.maxValue:0.#}");
        }
        if (button != null)
        {
            seen.Add(button.interactable ? "clickable" : "not clickable");
        }
        if (image != null)
        {
            // A missing sprite prints as an empty name, and alpha is shown only when it is below
            // 1.
            seen.Add("image " + image.sprite?.name + (image.color.a < 1 ? $" (alpha {image.color.a:0.##})" : ""));
        }
        if (group != null)
        {
            seen.Add($"alpha {group.alpha:0.##}");
        }
        if (item.GetComponent<Collider2D>() != null || item.GetComponent<SpriteRenderer>() != null)
        {
            seen.Add("at " + (Vector2)item.position);
        }
        if (item.localScale.x != 1f)
        {
            seen.Add($"scale {item.localScale.x:0.##}");
        }
        Console.WriteLine(new string(' ', depth * 2) + item.name + (seen.Count > 0 ? ": " + string.Join(", ", seen) : ""));
        for (int i = 0; i < item.childCount; i++)
        {
            Show(item.GetChild(i), depth + 1);
        }
    }

    // A key by its KeyCode name; Left, Right, Up and Down name the arrows.
    static bool Key(string word, out KeyCode key)
    {
        // Enum.TryParse also accepts a number, so words starting with a digit are refused. "left"
        // fails as a name but matches LeftArrow on the second try, ignoring case, and "none" is
        // refused.
        return (Enum.TryParse(word, true, out key) || Enum.TryParse(word + "Arrow", true, out key))
            && !char.IsDigit(word[0]) && key != KeyCode.None;
    }

    static bool Seconds(string word, out float seconds)
    {
        // Accepts only a non-negative number written with a dot as decimal separator, whatever the
        // machine's culture, such as "0.5" or "1e-1".
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0;
    }
}
