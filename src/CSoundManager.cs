/*
 * Holds one hidden GameObject with an AudioSource for each sound effect and each music track, kept
 * in two arrays of 10 and 3 slots indexed by the ESFX and EMusic values. Initialise fills both
 * arrays once by loading clips from Resources. The play, stop, query and volume methods then index
 * those slots, and playing a sound activates its object. The volume setters also reach
 * UIButtonSound components found in the scene, using IsMusicClip to decide whether a button's clip
 * belongs to music or to effects. SaveSoundData and LoadSoundData persist the stored SFXVolume and
 * MusicVolume values through PlayerPrefs.
 */
using UnityEngine;

public static class CSoundManager
{
    /// <summary>
    /// Both arrays stay null until Initialise runs; the methods that check for null return false or
    /// do nothing before then.
    /// </summary>
    static GameObject[] pAudioSourcesSFX = null,
                          pAudioSourcesMusic = null;

    /// <summary>
    /// These are stored settings only; the properties below change no AudioSource volume
    /// themselves.
    /// </summary>
    static float mnSFXVolume;
    static float mnMusicVolume;

    public static float SFXVolume
    {
        get { return mnSFXVolume; }
        set { mnSFXVolume = value; }
    }
    public static float MusicVolume
    {
        get { return mnMusicVolume; }
        set { mnMusicVolume = value; }
    }

    public static bool Initialise()
    {
        // A null SFX array marks the first call. A second call logs and returns false without
        // creating duplicate objects.
        if (pAudioSourcesSFX == null)
        {
            pAudioSourcesSFX = new GameObject[10];
            pAudioSourcesMusic = new GameObject[3];
        }
        else
        {
            Debug.Log("SoundManager Initialized already");
            return false;
        }
       
        //Create new game objects to hold the audio sources for each SFX
        AddSFX(ESFX.SFX_Budget, "Sound/SFX/Pop_up_Budget");
        AddSFX(ESFX.SFX_Event, "Sound/SFX/Pop_up");
        AddSFX(ESFX.SFX_Election, "Sound/SFX/Elections_In");
        AddSFX(ESFX.SFX_OpWin, "Sound/SFX/Operation_Success");
        AddSFX(ESFX.SFX_OpLose, "Sound/SFX/Operation_Failure");
        AddSFX(ESFX.SFX_Combat, "Sound/SFX/combat_match");
        AddSFX(ESFX.SFX_Increase, "Sound/SFX/Inc");
        AddSFX(ESFX.SFX_Decrease, "Sound/SFX/Dec");
        AddSFX(ESFX.SFX_Button, "Sound/SFX/ButtonClickFeedback");
        AddSFX(ESFX.SFX_EndTurn, "Sound/SFX/end_turn");

        //Create new game objects to hold the audio sources for each Music
        AddMusic(EMusic.SM_MenuMusic, "Sound/Music/Music_Main");
        AddMusic(EMusic.SM_MenuWin, "Sound/Music/Music_Win");
        AddMusic(EMusic.SM_MenuLost, "Sound/Music/Music_Lost");

        return true;
    }

    //Create a new game object and add an Audio source to it
    private static void AddSFX(ESFX eSound, string path)
    {
        int soundID = (int)eSound;
        GameObject SFXObj = new GameObject("SFX: " + path);
        SFXObj.transform.position = Vector2.zero;

        //load the audio clip from file
        AudioClip loadedSFXFile = Resources.Load(path) as AudioClip;
        // A missing clip is logged, but the object is still created and stored, leaving an
        // AudioSource with no clip.
        if (!loadedSFXFile)
        {
            Debug.Log("Could not load sfx at path :" + path);
        }

        //add an audio source component to the game object and set it's clip to the one loaded
        AudioSource audioSource = SFXObj.AddComponent<AudioSource>();
        audioSource.clip = loadedSFXFile;
        audioSource.volume = 1.0f;
        audioSource.pitch = 1.0f;

        //Disable the object until it is activated
        SFXObj.active = false;
        pAudioSourcesSFX[soundID] = SFXObj;
    }

    /// <summary>
    /// Returns false before Initialise or for an ID of 10 or more. Otherwise it restarts the clip
    /// from the beginning with the requested looping.
    /// </summary>
    public static bool PlaySFX(ESFX eSound, bool loop = false)
    {
        if (pAudioSourcesSFX == null)
        {
            return false;
        }
        int snd = (int)eSound;

        const int max = 10;
        //SFX out of bounds
        if (snd >= max)
        {
            Debug.Log("Invalid SFX ID");
            return false;
        }

        GameObject sound = pAudioSourcesSFX[snd];
        // The object stays active after this call; stopping the sound does not deactivate it.
        sound.active = true;
        AudioSource audioSource = sound.GetComponent<AudioSource>();
        audioSource.loop = loop;
        audioSource.Play();

        return true;
    }

