using TMPro;
using UnityEngine;

/// <summary>
/// Put on a text object: shows the term of its key in the current language, or with IsAnimation
/// the animation name of the key, and follows language changes. Disable it to keep a text set by
/// code.
/// </summary>
public class LocaleItem : MonoBehaviour
{
    public string key;
    public bool IsAnimation;
    /// <summary>
    /// Left empty, the text component of this object is used.
    /// </summary>
    public TMP_Text text;

    void Start()
    {
        if (enabled)
        {
            Setup();
        }
    }

    void OnEnable()
    {
        Eventer.OnLanguageChanged += Setup;
        // A text shown again may have missed language changes while it was hidden.
        Setup();
    }

    void OnDisable()
    {
        Eventer.OnLanguageChanged -= Setup;
    }

    /// <summary>
    /// An empty key leaves the text as it is; a key with no entry shows the key itself.
    /// </summary>
    public void Setup()
    {
        if (!text)
        {
            text = GetComponent<TMP_Text>();
        }

        if (!text || string.IsNullOrWhiteSpace(key) || LocalizationManager.Instance == null)
        {
            return;
        }

        string translated = IsAnimation
            ? LocalizationManager.Instance.GetAnimationText(key)
            : LocalizationManager.Instance.GetTermText(key);

        text.text = string.IsNullOrWhiteSpace(translated) ? key : translated;
    }
}
