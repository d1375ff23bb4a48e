using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    [Header("Audio Sources")]
    private AudioSource musicSource; // AudioSource for background music
    private AudioSource sfxSource;   // AudioSource for sound effects

    [Header("Audio Clips")]
    public AudioClip backgroundMusic; // The background music clip
    public AudioClip hoverSound;     // Hover sound for buttons

    [Header("Volume Settings")]
    [Range(0f, 1f)]
    public float musicVolume = 0.1f; // Master volume for music
    [Range(0f, 1f)]
    public float sfxVolume = 0.5f;   // Master volume for sound effects
    private bool isMusicMuted;      // Tracks if music volume is muted
    private bool isSfxMuted;        // Tracks if sound effect volume is muted

    [Header("Button Sprites")]
    public Sprite musicOnSprite;
    public Sprite musicOffSprite;
    public Sprite sfxOnSprite;
    public Sprite sfxOffSprite;
    public Image musicButtonImage; // Image component for Music button
    public Image sfxButtonImage;   // Image component for SFX button

    public static AudioManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject); // Call once if instance does not exist
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Initialize audio sources
        musicSource = gameObject.AddComponent<AudioSource>();
        sfxSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true; // Loop the background music

        // Load saved audio settings
        isMusicMuted = PlayerPrefs.GetInt("IsMusicMuted", 0) == 1;
        isSfxMuted = PlayerPrefs.GetInt("IsSfxMuted", 0) == 1;

        ApplySavedAudioSettings(isMusicMuted, isSfxMuted);

        // Play background music
        PlayBackgroundMusic();


        UpdateSprites();

        SceneManager.sceneLoaded += OnSceneLoaded;

    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        setUpAudioButtons();
        pitchMusic(1f);
        if (!GetMusicIsMuted())
        {
            volumeMusic(0.15f);
        }
    }

    public void setUpAudioButtons()
    {
        // Resolve button references dynamically
        CacheButtonReferences();
        UpdateSprites();
    }


    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded; // Unsubscribe to prevent errors
    }

    private void PlayBackgroundMusic()
    {
        if (backgroundMusic == null)
        {
            return;
        }

        musicSource.clip = backgroundMusic;
        musicSource.volume = isMusicMuted ? 0 : musicVolume;
        musicSource.Play();
    }


    public void pitchMusic(float pitchValue)
    {
        if (musicSource != null)
        {
            musicSource.pitch = Mathf.Clamp(pitchValue, -3f, 3f);
        }
    }

    public void volumeMusic(float volumeValue)
    {
        if (musicSource != null)
        {
            musicSource.volume = Mathf.Clamp(volumeValue, -3f, 3f);
        }
    }

    public void PlaySoundEffect(AudioClip clip)
    {
        if (clip != null && !isSfxMuted)
        {
            sfxSource.PlayOneShot(clip, sfxVolume);
        }
    }

    // Methods to control music
    public bool GetMusicIsMuted()
    {
        return isMusicMuted;
    }

    public void SetMusicIsMuted(bool value)
    {
        isMusicMuted = value;
        musicSource.volume = value ? 0 : musicVolume;
        PlayerPrefs.SetInt("IsMusicMuted", value ? 1 : 0);
        PlayerPrefs.Save();
        UpdateSprites();
    }

    // Methods to control sound effect volume
    public bool GetSfxIsMuted()
    {
        return isSfxMuted;
    }

    public void SetSfxIsMuted(bool value)
    {
        isSfxMuted = value;
        sfxSource.volume = value ? 0 : sfxVolume;
        PlayerPrefs.SetInt("IsSfxMuted", value ? 1 : 0);
        PlayerPrefs.Save();
        UpdateSprites();
    }

    // Apply saved mute states
    public void ApplySavedAudioSettings(bool musicMuted, bool sfxMuted)
    {
        SetMusicIsMuted(musicMuted);
        SetSfxIsMuted(sfxMuted);
    }

    // Toggle music volume
    public void ToggleMusicVolume()
    {
        SetMusicIsMuted(!GetMusicIsMuted());
    }

    // Toggle sound effect volume
    public void ToggleSfxVolume()
    {
        SetSfxIsMuted(!GetSfxIsMuted());
    }

    private void UpdateSprites()
    {
        // Update the Music button sprite
        if (musicButtonImage != null)
        {
            musicButtonImage.sprite = GetMusicIsMuted() ? musicOffSprite : musicOnSprite;
        }

        // Update the SFX button sprite
        if (sfxButtonImage != null)
        {
            sfxButtonImage.sprite = GetSfxIsMuted() ? sfxOffSprite : sfxOnSprite;
        }
    }

    private void CacheButtonReferences()
    {
        // Resolve the Music button's Image dynamically
        musicButtonImage = GameObject.FindWithTag("MusicButton")?.GetComponent<Image>();

        // Resolve the SFX button's Image dynamically
        sfxButtonImage = GameObject.FindWithTag("SfxButton")?.GetComponent<Image>();
    }
}
