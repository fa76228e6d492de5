// The start: the host's part of the engine for one scene. It builds the scene's objects, gives
// them the references the engine's inspector would, runs the frame loop and acts on the screen
// as a person would, one command a line from standard input.
using System;
using System.IO;
using System.Linq;
using Tool;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public const string Usage =
            "usage: Player [--run FOLDER] [--log] tool|classic|vr\n" +
            "       Player terms-to-csv OUT.csv\n" +
            "       Player csv-to-terms IN.csv [--sort] [KEY]";

        public static int Main(string[] args)
        {
            string run = Environment.GetEnvironmentVariable("PLAYER_RUN") ?? Path.Combine(Path.GetTempPath(), "scenario-player");
            bool log = false;
            var rest = new System.Collections.Generic.List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--run" && i + 1 < args.Length) run = args[++i];
                else if (args[i] == "--log") log = true;
                else rest.Add(args[i]);
            }
            if (rest.Count == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Debug.Output = log ? Console.Error : TextWriter.Null;
            switch (rest[0])
            {
                case "terms-to-csv" when rest.Count > 1:
                    return TermsToCsv(rest[1]);
                case "csv-to-terms" when rest.Count > 1:
                    return CsvToTerms(rest[1], rest.Contains("--sort"), rest.Skip(2).FirstOrDefault(a => a != "--sort"));
                case "tool":
                case "classic":
                case "vr":
                    var host = new Host(Console.Out);
                    host.Load(rest[0], run);
                    host.Run(Console.In);
                    return 0;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
        }

        /// <summary>The editor's "terms to CSV" asset, run on the shipped JSON terms.</summary>
        private static int TermsToCsv(string output)
        {
            var tool = ScriptableObject.CreateInstance<JsonTermsToCsv>();
            tool.jsonData = Data.TermFiles().Select(Data.Text).ToArray();
            tool.CreateCsv(Path.GetFullPath(output));
            Console.WriteLine("{0} terms written to {1}", tool.terms.Count, output);
            return 0;
        }

        /// <summary>The editor's "CSV to terms" asset, run on the file given.</summary>
        private static int CsvToTerms(string input, bool sort, string key)
        {
            var tool = ScriptableObject.CreateInstance<CsvToJsonTerms>();
            tool.csvFile = Data.Text(input);
            tool.sortNames = sort;
            tool.CreateTerms();
            Console.WriteLine("{0} terms read from {1}", tool.terms.Count, input);
            foreach (cTerm term in tool.terms.Where(t => key == null || t.info_key.Equals(key, StringComparison.OrdinalIgnoreCase)))
            {
                tool.GetText(term.info_key, out cLocalizedText[] texts);
                Console.WriteLine(term.info_key + ": " + string.Join(" | ", texts.Select(t => t == null ? "-" : t.key + "=" + t.text.Replace("\n", "\\n"))));
            }
            return 0;
        }
    }
}
