/*
 * Loads localized strings into one key-to-text dictionary and serves them to the UI, with helpers
 * for rank, reputation and rarity labels and for input validation. The first instance becomes the
 * static Instance and, in Awake, loads the "Achievements" resource for UserLanguage. Text arrives
 * through three routes: JSON locale objects through ParseLanguageFile, JSON arrays of rows through
 * LoadTextFile, and direct AddText calls. Lookups use either an enum-derived "type.code" key or a
 * plain string key, and the two getText overloads behave differently when a key is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using SimpleJSON;

public class TextController : MonoBehaviour {

    public static TextController Instance;
    public Dictionary<Enums.TrainingType, string> TrainingNames = new Dictionary<Enums.TrainingType, string>();
    public Dictionary<Enums.FractionType, string> FractionNames = new Dictionary<Enums.FractionType, string>();

    public Dictionary<string, string> TextDictionary = new Dictionary<string, string>();
    public Dictionary<string, LanguageType> LanguageList = new Dictionary<string, LanguageType>();

    /// <summary>
    /// Language code that selects the column read from each translation row, and the one used at
    /// Awake.
    /// </summary>
    public static string UserLanguage = "en";

    private struct Translation
    {
        string code;
        string comment;
        string en;
        string ru;
    }
	void Awake () 
    {
		if (Instance == null) {
            Instance = this;
            // Translations load only here, so UserLanguage must be set before this object awakes
            // for a different language to take effect.
            LoadTranslations(UserLanguage);
            
        }
	}

    void Start() {
        
    }
	

    public void ParseLanguageFile(JSONNode localeNode) {
        
        int count = 0;
        JSONClass json = localeNode.AsObject;
        // Each property of the locale object becomes an entry; an existing key is overwritten, so
        // later files take precedence over earlier ones.
        foreach (KeyValuePair<string, JSONNode> node in json) {
            if (!TextDictionary.ContainsKey(node.Key)) {
                TextDictionary.Add(node.Key, node.Value.Value);
            }
            else {
                TextDictionary[node.Key] = node.Value.Value;
            }
        }
        Debug.Log("Localisation Words Count:" + count);
    }

   


    public void ParseLocales(JSONNode node) {
        for (int i = 0; i < node.Count; i++) {
            JSONNode locale = node[i];
            int id = locale["id"].AsInt;
            string key = (string)locale["code"];
            string name = (string)locale["name"];
            LanguageType type = new LanguageType(id, key, name);

            // When two locales share a code, the first one listed is kept and later ones are
            // ignored.
            if (!LanguageList.ContainsKey(key)) {
                LanguageList.Add(key, type);
            }

        }
    }

    
    public void AddText(Enums.TextType type, int code, string text) {
        // Builds keys such as "2.15" for enum value 2 and code 15. Dictionary.Add throws if that
        // key already exists.
        string key = string.Empty + (int)type + "." + code;
        TextDictionary.Add(key, text);
    }

    public void AddText(string code, string text) {
        TextDictionary.Add(code,text);
    }

    public string GetCountryName(int code) {
        string name = string.Empty;
        name = Storage.Instance.GetCountry(code);

        return name;
        
    }

    public string GetLanguageName(int code) {
        string name = string.Empty;
        name = Storage.Instance.GetLanguage(code);

        return name;

    }

    public string getText(Enums.TextType type, int code) {
        string key = string.Empty + (int)type + "." + code;
        string value = string.Empty;

        // TryGetValue sets value to null when the key is missing, so this overload returns null
        // rather than the key.
        TextDictionary.TryGetValue(key, out value);

        return value;
    }

    

    public string getRankText(int rank) {

        if (rank == 1) {
            return getText(Enums.LabelType.Label_Place1.ToString());
        }
        if (rank == 2) {
            return getText(Enums.LabelType.Label_Place2.ToString());
        }
        if (rank == 3) {
            return getText(Enums.LabelType.Label_Place3.ToString());
        }
        // Ranks outside 1 to 3 are shown as plain numbers; for example, rank 7 gives "7".
        return rank.ToString();
    }

    public string getReputationText(int level) {
        if (level == 1) {
            return getText(Enums.LabelType.Label_Neutral.ToString());
        }
        if (level == 2) {
            return getText(Enums.LabelType.Label_Friendly.ToString());
        }
        if (level == 3) {
            return getText(Enums.LabelType.Label_Respect.ToString());
        }
        if (level == 4) {
            return getText(Enums.LabelType.Label_Honorable.ToString());
        }


        // Any level other than 1 to 4, including 0 and negatives, falls back to the Neutral label.
        return getText(Enums.LabelType.Label_Neutral.ToString());
    }

    public string getRarityText(int rare_level) {
        if (rare_level == 1) {
            return getText(Enums.LabelType.Label_Common.ToString());
        }
        if (rare_level == 2) {
            return getText(Enums.LabelType.Label_Rare.ToString());
        }
        if (rare_level == 3) {
            return getText(Enums.LabelType.Label_Epic.ToString());
        }
        if (rare_level == 4) {
            return getText(Enums.LabelType.Label_Unique.ToString());
        }
        if (rare_level == 5) {
            return getText(Enums.LabelType.Label_Legendary.ToString());
        }

        // Any level outside 1 to 5 falls back to the Common label.
        return getText(Enums.LabelType.Label_Common.ToString());
    }

    public string getText(string name_key) {
        string result = string.Empty;

        if (TextDictionary.TryGetValue(name_key, out result)) {
            return result;
        }

        // Returns the key itself when no translation exists, so missing entries stay visible in
        // the UI and never appear as null.
        return name_key;
    }


    public static string MakeEnter(string text) {
        // Replaces every space with a newline, so "Gold Mine" becomes "Gold" and "Mine" on
        // separate lines.
        return text.Replace(" ","\n");
    }

    public static string MakeEnterByTag(string text) {
        return text.Replace("<n>", "\n");
    }

    public static bool checkValidInput(string input, int min_length, int max_length) {

        // Both length bounds are inclusive, and a null input is rejected before the pattern runs.
        if (input != null && input.Length >= min_length && input.Length <= max_length ) {

            // Accepts letters from any script, ASCII digits, underscore and space. At least one
            // character is required, so an empty string fails even when min_length is 0.
            string patern = @"^[\p{L}0-9_ ]+$";
            bool result = Regex.IsMatch(input, patern, RegexOptions.IgnoreCase);
            
            if (result) {
                return true;
            }
            else {
                Debug.Log(input + " contains bad symbols");
            }
        }
       
        return false;
    }

    public void LoadTranslations(string lang) {
        LoadTextFile("Achievements", lang);
    }

    public void LoadTextFile(string name, string lang) {
        // Loads a JSON asset from a Resources folder by name. If it is absent, nothing is added
        // and no error is raised.
        TextAsset asset = (TextAsset)Resources.Load(name, typeof(TextAsset));
        if (asset != null) {
            string text = asset.text;
            JSONNode node = JSONNode.Parse(text);

            // Expects an array of row objects, each holding a "code" and one field per language
            // code.
            for (int i = 0; i < node.Count; i++) {
                JSONNode tmp_node = node[i];
                string code = (string)tmp_node["code"];
                string result = string.Empty;
                result = (string)tmp_node[lang];
                // A row with no entry for the requested language uses its "en" text.
                if (result == null) {
                    result = (string)tmp_node["en"];
                }
                // Goes through Dictionary.Add, so a code repeated across rows, or a file loaded
                // twice, throws.
                AddText(code, result);
            }
        }
    }

    public JSONNode LoadJsonFile(string name) {
        TextAsset asset = (TextAsset)Resources.Load(name, typeof(TextAsset));
        if (asset != null) {
            string text = asset.text;
            JSONNode node = JSONNode.Parse(text);

            return node;
         
        }
        // Returns null when the asset is not found, so callers must check for it.
        return null;
    }
}

public class LanguageType
{
    public int ID;
    public string Key;
    public string Name;
    public LanguageType(int id, string key, string n) {
        ID = id;
        Key = key;
        Name = n;
    }
}
