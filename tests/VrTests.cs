// The VR player (scene "vr") through the Player: the first screen, the list of scenario files,
// playing a scenario with its restart and its alternatives on replay, quit, load from a file, the
// FPS counter with the head-following HUD, and the video knob.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crosstales.FB;
using Player;
using UnityEngine;
using UnityEngine.Video;
using Xunit;
using Kid = AnimatorController.Character;

namespace Tests
{
    public class VrTests
    {
        /// <summary>
        /// Object paths are slash-separated from the scene root and are used the same way by
        /// Host.Show, Host.Find and the click command.
        /// </summary>
        private const string List = "Start/canvasStart/panelLoadScenario";
        /// <summary>
        /// Unity names an instantiated copy with a (Clone) suffix, so this path only resolves once
        /// the list has built at least one item from its template.
        /// </summary>
        private const string Card = List + "/scenarioItemsParent/scenarioItem(Clone)/btnSelectScenario";
        private const string Canvas = "ScenarioManager/CanvasDialogue";
        /// <summary>
        /// The restart button is the sign that a pass through the scenario has ended; Watch uses it
        /// as the point to stop at.
        /// </summary>
        private const string Restart = Canvas + "/restartScreen/restartButton";
        /// <summary>
        /// The grid holds one btnAlternative(Clone) per choice, and the tests pick a choice by
        /// appending #index to the button name.
        /// </summary>
        private const string Alternatives = Canvas + "/alternativeAnswersScreen/gridAlternativesParent";

        /// <summary>The scene with these files in [### Scenarios ###], after the splash (unless wait is 0).</summary>
        private static Host Start(float wait, params (string file, string json)[] files)
        {
            // The scenario files are written before Scenes.Start, so they are already in the
            // folder when the scene loads and reads it.
            string run = Scenes.NewRunFolder();
            string folder = Path.Combine(run, "[### Scenarios ###]");
            Directory.CreateDirectory(folder);
            foreach ((string file, string json) in files)
            {
                File.WriteAllText(Path.Combine(folder, file), json);
            }
            Host host = Scenes.Start("vr", run);
            // A wait of 0 or less returns right after the scene starts. The splash test passes 1
            // to see the splash, and most tests pass 12 to be past it.
            if (wait > 0) host.Execute("wait " + wait);
            return host;
        }

        private static jAtaka Phrase(int id, Kid kid, string text, EnumsHolder.AnimationBody body, params int[] nodes)
        {
            // isAlternative is true exactly when node 0, the main node, is missing from the list.
            // For example, Phrase(2, ..., 0, 1, 2) is not an alternative, but Phrase(6, ..., 1)
            // is. The kid and the body animation are stored as their int values.
            return new jAtaka { ID = id, CharacterID = (int)kid, ataka_text = text, body_animation = (int)body, isAlternative = !nodes.Contains(0), dialogue_node_ids = nodes.ToList() };
        }

