using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Plays a dialogue loaded from a text asset one line at a time, opens the upgrades panel on
/// "Upgrade" lines, and loads the next level once every line has been shown.
/// </summary>
public class ConversationScript : MonoBehaviour
{
    [Header("UI Elements")]
    public Image steveImage;        // Image for Steve
    public Image syndicateImage;    // Image for Chrono Syndicate
    public Image unknownImage;      // Image for Unknown
    public Image futureSteveImage;  // Image for Future Steve
    public TextMeshProUGUI chatboxText;  // The conversation text
    public TextMeshProUGUI continuePrompt; // The "Press Space to Continue" text

    [Header("Upgrade Elements")]
    public GameObject upgradesUI;
    private bool isUpgradesActive;
    public TextMeshProUGUI chronoSurgeText;
    public TextMeshProUGUI chronoDriftText; 
    public TextMeshProUGUI chronoFreezeText; 
    private int[] currentUpgrades; 


    [Header("Audio Settings")]
    public AudioClip typingSound;        // Sound clip for typing effect
    private AudioSource audioSource;     // Audio source to play sounds

    [Header("Conversation Data")]
    public TextAsset conversationFile; // Reference to the text file
    private List<KeyValuePair<string, string>> conversationList = new List<KeyValuePair<string, string>>(); // List of conversation lines
    private int currentLineIndex = 0;  // Tracks the current line
    private float typingSpeed = 0.1f;  // Speed of text typing effect
    private bool isTyping = false;     // Indicates if the text is currently typing
    private Coroutine typingCoroutine; // The line being typed
    private bool conversationComplete = false; // Tracks if the conversation is over

    void Start()
    {
        // Initialize audio source
        audioSource = GetComponent<AudioSource>();

        // Hide the upgrades UI and the continue prompt at the start
        upgradesUI.gameObject.SetActive(false);
        continuePrompt.gameObject.SetActive(false);
        if (GameManager.instance.isCheckpoint())
        {
            StartCoroutine(GameManager.instance.ShowGameSavedMessage());
        }

        // Load conversation data from the text file
        if (conversationFile != null)
        {
            LoadConversationData();
        }
        else
        {
            Debug.LogError("No conversation file assigned!");
        }
        // Music is turned down only when it is not muted, so a muted player stays muted.
        if (!AudioManager.instance.GetMusicIsMuted()){
            AudioManager.Instance.volumeMusic(0.08f);
        }
        

        // Start the conversation after a slight delay
        StartCoroutine(WaitForStart());
    }

    void LoadConversationData()
    {
        conversationList.Clear();

        // Split the conversation file into lines
        string[] lines = conversationFile.text.Split('\n');
        foreach (string line in lines)
        {
            string[] parts = line.Split(new[] { ':' }, 2); // Split at the first occurrence of ':'

            // Lines with no colon, including blank lines, give one part and are dropped. The split
            // count of 2 keeps any later colons inside the message.
            if (parts.Length == 2)
            {
                // Trim also removes a trailing carriage return from files with Windows line
                // endings, so speaker names still match the exact strings compared later.
                string speaker = parts[0].Trim();
                string message = parts[1].Trim();
                conversationList.Add(new KeyValuePair<string, string>(speaker, message));
            }
        }
        
        
    }


    private IEnumerator WaitForStart()
    {
        // Space does nothing during this wait, because Update ignores input while currentLineIndex
        // is 0.
        yield return new WaitForSeconds(2f);

        DisplayNextLine(); // Display the first piece of dialogue
    }

    /// <summary>
    /// Space is read only after the first line has started, while the upgrades panel is closed, and
    /// before the conversation ends.
    /// </summary>
    void Update()
    {
        // Detect player input (Spacebar)
        if (currentLineIndex > 0 && !isUpgradesActive && !conversationComplete && Input.GetKeyDown(KeyCode.Space))
        {
            if (isTyping)
            {
                // Finish the current line immediately
                StopCoroutine(typingCoroutine);
                chatboxText.text = conversationList[currentLineIndex - 1].Value; 
                isTyping = false;
                continuePrompt.gameObject.SetActive(true);

            }
            else
            {
                DisplayNextLine(); // Move to the next line
            }
        }
        
    }

