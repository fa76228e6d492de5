// The classic authoring flow (scene "classic") through the Player: the first screen; the jobs (a
// new scenario from the area to a saved file, editing a saved one from the menu's list and from a
// file and deleting it, quitting); then the rules they rest on: the refusals before and in the
// phrases panel, the kids' columns, the phrase numbering, node deletion, a save that fails and a
// phrase of a kid not in the scenario.
using System.IO;
using System.Linq;
using Crosstales.FB;
using Player;
using UnityEngine;
using Xunit;
using static Tests.Scenes;
using Kid = AnimatorController.Character;

namespace Tests
{
    /// <summary>
    /// Each test opens the classic scene through Start, which waits out the splash, then drives the
    /// interface with text commands that name objects by their path. It reads results back from
    /// Host.Show's text, from the localized warning and term strings, from the holder and save
    /// managers, and from the saved JSON. The helpers chain: ToPhrases runs ToNames, and AddPhrase
    /// and Cards assume the phrases panel is open. Most tests end by asserting that Engine.Errors
    /// is empty, so any error logged during the flow fails them. The tests that write files each
    /// take their own run folder from Scenes.NewRunFolder.
    /// </summary>
    public class ClassicTests
    {
        /// <summary>
        /// Paths start at a root object and join child names with slashes; (Clone) is the suffix
        /// the engine gives objects instantiated from a template.
        /// </summary>
        private const string Menu = "Canvas/ToolMenuManager/panelMenu";
        private const string SavedList = "Canvas/ToolMenuManager/panelLoadScenarios";
        /// <summary>
        /// Row is the first entry of the saved-scenario list; the tests that use it have saved
        /// exactly one scenario.
        /// </summary>
        private const string Row = SavedList + "/containerScenarioItems/scenarioItem(Clone)";
        private const string Areas = "Canvas/ToolSceneSelection/panel";
        private const string KidsPanel = "Canvas/CharacterSelection/panel";
        private const string Names = "Canvas/ToolDialogueCreation/panel";
        private const string Phrases = "Canvas/ToolDialogueCreation/panelAtakes";
        private const string Form = Phrases + "/panelNewAtaka";
        private const string Columns = Phrases + "/verticalAtakesView";
        private const string Tabs = Phrases + "/scrollTabs/tabsContainer";
        private const string Preview = "Canvas/ToolDialogueCreation/panelPlayback";
        /// <summary>
        /// Refusals, confirmations and save results all use this one warning panel, and its closing
        /// button varies with the message: btnClosePanel, btnCancel or btnDelete.
        /// </summary>
        private const string Popup = "Warning/ToolWarningPanel/panelWarning";

        /// <summary>The classic scene in this run folder (or a new one), after the splash.</summary>
        private static Host Start(string run = null) => Run(Scenes.Start("classic", run), "wait 12");

        /// <summary>
        /// Any shown text that starts with "no" counts as the path being absent or hidden.
        /// </summary>
        private static bool OnScreen(string path) => !Host.Show(path).StartsWith("no");

        /// <summary>
        /// Expected texts are looked up by key through LocalizationManager rather than written out,
        /// so the assertions follow whatever strings it holds.
        /// </summary>
        private static string Warning(string key) => LocalizationManager.Instance.GetWarningText(key);

        private static string Term(string key) => LocalizationManager.Instance.GetTermText(key);

        /// <summary>The popup's message, or null when it is closed.</summary>
        private static string Popped() => OnScreen(Popup) ? Host.Show(Popup + "/textError").Split('"')[1] : null;

        /// <summary>New scenario in the gym, the kids of these buttons picked in order, continue.</summary>
        private static void ToNames(Host host, params int[] kidButtons)
        {
            // kidButton(Clone)#k addresses the button at index k, with #0 the first; the
            // new-scenario test picks 2, 0, 1 and shows that the kids' places follow the click
            // order, not the index.
            Run(host, "click " + Menu + "/btnNewScenario", "click " + Areas + "/btnGym", "click " + Areas + "/btnShowInput");
            foreach (int k in kidButtons)
            {
                host.Execute("click " + KidsPanel + "/kidButtonsContainer/kidButton(Clone)#" + k);
            }
            // Continue is clicked even when too few kids are picked; the kids-and-names test
            // relies on this to get the charactersMinLimit popup after a single pick.
            host.Execute("click " + KidsPanel + "/btnContinue");
        }

