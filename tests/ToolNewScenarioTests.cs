// The tool (scene "tool") through the Player: its first screen, a new scenario from the title to the
// preview, and the checks, branches and refusals that job rests on.
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
    public class ToolNewScenarioTests
    {
        /// <summary>
        /// Paths name scene objects from the root down, parent/child, as the Host resolves them for
        /// click, type, pick and Show.
        /// </summary>
        private const string Menu = "Tool/panelMenu";
        private const string Input = "Tool/DialogueInputData/panelDialogueInput";
        private const string Area = "Tool/DialogueSceneSelection/panelSceneSelection";
        private const string Kids = "Tool/DialogueCharactersSelection/panelCharactersSelection";
        private const string Positions = "Tool/DialogueCharactersPositions/panelCharactersPositions";
        private const string Phrases = "Tool/DialoguePhrasesCreation/panelCreatePhrases";
        /// <summary>
        /// Phrase items live in this container; Item(i) appends "(Clone)#i", the i-th instantiated
        /// copy.
        /// </summary>
        private const string List = Phrases + "/scrollerPanel/phrasesContainer";
        private const string Tabs = Phrases + "/tabs";
        private const string Preview = Phrases + "/preview/buttonsContainer";
        private const string NewPhrase = "Tool/PhrasePanel/panelNewPhrase";
        /// <summary>
        /// The warning popup serves every step; the tests close it with btnClosePanel, btnCancel or
        /// btnDelete, depending on the buttons it offers.
        /// </summary>
        private const string Popup = "Warning/ToolWarningPanel/panelWarning";

        /// <summary>
        /// Each test that uses Start lets 12 seconds of scene time pass before its first command.
        /// </summary>
        private static Host Start() => Run(Scenes.Start("tool"), "wait 12");

        /// <summary>
        /// The i-th kid button; a click on its btnSelect chooses the kid, or drops it when it is
        /// already chosen, and inputName holds its name.
        /// </summary>
        private static string Kid(int i) => Kids + "/buttonsContainer/kid(Clone)#" + i;

        private static string Item(int i) => List + "/PhraseItem(Clone)#" + i;

        /// <summary>Menu, title and description, the kitchen (page 3), the kids named, positions: the phrases panel.</summary>
        private static Host ToPhrases(params string[] names)
        {
            // The title and description pass the input checks, and page 3 of the area scroller
            // gives the scene checked in the full walk-through.
            Host host = Start();
            Run(host,
                "click " + Menu + "/btnNewScenario",
                "type " + Input + "/inputDialogueTitle At the canteen",
                "type " + Input + "/inputDialogueDescription Kids share their lunch",
                "click " + Input + "/btnGoToSelectScene",
                "wait 1",
                "pick " + Area + "/scroller 3",
                "click " + Area + "/btnGoToSelectCharacters",
                "wait 1");
            // Names go to the kid buttons from index 0 in order, and each kid is clicked before
            // its name is typed.
            for (int i = 0; i < names.Length; i++)
            {
                Run(host, "click " + Kid(i) + "/btnSelect", "type " + Kid(i) + "/inputName " + names[i]);
            }
            // Positions are accepted as offered, which gives the kids spots 1, 2, 3 in the order
            // chosen.
            Run(host, "click " + Kids + "/btnGoToSelectCharactersPositions", "click " + Positions + "/btnContinue", "wait 1");
            return host;
        }

        /// <summary>A phrase said by the kid of that page, with a body entry and a look entry when given.</summary>
        private static void AddPhrase(Host host, int kidPage, string text, int body = -1, int look = -1)
        {
            // Show returns text that starts with the object's name while it is on screen and "not
            // on screen" otherwise, so the first-phrase button is used until a phrase exists and
            // the next-phrase button after that.
            string add = Host.Show(Phrases + "/btnAddFirstPhrase").StartsWith("btnAddFirstPhrase") ? "btnAddFirstPhrase" : "btnAddNextPhrase";
            // kidPage is the page of the kid scroller, that is, which chosen kid speaks: page 0 is
            // the first kid named.
            Run(host, "click " + Phrases + "/" + add, "pick " + NewPhrase + "/scrollSnapKids " + kidPage, "type " + NewPhrase + "/inputPhraseText " + text);
            // -1 leaves the dropdown untouched; any other value is the index of the DropValue copy
            // to select.
            if (body >= 0)
            {
                Run(host, "click " + NewPhrase + "/body/btnBodyDropdownShow", "click " + NewPhrase + "/body/DropPanel_Body/bodyValuesContainer/DropValue(Clone)#" + body + "/btnSelect");
            }
            if (look >= 0)
            {
                Run(host, "click " + NewPhrase + "/look/btnLookDropdownShow", "click " + NewPhrase + "/look/DropPanel_Look/lookValuesContainer/DropValue(Clone)#" + look + "/btnSelect");
            }
            Run(host, "click " + NewPhrase + "/btnAddAtakaToDialogue", "wait 0.5");
        }

        /// <summary>A new alternative from the phrase at that place in the main list.</summary>
        private static void Branch(Host host, int fromItem, string addButton = "btnAddAlternative0")
        {
            // The add-alternative click raises a popup that is closed first; the following click
            // on a list item picks the phrase the new branch starts from.
            Run(host, "click " + Tabs + "/" + addButton, "click " + Popup + "/btnClosePanel", "click " + Item(fromItem) + "/btnPhrase", "wait 0.5");
        }

        [Fact]
        public void FirstScreenIsTheMenuWithItsVersionAndButtons()
        {
            Host host = Start();
            string screen = Host.Show();

            // Labels are in Greek, the language used while none is saved.
            Assert.Contains("btnNewScenario [button]\n      label \"Νέο σενάριο\"", screen);
            Assert.Contains("btnEditScenario [button]\n      label \"Επεξεργασία σεναρίων\"", screen);
            Assert.Contains("btnQuitApp [button]\n      label \"Έξοδος\"", screen);
            // The version text is "v" followed by Application.version.
            Assert.Contains("textVersion \"v" + Application.version + "\"", screen);
            // Only the menu is shown at the start; the input and load panels are absent from the
            // shown tree.
            Assert.DoesNotContain("panelDialogueInput", screen);
            Assert.DoesNotContain("panelLoad", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NewScenarioFromTitleToPreview()
        {
            Host host = ToPhrases("Nick", "John", "Mary");
            // Back to the positions: Nick to spot 2 (John takes his spot 1), then John to spot 4.
            string rows = Positions + "/rowsContainer/row(Clone)#";
            // Dropdown picks are zero-based: 1 puts Nick on spot 2 and 3 puts John on spot 4,
            // while Mary keeps spot 3.
            Run(host, "click " + Phrases + "/btnReturn", "wait 1", "pick " + rows + "0/dropPosition 1", "pick " + rows + "1/dropPosition 3");
            // Row text reads "name: spot", and row 1 stays John's whatever his spot.
            Assert.Contains("row(Clone)#1 \"John: 4\"", Host.Show(Positions));
            // Back once more: the rows keep the order the kids were chosen in.
            Run(host, "click " + Positions + "/btnContinue", "wait 1", "click " + Phrases + "/btnReturn", "wait 1");
            Assert.Contains("row(Clone)#1 \"John: 4\"", Host.Show(Positions));
            Run(host, "click " + Positions + "/btnContinue", "wait 1");
            // Page 3 of the area scroller is the scene whose image is scene_4.
            Assert.Equal("Κουζίνα", host.Scene.Holder.GetSceneName());
            Assert.Contains("sceneImage (scene_4)", Host.Show(Phrases + "/preview"));

            // Speakers alternate between page 0 (Nick) and page 1 (John).
            AddPhrase(host, 0, "Do you want some bread?", body: 18);          // WAVE
            AddPhrase(host, 1, "Yes please, thank you!", body: 9);            // LAUGH
            AddPhrase(host, 0, "Here you are.");
            AddPhrase(host, 1, "Great, let us eat.", body: 10);               // CLAP
            string list = Host.Show(List);
            // One textPhrase line per phrase, so four lines for the four phrases of the main list.
            Assert.Equal(4, list.Split('\n').Count(l => l.Contains("textPhrase")));
            Assert.Contains("textPhrase \"Great, let us eat.\"", list);

            // The branch starts from item 1, the second phrase, and carries the main phrases up to
            // it, so the third, "Here you are.", is absent from it.
            Branch(host, 1);
            // Page 2 is Mary, who speaks only in the branch.
            AddPhrase(host, 2, "No thanks, I am not hungry.");
            string branch = Host.Show(Phrases);
            // The new node is labelled with the second letter, and a tab for it appears beside the
            // first.
            Assert.Contains("dialogueLabel \"Εναλλακτική Β\"", branch);
            Assert.Contains("textTab \"Α\"", branch);
            Assert.Contains("textTab \"Β\"", branch);
            Assert.Contains("imgBubble (bubble_alternative)", branch);
            Assert.DoesNotContain("Here you are.", branch);

            // Deleting the alternative asks first and btnDelete confirms; afterwards tab1 is gone,
            // the branch phrase with it, and the label is the main dialogue's again.
            Run(host, "click " + Tabs + "/btnDeleteAlternative", "click " + Popup + "/btnDelete", "wait 0.5");
            string main = Host.Show(Phrases);
            Assert.DoesNotContain("tab1", main);
            Assert.DoesNotContain("No thanks", main);
            Assert.Contains("dialogueLabel \"Κύριος διάλογος\"", main);

            // Two Next clicks play up to the second phrase, so John's model shows its text
            // together with the body animation chosen for it.
            Run(host, "click " + Preview + "/btnPreviewNext", "click " + Preview + "/btnPreviewNext", "wait 0.5");
            string world = Host.Show("World");
            Assert.Contains("Kid_BOY_2 [animator: LAUGH, talking]\n    dialogueBox\n      talkingImage\n      dialogueText \"Yes please, thank you!\"", world);
            Assert.DoesNotContain("Kid_GIRL_2", world);
            // Kids are indexed by character: BOY_1 is Nick, now standing on kidSpot2, and BOY_2 is
            // John on kidSpot4, as set on the positions step.
            Assert.Equal(Host.Find("Tool/CharactersController/kidSpot2").transform.position, host.Scene.Kids[(int)AnimatorController.Character.BOY_1].transform.position);
            Assert.Equal(Host.Find("Tool/CharactersController/kidSpot4").transform.position, host.Scene.Kids[(int)AnimatorController.Character.BOY_2].transform.position);

            // Restart, then a click on item 3 plays the fourth phrase directly.
            Run(host, "click " + Preview + "/btnPreviewRestart", "click " + Item(3) + "/btnPhrase", "wait 0.5");
            Assert.Contains("Kid_BOY_2 [animator: CLAP, talking]", Host.Show("World"));
            Assert.Contains("dialogueText \"Great, let us eat.\"", Host.Show("World"));

            string file = Path.Combine(Application.persistentDataPath, "canteen.json");
            // The save button asks for a path, which the "file" command answers.
            Run(host, "click " + Phrases + "/btnSaveDialogue", "wait 0.5", "file " + file);
            Scenario saved = JsonUtility.FromJson<Scenario>(File.ReadAllText(file));
            // Saved positions keep the kids in the order chosen with spots numbered from 1, so
            // Mary still has 3.
            Assert.Equal(new[] { "Nick 2", "John 4", "Mary 3" }, saved.dialogue.characters_positions.Select(p => p.character_name + " " + p.scene_position));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DialoguePanelNeedsADescriptionAndATitle()
        {
            Host host = Start();
            // With both fields empty the description is reported first; the title is checked only
            // once a description exists.
            Run(host, "click " + Menu + "/btnNewScenario", "click " + Input + "/btnGoToSelectScene");
            Assert.Contains("Γράψε μια περιγραφή για τον διάλογο.", Host.Show(Popup));

            Run(host, "click " + Popup + "/btnClosePanel", "type " + Input + "/inputDialogueDescription Lunch", "click " + Input + "/btnGoToSelectScene");
            Assert.Contains("Γράψε έναν τίτλο για τον διάλογο.", Host.Show(Popup));
            // The area panel stays closed while any check fails.
            Assert.StartsWith("not on screen", Host.Show(Area));

            Run(host, "click " + Popup + "/btnClosePanel", "type " + Input + "/inputDialogueTitle Canteen", "click " + Input + "/btnGoToSelectScene", "wait 1");
            Assert.StartsWith("not on screen", Host.Show(Popup));
            Assert.Contains("textSceneName \"Τάξη\"", Host.Show(Area));
            // The typed title is stored on the dialogue once the step passes.
            Assert.Equal("Canteen", host.Scene.Holder.GetDialogue().dialogue_title);
        }

        [Fact]
        public void KidsNeedTwoToFourWithDifferentNames()
        {
            // One kid: the positions panel never opens.
            Host host = ToPhrases("Nick");
            // With a single kid the step refuses, so the remaining clicks of ToPhrases do not
            // leave the kids panel.
            Assert.Contains("Διάλεξε τουλάχιστον 2 χαρακτήρες.", Host.Show(Popup));
            Assert.StartsWith("not on screen", Host.Show(Positions));

            // A second kid chosen without a name fails the naming check.
            Run(host, "click " + Popup + "/btnClosePanel", "click " + Kid(1) + "/btnSelect", "click " + Kids + "/btnGoToSelectCharactersPositions");
            Assert.Contains("Δώσε όνομα σε κάθε παιδί.", Host.Show(Popup));

            // Giving the second kid the first kid's name fails the distinct-names check.
            Run(host, "click " + Popup + "/btnClosePanel", "type " + Kid(1) + "/inputName Nick", "click " + Kids + "/btnGoToSelectCharactersPositions");
            Assert.Contains("Δύο παιδιά έχουν το ίδιο όνομα. Δώσε διαφορετικά ονόματα.", Host.Show(Popup));

            // A click on a chosen kid drops it: Nick alone again.
            Run(host, "click " + Popup + "/btnClosePanel", "click " + Kid(1) + "/btnSelect", "click " + Kids + "/btnGoToSelectCharactersPositions");
            Assert.Contains("Διάλεξε τουλάχιστον 2 χαρακτήρες.", Host.Show(Popup));

            Run(host, "click " + Popup + "/btnClosePanel", "click " + Kid(1) + "/btnSelect", "type " + Kid(1) + "/inputName John",
                "click " + Kids + "/btnGoToSelectCharactersPositions");
            string positions = Host.Show(Positions);
            // Default positions follow the order the kids were chosen, from 1.
            Assert.Contains("row(Clone)#0 \"Nick: 1\"", positions);
            Assert.Contains("row(Clone)#1 \"John: 2\"", positions);

            Run(host, "click " + Positions + "/btnContinue", "wait 0.5");
            // Names come back in the order the kids were chosen.
            Assert.Equal(new[] { "Nick", "John" }, host.Scene.Holder.GetCharactersNames());
            Assert.Contains("btnAddFirstPhrase [button]", Host.Show(Phrases));
        }

        [Fact]
        public void PhraseTextIsRequiredAndLimited()
        {
            Host host = ToPhrases("Nick", "John");
            // Adding with empty text raises the popup, and no phrase reaches the list.
            Run(host, "click " + Phrases + "/btnAddFirstPhrase", "click " + NewPhrase + "/btnAddAtakaToDialogue");
            Assert.Contains("Γράψε το κείμενο της φράσης.", Host.Show(Popup));
            Assert.DoesNotContain("textPhrase", Host.Show(Phrases));

            // The Host turns "\\n" in a command into a newline; 80 letters come back as 76, with
            // the lines after them dropped.
            Run(host, "click " + Popup + "/btnCancel", "type " + NewPhrase + "/inputPhraseText " + new string('a', 80) + "\\nb\\nc\\nd");
            Assert.Contains("[input: \"" + new string('a', 76) + "\"]", Host.Show(NewPhrase + "/inputPhraseText"));
            // Four short lines come back as three.
            Run(host, "type " + NewPhrase + "/inputPhraseText one\\ntwo\\nthree\\nfour");
            Assert.Contains("[input: \"one\ntwo\nthree\"]", Host.Show(NewPhrase + "/inputPhraseText"));
        }

        [Fact]
        public void EditingAPhraseReplacesItAndANewOneIsAdded()
        {
            Host host = ToPhrases("Nick", "John");
            // Body value 9 is the one shown as selected when the phrase is opened for editing.
            AddPhrase(host, 0, "Hello", body: 9);
            AddPhrase(host, 1, "Hi");

            // Edit opens the phrase panel filled from the phrase, with the speaker's name locked.
            Run(host, "click " + Item(0) + "/hoverButtons/btnEdit");
            string panel = Host.Show(NewPhrase);
            Assert.Contains("kidName [input, locked: \"Nick\"]", panel);
            Assert.Contains("inputPhraseText [input: \"Hello\"]", panel);
            Assert.Contains("selected \"Γέλιο\"", panel);

            // Confirming the edit replaces the phrase in place, and the next phrase is appended
            // after the others: Hello there, Hi, Bye.
            Run(host, "type " + NewPhrase + "/inputPhraseText Hello there", "click " + NewPhrase + "/btnAddAtakaToDialogue", "wait 0.5");
            AddPhrase(host, 0, "Bye");
            string list = Host.Show(List);
            // The text between the first pair of quotes of each textPhrase line is the phrase.
            Assert.Equal(new[] { "Hello there", "Hi", "Bye" }, list.Split('\n').Where(l => l.Contains("textPhrase")).Select(l => l.Split('"')[1]));
        }

        [Fact]
        public void DeletingAPhraseAsksAndTheLastMainPhraseIsRefused()
        {
            Host host = ToPhrases("Nick", "John");
            AddPhrase(host, 0, "One");
            AddPhrase(host, 1, "Two");
            // The branch starts from item 0, so "One" is shared with it; tab0 then returns to the
            // main dialogue.
            Branch(host, 0);
            Run(host, "click " + Tabs + "/tab0/btnTab", "wait 0.5");

            // "One" opens the branch too, so it is the main dialogue's last shared phrase.
            Run(host, "click " + Item(0) + "/hoverButtons/btnDelete");
            // The popups name the first item phrase 2 and the second item phrase 3.
            Assert.Contains("Η φράση 2 είναι η τελευταία του κύριου διαλόγου και δεν μπορεί να διαγραφεί.", Host.Show(Popup));
            Run(host, "click " + Popup + "/btnCancel");
            Assert.Contains("textPhrase \"One\"", Host.Show(List));

            // "Two" is only in the main dialogue, so its delete asks for confirmation instead of
            // refusing.
            Run(host, "click " + Item(1) + "/hoverButtons/btnDelete");
            Assert.Contains("Να διαγραφεί η φράση 3;", Host.Show(Popup));
            Run(host, "click " + Popup + "/btnCancel", "wait 0.5");
            Assert.Contains("textPhrase \"Two\"", Host.Show(List));

            // Confirming with btnDelete removes the phrase.
            Run(host, "click " + Item(1) + "/hoverButtons/btnDelete", "click " + Popup + "/btnDelete", "wait 0.5");
            Assert.DoesNotContain("textPhrase \"Two\"", Host.Show(List));
        }

        [Fact]
        public void ABranchNeedsTwoPhrases()
        {
            Host host = ToPhrases("Nick", "John");
            AddPhrase(host, 0, "One");
            // With one phrase the first add-alternative button is disabled.
            Assert.Contains("btnAddAlternative0 [button, disabled]", Host.Show(Tabs));

            AddPhrase(host, 1, "Two");
            Branch(host, 0);
            // Back in the main dialogue "Two" is deleted, which leaves one phrase, so the next
            // add-alternative click is refused by a popup.
            Run(host, "click " + Tabs + "/tab0/btnTab", "wait 0.5",
                "click " + Item(1) + "/hoverButtons/btnDelete", "click " + Popup + "/btnDelete", "wait 0.5",
                "click " + Tabs + "/btnAddAlternative1");
            Assert.Contains("Για να φτιάξεις εναλλακτική χρειάζονται τουλάχιστον δύο φράσεις.", Host.Show(Popup));
            // The main list still offers the button for its next phrase.
            Assert.Contains("btnAddNextPhrase [button]", Host.Show(Phrases));
        }

        [Fact]
        public void TheMainNodeCannotBeDeleted()
        {
            Host host = ToPhrases("Nick", "John");
            AddPhrase(host, 0, "One");
            // The main tab is the only one, and deleting it is refused; after Cancel its phrase is
            // still there.
            Run(host, "click " + Tabs + "/btnDeleteAlternative");
            Assert.Contains("Ο κύριος διάλογος δεν μπορεί να διαγραφεί.", Host.Show(Popup));
            Run(host, "click " + Popup + "/btnCancel");
            Assert.Contains("textPhrase \"One\"", Host.Show(List));
        }

        [Fact]
        public void DeletingANodeShiftsTheHigherNodes()
        {
            Host host = ToPhrases("Nick", "John");
            AddPhrase(host, 0, "One");
            AddPhrase(host, 1, "Two");
            AddPhrase(host, 0, "Three");
            // B starts from "One" and holds "In B"; C starts from "Two" (item 1) and holds "In C".
            Branch(host, 0);
            AddPhrase(host, 1, "In B");
            Branch(host, 1, "btnAddAlternative1");
            AddPhrase(host, 1, "In C");
            Assert.Contains("dialogueLabel \"Εναλλακτική Γ\"", Host.Show(Phrases));

            Run(host, "click " + Tabs + "/tab1/btnTab", "click " + Tabs + "/btnDeleteAlternative");
            // The popup names tab1's node by its ID, 1, with 0 being the main dialogue.
            Assert.Contains("Να διαγραφεί η εναλλακτική 1 μαζί με τις φράσεις της;", Host.Show(Popup));
            Run(host, "click " + Popup + "/btnDelete", "wait 0.5");
            // Only two tabs remain, so tab2 is gone.
            Assert.StartsWith("not on screen", Host.Show(Tabs + "/tab2"));

            // The old C is now B: its phrases and tab moved down by one.
            Run(host, "click " + Tabs + "/tab1/btnTab", "wait 0.5");
            string b = Host.Show(Phrases);
            Assert.Contains("dialogueLabel \"Εναλλακτική Β\"", b);
            Assert.Contains("textPhrase \"In C\"", b);
            Assert.DoesNotContain("In B", b);
            // Node IDs close up after the deletion: the old node 2 becomes 1.
            Assert.Equal(new[] { 0, 1 }, host.Scene.Holder.GetNodes().Select(n => n.ID));
            // Phrase IDs are not closed up: the branch's own phrase went with it and the rest keep
            // 2, 3, 4 and 6.
            Assert.Equal(new[] { 2, 3, 4, 6 }, Tool.DialoguePhrasesCreation.Instance.allAtakes.Select(a => a.ID));
            // "Two" started the old node 2, so its membership now reads 0 and 1 after the shift.
            Assert.Equal(new[] { 0, 1 }, Tool.DialoguePhrasesCreation.Instance.allAtakes.Single(a => a.ataka_text == "Two").dialogue_node_ids);

            // The next alternative takes the free ID after them.
            Branch(host, 0, "btnAddAlternative1");
            Assert.Contains("dialogueLabel \"Εναλλακτική Γ\"", Host.Show(Phrases));
            // The lowest free node ID is 2 again, so the new alternative takes it and the third
            // letter.
            Assert.Equal(new[] { 0, 1, 2 }, host.Scene.Holder.GetNodes().Select(n => n.ID));
        }

        [Fact]
        public void ASpeakingKidTurnsToItsLookTargetFirst()
        {
            Host host = ToPhrases("Nick", "John");
            AddPhrase(host, 0, "Look at me", look: 1);      // the camera
            AddPhrase(host, 1, "Nick, hello", look: 2);     // Nick
            Character nick = host.Scene.Kids[(int)AnimatorController.Character.BOY_1];
            Character john = host.Scene.Kids[(int)AnimatorController.Character.BOY_2];

            // Before speaking the kid turns: no dialogue box yet, and one of the animator's turn
            // flags is set.
            Run(host, "click " + Preview + "/btnPreviewNext");
            Assert.StartsWith("not on screen", Host.Show("World/Kid_BOY_1/dialogueBox"));
            Assert.True(nick.animatorController.animator.GetBool("turnLeft") || nick.animatorController.animator.GetBool("turnRight"));
            // After 2 s the box shows the text, and the look target is the scene's LookAtTarget
            // object.
            Run(host, "wait 2");
            Assert.Contains("dialogueText \"Look at me\"", Host.Show("World/Kid_BOY_1"));
            Assert.Equal(Object.FindObjectOfType<LookAtTarget>().transform, nick.targetToLook);

            // Nick stands 90 degrees of yaw to John's left, a 0.9 s turn at 100 degrees a second.
            Run(host, "click " + Preview + "/btnPreviewNext", "wait 0.5");
            // Half a second into the 0.9 s turn, John's box is still hidden; one second in, it
            // shows.
            Assert.StartsWith("not on screen", Host.Show("World/Kid_BOY_2/dialogueBox"));
            Run(host, "wait 0.5");
            Assert.Contains("dialogueText \"Nick, hello\"", Host.Show("World/Kid_BOY_2"));
            Assert.Equal(nick.transform, john.targetToLook);
            Vector3 toNick = nick.transform.position - john.transform.position;
            // A distance of 0.14 between the unit facing vector and the unit direction to Nick is
            // a chord of about 8 degrees of angle.
            Assert.True(Vector3.Distance(john.transform.rotation * Vector3.forward, toNick.normalized) < 0.14f);
        }

        [Fact]
        public void ADraftClosedBeforeTheKidsOpensItsPhrasePanel()
        {
            // Both starts share one run folder, so the second sees the draft the first left
            // behind.
            string folder = Scenes.NewRunFolder();
            Host host = Run(Scenes.Start("tool", folder), "wait 12", "click " + Menu + "/btnNewScenario",
                "type " + Input + "/inputDialogueTitle At the canteen", "type " + Input + "/inputDialogueDescription Kids share their lunch",
                "click " + Input + "/btnGoToSelectScene", "wait 1", "click " + Area + "/btnGoToSelectCharacters", "wait 1");
            // The window is closed on the kids step: the draft is kept without kids.
            host.Run(new StringReader(""));

            // The second start reaches the draft through the edit menu's temp-saved list and goes
            // straight to adding a phrase.
            host = Run(Scenes.Start("tool", folder), "wait 12", "click " + Menu + "/btnEditScenario", "click Tool/animLoadPanel/panelLoad/btnLoadTempSaved", "wait 1",
                "click Tool/panelTempSaved/containerTempSaveds/TemplateDialogueItem(Clone)/btnLoadScenario", "wait 2", "click " + Phrases + "/btnAddFirstPhrase");
            // The draft has no kids, so the locked speaker name is empty, and no error is logged.
            Assert.Contains("kidName [input, locked: \"\"]", Host.Show(NewPhrase));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AKidRenamedAfterAPhraseSpeaksTheNextOneByTheNewName()
        {
            Host host = ToPhrases("Nick", "John");
            AddPhrase(host, 0, "Hello");
            // Back two steps, the first kid is renamed Tom, then the steps are passed forward
            // again.
            Run(host, "click " + Phrases + "/btnReturn", "wait 1", "click " + Positions + "/btnReturn", "wait 1", "type " + Kid(0) + "/inputName Tom",
                "click " + Kids + "/btnGoToSelectCharactersPositions", "click " + Positions + "/btnContinue", "wait 1", "click " + Phrases + "/btnAddNextPhrase");
            // The next phrase's speaker already carries the new name.
            Assert.Contains("kidName [input, locked: \"Tom\"]", Host.Show(NewPhrase));

            Run(host, "type " + NewPhrase + "/inputPhraseText Hi from Tom", "click " + NewPhrase + "/btnAddAtakaToDialogue", "wait 0.5");
            // The added phrase's item shows Tom as its kid.
            Assert.Contains("textKidName \"Tom\"", Host.Show(Item(1)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void APhraseOfADroppedKidOpensOnTheFirstKidForEditing()
        {
            Host host = ToPhrases("Nick", "John", "Mary");
            AddPhrase(host, 0, "Hello");
            AddPhrase(host, 2, "I am Mary");
            // Kid(2) is clicked again, which drops Mary, and item 1, her phrase, is opened for
            // editing.
            Run(host, "click " + Phrases + "/btnReturn", "wait 1", "click " + Positions + "/btnReturn", "wait 1", "click " + Kid(2) + "/btnSelect",
                "click " + Kids + "/btnGoToSelectCharactersPositions", "click " + Positions + "/btnContinue", "wait 1", "click " + Item(1) + "/hoverButtons/btnEdit");
            string panel = Host.Show(NewPhrase);
            // The speaker falls back to the first remaining kid, Nick, while the text is kept.
            Assert.Contains("kidName [input, locked: \"Nick\"]", panel);
            Assert.Contains("inputPhraseText [input: \"I am Mary\"]", panel);

            // Page 1 picks John, and the phrase is saved with him.
            Run(host, "pick " + NewPhrase + "/scrollSnapKids 1", "click " + NewPhrase + "/btnAddAtakaToDialogue", "wait 0.5");
            Assert.Contains("textKidName \"John\"", Host.Show(Item(1)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ANewBranchSharesOnlyTheMainPhrasesUpToItsStart()
        {
            Host host = ToPhrases("Nick", "John");
            AddPhrase(host, 0, "One");
            AddPhrase(host, 1, "Two");
            Branch(host, 0);
            AddPhrase(host, 1, "In B");
            Run(host, "click " + Tabs + "/tab0/btnTab", "wait 0.5");
            // "Three" goes to the main list after B exists.
            AddPhrase(host, 0, "Three");

            // C starts from item 2, "Three", and shares One, Two and Three but none of B's
            // phrases.
            Branch(host, 2, "btnAddAlternative1");
            string c = Host.Show(Phrases);
            Assert.Contains("dialogueLabel \"Εναλλακτική Γ\"", c);
            Assert.Contains("textPhrase \"Three\"", c);
            Assert.DoesNotContain("In B", c);
        }

        [Fact]
        public void WithEveryTabInUseNoFurtherBranchIsOffered()
        {
            Host host = ToPhrases("Nick", "John");
            AddPhrase(host, 0, "One");
            AddPhrase(host, 1, "Two");
            // Seven branches from item 0 use buttons 0 to 6, one for each new tab, giving eight
            // tabs with the main one.
            for (int i = 0; i < 7; i++)
            {
                Branch(host, 0, "btnAddAlternative" + i);
            }
            AddPhrase(host, 1, "In Θ");
            Assert.Contains("textTab \"Θ\"", Host.Show(Tabs + "/tab7"));
            // With tab7 in use no add button follows it.
            Assert.StartsWith("not on screen", Host.Show(Tabs + "/btnAddAlternative7"));

            Run(host, "click " + Phrases + "/btnReturn", "wait 1", "click " + Positions + "/btnContinue", "wait 1");
            // Leaving the panel and opening it again does not bring the button back.
            Assert.StartsWith("not on screen", Host.Show(Tabs + "/btnAddAlternative7"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheKidsPanelOpenedSoonAfterTheStartHasEachKidOnce()
        {
            // Only half a second passes after the start here, instead of 12, before the steps run;
            // the kids step then gets 3 seconds.
            Host host = Run(Scenes.Start("tool"), "wait 0.5",
                "click " + Menu + "/btnNewScenario",
                "type " + Input + "/inputDialogueTitle Canteen",
                "type " + Input + "/inputDialogueDescription Lunch",
                "click " + Input + "/btnGoToSelectScene", "wait 0.5",
                "click " + Area + "/btnGoToSelectCharacters", "wait 3");
            // One button per character in the list, so opening the panel early adds no kid twice.
            Assert.Equal(host.Scene.Holder.characterList.Count, Host.Find(Kids + "/buttonsContainer").transform.childCount);
        }

        [Fact]
        public void DropdownsDisabledAndEnabledAgainStillShowTheChoice()
        {
            Host host = ToPhrases("Nick", "John");
            foreach (Behaviour dropdown in new Behaviour[] { Object.FindObjectOfType<Tool.DropdownBody>(), Object.FindObjectOfType<Tool.DropdownFace>(), Object.FindObjectOfType<Tool.DropdownLook>() })
            {
                // Each dropdown is switched off and on again before the phrase panel opens.
                dropdown.enabled = false;
                dropdown.enabled = true;
            }
            Run(host, "click " + Phrases + "/btnAddFirstPhrase",
                "click " + NewPhrase + "/body/btnBodyDropdownShow", "click " + NewPhrase + "/body/DropPanel_Body/bodyValuesContainer/DropValue(Clone)#9/btnSelect",
                "click " + NewPhrase + "/face/btnFaceDropdownShow", "click " + NewPhrase + "/face/DropPanel_Face/faceValuesContainer/DropValue(Clone)#1/btnSelect",
                "click " + NewPhrase + "/look/btnLookDropdownShow", "click " + NewPhrase + "/look/DropPanel_Look/lookValuesContainer/DropValue(Clone)#2/btnSelect");
            // Body 9, face 1 and look 2 each still show their selected value, look 2 being Nick's
            // name.
            Assert.Contains("selected \"Γέλιο\"", Host.Show(NewPhrase + "/body"));
            Assert.Contains("selected \"Χαρά\"", Host.Show(NewPhrase + "/face"));
            Assert.Contains("selected \"Nick\"", Host.Show(NewPhrase + "/look"));
            Assert.Empty(Engine.Errors);
        }
    }
}
