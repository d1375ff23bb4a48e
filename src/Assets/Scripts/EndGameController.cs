using UnityEngine;

public class EndGameController : MonoBehaviour
{
    public AudioClip cheeringSound;
    // Start is called before the first frame update
    void Start()
    {
        AudioManager.Instance.volumeMusic(0.05f);
        AudioManager.Instance.PlaySoundEffect(cheeringSound);
    }

}
