// The classic scene (the older authoring flow of the root folder): the menu with its splash and
// saved-scenario list (ToolMenuManager), the area (ToolSceneSelection), the kids
// (CharacterSelection), the names, phrases, branches and preview (ToolDialogueCreation) and the
// AnimationManager. All the UI is under the root "Canvas"; the kids' spots are in "World".
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public partial class Scene
    {
        /// <summary>
        /// Everything is under one Canvas root, built in this order: menu, area, kids, dialogue
        /// creation, then the AnimationManager.
        /// </summary>
        private void BuildClassic()
        {
            Transform canvas = Root("Canvas");

            // ---------------------------------------------------------- menu
            ToolMenuManager menu = Add<ToolMenuManager>(canvas, "ToolMenuManager");
            // The splash starts hidden. It has a CanvasGroup of its own and one for the logo, so
            // the two can fade separately.
            Transform splash = Child(menu.transform, "panelSplash", false);
            menu.panelSplash = splash.gameObject;
            menu.groupSplash = splash.gameObject.AddComponent<CanvasGroup>();
            menu.groupLogo = Add<CanvasGroup>(splash, "groupLogo");
            Add<Image>(menu.groupLogo.transform, "logo").sprite = Data.Sprite("logo");

            // The menu panel starts hidden, as does the saved-scenario list below.
            Transform panelMenu = Child(menu.transform, "panelMenu", false);
            menu.panelMenu = panelMenu.gameObject;
            menu.btnNewScenario = Button(panelMenu, "btnNewScenario");
            menu.btnEditScenario = Button(panelMenu, "btnEditScenario");
            menu.btnLoadJsonFile = Button(panelMenu, "btnLoadJsonFile");
            menu.btnMinimizeApp = Button(panelMenu, "btnMinimizeApp");
            menu.btnQuitApp = Button(panelMenu, "btnQuitApp");
            menu.textVersion = Text(panelMenu, "textVersion");

            Transform panelLoad = Child(menu.transform, "panelLoadScenarios", false);
            menu.panelLoadScenarios = panelLoad.gameObject;
            menu.containerScenarioItems = Child(panelLoad, "containerScenarioItems");
            menu.btnCloseLoadScenarioPanel = Button(panelLoad, "btnCloseLoadScenarioPanel");
            // Saved-scenario rows are copies of this prefab, placed under containerScenarioItems.
            menu.scenarioItemPrefab = ScenarioItemPrefab().transform;

            menu.animMenu = Add<Animator>(menu.transform, "animMenu");
            // Stands in for the animator's create state. It watches this same animator's "create"
            // flag.
            menu.animMenu.gameObject.AddComponent<MenuCreateAnimation>().animator = menu.animMenu;

            // ---------------------------------------------------------- area
            ToolSceneSelection areas = Add<ToolSceneSelection>(canvas, "ToolSceneSelection");
            Transform panelAreas = Child(areas.transform, "panel");
            areas.panel = panelAreas.gameObject;
            // Buttons 1 to 5 carry the sprites scene_1 to scene_5, in the same order as the
            // Holder's sceneTextures.
            areas.btnClass = AreaButton(panelAreas, "btnClass", 1);
            areas.btnCorridor = AreaButton(panelAreas, "btnCorridor", 2);
            areas.btnGym = AreaButton(panelAreas, "btnGym", 3);
            areas.btnKitchen = AreaButton(panelAreas, "btnKitchen", 4);
            areas.btnToilets = AreaButton(panelAreas, "btnToilets", 5);
            areas.btnShowInput = Button(panelAreas, "btnShowInput");
            areas.btnShowCharacterSelection = Button(panelAreas, "btnShowCharacterSelection");
            areas.btnReturn = Button(panelAreas, "btnReturn");
            // The description form starts hidden under the area panel.
            Transform descPanel = Child(panelAreas, "inputDescPanel", false);
            areas.inputDescPanel = descPanel.gameObject;
            areas.inputScenarioDescription = Input(descPanel, "inputScenarioDescription");
            // The create view's return is the menu's "return to menu" button too: it clears the
            // animator's flag and shows the menu.
            menu.btnReturnToMenu = areas.btnReturn;

            // ---------------------------------------------------------- kids
            CharacterSelection kids = Add<CharacterSelection>(canvas, "CharacterSelection");
            Transform panelKids = Child(kids.transform, "panel");
            kids.panel = panelKids.gameObject;
            kids.kidButtonsContainer = Child(panelKids, "kidButtonsContainer");
            // Made directly under the inactive prefab holder. The label is a child, so each copy
            // carries its text.
            Button kidButton = Button(Prefabs, "kidButton");
            Text(kidButton.transform, "label");
            kids.kidButtonPrefab = kidButton.transform;
            kids.btnContinue = Button(panelKids, "btnContinue");
            kids.btnReturn = Button(panelKids, "btnReturn");
            // Kids[0]'s parent is the World root, so BuildShared must have run and made at least
            // one kid.
            Transform world = Kids[0].transform.parent;
            // Dialogue spots stand on the kids' line without a turn. Playback spots stand 2 units
            // back, turned by 15 degrees.
            kids.dialogueViewSpots = Spots(world, "dialogueViewSpots", 0f, 0f);
            kids.playbackSpots = Spots(world, "playbackSpots", 2f, 15f);

            // ---------------------------------------------------------- names, phrases, preview
            BuildDialogueCreation(canvas);

            // Has no references set here. Any it needs come from its own code.
            Add<AnimationManager>(canvas, "AnimationManager");
        }

        private void BuildDialogueCreation(Transform canvas)
        {
            ToolDialogueCreation dc = Add<ToolDialogueCreation>(canvas, "ToolDialogueCreation");
            // This is the same colour as the tabs' colorAlternative.
            dc.colAlternative = new Color(0f, 1f, 0.95f);
            // the per-kid view comes first (m_IsStoryView starts false)
            dc.DialogueViewType = EnumsHolder.DialogueViewType.PER_KID;

            // the names and description panel
            Transform panel = Child(dc.transform, "panel");
            dc.panel = panel.gameObject;
            dc.txtSceneName = Text(panel, "txtSceneName");
            dc.sceneImage = Add<RawImage>(panel, "sceneImage");
            dc.infoDialogueDescription = Child(panel, "infoDialogueDescription").gameObject;
            dc.txtKidsNames = Text(panel, "txtKidsNames");
            // Appends the four previews and four name fields, in kid order 1 to 4, to the lists
            // the component already holds.
            for (int i = 1; i <= 4; i++)
            {
                dc.kidPreviews.Add(Add<RawImage>(panel, "kidPreview" + i));
                dc.inputNames.Add(Input(panel, "inputName" + i));
            }
            dc.inputDescriptionTitle = Input(panel, "inputDescriptionTitle");
            dc.inputDescription = Input(panel, "inputDescription");
            dc.btnCreateAtakes = Button(panel, "btnCreateAtakes");
            dc.btnReturn = Button(panel, "btnReturn");
            dc.btnMenu = Button(panel, "btnMenu");

            // the phrases panel
            Transform atakes = Child(dc.transform, "panelAtakes");
            dc.panelAtakes = atakes.gameObject;
            dc.atakesPanelSceneImage = Add<RawImage>(atakes, "atakesPanelSceneImage");
            dc.iconAtakas = Add<Image>(atakes, "iconAtakas");
            dc.btnToggleAttakesView = Button(atakes, "btnToggleAttakesView");
            dc.textAtakesView = Text(dc.btnToggleAttakesView.transform, "textAtakesView");
            dc.btnAddAtaka = Button(atakes, "btnAddAtaka");
            dc.btnEditDialogueDescription = Button(atakes, "btnEditDialogueDescription");
            dc.btnReturnToDialogueEditing = Button(atakes, "btnReturnToDialogueEditing");
            dc.btnReturnFromAtakesToMenu = Button(atakes, "btnReturnFromAtakesToMenu");
            dc.btnResetDeleteCreatedAtakes = Button(atakes, "btnResetDeleteCreatedAtakes");
            dc.btnSaveScenarioDialogue = Button(atakes, "btnSaveScenarioDialogue");
            dc.btnOpenPreview = Button(atakes, "btnOpenPreview");

            // Node tabs are copies of TabPrefab, placed under tabsContainer inside this scroll
            // view.
            dc.scrollTabs = Add<ScrollRect>(atakes, "scrollTabs");
            dc.tabsContainer = Child(dc.scrollTabs.transform, "tabsContainer");
            dc.tabPrefab = TabPrefab().transform;
            dc.btnCreateNewNode = Button(atakes, "btnCreateNewNode");
            dc.btnDeleteCurrentNode = Button(atakes, "btnDeleteCurrentNode");
            // Hidden until it is needed.
            dc.selectAtakaForNewNodeWarning = Child(atakes, "selectAtakaForNewNodeWarning", false).gameObject;

            // the kids' columns: column N holds its name, its add button and its phrases. The
            // add buttons are listed in the order the script wires them: [0] is in column 3,
            // [1] in column 1, [2] in column 2, [3] in column 4.
            dc.kidsPreviewBack = Child(atakes, "kidsPreviewBack").gameObject;
            dc.commonSpace = Child(atakes, "commonSpace").gameObject;
            Transform view = Child(atakes, "verticalAtakesView");
            dc.verticalAtakesView = (RectTransform)view;
            // Kid name texts are listed in column order 1 to 4.
            dc.kidNamestexts = new List<TextMeshProUGUI>();
            var containers = new List<Transform>();
            var addButtons = new List<Button>();
            for (int i = 1; i <= 4; i++)
            {
                Transform column = Child(view, "kid_" + i + "_column");
                dc.kidNamestexts.Add(Text(column, "kidName"));
                addButtons.Add(Button(column, "btnNewAtaka"));
                containers.Add(Child(column, "kid_" + i + "_atakes_container"));
            }
            dc.kidAddNewAtakaBtns = new List<Button> { addButtons[2], addButtons[0], addButtons[1], addButtons[3] };
            // The containers, unlike the add buttons, keep column order: kid_1 holds column 1's
            // phrases.
            dc.kid_1_atakes_container = containers[0];
            dc.kid_2_atakes_container = containers[1];
            dc.kid_3_atakes_container = containers[2];
            dc.kid_4_atakes_container = containers[3];
            // The common container sits one level deeper, inside its own common_column.
            dc.commonContainer = Child(Child(view, "common_column"), "commonContainer");
            dc.atakaItemPrefab = AtakaItemPrefab().transform;
            // The empty-slot prefab is only an Image under the prefab holder.
            dc.atakaItemNullPrefab = Add<Image>(Prefabs, "atakaItemNull").transform;

            // the new / edit phrase form
            Transform form = Child(atakes, "panelNewAtaka", false);
            dc.panelNewAtaka = form.gameObject;
            dc.textAtakaID = Text(form, "textAtakaID");
            dc.inputAtakaText = Input(form, "inputAtakaText");
            dc.dropdownCharactersContainer = Child(form, "dropdownCharactersContainer").gameObject;
            // The character dropdown sits inside its container, so hiding the container hides the
            // dropdown.
            dc.dropdownCharacters = Dropdown(dc.dropdownCharactersContainer.transform, "dropdownCharacters");
            dc.dropdownBodyAnimations = Dropdown(form, "dropdownBodyAnimations");
            dc.dropdownFacialExpressions = Dropdown(form, "dropdownFacialExpressions");
            dc.dropdownLookAtDirection = Dropdown(form, "dropdownLookAtDirection");
            dc.sliderFacialWeight = Add<Slider>(form, "sliderFacialWeight");
            // Unlike Button() and Input(), the slider gets its Image after the Slider component.
            dc.sliderFacialWeight.gameObject.AddComponent<Image>();
            dc.kidPreview = Add<RawImage>(form, "kidPreview");
            dc.btnSaveAtaka = Button(form, "btnSaveAtaka");
            dc.btnResetAtaka = Button(form, "btnResetAtaka");
            dc.btnDeleteAtaka = Button(form, "btnDeleteAtaka");
            dc.btnCloseAtaka = Button(form, "btnCloseAtaka");

            // the preview
            Transform playback = Child(dc.transform, "panelPlayback", false);
            // The preview panel starts hidden, and its alternatives are copies of a wired prefab.
            dc.panelPlayback = playback.gameObject;
            dc.previewImage = Add<RawImage>(playback, "previewImage");
            dc.btnPreviousStep = Button(playback, "btnPreviousStep");
            dc.btnNextStep = Button(playback, "btnNextStep");
            dc.btnPreviewReset = Button(playback, "btnPreviewReset");
            dc.btnClosePreview = Button(playback, "btnClosePreview");
            dc.previewContainerAlternatives = Child(playback, "previewContainerAlternatives");
            // Wire fills every empty object field of the alternative item with a child of the same
            // name.
            dc.previewAlternativeItemPrefab = Wire(Prefab<ToolAlternativePreviewItem>("previewAlternativeItem")).transform;

            // the cameras the script switches
            dc.cameraKidPreview = Child(dc.transform, "cameraKidPreview");
            dc.cameraDialogueKids = Child(dc.transform, "cameraDialogueKids", false).gameObject;
            dc.cameraPlayback = Child(dc.transform, "cameraPlayback", false).gameObject;
        }

        // ------------------------------------------------------------ parts

        private static Button AreaButton(Transform parent, string name, int scene)
        {
            Button button = Button(parent, name);
            button.image.sprite = Data.Sprite("scene_" + scene);
            // Each area button carries an empty "tick" child.
            Child(button.transform, "tick");
            return button;
        }

        /// <summary>
        /// Adds the Image first and then the TMP_InputField, in the same pattern as Button().
        /// </summary>
        private static TMP_InputField Input(Transform parent, string name)
        {
            Transform t = Child(parent, name);
            t.gameObject.AddComponent<Image>();
            return t.gameObject.AddComponent<TMP_InputField>();
        }

        private static TMP_Dropdown Dropdown(Transform parent, string name)
        {
            Transform t = Child(parent, name);
            t.gameObject.AddComponent<Image>();
            return t.gameObject.AddComponent<TMP_Dropdown>();
        }

        /// <summary>Four spots, one a position, 2 units apart, "back" units behind, turned inwards by "turn" degrees.</summary>
        private static List<Transform> Spots(Transform parent, string name, float back, float turn)
        {
            // Spot i stands at x -3 + 2i (x -3, -1, 1, 3), matching the kids' line. Spots 1 and 2
            // turn by +turn and spots 3 and 4 by -turn.
            Transform holder = Child(parent, name);
            return Enumerable.Range(0, 4).Select(i =>
            {
                Transform spot = Child(holder, "spot_" + (i + 1));
                spot.localPosition = new Vector3(-3f + 2f * i, 0, back);
                spot.localEulerAngles = new Vector3(0, turn * (i < 2 ? 1 : -1), 0);
                return spot;
            }).ToList();
        }

        /// <summary>A saved scenario's row: scene picture, ID and area, edit and delete.</summary>
        private ToolScenarioItem ScenarioItemPrefab()
        {
            ToolScenarioItem item = Prefab<ToolScenarioItem>("scenarioItem");
            // Uses the textures of the same five placeholder sprites, so a row's picture has the
            // same name as the matching area button.
            item.sceneTextures = Enumerable.Range(1, 5).Select(i => Data.Sprite("scene_" + i).texture).ToList();
            return Wire(item);
        }

        /// <summary>A phrase's card.</summary>
        private ToolAtakaItem AtakaItemPrefab()
        {
            // The card's own Image is its colour strip, and the node-start button starts hidden.
            // This prefab is built by hand rather than wired.
            ToolAtakaItem item = Prefab<ToolAtakaItem>("atakaItem");
            item.imgColors.Add(item.gameObject.AddComponent<Image>());
            item.titleText = Text(item.transform, "titleText");
            item.atakaText = Text(item.transform, "atakaText");
            item.lookText = Text(item.transform, "lookText");
            item.kidImage = Add<RawImage>(item.transform, "kidImage");
            item.btnEdit = Button(item.transform, "btnEdit");
            item.btnSelectForNodeStart = Button(item.transform, "btnSelectForNodeStart", false);
            return item;
        }

        /// <summary>A node's tab: its letter on the button, its border coloured by the node's kind.</summary>
        private TabDialogueItem TabPrefab()
        {
            TabDialogueItem tab = Prefab<TabDialogueItem>("tab");
            // The border Image sits on the tab's own object, with the button and its letter as
            // children.
            tab.tabBorder = tab.gameObject.AddComponent<Image>();
            tab.btnTab = Button(tab.transform, "btnTab");
            tab.textTab = Text(tab.btnTab.transform, "textTab");
            tab.colorBasic = Color.white;
            tab.colorAlternative = new Color(0f, 1f, 0.95f);
            tab.colorActive = Color.white;
            tab.colorInactive = Color.gray;
            return tab;
        }
    }

    /// <summary>
    /// What the menu animator's "create" state does in the engine: when the flag is set, the menu
    /// goes and the area panel comes (ToolSceneSelection.ShowPanel).
    /// </summary>
    public class MenuCreateAnimation : MonoBehaviour
    {
        public Animator animator;
        /// <summary>
        /// Remembers the flag from the last frame, so the panels switch only when the flag turns
        /// from false to true.
        /// </summary>
        private bool create;

        private void Update()
        {
            // Polled every frame, since it stands in for the animator state's transition.
            bool now = animator.GetBool("create");
            if (now && !create)
            {
                // The menu is closed first, and then the area panel is shown.
                ToolMenuManager.Instance.CloseMenuPanel();
                ToolSceneSelection.Instance.ShowPanel();
            }
            // Storing the value means a flag that stays true does not repeat the switch. It must
            // go false and true again to act again.
            create = now;
        }
    }
}
