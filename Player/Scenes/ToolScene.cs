// The tool scene (the Tool namespace's authoring flow): the menu, the load, templates and
// temporary-save panels, the steps of a new scenario (title and description, area, kids, positions,
// phrases with their branches and preview), the language list, full screen, the help video and the
// voices. Each component's panel holds its UI, so `show` prints what is on screen.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Tool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples.FancyScrollViewExample02;
using UnityEngine.Video;

namespace Player
{
    public partial class Scene
    {
        /// <summary>One tab, one add-alternative button and one tab sprite per node ID.</summary>
        private const int ToolNodeTabs = 8;

        /// <summary>
        /// Builds the whole authoring UI under the "Tool" root in one pass, creating objects and
        /// filling the components' fields by hand. Later sections reuse objects made earlier, such
        /// as panels, the template prefab, inputPanel and the step panels, so the order of sections
        /// matters when code is moved.
        /// </summary>
        private void BuildTool()
        {
            Transform tool = Root("Tool");

            // A text that shows a term of the current language.
            TextMeshProUGUI Label(Transform parent, string name, string key)
            {
                // Goes through Text and then tags the text object with a LocaleItem holding the
                // key. Renaming a key in the locale data therefore means changing the string
                // passed here.
                TextMeshProUGUI t = Text(parent, name);
                t.gameObject.AddComponent<LocaleItem>().key = key;
                return t;
            }

            // A button, with a label showing a term when a key is given.
            Button Btn(Transform parent, string name, string key = null, bool active = true)
            {
                Button b = Button(parent, name, active);
                // With a null key no child is made, so icon-only buttons such as btnReturn or
                // btnHome have no "label" child. With a key, the child is always named "label".
                if (key != null) Label(b.transform, "label", key);
                return b;
            }

            // An info button (Toggler) that shows or hides the text of its term.
            void Info(Transform parent, string key)
            {
                // The button itself carries no text. The toggled text is created as a sibling on
                // the same parent, not inside the button, and starts hidden, so it stays out of
                // view until the toggler shows it.
                Button b = Btn(parent, "btnInfo");
                var toggler = b.gameObject.AddComponent<Toggler>();
                toggler.icon = Add<Image>(b.transform, "icon");
                toggler.icon.sprite = Data.Sprite("icon_info");
                toggler.infoToToggle = Label(parent, "info", key).gameObject;
                toggler.infoToToggle.SetActive(false);
            }

            // Collects the home button of each step panel: area, kids, positions and phrases, four
            // in all. It is handed to the panels controller only once all four have been added.
            var homeButtons = new List<Button>();

            // ---------------------------------------------------------------- menu
            var panels = Add<PanelsController>(tool, "PanelsController");
            Transform menu = Child(tool, "panelMenu");
            panels.panelMenu = menu.gameObject;
            // This Animator on the menu object is the one whose "create" flag ToolPanelsAnimation
            // reads every frame.
            panels.animMenu = menu.gameObject.AddComponent<Animator>();
            Label(menu, "title", "app_title");
            Label(menu, "subtitle", "app_subtitle");
            panels.btnNewScenario = Btn(menu, "btnNewScenario", "btnNewScenario");
            panels.btnEditScenario = Btn(menu, "btnEditScenario", "btnEditScenarios");
            panels.btnQuitApp = Btn(menu, "btnQuitApp", "btnQuit");
            // Made with Text rather than Label, so no locale key drives this text.
            panels.textVersion = Text(menu, "textVersion");

            var tween = menu.gameObject.AddComponent<TweenEvent>();
            tween.menuIN = Child(tool, "menuIN");
            tween.menuOut = Child(tool, "menuOut");
            // menuOut is placed 1920 units left of its parent's origin, while menuIN keeps its
            // position. Both transforms are handed to the TweenEvent.
            tween.menuOut.localPosition = new Vector3(-1920, 0, 0);
            // Fresh UnityEvents are assigned before listeners are added, so any listeners already
            // on these fields are dropped. Exiting the menu runs the tween's ExitMenu and entering
            // runs its EnterMenu.
            panels.OnExitMenu = new UnityEvent();
            panels.OnExitMenu.AddListener(tween.ExitMenu);
            panels.OnEnterMenu = new UnityEvent();
            panels.OnEnterMenu.AddListener(tween.EnterMenu);

            // The load panel sits under its own Animator. Its "show" flag is what
            // ToolPanelsAnimation reads each frame to turn the panel on or off.
            panels.animLoadPanel = Add<Animator>(tool, "animLoadPanel");
            Transform load = Child(panels.animLoadPanel.transform, "panelLoad", false);
            panels.btnLoadFile = Btn(load, "btnLoadFile", "btnLoadFromFile");
            panels.btnLoadTemplate = Btn(load, "btnLoadTemplate", "btnLoadTemplate");
            panels.btnLoadTempSaved = Btn(load, "btnLoadTempSaved", "btnLoadTemporarySavedScenarios");
            panels.btnExitLoadPanel = Btn(load, "btnExitLoadPanel", "Cancel");

            // One prefab serves both lists. The templates list, through ToolPrepareLoadScenario,
            // and the temporary-saved list, through the panels controller, get this same
            // transform, so a change here shows in both.
            var template = Prefab<TemplateDialogueItem>("TemplateDialogueItem");
            template.title = Text(template.transform, "title");
            template.desc = Text(template.transform, "desc");
            template.sceneImage = Add<Image>(template.transform, "sceneImage");
            template.kid1 = Add<Image>(template.transform, "kid1");
            template.kid2 = Add<Image>(template.transform, "kid2");
            template.kid3 = Add<Image>(template.transform, "kid3");
            template.kid4 = Add<Image>(template.transform, "kid4");
            // Each template item has a load button and a delete button, labelled with the terms
            // btnLoadDialogue and Delete.
            template.btnLoadScenario = Btn(template.transform, "btnLoadScenario", "btnLoadDialogue");
            template.btnDeleteScenario = Btn(template.transform, "btnDeleteScenario", "Delete");

            Transform templates = Child(tool, "panelTemplates", false);
            panels.panelTemplates = templates.gameObject;
            panels.canvasGroupTemplates = templates.gameObject.AddComponent<CanvasGroup>();
            Label(templates, "title", "DialogueTemplates");
            // Kept as a local because it is passed to ToolPrepareLoadScenario further down. The
            // temporary-saved container, by contrast, goes straight to the panels controller.
            Transform containerTemplates = Child(templates, "containerTemplates");
            panels.btnExitTemplates = Btn(templates, "btnExitTemplates", "Cancel");

            Transform tempSaved = Child(tool, "panelTempSaved", false);
            panels.panelTempSaved = tempSaved.gameObject;
            panels.canvasGroupTempSaved = tempSaved.gameObject.AddComponent<CanvasGroup>();
            Label(tempSaved, "title", "btnLoadTemporarySavedScenarios");
            panels.containerTempSaveds = Child(tempSaved, "containerTempSaveds");
            panels.prefabTemplateItem = template.transform;
            panels.btnExitTempSaved = Btn(tempSaved, "btnExitTempSaved", "Cancel");

            // ---------------------------------------------------------------- title and description
            var input = Add<DialogueInputData>(tool, "DialogueInputData");
            // inputPanel is kept for ToolPanelsAnimation. That component shows it while the menu's
            // "create" flag is set and no step panel is active.
            Transform inputPanel = Child(input.transform, "panelDialogueInput", false);
            Label(inputPanel, "title", "DialogueCreation");
            Label(inputPanel, "labelTitle", "LabelTitleDescription");
            input.inputDialogueTitle = Add<TMP_InputField>(inputPanel, "inputDialogueTitle");
            Label(inputPanel, "labelDescription", "LabelDialogueDescription");
            input.inputDialogueDescription = Add<TMP_InputField>(inputPanel, "inputDialogueDescription");
            Info(inputPanel, "InfoDialogueDescription");
            input.btnGoToSelectScene = Btn(inputPanel, "btnGoToSelectScene", "Continue");
            // The cancel button of this step belongs to the panels controller, not to
            // DialogueInputData, and this step gets no home button.
            panels.btnReturnToMenu = Btn(inputPanel, "btnReturnToMenu", "Cancel");

            // ---------------------------------------------------------------- area
            var sceneSelection = Add<DialogueSceneSelection>(tool, "DialogueSceneSelection");
            Transform scenePanel = Child(sceneSelection.transform, "panelSceneSelection");
            sceneSelection.panelSceneSelection = scenePanel.gameObject;
            Label(scenePanel, "title", "SceneSelectionTitle");
            sceneSelection.scroller = Add<Example02>(scenePanel, "scroller");
            sceneSelection.cellsParent = Child(sceneSelection.scroller.transform, "cellsParent");
            // Five cells are built under cellsParent, each with an Image. The scroller's page
            // changes go to SelectScene on the next lines.
            for (int i = 0; i < 5; i++)
            {
                var cell = Add<CellItem>(sceneSelection.cellsParent, "cell");
                cell.img = cell.gameObject.AddComponent<Image>();
            }
            sceneSelection.scroller.OnPageChanged.AddListener(sceneSelection.SelectScene);
            // The cells above are created before this component is added, so they already exist
            // when its Start calls DelayGetCells.
            sceneSelection.scroller.gameObject.AddComponent<ToolCellsReady>().OnCellsReady.AddListener(sceneSelection.DelayGetCells);
            sceneSelection.textSceneName = Text(scenePanel, "textSceneName");
            sceneSelection.btnGoToSelectCharacters = Btn(scenePanel, "btnGoToSelectCharacters", "Continue");
            sceneSelection.btnReturn = Btn(scenePanel, "btnReturn");
            homeButtons.Add(Btn(scenePanel, "btnHome"));

            // ---------------------------------------------------------------- kids
            var kidButton = Prefab<SelectKidButton>("kid");
            kidButton.btnSelect = Btn(kidButton.transform, "btnSelect");
            kidButton.icon = Add<Image>(kidButton.btnSelect.transform, "icon");
            // selectedMark is stored as a GameObject. The GetComponent on the next line reaches
            // the Image just added so that its sprite can be set.
            kidButton.selectedMark = Add<Image>(kidButton.transform, "selectedMark", false).gameObject;
            kidButton.selectedMark.GetComponent<Image>().sprite = Data.Sprite("mark_selected");
            Label(kidButton.transform, "labelName", "InsertName");
            kidButton.inputName = Add<TMP_InputField>(kidButton.transform, "inputName");

            var kidsSelection = Add<DialogueCharactersSelection>(tool, "DialogueCharactersSelection");
            Transform kidsPanel = Child(kidsSelection.transform, "panelCharactersSelection");
            kidsSelection.panelCharactersSelection = kidsPanel.gameObject;
            Label(kidsPanel, "title", "SelectCharactersTitle");
            Label(kidsPanel, "help", "warning_characters_limit");
            kidsSelection.buttonsContainer = Child(kidsPanel, "buttonsContainer");
            kidsSelection.btnKidPrefab = kidButton.transform;
            kidsSelection.btnGoToSelectCharactersPositions = Btn(kidsPanel, "btnGoToSelectCharactersPositions", "Continue");
            kidsSelection.btnReturn = Btn(kidsPanel, "btnReturn");
            homeButtons.Add(Btn(kidsPanel, "btnHome"));

            // ---------------------------------------------------------------- positions
            var positions = Add<DialogueCharactersPositions>(tool, "DialogueCharactersPositions");
            Transform positionsPanel = Child(positions.transform, "panelCharactersPositions");
            positions.panelCharactersPositions = positionsPanel.gameObject;
            Label(positionsPanel, "title", "CharactersViewingPosition");
            Label(positionsPanel, "help", "CharactersViewingPositionHelp");
            positions.rowsContainer = Child(positionsPanel, "rowsContainer");
            // Each row prefab carries one dropdown whose options "1" to "4" sit at indices 0 to 3.
            // That is as many options as there are kid spots made under CharactersController.
            positions.rowPrefab = Prefab<TextMeshProUGUI>("row").transform;
            Add<TMP_Dropdown>(positions.rowPrefab, "dropPosition").AddOptions(new List<string> { "1", "2", "3", "4" });
            positions.btnContinue = Btn(positionsPanel, "btnContinue", "Continue");
            positions.btnReturn = Btn(positionsPanel, "btnReturn");
            homeButtons.Add(Btn(positionsPanel, "btnHome"));

            // ---------------------------------------------------------------- phrases
            var phraseItem = Prefab<PhraseItem>("PhraseItem");
            phraseItem.rectParent = (RectTransform)phraseItem.transform;
            phraseItem.anim = phraseItem.gameObject.AddComponent<Animator>();
            phraseItem.imgBubble = Add<Image>(phraseItem.transform, "imgBubble");
            phraseItem.kidIcon = Add<Image>(phraseItem.transform, "kidIcon");
            phraseItem.textKidName = Text(phraseItem.transform, "textKidName");
            phraseItem.btnPhrase = Btn(phraseItem.transform, "btnPhrase");
            phraseItem.textPhrase = Text(phraseItem.btnPhrase.transform, "textPhrase");
            phraseItem.hoverButtons = Child(phraseItem.transform, "hoverButtons").gameObject;
            phraseItem.btnEdit = Btn(phraseItem.hoverButtons.transform, "btnEdit");
            phraseItem.btnDelete = Btn(phraseItem.hoverButtons.transform, "btnDelete", "Delete");
            phraseItem.sprMain = Data.Sprite("bubble_main");
            phraseItem.sprAlternative = Data.Sprite("bubble_alternative");
            // Chained assignments give the kid name and the phrase text the same color. Main
            // phrases use black, and alternatives use opaque blue (0, 0, 1, 1), the same blue
            // given to alternative tabs below.
            phraseItem.colTextKidMain = phraseItem.colTextPhraseMain = Color.black;
            phraseItem.colTextKidAlternative = phraseItem.colTextPhraseAlternative = new Color(0, 0, 1, 1);

            var phrases = Add<DialoguePhrasesCreation>(tool, "DialoguePhrasesCreation");
            Transform phrasesPanel = Child(phrases.transform, "panelCreatePhrases");
            phrases.panelCreatePhrases = phrasesPanel.gameObject;
            Label(phrasesPanel, "title", "titleCreatePhrases");
            phrases.btnReturn = Btn(phrasesPanel, "btnReturn");
            homeButtons.Add(Btn(phrasesPanel, "btnHome"));
            phrases.btnSaveDialogue = Btn(phrasesPanel, "btnSaveDialogue");
            // The save label and icon are both kept on the component, beside two colors: opaque
            // white for colSaveOn and white at 0.3 alpha for colSaveOff.
            phrases.txtSaveLabel = Label(phrases.btnSaveDialogue.transform, "label", "SaveDialogue");
            phrases.iconSave = Add<Image>(phrases.btnSaveDialogue.transform, "iconSave");
            phrases.iconSave.sprite = Data.Sprite("icon_save");
            phrases.colSaveOn = Color.white;
            phrases.colSaveOff = new Color(1, 1, 1, 0.3f);

            Transform tabs = Child(phrasesPanel, "tabs");
            phrases.tabBackground = Add<Image>(tabs, "tabBackground");
            phrases.sprTabNoPhrases = Data.Sprite("tab_no_phrases");
            phrases.sprTabWithPhrases = Data.Sprite("tab_with_phrases");
            // For i from 0 to 7, the tab, its entries in both tab lists and btnAddAlternative{i}
            // are added in step. Index i in tabDialogueButtons, tabsAlternativeBackrounds and
            // tabsAddAlternatives therefore refers to the same node.
            for (int i = 0; i < ToolNodeTabs; i++)
            {
                var tab = Add<TabDialogueItem>(tabs, "tab" + i);
                tab.btnTab = Btn(tab.transform, "btnTab");
                tab.textTab = Text(tab.btnTab.transform, "textTab");
                tab.tabBorder = Add<Image>(tab.transform, "tabBorder");
                tab.colorBasic = Color.green;
                tab.colorAlternative = new Color(0, 0, 1, 1);
                tab.colorActive = Color.white;
                tab.colorInactive = Color.gray;
                phrases.tabDialogueButtons.Add(tab);
                // The same tab GameObject goes into the background list, so deactivating an entry
                // there deactivates the whole tab with its button.
                phrases.tabsAlternativeBackrounds.Add(tab.gameObject);
                phrases.tabsAddAlternatives.Add(Btn(tabs, "btnAddAlternative" + i, "CreateNewNode"));
            }

            var nodes = Add<BackgroundNodeController>(tool, "BackgroundNodeController");
            nodes.SelectetTabBackgound = Add<Image>(tabs, "SelectetTabBackgound");
            // Enumerable.Range(0, 8) yields 0 to 7, so the list holds tab_node_0 through
            // tab_node_7 in order, and sprite i lines up with tab i above.
            nodes.SelectetTabBackgoundSprites = Enumerable.Range(0, ToolNodeTabs).Select(i => Data.Sprite("tab_node_" + i)).ToList();
            nodes.textNodeID = Text(nodes.SelectetTabBackgound.transform, "textNodeID");
            nodes.alternativeButtons = Child(tabs, "alternativeButtons").gameObject;
            Label(nodes.alternativeButtons.transform, "label", "AlternativePhrases");
            // Beside the tabs, also on the main node, whose deletion is refused with its own warning.
            phrases.btnDeleteAlternative = Btn(tabs, "btnDeleteAlternative", "DeleteNode");
            // Built with the last argument false; apart from this one, only btnPause is made that
            // way.
            phrases.btnCancelNewNodeCreation = Btn(tabs, "btnCancelNewNodeCreation", "CancelAlternativeCreation", false);

            phrases.dialogueLabel = Text(phrasesPanel, "dialogueLabel");
            phrases.btnAddFirstPhrase = Btn(phrasesPanel, "btnAddFirstPhrase", "AddPhraseButton");
            phrases.btnAddNextPhrase = Btn(phrasesPanel, "btnAddNextPhrase", "AddPhraseButton");
            phrases.scrollerPanel = Child(phrasesPanel, "scrollerPanel").gameObject;
            phrases.phrasesContainer = Add<ContentSizeFitter>(phrases.scrollerPanel.transform, "phrasesContainer").transform;
            phrases.phraseItem = phraseItem.transform;
            // The three spacer objects are taken from the shared Prefabs holder, not from this
            // panel.
            phrases.phraseSpaceMain = Child(Prefabs, "spaceMain");
            phrases.phraseSpaceAlternative = Child(Prefabs, "spaceAlternative");
            phrases.phraseSpaceMainToAlternative = Child(Prefabs, "spaceMainToAlternative");

            // The preview has a scene image, a camera RawImage and previous, next and restart
            // buttons. panelFullScreen below repeats each of these under "Full" names, so both
            // sets must be changed together.
            Transform preview = Child(phrasesPanel, "preview");
            Label(preview, "title", "Preview");
            phrases.sceneImage = Add<Image>(preview, "sceneImage");
            phrases.camPreviewImage = Add<RawImage>(preview, "camPreviewImage");
            phrases.btnFullScreen = Btn(preview, "btnFullScreen");
            phrases.buttonsContainer = Child(preview, "buttonsContainer").gameObject;
            phrases.btnPreviewPrevious = Btn(phrases.buttonsContainer.transform, "btnPreviewPrevious");
            phrases.btnPreviewNext = Btn(phrases.buttonsContainer.transform, "btnPreviewNext");
            phrases.btnPreviewRestart = Btn(phrases.buttonsContainer.transform, "btnPreviewRestart");

            Transform full = Child(phrasesPanel, "panelFullScreen", false);
            phrases.panelFullScreen = full.gameObject;
            // The full-screen panel gets a CanvasGroup, as the templates and temporary-saved
            // panels do.
            phrases.canvasGroupFullScreen = full.gameObject.AddComponent<CanvasGroup>();
            phrases.sceneImageFull = Add<Image>(full, "sceneImageFull");
            phrases.camPreviewImageFull = Add<RawImage>(full, "camPreviewImageFull");
            phrases.btnSmallScreen = Btn(full, "btnSmallScreen");
            phrases.btnPreviewPreviousFull = Btn(full, "btnPreviewPreviousFull");
            phrases.btnPreviewNextFull = Btn(full, "btnPreviewNextFull");
            phrases.btnPreviewRestartFull = Btn(full, "btnPreviewRestartFull");

            // ---------------------------------------------------------------- a phrase
            var kidItem = Prefab<KidItemAtaka>("KidItemAtaka");
            kidItem.icon = Add<Image>(kidItem.transform, "icon");
            kidItem.textName = Text(kidItem.transform, "textName");

            var dropValue = Prefab<DropValue>("DropValue");
            dropValue.btnSelect = Btn(dropValue.transform, "btnSelect");
            dropValue.label = Text(dropValue.btnSelect.transform, "label");
            dropValue.localeItem = dropValue.label.gameObject.AddComponent<LocaleItem>();

            var phrasePanel = Add<PhrasePanel>(tool, "PhrasePanel");
            Transform phrasePanelUI = Child(phrasePanel.transform, "panelNewPhrase");
            phrasePanel.panelNewPhrase = phrasePanelUI.gameObject;
            phrasePanel.btnCloseFromBackground = Btn(phrasePanelUI, "btnCloseFromBackground");
            Label(phrasePanelUI, "title", "NewPhrase");
            phrasePanel.scrollSnapKids = Add<ScrollSnap>(phrasePanelUI, "scrollSnapKids");
            // One chained assignment makes kidContainer both the ScrollSnap's content and the
            // transform phrasePanel keeps for kid items. Kid items placed there are what the
            // scroll snap pages through.
            phrasePanel.kidContainer = phrasePanel.scrollSnapKids.content = Child(phrasePanel.scrollSnapKids.transform, "kidContainer");
            phrasePanel.prefabKidItem = kidItem.transform;
            phrasePanel.kidName = Add<TMP_InputField>(phrasePanelUI, "kidName");
            phrasePanel.btnEditName = Btn(phrasePanelUI, "btnEditName", "EditNames");
            Label(phrasePanelUI, "labelPhrase", "PhraseText");
            phrasePanel.inputPhraseText = Add<TMP_InputField>(phrasePanelUI, "inputPhraseText");
            Info(phrasePanelUI, "InfoPhraseText");

            // The dropdowns' components stay awake beside the panel; their parts are in it.
            Transform body = Child(phrasePanelUI, "body");
            Label(body, "label", "BodyAnimation");
            // DropdownBody, DropdownFace and DropdownLook all take the same DropValue prefab. Each
            // keeps its selected-value text in a list that gets a single entry here.
            var dropBody = Add<DropdownBody>(tool, "DropdownBody");
            dropBody.btnBodyDropdownShow = Btn(body, "btnBodyDropdownShow");
            dropBody.dropBodySelectedLabels.Add(Text(dropBody.btnBodyDropdownShow.transform, "selected"));
            dropBody.DropPanel_Body = Child(body, "DropPanel_Body").gameObject;
            dropBody.btnBodyDropdownHide = Btn(dropBody.DropPanel_Body.transform, "btnBodyDropdownHide");
            dropBody.bodyValuesContainer = Child(dropBody.DropPanel_Body.transform, "bodyValuesContainer");
            dropBody.prefabDropValue = dropValue.transform;

            Transform face = Child(phrasePanelUI, "face");
            Label(face, "label", "FacialExpression");
            var dropFace = Add<DropdownFace>(tool, "DropdownFace");
            dropFace.btnFaceDropdownShow = Btn(face, "btnFaceDropdownShow");
            dropFace.dropFaceSelectedLabels.Add(Text(dropFace.btnFaceDropdownShow.transform, "selected"));
            dropFace.DropPanel_Face = Child(face, "DropPanel_Face").gameObject;
            dropFace.btnFaceDropdownHide = Btn(dropFace.DropPanel_Face.transform, "btnFaceDropdownHide");
            dropFace.faceValuesContainer = Child(dropFace.DropPanel_Face.transform, "faceValuesContainer");
            dropFace.prefabDropValue = dropValue.transform;

            Label(face, "labelWeight", "FacialWeight");
            phrasePanel.sliderFacialWeight = Add<Slider>(face, "sliderFacialWeight");
            // Starts at 0.9, which lies inside a Slider's default 0 to 1 range, since no min or
            // max is set here.
            phrasePanel.sliderFacialWeight.value = 0.9f;

            Transform look = Child(phrasePanelUI, "look");
            Label(look, "label", "LookDirection");
            var dropLook = Add<DropdownLook>(tool, "DropdownLook");
            dropLook.btnLookDropdownShow = Btn(look, "btnLookDropdownShow");
            dropLook.dropLookSelectedLabels.Add(Text(dropLook.btnLookDropdownShow.transform, "selected"));
            dropLook.DropPanel_Look = Child(look, "DropPanel_Look").gameObject;
            dropLook.btnLookDropdownHide = Btn(dropLook.DropPanel_Look.transform, "btnLookDropdownHide");
            dropLook.lookValuesContainer = Child(dropLook.DropPanel_Look.transform, "lookValuesContainer");
            dropLook.prefabDropValue = dropValue.transform;

            phrasePanel.btnAddAtakaToDialogue = Btn(phrasePanelUI, "btnAddAtakaToDialogue", "AddPhraseToDialogueButton");
            phrasePanel.btnCloseAtaka = Btn(phrasePanelUI, "btnCloseAtaka", "Cancel");

            // ---------------------------------------------------------------- the kids in the scene
            var characters = Add<CharactersController>(tool, "CharactersController");
            characters.cameraKid = Child(characters.transform, "cameraKid");
            for (int i = 0; i < 4; i++)
            {
                Transform spot = Child(characters.transform, "kidSpot" + (i + 1));
                // Spots are placed in world space 2 units apart: kidSpot1 at x -3, kidSpot2 at -1,
                // kidSpot3 at 1 and kidSpot4 at 3, all with y and z at 0.
                spot.position = new Vector3(-3f + 2f * i, 0, 0);
                characters.kidSpots.Add(spot);
            }

            // Assigned only after the last of the four home buttons has been added to the list.
            panels.homeButtons = homeButtons;

            // What the menu's and the load panel's animations show and hide from their flags.
            var animation = tool.gameObject.AddComponent<ToolPanelsAnimation>();
            animation.animMenu = panels.animMenu;
            animation.menu = panels.panelMenu;
            animation.dialogueInput = inputPanel.gameObject;
            animation.coveringPanels = new List<GameObject> { scenePanel.gameObject, kidsPanel.gameObject, positionsPanel.gameObject, phrasesPanel.gameObject };
            animation.animLoadPanel = panels.animLoadPanel;
            animation.loadPanel = load.gameObject;

            // ---------------------------------------------------------------- templates
            var prepare = Add<ToolPrepareLoadScenario>(tool, "ToolPrepareLoadScenario");
            // Each language list gets exactly one template, loaded by its code. The Greek one goes
            // into the unsuffixed templates list.
            prepare.templates.Add(Data.Template("gr"));
            prepare.templatesEnglish.Add(Data.Template("en"));
            prepare.templatesTURKISH.Add(Data.Template("tr"));
            prepare.templatesFRENCH.Add(Data.Template("fr"));
            prepare.templatesPORTUGUESE.Add(Data.Template("pt"));
            prepare.templatesSPANISH.Add(Data.Template("es"));
            prepare.templatesGERMAN.Add(Data.Template("de"));
            prepare.containerTemplates = containerTemplates;
            // This is the same template prefab given to the temporary-saved list, and the
            // container comes from the templates panel.
            prepare.prefabTemplateItem = template.transform;

            // ---------------------------------------------------------------- language
            var language = Add<PanelLanguage>(tool, "PanelLanguage");
            language.btnSelectLang = Btn(language.transform, "btnSelectLang");
            language.textSelectedLanguage = Text(language.btnSelectLang.transform, "textSelectedLanguage");
            language.imageBookmark = Add<Image>(language.transform, "imageBookmark");
            // Only the Greek and English bookmark sprites are set here.
            language.iconBookmarkGreek = Data.Sprite("bookmark_gr");
            language.iconBookmarkEnglish = Data.Sprite("bookmark_en");
            language.container = Child(language.transform, "container", false).gameObject;
            // Language buttons use Text instead of Label. Each shows a fixed name written in its
            // own language, and no LocaleItem changes it when the language switches.
            Button LanguageButton(string name, string text)
            {
                Button b = Btn(language.container.transform, name);
                Text(b.transform, "label", text);
                return b;
            }
            language.btnGreek = LanguageButton("btnGreek", "Ελληνικά");
            language.btnEnglish = LanguageButton("btnEnglish", "English");
            language.btnTurkish = LanguageButton("btnTurkish", "Türkçe");
            language.btnFrench = LanguageButton("btnFrench", "Français");
            language.btnPortuguese = LanguageButton("btnPortuguese", "Português");
            language.btnSpanish = LanguageButton("btnSpanish", "Español");
            language.btnGerman = LanguageButton("btnGerman", "Deutsch");

            // ---------------------------------------------------------------- screen
            Add<ScreenHandler>(tool, "ScreenHandler");
            Button resize = Btn(tool, "btnResize");
            var resizeIcon = resize.gameObject.AddComponent<ButtonResizeIconChanger>();
            resizeIcon.btnTrigger = resize;
            resizeIcon.sprFull = Data.Sprite("icon_full_screen");
            resizeIcon.sprMini = Data.Sprite("icon_window");
            // The button's image starts as resizeIcon.sprFull.
            resize.image.sprite = resizeIcon.sprFull;

            var resolution = Add<ScreenResolutionController>(tool, "ScreenResolutionController");
            resolution.txt = Text(resolution.transform, "txt");
            // The CanvasScaler is added to the tool root object and handed to the resolution
            // controller.
            resolution.canvasScaler = tool.gameObject.AddComponent<CanvasScaler>();

            // ---------------------------------------------------------------- help video
            var video = Add<VideoHelpController>(tool, "VideoHelpController");
            video.btnHelpShow = Btn(video.transform, "btnHelpShow");
            video.background = Add<CanvasGroup>(video.transform, "background", false);
            Transform help = video.background.transform;
            Label(help, "title", "help_instructions");
            video.videoplayer = Add<VideoPlayer>(help, "videoplayer");
            // Builds a 1920 by 1080 render texture named "helpVideo"; a depth of 0 in Unity's
            // RenderTexture constructor means it has no depth buffer.
            video.renderTexture = new RenderTexture(1920, 1080, 0) { name = "helpVideo" };
            video.btnPlay = Btn(help, "btnPlay");
            video.btnPause = Btn(help, "btnPause", active: false);
            video.sliderVideoBarDuration = Add<Slider>(help, "sliderVideoBarDuration");
            // The slider's press, drag and release go through ToolPointerEvents to the video
            // controller's three drag handlers, in that order.
            var drag = video.sliderVideoBarDuration.gameObject.AddComponent<ToolPointerEvents>();
            drag.OnDown.AddListener(video.OnDragSliderStart);
            drag.OnDrag.AddListener(video.OnDragSliderHold);
            drag.OnUp.AddListener(video.OnDragSliderEnd);
            video.btnCloseHelp = Btn(help, "btnCloseHelp");

            // ---------------------------------------------------------------- voices
            var sound = Add<Tool.SoundManager>(tool, "SoundManager");
            sound.sourceVoice = Add<AudioSource>(sound.transform, "sourceVoice");
            sound.sourceSound = Add<AudioSource>(sound.transform, "sourceSound");
        }
    }

