using UnityEngine;

/// <summary>
/// Plays the music from the start and the game's sounds. The song and both volumes come from
/// SaveManager, whose Awake has loaded or written the save before this Start.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public AudioSource musicSource;
    public AudioSource soundSource;

    public AudioClip[] songs;
    public AudioClip footStepSound;
    public AudioClip consoleOpenSound;
    public AudioClip consoleCloseSound;
    public AudioClip puzzleCompleteSound;
    public AudioClip wrongGuessSound;

    private SaveManager saveManager;
    private bool musicIsFading;
    private float footStepTimer;
    // Walking adds 1.1 times the frame time, so a step every 0.45 s; sprinting every 0.29 s.
    private float footStepInterval = 0.5f;

    private void Start()
    {
        saveManager = GameObject.Find("Game Manager").GetComponent<SaveManager>();
        musicSource.clip = songs[saveManager.songIndex];
        musicSource.volume = saveManager.musicVolume;
        musicSource.loop = true;
        musicSource.Play();
    }

    private void Update()
    {
        if (musicIsFading)
        {
            // 1.5 per second, the speed of Menus' white fade on exit and reset, so full volume is
            // silent after 0.67 s.
            musicSource.volume = Mathf.MoveTowards(musicSource.volume, 0f, 1.5f * Time.deltaTime);
        }
    }

    public void FadeoutMusic()
    {
        musicIsFading = true;
    }

    public void AddToFootStepTimer(float time)
    {
        footStepTimer += time;
        if (footStepTimer >= footStepInterval)
        {
            // Subtracting keeps the leftover time, as Menus' logo timer does.
            footStepTimer -= footStepInterval;
            PlaySound(footStepSound);
        }
    }

    public void PlayConsoleOpenSound()
    {
        PlaySound(consoleOpenSound);
    }

    public void PlayConsoleCloseSound()
    {
        PlaySound(consoleCloseSound);
    }

    public void PlayPuzzleCompleteSound()
    {
        PlaySound(puzzleCompleteSound);
    }

    public void WrongGuessSound()
    {
        PlaySound(wrongGuessSound);
    }

    private void PlaySound(AudioClip clip)
    {
        soundSource.PlayOneShot(clip, saveManager.soundVolume);
    }
}
