// LocalizationManager lookups as every screen uses them: the text of the current language, empty
// for a missing key, the CSV terms as a fallback, and Greek while no language is saved.
using EnumsHolder;
using Tool;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LocalizationTests
    {
        /// <summary>
        /// Loads the "vr" scene through the Player host, in the given run folder or a fresh one
        /// when null, and lets one second of scene time pass so the scene has started before the
        /// manager's singleton is read.
        /// </summary>
        private static LocalizationManager Start(string folder = null)
        {
            Scenes.Start("vr", folder).Execute("wait 1");
            return LocalizationManager.Instance;
        }

        [Fact]
        public void TextFollowsTheCurrentLanguageAndAMissingKeyIsEmpty()
        {
            LocalizationManager localization = Start();

            // Nothing has been set by hand and a fresh run folder holds no saved language, so the
            // lookup answers in Greek.
            Assert.Equal("Προσθήκη φράσης", localization.GetTermText(nameof(Terms.AddPhraseButton)));

            localization.SetManualLanguage(Language.ENGLISH);

            Assert.Equal("Add phrase", localization.GetTermText(nameof(Terms.AddPhraseButton)));
            // An unknown key answers the empty string, not null and not the key itself.
            Assert.Equal(string.Empty, localization.GetTermText("NoSuchKey"));
            // The errors list is checked after the unknown key too, so a missing key must not be
            // reported as an error.
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CsvTermsAnswerOnlyWhatTheJsonTermsLack()
        {
            LocalizationManager localization = Start();
            var csv = ScriptableObject.CreateInstance<CsvToJsonTerms>();
            // Each row is a key followed by language columns in the order Greek, English, then
            // five more; CreateTerms parses the text before the manager is given the object.
            csv.csvFile = new TextAsset(
                "OnlyInCsv;Μόνο στο CSV;Only in CSV;tr;fr;pt;es;de\n" +
                "AddPhraseButton;Άλλο;Other;tr;fr;pt;es;de");
            csv.CreateTerms();
            localization.csvDatabase = csv;
            localization.SetManualLanguage(Language.ENGLISH);

            // OnlyInCsv exists only in the CSV, so its English column answers.
            Assert.Equal("Only in CSV", localization.GetTermText("OnlyInCsv"));
            // AddPhraseButton is in both sources, and the JSON text wins over the CSV's "Other",
            // so the CSV is read only for keys the JSON lacks.
            Assert.Equal("Add phrase", localization.GetTermText(nameof(Terms.AddPhraseButton)));
            // Neither source has the key, so the fallback still ends in the empty string.
            Assert.Equal(string.Empty, localization.GetTermText("NoSuchKey"));
        }

        [Fact]
        public void WithNoSavedLanguageGreekIsTheDefault()
        {
            LocalizationManager localization = Start(Scenes.NewRunFolder());

            // GetSavedLanguage returns false when nothing is saved but still fills the out value,
            // with GREEK.
            Assert.False(localization.GetSavedLanguage(out Language none));
            Assert.Equal(Language.GREEK, none);
        }
    }
}
