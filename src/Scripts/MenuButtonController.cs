using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class MenuButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public string sceneName = "GameScene";
    private Button myButton;
    private Image buttonImage;
    public float hoverScale = 1.1f;
    public float scaleSpeed = 0.2f;
    private Vector3 originalScale;
    public AudioClip hoverSound; // Sound that will play on hover
    public AudioClip clickSound; // Sound that will play on click
    private bool buttonEnabled;

    void Start()
    {
        myButton = GetComponent<Button>();
        buttonImage = myButton.GetComponent<Image>();
        originalScale = myButton.transform.localScale;
    }

    void Update() {
        // If there is a save and "continue" button is disabled, enable it. Vice versa.
        bool hasSave = GameManager.instance.GetCheckpoint() > 1;
        if (myButton.name == "newGameBtn") {
            EnableButton();
        }
        if (myButton.name == "continueBtn") {
            if (hasSave && !buttonEnabled) {
                EnableButton();
                buttonEnabled = true;
            }
            else if (!hasSave && buttonEnabled) {
                DisableButton();
                buttonEnabled = false;
            }
        }
    }

    public void LoadGame()
    {
        // Load saved checkpoint and load scene.
        // Position to be set in the checkpoint script.
        GameManager.instance.LoadGame();
        loadGameScene();
    }

    public void NewGame()
    {
        // Restart checkpoint and delete save file and load scene.
        // Position to be set in the checkpoint script.
        SaveSystem.DeleteSave();
        GameManager.instance.NewGame();
        loadGameScene();
    }

    public void loadGameScene()
    {
        // Show the loading screen for the game scene
        GameManager.instance.ShowLoadingScreen();
    }

    public void QuitGame()
    {
        #if UNITY_EDITOR
        // Stop play mode in the editor
        UnityEditor.EditorApplication.isPlaying = false;
        #else
        // Quit the game in a built version
        Application.Quit();
        #endif
    }

    public void ToggleMusic()
    {
        AudioManager.instance.ToggleMusicVolume();
    }

    public void ToggleAllSound()
    {
        AudioManager.instance.ToggleSfxVolume();
    }

    private void EnableButton() {
        myButton.interactable = true;
        buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, 1f);
        if (myButton.name == "continueBtn") {
            myButton.GetComponentInChildren<TextMeshProUGUI>().text = "Continue";
        }
    }

    private void DisableButton() {
        myButton.interactable = false;
        buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, 0.7f);
        if (myButton.name == "continueBtn") {
            myButton.GetComponentInChildren<TextMeshProUGUI>().text = "No Save Available";
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (myButton.interactable) {
            StopAllCoroutines();
            StartCoroutine(ScaleButton(hoverScale));

            if (hoverSound != null)
            {
                AudioManager.Instance.PlaySoundEffect(hoverSound);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickSound != null)
        {
            AudioManager.Instance.PlaySoundEffect(clickSound);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopAllCoroutines();
        StartCoroutine(ScaleButton(originalScale.x));
    }

    IEnumerator ScaleButton(float targetScale)
    {
        Vector3 target = originalScale * targetScale;
        float time = 0f;
        float duration = 0.1f;
        Vector3 initialScale = myButton.transform.localScale;

        while (time < duration)
        {
            time += Time.deltaTime;
            myButton.transform.localScale = Vector3.Lerp(initialScale, target, time / duration);
            yield return null;
        }

        myButton.transform.localScale = target;
    }
}