        /// <summary>ToNames, then these names, a title and a description, to the phrases panel.</summary>
        private static void ToPhrases(Host host, int[] kidButtons, params string[] names)
        {
            ToNames(host, kidButtons);
            // Name inputs are numbered from 1 in picking order: ToNames(2, 0, 1) puts the texts of
            // inputName1, 2 and 3 on the kids of buttons 2, 0 and 1, as the saved positions in the
            // new-scenario test show.
            for (int i = 0; i < names.Length; i++)
            {
                host.Execute("type " + Names + "/inputName" + (i + 1) + " " + names[i]);
            }
            // The title and the description must both be filled or the create button refuses, so
            // every caller of ToPhrases gets the same two texts.
            Run(host, "type " + Names + "/inputDescriptionTitle The ball", "type " + Names + "/inputDescription In the gym",
                "click " + Names + "/btnCreateAtakes");
        }

        /// <summary>A phrase from the add button of that kid column (1 to 4).</summary>
        private static void AddPhrase(Host host, int column, string text)
        {
            // Phrase numbers follow the order of AddPhrase calls across all columns, as the saved
            // IDs and the story view's 1, 2, 3 show; the form opens from the column, so that
            // column's kid says the phrase.
            Run(host, "click " + Columns + "/kid_" + column + "_column/btnNewAtaka", "type " + Form + "/inputAtakaText " + text,
                "click " + Form + "/btnSaveAtaka");
        }

        /// <summary>The cards' texts of a column, top to bottom.</summary>
        private static string[] Cards(int column)
        {
            // Blank rows (atakaItemNull) carry no atakaText line, so they are skipped; the value
            // is the first quoted text on the line, e.g. atakaText "Yes!" gives Yes!.
            return Host.Show(Columns + "/kid_" + column + "_column").Split('\n')
                .Where(l => l.TrimStart().StartsWith("atakaText")).Select(l => l.Split('"')[1]).ToArray();
        }

        // ------------------------------------------------------------ first screen

        [Fact]
        public void FirstScreenIsTheSplashThenTheMenuWithItsVersion()
        {
            // Scenes.Start is called directly rather than Start, so the test can look at the
            // screen during the splash, which Start's twelve-second wait would skip.
            Host host = Scenes.Start("classic");
            host.Execute("wait 5");
            Assert.True(OnScreen("Canvas/ToolMenuManager/panelSplash"));
            Assert.False(OnScreen(Menu));

            // 5 + 7 = 12 seconds, the same wait Start uses to reach the menu.
            host.Execute("wait 7");
            string screen = Host.Show();

            Assert.False(OnScreen("Canvas/ToolMenuManager/panelSplash"));
            foreach (string button in new[] { "btnNewScenario", "btnEditScenario", "btnLoadJsonFile", "btnMinimizeApp", "btnQuitApp" })
            {
                Assert.Contains(button + " [button]", screen);
            }
            Assert.Contains("textVersion \"v" + Application.version + "\"", screen);
            Assert.Empty(Engine.Errors);
        }

        // ------------------------------------------------------------ jobs

