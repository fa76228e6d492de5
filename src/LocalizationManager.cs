/*
 * Keeps the current language as a short code and translates keys through JSON term databases,
 * falling back to a CSV database when the JSON lookup comes back empty. Start fills langNow from
 * SelectedLanguage, loads the three databases and wires the flag button. ChangeLanguage toggles
 * between Greek and English, while SetManualLanguage and LoadManualLanguage cover every listed
 * language and keep the code under the PlayerPrefs key "langNow". Each language change raises
 * Eventer.OnLanguageChanged so listeners can refresh, and every lookup ends in GetTraslatedText,
 * which picks the entry whose key matches langNow.
 */
using EnumsHolder;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Translate engine
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public EnumsHolder.AppMode AppMode;
    [Space]
    public EnumsHolder.Language SelectedLanguage;

    [Space]
    public JsonTermsDatabase termsDatabase;

    [Space]
    public JsonTermsDatabase warningsDatabase;
    [Space]
    public JsonTermsDatabase animationsDatabase;

    public Tool.CsvToJsonTerms csvDatabase;

    [Space]
    public Button btnChangeLanguage;

    public Sprite[] flagIcons;

    /// <summary>
    /// Set by the first instance to wake; later instances remove only their own component, not the
    /// GameObject.
    /// </summary>
    public static LocalizationManager Instance { get; private set; }
    // Singleton - DestroyOnLoad
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Language code used by every lookup; it stays "gr" until Start or a setter runs.
    /// </summary>
    private string langNow = "gr";
    public string LanguageNow => langNow;

    // Start is called before the first frame update
    void Start()
    {
        // Only GREEK maps to "gr" here; every other selection, including TURKISH or FRENCH, starts
        // as "en".
        langNow = SelectedLanguage == EnumsHolder.Language.GREEK ? "gr" : "en";
        // Each database loads only when assigned, so any of the three may be left empty in the
        // inspector.
        if (termsDatabase)
        {
            termsDatabase.ReadJsonFilesOverridde();
        }
        if (warningsDatabase)
        {
            warningsDatabase.ReadJsonFilesOverridde();
        }
        if (animationsDatabase)
        {
            animationsDatabase.ReadJsonFilesOverridde();
        }
        if (btnChangeLanguage)
        {
            btnChangeLanguage.onClick.AddListener(ChangeLanguage);
        }
    }


    public void SetLangNow()
    {
        // Writes to the singleton's field rather than this component's, using the same
        // Greek-or-English mapping as Start.
        Instance.langNow = SelectedLanguage == EnumsHolder.Language.GREEK ? "gr" : "en";
    }

    [ContextMenu("Change Language")]
    public void ChangeLanguage()
    {
        // Toggles on SelectedLanguage: GREEK becomes "en" and anything else becomes "gr", so a
        // French selection switches to Greek.
        langNow = SelectedLanguage == EnumsHolder.Language.GREEK ? "en" : "gr";
        SelectedLanguage = langNow == "gr" ? Language.GREEK : Language.ENGLISH;
        // Index 0 is shown for Greek and index 1 for any other language.
        if (flagIcons.Length != 0) btnChangeLanguage.image.sprite = SelectedLanguage == EnumsHolder.Language.GREEK ? flagIcons[0] : flagIcons[1];
        Eventer.OnLanguageChanged?.Invoke();
    }

    public void SetManualLanguage(EnumsHolder.Language lang)
    {
        SelectedLanguage = lang;
        langNow = SelectedLanguage switch
        {
            EnumsHolder.Language.ENGLISH => "en",
            EnumsHolder.Language.TURKISH => "tr",
            EnumsHolder.Language.FRENCH => "fr",
            EnumsHolder.Language.PORTUGUESE => "pt",
            EnumsHolder.Language.SPANISH => "es",
            EnumsHolder.Language.GERMAN => "de",
            _ => "gr"
        };
        // Storing the code lets LoadManualLanguage and GetSavedLanguage restore it in a later
        // session.
        PlayerPrefs.SetString("langNow", langNow);
        Eventer.OnLanguageChanged?.Invoke();
    }
    public void LoadManualLanguage()
    {
        if (PlayerPrefs.HasKey("langNow"))
        {
            langNow = PlayerPrefs.GetString("langNow");
            // A stored code outside this list maps to GREEK, while langNow keeps the code as it
            // was read.
            SelectedLanguage = langNow switch
            {
                "en" => Language.ENGLISH,
                "tr" => Language.TURKISH,
                "fr" => Language.FRENCH,
                "pt" => Language.PORTUGUESE,
                "es" => Language.SPANISH,
                "de" => Language.GERMAN,
                _ => EnumsHolder.Language.GREEK
            };
            Eventer.OnLanguageChanged?.Invoke();
        }
        else
        {
            // With nothing stored, Greek is applied and saved, so the key exists from then on.
            SetManualLanguage(Language.GREEK);
        }
    }

    /// <summary>
    /// Used in case wand settings change.
    /// </summary>
    public bool GetSavedLanguage(out EnumsHolder.Language lang)
    {
        if(PlayerPrefs.HasKey("langNow"))
        {
            // Also overwrites langNow, without updating SelectedLanguage or raising the change
            // event.
            langNow = PlayerPrefs.GetString("langNow");
            lang = langNow switch
            {
                "en" => Language.ENGLISH,
                "tr" => Language.TURKISH,
                "fr" => Language.FRENCH,
                "pt" => Language.PORTUGUESE,
                "es" => Language.SPANISH,
                "de" => Language.GERMAN,
                _ => Language.GREEK
            };
            return true;
        }
        else
        {
            lang = Language.GREEK;
            return false;
        }
    }

    /// <summary>
    ///  Obtain term with multi language in task related language folder from json file.
    /// </summary>
    /// <param name="_key"></param>
    /// <returns></returns>
    public string GetTermText(string _key)
    {
        if (string.IsNullOrEmpty(_key) || termsDatabase == null)
        {
            return string.Empty;
        }

        string translatedLine = string.Empty;
        if (termsDatabase && termsDatabase.GetText(_key, out cLocalizedText[] localizedTexts))
        {
            translatedLine = GetTraslatedText(localizedTexts);
        }

        // The CSV database is consulted only when the JSON result is empty, for example when the
        // key is missing from termsDatabase or has no entry for langNow.
        if (csvDatabase && translatedLine.IsNull() && csvDatabase.GetText(_key, out cLocalizedText[] csvLocalizedText))
        {
            translatedLine = GetTraslatedText(csvLocalizedText);
        }

        return translatedLine;
    }

    /// <summary>
    ///  Obtain warning with multi language in task related language folder from json file.
    /// </summary>
    /// <param name="_key"></param>
    public string GetWarningText(string _key)
    {
        if (string.IsNullOrEmpty(_key) || warningsDatabase == null)
        {
            return string.Empty;
        }

        string translatedLine = string.Empty;
        // Same JSON-then-CSV order as GetTermText, using warningsDatabase.
        if (warningsDatabase && warningsDatabase.GetText(_key, out cLocalizedText[] localizedTexts))
        {
            translatedLine = GetTraslatedText(localizedTexts);
        }

        if (csvDatabase && translatedLine.IsNull() && csvDatabase.GetText(_key, out cLocalizedText[] csvLocalizedText))
        {
            translatedLine = GetTraslatedText(csvLocalizedText);
        }

        return translatedLine;
    }

    /// <summary>
    ///  Obtain animation with multi language in task related language folder from json file.
    /// </summary>
    /// <param name="_key"></param>
    public string GetAnimationText(string _key)
    {
        // Unlike the other lookups, a missing animationsDatabase does not end the call; the key
        // then goes straight to the CSV fallback.
        if (string.IsNullOrEmpty(_key))
        {
            return string.Empty;
        }

        string translatedLine = string.Empty;
        if (animationsDatabase && animationsDatabase.GetText(_key, out cLocalizedText[] localizedTexts))
        {
            translatedLine = GetTraslatedText(localizedTexts);
        }

        if (csvDatabase && translatedLine.IsNull() && csvDatabase.GetText(_key, out cLocalizedText[] csvLocalizedText))
        {
            translatedLine = GetTraslatedText(csvLocalizedText);
        }

        return translatedLine;
    }

    /// <summary>
    ///  Obtain reverse animation key with given animation translated text.
    /// </summary>
    /// <param name="_text"></param>
    public string GetReverseAnimationText(string _text)
    {
        if (string.IsNullOrEmpty(_text) || animationsDatabase == null)
        {
            return string.Empty;
        }

        // Delegates the reverse lookup to the animations database.
        return animationsDatabase.GetReversedAnimation(_text);
    }

    public string GetCharacterNameTermKey(string _name)
    {
        if(string.IsNullOrEmpty(_name) || termsDatabase == null)
        {
            return string.Empty;
        }

        // Delegates to the terms database to find the term key for a character name.
        return termsDatabase.GetKidNameTermKey(_name);
    }

    public string GetTraslatedText(cLocalizedText[] localizedTexts)
    {
        if (localizedTexts == null)
        {
            return string.Empty;
        }
        string traslatedLine = string.Empty;
        // Matching ignores case and the last matching entry wins, so with no match the result
        // stays empty. For example, entries keyed "EN" with text "Hello" and "gr", with langNow
        // "en", give "Hello".
        foreach (cLocalizedText localizedText in localizedTexts)
        {
            if (localizedText.key.ToLower().Equals(langNow.ToLower()))
            {
                traslatedLine = localizedText.text;
            }
        }
        return traslatedLine;
    }
}
