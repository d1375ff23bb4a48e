using UnityEngine;
using TMPro;
using System.Collections;

public class ButtonRadiusTutorial : MonoBehaviour
{
    public string playerTag = "TutorialPlayer"; // Tag for detecting the player
    public TextMeshProUGUI buttonText;  // Assign the TextMeshPro component in the Inspector
    private bool isPlayerInside;       // Tracks if the player is inside the trigger zone
    private PlayerControllerTutorial playerControllerTutorial; // Reference to the tutorial player controller
    private bool isTransitioning;      // Prevents repeated teleport calls

    void Start()
    {
        if (buttonText != null)
        {
            buttonText.gameObject.SetActive(false); // Hide the button text at the start
        }
        isPlayerInside = false;                // Initialize the tracker
        playerControllerTutorial = FindObjectOfType<PlayerControllerTutorial>(); // Grab a reference to the tutorial player controller
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Check if the player enters the zone
        if (other.CompareTag(playerTag))
        {
            if (buttonText != null)
            {
                buttonText.gameObject.SetActive(true); // Show the button text
            }
            isPlayerInside = true;
        }
    }

    void Update()
    {
        if (isPlayerInside && Input.GetKeyDown(KeyCode.E) && !isTransitioning) // Check if the player presses "E"
        {
            if (playerControllerTutorial != null)
            {
                StartCoroutine(UnfreezeAndLoadLevel());
                isPlayerInside = false;
            }
        }
    }

    public IEnumerator UnfreezeAndLoadLevel()
    {
        isTransitioning = true;
        yield return playerControllerTutorial.UnfreezeAndLoadLevel();
        isTransitioning = false;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Check if the player exits the zone
        if (other.CompareTag(playerTag))
        {
            if (buttonText != null)
            {
                buttonText.gameObject.SetActive(false); // Hide the button text
            }
            isPlayerInside = false;
        }
    }
}