        /// <summary>
        /// Nick (BOY_1) at position 1, Mary (GIRL_1) at 2, Tom (BOY_2) at 3. Main path 1, 2, 3 -> 5
        /// (3's next_ataka_id skips 4). Node 1 shares phrases 1 and 2 with the main path and node 2
        /// shares phrase 2, so both leave it at phrase 2. Stored out of ID order.
        /// </summary>
        private static (string, string) Branching()
        {
            // scene_id "3" matches the dialogue's scene_id, and the load test expects the start
            // panel to show image scene_3 for it.
            var s = new Scenario { scenarioID = "branching", scene = new jScene { scene_id = "3", scene_name = "Gym" } };
            s.dialogue = new jDialogue { dialogue_id = "1", dialogue_title = "Ball game", dialogue_description = "Two kids ask to join a game.", scene_id = "3" };
            // Positions are added in the order 2, 1, 3, so the placement check in the card test
            // depends on scene_position and not on list order.
            s.dialogue.characters_positions.Add(new jCharacterPosition { character_id = (int)Kid.GIRL_1, character_name = "Mary", scene_position = 2 });
            s.dialogue.characters_positions.Add(new jCharacterPosition { character_id = (int)Kid.BOY_1, character_name = "Nick", scene_position = 1 });
            s.dialogue.characters_positions.Add(new jCharacterPosition { character_id = (int)Kid.BOY_2, character_name = "Tom", scene_position = 3 });
            // Node 0 is the MAIN node, and nodes 1 and 2 are ALTERNATIVE nodes.
            foreach (int node in new[] { 0, 1, 2 })
            {
                s.dialogue.nodes.Add(new jDialogueNode { ID = node, Type = node == 0 ? EnumsHolder.DialogueNodeType.MAIN : EnumsHolder.DialogueNodeType.ALTERNATIVE });
            }
            jAtaka skip = Phrase(3, Kid.BOY_1, "No thanks", EnumsHolder.AnimationBody.IDLE_SAD, 0);
            // Jumping from 3 to 5 means phrase 4, "Never said", is on the main node but never
            // played. The card test's expected lines check that it is skipped.
            skip.next_ataka_id = "5";
            // Phrase 2 is in every node, so it is where all paths meet. On replay, the choices
            // after it are phrase 3 (main), phrase 6 (node 1) and phrase 8 (node 2).
            s.atakes.Add(Phrase(2, Kid.GIRL_1, "Do you want to play?", EnumsHolder.AnimationBody.IDLE_HAPPY, 0, 1, 2));
            s.atakes.Add(Phrase(1, Kid.BOY_1, "Hi Mary", EnumsHolder.AnimationBody.WAVE, 0, 1));
            s.atakes.Add(skip);
            s.atakes.Add(Phrase(6, Kid.BOY_1, "Yes let us play", EnumsHolder.AnimationBody.CLAP, 1));
            s.atakes.Add(Phrase(5, Kid.BOY_2, "Bye", EnumsHolder.AnimationBody.WAVE, 0));
            s.atakes.Add(Phrase(4, Kid.BOY_2, "Never said", EnumsHolder.AnimationBody.IDLE_1, 0));
            s.atakes.Add(Phrase(7, Kid.GIRL_1, "Great", EnumsHolder.AnimationBody.LAUGH, 1));
            s.atakes.Add(Phrase(8, Kid.BOY_2, "Can I play too?", EnumsHolder.AnimationBody.IDLE_2, 2));
            // The phrases are stored in the order 2, 1, 3, 6, 5, 4, 7, 8, so the player has to
            // follow IDs and next_ataka_id rather than list position.
            return ("branching.json", JsonUtility.ToJson(s));
        }

        /// <summary>
        /// A Show result that begins with "no" counts as not on screen; any other text counts as
        /// shown.
        /// </summary>
        private static bool OnScreen(string path) => !Player.Host.Show(path).StartsWith("no");

        /// <summary>
        /// Waits in steps of 0.1 s until the object at "until" is on screen (at most 60 s); gives
        /// each new bubble as "KID: text", in the order they appeared.
        /// </summary>
        private static List<string> Watch(Host host, string until)
        {
            var said = new List<string>();
            // 600 steps of 0.1 s give the 60 s limit. The loop ends as soon as until is on screen
            // at the check before a step.
            for (int i = 0; i < 600 && !OnScreen(until); i++)
            {
                host.Execute("wait 0.1");
                // Every Character value is polled on each step. A kid who is not in the scenario
                // gives a Show result that does not start with dialogueText, so it adds nothing.
                foreach (Kid kid in System.Enum.GetValues(typeof(Kid)))
                {
                    string text = Player.Host.Show("World/Kid_" + kid + "/dialogueBox/dialogueText");
                    // Split('"')[1] takes the text between the first two quotes. For example,
                    // dialogueText "Hi Mary" on BOY_1 becomes "BOY_1: Hi Mary".
                    string line = text.StartsWith("dialogueText \"") ? kid + ": " + text.Split('"')[1] : null;
                    // A line equal to the last one recorded is skipped, so a bubble that stays up
                    // across many steps counts once. The same line said twice in a row would also
                    // count once.
                    if (line != null && said.LastOrDefault() != line) said.Add(line);
                }
            }
            // Checking again after the loop turns a 60 s timeout into a failure with a message,
            // instead of returning a partial list.
            Assert.True(OnScreen(until), until + " never showed");
            return said;
        }

