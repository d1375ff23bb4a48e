/*
 * Drives a pause button: Escape or P toggles the pause menu, freezing game time and lowering music
 * on pause and restoring both on resume. The same component gives hover feedback, growing the
 * button by hoverScale and shrinking it back with short coroutines that run on unscaled time so
 * they still animate while paused, and plays optional hover and click sounds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class PauseBtnController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private Button myButton;
    private Image buttonImage;
    public float hoverScale = 1.1f;
    public float scaleSpeed = 0.2f;
    public AudioClip hoverSound; // Sound that will play on hover
    public AudioClip clickSound; // Sound that will play on click
    public GameObject pauseMenu;
    private Vector3 originalScale;

    void Start()
    {
        myButton = GetComponent<Button>();
        buttonImage = myButton.GetComponent<Image>();
        originalScale = myButton.transform.localScale;

        AudioManager.instance.setUpAudioButtons();
    }

    void Update()
    {
        // Toggles by the menu's current active state, so with no menu assigned the keys do
        // nothing.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P))
        {
            if (pauseMenu)
            {
                if (pauseMenu.activeSelf)
                {
                    ResumeGame();
                }
                else
                {
                    PauseGame();
                }
            }
        }
    }

    public void PauseGame()
    {
        if (!AudioManager.instance.GetMusicIsMuted()) {
            AudioManager.Instance.volumeMusic(0.05f);
        }
        Time.timeScale = 0f;
        if (pauseMenu)
        {
            pauseMenu.SetActive(true);
        }
    }

    public void ResumeGame()
    {
        if (!AudioManager.Instance.GetMusicIsMuted()) {
            AudioManager.Instance.volumeMusic(0.15f);
        }
        Time.timeScale = 1f;
        if (pauseMenu)
        {
            pauseMenu.SetActive(false);
        }
    }

    public void ReturnMainMenu()
    {
        // Time.timeScale is global and kept across scene loads, so it is reset first or the menu
        // scene would start frozen.
        Time.timeScale = 1f;
        SceneManager.LoadScene("MenuScene");
    }

    private void DisableButton()
    {
        myButton.interactable = false;
        // Keeps the colour but sets alpha to 0.7 to dim the button; the button named continueBtn
        // also gets a "No Save Available" label.
        buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, 0.7f);
        if (myButton.name == "continueBtn")
        {
            myButton.GetComponentInChildren<TextMeshProUGUI>().text = "No Save Available";
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (myButton.interactable)
        {
            // Stops a scale animation still in progress so two coroutines don't fight over
            // localScale.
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
        // Starts from the current scale, so an interrupted animation continues smoothly; e.g.
        // original scale 1 and hoverScale 1.1 lerp toward 1.1 over 0.1 s.
        Vector3 target = originalScale * targetScale;
        float time = 0f;
        float duration = 0.1f;
        Vector3 initialScale = myButton.transform.localScale;

        while (time < duration)
        {
            time += Time.unscaledDeltaTime; // Use unscaled time to work with Time.timeScale = 0
            myButton.transform.localScale = Vector3.Lerp(initialScale, target, time / duration);
            yield return null;
        }

        myButton.transform.localScale = target;
    }
}
