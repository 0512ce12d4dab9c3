/*
 * Plays background music and one-shot sound effects through one static instance. Start indexes
 * SoundList prefabs by object name, loads saved music and sound volumes from PlayerPrefs (0.5 if
 * unset) into MainController and applies the music volume. PlaySound clones a named prefab under
 * SoundRoot. FadeIn and FadeOut only set a state, which FixedUpdate steps each tick toward
 * MainController.MusicVolume or FadeMin.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundController : MonoBehaviour
{
	public static SoundController Instance;

    public enum FadeState
    {
        None,
        FadingOut,
        FadingIn
    }

	public Transform SoundRoot;
	public GameObject WorldMusic;

    public Dictionary<string, GameObject> SoundDictionary = new Dictionary<string, GameObject>();
	public List<GameObject> SoundList = new List<GameObject>();
	List<GameObject> SoundPool = new List<GameObject>();

    AudioSource MusicSource;

    /// <summary>
    /// Not assigned here, so a fade-out runs down to 0.
    /// </summary>
    float FadeMin;
    float FadeInSpeed=0.1f;
    float FadeOutSpeed = 0.3f;

    FadeState fadeState;
	// Use this for initialization
	void Awake ()
	{
        // A later controller never replaces the first one set.
        if(Instance == null)
        {
            Instance = this;

        }
	}

	void Start ()
	{
		LoadSounds ();
        MusicSource = WorldMusic.GetComponent<AudioSource>();
        var music = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
        var sound = PlayerPrefs.GetFloat("SoundVolume", 0.5f);
        MainController.MusicVolume = music;
        MainController.SoundVolume = sound;
        SetMusicVolume(music);

	}

    public void PauseMusic()
    {
        MusicSource.Pause();
    }

    public void PauseMusic(float delay)
    {
        // Invoke calls the parameterless overload by name after delay seconds.
        Invoke("PauseMusic", delay);
    }

    public void ResumeMusic(float music_delay)
    {
        Invoke("ResumeMusic", music_delay);
    }

    public void ResumeMusic()
    {
        // Volume drops to 0 before Play, so resumed music rises from silence.
        FadeIn();
        MusicSource.Play();
    }

    public void FadeIn()
    {
        MusicSource.volume = 0;
        fadeState = FadeState.FadingIn;
    }

    public void FadeOut()
    {
        fadeState = FadeState.FadingOut;
    }

    public void SetMusicVolume(float value)
    {
        MusicSource.volume = value;
    }

	void LoadSounds ()
	{
		foreach (var sound in SoundList) {
			// Dictionary.Add throws on a repeated key, so each prefab name in SoundList must be
			// unique.
			SoundDictionary.Add (sound.name, sound);
		}
	}

	public GameObject GetSound(string key){
		if(SoundDictionary.ContainsKey(key)){
			return SoundDictionary[key];
		}
		return null;
	}

	public void PlaySound(string key){
		GameObject sound=GetSound (key);
		if(sound!=null){
			var go=(GameObject)Instantiate (sound,Vector2.zero,Quaternion.identity);
			// Each clone takes the current MainController.SoundVolume when spawned.
			go.GetComponent<AudioSource> ().volume = MainController.SoundVolume;
			SoundPool.Add (go);
			go.transform.SetParent(SoundRoot);
		}
	}

    void FixedUpdate()
    {
        if (fadeState == FadeState.FadingOut)
        {
            if (MusicSource.volume > FadeMin)
            {
                // At 0.3 per second, fading from 0.5 to 0 takes about 1.7 seconds.
                MusicSource.volume -= FadeOutSpeed*Time.deltaTime;
            }
            else
            {
                fadeState = FadeState.None;
            }
        }
        else if (fadeState == FadeState.FadingIn)
        {
            if (MusicSource.volume < MainController.MusicVolume)
            {
                // At 0.1 per second, rising from 0 to 0.5 takes about 5 seconds.
                MusicSource.volume += FadeInSpeed*Time.deltaTime;
            }
            else
            {
                fadeState = FadeState.None;
            }
        }
    }
}
