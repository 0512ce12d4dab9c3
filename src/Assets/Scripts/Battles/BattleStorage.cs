/*
 * Keeps one scene-wide store of weapon, spell and sound prefabs plus skill icons, reached through
 * a static Instance. Awake fills name- and ID-keyed dictionaries from lists set in the Inspector,
 * and the getters then read only those dictionaries. PlaySound spawns a copy of a sound prefab
 * under SoundRoot at the current sound volume.
 */
using System.Collections.Generic;
using UnityEngine;
public class BattleStorage : MonoBehaviour
{

    public static BattleStorage Instance;
    //weapon array
    public List<GameObject> WeaponList = new List<GameObject>();
    public List<GameObject> SpellList = new List<GameObject>();
    public Dictionary<string, GameObject> WeaponDictionary = new Dictionary<string, GameObject>();
    public Dictionary<int, GameObject> SpellDictionary = new Dictionary<int, GameObject>();

    public Dictionary<string, GameObject> SoundDictionary = new Dictionary<string, GameObject>();
    public List<GameObject> SoundList = new List<GameObject>();
    private List<GameObject> SoundPool = new List<GameObject>();
    public Transform SoundRoot;

    public List<Sprite> SkillIcons1 = new List<Sprite>();
    public List<Sprite> SkillIcons2 = new List<Sprite>();
    public List<Sprite> SkillIcons3 = new List<Sprite>();
	public List<Sprite> SkillIcons4 = new List<Sprite>();

    public AudioSource MusicSource;
    // Use this for initialization

    void Awake()
    {

        // The first instance becomes the store and loads its tables; any later one removes its own
        // component, so the lists are indexed once.
        if (Instance == null)
        {
            Instance = this;
            LoadWeapons();
            LoadSounds();
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// ID picks one of the four icon lists and type is the index within it; an ID other than 1 to 4
    /// gives null, while a type outside the chosen list throws.
    /// </summary>
    public Sprite GetSkillSprite(int ID,int type)
    {


        if(ID == 1)
        {
            return SkillIcons1[type];
        }else if(ID==2)
        {
            return SkillIcons2[type];
        }else if(ID==3)
        {
            return SkillIcons3[type];
        }else if(ID == 4)
        {
            return SkillIcons4[type];
        }
        return null;
    }
    private void LoadSounds()
    {
        Debug.Log("Load Sounds");

        foreach (GameObject sound in SoundList)
        {
            // Keys are GameObject names; two sounds with the same name make Dictionary.Add throw.
            SoundDictionary.Add(sound.name, sound);
        }

    }

    private void LoadWeapons()
    {
        Debug.Log("Load Weapons");
        foreach(GameObject weapon in WeaponList)
        {
            WeaponDictionary.Add(weapon.name, weapon);
        }

        foreach (GameObject weapon in SpellList)
        {
            // Entries without a MagicSpell component are skipped; the rest are keyed by their
            // SpellID.
            MagicSpell spell = weapon.GetComponent<MagicSpell>();
            if (spell != null)
            {
                SpellDictionary.Add(spell.SpellID, weapon);
            }
           
        }

    }

    public GameObject GetWeapon(string key)
    {
        if(WeaponDictionary.ContainsKey(key))
        {
            return WeaponDictionary[key];
        }
        return null;
    }
    public GameObject GetSpell(int ID)
    {
        if (SpellDictionary.ContainsKey(ID))
        {
            return SpellDictionary[ID];
        }
        return null;
    }
    public void PlaySound(string key)
    {
        GameObject sound = GetSound(key);
        if(sound!=null)
        {
            // The prefab must carry an AudioSource, since its volume is set right after spawning.
            GameObject new_sound = (GameObject)GameObject.Instantiate(sound,Vector2.zero,Quaternion.identity);
            new_sound.GetComponent<AudioSource>().volume = MainController.SoundVolume;
            SoundPool.Add(new_sound);
            new_sound.transform.SetParent(SoundRoot);
        }

    }

    public GameObject GetSound(string key)
    {
        if (SoundDictionary.ContainsKey(key))
        {
            return SoundDictionary[key];
        }
        return null;
    }

    public void SetMusicVolume(float value)
    {
        MusicSource.volume = value;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
