/*
 * Runs the phrase-editing screen of a dialogue tool. It keeps the scenario's atakes (allAtakes)
 * and dialogue nodes (createdNodes), draws a PhraseItem row and a spacer prefab for each ataka of
 * the selected node, and steps through those atakes in a preview. Work arrives through static
 * Eventer events, which Start subscribes and OnDestroy removes. Most handlers change the lists,
 * rebuild tabs, buttons and rows, then end with RestartPreview, which recomputes the preview list
 * and the save and navigation state. currentDialogueNodeIndex is the shared state that decides
 * which node new atakes join, which rows are drawn and which node a deletion targets. Saving
 * writes the scenario JSON to PlayerPrefs, then passes the same bytes to the Crosstales
 * FileBrowser, whose completion callback re-enables the save button.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Crosstales;
using Crosstales.FB;
using Crosstales.Common.Util;

namespace Tool
{
    /// <summary>
    /// MonoBehaviour driving the phrase panel, its node tabs and the small and full-screen preview.
    /// </summary>
    public class DialoguePhrasesCreation : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; a second instance destroys its own component and leaves the first in
        /// place.
        /// </summary>
        public static DialoguePhrasesCreation Instance { get; private set; }
       
        #region INSPECTOR  
        [Space]
        public EnumsHolder.ToolState toolState;
        public GameObject panelCreatePhrases;
        public Button btnSaveDialogue;
        public TextMeshProUGUI txtSaveLabel;
        public Image iconSave;
        public Color colSaveOn;
        public Color colSaveOff;
        public Button btnReturn;

        [Space]
        public Button btnAddFirstPhrase;
        [Space]
        public Button btnAddNextPhrase;


        /// <summary>
        /// One background per node tab, indexed by node position; a tab at index t is shown while t
        /// is below createdNodes.Count.
        /// </summary>
        [Space] public List<GameObject> tabsAlternativeBackrounds = new List<GameObject>();
        /// <summary>
        /// Each tab receives a node whose ID is its own index in InitializeTabButtons, and is
        /// relabelled on language change.
        /// </summary>
        public List<TabDialogueItem> tabDialogueButtons = new List<TabDialogueItem>();
        /// <summary>
        /// Only one of these is shown at a time, normally the one at index createdNodes.Count - 1,
        /// beside the last existing tab.
        /// </summary>
        public List<Button> tabsAddAlternatives = new List<Button>();
        [Header("[DIALOGUE NODES and PHRASES ITEMS]")]
        public Button btnDeleteAlternative;
        public Button btnCancelNewNodeCreation;
        public Transform phrasesContainer;
        /// <summary>
        /// Taken from phrasesContainer in Start; OnDialogueNodeSelected turns it off and
        /// DelayEnableFitter turns it back on 0.2 seconds later.
        /// </summary>
        ContentSizeFitter fitterPhrasesContainer;
        public Transform phraseItem;
        /// <summary>
        /// Spacer prefabs placed above a row; the choice depends on whether the previous ataka and
        /// the new one belong to the main node 0.
        /// </summary>
        public Transform phraseSpaceMain, phraseSpaceAlternative, phraseSpaceMainToAlternative;
        public GameObject scrollerPanel;
        public TextMeshProUGUI dialogueLabel;
        public Image tabBackground;
        public Sprite sprTabNoPhrases;
        public Sprite sprTabWithPhrases;
        /// <summary>
        /// Highest ID handed out so far; it is incremented before each new ataka takes it. It is
        /// set to the largest loaded ID on load and reset to 1 when no node exists.
        /// </summary>
        public int atakaUniqueID = 0;
        [Space]
        public List<jAtaka> allAtakes = new List<jAtaka>();
        [Space]
        public List<PhraseItem> phraseItems = new List<PhraseItem>();
        [Space]
        public List<jDialogueNode> createdNodes = new List<jDialogueNode>();
        /// <summary>
        /// Atakes of the current node in allAtakes order, rebuilt on every RestartPreview.
        /// </summary>
        public List<jAtaka> atakesPreview = new List<jAtaka>();
        /// <summary>
        /// Filled from the localized alphabet term; entry n labels alternative node n.
        /// </summary>
        List<string> alphabet = new List<string>();

        [Header("[PLAYBACK ELEMENTS]")]
        public Image sceneImage;
        public RawImage camPreviewImage;
        public GameObject buttonsContainer;
        public Button btnPreviewNext;
        public Button btnPreviewPrevious;
        public Button btnPreviewRestart;

        [Header("[FULL PLAYBACK ELEMENTS]")]
        public GameObject panelFullScreen;
        public CanvasGroup canvasGroupFullScreen;        
        public Image sceneImageFull;
        public RawImage camPreviewImageFull;
        public Button btnFullScreen;
        public Button btnSmallScreen;
        public Button btnPreviewNextFull;
        public Button btnPreviewPreviousFull;
        public Button btnPreviewRestartFull;
        #endregion
        [Header("CREATED AT RUNTIME")]
        public int currentDialogueNodeIndex = 0;
        [Space]
        public int previewAtakaIndex;

        /// <summary>
        /// Holds the ataka between the confirmation prompt in OnAtakaDelete and the DeleteAtaka
        /// callback the prompt runs.
        /// </summary>
        jAtaka atakaToDelete;

        #region START and DESTROY  

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }
            Instance = this;
        }
        /// <summary>
        /// FileBrowser.Instance must already exist here, since its save event is subscribed
        /// directly.
        /// </summary>
        void Start()
        {
            DOTween.Init();

            Eventer.OnShowPhrasesCreation += ShowNewPhrasesCreation;
            Eventer.OnDataReset += OnDataReset;

            Eventer.OnAtakaAddToDialogue += OnAtakaAddToDialogue;
            Eventer.OnAtakaStartEditing += OnAtakaStartEditing;
            Eventer.OnAtakaDelete += OnAtakaDelete;
            Eventer.OnAtakaPlayText += OnAtakaPlayText;
            Eventer.OnAtakaForNewNodeSelected += OnAtakaNodeStartSelected;

            Eventer.OnDialogueNodeSelected += OnDialogueNodeSelected;
            Eventer.OnScenarioLoaded += OnScenarioLoaded;
            Eventer.OnLanguageChanged += OnLanguageChanged;
            Eventer.OnHomeReturn += OnHomeReturn;

            FileBrowser.Instance.OnSaveFileComplete += OnSaveFileComplete;

            // Cached for the short disable and re-enable in OnDialogueNodeSelected.
            fitterPhrasesContainer = phrasesContainer.GetComponent<ContentSizeFitter>();

            #region ADD BUTTONS CLEAN ALL AND ADD LISTENER
            btnReturn.onClick.AddListener(ReturnToCharactersPositions);
            btnSaveDialogue.onClick.AddListener(SaveScenarioDialogue);

            btnAddFirstPhrase.onClick.AddListener(NewPhrasePanelShow);
            btnAddNextPhrase.onClick.AddListener(NewPhrasePanelShow);            
            // Every add-alternative tab button runs the same handler, so which one is pressed does
            // not matter.
            tabsAddAlternatives.ForEach((b) => b.onClick.AddListener(PrepareToCreateNewAlternativeDialogueNode));
            btnDeleteAlternative.onClick.AddListener(DeleteNode);
            btnCancelNewNodeCreation.onClick.AddListener(CancelNewNodeCreation);
            #endregion

            // Tabs get their node IDs before any scenario data arrives.
            InitializeTabButtons();

            // Tabs, add buttons and panels stay hidden until ShowNewPhrasesCreation decides what
            // to show.
            tabsAlternativeBackrounds.ForEach((b) => b.gameObject.SetActive(false));
            tabsAddAlternatives.ForEach((b) => b.gameObject.SetActive(false));
            scrollerPanel.SetActive(false);
            panelCreatePhrases.SetActive(false);
           
            currentDialogueNodeIndex = 0;

            #region ADD PREVIEW CLEAN ALL AND ADD LISTENER
            btnPreviewRestart.onClick.AddListener(RestartPreview);
            btnPreviewNext.onClick.AddListener(NextPreviewAtaka);
            btnPreviewPrevious.onClick.AddListener(PreviousPreviewAtaka);

            // The full-screen buttons share the small-screen handlers, so both views move the same
            // previewAtakaIndex.
            btnPreviewRestartFull.onClick.AddListener(RestartPreview);
            btnPreviewNextFull.onClick.AddListener(NextPreviewAtaka);
            btnPreviewPreviousFull.onClick.AddListener(PreviousPreviewAtaka);
            #endregion

            btnFullScreen.onClick.AddListener(PreviewFull);
            btnSmallScreen.onClick.AddListener(PreviewSmall);
        }

        /// <summary>
        /// Alpha is set to 0 before the panel is activated, so the one-second fade starts from
        /// invisible and not from the last alpha.
        /// </summary>
        private void PreviewFull()
        {
            canvasGroupFullScreen.alpha = 0;
            panelFullScreen.SetActive(true);
            canvasGroupFullScreen.DOFade(1, 1f);
        }

        private void PreviewSmall()
        {
            // The panel is deactivated only after the fade finishes, so it visibly fades out
            // first.
            canvasGroupFullScreen.DOFade(0, 1f).OnComplete(() => panelFullScreen.SetActive(false));
        }

        /// <summary>
        /// Unsubscribes from the static events so they no longer call this destroyed component,
        /// then stores the current atakes and a temporary copy of the scenario.
        /// </summary>
        void OnDestroy()
        {
            #region REMOVE REGISTER
            Eventer.OnShowPhrasesCreation -= ShowNewPhrasesCreation;
            Eventer.OnDataReset -= OnDataReset;

            Eventer.OnAtakaAddToDialogue -= OnAtakaAddToDialogue;
            Eventer.OnAtakaStartEditing -= OnAtakaStartEditing;
            Eventer.OnAtakaDelete -= OnAtakaDelete;
            Eventer.OnAtakaPlayText -= OnAtakaPlayText;
            Eventer.OnAtakaForNewNodeSelected -= OnAtakaNodeStartSelected;
            Eventer.OnDialogueNodeSelected -= OnDialogueNodeSelected;
            Eventer.OnScenarioLoaded -= OnScenarioLoaded;
            Eventer.OnLanguageChanged -= OnLanguageChanged;
            Eventer.OnHomeReturn -= OnHomeReturn;

            FileBrowser.Instance.OnSaveFileComplete -= OnSaveFileComplete;

            // Only the add-alternative buttons lose their listeners here; the other buttons are
            // not cleared.
            tabsAddAlternatives.ForEach((b) => b.onClick.RemoveAllListeners());
            #endregion

            SaveScenarioDialogue();
            ToolScenarioCreationHolder.Instance.SaveTemporary();
        }
        #endregion

        /// <summary>
        /// Replaces the local atakes with the holder's copy. With none loaded it only shows the
        /// screen and leaves createdNodes and atakaUniqueID as they were.
        /// </summary>
        private void OnScenarioLoaded()
        {
            allAtakes.Clear();
            allAtakes.AddRange(ToolScenarioCreationHolder.Instance.GetAtakes());
            if (allAtakes.Count <= 0)
            {
                Eventer.OnShowPhrasesCreation?.Invoke();
                return;
            }

            #region Calcular el ataka_id máximo
            List<int> loadedAtakaIDs = new List<int>();
            foreach (jAtaka ataka in allAtakes) loadedAtakaIDs.Add(ataka.ID);

            // Next IDs continue after the largest loaded one: for IDs 3, 7 and 5 this gives 7, and
            // the next added ataka gets 8.
            atakaUniqueID = loadedAtakaIDs.Max();

            #endregion

            currentDialogueNodeIndex = 0;

            createdNodes.Clear();
            // Nodes are loaded before the screen is shown, so ShowNewPhrasesCreation picks the tab
            // layout for the real node count.
            createdNodes.AddRange(ToolScenarioCreationHolder.Instance.GetNodes());

            Eventer.OnShowPhrasesCreation?.Invoke();

            var nodeToShow = createdNodes.Find((b) => b.ID == currentDialogueNodeIndex);
            // Selecting node 0 builds its rows and spacers from allAtakes.
            if (nodeToShow != null) Eventer.OnDialogueNodeSelected?.Invoke(nodeToShow);
            RestartPreview();
        }

        private void OnAtakaStartEditing(jAtaka _ataka)
        {
        }

        private void OnAtakaPlayText(jAtaka _ataka)
        {
            // Plays the ataka directly without moving previewAtakaIndex.
            PlayPreviewAtaka(_ataka);
        }

        private void OnAtakaDelete(jAtaka _ataka)
        {
            atakaToDelete = _ataka;            
                        
            // Refuses the delete when the ataka is not exclusive to the current node and is either
            // the only ataka or the only one that also belongs to the main node. The warning then
            // offers no confirm action.
            if (!atakaToDelete.BelongsOnlyToNode(currentDialogueNodeIndex))
            {
                if (allAtakes.Count == 1 || allAtakes.FindAll((b) => b.BelongsAlsoToMainNode()).Count == 1)
                {
                    string mess = string.Format(GetWarningText(Warnings.DeleteLastMainAtaka), atakaToDelete.ataka_id);
                    ToolWarningPanel.Instance.ShowError(mess, null, CancelNoAction, null);
                    return;
                }
            }                       

            // Atakes in the main node and those only in alternatives get different warning texts,
            // but both confirm into DeleteAtaka. ataka_id fills the {0} slot of the text.
            if (atakaToDelete.BelongsAlsoToMainNode() || atakaToDelete.BelongsOnlyToMainNode())
            {
                string mess = string.Format(GetWarningText(Warnings.DeleteAtaka), atakaToDelete.ataka_id);
                ToolWarningPanel.Instance.ShowError(mess, DeleteAtaka, CancelNoAction, null);                  
            }
            else
            {
                string mess = string.Format(GetWarningText(Warnings.DeleteAlternativeAtaka), atakaToDelete.ataka_id);
                ToolWarningPanel.Instance.ShowError(mess, DeleteAtaka, CancelNoAction, null);                
            }                
        }

        /// <summary>
        /// Removes the row and the data entry, both matched by ID, then reselects the current node.
        /// That rebuilds every row, so the spacers of neighbours are chosen again.
        /// </summary>
        void DeleteAtaka()
        {         
            if (atakaToDelete == null) return;

            //DELETE GUI
            PhraseItem phraseToDelete = phraseItems.Find((b) => b.ataka.ID == atakaToDelete.ID);
            if (phraseToDelete)
            {
                phraseItems.Remove(phraseToDelete);
                Destroy(phraseToDelete.gameObject);
            }

            //DELETE DATA
            var atakaToRemove = allAtakes.Find((b) => b.ID == atakaToDelete.ID);
            if (atakaToRemove != null) allAtakes.Remove(atakaToRemove);

            //REFRESH
            var currentNode = createdNodes.Find((b) => b.ID == currentDialogueNodeIndex);
            if (currentNode != null) Eventer.OnDialogueNodeSelected?.Invoke(currentNode);
            RestartPreview();            
            // Replaced by a fresh jAtaka rather than null.
            atakaToDelete = new jAtaka();
        }

        void DeleteAtakesOfCharacter(int kidID)
        {
        }

        #region PREVIEW ATAKAS PHRASES

        /// <summary>
        /// Rebuilds the preview from every ataka whose node list contains the current node, without
        /// duplicates, and returns navigation to the start.
        /// </summary>
        void RestartPreview()
        {
            atakesPreview.Clear();
            atakesPreview = allAtakes.FindAll((b) => b.dialogue_node_ids.Contains(currentDialogueNodeIndex));
            atakesPreview = atakesPreview.Distinct().ToList();

            previewAtakaIndex = -1;
            btnPreviewPrevious.EnableChild(false);
            btnPreviewNext.EnableChild(true);
            btnPreviewPreviousFull.EnableChild(false);
            btnPreviewNextFull.EnableChild(true);

            bool hasPreviewLines = atakesPreview.Count > 0;
            // With nothing to preview, the scene fades to 0.3 alpha and the camera image to 0.5
            // over 0.1 seconds, ignoring time scale.
            sceneImage.CrossFadeAlpha(hasPreviewLines ? 1 : 0.3f, 0.1f, true);
            camPreviewImage.CrossFadeAlpha(hasPreviewLines ? 1 : 0.5f, 0.1f, true);
            
            if (hasPreviewLines) btnFullScreen.Show(); else btnFullScreen.Hide();

            buttonsContainer.SetActive(hasPreviewLines);
            // Saving is possible only while the current node has atakes.
            btnSaveDialogue.interactable = hasPreviewLines;
            txtSaveLabel.color = hasPreviewLines ? colSaveOn : colSaveOff ;
            iconSave.color = hasPreviewLines ?  Color.white : new Color(1, 1, 1, 0.3f);

            hasPreviewLines = atakesPreview.Count > 0;
            // The first add-alternative button appears only when the node has atakes and at most
            // one node exists, and it is clickable only with at least two atakes to branch from.
            // This overrides the tab state the callers set just before.
            tabsAddAlternatives[0].gameObject.SetActive(hasPreviewLines  && !(createdNodes.Count > 1));
            tabsAddAlternatives[0].interactable = atakesPreview.Count > 1;

            tabBackground.sprite = phraseItems.Count > 0 ? sprTabWithPhrases : sprTabNoPhrases;

            // Closes open speech and idles the selected characters so a restart does not leave a
            // line on screen.
            CharactersController.Instance.SelectedCharactersCloseAllDialogues();
            CharactersController.Instance.SetSelectedKidsAsIdleOnPreview();
        }

        /// <summary>
        /// With three atakes, index -1 goes to 0 and plays the first; Previous is off and Next is
        /// on. At index 2 Next turns off, and a further press goes to 3, is clamped back to 2 and
        /// plays nothing.
        /// </summary>
        void NextPreviewAtaka()
        {
            if (atakesPreview.Count <= 0) return;

            previewAtakaIndex++;
            btnPreviewPrevious.EnableChild(previewAtakaIndex > 0);
            btnPreviewNext.EnableChild(previewAtakaIndex < (atakesPreview.Count - 1));
            btnPreviewPreviousFull.EnableChild(previewAtakaIndex > 0);
            btnPreviewNextFull.EnableChild(previewAtakaIndex < (atakesPreview.Count - 1));

            if (previewAtakaIndex > atakesPreview.Count - 1)
            {
                previewAtakaIndex = atakesPreview.Count - 1;
                return;
            }

            var ataka = atakesPreview[previewAtakaIndex];            
            PlayPreviewAtaka(ataka);
        }

        /// <summary>
        /// From index 0 a press goes to -1 and is clamped back to 0 without replaying. Next stays
        /// enabled after any step back from a valid index.
        /// </summary>
        void PreviousPreviewAtaka()
        {            
            if (atakesPreview.Count <= 0) return;
            
            previewAtakaIndex--;
            btnPreviewNext.EnableChild(previewAtakaIndex <= atakesPreview.Count - 1);
            btnPreviewPrevious.EnableChild(previewAtakaIndex > 0);
            btnPreviewNextFull.EnableChild(previewAtakaIndex <= atakesPreview.Count - 1);
            btnPreviewPreviousFull.EnableChild(previewAtakaIndex > 0);

            if (previewAtakaIndex < 0)
            {
                previewAtakaIndex = 0;
                return;
            }

            var ataka = atakesPreview[previewAtakaIndex];            
            PlayPreviewAtaka(ataka);
        }

        /// <summary>
        /// Ignores null. Otherwise it makes the character speak first, then raises OnPhraseStarted
        /// with the key and scenario path below.
        /// </summary>
        void PlayPreviewAtaka(jAtaka previewAtaka)
        {
            if (previewAtaka == null) return;

            CharactersController.Instance.CharacterSpeakAtaka(previewAtaka);

            // For ataka_id 12 the key is "ataka_id_12". The scenario part is the scenario ID
            // followed by "/" and the current language.
            var key = "ataka_id_" + previewAtaka.ataka_id;
            var scenario = ToolScenarioCreationHolder.Instance.GetCurrentScenario.scenarioID + "/" + LocalizationManager.Instance.LanguageNow;
            Eventer.OnPhraseStarted?.Invoke(key, scenario);
        }

        #endregion

        /// <summary>
        /// Refresh GUI depending on all Atakes
        /// </summary>
        void OnAtakaAddToDialogue(jAtaka _ataka)
        {
            // Edits and new atakes both arrive through this event. An edit updates the stored
            // ataka in place, and a new ataka gets an ID, a node and a row.
            if (IsAtakaFromEdit(_ataka))
            {
                // Matched by ataka_id, and the values are copied into the existing object so every
                // list holding it sees the change.
                var atakaOnEdit = allAtakes.Find((b) => b.ataka_id == _ataka.ataka_id);
                atakaOnEdit?.CopyValuesFrom(_ataka);

                phraseItems.Find((b) => b.ataka.ID == atakaOnEdit.ID).Setup(atakaOnEdit);                
            }
            else
            {
                // The new ataka joins the current node before its ID is assigned.
                _ataka.AddNodeID(currentDialogueNodeIndex);

                // For example, with atakaUniqueID 7 the new ataka gets ID 8.
                atakaUniqueID++;
                _ataka.ID = atakaUniqueID;
                var phraseSpawner = this.phraseSpaceMain;

                // Sorting the node's atakes with the new one by ID gives its predecessor. With
                // node IDs 2 and 5 and new ID 8 the list is 2, 5, 8, so the position is 2 and the
                // predecessor is ID 5.
                List<jAtaka> sortList = allAtakes.FindAll((b) => b.BelongsToNode(currentDialogueNodeIndex));
                sortList.Add(_ataka);
                sortList.Sort(delegate (jAtaka a, jAtaka b)
                {
                    return a.ID.CompareTo(b.ID);
                });

                int sortedPosition = 0;
                for (int i = 0; i < sortList.Count; i++)
                {
                    if (sortList[i].ID == atakaUniqueID) sortedPosition = i;
                }

                sortedPosition--;
                jAtaka atakaComparative = sortedPosition < 0 ? null : sortList[sortedPosition];

                // Without a predecessor the main spacer is used. Otherwise main-to-main uses the
                // main spacer, and main-to-non-main uses the main-to-alternative spacer. After a
                // non-main predecessor, the alternative spacer is used only when the new ataka is
                // in exactly one non-main node; otherwise the main spacer from above stays.
                if (sortedPosition < 0)
                {
                    phraseSpawner = sortList.Count > 0 ? phraseSpaceMain : null;
                }
                else if (atakaComparative != null)
                {
                    if (atakaComparative.BelongsToNode(0))
                    {
                        if (_ataka.BelongsToNode(0))
                        {
                            phraseSpawner = phraseSpaceMain;
                        }
                        else
                        {
                            phraseSpawner = phraseSpaceMainToAlternative;
                        }
                    }
                    else
                    {
                        if (_ataka.BelongsOnlyInOneNodeAndNotTheMainNode()) phraseSpawner = phraseSpaceAlternative;                        
                    }
                }
                else
                {
                    phraseSpawner = sortList.Count > 0 ? phraseSpaceMain : null;
                }

                // The first ataka of a node gets no spacer. The spacer is created before the row,
                // so it sits above it in the container.
                var _space = sortList.Count <= 1 ? null : Instantiate(phraseSpawner, phrasesContainer);
                var _phrase = Instantiate(phraseItem, phrasesContainer).GetComponent<PhraseItem>();
                // The row keeps its spacer object in mySpace.
                _phrase.mySpace = _space == null ? null : _space.gameObject;
                _phrase.Setup(_ataka);

                if (!phraseItems.Contains(_phrase)) phraseItems.Add(_phrase);
                if (!allAtakes.Contains(_ataka)) allAtakes.Add(_ataka);
            }            
           
            //Create first dialogue node if not exists
            if (allAtakes.Count == 1 && createdNodes.Count <= 0)
            {
                var dialogueNode = new jDialogueNode() { ID = 0, Type = EnumsHolder.DialogueNodeType.MAIN };
                ToolScenarioCreationHolder.Instance.DialogueAddNode(dialogueNode);
                createdNodes.Add(dialogueNode);
            }

            //DIALOGUE SELECT TAB & ADD BUTTONS & SHOW FOLDER
            tabsAlternativeBackrounds.ForEach((b) => b.gameObject.SetActive(false));
            tabsAddAlternatives.ForEach((b) => b.gameObject.SetActive(false));

            // With three nodes, tabs 0 to 2 show and the add button at index 2 appears. When every
            // add button is taken by a node, none shows.
            if (createdNodes.Count > 1)
            {
                for (int t = 0; t < tabsAlternativeBackrounds.Count; t++)
                {
                    tabsAlternativeBackrounds[t].SetActive(t < createdNodes.Count);
                }

                // The add-alternative button shown is the one at index createdNodes.Count - 1,
                // which sits next to the last existing node tab; with every tab in use there is none.
                if (createdNodes.Count < tabsAddAlternatives.Count) tabsAddAlternatives[createdNodes.Count - 1].gameObject.SetActive(true);
            }
            else
            {
                // With at most one node the label appears once the main node exists, and only the
                // first add button is offered.
                dialogueLabel.gameObject.SetActive(createdNodes.Count > 0);
                tabsAlternativeBackrounds[0].SetActive(false);
                tabsAddAlternatives[0].gameObject.SetActive(true);
            }

            scrollerPanel.SetActive(true);                        

            //REFRESH
            phrasesContainer.Refresh();
            phraseItems.ForEach((b) => b.RefreshRect());

            btnCancelNewNodeCreation.gameObject.SetActive(false);
            // The first-phrase button and the next-phrase button are mutually exclusive on whether
            // any ataka exists.
            btnAddNextPhrase.gameObject.SetActive(allAtakes.Count > 0);
            btnAddFirstPhrase.gameObject.SetActive(allAtakes.Count <= 0);
            RestartPreview();
        }

        /// <summary>
        /// Returns true only when the ataka already lists the current node and an ataka with the
        /// same ID is stored. It returns false for an ataka that isNull reports on, or when nothing
        /// is stored.
        /// </summary>
        bool IsAtakaFromEdit(jAtaka _ataka)
        {
            if (_ataka.isNull()) return false;
            if (allAtakes.Count > 0)
            {
                if (_ataka.BelongsToNode(currentDialogueNodeIndex))
                {
                    if (!allAtakes.Find((b) => b.ID == _ataka.ID).isNull()) return true;
                }
            }                

            return false;
        }

        void NewPhrasePanelShow()
        {            
            Eventer.OnNewPhrasePanelShow?.Invoke();
            // The phrase list stays hidden while there are no atakes to show.
            scrollerPanel.SetActive(allAtakes.Count > 0);
        }

        /// <summary>
        /// Uses one of three layouts by node count: several nodes get all node tabs, one node gets
        /// the main label and the next-phrase button, none gets the first-phrase button and no
        /// list.
        /// </summary>
        void ShowNewPhrasesCreation()
        {
            sceneImage.sprite = ToolScenarioCreationHolder.Instance.GetSceneTexture();
            sceneImageFull.sprite = ToolScenarioCreationHolder.Instance.GetSceneTexture();

            tabsAlternativeBackrounds.ForEach((b) => b.SetActive(false));
            tabsAddAlternatives.ForEach((b) => b.gameObject.SetActive(false));

            if (createdNodes.Count > 1)
            {                
                for (int t = 0; t < tabsAlternativeBackrounds.Count; t++)
                {
                    tabsAlternativeBackrounds[t].SetActive(t < createdNodes.Count);
                }

                if (createdNodes.Count < tabsAddAlternatives.Count) tabsAddAlternatives[createdNodes.Count - 1].gameObject.SetActive(true);
                btnAddNextPhrase.gameObject.SetActive(true);
            }
            else if (createdNodes.Count == 1)
            {
                dialogueLabel.text = GetTerm(Terms.BasicNode);
                dialogueLabel.gameObject.SetActive(true);
                
                tabsAlternativeBackrounds[0].SetActive(false);    
                tabsAddAlternatives[0].gameObject.SetActive(true);

                btnAddFirstPhrase.gameObject.SetActive(false);
                btnAddNextPhrase.gameObject.SetActive(true);
            }
            else
            {
                dialogueLabel.text = GetTerm(Terms.BasicNode);
                dialogueLabel.gameObject.SetActive(false);
                
                tabsAlternativeBackrounds[0].SetActive(false);
                tabsAddAlternatives[0].gameObject.SetActive(true);
                scrollerPanel.SetActive(false);

                btnAddFirstPhrase.gameObject.SetActive(true);
                btnAddNextPhrase.gameObject.SetActive(false);

                // With no nodes the counter restarts at 1, so the first new ataka gets ID 2.
                atakaUniqueID = 1;
            }
            
            panelCreatePhrases.SetActive(true);
            RestartPreview();
        }
        
        void ReturnToCharactersPositions()
        {
            Eventer.OnShowSelectCharactersPositionsPanel?.Invoke();
            panelCreatePhrases.SetActive(false);
        }

        void OnLanguageChanged()
        {
            // The alphabet is reloaded first so the tabs relabel from the new language's term.
            GetAlphabet();

            for (int i = 0; i < tabDialogueButtons.Count; i++)
            {
                tabDialogueButtons[i].ChangeAlphabetID();
            }
        }

        #region NODES
        void GetAlphabet()
        {
            // Trim removes spaces only at the ends of the whole term, so for "A, B, C" the entries
            // are "A", " B" and " C".
            var termAlphabet = GetTerm(Terms.alphabet).Trim(' ');
            alphabet = termAlphabet.Split(',').ToList<string>();
        }

        /// <summary>
        /// Reloads the term on every call. An index past the list falls back to the number, so
        /// index 5 with three entries gives "5".
        /// </summary>
        string GetAlphabetChar(int indx)
        {
            GetAlphabet();
            if (indx >= alphabet.Count) return indx.ToString();

            return alphabet[indx];
        }

        void InitializeTabButtons()
        {
            // Each tab gets a node whose ID is its index and whose type is ALTERNATIVE, index 0
            // included.
            for (int i = 0; i < tabDialogueButtons.Count; i++)
            {
                var node = new jDialogueNode()
                {
                    ID = i,
                    Type = EnumsHolder.DialogueNodeType.ALTERNATIVE
                };

                tabDialogueButtons[i].InitTab(node);
            }
        }

        /// <summary>
        /// From an alternative node it first returns to the main node. Branching needs at least two
        /// atakes in total, otherwise a warning shows and nothing else happens.
        /// </summary>
        void PrepareToCreateNewAlternativeDialogueNode()
        {            
            if (currentDialogueNodeIndex > 0 && createdNodes.Count > 1) Eventer.OnDialogueNodeSelected?.Invoke(createdNodes[0]);

            if (allAtakes.Count <= 1)
            {
                ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.new_node_few_phrases), null, CancelNoAction, null);
                return;
            }
            
            // The main node is selected so the user picks the branch point among its rows.
            if (createdNodes.Count > 0) Eventer.OnDialogueNodeSelected?.Invoke(createdNodes[0]);            
            WaitUserToSelectAtakaForNewNodeToBegin();
        }

        void WaitUserToSelectAtakaForNewNodeToBegin()
        {
            // Shows the cancel button and hides add-next, so no phrase is added while a start
            // ataka is being chosen.
            btnCancelNewNodeCreation.gameObject.SetActive(true);
            btnAddNextPhrase.gameObject.SetActive(false);

            // Turns on the per-row buttons that raise OnAtakaForNewNodeSelected with the chosen
            // ataka ID.
            Eventer.OnEnableButtonSelectAtakaForNode?.Invoke();            
            ToolWarningPanel.Instance.ShowError(GetTerm(Terms.SelectStartNodeAtaka), null, null, CancelNoAction);
        }

        void CancelNewNodeCreation()
        {
            Eventer.OnDisableButtonSelectAtakaForNode?.Invoke();
            
            // With a single node the first add button is restored and the tab background stays
            // hidden.
            if (createdNodes.Count <= 1)
            {
                tabsAlternativeBackrounds[0].SetActive(false);
                tabsAddAlternatives[0].gameObject.SetActive(true);
            }

            btnCancelNewNodeCreation.gameObject.SetActive(false);
            btnAddNextPhrase.gameObject.SetActive(true);
        }

        void OnAtakaNodeStartSelected(int atakaID)
        {
            Debug.LogWarning("OnAtakaNodeStartSelected = " + atakaID);
           
            // The selection buttons are turned off before the node is built so a second pick
            // cannot start another node.
            Eventer.OnDisableButtonSelectAtakaForNode?.Invoke();

            NewNodeCreation(atakaID);            
        }        

        void NewNodeCreation(int atakaID)
        {
            // These lines are collected before currentDialogueNodeIndex changes. Every line of the
            // current node with an ID up to and including the chosen one becomes the shared
            // opening of the new branch.
            var _startTempAtakes = allAtakes.FindAll((b) => b.BelongsToNode(currentDialogueNodeIndex) && b.ID <= atakaID);

            // The new node takes the first free ID reported by the scenario's dialogue.
            currentDialogueNodeIndex = ToolScenarioCreationHolder.Instance.GetDialogue().GetFirstAvailableNodeID();

            // In the editor it only logs when that ID already exists among createdNodes.
            if (Application.isEditor) 
            {
                Debug.LogWarningFormat("NewNodeCreation {0} until ataka {1}", currentDialogueNodeIndex, atakaID); 

                foreach (var item in createdNodes)
                {
                    if (item.ID == currentDialogueNodeIndex)
                    {
                        Debug.LogWarningFormat("NODE {0} ALREADY EXISTS!", currentDialogueNodeIndex);
                    }
                }
            }

            var dialogueAlternative = new jDialogueNode() { ID = currentDialogueNodeIndex, Type = EnumsHolder.DialogueNodeType.ALTERNATIVE };
            ToolScenarioCreationHolder.Instance.DialogueAddNode(dialogueAlternative);
            createdNodes.Add(dialogueAlternative);
            dialogueAlternative.ID = currentDialogueNodeIndex;

            //DIALOGUE SELECT TAB & ADD BUTTONS & SHOW FOLDER        
            for (int t = 0; t < tabsAlternativeBackrounds.Count; t++)
            {
                // Tabs up to and including the new ID are shown; new ID 2 shows tabs 0, 1 and 2.
                tabsAlternativeBackrounds[t].SetActive(t <= currentDialogueNodeIndex);
            }

            tabsAddAlternatives.ForEach((b) => b.gameObject.SetActive(false));
            // The add button beside the new tab is shown if one exists at that index.
            if (currentDialogueNodeIndex < tabsAddAlternatives.Count) tabsAddAlternatives[currentDialogueNodeIndex].gameObject.SetActive(true);


            // For example, if the main node holds 1, 2, 3 and 4 and the user picks 3, then 1, 2
            // and 3 also list the new node while 4 stays main only.
            _startTempAtakes.ForEach((b) => b.AddNodeID(currentDialogueNodeIndex));
            // Selecting the new node draws its rows and makes it current.
            Eventer.OnDialogueNodeSelected?.Invoke(dialogueAlternative);

            btnCancelNewNodeCreation.gameObject.SetActive(false);
            btnAddNextPhrase.gameObject.SetActive(allAtakes.Count > 0);
            btnAddFirstPhrase.gameObject.SetActive(allAtakes.Count <= 0);
            RestartPreview();
        }

        /// <summary>
        /// Rows are rebuilt from every ataka listing the node, without duplicates and in ascending
        /// ID order. currentDialogueNodeIndex changes only after the rows exist.
        /// </summary>
        void OnDialogueNodeSelected(jDialogueNode node)
        {
            scrollerPanel.SetActive(true);

            List<jAtaka> _list = new List<jAtaka>();
            _list = allAtakes.FindAll((b) => b.dialogue_node_ids.Contains(node.ID));
            _list = _list.Distinct().ToList();

            DestroyGuiPhrasesItems();

            //Sorting
            _list.Sort(delegate (jAtaka a, jAtaka b)
            {
                return a.ID.CompareTo(b.ID);
            });

            CreateGuiAtakesItems(_list); 

            currentDialogueNodeIndex = node.ID;
            // The main node uses the BasicNode term. Others add the alphabet entry at their ID, so
            // node 1 uses alphabet[1].
            dialogueLabel.text = currentDialogueNodeIndex == 0 ? GetTerm(Terms.BasicNode) : GetTerm(Terms.AlternativeNode) + " " + GetAlphabetChar(currentDialogueNodeIndex);
            dialogueLabel.gameObject.SetActive(true);            

            //DIALOGUE SELECT TAB & ADD BUTTONS & SHOW FOLDER
            tabsAlternativeBackrounds.ForEach((b) => b.SetActive(false) );
            tabsAddAlternatives.ForEach((b) => b.gameObject.SetActive(false));


            // With at most one node no tab background shows, only the first add button.
            if (createdNodes.Count <= 1)
            {
                tabsAlternativeBackrounds[0].SetActive(false);
                tabsAddAlternatives[0].gameObject.SetActive(true);
            }
            else
            {               
                for (int t = 0; t < tabsAlternativeBackrounds.Count; t++)
                {
                    tabsAlternativeBackrounds[t].SetActive(t < createdNodes.Count);
                }

                if (createdNodes.Count < tabsAddAlternatives.Count) tabsAddAlternatives[createdNodes.Count - 1].gameObject.SetActive(true);
            }
            
            //REFRESH
            phrasesContainer.Refresh();
            phraseItems.ForEach((b) => b.RefreshRect());
            RestartPreview();
            
            // Pending calls are cancelled so rapid selections restart the 0.2-second delay instead
            // of stacking. Invoke finds the method by its name string, so renaming it stops this.
            CancelInvoke("DelayEnableFitter");
            fitterPhrasesContainer.enabled = false;
            Invoke("DelayEnableFitter", 0.2f);
        }

        /// <summary>
        /// Turns the fitter back on after layout settles, refreshes the rows and puts preview
        /// navigation back at its start.
        /// </summary>
        void DelayEnableFitter()
        {            
            fitterPhrasesContainer.enabled = true;

            //REFRESH
            phrasesContainer.Refresh();
            phraseItems.ForEach((b) => b.RefreshRect());

            btnPreviewPrevious.EnableChild(false);
            btnPreviewPreviousFull.EnableChild(false);
            btnPreviewNext.EnableChild(true);
            btnPreviewNextFull.EnableChild(true);
        }

        void DeleteNode()
        {
            // The main node, ID 0, cannot be deleted; only a warning is shown.
            if (currentDialogueNodeIndex == 0)
            {
                ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.DeleteBasicNodeWarning), null, CancelNoAction, null);
                return;
            }
            
            // The node ID fills the {0} slot of the confirmation text.
            string mess = string.Format(GetWarningText(Warnings.DeleteNodeWarning), currentDialogueNodeIndex);
            ToolWarningPanel.Instance.ShowError(mess, JustDeleteNode, CancelNoAction, null);
        }

        void JustDeleteNode()
        {
            // The ID is copied before the passes below, since currentDialogueNodeIndex is reset
            // later.
            int nodeID = currentDialogueNodeIndex;
            Debug.LogWarning("DELETING NODE " + nodeID);

            //Eliminar atakes + modificar rutas
            //DELETE DATA
            allAtakes.RemoveAll((b) => b.BelongsOnlyToNode(nodeID));            
            allAtakes.ForEach((b) => b.DecreaseNodeID(nodeID));
            allAtakes.ForEach((b) => b.RemoveNodeIDandDecreaseTheRest(nodeID));  

            //Eliminar Node + modificar rutas
            var _node = createdNodes.Find((b) => b.ID == nodeID);
            if (_node != null) createdNodes.Remove(_node);

            // The remaining nodes adjust their IDs relative to the deleted one, and the holder
            // receives the adjusted list.
            createdNodes.ForEach((b) => b.DecreaseNodeID(nodeID));

            ToolScenarioCreationHolder.Instance.DialogueReplaceNodes(createdNodes);

            //REFRECH LIST BY LOWERING FIRST
            currentDialogueNodeIndex = 0;

            if (createdNodes.Count > 0)
            {
                Eventer.OnDialogueNodeSelected?.Invoke(createdNodes[0]);
                
                // With only one node left the layout reverts to the single-node tabs.
                if (createdNodes.Count <= 1)
                {
                    tabsAlternativeBackrounds[0].SetActive(false);
                    tabsAddAlternatives[0].gameObject.SetActive(true);
                }
            }
        }

        #endregion


        #region GUI

        void DestroyGuiPhrasesItems()
        {
            // Destroy takes effect at the end of the frame, but the list is emptied at once so new
            // rows can be added straight away.
            phraseItems.ForEach((b) => Destroy(b.gameObject));
            phraseItems.Clear();
        }

        /// <summary>
        /// Applies the same spacer rules as OnAtakaAddToDialogue, but the predecessor is the
        /// previous entry of the given sorted list. An empty or null list does nothing.
        /// </summary>
        void CreateGuiAtakesItems(List<jAtaka> _atakes)
        {
            if (_atakes == null || _atakes.Count <= 0) return;

            for (int i = 0; i < _atakes.Count; i++)
            {                
                var phraseSpawner = this.phraseSpaceMain;

                if(i > 0)
                {
                    int indexComparative = i == 0 ? 0 : i - 1;
                    var atakaComparative = _atakes[indexComparative];

                    if (indexComparative < 0)
                    {
                        phraseSpawner = _atakes.Count > 0 ? phraseSpaceMain : null;
                    }
                    else if (atakaComparative != null)
                    {
                        if (atakaComparative.BelongsToNode(0))
                        {
                            if (_atakes[i].BelongsToNode(0))
                            {
                                phraseSpawner = phraseSpaceMain;
                            }
                            else
                            {
                                phraseSpawner = phraseSpaceMainToAlternative;
                            }
                        }
                        else
                        {
                            if (_atakes[i].BelongsOnlyInOneNodeAndNotTheMainNode()) phraseSpawner = phraseSpaceAlternative;
                        }
                    }
                    else
                    {
                        phraseSpawner = _atakes.Count > 0 ? phraseSpaceMain : null;
                    }
                }
                
                var _space = i <= 0 ? null : Instantiate(phraseSpawner, phrasesContainer);
                var _phrase = Instantiate(phraseItem, phrasesContainer).GetComponent<PhraseItem>();
                _phrase.mySpace = _space == null ? null : _space.gameObject;
                _phrase.Setup(_atakes[i]);
                if (!phraseItems.Contains(_phrase)) phraseItems.Add(_phrase);

                //No repetimos porque necesitamos los atakes en GUI y en el Scriptable reflejados
                if (allAtakes.Find((b) => b.ID == _atakes[i].ID) == null) allAtakes.Add(_atakes[i]);
            }

            //REFRESH
            phrasesContainer.Refresh();
            phraseItems.ForEach((b) => b.RefreshRect());
        }

        #endregion


        #region SAVE

        /// <summary>
        /// Nothing is stored while there are no atakes. The holder gets the atakes before the
        /// scenario is serialized.
        /// </summary>
        void SaveScenarioDialogue()
        {
            if (allAtakes.Count  <= 0) return;
            ToolScenarioCreationHolder.Instance.SaveAtakes(allAtakes);
            SaveFileAsync();
        }

        #region File saving
        /// <summary>
        /// Starts a file save asynchronously. 
        /// The result is returned in 'OnSaveFileComplete'.
        /// </summary>        
        public void SaveFileAsync()
        {
            // Outside play mode no coroutine is started.
            if (!Application.isPlaying) return;
            
            // The button is disabled and dimmed until OnSaveFileComplete restores it.
            btnSaveDialogue.interactable = false;
            txtSaveLabel.color = colSaveOff;
            iconSave.color = new Color(1, 1, 1, 0.3f);
            StartCoroutine(DelaySave());
        }

        IEnumerator DelaySave()
        {                        
            var _scenario = ToolScenarioCreationHolder.Instance.GetCurrentScenario;
            // The holder's current scenario, atakes included, is serialized with Unity's
            // JsonUtility.
            string jsonString = JsonUtility.ToJson(_scenario);
            if (jsonString.IsNull())
            {
                // Re-enables clicking when there is no JSON to save.
                btnSaveDialogue.interactable = true;
                yield break;
            }

            //STRING TO SAVE AS
            string keyScenario = _scenario.scenarioID;

            //SAVE TXT           
            List<string> _tempList = new List<string>();
            // The JSON is stored under the scenario ID, and the "scenarios" array keeps each ID
            // once. Saving a scenario twice updates its entry without duplicating the ID.
            PlayerPrefs.SetString(keyScenario, jsonString);
            
            if (PlayerPrefs.HasKey("scenarios")) _tempList = PlayerPrefsX.GetStringArray("scenarios").ToList();
            if (!_tempList.Contains(keyScenario)) _tempList.Add(keyScenario);
            PlayerPrefsX.SetStringArray("scenarios", _tempList.ToArray());
            
            PlayerPrefs.Save();


            //File Browser
            FileBrowser.Instance.CurrentSaveFileData = jsonString.CTToByteArray();
            yield return new WaitForSeconds(0.2f);
            
            if (FileBrowser.Instance.CurrentSaveFileData == null)
            {
                btnSaveDialogue.interactable = true;
                yield break;
            }

            string titleFileBrowser = _scenario.scenarioID;
            string[] validExtensions = { "json", "ial", "txt" };
            // Opens the save dialog with an empty start folder, the scenario ID as the default
            // name and three allowed extensions.
            FileBrowser.Instance.SaveFileAsync("Save Dialogue", "", titleFileBrowser, validExtensions);
        }

        #region Callbacks
        /// <summary>
        /// The button is restored whether or not a file was chosen; both arguments are ignored.
        /// </summary>
        private void OnSaveFileComplete(bool selected, string file)
        {            
            btnSaveDialogue.interactable = true;
            txtSaveLabel.color = colSaveOn;
            iconSave.color = Color.white;
            
        }
        #endregion
        #endregion
        #endregion

        #region UTILS

        string GetTerm(Terms key)
        {
            // The enum member's name is used as the localization key.
            return LocalizationManager.Instance.GetTermText(key.ToString());
        }

        string GetWarningText(Warnings val)
        {
            return LocalizationManager.Instance.GetWarningText(val.ToString());
        }

        /// <summary>
        /// Passed to the warning panel wherever a callback is needed but nothing should happen.
        /// </summary>
        void CancelNoAction()
        {
            //Nothing
        }

        /// <summary>
        /// Clears rows, nodes and atakes and returns to the main node; atakaUniqueID is kept.
        /// </summary>
        void OnDataReset()
        {
            DestroyGuiPhrasesItems();
            createdNodes.Clear();
            allAtakes.Clear();
            phraseItems.Clear();
            currentDialogueNodeIndex = 0;
        }

        void OnHomeReturn()
        {
            panelCreatePhrases.SetActive(false);            
        }
        #endregion
    }
}