    void DisplayNextLine()
    {
        // If no lines were loaded, the first call after the start delay ends the conversation and
        // loads the next level.
        if (currentLineIndex >= conversationList.Count)
        {
            conversationComplete = true;
            EndConversation();
            return;
        }

        // Hide the continue prompt during typing
        continuePrompt.gameObject.SetActive(false);

        // Get the current line
        KeyValuePair<string, string> line = conversationList[currentLineIndex];
        UpdateCharacterImage(line.Key);

        // An "Upgrade" line shows the panel in place of its text. The index still advances, so
        // upgradeCleanup resumes at the following line.
        if (line.Key == "Upgrade"){
            SetCurrentUpgrades();
            showUpgradesUI();
        } else {
            typingCoroutine = StartCoroutine(TypeText(line.Value));
        }
        
        currentLineIndex++;
    }

    void showUpgradesUI(){
        // If there are no upgrades, the panel stays hidden and isUpgradesActive stays false, so
        // Space moves straight on to the next line.
        if (GameManager.instance.GetUpgrades() != null){
            chatboxText.text = "";
            upgradesUI.gameObject.SetActive(true);
            isUpgradesActive = true;
        }
    }

    void SetCurrentUpgrades()
    {
        if (GameManager.instance == null){
            Debug.LogError("GameManager instance is null!");
            return;
        }
        currentUpgrades = GameManager.instance.GetUpgrades();
        if (currentUpgrades != null && currentUpgrades.Length >= 3)
        {
            chronoSurgeText.text = "x" + currentUpgrades[0];
            chronoDriftText.text = "x" + currentUpgrades[1];
            chronoFreezeText.text = "x" + currentUpgrades[2];
        }
        else
        {
            Debug.LogError("Upgrades array is null or not properly initialized!");
        }
    }

    /// <summary>
    /// Does nothing unless the panel is open, so extra calls cannot skip dialogue lines. Counts are
    /// refreshed before the panel closes.
    /// </summary>
    public void upgradeCleanup()
    {
        if (!isUpgradesActive){
            return;
        }
        SetCurrentUpgrades();
        upgradesUI.gameObject.SetActive(false);
        isUpgradesActive = false;
        DisplayNextLine();
    }

    /// <summary>
    /// A speaker matching none of these names, such as "Upgrade", hides every portrait.
    /// </summary>
    void UpdateCharacterImage(string speaker)
    {
        // Activate the correct image and deactivate others
        steveImage.gameObject.SetActive(speaker == "Steve");
        syndicateImage.gameObject.SetActive(speaker == "Secret Society" || speaker == "Chrono Syndicate");
        unknownImage.gameObject.SetActive(speaker == "Unknown");
        futureSteveImage.gameObject.SetActive(speaker == "Future Steve");
    }

    /// <summary>
    /// Reveals one word per typingSpeed step, so a 20-word line takes about 2 s at 0.1 s. Each word
    /// gets a trailing space, which skipping with Space does not add.
    /// </summary>
    IEnumerator TypeText(string text)
    {
        isTyping = true;
        chatboxText.text = ""; // Clear the chatbox text

        // Split text into words
        string[] words = text.Split(' ');

        // Display each word with a typing sound after a delay
        foreach (string word in words)
        {
            chatboxText.text += word + " "; // Add the word to the chatbox

            // Play the typing sound for each word
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySoundEffect(typingSound);
            }

            yield return new WaitForSeconds(typingSpeed); // Wait for the typing speed
        }

        isTyping = false;
        // After the text is fully typed, show the "Press Space to Continue" prompt
        continuePrompt.gameObject.SetActive(true);
    }

    void EndConversation()
    {
        GameManager.instance.LoadNextLevel();
    }

    
}
