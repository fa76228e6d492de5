using System;
using System.Collections.Generic;
using Ixlavio.Variables;
using UnityEngine;

/// <summary>
/// A set of localized terms (the terms, the warnings or the animation names), read from JSON
/// files that each hold an array of cTerm. LocalizationManager asks it for texts by key.
/// </summary>
[CreateAssetMenu(fileName = "Json_Terms", menuName = "Data/New Json Terms Database")]
public class JsonTermsDatabase : ScriptableObject
{
    [Space]
    public TextAsset[] jsonFiles;

    [Space]
    public List<cTerm> terms = new List<cTerm>();

    /// <summary>
    /// Replaces the terms with those of the JSON files, in file order; a key given again by a
    /// later file overrides the earlier one. With no files the stored terms stay. A file that is
    /// not valid JSON is reported and skipped.
    /// </summary>
    public void ReadJsonFilesOverridde()
    {
        if (jsonFiles == null || jsonFiles.Length == 0) return;

        terms.Clear();
        foreach (TextAsset file in jsonFiles)
        {
            if (file == null) continue;

            cTerm[] fileTerms;
            try
            {
                fileTerms = JsonHelper.FromJson<cTerm>(JsonHelper.FixJson(file.text));
            }
            catch (Exception e)
            {
                Debug.LogError("Terms file " + file.name + " is not valid JSON: " + e.Message);
                continue;
            }

            foreach (cTerm term in fileTerms)
            {
                if (term == null || string.IsNullOrWhiteSpace(term.info_key)) continue;

                int existing = terms.FindIndex(b => SameKey(b.info_key, term.info_key));
                if (existing >= 0) terms[existing] = term;
                else terms.Add(term);
            }
        }
    }

    /// <summary>
    /// The texts of the term with this key (case-insensitive); false when there is none.
    /// </summary>
    public bool GetText(string key, out cLocalizedText[] texts)
    {
        texts = null;
        if (string.IsNullOrWhiteSpace(key)) return false;

        cTerm find = terms.Find(b => b != null && SameKey(b.info_key, key));
        if (find == null) return false;

        texts = find.info_text;
        return true;
    }

    /// <summary>
    /// The key of the animation whose text, in any language, is this one (e.g. "Wave" or
    /// "Χαιρετισμός" give "WAVE"); empty when none matches.
    /// </summary>
    public string GetReversedAnimation(string translatedText)
    {
        return FindKeyByText(translatedText);
    }

    /// <summary>
    /// The key of the kid-name term whose text, in any language, is this name (e.g. "Nikos"
    /// gives "BOY_1"); empty when none matches.
    /// </summary>
    public string GetKidNameTermKey(string name)
    {
        return FindKeyByText(name);
    }

    string FindKeyByText(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return string.Empty;

        string wanted = text.Trim();
        foreach (cTerm term in terms)
        {
            if (term == null || term.info_text == null) continue;

            foreach (cLocalizedText localized in term.info_text)
            {
                if (localized != null && localized.text != null
                    && string.Equals(localized.text.Trim(), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return term.info_key;
                }
            }
        }

        return string.Empty;
    }

    static bool SameKey(string a, string b)
    {
        return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
