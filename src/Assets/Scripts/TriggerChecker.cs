using UnityEngine;
using TMPro;

/// <summary>
/// Shows a prompt while the player is inside the trigger. Pressing E there starts the player's
/// level transition coroutine.
/// </summary>
public class TriggerChecker : MonoBehaviour
{
    public string playerTag = "Player"; // Tag for detecting the player
    public TextMeshProUGUI buttonText;  // Assign the TextMeshPro component in the Inspector
    private bool isPlayerInside;       // Tracks if the player is inside the trigger zone
    public Animator animator;
    public AudioClip teleportSound;

    private bool isTransitioning;      // Prevents repeated teleport calls
    private PlayerController player;   // Stores reference to player controller

    /// <summary>
    /// The PlayerController is looked up once here. If none exists at Start, pressing E never does
    /// anything.
    /// </summary>
    void Start()
    {
        buttonText.gameObject.SetActive(false); // Hide the button text at the start
        isPlayerInside = false;                // Initialize the tracker

        // Grab a reference to the PlayerController if it exists in the scene
        player = FindObjectOfType<PlayerController>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Check if the player enters the zone
        if (other.CompareTag(playerTag))
        {
            buttonText.gameObject.SetActive(true); // Show the button text
            isPlayerInside = true;
        }
    }

    private void Update()
    {
        // While the player is hit, E is ignored even inside the zone.
        bool playerHit = player != null && player.isPlayerHit();

        if(isPlayerInside && !playerHit  && !isTransitioning && Input.GetKeyDown(KeyCode.E))
        {
            if (player != null)
            {
                // Start coroutine to freeze and load next level
                StartCoroutine(player.UnfreezeAndLoadLevel());
            }
        }
        
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Check if the player exits the zone
        if (other.CompareTag(playerTag))
        {
            buttonText.gameObject.SetActive(false); // Hide the button text
            isPlayerInside = false;
        }
    }
}
