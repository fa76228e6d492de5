/// <summary>
/// One localized term: its key and its text in each language.
/// </summary>
[System.Serializable]
public class cTerm
{
    public string info_key;
    public cLocalizedText[] info_text;
}
