/*
 * Drives the 2D player: it reads axis input each frame, inverted while the chase event reports
 * true, and eases a Rigidbody2D toward that direction in FixedUpdate. It also runs a three-state
 * time mode (1 normal, -1 speed, 0 freeze), broadcast through TimeEventManager.ChangeTime and paid
 * for from an energy meter. Normal mode refills energy and speed mode drains it. Freeze needs a
 * full bar and runs as a coroutine that empties it while blocking the mode keys. An enemy
 * collision starts a death coroutine that halts time, waits out the animation, then charges health
 * saved in PlayerPrefs and reloads the level or the checkpoint.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
    [SerializeField] public Image speedIcon;
    [SerializeField] public Image slowIcon;
    [SerializeField] public Image stopIcon;

    public float maxHealth = 100f;
    /// <summary>
    /// Carried between scene loads through the "PlayerHealth" PlayerPrefs key; only
    /// ReloadSceneWithHealth changes it.
    /// </summary>
    private float currentHealth;
    public float maxEnergy = 100f;
    private float currentEnergy;
    
    /// <summary>
    /// Base freeze length in seconds; each point in upgrade slot 2 adds 0.5 s in StopTimeDepletion.
    /// </summary>
    private float delayBeforeSpeedMode = 0.8f;
    
    private Vector2 currentVelocity = Vector2.zero;
    public float acceleration = 10f; // Adjust this for smoother acceleration
    public float deceleration = 15f; // Adjust for smooth stopping

    private Rigidbody2D rb;
    private Vector2 movement;

    public Animator animator;

    [SerializeField] private float moveSpeed = 2.7f;

    public Bar healthbar;
    public Bar energyBar;
    
    private bool isImmune;
    private bool isHit;

    /// <summary>
    /// Set by the death and teleport coroutines; while true, Update pins time to 0 and skips all
    /// mode handling, and nothing here sets it back to false.
    /// </summary>
    private bool timeStop;
    private Coroutine stopTimeCoroutine;
    /// <summary>
    /// True only while StopTimeDepletion runs; it blocks the Z, C and X keys so a freeze cannot be
    /// interrupted or restarted.
    /// </summary>
    private bool isDepleting;
    
    /// <summary>
    /// 1 = normal, -1 = speed, 0 = freeze; the value chosen here is what ChangeTime receives each
    /// frame.
    /// </summary>
    private int timeMode = 1;

    private float energyDecreaseRate = 32f;
    private float energyIncreaseRate = 20f;

    /// <summary>
    /// Minimum energy needed to enter speed mode with Z.
    /// </summary>
    public int speedModeThreshold = 30;

    public float damage = 34f;
    
    /// <summary>
    /// Read by index: [0] adds 3 per point to the refill rate, [1] adds 3 per point to the speed
    /// drain, and [2] lengthens freeze; the array must hold at least three entries.
    /// </summary>
    int[] currentUpgrades;

    public AudioClip swapSound;
    public AudioClip swapErrorSound;
    public AudioClip dieSound;
    public AudioClip teleportSound;

    /// <summary>
    /// Makes the death sound and the playerHit coroutine start at most once per scene instance.
    /// </summary>
    private bool hasPlayedCollisionSound = false;
    private bool isBeingChased;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // Falls back to maxHealth when no health has been saved yet, for example on a fresh save.
        currentHealth = PlayerPrefs.GetFloat("PlayerHealth", maxHealth);
        healthbar.SetMaxFill(maxHealth);
        healthbar.SetFill(currentHealth);

        currentEnergy = maxEnergy;
        energyBar.SetMaxFill(maxEnergy);


        timeMode = 1;
        currentUpgrades = GameManager.instance.GetUpgrades();
        AudioManager.Instance.PlaySoundEffect(teleportSound);
        AudioManager.Instance.pitchMusic(1f);
        // Music volume is only restored when the player has not muted it, so a mute survives the
        // level start.
        if(!AudioManager.instance.GetMusicIsMuted())
        {
            AudioManager.Instance.volumeMusic(0.15f);
        }
    }
    
    // Update is called once per frame
    void Update()
    {
       // While chased, both axes are negated, so the controls are mirrored.
       if(!isBeingChased)
       {
        movement.x = Input.GetAxisRaw("Horizontal");
        movement.y = Input.GetAxisRaw("Vertical");
       }
       else
       {
        movement.x = -Input.GetAxisRaw("Horizontal");
        movement.y = -Input.GetAxisRaw("Vertical");
       }
        UpdateAnimationState();

        // Once dying or teleporting, time is forced to 0 every frame and the rest of Update is
        // skipped.
        if (timeStop)
        {
            TimeEventManager.ChangeTime(0);
            return; // Skip other time management when stopped
        }
        
        // Speed mode drops back to normal when the bar runs dry; freeze (0) is excluded because
        // its coroutine restores the mode itself.
        if (timeMode != 0 && currentEnergy <= 0)
        {
            timeMode = 1;
        }

        if (!isDepleting)
        {
            if (Input.GetKeyDown(KeyCode.Z) && currentEnergy >= speedModeThreshold)
            {
                timeMode = -1;
                AudioManager.Instance.PlaySoundEffect(swapSound);
            }

            if (Input.GetKeyDown(KeyCode.C))
            {
                timeMode = 1;
                AudioManager.Instance.PlaySoundEffect(swapSound);
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                // Exact equality works because UpdateEnergy clamps to maxEnergy, so a full refill
                // lands exactly on the maximum.
                if (currentEnergy == maxEnergy)
                {
                    // Stops any earlier freeze coroutine before starting a new one, so two never
                    // drain the bar at once.
                    if (stopTimeCoroutine != null)
                    {
                        StopCoroutine(stopTimeCoroutine);
                    }
                    AudioManager.Instance.PlaySoundEffect(swapSound);
                    timeMode = 0;
                    stopTimeCoroutine = StartCoroutine(StopTimeDepletion());
                }
                else
                {
                    AudioManager.Instance.PlaySoundEffect(swapErrorSound);
                }
            }
        }
        
        UpdateStateIcon();

        // Example: with upgrade [1] = 2, speed mode drains 32 + 6 = 38 per second. In freeze mode
        // neither branch runs, so only the coroutine changes energy.
        if (timeMode == -1) // Speed Mode
        {
            UpdateEnergy(-(energyDecreaseRate + currentUpgrades[1] * 3)); // Speed Mode drains energy quickly
            TimeEventManager.ChangeTime(-1);
            AudioManager.Instance.pitchMusic(0.9f);
        }
        else if (timeMode == 1) // Normal Mode
        {
            // Example: with upgrade [0] = 1, energy refills at 23 per second, so an empty bar
            // takes about 4.3 s to fill.
            UpdateEnergy(energyIncreaseRate + currentUpgrades[0] * 3); // Normal Mode gains energy
            TimeEventManager.ChangeTime(1);
            AudioManager.Instance.pitchMusic(1.05f);
        }

    }

    public void makeImmune()
    {
        isImmune = true;
    }

    public bool isPlayerHit()
    {
        return isHit;
    }

    void FixedUpdate()
{
    // Normalizing keeps diagonal input from moving faster than straight input.
    Vector2 targetVelocity = movement.normalized * moveSpeed;

    // Smooth acceleration
    if (movement.magnitude > 0)
    {
        // The Lerp factor is a fraction per physics step; for example a 0.02 s step times 10
        // closes 20% of the remaining gap to the target velocity.
        rb.velocity = Vector2.Lerp(rb.velocity, targetVelocity, Time.fixedDeltaTime * acceleration);
    }
    else
    {
        rb.velocity = Vector2.Lerp(rb.velocity, Vector2.zero, Time.fixedDeltaTime * deceleration);
    }
}

    void UpdateAnimationState()
    {
        // Checks run in a fixed order (down, right, left, up), so diagonal input shows the earlier
        // match; for example down-right shows state 1.
        if (movement.y < 0)
        {
            animator.SetInteger("animStatus", 1);
        }
        else if (movement.x > 0)
        {
            animator.SetInteger("animStatus", 2);
        }
        else if (movement.x < 0)
        {
            animator.SetInteger("animStatus", 3);
        }
        else if (movement.y > 0)
        {
            animator.SetInteger("animStatus", 4);
        }
        else 
        {
            animator.SetInteger("animStatus", 0);
        }
    }

    private void UpdateEnergy(float energyChange)
    {
        // The rate is scaled by Time.deltaTime so callers pass a per-second change, and the result
        // stays within 0 to maxEnergy.
        currentEnergy = Mathf.Clamp(currentEnergy + energyChange * Time.deltaTime, 0, maxEnergy); // Clamp between 0 and maxEnergy
        energyBar.SetFill(currentEnergy);
    }

    private IEnumerator StopTimeDepletion()
    {
        isDepleting = true;

        // Immediately snap to stopped time
        TimeEventManager.ChangeTime(0);
        if(!AudioManager.instance.GetMusicIsMuted())
        {
            AudioManager.Instance.pitchMusic(0.9f);
            AudioManager.Instance.volumeMusic(0.08f);
        }

        // Example: with no slot-2 upgrade the freeze lasts 0.8 s at 125 energy per second; with 2
        // points it lasts 1.8 s at about 55.6 per second, so a full bar empties as the timer ends.
        float effectiveDuration = delayBeforeSpeedMode + currentUpgrades[2] * 0.5f;
        float depletionRate = maxEnergy / effectiveDuration;
        float freezeTimeLeft = effectiveDuration;

        // Ends when either the timer or the energy reaches zero, whichever comes first.
        while (freezeTimeLeft > 0 && currentEnergy > 0)
        {
            freezeTimeLeft -= Time.deltaTime;
            currentEnergy = Mathf.Max(0, currentEnergy - depletionRate * Time.deltaTime);
            energyBar.SetFill(currentEnergy);
            yield return null;
        }

        // Releases the input lock before restoring normal mode, so keys work again from the next
        // Update.
        isDepleting = false;

        // Snap back to normal time after the stopped duration
        timeMode = 1;

        TimeEventManager.ChangeTime(1);

        stopTimeCoroutine = null; // Clear the coroutine reference
        if(!AudioManager.instance.GetMusicIsMuted())
        {
            AudioManager.Instance.volumeMusic(0.15f);
        }
    }

    void UpdateStateIcon()
    {
        slowIcon.gameObject.SetActive(timeMode == -1); // Show Slow Mo icon
        stopIcon.gameObject.SetActive(timeMode == 0);  // Show Freeze icon
        speedIcon.gameObject.SetActive(timeMode == 1); // Show Normal Mode icon
    }

    private void OnCollisionEnter2D(Collision2D collision) 
    {
        // isImmune is only ever set to true by makeImmune, so once made immune the player ignores
        // enemies from then on.
        if (!isImmune && collision.gameObject.tag == "Enemy")
        {
            isHit = true;
            if (!hasPlayedCollisionSound) 
            {
                AudioManager.Instance.PlaySoundEffect(dieSound);
                hasPlayedCollisionSound = true; // Mark that the sound has been played
                StartCoroutine(playerHit());
            }
        }
    }

    /// <summary>
    /// Clears the hit flag on leaving any collider, not only an enemy.
    /// </summary>
    void OnCollisionExit2D(Collision2D collision)
    {
        isHit = false;
    }

    /// <summary>
    /// Public coroutine; a caller must start it with StartCoroutine. Real-time waiting keeps the
    /// delay independent of any time-scale change.
    /// </summary>
    public IEnumerator UnfreezeAndLoadLevel()
    {
        timeStop = true;

        animator.SetTrigger("teleportAway");
        yield return null; // Let the animator enter the triggered state

        // Wait for the animation to finish playing (use real-time wait)
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // Length is read one frame after the trigger, so it is the length of the state the
        // animator entered.
        float animationTime = stateInfo.length;
        yield return new WaitForSecondsRealtime(animationTime);

        AudioManager.Instance.PlaySoundEffect(teleportSound);
        GameManager.instance.LoadNextLevel();
    }

    private IEnumerator playerHit()
    {
        timeStop = true;
        animator.SetTrigger("isDead");
        yield return null; // Let the animator enter the triggered state

        // Wait for the animation to finish playing
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        float animationTime = stateInfo.length;
        yield return new WaitForSecondsRealtime(animationTime);

        ReloadSceneWithHealth();
    }

    /// <summary>
    /// Example with damage 34: 100 becomes 66, then 32, then -2. On that last death the first block
    /// reloads the level, and then the second block also runs, resets health to full and loads the
    /// checkpoint if it is above 0.
    /// </summary>
    void ReloadSceneWithHealth()
    {
        if (currentHealth > 0)
        {
            currentHealth -= damage;
            PlayerPrefs.SetFloat("PlayerHealth", currentHealth);
            PlayerPrefs.Save();

            healthbar.SetFill(currentHealth);
            Debug.Log("You died. Restarting current level.");
            GameManager.instance.LoadLevelPrefab();
        }

        if (currentHealth <= 0)
        {
            Debug.Log("You died. Restarting at last checkpoint.");
            currentHealth = maxHealth;
            PlayerPrefs.SetFloat("PlayerHealth", maxHealth);
            PlayerPrefs.Save();
            
            healthbar.SetFill(currentHealth);
            int checkpointLevel = GameManager.instance.GetCheckpoint();

            // A checkpoint of 0 or less skips the checkpoint load, leaving only the reload from
            // the first block.
            if (checkpointLevel > 0)
            {
                GameManager.instance.SetCurrentLevel(checkpointLevel);
                GameManager.instance.LoadLevelPrefab();
            }
        }
    }

    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable keeps the handler attached only while
    /// this component is active.
    /// </summary>
    private void OnEnable()
    {
        // Subscribe to the isChasing event
        ChaseEventManager.isChasing += UpdateChasingState;
    }

    private void OnDisable()
    {
        // Unsubscribe from the isChasing event to prevent memory leaks
        ChaseEventManager.isChasing -= UpdateChasingState;
    }

    // This method runs whenever the isChasing event is triggered
    private void UpdateChasingState(bool chasingState)
    {
        isBeingChased = chasingState;
    }
    

}