        [Fact]
        public void ANewScenarioGoesFromAreaToASavedFile()
        {
            string run = Scenes.NewRunFolder();
            Host host = Start(run);

            // Mary, Nick, John picked in that order stand at positions 1, 2, 3.
            ToNames(host, 2, 0, 1);
            // txtSceneName shows the localized area name; the gym's saved scene_id is checked
            // below as 3.
            Assert.Contains(Term("GymArea"), Host.Show(Names + "/txtSceneName"));
            Run(host, "type " + Names + "/inputName1 anna maria", "type " + Names + "/inputName2 nick", "type " + Names + "/inputName3 george",
                "type " + Names + "/inputDescriptionTitle The ball", "type " + Names + "/inputDescription In the gym",
                "click " + Names + "/btnCreateAtakes");

            // With three kids, column 3 is the kid at position 1.
            Assert.Contains("kidName \"Anna Maria\"", Host.Show(Columns + "/kid_3_column"));
            // Phrase 1 goes to Anna Maria (column 3), 2 to Nick (column 1), 3 to George (column 2)
            // and 4 to Anna Maria; the main path is node 0 and holds all four.
            AddPhrase(host, 3, "Shall we play?");
            AddPhrase(host, 1, "Yes!");
            AddPhrase(host, 2, "Not me.");
            AddPhrase(host, 3, "Why not?");
            // Back to the names and description and on again: the phrases and the main path stay.
            Run(host, "click " + Phrases + "/btnEditDialogueDescription", "wait 1", "click " + Names + "/btnCreateAtakes");
            Assert.Equal(new[] { "Shall we play?", "Why not?" }, Cards(3));

            // A branch that leaves the main path at phrase 3, with its own phrase 5.
            host.Execute("click " + Phrases + "/btnCreateNewNode");
            // The only card in column 2 is phrase 3, so node 1 keeps phrases 1 and 2 and drops 3
            // onward; that is why the branch tab shows only the new phrase 5 in column 2.
            host.Execute("click " + Columns + "/kid_2_column/kid_2_atakes_container/atakaItem(Clone)/btnSelectForNodeStart");
            AddPhrase(host, 2, "Ok, me too.");
            // The branch gets the second tab, tab(Clone)#1, which matches node ID 1.
            Assert.True(OnScreen(Tabs + "/tab(Clone)#1"));
            Assert.Equal(new[] { "Ok, me too." }, Cards(2));

            // The preview plays the tab that is open, the branch: phrase 5 belongs to column 2's
            // kid, George, saved as BOY_2, hence World/Kid_BOY_2.
            Run(host, "click " + Phrases + "/btnOpenPreview", "click " + Preview + "/btnNextStep", "click " + Preview + "/btnNextStep",
                "click " + Preview + "/btnNextStep");
            Assert.Contains("dialogueText \"Ok, me too.\"", Host.Show("World/Kid_BOY_2"));
            host.Execute("click " + Preview + "/btnClosePreview");

            host.Execute("click " + Phrases + "/btnSaveScenarioDialogue");
            // Saving first opens the file browser's save dialog; the file command answers it with
            // the path.
            Assert.Equal("save", FileBrowser.Instance.PendingDialog);
            host.Execute("file " + Path.Combine(run, "ball.json"));
            Assert.Equal(Warning("OnSuccessSaved"), Popped());
            host.Execute("click " + Popup + "/btnClosePanel");
            // Once the success popup is closed the tool is back at the menu with the phrases panel
            // gone, and a new scenario starts again from the area choice.
            Assert.True(OnScreen(Menu));
            Assert.False(OnScreen(Phrases));
            host.Execute("click " + Menu + "/btnNewScenario");
            Assert.True(OnScreen(Areas));

            // Saved positions run 1 to 3 in picking order, with names capitalized word by word
            // ("anna maria" becomes "Anna Maria"); phrase IDs are strings in the file, and the
            // shared phrases 1 and 2 are listed on both nodes. The save also enters the scenario
            // in the edit list, so its ID is the only one found.
            Scenario saved = JsonUtility.FromJson<Scenario>(File.ReadAllText(Path.Combine(run, "ball.json")));
            Assert.Equal("3", saved.scene.scene_id);
            Assert.Equal("The ball", saved.dialogue.dialogue_title);
            Assert.Equal(new[] { "Anna Maria", "Nick", "George" }, saved.dialogue.characters_positions.OrderBy(p => p.scene_position).Select(p => p.character_name));
            Assert.Equal(new[] { (int)Kid.GIRL_1, (int)Kid.BOY_1, (int)Kid.BOY_2 }, saved.dialogue.characters_positions.OrderBy(p => p.scene_position).Select(p => p.character_id));
            Assert.Equal(new[] { 0, 1 }, saved.dialogue.nodes.Select(n => n.ID));
            Assert.Equal(new[] { "1", "2", "3", "4" }, saved.atakes.Where(a => a.dialogue_node_ids.Contains(0)).Select(a => a.ataka_id));
            Assert.Equal(new[] { "1", "2", "5" }, saved.atakes.Where(a => a.dialogue_node_ids.Contains(1)).Select(a => a.ataka_id));
            Assert.Equal(new[] { saved.scenarioID }, SaveLoadManager.Instance.LoadSavedScenarios());

            // Reopened from the menu's load button: both tabs and their phrases.
            Run(host, "click " + Areas + "/btnReturn", "click " + Menu + "/btnLoadJsonFile", "file " + Path.Combine(run, "ball.json"));
            Assert.Equal(new[] { "Shall we play?", "Why not?" }, Cards(3));
            host.Execute("click " + Tabs + "/tab(Clone)#1/btnTab");
            Assert.Equal(new[] { "Ok, me too." }, Cards(2));
            Assert.Empty(Engine.Errors);
        }

