/*
 * Runs a tutorial dialogue. Lines in "Speaker|Text" form are loaded from a text asset, then shown
 * one at a time with a word-by-word typing effect and a sound for each word. A line whose speaker
 * is "Comment" advances when Space is pressed. A line tagged Movement, Drift, Surge or Freeze
 * instead unlocks that ability on the tutorial player controller once typing ends, and the
 * dialogue waits for the matching Util call. Each Util call advances the dialogue at most once.
 * currentLineIndex always points one past the line being shown, because DisplayNextLine increments
 * it after starting the typing coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialChatController : MonoBehaviour
{
    public TextMeshProUGUI chatText;
    public TextMeshProUGUI continuePrompt;
    public Image chronoSyndicateImage;

    private bool movementUsed;
    private bool driftUsed;
    private bool surgeUsed;
    private bool freezeUsed;

    private PlayerControllerTutorial playerControllerTutorial;

    public TextAsset conversationFile; // Assign the text file in the Inspector
    private List<KeyValuePair<string, string>> conversationList = new List<KeyValuePair<string, string>>(); // Store (Speaker, Text)

    private int currentLineIndex = 0;
    private string currentSpeaker;

    public float typingSpeed = 0.05f;
    private bool isTyping = false;

    // Sound playback

    public AudioClip typingSound;
    private AudioSource audioSource;

    /// <summary>
    /// The flag makes repeat calls do nothing, so using this ability moves the dialogue forward
    /// only the first time.
    /// </summary>
    public void movementUtil()
    {
        if (!movementUsed)
        {
            movementUsed = true;
            DisplayNextLine();
        }
    }

    public void driftUtil()
    {
        if (!driftUsed)
        {
            driftUsed = true;
            DisplayNextLine();
        }
    }

    public void surgeUtil()
    {
        if (!surgeUsed)
        {
            surgeUsed = true;
            DisplayNextLine();
        }
    }

    public void freezeUtil()
    {
        if (!freezeUsed)
        {
            freezeUsed = true;
            DisplayNextLine();
        }
    }

    void Start()
    {
        playerControllerTutorial = FindObjectOfType<PlayerControllerTutorial>();

        continuePrompt.gameObject.SetActive(false); // Hide initially

        // Check if a conversation file is assigned before loading
        if (conversationFile != null)
        {
            LoadConversationData();
        }
        else
        {
            Debug.LogError("No conversation file assigned!");
        }

        StartCoroutine(WaitForStart()); // Add pause before the first message
    }

    void Update()
    {
        if (currentSpeaker == "Comment" && Input.GetKeyDown(KeyCode.Space))
        {
            if (isTyping)
            {
                // If the text is still typing, instantly complete it
                StopAllCoroutines();
                // The index minus one is the line being typed, because DisplayNextLine has already
                // advanced the index.
                chatText.text = conversationList[currentLineIndex - 1].Value; // Show full message instantly
                isTyping = false;
                continuePrompt.gameObject.SetActive(true); // Show "Space to continue"
            }
            else
            {
                DisplayNextLine();
            }
        }
    }

    IEnumerator WaitForStart()
    {
        yield return new WaitForSeconds(2f); // Wait 2 seconds before starting
        chronoSyndicateImage.gameObject.SetActive(true);
        DisplayNextLine(); // Start conversation
    }

    void LoadConversationData()
    {
        conversationList.Clear(); // Clear previous lines

        // For example, "Comment|Hello there" gives speaker "Comment" and text "Hello there".
        // Windows line endings leave a trailing '\r' on the text part only, so speaker comparisons
        // still match.
        string[] lines = conversationFile.text.Split('\n'); // Split by line
        foreach (string line in lines)
        {
            string[] parts = line.Split('|'); // Split by "|"
            // A line with no '|' or with more than one is not loaded, so a '|' inside the message
            // text drops that whole line.
            if (parts.Length == 2)
            {
                conversationList.Add(new KeyValuePair<string, string>(parts[0], parts[1]));
            }
            else
            {
                Debug.LogError("Text file has an issue.");
            }

        }
    }

    void DisplayNextLine()
    {
        // Once the list is exhausted, the chat UI is cleared and hidden, and every later call
        // returns here again.
        if (currentLineIndex >= conversationList.Count)
        {
            chatText.text = ""; // Clear chat text when conversation ends
            chronoSyndicateImage.gameObject.SetActive(false);
            continuePrompt.gameObject.SetActive(false);
            return; // Stop execution if no more lines
        }

        continuePrompt.gameObject.SetActive(false); // Hide prompt while typing

        KeyValuePair<string, string> currentLine = conversationList[currentLineIndex];
        currentSpeaker = currentLine.Key;
        StartCoroutine(TypeText(currentLine.Value)); // Start typewriting effect

        currentLineIndex++;
    }

    IEnumerator TypeText(string text)
    {
        isTyping = true;
        chatText.text = "";
        // Each word is appended with a trailing space, so the typed text ends in a space. The skip
        // path in Update shows the exact stored text instead.
        string[] words = text.Split(' ');

        foreach (string word in words)
        {
            chatText.text += word + " ";

            // Play sound effect per word
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySoundEffect(typingSound);
            }
            yield return new WaitForSeconds(typingSpeed);
        }

        isTyping = false;

        // Uses the speaker set by the latest DisplayNextLine. Ability lines unlock the ability and
        // leave the prompt hidden, so only the matching Util call advances them. Any other speaker
        // gets the continue prompt.
        switch (currentSpeaker)
        {
            case "Movement":
                playerControllerTutorial.unlockMovement();
                break;
            case "Drift":
                playerControllerTutorial.unlockDrift();
                break;
            case "Surge":
                playerControllerTutorial.unlockSurge();
                break;
            case "Freeze":
                playerControllerTutorial.unlockFreeze();
                break;
                default:
                    continuePrompt.gameObject.SetActive(true);
                    break;
        }
    }
}
