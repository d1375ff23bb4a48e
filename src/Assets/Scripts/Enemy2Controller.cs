using UnityEngine;

public class Enemy2Controller : MonoBehaviour
{
    private Transform player;               // Reference to the player
    public Animator animator;               // Reference to the Animator
    private Rigidbody2D rb;                 // Reference to the Rigidbody2D
    public LayerMask obstacleLayer;         // Layer for obstacles

    private Vector2 lastDirection;          // Stores the last direction to maintain movement
    private Vector2 smoothVelocity;         // For smoothing Vector2 velocities
    private float stuckTimer = 0f;          // Timer to track if the enemy is stuck
    private Vector2 previousPosition;       // Enemy's position from the last frame

    private float moveSpeed = 3.5f;         // Speed of the enemy's movement
    public float detectionRadius = 3f;      // Detection range for the player
    private float accelerationTime = 0.1f;  // Smooth acceleration time
    private float stuckThreshold = 1f;      // Time threshold to consider the enemy stuck
    public AudioClip detectionSound;        // Sound to play when the player is detected
    private bool hasPlayedSound = false;    // Tracks if the sound has been played
    private float chaseDelay = 0.2f; // Delay before chasing the player
    private float chaseTimer = 0f;   // Timer to track the delay before chasing
    private bool playerDetected = false; // Whether the player has been detected
    private float timeState = 0.75f;  // Default to normal speed


    void Start()
    {
        player = GameObject.FindWithTag("Player")?.transform;
        rb = GetComponent<Rigidbody2D>();
        previousPosition = rb.position;

    }

    void FixedUpdate()
    {
        if (player == null)
        {
            // Dynamically find the player if not assigned
            player = GameObject.FindWithTag("Player")?.transform;
        }

        if (Vector2.Distance(transform.position, player.position) <= detectionRadius)
        {
            if (!playerDetected)
            {
                playerDetected = true;
                chaseTimer = 0f; // Reset chase timer on detection

                // Play sound once when player is detected
                if (!hasPlayedSound)
                {
                    AudioManager.Instance.PlaySoundEffect(detectionSound);
                    hasPlayedSound = true;
                    animator.SetBool("isChasing", true);
                }
            }

            // Start chasing only after the delay has passed
            chaseTimer += Time.fixedDeltaTime;
            if (chaseTimer >= chaseDelay)
            {

                Vector2 directionToPlayer = (player.position - transform.position).normalized;

                if (IsPathBlocked(directionToPlayer))
                {
                    lastDirection = FindAlternativePath(directionToPlayer);
                }
                else
                {
                    lastDirection = directionToPlayer;
                }

                float angleBetween = Vector2.Angle(rb.velocity, directionToPlayer);
                float dynamicAccelerationTime = Mathf.Lerp(accelerationTime, 0.1f, angleBetween / 180f);

                Vector2 targetVelocity = lastDirection * moveSpeed * timeState;

                if (rb.velocity != targetVelocity)
                {
                    rb.velocity = Vector2.SmoothDamp(rb.velocity, targetVelocity, ref smoothVelocity, dynamicAccelerationTime);
                }
            }
            else
            {
                rb.velocity = Vector2.SmoothDamp(rb.velocity, Vector2.zero, ref smoothVelocity, accelerationTime);
                return; // Wait before starting the chase
            }
        }
        else
        {
            playerDetected = false;
            chaseTimer = 0f; // Reset chase timer when player is out of range

            // Reset the sound flag when the player is out of range
            if (hasPlayedSound)
            {
                hasPlayedSound = false;

            }

            // Stop the enemy when out of range
            rb.velocity = Vector2.SmoothDamp(rb.velocity, Vector2.zero, ref smoothVelocity, accelerationTime);
            animator.SetBool("isChasing", false);
        }
    }

    private bool IsPathBlocked(Vector2 direction)
    {
        float rayDistance = 1f; // Distance to cast the ray
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, rayDistance, obstacleLayer);
        return hit.collider != null; // If something is in the path, it's blocked
    }


    private void DetectIfStuck()
    {
        // Check if the enemy is barely moving or stuck
        if (rb.velocity.magnitude < 0.1f)
        {
            stuckTimer += Time.deltaTime;

            // If stuck for too long, find a new direction
            if (stuckTimer > stuckThreshold)
            {
                lastDirection = FindAlternativePath(lastDirection);
                stuckTimer = 0f;
            }
        }
        else
        {
            stuckTimer = 0f; // Reset timer if moving normally
        }

        previousPosition = rb.position;
    }

    private Vector2 FindAlternativePath(Vector2 originalDirection)
    {
        int angleStep = 15; // Increment angle by 15 degrees
        int angles = 180 / angleStep; // Number of angles to check

        Vector2 bestDirection = Vector2.zero;
        float shortestDistance = float.MaxValue;

        // Check the straight path first if it's not blocked
        if (!IsPathBlocked(originalDirection))
        {
            bestDirection = originalDirection;
            shortestDistance = Vector2.Distance(transform.position + (Vector3)originalDirection, player.position);
        }

        // Iterate over the increments to find the best unblocked direction
        for (int i = -angles; i <= angles; i++)
        {
            float angle = i * angleStep; // Rotate by 15-degree increments
            Vector2 newDirection = Quaternion.Euler(0, 0, angle) * originalDirection;

            if (!IsPathBlocked(newDirection))
            {
                float distanceToPlayer = Vector2.Distance(transform.position + (Vector3)newDirection, player.position);
                if (distanceToPlayer < shortestDistance)
                {
                    shortestDistance = distanceToPlayer;
                    bestDirection = newDirection;
                }
            }
        }

        // If no path is found, move randomly
        if (bestDirection == Vector2.zero)
        {
            bestDirection = Random.insideUnitCircle.normalized;
        }

        return bestDirection;
    }

    void OnEnable()
    {
        player = GameObject.FindWithTag("Player")?.transform;
        TimeEventManager.OnTimeChange += UpdateTimeState;

    }

    void OnDisable()
    {
        TimeEventManager.OnTimeChange -= UpdateTimeState;

    }

    void UpdateTimeState(int timeMode)
    {
        if (timeMode == 1) // The Syndicate's Gambit
        {
            timeState = 0.75f;
        }
        else if (timeMode == -1) // The Board Flip
        {
            timeState = 2f;
        }
        else
        {
            timeState = 0f;
        }
    }

}
