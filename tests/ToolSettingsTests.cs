// The tool's settings through the Player: languages, full screen, the help video, voices, info
// toggles, the menu slide, and the rules they rest on.
using System;
using System.IO;
using Player;
using Tool;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
    public class ToolSettingsTests
    {
        /// <summary>
        /// Preview and Slider are built by joining onto Phrases and Video, so they move whenever
        /// those paths change.
        /// </summary>
        private const string Lang = "Tool/PanelLanguage";
        private const string Phrases = "Tool/DialoguePhrasesCreation/panelCreatePhrases";
        private const string Preview = Phrases + "/preview/buttonsContainer";
        private const string Body = "Tool/PhrasePanel/panelNewPhrase/body";
        private const string Video = "Tool/VideoHelpController/background";
        private const string Slider = Video + "/sliderVideoBarDuration";
        private const string Input = "Tool/DialogueInputData/panelDialogueInput";

        /// <summary>
        /// These tests wait only 2 seconds after starting, whereas the save and load tests wait 12.
        /// </summary>
        private static Host Start(string folder = null) => Run(Scenes.Start("tool", folder), "wait 2");

        /// <summary>
        /// Returns two commands, one opening the language list and one clicking the given button;
        /// Run receives them as its command list.
        /// </summary>
        private static string[] Choose(string button) => new[] { "click " + Lang + "/btnSelectLang", "click " + Lang + "/container/" + button };

        private static void OpenTemplates(Host host) =>
            Run(host, "click Tool/panelMenu/btnEditScenario", "click Tool/animLoadPanel/panelLoad/btnLoadTemplate", "wait 1");

        /// <summary>
        /// This only works after OpenTemplates has opened the templates panel, which is why each
        /// test calls the two helpers in that order.
        /// </summary>
        private static void LoadTemplate(Host host) =>
            Run(host, "click Tool/panelTemplates/containerTemplates/TemplateDialogueItem(Clone)/btnLoadScenario", "wait 2");

        [Fact]
        public void EachLanguageSwitchesEveryTextAndTheNextStartKeepsIt()
        {
            string folder = Scenes.NewRunFolder();
            Host host = Run(Start(folder), "click " + Lang + "/btnSelectLang");
            // Before any change the list has no Greek button but does offer German, so the
            // starting language is left out of its own list.
            Assert.DoesNotContain("btnGreek", Host.Show(Lang));
            Assert.Contains("btnGerman", Host.Show(Lang));

            Run(host, "click " + Lang + "/container/btnEnglish");
            // After choosing English the whole language panel equals this exact text: the label
            // reads "English", the bookmark image is bookmark_en, and the list is closed.
            Assert.Equal("PanelLanguage\n  btnSelectLang [button]\n    textSelectedLanguage \"English\"\n  imageBookmark (bookmark_en)\n", Host.Show(Lang));
            Assert.Contains("label \"New scenario\"", Host.Show("Tool/panelMenu"));
            OpenTemplates(host);
            Assert.Contains("title \"A seat in class\"", Host.Show("Tool/panelTemplates"));
            LoadTemplate(host);
            // Adding an alternative before any phrase is selected gives a warning. The test
            // therefore closes it and selects phrase #0 before adding the next phrase.
            Run(host, "click " + Phrases + "/tabs/btnAddAlternative0");
            Assert.Contains("textError \"Choose the phrase where the alternative starts.\"", Host.Show("Warning"));
            Run(host, "click Warning/ToolWarningPanel/panelWarning/btnClosePanel", "click " + Phrases + "/scrollerPanel/phrasesContainer/PhraseItem(Clone)#0/btnPhrase",
                "wait 0.5", "click " + Phrases + "/btnAddNextPhrase", "click " + Body + "/btnBodyDropdownShow");
            Assert.Contains("textTab \"B\"", Host.Show(Phrases + "/tabs"));
            Assert.Contains("label \"Wave\"", Host.Show(Body));

            // Switching language while the phrase panel is open relabels the tab and the body
            // dropdown in place.
            Run(host, Choose("btnGreek"));
            Assert.Contains("textTab \"Β\"", Host.Show(Phrases + "/tabs"));
            Assert.Contains("label \"Νεύμα με το χέρι\"", Host.Show(Body));
            Assert.Contains("label \"Κίνηση σώματος\"", Host.Show(Body));

            Run(host, Choose("btnFrench"));
            Assert.Contains("title \"Créer les phrases\"", Host.Show(Phrases));
            Run(host, "click Tool/PhrasePanel/panelNewPhrase/btnCloseAtaka");
            Assert.Contains("textError \"Fermer la phrase sans enregistrer les modifications ?\"", Host.Show("Warning"));
            Assert.Empty(Engine.Errors);
            // A new start on the same run folder keeps French, so the chosen language is stored
            // and read back at startup.
            OpenTemplates(Start(folder));
            Assert.Contains("textSelectedLanguage \"Français\"", Host.Show(Lang));
            Assert.Contains("title \"Une place en classe\"", Host.Show("Tool/panelTemplates"));
        }

        [Fact]
        public void TheResizeButtonTogglesFullScreenAndEscapeLeavesIt()
        {
            Host host = Start();
            Assert.Contains("btnResize (icon_window)", Host.Show("Tool/btnResize"));

            // The first click leaves full screen and the icon becomes icon_full_screen; the second
            // click goes back to full screen with icon_window.
            Run(host, "click Tool/btnResize");
            Assert.False(Screen.fullScreen);
            Assert.Contains("btnResize (icon_full_screen)", Host.Show("Tool/btnResize"));

            Run(host, "click Tool/btnResize");
            Assert.True(Screen.fullScreen);
            Assert.Contains("btnResize (icon_window)", Host.Show("Tool/btnResize"));

            // Escape is pressed twice here, and afterwards the window is no longer full screen.
            Run(host, "key Escape", "key Escape");
            Assert.False(Screen.fullScreen);

            // Key Alpha6 turns full screen back on and resets the icon to icon_window.
            Run(host, "key Alpha6", "wait 0.1");
            Assert.True(Screen.fullScreen);
            Assert.Contains("btnResize (icon_window)", Host.Show("Tool/btnResize"));
        }

        [Fact]
        public void TheHelpVideoFadesInPlaysSeeksPausesAndCloses()
        {
            Host host = Run(Start(), "click Tool/VideoHelpController/btnHelpShow", "wait 0.2");
            // 0.2 seconds after opening, the background's alpha reads 0.4, so the fade is still in
            // progress.
            Assert.Contains("background [alpha 0.4", Host.Show("Tool/VideoHelpController"));

            Run(host, "wait 1", "click " + Video + "/btnPlay", "wait 2");
            string playing = Host.Show(Video);
            Assert.Contains("videoplayer [video 2.02 s, playing]", playing);
            Assert.Contains("btnPause", playing);
            Assert.DoesNotContain("btnPlay", playing);
            // The slider tracks the playback time: after 2 seconds of playing it shows 2 on its 0
            // to 60 range.
            Assert.Contains("sliderVideoBarDuration [slider 2 of 0..60]", playing);

            // While the slider is being dragged, the video pauses at the picked 10 seconds. After
            // release and a 1-second wait it plays again at 11.02 seconds.
            Run(host, "mouse down " + Slider, "pick " + Slider + " 10", "mouse drag " + Slider);
            Assert.Contains("videoplayer [video 10 s, paused]", Host.Show(Video));
            Run(host, "mouse up " + Slider, "wait 1");
            Assert.Contains("videoplayer [video 11.02 s, playing]", Host.Show(Video));

            Run(host, "click " + Video + "/btnPause");
            // Pausing keeps the time at 11.02 seconds and puts btnPlay in place of btnPause.
            Assert.Contains("videoplayer [video 11.02 s, paused]\n  btnPlay", Host.Show(Video));

            Run(host, "click " + Video + "/btnCloseHelp", "wait 1");
            // Closing hides everything but the show button and rewinds the player to time 0.
            Assert.Equal("VideoHelpController\n  btnHelpShow [button]\n", Host.Show("Tool/VideoHelpController"));
            Assert.Equal(0, Host.Find(Video + "/videoplayer").GetComponent<VideoPlayer>().time);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void APreviewPlaysItsPhrasesVoiceFromTheDataFolderAndAMissingOneNothing()
        {
            string folder = Scenes.NewRunFolder();
            Host host = Start(folder);
            OpenTemplates(host);
            LoadTemplate(host);
            Run(host, "click " + Preview + "/btnPreviewNext", "wait 0.5");
            // With no voice file present, the preview leaves the voice source without any audio.
            Assert.Contains("sourceVoice\n", Host.Show("Tool/SoundManager"));

            string voices = Path.Combine(folder, "Resources", "data", "multimedia", "voices", "scenario_1_template_gr", "gr");
            Directory.CreateDirectory(voices);
            // In a WAV header, byte offset 28 holds the byte rate. Writing 16000 there with 16000
            // data bytes after the 44-byte header gives a one-second clip, so it is still playing
            // after 0.5 seconds and stopped after another second.
            var wav = new byte[44 + 16000];
            BitConverter.GetBytes(16000).CopyTo(wav, 28);
            File.WriteAllBytes(Path.Combine(voices, "ataka_id_3.wav"), wav);
            Run(host, "click " + Preview + "/btnPreviewNext", "wait 0.5");
            Assert.Contains("sourceVoice [audio ataka_id_3, playing]", Host.Show("Tool/SoundManager"));
            Run(host, "wait 1");
            Assert.Contains("sourceVoice [audio ataka_id_3, stopped]", Host.Show("Tool/SoundManager"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheAudioTypeComesFromTheExtensionAndOnlyMp3OggAndWavAreStreamed()
        {
            string folder = Scenes.NewRunFolder();
            Host host = Start(folder);
            // The extension match is case sensitive, so "a.MP3" gives UNKNOWN.
            Assert.Equal(AudioType.MPEG, FileLoadManager.GetAudioTypeFromFilename("a.mp3"));
            Assert.Equal(AudioType.OGGVORBIS, FileLoadManager.GetAudioTypeFromFilename("a.ogg"));
            Assert.Equal(AudioType.WAV, FileLoadManager.GetAudioTypeFromFilename("a.wav"));
            Assert.Equal(AudioType.UNKNOWN, FileLoadManager.GetAudioTypeFromFilename("a.MP3"));

            string voices = Path.Combine(Application.streamingAssetsPath, "data", "multimedia", "voices");
            Directory.CreateDirectory(voices);
            File.WriteAllBytes(Path.Combine(voices, "hello.wav"), new byte[44]);
            File.WriteAllBytes(Path.Combine(voices, "hello.flac"), new byte[44]);
            var loaded = new System.Collections.Generic.List<AudioClip>();
            foreach (string file in new[] { "hello.wav", "hello.flac" })
            {
                // Each request passes loaded.Add as its callback, and Engine.Step runs before the
                // next request so the results arrive in order.
                FileLoadManager.GetAudioClip(Host.Find("Tool/SoundManager").GetComponent<SoundManager>(), EnumsHolder.AudioFileMode.VOICE, file, "", loaded.Add, false);
                Engine.Step();
            }
            // The WAV gives a clip named without its extension, while the FLAC request calls back
            // with null.
            Assert.Equal("hello", loaded[0].name);
            Assert.Null(loaded[1]);
        }

        [Fact]
        public void AnInfoButtonShowsAndHidesItsTextAndTintsItsIcon()
        {
            Host host = Run(Start(), "click Tool/panelMenu/btnNewScenario", "wait 1", "click " + Input + "/btnInfo");
            Image icon = Host.Find(Input + "/btnInfo/icon").GetComponent<Image>();
            // One click shows the info text and turns the icon green; a second click hides the
            // text and turns the icon white again.
            Assert.Contains("\n  info \"Γράψε τίτλο και περιγραφή για τον διάλογο.\"", Host.Show(Input));
            Assert.Equal(Color.green, icon.color);

            Run(host, "click " + Input + "/btnInfo");
            Assert.DoesNotContain("\n  info ", Host.Show(Input));
            Assert.Equal(Color.white, icon.color);
        }

        [Fact]
        public void TheMenuSlidesOutAndBackInOverOneSecond()
        {
            Host host = Run(Start(), "click Tool/panelMenu/btnEditScenario", "wait 0.5");
            Transform menu = Host.Find("Tool/panelMenu").transform;
            // Half a second after the click, the menu is partway along its slide; after 1.1
            // seconds in total it sits at -1920. Leaving the load panel brings it back to 0.
            Assert.InRange(menu.localPosition.x, -1900f, -20f);

            Run(host, "wait 0.6");
            Assert.Equal(-1920f, menu.localPosition.x);

            Run(host, "click Tool/animLoadPanel/panelLoad/btnExitLoadPanel", "wait 1.1");
            Assert.Equal(0f, menu.localPosition.x);
        }
    }
}
