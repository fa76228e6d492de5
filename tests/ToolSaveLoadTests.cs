// The tool's save and load (scene "tool") through the Player: a scenario saved to a file and
// loaded again in a fresh scene, a file that is not a scenario, a cancelled dialog, deleting
// a temporarily saved scenario, a scenario with no area, and loading after the loader is enabled again.
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
    public class ToolSaveLoadTests
    {
        /// <summary>
        /// Each constant is a slash-separated path to an object in the running scene, used in
        /// "click", "type" and "pick" commands and passed to Host.Show; several are built by
        /// joining one onto another.
        /// </summary>
        private const string Menu = "Tool/panelMenu";
        private const string Load = "Tool/animLoadPanel/panelLoad";
        private const string Input = "Tool/DialogueInputData/panelDialogueInput";
        private const string Kid = "Tool/DialogueCharactersSelection/panelCharactersSelection/buttonsContainer/kid(Clone)#";
        private const string Phrases = "Tool/DialoguePhrasesCreation/panelCreatePhrases";
        private const string NewPhrase = "Tool/PhrasePanel/panelNewPhrase";
        private const string Templates = "Tool/panelTemplates/containerTemplates";
        private const string Card = "/TemplateDialogueItem(Clone)";
        /// <summary>
        /// Saved is the temporarily saved list's container with Card appended, so it points at the
        /// first saved scenario card.
        /// </summary>
        private const string Saved = "Tool/panelTempSaved/containerTempSaveds" + Card;
        private const string Popup = "Warning/ToolWarningPanel/panelWarning";

        /// <summary>
        /// Every test here starts through this helper, so its first command always runs after the
        /// "wait 12" step has finished.
        /// </summary>
        private static Host Start(string folder = null) => Run(Scenes.Start("tool", folder), "wait 12");

        [Fact]
        public void ASavedScenarioLoadsBackFromItsFile()
        {
            // Each test gets its own new run folder, which is passed to Start and also holds the
            // files the test writes.
            string folder = Scenes.NewRunFolder();
            string file = Path.Combine(folder, "canteen.json");
            // The loop below adds these three phrases in order and alternates the speaker with i %
            // 2: phrase 0 picks kid 0, phrase 1 picks kid 1, phrase 2 picks kid 0 again.
            string[] texts = { "Do you want some bread?", "Yes please!", "Here you are." };
            Host host = Start(folder);
            Run(host, "click " + Menu + "/btnNewScenario",
                "type " + Input + "/inputDialogueTitle At the canteen",
                "type " + Input + "/inputDialogueDescription Kids share their lunch",
                "click " + Input + "/btnGoToSelectScene", "wait 1",
                "pick Tool/DialogueSceneSelection/panelSceneSelection/scroller 3",
                "click Tool/DialogueSceneSelection/panelSceneSelection/btnGoToSelectCharacters", "wait 1",
                "click " + Kid + "0/btnSelect", "type " + Kid + "0/inputName Nick",
                "click " + Kid + "2/btnSelect", "type " + Kid + "2/inputName Mary",
                "click Tool/DialogueCharactersSelection/panelCharactersSelection/btnGoToSelectCharactersPositions",
                "click Tool/DialogueCharactersPositions/panelCharactersPositions/btnContinue", "wait 1");
            for (int i = 0; i < texts.Length; i++)
            {
                // Only the first phrase uses btnAddFirstPhrase; each later one is appended with
                // btnAddNextPhrase.
                Run(host, "click " + Phrases + (i == 0 ? "/btnAddFirstPhrase" : "/btnAddNextPhrase"), "pick " + NewPhrase + "/scrollSnapKids " + i % 2,
                    "type " + NewPhrase + "/inputPhraseText " + texts[i], "click " + NewPhrase + "/btnAddAtakaToDialogue", "wait 0.5");
            }

            Run(host, "click " + Phrases + "/btnSaveDialogue", "wait 0.5");
            // The save button stays disabled while the file dialog is open, and it is enabled
            // again only once the "file" command supplies the target path.
            Assert.Contains("btnSaveDialogue [button, disabled]", Host.Show(Phrases));
            Run(host, "file " + file);
            Assert.Contains("btnSaveDialogue [button]", Host.Show(Phrases));
            // After saving, the scenario's ID is the only entry in the saved list, and PlayerPrefs
            // under that ID holds exactly the text written to the file.
            string id = host.Scene.Holder.GetCurrentScenario.scenarioID;
            Assert.Equal(new[] { id }, SaveLoadManager.Instance.LoadSavedScenarios());
            Assert.Equal(PlayerPrefs.GetString(id), File.ReadAllText(file));

            // A second host started on the same folder loads the file into a fresh scene, so
            // everything asserted next comes from the file.
            host = Start(folder);
            Run(host, "click " + Menu + "/btnEditScenario", "click " + Load + "/btnLoadFile", "file " + file, "wait 2");
            string screen = Host.Show(Phrases);
            // Each line containing "textPhrase" is split on quotes, and the text between the first
            // pair must give the three phrases in their original order.
            Assert.Equal(texts, screen.Split('\n').Where(l => l.Contains("textPhrase")).Select(l => l.Split('"')[1]));
            Assert.Contains("textKidName \"Mary\"", screen);
            // Picking index 3 in the scene scroller earlier shows up here as the image scene_4.
            Assert.Contains("sceneImage (scene_4)", screen);
            Assert.StartsWith("not on screen", Host.Show(Load));

            Run(host, "click " + Phrases + "/btnReturn", "wait 1");
            // Returning from the phrases panel shows the positions panel, whose row #1 names Mary,
            // as restored from the file.
            Assert.Contains("row(Clone)#1 \"Mary: 2\"", Host.Show("Tool/DialogueCharactersPositions"));
            // Walking back through every panel checks that the title typed at the start also came
            // back from the file.
            Run(host, "click Tool/DialogueCharactersPositions/panelCharactersPositions/btnReturn", "wait 1",
                "click Tool/DialogueCharactersSelection/panelCharactersSelection/btnReturn", "wait 1",
                "click Tool/DialogueSceneSelection/panelSceneSelection/btnReturn", "wait 1");
            Assert.Contains("inputDialogueTitle [input: \"At the canteen\"]", Host.Show(Input));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AFileThatIsNotAScenarioWarnsAndACancelledDialogChangesNothing()
        {
            string folder = Scenes.NewRunFolder();
            Host host = Start(folder);
            // Cancelling the file dialog leaves everything as it was: no warning popup, an enabled
            // load button, and no current scenario ID.
            Run(host, "click " + Menu + "/btnEditScenario", "click " + Load + "/btnLoadFile", "cancel");
            Assert.StartsWith("not on screen", Host.Show(Popup));
            Assert.Contains("btnLoadFile [button]", Host.Show(Load));
            Assert.True(string.IsNullOrEmpty(host.Scene.Holder.GetCurrentScenario.scenarioID));

            string notes = Path.Combine(folder, "notes.json");
            // A .json file whose content is plain text must be rejected with the warning popup
            // rather than loaded.
            File.WriteAllText(notes, "my notes");
            Run(host, "click " + Load + "/btnLoadFile", "file " + notes);
            Assert.Contains("textError \"Το αρχείο δεν είναι έγκυρο σενάριο.\"", Host.Show(Popup));
            Run(host, "click " + Popup + "/btnCancel");
            Assert.StartsWith("not on screen", Host.Show(Popup));
            // Closing the warning does not open the phrases panel, so nothing from the bad file
            // was loaded.
            Assert.StartsWith("not on screen", Host.Show(Phrases));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DeletingASavedScenarioAsksFirst()
        {
            string folder = Scenes.NewRunFolder();
            Host host = Start(folder);
            // A template saved in this run: after going home the load panel lists it.
            Run(host, "click " + Menu + "/btnEditScenario", "click " + Load + "/btnLoadTemplate", "wait 1",
                "click " + Templates + Card + "/btnLoadScenario", "wait 2",
                "click " + Phrases + "/btnSaveDialogue", "wait 0.5", "file " + Path.Combine(folder, "seat.json"),
                "click " + Phrases + "/btnHome", "click " + Popup + "/btnClosePanel", "wait 2",
                "click " + Menu + "/btnEditScenario", "click " + Load + "/btnLoadTempSaved", "wait 1.5");
            // The template's title now appears on the first card of the temporarily saved list.
            Assert.Contains("title \"Μια θέση στην τάξη\"", Host.Show(Saved));

            Run(host, "click " + Saved + "/btnDeleteScenario");
            // The first delete click only opens a confirmation popup.
            Assert.Contains("textError \"Να διαγραφεί ο διάλογος;\"", Host.Show(Popup));
            Run(host, "click " + Popup + "/btnCancel", "wait 0.5");
            // Cancelling the confirmation keeps both the card and the scenario ID in the saved
            // list.
            Assert.Contains("btnDeleteScenario [button]", Host.Show(Saved));
            Assert.Equal(new[] { "scenario_1_template_gr" }, SaveLoadManager.Instance.LoadSavedScenarios());

            // Confirming removes the card, the PlayerPrefs entry under the scenario ID, and the ID
            // from the saved list.
            Run(host, "click " + Saved + "/btnDeleteScenario", "click " + Popup + "/btnDelete", "wait 0.5");
            Assert.StartsWith("no such object", Host.Show(Saved));
            Assert.False(PlayerPrefs.HasKey("scenario_1_template_gr"));
            Assert.Empty(SaveLoadManager.Instance.LoadSavedScenarios());
        }

        [Fact]
        public void AScenarioWithNoAreaLoadsWithoutASceneImage()
        {
            string folder = Scenes.NewRunFolder();
            Host host = Start(folder);
            string file = Path.Combine(folder, "no-area.json");
            // The Greek template is rewritten so that its scene_id becomes "0". If the exact
            // substring is missing, Replace leaves the text unchanged.
            File.WriteAllText(file, Data.Template("gr").text.Replace("\"scene_id\": \"1\"", "\"scene_id\": \"0\""));
            Run(host, "click " + Menu + "/btnEditScenario", "click " + Load + "/btnLoadFile", "file " + file, "wait 2");
            Assert.StartsWith("not on screen", Host.Show(Popup));
            // "sceneImage" followed directly by a newline means the preview shows the object with
            // no image name.
            Assert.Contains("sceneImage\n", Host.Show(Phrases + "/preview"));
            Assert.Contains("textPhrase", Host.Show(Phrases));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheLoaderDisabledAndEnabledAgainStillLoadsAFile()
        {
            string folder = Scenes.NewRunFolder();
            Host host = Start(folder);
            string file = Path.Combine(folder, "seat.json");
            File.WriteAllText(file, Data.Template("gr").text);
            // Turning the component off and on again runs Unity's OnDisable and OnEnable; the load
            // that follows must still set the scenario ID and show the phrases.
            ToolPrepareLoadScenario.Instance.enabled = false;
            ToolPrepareLoadScenario.Instance.enabled = true;
            Run(host, "click " + Menu + "/btnEditScenario", "click " + Load + "/btnLoadFile", "file " + file, "wait 2");
            Assert.Equal("scenario_1_template_gr", host.Scene.Holder.GetCurrentScenario.scenarioID);
            Assert.Contains("textPhrase", Host.Show(Phrases));
        }
    }
}
