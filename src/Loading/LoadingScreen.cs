/*
 * Loads the scene named by sceneToLoad in the background behind a progress bar, after setting
 * music pitch to 1 and lowering its volume unless muted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
    public Slider progressBar;
    public string sceneToLoad = "GameScene"; // Scene to load

    public void StartLoading()
    {
        AudioManager.Instance.pitchMusic(1f);
        if (!AudioManager.instance.GetMusicIsMuted()) {
            AudioManager.Instance.volumeMusic(0.05f);
        }
        StartCoroutine(LoadSceneAsync());
    }

    IEnumerator LoadSceneAsync()
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneToLoad);
        operation.allowSceneActivation = false; // Prevent auto-transition

        yield return new WaitForSeconds(1f);

        while (!operation.isDone)
        {
            // Unity holds a load with activation blocked at 0.9 progress, so dividing by 0.9 fills
            // the bar: 0.45 shows as 0.5. Once at 0.9 it waits 2 s, then lets the scene activate.
            float progress = Mathf.Clamp01(operation.progress / 0.9f); // Scale progress
            if (progressBar != null)
            {
                progressBar.value = progress;
            }

            // Check if the scene has almost finished loading
            if (operation.progress >= 0.9f)
            {
                yield return new WaitForSeconds(2f);
                operation.allowSceneActivation = true;
            }

            yield return null;
        }

        gameObject.SetActive(false);
    }
}