    /// <summary>
    /// What the tool's animations do from their animator flags: the menu's "create" shows the
    /// title and description panel in place of the menu, the load panel's "show" shows the load
    /// panel. The full-screen panels of the later steps cover the menu and the title panel.
    /// </summary>
    public class ToolPanelsAnimation : MonoBehaviour
    {
        public Animator animMenu;
        public GameObject menu;
        public GameObject dialogueInput;
        /// <summary>
        /// Starts empty; with no panels listed, covered is false and only the "create" flag decides
        /// between the menu and the title panel.
        /// </summary>
        public List<GameObject> coveringPanels = new List<GameObject>();
        public Animator animLoadPanel;
        public GameObject loadPanel;

        private void LateUpdate()
        {
            // Recomputed every frame in LateUpdate, after Update callbacks have run. A SetActive
            // on menu, dialogueInput or loadPanel made elsewhere is overwritten by the next
            // LateUpdate.
            bool create = animMenu.GetBool("create");
            bool covered = coveringPanels.Any(p => p.activeSelf);
            // With create false and no covering panel active, the menu is on and the title panel
            // is off. With create true the two are reversed, and any active covering panel turns
            // both off.
            menu.SetActive(!create && !covered);
            dialogueInput.SetActive(create && !covered);
            // The load panel follows only its own animator's "show" flag and ignores the covering
            // panels.
            loadPanel.SetActive(animLoadPanel.GetBool("show"));
        }
    }

    /// <summary>The scene scroller's callback once its cells exist (the asset raises it after building them).</summary>
    public class ToolCellsReady : MonoBehaviour
    {
        public UnityEvent<int> OnCellsReady = new UnityEvent<int>();

        private void Start()
        {
            // Start runs once, before the object's first Update, and passes the count of the
            // object's direct children to every listener.
            OnCellsReady.Invoke(transform.childCount);
        }
    }

    /// <summary>The inspector's pointer event triggers of an object: down, drag and up.</summary>
    public class ToolPointerEvents : MonoBehaviour
    {
        public UnityEvent OnDown = new UnityEvent();
        public UnityEvent OnDrag = new UnityEvent();
        public UnityEvent OnUp = new UnityEvent();

        /// <summary>
        /// Unity sends these mouse messages. Each one forwards to its UnityEvent with no arguments,
        /// so listeners get no pointer data.
        /// </summary>
        private void OnMouseDown() => OnDown.Invoke();
        private void OnMouseDrag() => OnDrag.Invoke();
        private void OnMouseUp() => OnUp.Invoke();
    }
}
