/*
 * Builds this asset's localized term list from a CSV text asset and looks terms up by key.
 * CreateTerms splits the file into lines and regroups fields that were split at separators inside
 * quotes. It then strips quotes, restores newlines and maps the first field to the key and each
 * later field to one language code, in abbreviation2Letters order. Lines with a blank key are
 * skipped, and the list can be sorted by key afterwards. GetText matches keys without regard to
 * case.
 */
using Ixlavio.Variables;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tool
{
    [Serializable]
    [CreateAssetMenu(fileName = "Csv_To_Terms", menuName = "Data/New CSV To Terms")]
    public class CsvToJsonTerms : ScriptableObject
    {
        public string separator = ";";
        [Space()]
        public List<cTerm> terms = new List<cTerm>();

        /// <summary>
        /// This order decides which column each language reads: the code at index i takes field i +
        /// 1.
        /// </summary>
        public List<string> abbreviation2Letters =
        new List<string>
        {
            "GR",
            "EN",
            "TR",
            "FR",
            "PT",
            "ES",
            "DE"
        };

        [Space()]
        public TextAsset csvFile;
        #region PRIVATE
        List<string> lines = new List<string>();
        #endregion

        [Space()]
        public bool sortNames;

        public void CreateTerms()
        {
            Debug.LogWarningFormat("Reading file {0}", IsCsvMissing() ? string.Empty : csvFile.name);
            terms.Clear();
            if (IsCsvMissing()) { return; }


            lines.Clear();
            // Both Windows and Unix line endings split lines. Empty lines stay in the list and are
            // dropped later because their key is blank.
            lines = csvFile.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None).ToList<string>();

            foreach (var line in lines)
            {
                // A field that opens with a quote takes the following parts until its quotes pair
                // up, so a separator inside quoted text stays in the text. The fields are then
                // joined with '\0' for the steps below.
                var fields = new List<string>();
                foreach (var part in line.TrimStart().Split(separator))
                {
                    // Example with separator ';': the line a;"x;y";z splits into a, "x, y", z. The
                    // part "x has one quote, so y is joined to it as "x;y", which has two quotes
                    // and closes; z then starts a new field.
                    if (fields.Count > 0 && fields[^1].StartsWith('"') && fields[^1].Count(c => c == '"') % 2 == 1) { fields[^1] += separator + part; }
                    else { fields.Add(part); }
                }
                // Removes all quotes. "(NL)" turns back into a newline, reversing JsonTermsToCsv.
                var filteredLine = string.Join('\0', fields)
                                   .Replace("\"", "")
                                   .Replace("(NL)", "\n")
                                   .TrimStart()
                                   .TrimEnd()
                                   .Split('\0');
                
                cTerm term = new cTerm();
                term.info_key = filteredLine[0];
                if (string.IsNullOrWhiteSpace(term.info_key)) { continue; }
                // The array always has one slot per language. A row with too few fields leaves the
                // missing slots null and logs each one.
                term.info_text = new cLocalizedText[abbreviation2Letters.Count];
                for (int i = 0; i < abbreviation2Letters.Count; i++)
                {
                    int j = i + 1;
                    if (j < filteredLine.Length)
                    {
                        term.info_text[i] = new cLocalizedText()
                        {
                            key = abbreviation2Letters[i],
                            text = filteredLine[j]
                        };
                    }
                    else
                    {
                        Debug.LogWarningFormat("For key [{0}] lang [{1}] is null", filteredLine[0], abbreviation2Letters[i]);
                    }
                }
                if (!terms.Contains(term))
                {
                    terms.Add(term);
                }
            }

            if (sortNames)
            {
                terms.Sort(delegate (cTerm b1, cTerm b2)
                {
                    // string.CompareTo orders keys by the current culture's rules.
                    return b1.info_key.CompareTo(b2.info_key);
                });
            }
        }

        public bool GetText(string _key, out cLocalizedText[] texts)
        {
            // texts stays null whenever the method returns false.
            texts = null;
            // Both sides go through ToUpper, so "Hello" finds a key stored as "HELLO", and the
            // first match in list order wins.
            var find = terms.Find(b => b.info_key.ToUpper() == _key.ToUpper());
            if (find == null) { return false; }
            texts = find.info_text;
            return true;
        }

        public bool IsCsvMissing() { return csvFile == null; }
    }
}
