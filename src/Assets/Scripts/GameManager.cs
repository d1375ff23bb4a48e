/*
 * Keeps level progress, checkpoint and upgrade counts in one object that survives scene loads. On
 * start it restores the checkpoint through SaveSystem or begins a new game. Advancing a level
 * deactivates the current level object, bumps the level, records a checkpoint when the new level
 * is listed, saves, and spawns a loading screen that reloads GameScene. When GameScene finishes
 * loading, the sceneLoaded handler instantiates the prefab for the current level and clears the
 * loading flag, which blocks repeat advance requests while a load is underway.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Collections;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves in Awake, so only one
    /// manager and one sceneLoaded subscription exist.
    /// </summary>
    public static GameManager instance;

    private int currentLevel;
    private int checkpoint;
    private GameObject currentLevelPrefab;

    public GameObject gameSaved;
    public GameObject[] levelPrefabs;
    public GameObject loadingScreenPrefab;
    /// <summary>
    /// Level numbers that become the saved checkpoint when reached; other levels keep the previous
    /// checkpoint.
    /// </summary>
    private int[] checkpointLevels = { 1, 2, 3, 7, 8, 12, 13, 17, 18, 22 };

    private LoadingScreen loadingScreenScript;
    private int[] upgrades = new int[3];

    public AudioClip beepSound;

    private bool isLoading = false;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        if (SaveSystem.SaveExists()) // Check if a save file exists
        {
            LoadGame();
        }
        else
        {
            NewGame();
        }
    }

    void Update() {
        // K skips to the next level, but only inside GameScene and not while a load is already
        // running.
        if (!isLoading && Input.GetKeyDown(KeyCode.K))
        {
            if (SceneManager.GetActiveScene().name == "GameScene")
            {
                AudioManager.Instance.PlaySoundEffect(beepSound);
                LoadNextLevel();
            }
        }
    }

    public void SaveGame()
    {
        // Only the checkpoint and upgrades are saved, not currentLevel, so a reload restarts at
        // the checkpoint: from level 5 with checkpoint 3, LoadGame resumes at level 3.
        SaveSystem.SaveGame(checkpoint, upgrades);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "GameScene")
        {
            LoadLevelPrefab();
            isLoading = false;
        }
    }

    // Function to start a new game
    public void NewGame()
    {
        currentLevel = 1;
        checkpoint = 1;
        upgrades = new int[3];
        SetCheckpoint(currentLevel);
        SaveGame();

        // Set PlayerHealth to 100
        PlayerPrefs.SetFloat("PlayerHealth", 100f);
        PlayerPrefs.Save(); // Ensure PlayerPrefs are saved immediately
    }

    // Function to load the saved game
    public void LoadGame()
    {
        if (SaveSystem.SaveExists())
        {
            SaveSystem.SaveData loadedData = SaveSystem.LoadGame();
            checkpoint = loadedData.lastCheckpoint;
            currentLevel = checkpoint;
            upgrades = loadedData.upgrades;

            // Set PlayerHealth to 100
            PlayerPrefs.SetFloat("PlayerHealth", 100f);
            PlayerPrefs.Save(); // Ensure PlayerPrefs are saved immediately
        }
        else
        {
            Debug.Log("No save. This button should be disabled.");
        }
    }

    // Function to set a checkpoint
    public void SetCheckpoint(int val)
    {
        checkpoint = val;
    }

    public int GetCheckpoint()
    {
        return checkpoint;
    }

    public bool isCheckpoint()
    {
        return currentLevel == checkpoint;
    }

    public int GetCurrentLevel()
    {
        return currentLevel;
    }

    public void SetCurrentLevel(int level)
    {
        currentLevel = level;
    }

    public bool HasNextLevel()
    {
        // Levels are 1-based against a 0-based prefab array: with 3 prefabs, level 3 has no next
        // level and LoadNextLevel goes to EndScene.
        return currentLevel < levelPrefabs.Length;
    }

    public void SetUpgrade(int index)
    {
        // The index must lie within the upgrades array; each call also writes the save.
        upgrades[index]++;
        SaveGame();
    }

    public int[] GetUpgrades()
    {
        // Returns a copy, so callers cannot change the stored counts.
        return (int[])upgrades.Clone();
    }

    public void LoadLevelPrefab()
    {
        // Remove the previous level prefab
        if (currentLevelPrefab != null)
        {
            Destroy(currentLevelPrefab);
        }

        // Load the new level prefab
        if (levelPrefabs.Length > 0 && currentLevel - 1 >= 0 && currentLevel - 1 < levelPrefabs.Length)
        {
            // currentLevel - 1 maps the 1-based level to its prefab; an out-of-range level leaves
            // no level object.
            currentLevelPrefab = Instantiate(levelPrefabs[currentLevel - 1], Vector3.zero, Quaternion.identity);
        }
    }

    public void LoadNextLevel() {
        if (isLoading) return;

        if (HasNextLevel()) {
            isLoading = true;

            if (currentLevelPrefab != null)
            {
                currentLevelPrefab.SetActive(false);
            }

            currentLevel++;

            // Checked after the increment, so the checkpoint is the level being entered, e.g.
            // going from 2 to 3 sets checkpoint 3.
            if (checkpointLevels.Contains(currentLevel))
            {
                SetCheckpoint(currentLevel);
            }

            SaveGame();

            ShowLoadingScreen();
        }
        else {
            SceneManager.LoadScene("EndScene");
        }
    }

    public void ShowLoadingScreen()
    {
         if (loadingScreenPrefab != null)
        {
            GameObject loadingScreen = Instantiate(loadingScreenPrefab);
            loadingScreen.SetActive(true);
            loadingScreenScript = loadingScreen.GetComponent<LoadingScreen>();
            if (loadingScreenScript != null)
            {
                loadingScreenScript.sceneToLoad = "GameScene";
                loadingScreenScript.StartLoading();
            }
            else
            {
                Debug.LogError("LoadingScreen script not found on the loading screen prefab.");
            }
        }
        else
        {
            Debug.LogError("Loading screen prefab is not assigned.");
        }
    }

    public IEnumerator ShowGameSavedMessage()
    {
        GameObject gameSavedInstance = Instantiate(gameSaved, Vector3.zero, Quaternion.identity);
        CanvasGroup canvasGroup = gameSavedInstance.GetComponent<CanvasGroup>();

        if (canvasGroup == null)
        {
            // Added when missing so the alpha fade below has a component to drive.
            canvasGroup = gameSavedInstance.AddComponent<CanvasGroup>();
        }

        Canvas canvas = gameSavedInstance.GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            // Draws the message above canvases with a lower sorting order.
            canvas.sortingOrder = 10;
        }

        gameSavedInstance.SetActive(true);
        canvasGroup.alpha = 0;

        float fadeDuration = 0.5f;
        float elapsedTime = 0f;

        // Fades in over 0.5 s, holds 3 s, then fades out over 0.5 s; alpha is set to the end value
        // after each loop because the last lerp step stops short of 1 or 0.
        while (elapsedTime < fadeDuration)
        {
            canvasGroup.alpha = Mathf.Lerp(0, 1, elapsedTime / fadeDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        canvasGroup.alpha = 1;

        yield return new WaitForSeconds(3f);

        elapsedTime = 0f;
        while (elapsedTime < fadeDuration)
        {
            canvasGroup.alpha = Mathf.Lerp(1, 0, elapsedTime / fadeDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        canvasGroup.alpha = 0;

        gameSavedInstance.SetActive(false);
        Destroy(gameSavedInstance);
    }
}
