/// <summary>
/// The text of a term in one language; key is the language code ("gr", "en", ...).
/// </summary>
[System.Serializable]
public class cLocalizedText
{
    public string key;
    public string text;
}