    /// <summary>
    /// Uses the same guards as PlaySFX; for a valid slot it reports the AudioSource's isPlaying
    /// flag.
    /// </summary>
    public static bool IsSFXPlaying(ESFX eSound)
    {
        if (pAudioSourcesSFX == null)
        {
            return false;
        }

        int snd = (int)eSound;

        const int max = 10;
        //SFX out of bounds
        if (snd >= max)
        {
            Debug.Log("Invalid SFX ID");
            return false;
        }

        AudioSource audioSource = pAudioSourcesSFX[snd].GetComponent<AudioSource>();

        return audioSource.isPlaying;
    }

    /// <summary>
    /// Returns true only when a playing sound was stopped. It returns false when the sound was
    /// already silent or the ID is rejected.
    /// </summary>
    public static bool StopSFX(ESFX eSound)
    {
        if (pAudioSourcesSFX == null)
        {
            return false;
        }
        int snd = (int)eSound;

        const int max = 10;
        //SFX out of bounds
        if (snd >= max)
        {
            Debug.Log("Invalid SFX ID");
            return false;
        }

        AudioSource audioSource = pAudioSourcesSFX[snd].GetComponent<AudioSource>();

        //Stop this sound if it is playing
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
            return true;
        }
        return false;
    }

    //Loop over all game objects that have SFX sounds and stop them
    public static void StopSFXAll()
    {
        // Walks all 10 slots. Unlike the other SFX methods it has no null check, so Initialise
        // must have run first.
        const int max = 10;

        for (int i = 0; i < max; i++)
        {
            AudioSource audioSource = pAudioSourcesSFX[i].GetComponent<AudioSource>();

            //Stop this sound if it is playing
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }

        }

    }

    /// <summary>
    /// Sets the volume of one effect, clamped to 0..1 before it reaches the AudioSource, so 1.4
    /// becomes 1 and -0.2 becomes 0. Returns false for an ID past the array or an empty slot.
    /// </summary>
    public static bool SetVolumeSFX(ESFX eSound, float volume)
    {     
        int snd = (int)eSound;
        Debug.Log(snd + "  " + pAudioSourcesSFX.Length + "  " + pAudioSourcesSFX[snd]);
        if (pAudioSourcesSFX != null && snd >= pAudioSourcesSFX.Length ||
            pAudioSourcesSFX[snd] == null)
        {
            Debug.Log("Invalid SFX ID");
            return false;
        }

        //ensure that the volume value does not go beyond 0->1
        volume = Mathf.Clamp(volume, 0, 1);

        AudioSource audioSource = pAudioSourcesSFX[snd].GetComponent<AudioSource>();
        audioSource.volume = volume;

        return true;
    }
    public static void SetVolumeSFXAll(float volume)
    {
        // Button sounds whose clip is not one of the music clips count as effects and take the
        // value as passed; the clamp below applies only to the effect sources.
        UIButtonSound[] buttons = Object.FindObjectsOfType(typeof(UIButtonSound))as UIButtonSound[];
        foreach (var b in buttons)
        {
            if (!CSoundManager.IsMusicClip(b.audioClip))
            {
                b.volume = volume;
            }
        }


        
        const int max = 10;
        for (int i = 0; i < max; i++)
        {
            // Stops at the first missing slot, logging it and leaving later slots unchanged.
            if (pAudioSourcesSFX == null || pAudioSourcesSFX[i] == null)
            {
                Debug.Log("Invalid SFX ID");
                return;
            }

            //ensure that the volume value does not go beyond 0->1
            volume = Mathf.Clamp(volume, 0, 1);

            AudioSource audioSource = pAudioSourcesSFX[i].GetComponent<AudioSource>();
            audioSource.volume = volume;
        }
        return;
    }
    
    /// <summary>
    /// Mirrors AddSFX for the 3-slot music array, so each EMusic value must be below 3.
    /// </summary>
    private static void AddMusic(EMusic eSound, string path)
    {
        int soundID = (int)eSound;
        GameObject MusicObj = new GameObject("Music: " + path);
        MusicObj.transform.position = Vector2.zero;

        //load the audio clip from file
        AudioClip loadedMusicFile = Resources.Load(path) as AudioClip;
        if (!loadedMusicFile)
        {
            Debug.Log("Could not load music at path :" + path);
        }

        //add an audio source component to the game object and set it's clip to the one loaded
        AudioSource audioSource = MusicObj.AddComponent<AudioSource>();
        audioSource.clip = loadedMusicFile;
        audioSource.volume = 1.0f;
        audioSource.pitch = 1.0f;

        //Disable the object until it is activated
        MusicObj.active = false;
        pAudioSourcesMusic[soundID] = MusicObj;
    }

    /// <summary>
    /// Rejects IDs of 3 or more and calls made before Initialise, then activates the track's object
    /// and plays the track from the start.
    /// </summary>
    public static bool PlayMusic(EMusic eSound,bool loop)
    {
        int snd = (int)eSound;

        const int max = 3;
        //Music out of bounds
        if (pAudioSourcesMusic == null || snd >= max)
        {
            Debug.Log("Invalid Music ID");
            return false;
        }

        GameObject sound = pAudioSourcesMusic[snd];
        
        sound.active = true;
        
        AudioSource audioSource = sound.GetComponent<AudioSource>();
        audioSource.loop = loop;
        audioSource.Play();

        return true;
    }

    /// <summary>
    /// Reports whether the given track's AudioSource is playing, or false when the ID is rejected.
    /// </summary>
    public static bool IsMusicPlaying(EMusic eSound)
    {
        int snd = (int)eSound;

        const int max = 3;
        //Music out of bounds
        if (pAudioSourcesMusic == null || snd >= max)
        {
            Debug.Log("Invalid Music ID");
            return false;
        }

        AudioSource audioSource = pAudioSourcesMusic[snd].GetComponent<AudioSource>();

        return audioSource.isPlaying;
    }

    public static bool StopMusic(EMusic eSound)
    {
        if (pAudioSourcesMusic == null)
        {
            return false;
        }

        int snd = (int)eSound;

        const int max = 3;
        //Music out of bounds
        if (snd >= max)
        {
            Debug.Log("Invalid Music ID");
            return false;
        }

        AudioSource audioSource = pAudioSourcesMusic[snd].GetComponent<AudioSource>();

        //Stop this sound if it is playing
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
            return true;
        }
        return false;
    }
    public static void StopMusicAll()
    {
        const int max = 3;
        // Returns at once if Initialise has not run; otherwise stops every track that is playing.
        for (int i = 0; i < max; i++)
        {
            if (pAudioSourcesMusic == null)
            {
                return;
            }

            AudioSource audioSource = pAudioSourcesMusic[i].GetComponent<AudioSource>();

            //Stop this sound if it is playing
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }

        }
    }
    /// <summary>
    /// Clamps to 0..1 like SetVolumeSFX, but checks the ID against the real array length rather
    /// than a fixed count.
    /// </summary>
    public static bool SetVolumeMusic(EMusic eSound, float volume)
    {
        if (pAudioSourcesMusic == null)
        {
            return false;
        }

        int snd = (int)eSound;

        if (snd >= pAudioSourcesMusic.Length || pAudioSourcesMusic[snd] == null)
        {
            Debug.Log("Invalid Music ID");
            return false;
        }

        //ensure that the volume value does not go beyond 0->1
        volume = Mathf.Clamp(volume, 0, 1);

        AudioSource audioSource = pAudioSourcesMusic[snd].GetComponent<AudioSource>();
        audioSource.volume = volume;

        return true;
    }

    public static bool SetVolumeMusicAll(float volume)
    {
        if (pAudioSourcesMusic == null)
        {
            return false;
        }
        // Only button sounds that use a music clip take the music volume, the opposite selection
        // to SetVolumeSFXAll.
        UIButtonSound[] buttons = Object.FindObjectsOfType(typeof(UIButtonSound)) as UIButtonSound[];

        foreach (var b in buttons)
        {
            if (CSoundManager.IsMusicClip(b.audioClip))
            {
                b.volume = volume;
            }
        }

        const int max = 3;
        for (int i = 0; i < max; i++)
        {
            if (i >= pAudioSourcesMusic.Length || pAudioSourcesMusic[i] == null)
            {
                Debug.Log("Invalid Music ID");
            }

            //ensure that the volume value does not go beyond 0->1
            volume = Mathf.Clamp(volume, 0, 1);

            AudioSource audioSource = pAudioSourcesMusic[i].GetComponent<AudioSource>();
            audioSource.volume = volume;
        }

        return true;
    }
    /// <summary>
    /// Stops every playing effect first, then every playing track.
    /// </summary>
    public static void StopAll()
    {
        StopSFXAll();
        StopMusicAll();
    }

    /// <summary>
    /// Compares the given clip by reference against the clip of each music slot. Before Initialise
    /// it returns false, so every button then counts as an effect.
    /// </summary>
    public static bool IsMusicClip(AudioClip pClip)
    {
        if (pAudioSourcesMusic == null)
        {
            return false;
        }

        for (int i = 0; i < pAudioSourcesMusic.Length; i++)
        {
            //Check if the clip equals to any music clip
            if (pAudioSourcesMusic[i].GetComponent<AudioSource>().clip == pClip)
            {
                return true;
            }
        }

        return false;
    }

    public static void SaveSoundData()
    {
        // Writes the stored settings, not the current AudioSource volumes, under the volumeMusic
        // and volumeSFX keys.
        PlayerPrefs.SetFloat("volumeMusic", CSoundManager.MusicVolume);
        PlayerPrefs.SetFloat("volumeSFX", CSoundManager.SFXVolume);
    }

    public static void LoadSoundData()
    {
        // A key that was never saved yields 1.0, which is full volume. The loaded values reach no
        // AudioSource until they are passed to a volume setter.
        CSoundManager.MusicVolume = PlayerPrefs.GetFloat("volumeMusic",1.0f);
        CSoundManager.SFXVolume = PlayerPrefs.GetFloat("volumeSFX",1.0f);
    }
}
