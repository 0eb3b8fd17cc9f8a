/*
 * Plays game audio by spawning a temporary GameObject with an AudioSource for each clip, picking
 * clips at random from an inspector-set list keyed by SoundType. Looping music and end-game clips
 * are recorded in a name-keyed dictionary so they can later be checked, stopped or toggled off,
 * while one-shot clips destroy themselves after their length. User preference flags and a
 * game-ended flag gate playback, and Update runs countdown timers for incidental battle and
 * ambient sounds in certain scenes. Awake keeps a single persistent instance, and each level load
 * clears the dictionary, resets the ended flag and restarts the background loop.
 */
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using UnityEngine;

[System.Serializable]
[AdvancedInspectorAttribute]
public class SoundManager : MonoBehaviour
{
    [Inspect]
    [SerializeField]
    private List<Sound> _sounds;

    /// <summary>
    /// Maps a clip name to the GameObject playing it; entries are added only when PlayClip is
    /// called with dictionary true, so one-shot effects are never tracked here.
    /// </summary>
    private Dictionary<string, GameObject> playingSounds;

    /// <summary>
    /// Set by GameEnded and cleared on each level load; while set, effects, music and the
    /// incidental and ambient loop are suppressed, but PlayEndGame does not check it.
    /// </summary>
    private bool _gameEnded;
    [SerializeField]
    [Inspect]
    private AudioClip[] _incidentalBattles;

    [SerializeField]
    [Inspect]
    private float _incidentalVolume;

    [SerializeField]
    [Inspect]
    private AudioClip[] ambientSounds;

    [Inspect]
    [SerializeField]
    private float _ambientVolume;

    /// <summary>
    /// Seconds left until the next incidental battle clip; starting at 10 makes the first one wait
    /// ten seconds.
    /// </summary>
    private float incidentalDelay = 10.0f;
    private GameObject incidentalSound;
    private GameObject ambientSound;
    /// <summary>
    /// Starts at zero, so the first ambient clip plays on the first frame where ambient sounds are
    /// allowed.
    /// </summary>
    private float ambientDelay;
    private static SoundManager instance;

    [Inspect]
    [SerializeField]
    private AudioClip gameSceneBackgroundSound;

    private GameObject bkgSound;     //gameObject with game scene background clip AudioSource component

    public void PlayEffect(SoundType type)
    {
        if (UserPrefs.GetInt("Sound Effects", 0) == 0 || _gameEnded)
            return;

        PlayClip(SelectClip(type));
    }

	public void PlayCombatEffect(SoundType type)
	{
		if (UserPrefs.GetInt ("Sound Effects", 0) == 0 || _gameEnded)
						return;
		GameObject effectClip = PlayClip (SelectClip (type));
		// Combat effects play at half volume.
		effectClip.GetComponent<AudioSource> ().volume = 0.5f;
	}

    public void PlayEndGame(SoundType type)
    {

         if (UserPrefs.GetInt("Music", 0) == 0)
           return;

         // Looped and tracked so it can be stopped later; because the ended flag is not checked,
         // this can play right after GameEnded has stopped everything else.
         PlayClip(SelectClip(type), true, true);
    }

    /// <summary>
    /// A call for a type already tracked as playing stops it and returns, so repeated calls toggle
    /// the music; the stop runs before the preference check, so it still works after music is
    /// turned off.
    /// </summary>
    public void PlayMusic(SoundType type)
    {
        //if the passed clip is already playing in the scene, stop it
	    if (StopClip(type))
	        return;

        if (UserPrefs.GetInt("Music", 0) == 0 || _gameEnded)
            return;

        // Menu music only starts in the "mainmenu" scene; elsewhere the call does nothing.
        if (type == SoundType.MenuMusic && SceneLoader.LoadedLevelName() != "mainmenu")
            return;
        PlayClip(SelectClip(type), true, true);
    }

    public void PlayBkgSounds()
    {
        // Destroying the old loop first keeps a single background loop; a new one is made only
        // when ambient sounds are on and the scene is "test1".
        if(bkgSound != null)
            Destroy(bkgSound);

        if ((UserPrefs.GetInt("Ambient Sounds", 0) == 1) && SceneLoader.LoadedLevelName() == "test1")
        {
            bkgSound = PlayClip(gameSceneBackgroundSound, true);
            bkgSound.GetComponent<AudioSource>().volume = 0.25f;
        }
    }

    public void StopSound(SoundType type)
    {
        StopClip(type);
    }

    public bool SoundIsPlaying(SoundType type)
    {
        return ClipIsPlaying(type);
    }

    public void GameEnded()
    {
		_gameEnded = true;
        StopAllSounds();
    }

    private void Update()
	{
        // When any condition fails, the live incidental and ambient objects are destroyed and the
        // timers reset, so the next allowed scene waits 5 to 10 s for battle sounds and starts
        // ambient sound at once.
        if ((UserPrefs.GetInt("Ambient Sounds", 0) == 0) || (SceneLoader.LoadedLevelName() != "test1" && SceneLoader.LoadedLevelName() != "tutorial") || _gameEnded)
	    {
            if (incidentalSound != null)
	        {
	            incidentalDelay = Random.Range(5.0f, 10.0f);
                Destroy(incidentalSound);
	        }

            if (ambientSound != null)
            {
                ambientDelay = 0f;
                Destroy(ambientSound);
            }

	        return;
	    }

	    incidentalDelay -= Time.deltaTime;

            //code for incidental battle sounds
	    if (incidentalDelay <= 0.0f)
	    {
	        AudioClip toPlay = _incidentalBattles[Random.Range(0, _incidentalBattles.Length)];
	        incidentalSound = PlayClip(toPlay);
            incidentalSound.GetComponent<AudioSource>().volume = 0.5f;
            // The next battle clip waits this clip's length plus 20 to 25 s; for example, a 4 s
            // clip gives a gap of 24 to 29 s.
            incidentalDelay = toPlay.length + Random.Range(20.0f, 25.0f);
	    }

        ambientDelay -= Time.deltaTime;

            //code for ambient sounds
            if (ambientDelay <= 0.0f)
            {
                AudioClip toPlay = ambientSounds[Random.Range(0, ambientSounds.Length)];
                ambientSound = PlayClip(toPlay, false, false, true);
                // Ambient clips chain back to back, with the next one chosen when the current
                // clip's length has elapsed.
                ambientDelay = toPlay.length;
            }
	}