        /// <summary>
        /// Saved earlier: kitchen; Helen (GIRL_2) at 1, Nick (BOY_1) at 2; phrase 1 on both nodes,
        /// 2 on the main path, 3 on the branch.
        /// </summary>
        private static Scenario SavedKitchen(string file)
        {
            // The nested { 0, 1 } initializers call Add on the lists the new objects already hold,
            // and the lists are not replaced.
            var s = new Scenario { scenarioID = "scenario_4_1", scene = new jScene { scene_id = "4", scene_name = "Kitchen" } };
            s.dialogue = new jDialogue { dialogue_id = "4_1", first_ataka_id = "1", dialogue_title = "Lunch", dialogue_description = "At the table", scene_id = "4" };
            s.dialogue.characters_positions.Add(new jCharacterPosition { character_id = (int)Kid.GIRL_2, character_name = "Helen", scene_position = 1 });
            s.dialogue.characters_positions.Add(new jCharacterPosition { character_id = (int)Kid.BOY_1, character_name = "Nick", scene_position = 2 });
            s.dialogue.nodes.Add(new jDialogueNode { ID = 0, Type = EnumsHolder.DialogueNodeType.MAIN });
            s.dialogue.nodes.Add(new jDialogueNode { ID = 1, Type = EnumsHolder.DialogueNodeType.ALTERNATIVE });
            s.atakes.Add(new jAtaka { ID = 1, CharacterID = (int)Kid.GIRL_2, ataka_text = "Hungry?", dialogue_node_ids = { 0, 1 } });
            s.atakes.Add(new jAtaka { ID = 2, CharacterID = (int)Kid.BOY_1, ataka_text = "Very.", dialogue_node_ids = { 0 } });
            s.atakes.Add(new jAtaka { ID = 3, CharacterID = (int)Kid.BOY_1, ataka_text = "Not really.", dialogue_node_ids = { 1 } });
            // The callback fails the test with the manager's error text if saving did not succeed;
            // the scenario then appears in the edit list as well as in the file.
            SaveLoadManager.Instance.SaveScenario(s, file, (ok, error) => Assert.True(ok, error));
            return s;
        }

