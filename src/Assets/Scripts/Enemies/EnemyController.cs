using UnityEngine;

public class EnemyController : MonoBehaviour
{
    private Transform player;
    public Animator animator;
    private float moveSpeed = 3.5f;
    public float detectionRadius = 3f;
    private float accelerationTime = 0.1f;
    private Rigidbody2D rb;
    public LayerMask obstacleLayer;
    private Vector2 lastDirection;
    private Vector2 smoothVelocity;
    private float stuckTimer = 0f;
    private float stuckThreshold = 1f;
    private Vector2 previousPosition;
    /// <summary>
    /// Starts at the future multiplier until the first OnTimeChange event arrives.
    /// </summary>
    private float timeState = 2f;
    public AudioClip detectionSound; // Sound to play when detecting the player
    private bool hasPlayedSound = false; // To ensure the sound plays only once
    private float chaseTimer = 0f;
    private float chaseDelay = .2f; // Time before enemy starts moving
    private bool playerDetected = false;

    void Start()
    {
        player = GameObject.FindWithTag("Player")?.transform;
        rb = GetComponent<Rigidbody2D>();
        previousPosition = rb.position;
    }

    void FixedUpdate()
    {
        // If player reference is lost, attempt to find it again
        if (player == null)
        {
            // Retried every physics step because the player object may not exist yet at Start or
            // OnEnable.
            player = GameObject.FindWithTag("Player")?.transform;
        }

        // Check if player is within detection radius
        if (Vector2.Distance(transform.position, player.position) <= detectionRadius)
        {
            // Runs once per entry into the radius, so the chase delay restarts each time the
            // player comes back in range.
            if (!playerDetected)
            {
                playerDetected = true;
                chaseTimer = 0f;

                // Play a sound effect when the player is detected for the first time
                if (!hasPlayedSound)
                {
                    AudioManager.Instance.PlaySoundEffect(detectionSound);
                    hasPlayedSound = true;

                    // Toggle 'isChasing' once.
                    animator.SetBool("isChasing", true);
                }
            }

            chaseTimer += Time.fixedDeltaTime;
            // The enemy eases to a stop for chaseDelay seconds of fixed steps before it starts
            // chasing.
            if (chaseTimer >= chaseDelay)
            {
                 // Calculate direction toward the player
                Vector2 directionToPlayer = ((Vector2)(player.position - transform.position)).normalized;

                // Check for obstacles in the path
                if (!IsPathBlocked(directionToPlayer))
                {
                    lastDirection = directionToPlayer; // Follow the player
                }
                else
                {
                    lastDirection = FindAlternativePath(directionToPlayer); // Navigate around the wall
                }

                // SMOOTH TURNING
                float angle = Vector2.Angle(rb.velocity, directionToPlayer);
                float dynamicAcceleration = Mathf.Lerp(accelerationTime, 0.1f, angle / 180);

                // Apply smooth acceleration towards the new direction
                Vector2 targetVelocity = lastDirection * moveSpeed * timeState;
                // Target speed is moveSpeed scaled by timeState: 3.5 × 2 = 7 in future mode, 3.5 ×
                // 0.75 = 2.625 in past, and 0 in present, so present mode damps the enemy to a
                // halt.
                if (rb.velocity != targetVelocity)
                {
                    rb.velocity = Vector2.SmoothDamp(rb.velocity, targetVelocity, ref smoothVelocity, dynamicAcceleration);
                }
            }
            else
            {
                // Stop moving while waiting to chase
                rb.velocity = Vector2.SmoothDamp(rb.velocity, Vector2.zero, ref smoothVelocity, accelerationTime);
            }
        }
        else
        {
            // Player is out of range, reset sound state
            playerDetected = false;
            // Clearing these here re-arms the detection sound and chase delay for the next entry.
            chaseTimer = 0f;
            if (hasPlayedSound)
            {
                hasPlayedSound = false;
            }

            // Stop moving when the player is out of range
            rb.velocity = Vector2.SmoothDamp(rb.velocity, Vector2.zero, ref smoothVelocity, accelerationTime);

            // Toggle 'isChasing' once.
            animator.SetBool("isChasing", false);
        }
    }

    bool IsPathBlocked(Vector2 direction)
    {
        float rayDistance = 1f; // Check for obstacles slightly ahead of the enemy
        // Only colliders on obstacleLayer within one unit count as blocking.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, rayDistance, obstacleLayer);
        return hit.collider != null;
    }

    void DetectIfStuck()
    {
        if (rb.velocity.magnitude < 0.1f) // Check if movement is very slow
        {
            stuckTimer += Time.deltaTime;
            if (stuckTimer > stuckThreshold) // If stuck for more than threshold, pick a new direction
            {
                lastDirection = FindAlternativePath(lastDirection); // Force new direction
                stuckTimer = 0f;
            }
        }
        else
        {
            stuckTimer = 0f;
        }
        previousPosition = rb.position;
    }

    Vector2 FindAlternativePath(Vector2 originalDirection)
    {
        // Rotate left or right to find a clear path
        int angleIncrement = 15; // Rotate in increments of 15 degrees
        // 180 / 15 = 12, so the loop tests i from -12 to 12: 25 directions spanning ±180°, and
        // both ends point straight back.
        int maxAttempts = 180 / angleIncrement; // Half circle sweep

        Vector2 bestDirection = Vector2.zero;
        float shortestPathLength = float.MaxValue;

        // Check forward path first before searching alternatives
        if (!IsPathBlocked(originalDirection))
        {
            bestDirection = originalDirection;
            // Rotated directions replace this only when strictly closer, measured from one unit
            // ahead along each direction.
            shortestPathLength = Vector2.Distance(transform.position + (Vector3)originalDirection, player.position);
        }

        // Search the rotated directions for a path closer to the player
        for (int i = -maxAttempts; i <= maxAttempts; i++)
        {
            float angle = i * angleIncrement;
            Vector2 testDirection = Quaternion.Euler(0, 0, angle) * originalDirection;

            if (!IsPathBlocked(testDirection))
            {
                // Ensure the enemy does not choose a direction that moves it farther away from the player
                float newDistanceToPlayer = Vector2.Distance(transform.position + (Vector3)testDirection, player.position);

                if (newDistanceToPlayer < shortestPathLength)
                {
                    shortestPathLength = newDistanceToPlayer;
                    bestDirection = testDirection;
                }
            }
        }

        // If no good path found, move randomly
        if (bestDirection == Vector2.zero)
        {
            // Reached only when all tested rays hit an obstacle.
            bestDirection = Random.insideUnitCircle.normalized;
        }

        return bestDirection;
    }

    void OnEnable()
    {
        player = GameObject.FindWithTag("Player")?.transform;
        // Paired with the unsubscribe in OnDisable so a disabled enemy no longer receives time
        // changes.
        TimeEventManager.OnTimeChange += UpdateTimeState;
    }

    void OnDisable()
    {
        TimeEventManager.OnTimeChange -= UpdateTimeState;
    }

    /// <summary>
    /// Only 1 and -1 are matched; any other mode value is treated as present and freezes movement.
    /// </summary>
    void UpdateTimeState(int timeMode)
    {
        if (timeMode == 1) // Future
        {
            timeState = 2f;
        }
        else if (timeMode == -1) // Past
        {
            timeState = .75f;
        }
        else // Present
        {
            timeState = 0f;
        }
    }
}
