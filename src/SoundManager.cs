/*
 * Plays music on one AudioSource and sound effects on another, taking their starting volumes from
 * the saved player settings in Start. That is why SaveDataManager.Instance must already be set by
 * then. _musicVolume holds the chosen music level: PlayMusic reapplies it, while FadeAudio changes
 * only the source's volume over time and leaves it unchanged.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the music and the sound effects through two audio sources and keeps their volumes.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public AudioSource musicSource;
    public AudioSource soundSource;
    public AudioClip menuTheme;

    [HideInInspector]
    public float soundVolume = 1f;

    private float _musicVolume = 1f;
    private Coroutine _fadeRoutine;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        SetMusicVolume(SaveDataManager.Instance.playerSettings.volumeMusic);
        SetSoundVolume(SaveDataManager.Instance.playerSettings.volumeSound);
    }

    /// <summary>
    /// Menu sounds are left out while the player has turned them off.
    /// </summary>
    public void PlaySound(string soundName, bool isMenuSound, float pitchMin, float pitchMax)
    {
        if (isMenuSound && SaveDataManager.Instance.playerSettings.menuSounds == "off")
        {
            return;
        }

        // Each call loads the clip by name from Resources/Sounds and replaces the clip of the
        // single sound source, so a new sound cuts off the one playing.
        soundSource.clip = Resources.Load<AudioClip>("Sounds/" + soundName);
        // Float Random.Range picks a pitch between the bounds; equal bounds give a fixed pitch.
        soundSource.pitch = Random.Range(pitchMin, pitchMax);
        soundSource.volume = soundVolume;
        soundSource.Play();
    }

    public void PlayMenuTheme()
    {
        if (musicSource.clip == menuTheme && musicSource.isPlaying)
        {
            return;
        }

        musicSource.clip = menuTheme;
        // With a music volume of 0, the theme is assigned but playback is stopped.
        PlayMusic(_musicVolume > 0f);
    }

    public void PlayMusic(bool play)
    {
        if (play)
        {
            musicSource.volume = _musicVolume;
            if (!musicSource.isPlaying)
            {
                musicSource.Play();
            }
        }
        else
        {
            musicSource.Stop();
        }
    }

    public void SetMusicVolume(float volume)
    {
        _musicVolume = volume;
        musicSource.volume = volume;
    }

    public void SetSoundVolume(float volume)
    {
        soundVolume = volume;
        soundSource.volume = volume;
    }

    public void FadeAudio(float duration, float targetVolume)
    {
        if (_fadeRoutine != null)
        {
            // A new fade stops the running one and starts from the source's current volume.
            StopCoroutine(_fadeRoutine);
        }

        _fadeRoutine = StartCoroutine(FadeRoutine(duration, targetVolume));
    }

    private IEnumerator FadeRoutine(float duration, float targetVolume)
    {
        float startVolume = musicSource.volume;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.unscaledDeltaTime;
            // unscaledDeltaTime keeps the fade running while the time scale is 0. Lerp clamps at
            // 1; for example, going from 0.5 to 0 over 2 seconds gives 0.25 after 1 second. A
            // duration of 0 or less skips the loop.
            musicSource.volume = Mathf.Lerp(startVolume, targetVolume, elapsed / duration);
            yield return null;
        }

        musicSource.volume = targetVolume;
        _fadeRoutine = null;
    }
}
