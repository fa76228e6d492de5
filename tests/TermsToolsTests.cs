// The editor's terms tools as the start runs them: the shipped JSON terms to a '#' CSV, a ';' CSV of
// seven languages to terms, a separator inside a quoted field, and line endings kept through the CSV and back.
using System;
using System.IO;
using Player;
using Tool;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TermsToolsTests
    {
        /// <summary>
        /// Runs the Player's Main with the given arguments and returns what it wrote to the
        /// console; Main must return 0.
        /// </summary>
        private static string Player(params string[] args)
        {
            // Console.Out and Debug.Output are kept and put back in finally, even when the
            // exit-code assertion throws, so whatever Main leaves them set to does not outlast the
            // call.
            TextWriter console = Console.Out, log = Debug.Output;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Program.Main(args));
            }
            finally
            {
                Console.SetOut(console);
                Debug.Output = log;
            }
            return output.ToString();
        }

        [Fact]
        public void TermsToCsvWritesTheShippedTermsInGreekAndEnglishColumns()
        {
            string csv = Path.GetTempFileName();
            // The command writes the CSV file; its console text is checked after the file.
            string said = Player("terms-to-csv", csv);

            string[] lines = File.ReadAllLines(csv);
            // The header names the key column and the two language columns written, joined by '#'.
            Assert.Equal("TERM_KEY#GREEK#ENGLISH", lines[0]);
            // Every data row starts with a tab before the key.
            Assert.Contains("\tAddPhraseButton#Προσθήκη φράσης#Add phrase", lines);
            // The count reported is the file's lines minus the header, followed by the path and a
            // single "\n".
            Assert.Equal((lines.Length - 1) + " terms written to " + csv + "\n", said);
        }

        [Fact]
        public void CsvToTermsReadsSevenLanguagesSorted()
        {
            string csv = Path.GetTempFileName();
            // The input mixes a full row, a quoted key ending in CRLF, a row with only Greek and
            // English, and a trailing blank line that is not counted, so 3 terms are read.
            File.WriteAllText(csv, "zeta;ζ;z;tr;fr;pt;es;de\n\"alpha\";α;a;t;f;p;s;d\r\nshort;σύντομο;short\n\n");

            // With --sort the terms print by key (alpha, short, zeta), the quotes around "alpha"
            // are gone, and each missing language prints as "-".
            Assert.Equal("3 terms read from " + csv + "\n" +
                         "alpha: GR=α | EN=a | TR=t | FR=f | PT=p | ES=s | DE=d\n" +
                         "short: GR=σύντομο | EN=short | - | - | - | - | -\n" +
                         "zeta: GR=ζ | EN=z | TR=tr | FR=fr | PT=pt | ES=es | DE=de\n",
                Player("csv-to-terms", csv, "--sort"));
        }

        [Fact]
        public void LineEndingsAreKeptThroughTheCsvAndBack()
        {
            string csv = Path.GetTempFileName();
            var toCsv = ScriptableObject.CreateInstance<JsonTermsToCsv>();
            // One JSON term whose Greek and English texts each hold a newline escape.
            toCsv.jsonData = new[] { new TextAsset("[{\"info_key\":\"two\",\"info_text\":[{\"key\":\"gr\",\"text\":\"ένα\\nδύο\"},{\"key\":\"en\",\"text\":\"one\\ntwo\"}]}]") };
            toCsv.CreateCsv(csv);
            // Each newline inside a text is written as "(NL)", so a term stays on one CSV line.
            Assert.Equal("\ttwo#ένα(NL)δύο#one(NL)two", File.ReadAllLines(csv)[1]);

            var toTerms = ScriptableObject.CreateInstance<CsvToJsonTerms>();
            // The reader uses the writer's separator, '#' as the header test shows, instead of its
            // own default.
            toTerms.separator = toCsv.separator;
            toTerms.csvFile = new TextAsset(File.ReadAllText(csv));
            toTerms.CreateTerms();
            // The lookup by "TWO" succeeds for a key written as "two"; texts[0] is Greek and
            // texts[1] English, with "(NL)" turned back into real newlines.
            Assert.True(toTerms.GetText("TWO", out cLocalizedText[] texts));
            Assert.Equal("ένα\nδύο", texts[0].text);
            Assert.Equal("one\ntwo", texts[1].text);
        }

        [Fact]
        public void CsvToTermsKeepsASeparatorInsideAQuotedField()
        {
            string csv = Path.GetTempFileName();
            // The quoted Greek and English fields each contain ';', the separator itself, and only
            // four columns are given.
            File.WriteAllText(csv, "HELLO;\"Γεια; τι κάνεις;\";\"Hello; how are you\";Merhaba\n");

            // The quotes are dropped while the inner ';' is kept, and the absent FR to DE columns
            // print as "-".
            Assert.Equal("1 terms read from " + csv + "\n" +
                         "HELLO: GR=Γεια; τι κάνεις; | EN=Hello; how are you | TR=Merhaba | - | - | - | -\n",
                Player("csv-to-terms", csv));
        }
    }
}
