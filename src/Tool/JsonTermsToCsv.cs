/*
 * Exports localized terms from one or more JSON text assets to a CSV file at the given path.
 * CreateCsv runs each asset's text through JsonHelper.FixJson and collects every term into the
 * terms list. It then writes a header and one line per term with the key and the first two
 * localized texts, joined by separator.
 */
using Ixlavio.Variables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Tool
{
    [Serializable]
    [CreateAssetMenu(fileName = "Terms_To_Csv", menuName = "Data/New Terms To CSV")]
    public class JsonTermsToCsv : ScriptableObject
    {
        public string separator = "#";
        [Space()]
        public TextAsset[] jsonData;
        [Space()]
        public List<cTerm> terms = new List<cTerm>();

        #region FILTER

        private string keyname;
        private string greekValue;
        private string englishValue;

        #endregion

        public void CreateCsv(string filePath)
        {
            Debug.LogWarning(filePath);
            terms.Clear();
            if (IsJsonMissing()) { return; }

            var data = string.Empty;
            foreach (var item in jsonData)
            {
                data = JsonHelper.FixJson(item.text);
                terms.AddRange(JsonHelper.FromJson<cTerm>(data).ToList());
            }

            // No file is created or overwritten when no terms were read.
            if (terms.Count <= 0) { return; }

            // StreamWriter replaces any existing file at filePath.
            using (StreamWriter file = new StreamWriter(filePath))
            {
                //add header
                file.WriteLine("TERM_KEY" + separator + "GREEK" + separator + "ENGLISH");
                for (int i = 0; i < terms.Count; i++)
                {
                    // Newlines (also Windows ones) are stored as "(NL)" so each term stays on one
                    // CSV line, and CsvToJsonTerms restores them.
                    keyname = terms[i].info_key.RemoveLineEndings();
                    // Each term needs at least two entries in info_text: index 0 goes to the GREEK
                    // column and index 1 to the ENGLISH column, matching the header.
                    greekValue = terms[i].info_text[0].text.Replace("\r\n", "\n").Replace("\n", "(NL)");
                    englishValue = terms[i].info_text[1].text.Replace("\r\n", "\n").Replace("\n", "(NL)");

                    // Each data row starts with a tab, which CsvToJsonTerms removes with TrimStart
                    // before splitting the line.
                    file.WriteLine("\t"
                                    + keyname + separator
                                    + greekValue + separator
                                    + englishValue);
                }
            }
        }

        public bool IsJsonMissing()
        {
            return jsonData != null && jsonData.Length == 0;
        }
    }
}
