/*
 * Drives a dialogue-authoring screen in three stages. The first is a description panel where the
 * selected characters are named and a title and description are typed. The second is a phrase
 * panel where phrases (jAtaka) are created, edited and deleted, laid out per character column or
 * as one story list. The third is a playback panel that steps through the phrases of the selected
 * node. The list `atakes` and `currentDialogue` hold the model, and the cards in `atakaItems` and
 * the tabs in `tabsItems` mirror it; the cards are rebuilt whenever a node is announced through
 * Eventer.OnDialogueNodeSelected. Node 0 is the main path, and an alternative node starts from a
 * chosen phrase and inherits the phrases before it. Start must run first to wire buttons and
 * events; LoadScenario or TryToOpenAtakesCreation fill the model, and SaveScenarioDialogue hands
 * it to ToolScenarioCreationHolder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single scene component reached through Instance; all editing state lives in its fields, so only
/// one copy is meant to exist, which Awake enforces.
/// </summary>
public class ToolDialogueCreation : MonoBehaviour
{
    /// <summary>
    /// When true, ApplyCustomKidName rewrites every typed name in en-US title case before passing
    /// it on, so "anna" becomes "Anna"; words typed entirely in capitals are left as they are by
    /// ToTitleCase.
    /// </summary>
    public bool capitalizeFistLetterOfName = true;

    /// <summary>
    /// The dropdown index equals the enum value, and that integer is what a phrase stores in
    /// body_animation, so reordering members changes the meaning of saved phrases. Member names are
    /// also used as localization keys and are converted by name through AsBodyAnimEnum.
    /// </summary>
    public enum AnimationBody
    {
        IDLE_1,
        IDLE_2,
        IDLE_3,
        IDLE_HAPPY,
        IDLE_SAD,
        IDLE_ANGRY,
        IDLE_TIRED,
        IDLE_AFRAID,
        IDLE_EMBARRASED,
        LAUGH,
        CLAP,
        VICTORY_1,
        VICTORY_2,
        CRY,
        SCREAM,
        DEFEAT_1,
        DEFEAT_2,
        SNEEZE,
        WAVE,
        SALUTE_1,
        SALUTE_2,
        TELL_OFF,
        SIT_IDLE_1,
        SIT_IDLE_2
    }

    /// <summary>
    /// Same contract as AnimationBody: the dropdown index is the stored facial_expression value,
    /// and the member name is both the localization key and the text given to AsFacialAnimEnum.
    /// </summary>
    public enum FacialExpression
    {
        NEUTRAL,
        HAPPY,
        SAD,
        ANGRY,
        AMAZED,
        DISGUST,
        NUMB
    }

    /// <summary>
    /// Assigned in Awake; the other singletons used here (CharacterSelection,
    /// ToolScenarioCreationHolder, ToolWarningPanel, LocalizationManager) are read the same way
    /// through their Instance.
    /// </summary>
    public static ToolDialogueCreation Instance { get; private set; }

    [Space]
    public bool allowKidsToSayTheirName;

    [Space]
    public EnumsHolder.ToolState toolState;

    [Space]
    public EnumsHolder.DialogueViewType DialogueViewType;

    //----------------------------------------------------------------------------------
    //                  DIALOGUE EDIT PANEL

    [Space]
    [Header("[---- Dialogue Edit Panel ----]")]
    public GameObject panel;
    public GameObject infoDialogueDescription;
    public RawImage sceneImage;
    public RawImage previewImage;
    public Button btnCreateAtakes;
    public Button btnReturn;
    public Button btnMenu;
    public Button btnSaveScenarioDialogue;
    public TMP_InputField inputDescriptionTitle;
    public TMP_InputField inputDescription;
    public TextMeshProUGUI txtSceneName;
    public TextMeshProUGUI txtKidsNames;

    //----------------------------------------------------------------------------------
    //                        ATAKES CREATION PANEL
    [Space]
    [Header("[---- ATAKES Creation Panel ----]")]
    public GameObject panelAtakes;
    public RawImage atakesPanelSceneImage;

    public Button btnAddAtaka;

    public Button btnReturnToDialogueEditing;
    public Button btnEditDialogueDescription;

    public Button btnReturnFromAtakesToMenu;
    public Button btnResetDeleteCreatedAtakes;

    public Button btnToggleAttakesView;

    [Space]
    public List<TMP_InputField> inputNames = new List<TMP_InputField>();
    public List<RawImage> kidPreviews = new List<RawImage>();
    public List<string> currentDialogueKidNames = new List<string>();
    /// <summary>
    /// Column headers; which name goes into which header depends on the character count, as set in
    /// SetupCharactersGUI.
    /// </summary>
    public List<TextMeshProUGUI> kidNamestexts;
    /// <summary>
    /// Per-column add buttons; with two characters only buttons 1 and 2 get listeners.
    /// </summary>
    public List<Button> kidAddNewAtakaBtns = new List<Button>();
    /// <summary>
    /// One tab per dialogue node, looked up by the node's ID rather than by list position.
    /// </summary>
    public List<TabDialogueItem> tabsItems = new List<TabDialogueItem>();

    [Space]
    public Transform cameraKidPreview;
    public GameObject cameraDialogueKids;

    //----------------------------------------------------------------------------------
    //                        ININCIATL
    [Header("[---- TABS Panel ----]")]
    public Transform tabsContainer;
    public ScrollRect scrollTabs;
    public Transform tabPrefab;
    public Button btnCreateNewNode;
    public Button btnDeleteCurrentNode;

    /// <summary>
    /// Holds a node ID, not a list index; 0 is the main node. New phrases receive this ID and
    /// JustDeleteNode removes it from phrases.
    /// </summary>
    public int currentDialogueNodeIndex;
    /// <summary>
    /// Shown while the user is asked to pick the phrase where a new alternative node begins, and
    /// hidden again in OnAtakaNodeStartSelected.
    /// </summary>
    public GameObject selectAtakaForNewNodeWarning;
    
    [Header("[---- NEW ATAKA Panel ----]")]
    public Color colAlternative;
    public Image iconAtakas;
    public GameObject panelNewAtaka;

    [Header("[---- Atakes PREFABS")]
    public Transform atakaItemPrefab;
    public Transform atakaItemNullPrefab;
    public Transform commonContainer;
    public GameObject commonSpace;
    public GameObject kidsPreviewBack;

    public GameObject dropdownCharactersContainer;
    public Transform kid_1_atakes_container;
    public Transform kid_2_atakes_container;
    public Transform kid_3_atakes_container;
    public Transform kid_4_atakes_container;

    [Header("[--- Buttons")]
    public Button btnSaveAtaka;

    public Button btnResetAtaka;
    public Button btnDeleteAtaka;
    public Button btnCloseAtaka;

    /// <summary>
    /// Destroyed and cleared by DeletePreviewAlternativeItems on every preview restart and every
    /// preview step.
    /// </summary>
    List<Transform> previewAlternativeItems = new List<Transform>();

    [Space]
    public TextMeshProUGUI textAtakesView;

    public RectTransform verticalAtakesView;

    [Space]
    public TextMeshProUGUI textAtakaID;
    public TMP_InputField inputAtakaText;
    public TMP_Dropdown dropdownCharacters;
    public TMP_Dropdown dropdownBodyAnimations;
    public TMP_Dropdown dropdownFacialExpressions;
    public TMP_Dropdown dropdownLookAtDirection;
    public Slider sliderFacialWeight;
    public RawImage kidPreview;

    //----------------------------------------------------------------------------------
    //                          PLAYBACK
    [Space]
    [Header("[---- Playback Elements ----]")]
    public GameObject panelPlayback;

    public GameObject cameraPlayback;
    public Button btnClosePreview;
    public Button btnOpenPreview;
    public Button btnNextStep;
    public Button btnPreviousStep;
    public Button btnPreviewReset;

    /// <summary>
    /// -1 before the first step of a preview; NextPreviewAtaka and PreviousPreviewAtaka move it and
    /// clamp it.
    /// </summary>
    [SerializeField] int previewAtakaIndex;
    [Space] public Transform previewContainerAlternatives;
    public Transform previewAlternativeItemPrefab;

    /// <summary>
    /// Phrases of the current node in the order they stand in `atakes`, rebuilt by RestartPreview.
    /// </summary>
    List<jAtaka> atakesPreview = new List<jAtaka>();

    //----------------------------------------------------------------------------------
    //                          INITIAL

    [Space]
    [SerializeField] jDialogue currentDialogue;

    /// <summary>
    /// Every phrase of every node; a phrase belongs to each node whose ID is in its
    /// dialogue_node_ids, so one phrase object can be shared by several nodes. LoadScenario assigns
    /// the scenario's list itself rather than a copy.
    /// </summary>
    [SerializeField] List<jAtaka> atakes = new List<jAtaka>();

    /// <summary>
    /// The phrase shown in the edit panel: the stored phrase while editing, otherwise a fresh
    /// jAtaka that ResetAtakaCurrentGUI creates.
    /// </summary>
    [SerializeField] jAtaka atakaNow;
    /// <summary>
    /// Remembered between the delete confirmation in DeleteAtaka and JustDeleteMainAtaka, which
    /// runs only if the user confirms.
    /// </summary>
    jAtaka atakaToDelete;

    /// <summary>
    /// When true, CreateAtakaItem puts a blank placeholder in every other character's column
    /// instead of re-sorting the card's column.
    /// </summary>
    [Space] public bool modeEmptyAtakes = true;

    /// <summary>
    /// Character names in dropdown order. A name's index here is the character index that
    /// GetKidAtakesContainer turns into a column, and LoadScenario and OpenPanelAtakesCreation
    /// replace it with the name list itself.
    /// </summary>
    List<string> stringOptions = new List<string>();

    public List<ToolAtakaItem> atakaItems = new List<ToolAtakaItem>();

    /// <summary>
    /// True from EditAtaka until save, close or delete; while true, EditAtaka ignores further
    /// requests and SaveAtaka updates atakaNow instead of adding a new phrase.
    /// </summary>
    [SerializeField] bool isEditingAtaka;
    /// <summary>
    /// Number proposed for the next new phrase, from GetPrepareNewAtakaIndex; SaveAtaka uses its
    /// text as the new ataka_id.
    /// </summary>
    [SerializeField] int atakaIndex;

    public List<TextMeshProUGUI> textTitlesColor = new List<TextMeshProUGUI>();
    /// <summary>
    /// Character that receives animation, expression and text changes from the edit panel; it
    /// follows the character dropdown and, during playback, the speaking character.
    /// </summary>
    [SerializeField] Character atakaCharacterNow;

    /// <summary>
    /// Slider value applied to the face and stored, rounded to two decimals, in
    /// facial_expression_weight.
    /// </summary>
    float facialWeightNow;

    bool m_IsStoryView;

    /// <summary>
    /// A second copy destroys only this component, not its GameObject, and returns before it can
    /// overwrite Instance.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Returns null when no tab holds a node with that ID.
    /// </summary>
    TabDialogueItem GetTab(int nodeID)
    {
        return tabsItems.Find(b => b.dialogueNode.ID == nodeID);
    }

    /// <summary>
    /// Removes the tab from the list only; JustDeleteNode calls DeleteTab on the tabs before this.
    /// </summary>
    void RemoveTab(int nodeID)
    {
        var tab = GetTab(nodeID);
        if (tab != null && tabsItems.Contains(tab))
        {
            tabsItems.Remove(tab);
        }
    }

    /// <summary>
    /// Wires every button and event, then resets the model and hides both panels, so nothing is
    /// visible until ShowPanel or LoadScenario runs.
    /// </summary>
    void Start()
    {
        btnToggleAttakesView.onClick.AddListener(ToggleAtakesView);
        textAtakesView.text = GetAnimationText(AnimationKeys.AtakesViewPerCharacter);

        btnOpenPreview.onClick.AddListener(OpenPreviewPanel);
        if(btnClosePreview) btnClosePreview.onClick.AddListener(ClosePreviewPanel);

        btnNextStep.onClick.AddListener(NextPreviewAtaka);
        btnPreviousStep.onClick.AddListener(PreviousPreviewAtaka);
        btnPreviewReset.onClick.AddListener(RestartPreview);

        btnResetDeleteCreatedAtakes.onClick.AddListener(DeleteAtakesWarning);

        btnReturn.onClick.AddListener(ReturnToCharacterSelection);
        btnMenu.onClick.AddListener(GoToMenu);

        btnCreateAtakes.onClick.AddListener(TryToOpenAtakesCreation);

        btnSaveScenarioDialogue.onClick.AddListener(SaveScenarioDialogue);

        btnAddAtaka.onClick.AddListener(() => CreateNewAtaka());
        btnResetAtaka.onClick.AddListener(ResetAtakaCurrentGUI);
        btnDeleteAtaka.onClick.AddListener(DeleteAtaka);
        btnSaveAtaka.onClick.AddListener(SaveAtaka);
        btnCloseAtaka.onClick.AddListener(CloseNewAtakaPanel);

        btnEditDialogueDescription.onClick.AddListener(ReturnToDialogueEditing);
        btnReturnToDialogueEditing.onClick.AddListener(ReturnToDialogueEditing);

        btnReturnFromAtakesToMenu.onClick.AddListener(GoToMenu);

        ResetData();

        panel.SetActive(false);
        panelAtakes.SetActive(false);

        // Listeners must be attached before any code sets these controls, because later
        // assignments to their values call these handlers.
        inputDescription.onValueChanged.AddListener(b => { CheckInputDesc(); });
        inputDescriptionTitle.onValueChanged.AddListener(b => { CheckInputDesc(); });
        inputAtakaText.onEndEdit.AddListener(b => { CheckInputAtaka(); });
        inputAtakaText.onSubmit.AddListener(b => { CheckInputAtaka(); });
        dropdownCharacters.onValueChanged.AddListener(b => { SelectCharacterForAtaka(); });
        dropdownBodyAnimations.onValueChanged.AddListener(b => { ApplyBodyAnimation(); });
        dropdownFacialExpressions.onValueChanged.AddListener(b => { ApplyFacialExpression(); });
        sliderFacialWeight.onValueChanged.AddListener(b => { GetFacialWeight(); });

        // Filling the dropdowns here makes option indices match the enum values before any phrase
        // is edited.
        SetAnimationDropdowns();

        // These are static events, so the subscriptions outlive this object unless OnDestroy
        // removes them.
        ToolEvents.OnReturnToMenu += ResetData;
        ToolEvents.OnAtakaEdit += EditAtaka;
        Eventer.OnScenarioSaved += OnScenarioSaved;
        Eventer.OnLanguageChanged += OnLanguageChanged;

        Eventer.OnDialogueNodeSelected += OnDialogueNodeSelected;
        ToolEvents.OnAtakaNodeStartSelected += OnAtakaNodeStartSelected;

        for (int i = 0; i < inputNames.Count; i++)
        {
            // A copy per iteration so each listener keeps its own position instead of sharing the
            // loop variable.
            var index = i;
            inputNames[index].onEndEdit.AddListener(b =>
            {
                ApplyCustomKidName(index);
            });
        }

        btnCreateNewNode.onClick.AddListener(CreateNewAlternativeDialogueNode);
        btnDeleteCurrentNode.onClick.AddListener(DeleteNode);
    }

    /// <summary>
    /// Mirrors the static subscriptions made in Start so a destroyed component is no longer called
    /// by those events.
    /// </summary>
    void OnDestroy()
    {
        ToolEvents.OnReturnToMenu -= ResetData;
        ToolEvents.OnAtakaEdit -= EditAtaka;
        Eventer.OnScenarioSaved -= OnScenarioSaved;
        Eventer.OnLanguageChanged -= OnLanguageChanged;

        Eventer.OnDialogueNodeSelected -= OnDialogueNodeSelected;
        ToolEvents.OnAtakaNodeStartSelected -= OnAtakaNodeStartSelected;
    }

    void CheckShowButtonCreatNewNode()
    {
        
    }

    /// <summary>
    /// Rebuilds the cards from the model for the chosen node. With node 2 selected, the cards shown
    /// are the phrases whose dialogue_node_ids contain 2, including those inherited from the main
    /// path. Distinct drops repeated references to the same phrase object.
    /// </summary>
    void OnDialogueNodeSelected(jDialogueNode node)
    {
        List<jAtaka> akts = atakes.FindAll(b => b.dialogue_node_ids.Contains(node.ID));
        akts = akts.Distinct().ToList();
        DestroyGuiAttakesItems();
        CreateGuiAtakesItems(akts);
        // Set after the cards are rebuilt and before RestartPreview, which reads this ID to pick
        // the phrases to play.
        currentDialogueNodeIndex = node.ID;

        if (toolState == EnumsHolder.ToolState.PLAYBACK)
        {
            RestartPreview();
        }

        // Every card in an alternative node takes the alternative colour, inherited phrases
        // included; the main node keeps the default colour.
        if (node.ID != 0)
        {
            atakaItems.ForEach(b => { b.SetAlternativeColor(); });
        }

        CheckShowButtonCreatNewNode();
    }

    /// <summary>
    /// Begins creating an alternative node. When an alternative node is open and more than one tab
    /// exists, it first switches to the main node so the user picks the branching phrase from the
    /// main path; then it needs at least two phrases in total before asking for the pick.
    /// </summary>
    void CreateNewAlternativeDialogueNode()
    {
        if (currentDialogueNodeIndex > 0 && tabsItems.Count > 1)
        {
            Eventer.OnDialogueNodeSelected?.Invoke(tabsItems[0].dialogueNode);
        }

        if (atakes.Count <= 1)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.new_node_few_phrases), null, CancelNoAction);
            return;
        }

        {
            WaitUserToSelectAtakaForNewNodeToBegin();
        }
    }

    /// <summary>
    /// Closes the edit panel and raises ToolEvents.OnEnableAtakesButtonSelectForNode; creation
    /// continues only when OnAtakaNodeStartSelected receives the picked phrase's ID.
    /// </summary>
    void WaitUserToSelectAtakaForNewNodeToBegin()
    {
        CloseNewAtakaPanel();
        ToolEvents.OnEnableAtakesButtonSelectForNode?.Invoke();
        selectAtakaForNewNodeWarning.SetActive(true);
        return;
    }

    /// <summary>
    /// Ends the picking mode through ToolEvents.OnDisableAtakesButtonSelectForNode, hides the
    /// prompt, then builds the node.
    /// </summary>
    void OnAtakaNodeStartSelected(int atakaID)
    {
        Debug.LogWarning("OnAtakaNodeStartSelected = " + atakaID);
        ToolEvents.OnDisableAtakesButtonSelectForNode?.Invoke();
        selectAtakaForNewNodeWarning.SetActive(false);
        NewNodeCreation(atakaID);
    }

    /// <summary>
    /// Creates an alternative node that starts at the picked phrase. Picking phrase 4 gives
    /// lastAtakaID 3, so every phrase in `atakes` with ID 3 or lower, whichever node it is in, also
    /// joins the new node. The new node takes the first free ID from the dialogue, gets a tab and
    /// is then selected.
    /// </summary>
    void NewNodeCreation(int atakaID)
    {
        // First, we have to duplicate previous phrases

        if (Application.isEditor)
        {
            Debug.LogWarningFormat("NewNodeCreation {0} from ataka ", atakaID);
        }

        int lastAtakaID = atakaID - 1;
        var commonAtakas = atakes.FindAll(b => b.ID <= lastAtakaID);
        currentDialogueNodeIndex = currentDialogue.GetFirstAvailableNodeID();
        var newTab = Instantiate(tabPrefab, tabsContainer).GetComponent<TabDialogueItem>();
        var node = new jDialogueNode
        {
            ID = currentDialogueNodeIndex,
            Type = EnumsHolder.DialogueNodeType.ALTERNATIVE
        };
        currentDialogue.AddNode(node);
        node.ID = currentDialogueNodeIndex;
        newTab.InitTab(node);
        tabsItems.Add(newTab);

        // Sharing the earlier phrases is done by adding the node ID to them, not by copying them,
        // so later edits to those phrases show in both nodes.
        commonAtakas.ForEach(b => { b.AddNodeID(currentDialogueNodeIndex); });

        // Go to new created Node
        Eventer.OnDialogueNodeSelected?.Invoke(node);

        // Scrolls only when the new ID is the last index of the node list, for example nodes 0, 1
        // and 2 plus new ID 3 with a count of 4. Invoke finds the method by its name string, so a
        // rename must change this string too.
        if (currentDialogueNodeIndex == currentDialogue.nodes.Count - 1)
        {
            Invoke("MoveScrollTabsToTheEnd", 0.5f);
        }
    }

    void MoveScrollTabsToTheEnd()
    {
        // (1, 0) is the right end of a horizontal scroll, where the newest tab sits.
        scrollTabs.normalizedPosition = new Vector2(1, 0);
    }

    /// <summary>
    /// Lets each tab destroy itself, then empties the list even when it was already empty.
    /// </summary>
    void DestroyAllNodeTabs()
    {
        if (tabsItems.Count > 0)
        {
            tabsItems.ForEach(b => { b.DestroyTab(); });
        }

        tabsItems.Clear();
    }

    /// <summary>
    /// Builds one tab per node, each on a new node object carrying only the ID and a Type derived
    /// from it (0 is MAIN, any other is ALTERNATIVE). It then selects the first node of
    /// currentDialogue, which rebuilds the cards. With no nodes it stops after removing the old
    /// tabs.
    /// </summary>
    void CreateAllTabsForDialogue(jDialogue dialogue)
    {
        DestroyAllNodeTabs();

        if (dialogue.nodes.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < dialogue.nodes.Count; i++)
        {
            int nodeToCreate = dialogue.nodes[i].ID;
            var newTab = Instantiate(tabPrefab, tabsContainer).GetComponent<TabDialogueItem>();
            var node = new jDialogueNode()
            {
                ID = nodeToCreate,
                Type = nodeToCreate == 0 ? EnumsHolder.DialogueNodeType.MAIN : EnumsHolder.DialogueNodeType.ALTERNATIVE
            };
            newTab.InitTab(node);
            tabsItems.Add(newTab);
        }

        currentDialogueNodeIndex = 0;
        Eventer.OnDialogueNodeSelected?.Invoke(currentDialogue.nodes[0]);
    }

    /// <summary>
    /// Node 0 can never be deleted. Other nodes ask for confirmation with the node ID inserted into
    /// the warning text, and JustDeleteNode runs only on confirm.
    /// </summary>
    void DeleteNode()
    {
        if (currentDialogueNodeIndex == 0)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.DeleteBasicNodeWarning), null, CancelNoAction);
            return;
        }

        var msg = string.Format(GetWarningText(Warnings.DeleteNodeWarning), currentDialogueNodeIndex);
        ToolWarningPanel.Instance.ShowError(msg, JustDeleteNode, CancelNoAction);
    }

    /// <summary>
    /// Removes the current node. Phrases that belong only to this node are deleted, and shared ones
    /// just lose the ID. With phrase A in nodes {0, 2} and phrase B in {2}, deleting node 2 removes
    /// B and leaves A in {0}. Tabs, the dialogue's node entry and the selection follow, and the
    /// first remaining node is shown.
    /// </summary>
    void JustDeleteNode()
    {
        var nodeID = currentDialogueNodeIndex;

        // The first filter keeps phrases in exactly one node and the second keeps those whose
        // single node is this one.
        var akts = atakes.FindAll(x => x.dialogue_node_ids.Count == 1).FindAll(x => x.dialogue_node_ids.Contains(nodeID));

        // Only the first card is checked: when it belongs to the deleted node, the visible cards
        // are this node's and are destroyed before their phrases go.
        if (atakaItems.Count > 0 && atakaItems[0].atakaClass.dialogue_node_ids.Contains(nodeID))
        {
            DestroyGuiAttakesItems();
        }

        foreach (var aka in akts)
        {
            if (atakes.Contains(aka))
            {
                atakes.Remove(aka);
            }
        }
        // List.Remove drops a single occurrence of the ID from each phrase and does nothing for
        // phrases that lack it.
        atakes.ForEach(b => b.dialogue_node_ids.Remove(nodeID));

        // Every tab receives the ID and acts on it through its own DeleteTab; the list entry is
        // removed afterwards.
        tabsItems.ForEach(b => { b.DeleteTab(nodeID); });
        RemoveTab(nodeID);

        currentDialogue.RemoveNode(nodeID);

        // The selection falls back to the main node whenever nodes remain.
        currentDialogueNodeIndex = 0;

        if (currentDialogue.nodes.Count > 0)
        {
            Eventer.OnDialogueNodeSelected?.Invoke(currentDialogue.nodes[0]);
        }
    }

    /// <summary>
    /// Rebuilds the animation and expression option labels and the view-toggle caption in the new
    /// language; option order, and so the stored indices, stay the same.
    /// </summary>
    void OnLanguageChanged()
    {
        SetAnimationDropdowns();
        textAtakesView.text = GetAnimationText(AnimationKeys.AtakesViewPerCharacter);
    }

    /// <summary>
    /// Opens an existing scenario straight in the phrase panel. The model comes from the scenario,
    /// and names come from the dialogue when it has custom names, otherwise from
    /// CharacterSelection, which are then stored in the dialogue with their skins. Dropdowns,
    /// character placement, preview camera and columns follow, and the tabs come last because
    /// building them selects node 0 and creates the cards.
    /// </summary>
    public void LoadScenario(Scenario scenario)
    {
        if (Application.isEditor)
        {
            Debug.LogWarning("GUI LOAD SCENARIO");
        }

        //----------------------------------------------------
        atakes = scenario.atakes;
        currentDialogue = scenario.dialogue;

        inputDescription.text = currentDialogue.dialogue_description;
        inputDescriptionTitle.text = currentDialogue.dialogue_title;

        cameraDialogueKids.SetActive(true);

        facialWeightNow = 0.9f;
        sliderFacialWeight.value = facialWeightNow;

        panelAtakes.SetActive(true);
        panelNewAtaka.SetActive(false);
        panel.SetActive(false);

        // Names, skins and positions come back in position order; the name order becomes the
        // character index used by both dropdowns and the columns.
        List<string> kidNames = CharacterSelection.Instance.GetKidNamesWithPosOrder(out List<int> characterSkins,
            out List<int> characterPositions);
        if (currentDialogue.HasCustomNames)
        {
            kidNames = currentDialogue.GetNamesPositionOrdered(out List<int> customSkinOrder, out characterPositions);
        }
        else
        {
            currentDialogue.AddNames(kidNames, characterSkins);
        }

        // fill the ataka characters
        dropdownCharacters.ClearOptions();
        stringOptions.Clear();
        stringOptions = kidNames;
        dropdownCharacters.AddOptions(stringOptions);

        // fill "look direction dropdown
        dropdownLookAtDirection.ClearOptions();
        // Look-at options are None at 0, Camera at 1, then one entry per character, so a stored
        // lookAtTargetId of 2 means the first name in the list.
        List<string> cameraLookAtDirections = new List<string>
        { 
            GetTermText(Terms.LookDirectionNone), 
            GetTermText(Terms.LookDirectionCamera), 
        };
        var strOptionsList = cameraLookAtDirections.Concat(stringOptions).ToList();

        dropdownLookAtDirection.AddOptions(strOptionsList);

        CharacterSelection.Instance.MoveSelectedCharactersToDialogueView();

        // The preview camera starts on the first selected character, which also becomes the one
        // edited.
        SetCameraPreviewPosition(CharacterSelection.Instance.GetSelectedCharaterPos(0));

        atakaCharacterNow = CharacterSelection.Instance.selectedCharacters[0];

        SetupCharactersGUI(kidNames);

        dropdownBodyAnimations.value = 0;
        dropdownFacialExpressions.value = 0;
        sliderFacialWeight.value = 0.9f;

        CreateAllTabsForDialogue(currentDialogue);
        //------------------------------------------------------------------
         ShowSaveButton();
    }

    /// <summary>
    /// Reads the name typed at a visual position, title-cases it when capitalizeFistLetterOfName is
    /// set (writing it back to the field), and passes it to ToolScenarioCreationHolder.
    /// Title-casing happens before the guard, so a rejected name may still be rewritten in the
    /// field.
    /// </summary>
    void ApplyCustomKidName(int visualPositionIndex)
    {
        var kidName = inputNames[visualPositionIndex].text;
        TextInfo myTI = new CultureInfo("en-US", false).TextInfo;
        string titleCaseName = myTI.ToTitleCase(kidName);
        if (capitalizeFistLetterOfName)
        {
            kidName = titleCaseName;
            inputNames[visualPositionIndex].text = titleCaseName;
        }

        if (kidName.IsNull() || visualPositionIndex < 0 || visualPositionIndex > inputNames.Count)
        {
            return;
        }

        ToolScenarioCreationHolder.Instance.OnCharacterApplyNewName(visualPositionIndex, kidName);
    }

    /// <summary>
    /// Sets column headers and per-column add buttons for two, three or four names. Old listeners
    /// are removed first so repeated calls do not stack. Each button passes a character index into
    /// the name list, not a column number. With three names, header 2 shows name 0 and headers 0
    /// and 1 show names 1 and 2; other counts leave headers and buttons unset.
    /// </summary>
    void SetupCharactersGUI(List<string> characterNames)
    {
        // Remove the listeners
        kidAddNewAtakaBtns.ForEach(b => b.onClick.RemoveAllListeners());

        if (characterNames.Count == 2)
        {
            kidNamestexts[0].text = characterNames[0];
            kidNamestexts[1].text = characterNames[1];

            kidAddNewAtakaBtns[1].onClick.AddListener(() => CreateNewAtaka(0));
            kidAddNewAtakaBtns[2].onClick.AddListener(() => CreateNewAtaka(1));
        }
        else if (characterNames.Count == 3)
        {
            kidNamestexts[0].text = characterNames[1];
            kidNamestexts[1].text = characterNames[2];
            kidNamestexts[2].text = characterNames[0];

            kidAddNewAtakaBtns[0].onClick.AddListener(() => CreateNewAtaka(0));
            kidAddNewAtakaBtns[1].onClick.AddListener(() => CreateNewAtaka(1));
            kidAddNewAtakaBtns[2].onClick.AddListener(() => CreateNewAtaka(2));
        }
        else if (characterNames.Count == 4)
        {
            kidNamestexts[0].text = characterNames[1];
            kidNamestexts[1].text = characterNames[2];
            kidNamestexts[2].text = characterNames[0];
            kidNamestexts[3].text = characterNames[3];

            kidAddNewAtakaBtns[0].onClick.AddListener(() => CreateNewAtaka(0));
            kidAddNewAtakaBtns[1].onClick.AddListener(() => CreateNewAtaka(1));
            kidAddNewAtakaBtns[2].onClick.AddListener(() => CreateNewAtaka(2));
            kidAddNewAtakaBtns[3].onClick.AddListener(() => CreateNewAtaka(3));
        }

        // Columns 3 and 4 are hidden when there are too few characters to fill them.
        kid_3_atakes_container.parent.gameObject.SetActive(characterNames.Count > 2);
        kid_4_atakes_container.parent.gameObject.SetActive(characterNames.Count > 3);
    }

    string GetCharacterNameTermKey(string val)
    {
        return LocalizationManager.Instance.GetCharacterNameTermKey(val);
    }

    /// <summary>
    /// Opens the description panel for the characters chosen in CharacterSelection. Each character
    /// in position order gets a name field and a preview image loaded from Resources at "kids/"
    /// plus its skin number, so skin 5 loads "kids/5". Entries beyond the character count stay
    /// hidden.
    /// </summary>
    public void ShowPanel()
    {
        txtSceneName.text = GetTermText(Terms.DialogueScene) + ToolScenarioCreationHolder.Instance.GetSceneName();

        int numberOfPlayers = CharacterSelection.Instance.characterPositions.Count;
        List<string> characterNames = CharacterSelection.Instance.GetKidNamesWithPosOrder(out List<int> orderedSkins,
            out List<int> orderedPositions);

        foreach (var pre in kidPreviews)
        {
            pre.gameObject.SetActive(false);
        }

        foreach (var inp in inputNames)
        {
            inp.gameObject.SetActive(false);
        }

        for (int i = 0; i < characterNames.Count; i++)
        {
            inputNames[i].text = allowKidsToSayTheirName ? characterNames[i] : string.Empty;
            inputNames[i].gameObject.SetActive(true);

            kidPreviews[i].texture = Resources.Load<Texture>("kids/" + orderedSkins[i]);
            kidPreviews[i].gameObject.SetActive(true);
        }

        PrepareSceneImage();

        panel.SetActive(true);
    }

    /// <summary>
    /// Puts the scene texture into three images. The main scene image is hidden when there is no
    /// texture, and the phrase-panel copy is always hidden here.
    /// </summary>
    public void PrepareSceneImage()
    {
        sceneImage.texture = ToolScenarioCreationHolder.Instance.GetSceneTexture().texture;
        sceneImage.gameObject.SetActive(sceneImage.texture != null);
        atakesPanelSceneImage.texture = sceneImage.texture;

        atakesPanelSceneImage.gameObject.SetActive(false);

        previewImage.texture = sceneImage.texture;
    }

    /// <summary>
    /// Option labels are the localized enum member names, added in enum order so the selected index
    /// casts straight back to the enum value.
    /// </summary>
    void SetAnimationDropdowns()
    {
        string[] names = Enum.GetNames(typeof(AnimationBody));
        List<string> options = new List<string>();
        for (int i = 0; i < names.Length; i++)
        {
            options.Add(GetAnimationText(names[i]));
        }

        dropdownBodyAnimations.ClearOptions();
        dropdownBodyAnimations.AddOptions(options);


        names = Enum.GetNames(typeof(FacialExpression));
        // The same list object is cleared and reused for the second dropdown after the first has
        // received its options.
        options.Clear();
        for (int i = 0; i < names.Length; i++)
        {
            options.Add(GetAnimationText(names[i]));
        }

        dropdownFacialExpressions.ClearOptions();
        dropdownFacialExpressions.AddOptions(options);
    }

    /// <summary>
    /// Links the two animation enums by member name rather than by number: the dropdown index
    /// becomes AnimationBody, its name becomes the animator's enum, and that is applied to the
    /// edited character.
    /// </summary>
    void ApplyBodyAnimation()
    {
        AnimationBody animNow = (AnimationBody)dropdownBodyAnimations.value;
        AnimatorController.Animation anim = animNow.ToString().AsBodyAnimEnum();
        atakaCharacterNow.animatorController.ChangeBaseAnimation(anim);
    }

    /// <summary>
    /// Changing the expression also re-applies the current weight so the new expression shows at
    /// the slider's strength.
    /// </summary>
    void ApplyFacialExpression()
    {
        FacialExpression animNowValue = (FacialExpression)dropdownFacialExpressions.value;
        AnimatorController.FacialExpression animNow = animNowValue.ToString().AsFacialAnimEnum();
        atakaCharacterNow.animatorController.ChangeFacialExpression(animNow);
        ApplyFacialWeight();
    }

    void GetFacialWeight()
    {
        facialWeightNow = sliderFacialWeight.value;

        ApplyFacialWeight();
    }

    /// <summary>
    /// The character can be unset before a dialogue is opened, when slider changes arrive.
    /// </summary>
    void ApplyFacialWeight()
    {
        if (atakaCharacterNow == null)
        {
            return;
        }

        atakaCharacterNow.animatorController.ApplyFacialWeight(facialWeightNow);
    }

    /// <summary>
    /// Passes the field's text to the edited character; it runs on end of edit and submit rather
    /// than on every keystroke, and with empty text when the panel is reset.
    /// </summary>
    void CheckInputAtaka()
    {
        atakaCharacterNow.SetDialogue(inputAtakaText.text);
    }

    void CheckInputDesc()
    {
    }

    /// <summary>
    /// Checks the description panel before moving to the phrase panel, in this order: duplicate
    /// names, empty names, empty description, empty title. Names "Ana", "Ana" and "" fail on
    /// duplicates first. Comparison is exact, so "Ana" and "ana" count as different unless
    /// title-casing has already rewritten them.
    /// </summary>
    void TryToOpenAtakesCreation()
    {
        List<TMP_InputField> kidslist = inputNames.FindAll(b => b.gameObject.activeSelf);
        int numberOfKids = kidslist.Count();
        // A name made only of whitespace counts as missing.
        int numberOfKidsWithText = kidslist.FindAll(b => !string.IsNullOrWhiteSpace(b.text)).Count;

        List<string> distinctNames = new List<string>();
        foreach (var kidName in kidslist)
        {
            if (!distinctNames.Contains(kidName.text))
            {
                distinctNames.Add(kidName.text);
            }
        }

        if (distinctNames.Count < kidslist.Count)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.KidsHasCommonName), null, JustCancelWarning);
            return;
        }

        if (numberOfKids != numberOfKidsWithText)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.KidsHasNoName), null, JustCancelWarning);
            return;
        }

        if (inputDescription.text.IsNull())
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.EmptyDialogueDescText), null, JustCancelWarning);
            return;
        }

        if (inputDescriptionTitle.text.IsNull())
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.EmptyDialogueTitleText), null, JustCancelWarning);
            return;
        }

        OpenPanelAtakesCreation();
    }

    /// <summary>
    /// Switches to the phrase panel. The dialogue is rebuilt from the entered description and
    /// title, the character positions and a fixed first phrase ID of "1". On the first pass the
    /// main node and its tab are created, and existing cards are refreshed. The names, dropdowns,
    /// character placement and columns are set up the same way as in LoadScenario.
    /// </summary>
    void OpenPanelAtakesCreation()
    {
        cameraDialogueKids.SetActive(true);
        infoDialogueDescription.SetActive(false);
        var sceneIndex = ToolScenarioCreationHolder.Instance.GetSceneID();
        // The nodes (and their tabs) and the ID stay from an earlier pass through the description.
        currentDialogue = new jDialogue { nodes = currentDialogue.nodes, dialogue_id = currentDialogue.dialogue_id };
        // A new dialogue's ID is the scene ID plus a timestamp, for example "3_<timestamp>".
        if (currentDialogue.dialogue_id.IsNull())
        {
            currentDialogue.dialogue_id = sceneIndex + "_" + TimeUtilities.GetTimeStamp();
        }
        // The first phrase is always addressed as "1", which matches GetPrepareNewAtakaIndex
        // returning 1 for an empty list.
        currentDialogue.first_ataka_id = "1";

        currentDialogue.dialogue_description = inputDescription.text;
        currentDialogue.dialogue_title = inputDescriptionTitle.text;
        currentDialogue.characters_positions = CharacterSelection.Instance.characterPositions;

        // since this is the first open to edit dialogue, create a node
        if (tabsItems.Count <= 0)
        {
            var newTab = Instantiate(tabPrefab, tabsContainer).GetComponent<TabDialogueItem>();

            currentDialogueNodeIndex = 0;
            var node = new jDialogueNode()
            {
                ID = currentDialogueNodeIndex,
                Type = EnumsHolder.DialogueNodeType.MAIN
            };

            newTab.InitTab(node);
            if (tabsItems.Contains(newTab) == false)
            {
                tabsItems.Add(newTab);
            }

            currentDialogue.AddNode(node);
        }

        facialWeightNow = 0.9f;
        sliderFacialWeight.value = facialWeightNow;

        panelAtakes.SetActive(true);
        panelNewAtaka.SetActive(false);
        panel.SetActive(false);
        {
            List<string> kidNames = CharacterSelection.Instance.GetKidNamesWithPosOrder(out List<int> characterSkins,
                out List<int> characterPositions);
            if (currentDialogue.HasCustomNames)
            {
                kidNames = currentDialogue.GetNamesPositionOrdered(out List<int> customSkinOrder,
                    out List<int> positionsOrder);
            }
            else
            {
                currentDialogue.AddNames(kidNames, characterSkins);
            }

            // Cards that already exist re-read their phrases, since names may have changed on the
            // description panel.
            if (atakaItems.Count > 0)
            {
                foreach (var item in atakaItems)
                {
                    item.RefreshAtakaItem();
                }
            }

            // fill the ataka characters
            dropdownCharacters.ClearOptions();
            stringOptions.Clear();
            stringOptions = kidNames;
            dropdownCharacters.AddOptions(stringOptions);

            // fill "look direction dropdown
            dropdownLookAtDirection.ClearOptions();
            List<string> cameraLookAtDirections = new List<string>
            {
                GetTermText(Terms.LookDirectionNone), 
                GetTermText(Terms.LookDirectionCamera), 
            };
            var strOptionsList = cameraLookAtDirections.Concat(stringOptions).ToList();

            dropdownLookAtDirection.AddOptions(strOptionsList);

            CharacterSelection.Instance.MoveSelectedCharactersToDialogueView();

            SetCameraPreviewPosition(CharacterSelection.Instance.GetSelectedCharaterPos(0));

            atakaCharacterNow = CharacterSelection.Instance.selectedCharacters[0];

            SetupCharactersGUI(kidNames);

            dropdownBodyAnimations.value = 0;
            dropdownFacialExpressions.value = 0;
            sliderFacialWeight.value = 0.9f;
        }
    }

    /// <summary>
    /// Destroys the card GameObjects and forgets them; the phrases in `atakes` are untouched.
    /// </summary>
    void DestroyGuiAttakesItems()
    {
        atakaItems.ForEach(b => Destroy(b.gameObject));
        atakaItems.Clear();
    }

    /// <summary>
    /// Creates one card per phrase, placed in the common container in story view or in the phrase
    /// character's column otherwise. After each card is placed, its parent's cards are re-sorted by
    /// phrase ID, so cards arriving as 1, 3, 2 end up as 1, 2, 3. Null or empty input creates
    /// nothing.
    /// </summary>
    void CreateGuiAtakesItems(List<jAtaka> _atakes)
    {
        if (_atakes == null || _atakes.Count <= 0)
        {
            return;
        }

        foreach (var ataka in _atakes)
        {
            string kidName = ToolScenarioCreationHolder.Instance.GetCharacterNameFromId(ataka.CharacterID);
            // A phrase's column is found from its character's position in the name list. A name
            // missing from the list gives -1 and therefore a null parent, and no card in this view.
            var id = stringOptions.IndexOf(kidName);

            Transform parent = IsStoryView ? commonContainer.transform : GetKidAtakesContainer(id);

            if (parent == null)
            {
                Debug.LogWarning("NULL parent for new ataka - Character ID invalid!");
                continue;
            }

            var atakaItem = Instantiate(atakaItemPrefab, parent).GetComponent<ToolAtakaItem>();
            atakaItem.Init(ataka, parent);
            atakaItems.Add(atakaItem);
            /// Order
            var allAtakes = parent.GetComponentsInChildren<ToolAtakaItem>().ToList();
            allAtakes.Sort((p1, p2) => p1.atakaClass.ID.CompareTo(p2.atakaClass.ID));
            for (int i = 0; i < allAtakes.Count; i++)
            {
                allAtakes[i].transform.SetSiblingIndex(i);
            }
        }

        RefreshAtakesContainers();
    }

    /// <summary>
    /// Opens the edit panel for a new phrase. `val` is the character index from a column button,
    /// and -1 from the general add button selects the first character. The request is refused with
    /// a warning while the panel is already open.
    /// </summary>
    void CreateNewAtaka(int val = -1)
    {
        if (panelNewAtaka.activeSelf)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.EditingNewAtaka), null, CancelNoAction);
            return;
        }

        dropdownCharactersContainer.SetActive(DialogueViewType == EnumsHolder.DialogueViewType.STORY);

        atakaIndex = GetPrepareNewAtakaIndex();

        ResetAtakaCurrentGUI();

        btnCloseAtaka.gameObject.SetActive(true);
        btnResetAtaka.gameObject.SetActive(true);
        btnDeleteAtaka.gameObject.SetActive(true);
        panelNewAtaka.SetActive(true);
        dropdownCharacters.value = val < 0 ? 0 : val;
        dropdownBodyAnimations.value = 0;
        dropdownFacialExpressions.value = 0;
        sliderFacialWeight.value = 0.9f;
        textAtakaID.text = string.Format(GetTermText(Terms.Phrase), atakaIndex.ToString());
    }

    /// <summary>
    /// Proposes the lowest free number among non-alternative phrases after sorting them by ID. With
    /// IDs 1, 2 and 4, position 3 holds ID 4, so 3 is returned; an empty list gives 1. With no gap,
    /// the result is atkCount.AddOne().
    /// </summary>
    int GetPrepareNewAtakaIndex()
    {
        List<jAtaka> atkList = atakes.FindAll(b => b.isAlternative == false);
        atkList.Sort((p1, p2) => p1.ID.CompareTo(p2.ID));
        int atkCount = atkList.Count;

        if (atkCount == 0)
        {
            return 1;
        }

        for (int i = 0; i < atkCount; i++)
        {
            int visualIndex = i + 1;
            int idIndex = atkList[i].ID;

            if (visualIndex != idIndex)
            {
                return visualIndex;
            }
        }

        return atkCount.AddOne();
    }

    void ShowSaveButton()
    {
        CheckShowButtonCreatNewNode();
    }

    void JustCancelWarning()
    {
    }

    /// <summary>
    /// Opens the edit panel for the phrase raised through ToolEvents.OnAtakaEdit. It does nothing
    /// while another phrase is being edited or when there are no phrases. The phrase is found by
    /// its trimmed ID and its card by the ID as given; the card enters edit mode and the fields are
    /// loaded from the phrase. Reset is hidden because editing keeps the stored values until Save.
    /// </summary>
    void EditAtaka(string _id)
    {
        if (Application.isEditor)
        {
            Debug.Log("ABOUT TO EDIT ATAKA " + _id);
        }

        if (isEditingAtaka || atakes.Count <= 0)
        {
            return;
        }

        var _ataka = atakes.Find(b => b.ataka_id == _id.Trim());

        if (_ataka != null)
        {
            var wasActiveCharacterPanel = panelNewAtaka.activeSelf;

            dropdownCharactersContainer.SetActive(DialogueViewType == EnumsHolder.DialogueViewType.STORY);
            panelNewAtaka.SetActive(true);
            var item = atakaItems.Find(b => b.atakaID == _id);
            if (item == null)
            {
                Debug.LogWarning("Ataka item not found!");
                return;
            }
            item.SetEditMode();
            
            isEditingAtaka = true;

            atakaNow = _ataka;

            textAtakaID.color = Color.white;
            textTitlesColor.ForEach(b => { b.color = Color.white; });

            ApplyValuesFromAtaka(_ataka);

            btnResetAtaka.gameObject.SetActive(false);
            btnCloseAtaka.gameObject.SetActive(true);
            btnDeleteAtaka.gameObject.SetActive(true);

            return;
        }
        else {
        Debug.LogWarningFormat("ATAKA {0} NOT FOUND", _id);
        }
    }

    /// <summary>
    /// Loads a phrase into the edit fields. Each dropdown and slider assignment that changes a
    /// value calls its listener, so the character, animation and expression are applied to the
    /// preview as a side effect. The text is written again 0.25 s later by DelayApplyText, which is
    /// found by its name string.
    /// </summary>
    void ApplyValuesFromAtaka(jAtaka _ataka)
    {
        if (Application.isEditor)
        {
            Debug.LogWarning("ApplyValuesFromAtaka " + _ataka.ataka_text);
        }
        CharacterSelection.Instance.SetSelectedKidsAsIdleOnPreview();
        textAtakaID.text = string.Format(GetTermText(Terms.Phrase), _ataka.ataka_id);

        inputAtakaText.text = _ataka.ataka_text;
        if (Application.isEditor)
        {
            Debug.LogWarning("inputAtakaText: " + _ataka.ataka_text);
        }
        // The stored character ID is turned back into an index in the selected character list,
        // which is also the dropdown's option order.
        dropdownCharacters.value = CharacterSelection.Instance.GetCharacterIndexFromId(_ataka.CharacterID);
        dropdownBodyAnimations.value = _ataka.body_animation;
        dropdownFacialExpressions.value = _ataka.facial_expression;
        sliderFacialWeight.value = _ataka.facial_expression_weight;
        dropdownLookAtDirection.value = _ataka.lookAtTargetId;
        Invoke("DelayApplyText", 0.25f);
    }

    void DelayApplyText()
    {
        inputAtakaText.text = atakaNow.ataka_text;
    }

    /// <summary>
    /// When no stored phrase has atakaNow's ataka_id, as for a phrase never saved, the panel is
    /// simply reset and closed. A stored phrase is deleted only while editing, after the user
    /// confirms the warning that names its ID.
    /// </summary>
    void DeleteAtaka()
    {
        var _atakaCreatedField = atakes.Find(b => b.ataka_id == atakaNow.ataka_id);

        // is new, just cancel and reset
        if (_atakaCreatedField == null)
        {
            ResetAtakaCurrentGUI();
            panelNewAtaka.SetActive(false);
            return;
        }

        atakaToDelete = _atakaCreatedField;

        if (isEditingAtaka)
        {
            string warn = string.Format(GetWarningText(Warnings.DeleteAtaka), atakaToDelete.ataka_id);
            ToolWarningPanel.Instance.ShowError(warn,
                JustDeleteMainAtaka, CancelNoAction);
        }
    }

    /// <summary>
    /// Runs after the delete is confirmed. Its card is destroyed, the phrase leaves the current
    /// node (and the list when no node remains), and the edit panel resets and closes.
    /// </summary>
    void JustDeleteMainAtaka()
    {
        if (atakaToDelete == null)
        {
            return;
        }

        var atakaItem = atakaItems.Find(b => b.atakaID == atakaToDelete.ataka_id);

        // remove physical item
        if (atakaItem)
        {
            atakaItems.Remove(atakaItem);
            Destroy(atakaItem.gameObject);
        }

        // The phrase leaves the current node; it stays in the list while it is in another node,
        // and a phrase left in no node is removed outright.
        if (atakaToDelete.dialogue_node_ids.Count > 0)
        {
            atakaToDelete.dialogue_node_ids.Remove(currentDialogueNodeIndex);
        }
        if (atakaToDelete.dialogue_node_ids.Count == 0)
        {
            atakes.Remove(atakaToDelete);
        }

        isEditingAtaka = false;
        ResetAtakaCurrentGUI();
        panelNewAtaka.SetActive(false);

        ShowSaveButton();
    }

    void CancelNoAction()
    {
    }

    /// <summary>
    /// Closing while editing re-initializes the card from atakaNow, whose values change only on
    /// Save, so unsaved field edits are dropped.
    /// </summary>
    void CloseNewAtakaPanel()
    {
        if (isEditingAtaka)
        {
            RefreshGUIItemInfo(atakaNow);
        }

        isEditingAtaka = false;
        ResetAtakaCurrentGUI();
        panelNewAtaka.SetActive(false);
        ShowSaveButton();
    }

    /// <summary>
    /// Saves the edit panel and refuses empty text with a warning naming the phrase. An edited
    /// phrase gets the field values, its card is refreshed, and it is linked to a following phrase
    /// when it has none. A new phrase takes atakaIndex as its ID and the current node, links the
    /// phrase before it to itself, is sorted into the list and gets a card.
    /// </summary>
    void SaveAtaka()
    {
        if (string.IsNullOrEmpty(inputAtakaText.text))
        {
            string index = isEditingAtaka ? atakaNow.ataka_id : atakaIndex.ToString();
            ToolWarningPanel.Instance.ShowError(string.Format(GetWarningText(Warnings.EmptyAtakaText), index));
            return;
        }

        if (isEditingAtaka)
        {
            ApplyGUIValuesToAtaka(atakaNow);

            RefreshGUIItemInfo(atakaNow);

            // The following phrase is looked up by the ataka_id produced from
            // atakaNow.ID.AddOne(); an existing next_ataka_id is never replaced here.
            if (string.IsNullOrWhiteSpace(atakaNow.next_ataka_id))
            {
                // Tries to get the next by the indexer
                var nextAtakaIndex = atakaNow.ID.AddOne().ToString();
                var nextAtakaClass = atakes.Find(b => b.ataka_id == nextAtakaIndex);
                if (nextAtakaClass != null)
                {
                    atakaNow.next_ataka_id = nextAtakaClass.ataka_id;
                }
            }

            panelNewAtaka.SetActive(false);
            isEditingAtaka = false;
            ResetAtakaCurrentGUI();
            return;
        }

        // A new phrase joins only the current node; NewNodeCreation is what shares phrases between
        // nodes.
        atakaNow = new jAtaka();

        atakaNow.ataka_id = atakaIndex.ToString();
        atakaNow.AddNodeID(currentDialogueNodeIndex);
        ApplyGUIValuesToAtaka(atakaNow);

        if (atakes.Contains(atakaNow) == false)
        {
            atakes.Add(atakaNow);

            Debug.LogWarning("----- LOOK HERE FOR ATAKA INDEXING -----");

            //SET THE NEXT OF THE PREVIOUS

            var previousAtakaIndex = atakaNow.ID.RemoveOne().ToString();
            var previousAtakaClass = atakes.Find(b => b.ataka_id == previousAtakaIndex);
            if (previousAtakaClass != null)
            {
                previousAtakaClass.next_ataka_id = atakaNow.ataka_id;
            }

            // Keeping `atakes` sorted by ID means FindAll results, and therefore preview playback
            // order, follow phrase numbers.
            atakes.Sort((p1, p2) => p1.ID.CompareTo(p2.ID));

            CreateAtakaItem(atakaNow);
        }

        ResetAtakaCurrentGUI();
        panelNewAtaka.SetActive(false);

        isEditingAtaka = false;
        ShowSaveButton();
    }

    /// <summary>
    /// Re-reads the phrase into its card and reapplies the alternative colour outside the main
    /// node; nothing happens when no card has that ID.
    /// </summary>
    void RefreshGUIItemInfo(jAtaka _ataka)
    {
        bool isMain = currentDialogueNodeIndex == 0;

        var atakaItem = atakaItems.Find(b => b.atakaID == _ataka.ataka_id);

        if (atakaItem != null)
        {
            atakaItem.Init(_ataka);

            if (!isMain)
            {
                atakaItem.SetAlternativeColor();
            }
        }
    }

    /// <summary>
    /// Copies the edit fields into a phrase. The character is stored twice, as text of its data ID
    /// and as CharacterID; the weight is rounded to two decimals, so 0.8567 becomes 0.86. The
    /// look-at value is the dropdown index, where 0 is None, 1 is Camera and higher values are
    /// characters.
    /// </summary>
    void ApplyGUIValuesToAtaka(jAtaka _ataka)
    {
        _ataka.character_id = atakaCharacterNow.characterData.ID.ToString();
        _ataka.CharacterID = atakaCharacterNow.GetID;
        _ataka.facial_expression = dropdownFacialExpressions.value;
        _ataka.facial_expression_weight = (float) Math.Round(facialWeightNow, 2);
        _ataka.body_animation = dropdownBodyAnimations.value;
        _ataka.lookAtTargetId = dropdownLookAtDirection.value;
        _ataka.AddAtakaText(inputAtakaText.text);
    }

    // ----------------------------------------------------------
    public bool IsStoryView { get { return m_IsStoryView; } }

    /// <summary>
    /// Switches between per-character columns and one story list and tells listeners through
    /// ToolEvents.OnToggleAtakesView. Story view hides every column and moves all cards into the
    /// common container in ID order. Per-character view moves each card back to the column of its
    /// character's name index and re-sorts each visible column. Placeholders are not moved.
    /// </summary>
    [ContextMenu("Toggle Atakes View")]
    public void ToggleAtakesView()
    {
        m_IsStoryView = !m_IsStoryView;

        DialogueViewType = m_IsStoryView ? EnumsHolder.DialogueViewType.STORY : EnumsHolder.DialogueViewType.PER_KID;

        ToolEvents.OnToggleAtakesView?.Invoke(m_IsStoryView);

        textAtakesView.text = !m_IsStoryView
            ? GetAnimationText(AnimationKeys.AtakesViewPerCharacter)
            : GetAnimationText(AnimationKeys.AtakesViewAsDialogue);

        if (m_IsStoryView)
        {
            kid_3_atakes_container.parent.gameObject.SetActive(false);
            kid_1_atakes_container.parent.gameObject.SetActive(false);
            kid_2_atakes_container.parent.gameObject.SetActive(false);
            kid_4_atakes_container.parent.gameObject.SetActive(false);
            verticalAtakesView.localPosition = Vector3.zero;

            kidsPreviewBack.SetActive(false);

            /// Move all items to common container
            List<ToolAtakaItem> akaItems = new List<ToolAtakaItem>();
            akaItems.AddRange(atakaItems);
            foreach (var ataka in akaItems)
            {
                ataka.transform.SetParent(commonContainer.transform);
            }

            akaItems.Sort((p1, p2) => p1.atakaClass.ID.CompareTo(p2.atakaClass.ID));
            for (int i = 0; i < akaItems.Count; i++)
            {
                akaItems[i].transform.SetSiblingIndex(i);
            }

            commonContainer.localPosition = Vector3.zero;

            /// Active common one.
            commonContainer.parent.gameObject.SetActive(true);
            return;
        }

        commonContainer.parent.gameObject.SetActive(false);
        kidsPreviewBack.SetActive(true);

        // Placing itens in specific kids panel.
        foreach (var ataka in atakaItems)
        {
            var kidname =
                ToolScenarioCreationHolder.Instance.GetCharacterNameFromId(ataka.atakaClass.CharacterID);
            // A name missing from stringOptions gives -1, GetKidAtakesContainer then returns null,
            // and SetParent(null) puts the card at the scene root.
            var cid = stringOptions.IndexOf(kidname);
            ataka.transform.SetParent(GetKidAtakesContainer(cid));
        }

        var cc = CharacterSelection.Instance.selectedCharacters;
        var cKids = cc.Count;

        if (cKids == 2)
        {
            kid_1_atakes_container.parent.gameObject.SetActive(true);
            kid_2_atakes_container.parent.gameObject.SetActive(true);
            SetSiblingToAtakes(kid_1_atakes_container);
            SetSiblingToAtakes(kid_2_atakes_container);
        }
        else if (cKids == 3)
        {
            kid_3_atakes_container.parent.gameObject.SetActive(true);
            kid_1_atakes_container.parent.gameObject.SetActive(true);
            kid_2_atakes_container.parent.gameObject.SetActive(true);
            SetSiblingToAtakes(kid_1_atakes_container);
            SetSiblingToAtakes(kid_2_atakes_container);
            SetSiblingToAtakes(kid_3_atakes_container);
        }
        else if (cKids == 4)
        {
            kid_3_atakes_container.parent.gameObject.SetActive(true);
            kid_1_atakes_container.parent.gameObject.SetActive(true);
            kid_2_atakes_container.parent.gameObject.SetActive(true);
            kid_4_atakes_container.parent.gameObject.SetActive(true);
            SetSiblingToAtakes(kid_1_atakes_container);
            SetSiblingToAtakes(kid_2_atakes_container);
            SetSiblingToAtakes(kid_3_atakes_container);
            SetSiblingToAtakes(kid_4_atakes_container);
        }
    }

    /// <summary>
    /// Moves the cards under this parent into the first sibling slots in phrase ID order; children
    /// that are not cards end up after them.
    /// </summary>
    private void SetSiblingToAtakes(Transform parent)
    {
        var allAtakes = parent.GetComponentsInChildren<ToolAtakaItem>().ToList();
        allAtakes.Sort((p1, p2) => p1.atakaClass.ID.CompareTo(p2.atakaClass.ID));
        for (int i = 0; i < allAtakes.Count; i++)
        {
            allAtakes[i].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Maps a character index to its column; the order depends on the number of selected
    /// characters. With three or four characters, index 0 goes to the third container, 1 and 2 to
    /// the first and second, and 3 to the fourth. Any other count or index gives null, and callers
    /// skip or log that case.
    /// </summary>
    public Transform GetKidAtakesContainer(int id)
    {
        var cCount = CharacterSelection.Instance.selectedCharacters.Count;

        if (cCount == 2)
        {
            if (id == 0)
            {
                return kid_1_atakes_container;
            }

            if (id == 1)
            {
                return kid_2_atakes_container;
            }
        }
        else if (cCount == 3)
        {
            if (id == 0)
            {
                return kid_3_atakes_container;
            }

            if (id == 1)
            {
                return kid_1_atakes_container;
            }

            if (id == 2)
            {
                return kid_2_atakes_container;
            }
        }
        else if (cCount == 4)
        {
            if (id == 0)
            {
                return kid_3_atakes_container;
            }

            if (id == 1)
            {
                return kid_1_atakes_container;
            }

            if (id == 2)
            {
                return kid_2_atakes_container;
            }

            if (id == 3)
            {
                return kid_4_atakes_container;
            }
        }

        return null;
    }

    /// <summary>
    /// Only containers for which IsRealActive holds are refreshed, so hidden columns are left
    /// alone.
    /// </summary>
    void RefreshAtakesContainers()
    {
        if (kid_1_atakes_container.IsRealActive()) kid_1_atakes_container.Refresh();
        if (kid_2_atakes_container.IsRealActive()) kid_2_atakes_container.Refresh();
        if (kid_3_atakes_container.IsRealActive()) kid_3_atakes_container.Refresh();
        if (kid_4_atakes_container.IsRealActive()) kid_4_atakes_container.Refresh();
    }

    /// <summary>
    /// Makes a card for a newly saved phrase. The column comes from the character dropdown, which
    /// is also where ApplyGUIValuesToAtaka took the phrase's character. Outside the main node the
    /// card is coloured as alternative, and is marked alternative when the phrase is not in node 0.
    /// With three characters and a phrase for index 1, empty mode adds placeholders to the columns
    /// of indices 0 and 2.
    /// </summary>
    void CreateAtakaItem(jAtaka _ataka)
    {
        var kidNow = dropdownCharacters.value;

        Transform parent = IsStoryView ? commonContainer : GetKidAtakesContainer(kidNow);

        if (parent == null)
        {
            Debug.LogWarning("NULL parent for new ataka - Character ID invalid!");
            return;
        }

        var atakaItem = Instantiate(atakaItemPrefab, parent).GetComponent<ToolAtakaItem>();
        // The column, not the actual parent, is passed to Init, so in story view the card still
        // knows the column it belongs to.
        atakaItem.Init(_ataka, GetKidAtakesContainer(kidNow));

        bool isMain = currentDialogueNodeIndex == 0;

        if (!_ataka.dialogue_node_ids.Contains(0))
        {
            atakaItem.isAlternative = isMain == false;
        }

        if (isMain == false)
        {
            atakaItem.SetAlternativeColor();
        }

        atakaItems.Add(atakaItem);

        // In empty mode the other characters' columns get a blank placeholder, so every phrase
        // occupies one row in each column. The card keeps its placeholders and they go with it.
        if (modeEmptyAtakes)
        {
            // fill other kids with empty atakes
            int kidsCount = CharacterSelection.Instance.selectedCharacters.Count;
            for (int i = 0; i < kidsCount; i++)
            {
                int kidCounter = i;

                if (kidCounter != kidNow)
                {
                    parent = GetKidAtakesContainer(kidCounter);

                    if (parent == null)
                    {
                        Debug.LogWarning("NULL parent for new ataka - Character ID invalid!");
                        continue;
                    }

                    atakaItem.nullItems.Add(Instantiate(atakaItemNullPrefab, parent).gameObject);
                }
            }
        }
        else
        {
            var allAtakes = parent.GetComponentsInChildren<ToolAtakaItem>().ToList();
            allAtakes.Sort((p1, p2) => p1.atakaClass.ID.CompareTo(p2.atakaClass.ID));
            for (int i = 0; i < allAtakes.Count; i++)
            {
                allAtakes[i].transform.SetSiblingIndex(i);
            }
        }

        RefreshAtakesContainers();
    }

    /// <summary>
    /// Places the preview camera 10 units along z and 0.9 up from the character, so a character at
    /// (2, 0, -5) gives a camera at (2, 0.9, 5).
    /// </summary>
    void SetCameraPreviewPosition(Vector3 pos)
    {
        pos.z += 10f;
        pos.y += 0.9f;
        cameraKidPreview.position = pos;
    }

    /// <summary>
    /// Makes the chosen dropdown entry the edited character; the dropdown index is used directly as
    /// an index into selectedCharacters, so both must list the characters in the same order. Text,
    /// animation and expression are re-applied to the new character.
    /// </summary>
    void SelectCharacterForAtaka()
    {
        var id = dropdownCharacters.value;

        atakaCharacterNow = CharacterSelection.Instance.selectedCharacters[id];

        SetCameraPreviewPosition(CharacterSelection.Instance.GetSelectedCharaterPos(id));

        atakaCharacterNow.SetDialogue(inputAtakaText.text);

        ApplyBodyAnimation();
        ApplyFacialExpression();
    }

    #region Button Callbacks

    /// <summary>
    /// Hands the dialogue and all phrases to ToolScenarioCreationHolder, then writes the scenario
    /// locally; the dialogue and phrases are set before the save so it includes the current edits.
    /// </summary>
    void SaveScenarioDialogue()
    {
        ToolScenarioCreationHolder.Instance.SetDialogue(currentDialogue);
        ToolScenarioCreationHolder.Instance.SaveAtakes(atakes);
        ToolScenarioCreationHolder.Instance.SaveScenarioLocally();
    }

    void JustSaveTemporary()
    {
        ToolScenarioCreationHolder.Instance.SetDialogue(currentDialogue);
        ToolScenarioCreationHolder.Instance.SaveAtakes(atakes);
        ToolScenarioCreationHolder.Instance.SaveScenarioLocally();
    }

    /// <summary>
    /// Asks for confirmation; on confirm JustGoToCharacterSelection runs, and otherwise nothing
    /// changes.
    /// </summary>
    void ReturnToCharacterSelection()
    {
        ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.OnExitWarning), null, CancelNoAction,
            JustGoToCharacterSelection);
    }

    /// <summary>
    /// Leaves for character selection and wipes the dialogue, phrases, cards and tabs through
    /// ResetData.
    /// </summary>
    void JustGoToCharacterSelection()
    {
        cameraDialogueKids.SetActive(false);
        CharacterSelection.Instance.ShowSelectCharactersPanel();
        panel.SetActive(false);
        ResetData();
    }

    /// <summary>
    /// Goes back to the description panel. The per-character view is restored first so cards sit in
    /// their columns when the phrase panel is reopened, and an open edit panel is closed, dropping
    /// unsaved edits. The fields are refilled 0.25 s later by ApplyTextData, which is invoked by
    /// its name string.
    /// </summary>
    void ReturnToDialogueEditing()
    {
        if (IsStoryView)
        {
            ToggleAtakesView();
        }
        
        PrepareSceneImage();

        if (panelNewAtaka.activeSelf)
        {
            CloseNewAtakaPanel();
        }

        panelAtakes.SetActive(false);
        panel.SetActive(true);

        cameraDialogueKids.SetActive(false);

        Invoke("ApplyTextData", 0.25f);
    }

    [ContextMenu("TestAddText")]
    void ApplyTextData()
    {
        txtSceneName.text =
            GetTermText(Terms.DialogueScene) + ToolScenarioCreationHolder.Instance.GetSceneName();

        inputDescription.text = currentDialogue.dialogue_description;
        inputDescriptionTitle.text = currentDialogue.dialogue_title;

//Remove all previews
        foreach (var pre in kidPreviews)
        {
            pre.gameObject.SetActive(false);
        }

        foreach (var inp in inputNames)
        {
            inp.gameObject.SetActive(false);
        }

// Bring all the names from the Dialogue
        List<string> kidNames = currentDialogue.GetNamesPositionOrdered(out List<int> characterSkins,
            out List<int> characterPositions);
        // Name fields and previews are shown in the dialogue's position order, with previews
        // loaded from "kids/" plus each skin number.
        for (int i = 0; i < kidNames.Count; i++)
        {
            inputNames[i].text = kidNames[i];
            inputNames[i].gameObject.SetActive(true);

            kidPreviews[i].texture = Resources.Load<Texture>("kids/" + characterSkins[i]);
            kidPreviews[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// After the saved notice, the same menu exit as GoToMenu follows.
    /// </summary>
    void OnScenarioSaved()
    {
        ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.OnSuccessSaved), null, CancelNoAction,
            JustGoToMenu);
    }

    void GoToMenu()
    {
        ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.OnExitWarning), null, CancelNoAction,
            JustGoToMenu);
    }

    /// <summary>
    /// Hides the panels and the dialogue camera and shows the menu, without clearing phrases or
    /// tabs itself.
    /// </summary>
    void JustGoToMenu()
    {
        ToolMenuManager.Instance.ShowMenu();
        panel.SetActive(false);
        panelAtakes.SetActive(false);
        cameraDialogueKids.SetActive(false);
    }

    /// <summary>
    /// Without phrases there is nothing to delete, so no prompt appears.
    /// </summary>
    void DeleteAtakesWarning()
    {
        if (atakes.Count > 0)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.DeleteAtakesWarning), null, CancelNoAction,
                DeleteCreatedAtakes);
            return;
        }
    }

    /// <summary>
    /// Deletes every phrase of every node together with all cards, but keeps the nodes and their
    /// tabs.
    /// </summary>
    void DeleteCreatedAtakes()
    {
        atakaNow = new jAtaka();

        atakes.Clear();
        atakaIndex = 0;

        atakaItems.ForEach(b => { Destroy(b.gameObject); });
        atakaItems.Clear();

        ResetAtakaGUIFields();
    }

    /// <summary>
    /// Each assignment that changes a control's value calls that control's listener, so the edited
    /// character's animation and expression return to the first entries and the weight to 0.9.
    /// </summary>
    void ResetAtakaGUIFields()
    {
        inputAtakaText.text = string.Empty;
        dropdownBodyAnimations.value = 0;
        dropdownFacialExpressions.value = 0;
        dropdownLookAtDirection.value = 0;
        sliderFacialWeight.value = 0.9f;
    }

    /// <summary>
    /// Starts a blank phrase, clears the fields and clears the edited character's text.
    /// </summary>
    void ResetAtakaCurrentGUI()
    {
        atakaNow = new jAtaka();
        ResetAtakaGUIFields();
        CheckInputAtaka();
    }

    /// <summary>
    /// Returns the tool to an empty state: no tabs, an empty dialogue, no phrases or cards, empty
    /// fields and dropdowns, and the per-character layout with all four columns shown. Each scene
    /// reference is checked first because the method also runs from ToolEvents.OnReturnToMenu and
    /// from Start.
    /// </summary>
    void ResetData()
    {
        DestroyAllNodeTabs();
        currentDialogue = new jDialogue();

        atakaNow = new jAtaka();

        atakes.Clear();
        atakaIndex = 0;
        textAtakesView.text = GetAnimationText(AnimationKeys.AtakesViewPerCharacter);

        if (inputDescriptionTitle)
        {
            inputDescriptionTitle.text = string.Empty;
        }

        if (inputDescription)
        {
            inputDescription.text = string.Empty;
        }

        if (atakaItems.Count > 0)
        {
            foreach (var item in atakaItems)
            {
                if (item)
                {
                    Destroy(item.gameObject);
                }
            }
        }

        atakaItems.Clear();

        ResetAtakaGUIFields();

        if (dropdownCharacters)
        {
            dropdownCharacters.ClearOptions();
        }

        stringOptions.Clear();

        if (kid_3_atakes_container)
        {
            kid_3_atakes_container.parent.gameObject.SetActive(true);
        }

        if (kid_1_atakes_container)
        {
            kid_1_atakes_container.parent.gameObject.SetActive(true);
        }

        if (kid_2_atakes_container)
        {
            kid_2_atakes_container.parent.gameObject.SetActive(true);
        }

        if (kid_4_atakes_container)
        {
            kid_4_atakes_container.parent.gameObject.SetActive(true);
        }

        if (commonContainer)
        {
            commonContainer.parent.gameObject.SetActive(false);
        }

        if (kidsPreviewBack)
        {
            kidsPreviewBack.SetActive(true);
        }

        m_IsStoryView = false;
    }

    #endregion //Button Callbacks

    #region PREVIEW

    /// <summary>
    /// Starts playback of the current node. It needs at least one phrase in the main node and one
    /// in the current node, and warns otherwise, naming the node in the second case. It then moves
    /// the characters to the playback camera and restarts from before the first phrase.
    /// </summary>
    [ContextMenu("PLAYBACK DIALOGUE")]
    void OpenPreviewPanel()
    {
        // Warning to preview if main path is missing
        List<jAtaka> _atakes = atakes.FindAll(b => b.dialogue_node_ids.Contains(0));
        if (_atakes.Count <= 0)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.PreviewMainDialogueUnavailable), null,
                JustCancelWarning);
            return;
        }

        _atakes = atakes.FindAll(b => b.dialogue_node_ids.Contains(currentDialogueNodeIndex));

        if (_atakes.Count <= 0)
        {
            string msg = string.Format(GetWarningText(Warnings.PreviewUnavailable), currentDialogueNodeIndex);
            ToolWarningPanel.Instance.ShowError(msg, null, JustCancelWarning);
            return;
        }

        toolState = EnumsHolder.ToolState.PLAYBACK;
        PrepareSceneImage();
        cameraDialogueKids.SetActive(false);
        CharacterSelection.Instance.MoveSelectedCharactersToPlaybackDialogue();
        cameraPlayback.SetActive(true);
        panelPlayback.SetActive(true);

        RestartPreview();
    }

    [ContextMenu("STOP PLAYBACK DIALOGUE")]
    void ClosePreviewPanel()
    {
        toolState = EnumsHolder.ToolState.EDITING;
        cameraDialogueKids.SetActive(true);
        CharacterSelection.Instance.MoveSelectedCharactersToDialogueView();
        panelPlayback.SetActive(false);
        cameraPlayback.SetActive(false);
        atakesPreview.Clear();
    }

    [ContextMenu("ATAKA PREVIEW")]
    void TestATAKAPreview()
    {
        PlayPreviewAtaka(atakes[0]);
    }

    /// <summary>
    /// Rebuilds the playback list for the current node in `atakes` order and puts the index before
    /// the first phrase. Previous is disabled and Next enabled, speech is closed and characters go
    /// idle, so the first Next plays the first phrase.
    /// </summary>
    void RestartPreview()
    {
        atakesPreview.Clear();

        atakesPreview = atakes.FindAll(b => b.dialogue_node_ids.Contains(currentDialogueNodeIndex));

        atakesPreview = atakesPreview.Distinct().ToList();
        previewAtakaIndex = -1;
        btnPreviousStep.EnableChild(false);
        btnNextStep.EnableChild(true);
        CharacterSelection.Instance.SelectedCharactersCloseAllDialogues();
        CharacterSelection.Instance.SetSelectedKidsAsIdleOnPreview();

        DeletePreviewAlternativeItems();
    }

    private void DeletePreviewAlternativeItems()
    {
        previewAlternativeItems.ForEach(b => { Destroy(b.gameObject); });
        previewAlternativeItems.Clear();
    }

    /// <summary>
    /// Advances one phrase and plays it. Previous is enabled from the second phrase on; Next is
    /// disabled once the index reaches atakesPreview.Count.RemoveOne(). Going past that value
    /// clamps the index back to it and plays nothing.
    /// </summary>
    void NextPreviewAtaka()
    {
        previewAtakaIndex++;
        btnPreviousStep.EnableChild(previewAtakaIndex > 0);
        btnNextStep.EnableChild(previewAtakaIndex < atakesPreview.Count.RemoveOne());

        if (previewAtakaIndex > atakesPreview.Count.RemoveOne())
        {
            previewAtakaIndex = atakesPreview.Count.RemoveOne();
            return;
        }

        jAtaka akt = atakesPreview[previewAtakaIndex];
        PlayPreviewAtaka(akt);
    }

    /// <summary>
    /// Steps back one phrase and plays it; going below 0 clamps the index to 0 without playing, and
    /// Previous is disabled at the first phrase.
    /// </summary>
    void PreviousPreviewAtaka()
    {
        previewAtakaIndex--;
        btnNextStep.EnableChild(previewAtakaIndex <= atakesPreview.Count.RemoveOne());
        btnPreviousStep.EnableChild(previewAtakaIndex > 0);

        if (previewAtakaIndex < 0)
        {
            previewAtakaIndex = 0;
            return;
        }

        jAtaka akt = atakesPreview[previewAtakaIndex];
        PlayPreviewAtaka(akt);
    }

    void SpeakAlternative(jAtaka ataka)
    {
        var aC = CharacterSelection.Instance.characterList.Find(b => b.characterData.ID == ataka.CharacterID);
        if (aC)
        {
            aC.SetDialogue(ataka.GetAtakaText());
        }
    }

    /// <summary>
    /// Closes every open speech, turns the phrase's character ID into an index in the selected
    /// characters, makes that character current and lets it play the phrase through SpeakAtaka.
    /// </summary>
    void PlayPreviewAtaka(jAtaka previewAtaka)
    {
        if (previewAtaka == null)
        {
            return;
        }

        CharacterSelection.Instance.SelectedCharactersCloseAllDialogues();


        /// Speak main dialogue
        var charId = CharacterSelection.Instance.GetCharacterIndexFromId(previewAtaka.CharacterID);
        atakaCharacterNow = CharacterSelection.Instance.selectedCharacters[charId];
        // Play preview anims
        atakaCharacterNow.SpeakAtaka(previewAtaka);

        DeletePreviewAlternativeItems();
    }

    #endregion

    #region DICTIONARY

    /// <summary>
    /// These lookups use the enum member's name as the key, so renaming a member of Terms, Warnings
    /// or AnimationKeys changes the text that is looked up.
    /// </summary>
    string GetTermText(Terms val)
    {
        return LocalizationManager.Instance.GetTermText(val.ToString());
    }

    string GetTermText(string val)
    {
        return LocalizationManager.Instance.GetTermText(val);
    }

    string GetWarningText(Warnings val)
    {
        return LocalizationManager.Instance.GetWarningText(val.ToString());
    }

    string GetAnimationText(AnimationKeys val)
    {
        return LocalizationManager.Instance.GetAnimationText(val.ToString());
    }

    string GetAnimationText(string val)
    {
        return LocalizationManager.Instance.GetAnimationText(val);
    }

    /// <summary>
    /// Looks up text through LocalizationManager's GetReverseAnimationText with the given value.
    /// </summary>
    string GetAnimationTextKey(string val)
    {
        return LocalizationManager.Instance.GetReverseAnimationText(val);
    }

    #endregion
}