    public static SoundManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // The first instance claims the static slot and persists across scenes, and any later copy
        // destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
            playingSounds = new Dictionary<string, GameObject>();
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnLevelWasLoaded()
    {
        if (playingSounds != null)
        {
            // Clearing only forgets the tracked entries and does not destroy their GameObjects.
            playingSounds.Clear();
        }

        _gameEnded = false;
        PlayBkgSounds();
    }

    private GameObject PlayClip(AudioClip clip, bool loop = false, bool dictionary = false, bool fade = false)
    {
        if (clip == null)
            return null;

        GameObject soundGameObject = new GameObject();
        soundGameObject.name = clip.name;

        AudioSource audio = soundGameObject.AddComponent<AudioSource>();
        audio.clip = clip;
        audio.loop = loop;
        audio.Play();
        // A fading clip starts silent, rises to 0.28 over 5 s, and its fade-out is scheduled 5 s
        // before the end; for example, a 30 s clip starts fading at 25 s.
        if (fade)
        {
            audio.volume = 0f;
            TweenVolume.Begin(soundGameObject, 5f, 0.28f);
            Invoke("AmbientSoundFadeOut", (clip.length - 5f));
        }
        if(dictionary)
            playingSounds.Add(clip.name, soundGameObject);
        // A non-looping object destroys itself after the clip length, while a looping one lives
        // until it is stopped.
        if(!loop)
            Destroy(soundGameObject, clip.length);

        return soundGameObject;
    }


    private void AmbientSoundFadeOut()
    {
        if(ambientSound != null)
            TweenVolume.Begin(ambientSound, 4f,  0f);
    }

    /// <summary>
    /// Removes the entry and destroys its object, and returns true only when an object was found.
    /// </summary>
    private bool StopClip(string clipName)
    {
        GameObject soundGameObject = null;
        if (playingSounds.TryGetValue(clipName, out soundGameObject))
            playingSounds.Remove(clipName);

        if (soundGameObject != null)
        {
            Destroy(soundGameObject);
            return true;
        }
        return false;
    }

    private bool StopClip(SoundType type)
    {
           // Every configured clip of the type is tried, so the result is true if any one of them
           // was stopped.
           Sound[] clips = _sounds.Where(obj => obj.soundType == type).ToArray();
           bool value = false;
           if (clips != null && clips.Length > 0)
           {
               foreach (Sound sound in clips)
               {
                   value |= StopClip(sound.clip.name);
               }
           }
        return value;
    }

    private bool ClipIsPlaying(string clipName)
    {
        GameObject soundGameObject = null;
        // Reports whether the name is tracked, not whether the AudioSource is still playing.
        return playingSounds.TryGetValue(clipName, out soundGameObject);
    }

    private bool ClipIsPlaying(SoundType type)
    {
        Sound[] clips = _sounds.Where(obj => obj.soundType == type).ToArray();
        bool value = false;
        if (clips != null && clips.Length > 0)
        {
            foreach (Sound sound in clips)
            {
                value |= ClipIsPlaying(sound.clip.name);
            }
        }
        return value;
    }

    private void StopAllSounds()
    {
        // The entries are copied with ToList because StopClip removes keys while the loop runs.
        foreach (KeyValuePair<string, GameObject> playingSound  in playingSounds.ToList())
        {
            StopClip(playingSound.Key);
        }
    }


    private AudioClip SelectClip(SoundType type)
    {
        Sound[] clips = _sounds.Where(obj => obj.soundType == type).ToArray();
        if (clips == null || clips.Length == 0)
        {
            return null;
        }
        // The integer Random.Range excludes its upper bound, so each configured clip is equally
        // likely; a type with no clips returns null, which PlayClip treats as nothing to play.
        return clips[UnityEngine.Random.Range(0, clips.Length)].clip;
    }

    [System.Serializable]
    [ExpandableAttribute]
    private class Sound
    {
        [SerializeField]
        [Inspect]
        public SoundType soundType;

        [Inspect]
        [SerializeField]
        public AudioClip clip;
    }

    public enum SoundType
    {
        MenuTransition = 0,
        MenuButton = 1,
        ActivateTile = 2,
        SelectUnit = 3,
        MoveUnitArmor = 4,
        MoveUnitInf = 5,
        MoveUnitMech = 6,
        FireUnitArmor = 7,
        FireUnitInf = 8,
        FireUnitMech = 9,
        HitTakenArmor = 10,
        HitTakenInf = 11,
        HitTakenMech = 12,
        UnitDestroyedArmor = 13,
        UnitDestroyedInf = 14,
        UnitDestroyedMech = 15,
        TurnIndicator = 16,
        GameWon = 17,
        GameTie = 18,
        GameLost = 19,
        MenuButtonDown = 20,
        RadioChat = 21,
        MenuMusic = 22,
        CombatPreview = 23,
        CombatWin = 24,
        CombatTie = 25,
        CombatLose = 26,
		BriefingAxis = 27,
		CommitButton = 28,
		BriefingAllies = 29
    }
}
