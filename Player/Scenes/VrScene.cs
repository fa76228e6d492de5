// The VR player scene: the rig (camera, pointer with the quit button, a head-following HUD with
// the FPS counter), the splash, the start canvas with the scenario list (VRLoadJsonFile and its
// ScenarioItemRuntime cards) and the start panel, the SceneController with the kids' spots, the
// ScenarioManager with its quit, alternatives and restart screens, and a video player with its knob.
using System.Linq;
using System.Reflection;
using Ixlavio.Evbelor.VR;
using UnityEngine;
using UnityEngine.Video;

namespace Player
{
    public partial class Scene
    {
        /// <summary>
        /// Builds the VR objects and links their references. The order matters wherever a later
        /// line reads a field set earlier. For example, the splash and the controller both take
        /// loader.canvasStart, and the quit button is placed under the pointer made at the top.
        /// </summary>
        private void BuildVr()
        {
            // The inspector's values of private stored fields.
            void Set(object target, string field, object value) =>
                target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

            // The kids wait off stage; SceneController shows a scenario's kids on their spots.
            foreach (Character kid in Kids)
            {
                kid.gameObject.SetActive(false);
            }

            Transform rig = Root("Rig");
            Transform head = Add<Camera>(rig, "MainCamera").transform;
            // Puts the camera 1.5 up and 8 back along z inside the rig, with no rotation set.
            head.localPosition = new Vector3(0, 1.5f, -8);
            GameObject pointer = Child(rig, "UIPointer", false).gameObject;
            var hud = Add<RotateByAxis>(rig, "hud");
            // RotateByAxis fields are private, so they are written through Set; the HUD is given
            // the camera as its target.
            Set(hud, "targetTransform", head);
            Set(hud, "y", true);
            Set(hud, "setPosition", true);
            var fps = Add<FPSCounter>(hud.transform, "FPSCounter");
            fps.panel = Child(fps.transform, "panel").gameObject;
            fps.txt = Text(fps.panel.transform, "txt");

            Transform splashRoot = Root("Splash");
            var splash = splashRoot.gameObject.AddComponent<VRSplash>();
            splash.splashScreen = Child(splashRoot, "splashScreen", false).gameObject;
            // Makes one SpriteRenderer per name under the splash screen, taking the sprites
            // splash_logo and then splash_title. The array keeps that order.
            splash.sprites = new[] { "logo", "title" }.Select(n =>
            {
                var sprite = Add<SpriteRenderer>(splash.splashScreen.transform, n);
                sprite.sprite = Data.Sprite("splash_" + n);
                return sprite;
            }).ToArray();
            splash.UIPointer = pointer;

            Transform start = Root("Start");
            var loader = start.gameObject.AddComponent<VRLoadJsonFile>();
            loader.canvasStart = Child(start, "canvasStart", false).gameObject;
            // The splash reuses the loader's canvas object, so the loader must already have built
            // it on the line above.
            splash.startCanvas = loader.canvasStart;
            loader.panelLoadScenario = Child(loader.canvasStart.transform, "panelLoadScenario").gameObject;
            loader.scenarioItemsParent = Child(loader.panelLoadScenario.transform, "scenarioItemsParent");
            loader.warningMissingScenarios = Child(loader.panelLoadScenario.transform, "warningMissingScenarios").gameObject;
            Text(loader.warningMissingScenarios.transform, "txt", "No scenarios found in the [### Scenarios ###] folder.");
            // Loading a scenario and the missing-scenarios warning share panelLoadScenario, while
            // starting and going back sit on panelStartScenario.
            Button(loader.panelLoadScenario.transform, "btnLoadFile").onClick.AddListener(loader.LoadScenarioLocally);
            loader.panelStartScenario = Child(loader.canvasStart.transform, "panelStartScenario", false).gameObject;
            loader.imageScene = Add<UnityEngine.UI.RawImage>(loader.panelStartScenario.transform, "imageScene");
            loader.textScenarioTitle = Text(loader.panelStartScenario.transform, "textScenarioTitle");
            loader.textDialodueDesc = Text(loader.panelStartScenario.transform, "textDialodueDesc");
            Button(loader.panelStartScenario.transform, "btnStart").onClick.AddListener(loader.StartScenarioDialogue);
            Button(loader.panelStartScenario.transform, "btnBack").onClick.AddListener(loader.OpenMenuCanvas);
            // Loads five textures from the sprites scene_1 to scene_5, so list index 0 holds
            // scene_1.
            loader.sceneTextures = Enumerable.Range(1, 5).Select(i => (Texture)Data.Sprite("scene_" + i).texture).ToList();
            loader.scenarioItemPrefab = Wire(Prefab<ScenarioItemRuntime>("scenarioItem")).transform;

            Transform stage = Root("SceneController");
            var controller = stage.gameObject.AddComponent<SceneController>();
            controller.canvasStart = loader.canvasStart;
            // Spot i sits at x = -3 + 2(i - 1): with four kids that is -3, -1, 1, 3, two apart and
            // centred on zero. Spots are added in order, so kidSpots[i - 1] is spot_i.
            for (int i = 1; i <= KidCount; i++)
            {
                Transform spot = Child(stage, "spot_" + i);
                spot.localPosition = new Vector3(-3f + 2f * (i - 1), 0, 0);
                controller.kidSpots.Add(spot);
            }

            Transform play = Root("ScenarioManager");
            var manager = play.gameObject.AddComponent<ScenarioManager>();
            manager.UseJsonLogic = true;
            manager.sceneController = controller;
            manager.LoaderJsonScenario = loader;
            // The controller and the manager reference each other, so both links are set once each
            // object exists.
            controller.scenarioManager = manager;
            manager.CanvasDialogue = Child(play, "CanvasDialogue", false).gameObject;
            Transform canvas = manager.CanvasDialogue.transform;
            manager.QuitPanel = Child(canvas, "QuitPanel").gameObject;
            Text(manager.QuitPanel.transform, "txt", "Quit the scenario?");
            Button(manager.QuitPanel.transform, "btnConfirm").onClick.AddListener(manager.QuitScenario);
            Button(manager.QuitPanel.transform, "btnCancel").onClick.AddListener(manager.CancelQuit);
            // The quit button lives on the pointer, not on the dialogue canvas. Its warning is
            // answered by the confirm and cancel buttons on QuitPanel above.
            Button(pointer.transform, "btnQuit").onClick.AddListener(manager.ShowQuitCurrentScenarioWarning);
            GameObject alternatives = Child(canvas, "alternativeAnswersScreen").gameObject;
            // alternativeAnswersScreen, restartScreen and restartButton are private fields of the
            // manager, so Set writes them.
            Set(manager, "alternativeAnswersScreen", alternatives);
            manager.gridAlternativesParent = Child(alternatives.transform, "gridAlternativesParent");
            // The alternative prefab gets an Image and a Button on its own object. btnSelect is
            // that Button, and txt is a child text.
            var alternative = Prefab<ButtonAlternativeItem>("btnAlternative");
            alternative.gameObject.AddComponent<UnityEngine.UI.Image>();
            alternative.btnSelect = alternative.gameObject.AddComponent<UnityEngine.UI.Button>();
            alternative.txt = Text(alternative.transform, "txt");
            manager.btnAlternativePrefab = alternative.transform;
            GameObject restart = Child(canvas, "restartScreen").gameObject;
            Set(manager, "restartScreen", restart);
            Set(manager, "restartButton", Button(restart.transform, "restartButton"));

            Transform video = Root("Video");
            var player = Add<VideoPlayer>(video, "videoPlayer");
            player.clip = new VideoClip("help", 60, 30);
            var seeker = player.gameObject.AddComponent<MyVideoPlayer>();
            seeker.videoPlayer = player;
            seeker.barStart = Child(player.transform, "barStart");
            // The bar ends sit at the same height, 40, and 400 apart along x (100 to 500) in the
            // player's local space.
            seeker.barStart.localPosition = new Vector3(100, 40, 0);
            seeker.barEnd = Child(player.transform, "barEnd");
            seeker.barEnd.localPosition = new Vector3(500, 40, 0);
            var knob = Add<Knob>(player.transform, "knob");
            // The knob holds the player's object and the seeker holds the knob's transform, so
            // each can reach the other.
            knob.videoPlayer = player.gameObject;
            seeker.knob = knob.transform;
        }
    }
}