        [Fact]
        public void ASavedScenarioOpensForEditingFromTheListAndFromAFileAndIsDeleted()
        {
            string run = Scenes.NewRunFolder();
            Host host = Start(run);
            string file = Path.Combine(run, "kitchen.json");
            SavedKitchen(file);

            host.Execute("click " + Menu + "/btnEditScenario");
            // A row shows the scenario ID and the localized area name on two lines, and names the
            // area's scene as (scene_4), from scene_id 4.
            Assert.Contains("textDesc \"scenario_4_1\\n" + Term("KitchenArea") + "\"", Host.Show(Row));
            Assert.Contains("(scene_4)", Host.Show(Row));
            // Choosing a row asks through a popup first; closing that popup opens the scenario in
            // the phrases panel.
            host.Execute("click " + Row + "/btnSelect");
            Assert.Equal(string.Format(Warning("EditScenario"), "scenario_4_1"), Popped());
            host.Execute("click " + Popup + "/btnClosePanel");

            Assert.False(OnScreen(Menu));
            // With two kids, column 1 is position 1 and column 2 is position 2, unlike the
            // three-kid order in the new-scenario test.
            Assert.Contains("kidName \"Helen\"", Host.Show(Columns + "/kid_1_column"));
            Assert.Contains("kidName \"Nick\"", Host.Show(Columns + "/kid_2_column"));
            Assert.Equal(new[] { "Hungry?" }, Cards(1));
            Assert.Equal(new[] { "Very." }, Cards(2));
            // Tab 1 is node 1; there Nick's column holds the branch's own phrase 3 in place of the
            // main path's phrase 2.
            host.Execute("click " + Tabs + "/tab(Clone)#1/btnTab");
            Assert.Equal(new[] { "Not really." }, Cards(2));

            // Back to the menu, then the same scenario from its file.
            Run(host, "click " + Phrases + "/btnReturnFromAtakesToMenu", "click " + Popup + "/btnClosePanel",
                "click " + Menu + "/btnLoadJsonFile", "file " + file);
            Assert.Equal(new[] { "Hungry?" }, Cards(1));
            Assert.Equal(new[] { "Very." }, Cards(2));
            // Back to the description and on again: the dialogue keeps its ID.
            Run(host, "click " + Phrases + "/btnEditDialogueDescription", "wait 1", "click " + Names + "/btnCreateAtakes",
                "click " + Phrases + "/btnSaveScenarioDialogue", "cancel");
            // Because the dialog is cancelled, the file stays as it was, and the check reads the
            // holder's current dialogue instead of the file.
            Assert.Equal("4_1", ToolScenarioCreationHolder.Instance.GetDialogue().dialogue_id);

            // Returning to the menu asks through a popup each time; btnClosePanel goes on, and the
            // delete button of the row then asks again before removing anything.
            Run(host, "click " + Phrases + "/btnReturnFromAtakesToMenu", "click " + Popup + "/btnClosePanel",
                "click " + Menu + "/btnEditScenario", "click " + Row + "/btnDelete");
            Assert.Equal(string.Format(Warning("DeleteScenario"), "scenario_4_1"), Popped());
            host.Execute("click " + Popup + "/btnDelete");
            Assert.False(OnScreen(Row));
            Assert.Empty(SaveLoadManager.Instance.LoadSavedScenarios());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void QuitAsksThenPlaysTheSplashAndEndsAfterSevenSeconds()
        {
            // Cancel keeps the app running: eight seconds later, which is past the seven-second
            // quit delay, no quit has been requested and the menu is shown.
            Host host = Start();
            Run(host, "click " + Menu + "/btnMinimizeApp", "click " + Menu + "/btnQuitApp");
            Assert.Equal(Warning("AboutToQuit"), Popped());
            host.Execute("click " + Popup + "/btnCancel");
            host.Execute("wait 8");
            Assert.False(Engine.QuitRequested);
            Assert.True(OnScreen(Menu));

            // Confirmed with btnClosePanel: at 6.5 seconds the splash is playing and no quit has
            // been requested; by 7.5 seconds one has, so the quit falls between the two.
            Run(host, "click " + Menu + "/btnQuitApp", "click " + Popup + "/btnClosePanel", "wait 6.5");
            Assert.True(OnScreen("Canvas/ToolMenuManager/panelSplash"));
            Assert.False(Engine.QuitRequested);
            host.Execute("wait 1");
            Assert.True(Engine.QuitRequested);
        }

        // ------------------------------------------------------------ rules

        [Fact]
        public void KidsAndNamesAreCheckedBeforeThePhrases()
        {
            Host host = Start();
            // A single kid is refused with charactersMinLimit, so at least two must be picked;
            // clicking button 1 next gives two.
            ToNames(host, 0);
            Assert.Equal(Warning("charactersMinLimit"), Popped());
            Run(host, "click " + Popup + "/btnClosePanel", "click " + KidsPanel + "/kidButtonsContainer/kidButton(Clone)#1",
                "click " + KidsPanel + "/btnContinue");

            // Each step fixes the previous refusal and leaves the next gap, so the warnings also
            // show the order of the checks: equal names, then an empty name, then the description,
            // then the title. A type command with no text empties the field.
            host.Execute("type " + Names + "/inputName1 anna");
            (string command, string warning)[] steps =
            {
                ("type " + Names + "/inputName2 anna", "KidsHasCommonName"),
                ("type " + Names + "/inputName2", "KidsHasNoName"),
                ("type " + Names + "/inputName2 nick", "EmptyDialogueDescText"),
                ("type " + Names + "/inputDescription In the gym", "EmptyDialogueTitleText"),
            };
            foreach ((string command, string warning) in steps)
            {
                Run(host, command, "click " + Names + "/btnCreateAtakes");
                Assert.Equal(Warning(warning), Popped());
                // btnCancel closes these popups and the names panel stays open; the phrases panel
                // is never reached.
                host.Execute("click " + Popup + "/btnCancel");
                Assert.False(OnScreen(Phrases));
            }

            Run(host, "type " + Names + "/inputDescriptionTitle The ball", "click " + Names + "/btnCreateAtakes");
            Assert.Null(Popped());
            // The names were typed in lowercase and come out capitalized, Anna and Nick, in the
            // columns of positions 1 and 2.
            Assert.Contains("kidName \"Anna\"", Host.Show(Columns + "/kid_1_column"));
            Assert.Contains("kidName \"Nick\"", Host.Show(Columns + "/kid_2_column"));
        }

        [Fact]
        public void ThePhrasesPanelRefusesWhatCannotBeDone()
        {
            Host host = Start();
            // Two kids and no phrases yet, so the main node is empty when the refusals run.
            ToPhrases(host, new[] { 0, 1 }, "anna", "nick");

            (string command, string warning)[] refusals =
            {
                ("click " + Phrases + "/btnOpenPreview", Warning("PreviewMainDialogueUnavailable")),
                ("click " + Phrases + "/btnCreateNewNode", Warning("new_node_few_phrases")),
                ("click " + Phrases + "/btnDeleteCurrentNode", Warning("DeleteBasicNodeWarning")),
                ("click " + Columns + "/kid_1_column/btnNewAtaka", null),
                ("click " + Form + "/btnSaveAtaka", string.Format(Warning("EmptyAtakaText"), 1)),
                ("click " + Columns + "/kid_2_column/btnNewAtaka", Warning("EditingNewAtaka")),
            };
            // The refusals depend on their order. The fourth opens the empty phrase form with no
            // popup (null), the fifth saves it empty and is refused with phrase number 1, and the
            // sixth tries a second form while the first is still open. A popup is closed with
            // btnCancel when it has one, and with btnClosePanel otherwise.
            foreach ((string command, string warning) in refusals)
            {
                host.Execute(command);
                Assert.Equal(warning, Popped());
                if (warning != null) host.Execute("click " + Popup + "/" + (OnScreen(Popup + "/btnCancel") ? "btnCancel" : "btnClosePanel"));
            }
            // None of the refused steps stored a phrase.
            Assert.Empty(Cards(1));

            // A branch from phrase 1 shares no phrase with the main path: nothing to preview.
            Run(host, "click " + Form + "/btnCloseAtaka");
            // Hi is phrase 1 in column 1 and Hello is phrase 2 in column 2; the branch starts at
            // column 1's only card, and the 1 in PreviewUnavailable is the branch's node ID.
            AddPhrase(host, 1, "Hi");
            AddPhrase(host, 2, "Hello");
            Run(host, "click " + Phrases + "/btnCreateNewNode",
                "click " + Columns + "/kid_1_column/kid_1_atakes_container/atakaItem(Clone)/btnSelectForNodeStart",
                "click " + Phrases + "/btnOpenPreview");
            Assert.Equal(string.Format(Warning("PreviewUnavailable"), 1), Popped());
            Assert.False(OnScreen(Preview));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EachKidsPhrasesGoToTheColumnWithItsName()
        {
            // kids can be set from 2 to 4; the names and the buttons 0 to kids - 1 are taken from
            // the front of the lists.
            const int kids = 2;
            Host host = Start();
            string[] names = { "Anna", "Bob", "Chris", "Dora" };
            ToPhrases(host, Enumerable.Range(0, kids).ToArray(), names.Take(kids).ToArray());

            for (int column = 1; column <= 4; column++)
            {
                // Only the first kids columns exist on screen; each of them gets one phrase,
                // numbered 1 to kids in column order.
                Assert.Equal(column <= kids, OnScreen(Columns + "/kid_" + column + "_column"));
                if (column <= kids) AddPhrase(host, column, "phrase of column " + column);
            }
            for (int column = 1; column <= kids; column++)
            {
                string shown = Host.Show(Columns + "/kid_" + column + "_column");
                string kidName = shown.Split('\n').First(l => l.Contains("kidName")).Split('"')[1];
                Assert.Equal(new[] { "phrase of column " + column }, Cards(column));
                // A card's title is its phrase number, a space and the column's kid name, e.g. 2
                // Bob.
                Assert.Matches("titleText \"\\d+ " + kidName + "\"", shown);
                // There is one row per phrase across all columns: a column shows a card for its
                // own phrase and an atakaItemNull blank for each other kid's phrase, which makes
                // kids - 1 blanks.
                Assert.Equal(kids - 1, shown.Split('\n').Count(l => l.Contains("atakaItemNull")));
            }
            // Which kid gets which column depends on the number of kids, so only the set of names
            // is compared, with both sides sorted.
            Assert.Equal(names.Take(kids).OrderBy(n => n), Enumerable.Range(1, kids)
                .Select(c => Host.Show(Columns + "/kid_" + c + "_column/kidName").Split('"')[1]).OrderBy(n => n));
        }

        [Fact]
        public void TheStoryViewListsEveryPhraseInOrderAndAddsForTheChosenKid()
        {
            Host host = Start();
            // With three kids, column 1 is Bob and column 3 is Anna, matching the three-kid order
            // of the new-scenario test.
            ToPhrases(host, new[] { 0, 1, 2 }, "anna", "bob", "chris");
            AddPhrase(host, 1, "Bob says");
            AddPhrase(host, 3, "Anna says");

            // The toggle replaces the kid columns with one common_column; there a phrase is added
            // by picking the kid from a dropdown, and index 2 is Chris.
            host.Execute("click " + Phrases + "/btnToggleAttakesView");
            Assert.False(OnScreen(Columns + "/kid_1_column"));
            Run(host, "click " + Phrases + "/btnAddAtaka", "pick " + Form + "/dropdownCharactersContainer/dropdownCharacters 2",
                "type " + Form + "/inputAtakaText Chris says", "click " + Form + "/btnSaveAtaka");
            string story = Host.Show(Columns + "/common_column");
            // The story view lists the titles in phrase order, 1 to 3, whichever kid said each
            // phrase.
            Assert.Equal(new[] { "1 Bob", "2 Anna", "3 Chris" }, story.Split('\n')
                .Where(l => l.Contains("titleText")).Select(l => l.Split('"')[1]));

            host.Execute("click " + Phrases + "/btnToggleAttakesView");
            // Back in the column view, Chris's phrase from the dropdown lands in column 2, which
            // is his column.
            Assert.False(OnScreen(Columns + "/common_column"));
            Assert.Equal(new[] { "Bob says" }, Cards(1));
            Assert.Equal(new[] { "Chris says" }, Cards(2));
            Assert.Equal(new[] { "Anna says" }, Cards(3));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ADeletedPhraseGivesItsNumberToTheNextOne()
        {
            Host host = Start();
            ToPhrases(host, new[] { 0, 1 }, "anna", "nick");
            // Phrases 1 and 3 are in column 1 and phrase 2 is in column 2, so column 1 holds one
            // blank row for phrase 2.
            AddPhrase(host, 1, "one");
            AddPhrase(host, 2, "two");
            AddPhrase(host, 1, "three");

            // The only card in column 2 is phrase 2; btnEdit opens it in the form, and the
            // DeleteAtaka popup then names number 2.
            Run(host, "click " + Columns + "/kid_2_column/kid_2_atakes_container/atakaItem(Clone)/btnEdit", "wait 1",
                "click " + Form + "/btnDeleteAtaka");
            Assert.Equal(string.Format(Warning("DeleteAtaka"), "2"), Popped());
            host.Execute("click " + Popup + "/btnDelete");
            Assert.Empty(Cards(2));
            // The phrase's blank rows go with it.
            Assert.DoesNotContain("atakaItemNull", Host.Show(Columns + "/kid_1_column"));

            host.Execute("click " + Columns + "/kid_2_column/btnNewAtaka");
            // The new phrase's form is titled with the localized Phrase term formatted with 2, the
            // number the deleted phrase had.
            Assert.Contains("\"" + string.Format(Term("Phrase"), 2) + "\"", Host.Show(Form + "/textAtakaID"));
        }

        [Fact]
        public void DeletingABranchDropsItsOwnPhrasesAndReturnsToTheMainPath()
        {
            Host host = Start();
            ToPhrases(host, new[] { 0, 1 }, "anna", "nick");
            // In column 1, one is phrase 1 and three is phrase 3; two is phrase 2 in column 2. #1
            // is column 1's second card, three, so the branch keeps phrases 1 and 2 and adds
            // branch as its own.
            AddPhrase(host, 1, "one");
            AddPhrase(host, 2, "two");
            AddPhrase(host, 1, "three");
            Run(host, "click " + Phrases + "/btnCreateNewNode",
                "click " + Columns + "/kid_1_column/kid_1_atakes_container/atakaItem(Clone)#1/btnSelectForNodeStart");
            AddPhrase(host, 1, "branch");
            Assert.Equal(new[] { "one", "branch" }, Cards(1));

            // The delete popup names the node's ID, 1; after btnDelete the branch tab, its phrase
            // and its blank rows are gone, and the main path shows again.
            host.Execute("click " + Phrases + "/btnDeleteCurrentNode");
            Assert.Equal(string.Format(Warning("DeleteNodeWarning"), 1), Popped());
            host.Execute("click " + Popup + "/btnDelete");

            Assert.False(OnScreen(Tabs + "/tab(Clone)#1"));
            Assert.Equal(new[] { "one", "three" }, Cards(1));
            Assert.Equal(new[] { "two" }, Cards(2));
            Assert.DoesNotContain("atakaItemNull", Host.Show(Columns));
            // What is saved: the main path only.
            host.Execute("click " + Phrases + "/btnSaveScenarioDialogue");
            // The save dialog is left unanswered, so these checks read the holder's lists and no
            // file.
            Assert.Equal(new[] { "1", "2", "3" }, ToolScenarioCreationHolder.Instance.GetAtakes().Select(a => a.ataka_id));
            Assert.All(ToolScenarioCreationHolder.Instance.GetAtakes(), a => Assert.Equal(new[] { 0 }, a.dialogue_node_ids));
            Assert.Equal(new[] { 0 }, ToolScenarioCreationHolder.Instance.GetNodes().Select(n => n.ID));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AFailedSaveShowsTheErrorAndAsksAgain()
        {
            string run = Scenes.NewRunFolder();
            Directory.CreateDirectory(run);
            // A file on a full disk: the dialog accepts it, writing the scenario fails.
            File.CreateSymbolicLink(Path.Combine(run, "full.json"), "/dev/full");
            Host host = Start(run);
            ToPhrases(host, new[] { 0, 1 }, "anna", "nick");
            AddPhrase(host, 1, "one");

            Run(host, "click " + Phrases + "/btnSaveScenarioDialogue", "file " + Path.Combine(run, "full.json"));
            // An error popup with any text other than the success message is shown, and the file
            // browser is closed.
            Assert.NotEqual(Warning("OnSuccessSaved"), Popped());
            Assert.NotNull(Popped());
            Assert.False(FileBrowser.Instance.IsDialogOpen);

            // Once the error popup is closed and a second has passed, the save dialog is pending
            // again; a writable path then saves normally.
            Run(host, "click " + Popup + "/btnClosePanel", "wait 1");
            Assert.Equal("save", FileBrowser.Instance.PendingDialog);
            host.Execute("file " + Path.Combine(run, "ok.json"));
            Assert.Equal(Warning("OnSuccessSaved"), Popped());
            Assert.Equal("one", JsonUtility.FromJson<Scenario>(File.ReadAllText(Path.Combine(run, "ok.json"))).atakes.Single().ataka_text);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void APhraseOfAKidOrLookNotInTheScenarioLeavesTheOthersShown()
        {
            string run = Scenes.NewRunFolder();
            Host host = Start(run);
            string file = Path.Combine(run, "kitchen.json");
            // SavedKitchen returns its object, so the test changes it and saves it again over the
            // same file.
            Scenario s = SavedKitchen(file);
            // Phrase 1 said by a kid who is not in the scenario; phrase 2 looking at a third kid.
            s.atakes[0].CharacterID = (int)Kid.BOY_2;
            s.atakes[1].lookAtTargetId = 4;
            SaveLoadManager.Instance.SaveScenario(s, file, (ok, error) => Assert.True(ok, error));

            Run(host, "click " + Menu + "/btnLoadJsonFile", "file " + file);
            // Loading shows no popup. Column 1, Helen's, stays empty because its phrase now
            // belongs to a kid who is not in the scenario, while Nick's phrase with the changed
            // look target still shows.
            Assert.Null(Popped());
            Assert.Empty(Cards(1));
            Assert.Equal(new[] { "Very." }, Cards(2));
            Assert.Empty(Engine.Errors);
        }
    }
}
