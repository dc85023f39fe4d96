/*
 * Holds one process-wide localization manager that turns a gettext-style .po text asset into a
 * key-to-translation dictionary and answers lookups against it. Awake picks a language from the
 * stored "Language" preference or the system language and assigns CurrentLanguage, which calls
 * LoadLanguage and persists the choice. LoadLanguage finds Languages/Localization-<lang>.po under
 * Resources, LoadLanguageFile parses its msgid/msgstr pairs, then "Localize" is sent to every
 * registered PanUILocalize. Instance locates or builds the manager on demand, and duplicates
 * destroy themselves in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Dranolio.PanLog;

/// <summary>
/// Dranolio multiplatform localization manager.
/// </summary>
[AddComponentMenu("Dranolio/Localization/PanLocalization")]
public class PanLocManager : MonoBehaviour
{
    /// <summary>
    /// PanLocalization static instance.
    /// </summary>
    private static PanLocManager _instance;

    /// <summary>
    /// Lets user to see log messages
    /// </summary>
    public PanLog Log = new PanLog("LT", DebugLevels.Log);
    /// <summary>
    /// Default language of the application.
    /// </summary>
    public string DefaultLanguage = "en-US";
    /// <summary>
    /// Current language of the application.
    /// </summary>
    private string _currentLanguage = string.Empty;
    /// <summary>
    /// Objects that are refreshed when the language is loaded.
    /// </summary>
    public List<PanUILocalize> LocalizedObjects = new List<PanUILocalize>();

    /// <summary>
    /// Localization dictionary.
    /// </summary>
    private Dictionary<string, string> _localizationDictionary = new Dictionary<string, string>();

    /// <summary>
    /// Setting the same value again does nothing, so no reload or broadcast happens. A null or
    /// empty value clears the dictionary and removes the stored preference without changing the
    /// current-language field.
    /// </summary>
    public string CurrentLanguage
    {
        get
        {
            return _currentLanguage;
        }
        set
        {
            if (!_currentLanguage.Equals(value))
            {
                if (string.IsNullOrEmpty(value))
                {
                    // current language cleared
                    _localizationDictionary.Clear();
                    PlayerPrefs.DeleteKey("Language");
                    return;
                }

                // Assigned before LoadLanguage because loading ends with the Localize broadcast,
                // and PanUILocalize.Localize compares its last language with CurrentLanguage; if
                // the field still held the old value, each component would see an equal value and
                // skip.
                _currentLanguage = value;

                LoadLanguage(value);

                PlayerPrefs.SetString("Language", _currentLanguage);
            }
        }
    }

    void Awake()
    {
        // Instance may already have found this manager in the scene before its Awake ran.
        if (_instance == null || _instance == this)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            // Example: no stored preference and a German system language give "de-DE", which is
            // stored and then loaded from Resources as Languages/Localization-de-DE.po.
            string lang = string.Empty;

            // Detect user's language and set current language, if not found set DefaultLanguage as the current language.
            if (PlayerPrefs.HasKey("Language"))
            {
                // A stored value wins over system detection; the DefaultLanguage argument applies
                // only if the key is absent, which HasKey has already ruled out.
                lang = PlayerPrefs.GetString("Language", DefaultLanguage);
                // Load selected language.
            }
            else
            {
                // Detect selected language.
                if (Application.systemLanguage == SystemLanguage.Turkish)
                {
                    lang = "tr";
                }
                else if (Application.systemLanguage == SystemLanguage.German)
                {
                    lang = "de-DE";
                }
                else if (Application.systemLanguage == SystemLanguage.French)
                {
                    lang = "fr-FR";
                }
                else if (Application.systemLanguage == SystemLanguage.Spanish)
                {
                    lang = "es";
                }
                else if (Application.systemLanguage == SystemLanguage.Italian)
                {
                    lang = "it-IT";
                }
                else if (Application.systemLanguage == SystemLanguage.Japanese)
                {
                    lang = "ja";
                }
                else if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    lang = "ko";
                }
                else if (Application.systemLanguage == SystemLanguage.Portuguese)
                {
                    lang = "pt-BR";
                }
                else if (Application.systemLanguage == SystemLanguage.Russian)
                {
                    lang = "ru-MO";
                }
                else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
                {
                    lang = "zh-CHS";
                }
                else
                {
                    lang = DefaultLanguage;
                }

                PlayerPrefs.SetString("Language", lang);
            }
            CurrentLanguage = lang;

            // CurrentLanguage is still empty only when lang was empty, e.g. an empty stored
            // preference: the setter sees no change from the initial empty field, loads nothing,
            // and the registration list is replaced.
            if (string.IsNullOrEmpty(CurrentLanguage))
            {
                LocalizedObjects = new List<PanUILocalize>();
            }
        }
        else
            Destroy(gameObject);
    }

    void OnEnable()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Clearing only when this object is the registered one keeps a destroyed duplicate from
    /// emptying the live manager's slot.
    /// </summary>
    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

   void LoadLanguage(string languageName)
    {
        // Find language file.
        TextAsset textAsset = Resources.Load(string.Format("Languages/Localization-{0}.po", languageName), typeof(TextAsset)) as TextAsset;

        // Resources.Load returns null when no TextAsset exists at the path, which is relative to a
        // Resources folder and omits the file extension; an asset saved as
        // Localization-<lang>.po.txt therefore matches the .po path built above, and this message
        // prints that on-disk name.
        if (textAsset == null)
        {
            Log.Error(string.Format("[PanLocalization] - Language file {0} could not found in Languages folder.", string.Format("Languages/Localization-{0}.po.txt", languageName)));
            return;
        }
        // Load language file.
        if (!LoadLanguageFile(textAsset))
        {
            Log.Error("[PanLocalization] - Language file could not be loaded!");
        }
    }

    /// <summary>
    /// Returns false only on a duplicate key; in that case the dictionary keeps the pairs read so
    /// far and no broadcast is sent.
    /// </summary>
    bool LoadLanguageFile(TextAsset textAsset)
    {
        if (_localizationDictionary == null)
        {
            _localizationDictionary = new Dictionary<string, string>();
        }
        else
        {
            _localizationDictionary.Clear();
        }

        string txt = textAsset.text;

        // Each pass consumes one pair: the text between the first two quotes after msgid is the
        // key, and the text between the first two quotes after msgstr is the value, so msgid
        // "Play" then msgstr "X" yields Play → X. A quote inside a string ends it early, and only
        // the first quoted segment of a multi-line entry is read.
        while (txt.IndexOf("msgid") > -1)
        {
            txt = txt.Substring(txt.IndexOf("msgid") + 1);
            txt = txt.Substring(txt.IndexOf("\"") + 1);
            string key = txt.Substring(0, txt.IndexOf("\""));

            txt = txt.Substring(txt.IndexOf("msgstr") + 1);
            txt = txt.Substring(txt.IndexOf("\"") + 1);
            string value = txt.Substring(0, txt.IndexOf("\""));

            // An empty msgid, such as a .po header entry, is skipped and never becomes a key, so
            // Get("") always misses.
            if (!string.IsNullOrEmpty(key))
            {
                if (_localizationDictionary.ContainsKey(key))
                {
                    Log.Error("[PanLocalization - Editor] - There is duplicate keys in dictionary!");
                    return false;
                }

                _localizationDictionary.Add(key, value);
                key = value = string.Empty;
            }
        }
        // BroadcastMessage reaches every component with a Localize method on each registered
        // object and its children; DontRequireReceiver keeps objects without one from logging
        // errors.
        foreach (PanUILocalize obj in LocalizedObjects)
        {
            obj.BroadcastMessage("Localize", SendMessageOptions.DontRequireReceiver);
        }
        return true;
    }

    /// <summary>
    /// Gets translation for term.
    /// </summary>
    /// <param name="term">Translation term</param>
    /// <returns>Translatatio of term.</returns>
    public string Get(string term)
    {
        string value;
		// An entry with an empty msgstr counts as missing, so untranslated keys display their key
		// string instead of a blank.
		if ( _localizationDictionary.TryGetValue(term, out value) && !string.IsNullOrEmpty(value))
        {
            return value;
        }

        Log.Warning ("Localization term not found: '" + term + "'");
        return term;
    }

    #region STATIC
    /// <summary>
    /// Unlike Get, reports an empty translation as found and logs nothing.
    /// </summary>
    public bool TryGet(string key, out string val)
    {
        return _localizationDictionary.TryGetValue(key, out val);
    }

    public static string Localize(string key)
    {
        // Falls back to the key when no manager exists; reading Instance can itself create one.
        return Instance != null ? Instance.Get(key) : key;
    }

    /// <summary>
    /// Get the current Instance of PanLocalization.
    /// </summary>
    public static PanLocManager Instance
    {
        get
        {
            // A manager whose Awake has not run yet can be found here; its Awake then sees itself
            // as the registered instance and proceeds.
            if (_instance == null)
            {
                // First trying to find it in scene.
                _instance = FindObjectOfType(typeof(PanLocManager)) as PanLocManager;

                if (_instance == null)
                {
                    // Create one.
                    var go = new GameObject("_Localization");
                    DontDestroyOnLoad(go);
                    // AddComponent runs Awake before returning, so language detection and loading
                    // already happen there; the next assignment reads back the preference Awake
                    // stored and, being the same value, changes nothing.
                    _instance = go.AddComponent<PanLocManager>();
                    _instance.CurrentLanguage = PlayerPrefs.GetString("Language", _instance.DefaultLanguage);
                }
            }

            return _instance;
        }
    }
    #endregion
}