        [Fact]
        public void FirstScreenWarnsWhenTheScenariosFolderIsEmpty()
        {
            // No files are written, so the list has nothing to show and only the warning text
            // appears.
            Start(12);

            string screen = Player.Host.Show();
            Assert.Contains("canvasStart", screen);
            Assert.Contains("No scenarios found in the [### Scenarios ###] folder.", screen);
            Assert.DoesNotContain("scenarioItem(Clone)", screen);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SplashThenACardForEachFileWithAScenarioId()
        {
            // The three files are a template with a scenario ID, one with an empty ID and one with
            // cut-off JSON. Only the template should give a card.
            Host host = Start(1, ("template_en.json", File.ReadAllText(Path.Combine(Data.Folder, "Templates", "template_en.json"))),
                ("no_id.json", "{\"scenarioID\":\"\",\"scene\":{\"scene_id\":\"1\"}}"), ("broken.json", "{\"scenarioID\":"));
            Assert.True(OnScreen("Splash/splashScreen/logo"));
            Assert.False(OnScreen("Start/canvasStart"));

            // Together with the first wait of 1, this reaches the same 12 s that the other tests
            // wait to get past the splash.
            host.Execute("wait 11");

            string list = Player.Host.Show(List + "/scenarioItemsParent");
            // One card, together with the empty error log checked below, shows that both bad files
            // are dropped without any error being logged.
            Assert.Single(Find(list, "scenarioItem(Clone)"));
            Assert.Contains("txtDesc \"Nick politely asks to sit next to Mary.\"", list);
            Assert.Contains("sceneImage (scene_1)", list);
            Assert.False(OnScreen(List + "/warningMissingScenarios"));
            Assert.Contains("logo [alpha 0]", Player.Host.Show("Splash"));
            Assert.True(OnScreen("Rig/UIPointer"));
            Assert.Empty(Engine.Errors);
        }

        /// <summary>
        /// Lines are trimmed before matching, so indented child lines in Show's tree output are
        /// found as well.
        /// </summary>
        private static IEnumerable<string> Find(string screen, string name) => screen.Split('\n').Where(l => l.Trim().StartsWith(name));

        [Fact]
        public void ACardPlaysTheMainPathByItsKidsThenShowsTheRestartScreen()
        {
            Host host = Start(12, Branching());
            host.Execute("click " + Card);

            Assert.False(OnScreen("Start/canvasStart"));
            for (int i = 0; i < 3; i++)
            {
                Kid kid = new[] { Kid.BOY_1, Kid.GIRL_1, Kid.BOY_2 }[i];
                // Kid i stands on spot i + 1: BOY_1 on spot_1, GIRL_1 on spot_2 and BOY_2 on
                // spot_3, which follows each kid's scene_position.
                Assert.Equal(Player.Host.Find("SceneController/spot_" + (i + 1)).transform.position, Player.Host.Find("World/Kid_" + kid).transform.position);
            }
            // GIRL_2 has no position in the dialogue, so it is not placed in World.
            Assert.False(OnScreen("World/Kid_GIRL_2"));

            host.Execute("wait 3.1");
            // By 3.1 s after the click, the first phrase is playing on BOY_1 with its WAVE body
            // animation.
            Assert.Contains("Kid_BOY_1 [animator: WAVE, talking]", Player.Host.Show("World"));

            List<string> said = Watch(host, Restart);
            // The first pass plays main path 1, 2, 3, 5 with no choice, and phrase 4 is skipped.
            Assert.Equal(new[] { "BOY_1: Hi Mary", "GIRL_1: Do you want to play?", "BOY_1: No thanks", "BOY_2: Bye" }, said);
            Assert.False(OnScreen(Canvas + "/alternativeAnswersScreen"));
            Assert.DoesNotContain("dialogueBox", Player.Host.Show("World"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ReplayOffersTheAlternativesAtTheBranchPointAndPlaysTheChosenOne()
        {
            Host host = Start(12, Branching());
            host.Execute("click " + Card);
            Watch(host, Restart);

            host.Execute("click " + Restart);
            Assert.False(OnScreen(Canvas + "/restartScreen"));
            // On replay, playing stops after phrase 2, the shared phrase, and the alternatives
            // appear while GIRL_1's bubble shows the thinking image.
            List<string> said = Watch(host, Alternatives);

            Assert.Equal(new[] { "BOY_1: Hi Mary", "GIRL_1: Do you want to play?" }, said);
            Assert.True(OnScreen("World/Kid_GIRL_1/dialogueBox/thinkingImage"));
            string buttons = Player.Host.Show(Alternatives);
            Assert.Equal(new[] { "txt \"No thanks\"", "txt \"Yes let us play\"", "txt \"Can I play too?\"" }, Find(buttons, "txt").Select(l => l.Trim()));

            // Button #1 is "Yes let us play" from node 1. Its path plays phrase 6 and then 7, and
            // then the restart screen appears.
            host.Execute("click " + Alternatives + "/btnAlternative(Clone)#1");
            Assert.False(OnScreen(Canvas + "/alternativeAnswersScreen"));
            said = Watch(host, Restart);
            Assert.Equal(new[] { "BOY_1: Yes let us play", "GIRL_1: Great" }, said);

            // The main path's next line is a choice too, and the main path plays on from it.
            host.Execute("click " + Restart);
            Watch(host, Alternatives);
            host.Execute("click " + Alternatives + "/btnAlternative(Clone)#0");
            // Button #0 is "No thanks" on the main node, and the jump from 3 to 5 still applies
            // after it.
            Assert.Equal(new[] { "BOY_1: No thanks", "BOY_2: Bye" }, Watch(host, Restart));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void QuitAsksFirstThenReturnsToTheListAndStopsTheScenario()
        {
            Host host = Start(12, Branching());
            host.Execute("click " + Card);
            // Waiting 3.1 s leaves the first bubble on screen, so cancelling can be checked
            // against a scenario that is still running.
            host.Execute("wait 3.1");

            host.Execute("click Rig/UIPointer/btnQuit");
            Assert.True(OnScreen(Canvas + "/QuitPanel"));
            host.Execute("click " + Canvas + "/QuitPanel/btnCancel");
            Assert.False(OnScreen(Canvas + "/QuitPanel"));
            Assert.True(OnScreen("World/Kid_BOY_1/dialogueBox"));

            host.Execute("click Rig/UIPointer/btnQuit");
            host.Execute("click " + Canvas + "/QuitPanel/btnConfirm");

            Assert.False(OnScreen(Canvas + "/QuitPanel"));
            Assert.True(OnScreen(Card));
            Assert.DoesNotContain("Kid_", Player.Host.Show("World"));
            // Twenty more seconds is longer than the four-line first pass took. Since no kid
            // returns and no restart screen appears, the scenario was ended rather than left
            // running hidden.
            host.Execute("wait 20");
            Assert.DoesNotContain("Kid_", Player.Host.Show("World"));
            Assert.False(OnScreen(Canvas + "/restartScreen"));

            // The same card plays again from its first line.
            host.Execute("click " + Card);
            Assert.Equal("BOY_1: Hi Mary", Watch(host, "World/Kid_BOY_1/dialogueBox").Last());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LoadingAFileFillsTheStartPanelAndStartPlaysIt()
        {
            Host host = Start(12);
            // The files go in a folder other than the scenarios folder, so the list stays empty
            // and only the file browser can reach them.
            string folder = Path.Combine(Engine.RunFolder, "files");
            Directory.CreateDirectory(folder);
            (string name, string json) = Branching();
            File.WriteAllText(Path.Combine(folder, name), json);
            File.WriteAllText(Path.Combine(folder, "no_id.json"), "{\"scenarioID\":\"\"}");
            // The saved "path" preference is the folder the file browser opens at, which the
            // PendingDirectory check confirms.
            PlayerPrefs.SetString("path", folder);

            host.Execute("click " + List + "/btnLoadFile");
            Assert.Equal(folder, FileBrowser.Instance.PendingDirectory);
            host.Execute("cancel");
            Assert.True(OnScreen(List));

            host.Execute("click " + List + "/btnLoadFile");
            // A file with an empty scenario ID leaves the list open and does not open the start
            // panel.
            host.Execute("file " + Path.Combine(folder, "no_id.json"));
            Assert.True(OnScreen(List));
            Assert.False(OnScreen("Start/canvasStart/panelStartScenario"));

            // A file that is not JSON: the script's error is logged, the panel stays and the run goes on.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a scenario");
            host.Execute("click " + List + "/btnLoadFile");
            host.Execute("file notes.txt");
            Assert.Single(Engine.Errors);
            Assert.True(OnScreen(List));
            Assert.False(OnScreen("Start/canvasStart/panelStartScenario"));

            host.Execute("click " + List + "/btnLoadFile");
            host.Execute("file " + Path.Combine(folder, name));
            string panel = Player.Host.Show("Start/canvasStart");
            // The title shows the scene's name, "Gym", not the dialogue_title. textDialodueDesc is
            // the object's name as written.
            Assert.Contains("textScenarioTitle \"Gym\"", panel);
            Assert.Contains("textDialodueDesc \"Two kids ask to join a game.\"", panel);
            Assert.Contains("imageScene (scene_3)", panel);
            Assert.DoesNotContain("panelLoadScenario", panel);

            host.Execute("click Start/canvasStart/panelStartScenario/btnStart");
            Assert.False(OnScreen("Start/canvasStart"));
            Assert.Equal("BOY_1: Hi Mary", Watch(host, "World/Kid_BOY_1/dialogueBox").Single());
            // The single error is still the one logged for notes.txt, so playing the loaded
            // scenario added none.
            Assert.Single(Engine.Errors);
        }

        [Fact]
        public void FpsIsGreenAtItsWarningLevelAndRedBelowAndTheHudFollowsTheHead()
        {
            Host host = Start(1);
            const string txt = "Rig/hud/FPSCounter/panel/txt";
            // At 60 FPS with the component's warning level as first set, the text is green,
            // #3de6af.
            Assert.Contains("\"<color=#3de6af>FPS: 60</color>\"", Player.Host.Show(txt));

            // Raising the warning level to 61 puts the same 60 FPS below it, so after the next
            // update the text turns red, #e53e3e.
            Player.Host.Find("Rig/hud/FPSCounter").GetComponent<Ixlavio.Evbelor.VR.FPSCounter>().warningLevel = 61;
            Transform head = Player.Host.Find("Rig/MainCamera").transform;
            head.position = new Vector3(2, 1.5f, -8);
            head.eulerAngles = new Vector3(10, 30, 5);
            host.Execute("wait 1");

            Assert.Contains("\"<color=#e53e3e>FPS: 60</color>\"", Player.Host.Show(txt));
            Transform hud = Player.Host.Find("Rig/hud").transform;
            Assert.Equal(head.position, hud.position);
            Assert.Equal(0f, hud.eulerAngles.x, 3);
            Assert.Equal(30f, hud.eulerAngles.y, 3);
            // The HUD takes the head's position and only its yaw. A pitch of 10 and a roll of 5
            // become 0, and the yaw of 30 is kept.
            Assert.Equal(0f, hud.eulerAngles.z, 3);
        }

        [Fact]
        public void TheKnobPausesSeeksAlongItsBarAndResumesOnRelease()
        {
            Host host = Start(2);
            const string knob = "Video/videoPlayer/knob";
            var video = Player.Host.Find("Video/videoPlayer").GetComponent<VideoPlayer>();
            Assert.True(video.isPlaying);

            // Pressing on the knob at x 300 pauses playback straight away, before any drag.
            host.Execute("mouse down " + knob + " 300 0");
            Assert.False(video.isPlaying);
            host.Execute("mouse drag " + knob + " 400 0");
            host.Execute("wait 1");
            // The bar runs from x 100 to x 500 of the 60 s clip: x 400 is 45 s.
            Assert.Equal("videoPlayer [video 45 s, paused]", Player.Host.Show("Video/videoPlayer").Split('\n')[0]);
            // While the mouse is held down, the knob stays where it was dragged to, and one second
            // of waiting moves neither the knob nor the video.
            Assert.Equal(400f, Player.Host.Find(knob).transform.position.x, 3);

            host.Execute("mouse up " + knob);
            host.Execute("wait 1");
            Assert.True(video.isPlaying);
            // One second after resuming from 45 s, the time is about 46 s.
            Assert.InRange(video.time, 45.9, 46.1);
            // The bar is 400 wide for 60 s, which is about 6.67 per second, so after one second
            // the knob is at about 406.67.
            Assert.InRange(Player.Host.Find(knob).transform.position.x, 406f, 407f);
            Assert.Empty(Engine.Errors);
        }
    }
}
