/*
 * Plays a scripted two-line chat in a TextMeshPro label. Start parses the assigned text asset into
 * speaker/message pairs, copies them into a pool and runs ChatRoutine. Each round draws a random
 * pair from the pool and removes it, so every pair is shown at most once and the routine ends when
 * the pool is empty. Each message is typed word by word while only the matching speaker portrait
 * is visible, held for messageDisplayTime, then cleared before the next one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class ConversationPair
{
    public string firstSpeaker;
    public string secondSpeaker;
    public string firstMessage;
    public string secondMessage;

    public ConversationPair(string firstSpeaker, string firstMessage, string secondSpeaker, string secondMessage)
    {
        this.firstSpeaker = firstSpeaker;
        this.firstMessage = firstMessage;
        this.secondSpeaker = secondSpeaker;
        this.secondMessage = secondMessage;
    }
}

public class GameChatController : MonoBehaviour
{
    public TextMeshProUGUI chatText;
    public Image steveImage; // Image for Steve
    public Image chronoSyndicateImage; // Image for Chrono Syndicate
    public float typingSpeed = 0.05f;
    public float messageDisplayTime = 2f;
    public float conversationInterval = 8f;
    private List<ConversationPair> conversationPairs = new List<ConversationPair>();
    public TextAsset conversationFile; // Text file holding the conversations
    /// <summary>
    /// Working copy of conversationPairs that shrinks as pairs are shown, while conversationPairs
    /// itself stays intact.
    /// </summary>
    private List<ConversationPair> availablePairs; // Pool of available conversation pairs

    void Start()
    {
        chatText.text = "";

        // Load conversations from file
        if (conversationFile != null)
        {
            LoadConversationsFromFile();
        }
        else
        {
            Debug.LogError("No conversation file assigned!");
        }

        // Copying after loading means the pool holds whatever was parsed; with no file it is empty
        // and ChatRoutine stops at once.
        availablePairs = new List<ConversationPair>(conversationPairs);

        StartCoroutine(ChatRoutine());
    }

    void LoadConversationsFromFile()
    {
        conversationPairs.Clear();
        string text = conversationFile.text;

        string[] lines = text.Split('\n');

        foreach (string line in lines)
        {
            // Each line must be speaker|message|speaker|message; a line that splits into anything
            // other than exactly four parts, including an empty trailing line, is logged and
            // skipped.
            string[] parts = line.Split('|');

            if (parts.Length == 4)
            {
                conversationPairs.Add(new ConversationPair(parts[0], parts[1], parts[2], parts[3]));
            }
            else
            {
                Debug.Log("Text file has an issue.");
            }
        }
    }

    IEnumerator ChatRoutine()
    {
        if (availablePairs.Count == 0)
            yield break;

        // The first pair shows right away; each later pair waits conversationInterval after the
        // previous pair finished, e.g. 8 s of silence between rounds.
        yield return StartCoroutine(DisplayConversationPair());

        while (availablePairs.Count > 0)
        {
            yield return new WaitForSeconds(conversationInterval);
            yield return StartCoroutine(DisplayConversationPair());
        }
    }

    IEnumerator DisplayConversationPair()
    {
        // Select a random conversation pair from the available pool
        int randomIndex = Random.Range(0, availablePairs.Count);
        // Random.Range with ints excludes the upper bound, so the index is valid; ChatRoutine only
        // calls this with a non-empty pool.
        ConversationPair pair = availablePairs[randomIndex];

        // Remove the used pair from the available pool
        availablePairs.RemoveAt(randomIndex);

        // Display the first message along with its corresponding image
        yield return StartCoroutine(DisplayMessageWithImage(pair.firstSpeaker, pair.firstMessage));
        yield return new WaitForSeconds(messageDisplayTime);

        ClearChat();

        // Display the second message along with its corresponding image
        yield return StartCoroutine(DisplayMessageWithImage(pair.secondSpeaker, pair.secondMessage));
        yield return new WaitForSeconds(messageDisplayTime);

        ClearChat();
    }

    /// <summary>
    /// Speaker names are compared exactly; any name other than the two checked hides both portraits
    /// while the text is still typed.
    /// </summary>
    IEnumerator DisplayMessageWithImage(string speaker, string message)
    {
        // Show the correct image based on the speaker
        steveImage.gameObject.SetActive(speaker == "Steve");
        chronoSyndicateImage.gameObject.SetActive(speaker == "Chrono Syndicate");

        // Display the message word by word
        chatText.text = "";
        string[] words = message.Split(' ');
        foreach (string word in words)
        {
            // Each word gets a trailing space and one typingSpeed wait, e.g. "Hi there" becomes
            // "Hi " then "Hi there " over two 0.05 s waits.
            chatText.text += word + " ";
            yield return new WaitForSeconds(typingSpeed);
        }
    }

    void ClearChat()
    {
        steveImage.gameObject.SetActive(false);
        chronoSyndicateImage.gameObject.SetActive(false);
        chatText.text = ""; // Clear chat
    }
}
