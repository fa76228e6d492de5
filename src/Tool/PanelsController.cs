/*
 * Coordinates the tool's main menu and the panels reached from it. Awake wires the menu, home and
 * quit buttons, and Start initializes DOTween, subscribes to the Crosstales FileBrowser callbacks
 * and shows the menu. A chosen file's text goes out through Eventer.OnScenarioFileLoaded, and when
 * Eventer.OnScenarioLoaded fires back, the templates, temporary-saved and load panels are all
 * closed. Leaving the menu raises OnExitMenu and coming back raises OnEnterMenu, so scene
 * listeners can react to both. Leaving a scenario, going home and quitting each open
 * ToolWarningPanel with a localized warning, with CancelNoAction as the do-nothing alternative.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Crosstales.FB;
using System.IO;
using System;
using TMPro;
using UnityEngine.Events;

namespace Tool
{
    public class PanelsController : MonoBehaviour
    {
        /// <summary>
        /// Items created by ShowTempSavedScenarios, kept so that the next call can destroy them
        /// before building the list again.
        /// </summary>
        private List<Transform> templateDialogueItems = new List<Transform>();

        /// <summary>
        /// PlayerPrefs keys, reloaded from SaveLoadManager every time ShowMenu runs. The string
        /// stored under each key is handed to one TemplateDialogueItem.
        /// </summary>
        public List<string> savedScenarios = new List<string>();

        /// <summary>
        /// Passed to the file dialog as its allowed extensions.
        /// </summary>
        private string[] extensions = new string[] { "json", "ial", "txt" };  //imported file formats

        [Header("[----MENU PANEL----]")]
        public GameObject panelMenu;
        public Button btnNewScenario;
        public Button btnEditScenario;
        public Button btnQuitApp;

        [Header("[----LOAD PANEL----]")]
        public Button btnLoadFile;
        public Button btnLoadTemplate;
        public Button btnExitLoadPanel;
        public Button btnLoadTempSaved;
        public Animator animLoadPanel;

        [Header("[----Templates PANEL----]")]
        public GameObject panelTemplates;
        public CanvasGroup canvasGroupTemplates;
        public Button btnExitTemplates;

        [Header("[----Temp Saved PANEL----]")]
        public GameObject panelTempSaved;
        public CanvasGroup canvasGroupTempSaved;
        public Button btnExitTempSaved;
        public Transform containerTempSaveds;
        public Transform prefabTemplateItem;

        [Header("[----DIALOGUE INPUTS----]")]
        public Button btnReturnToMenu;
        [Header("[----ALL HOME BUTTONS----]")]
        public List<Button> homeButtons = new List<Button>();

        [Space]
        public Animator animMenu;

        [Space]
        public TextMeshProUGUI textVersion;

        [Space]
        public UnityEvent OnExitMenu;
        [Space]
        public UnityEvent OnEnterMenu;

        void Awake()
        {
            btnNewScenario.onClick.AddListener(StartNewScenario);
            btnReturnToMenu.onClick.AddListener(CancelCurrentScenario);
            btnQuitApp.onClick.AddListener(AboutToQuit);
            btnEditScenario.onClick.AddListener(LoadJsonFile);
            btnExitLoadPanel.onClick.AddListener(HideLoadPanel);
            btnLoadTemplate.onClick.AddListener(LoadTemplates);
            btnExitTemplates.onClick.AddListener(ExitTemplates);
            btnLoadTempSaved.onClick.AddListener(ShowTempSavedScenarios);
            btnExitTempSaved.onClick.AddListener(ExitTempSavedScenarios);
        
            // Prefixes the application version from the project settings with v.
            textVersion.text = "v" + Application.version;

            //adding the functionality for all buttons
            foreach(Button b in homeButtons)
            {
                b.onClick.AddListener(ReturnToHome);
            }

            // Both subscriptions are removed in OnDestroy, so the static events do not keep
            // calling into a destroyed component.
            Eventer.OnShowDialogueEdit += ReturnToDialogueEdit;
            Eventer.OnScenarioLoaded += OnScenarioLoaded;
        }

        void Start()
        {
            // DOTween is initialized before ShowMenu and before any fade in this class runs.
            DOTween.Init();

            //browser events
            FileBrowser.Instance.OnOpenFilesComplete += onOpenFilesComplete;
            FileBrowser.Instance.OnSaveFileComplete += onSaveFileComplete;

            btnLoadFile.onClick.AddListener(OpenFilesAsync);

            //start with the menu
            ShowMenu();
        }

        void OnDestroy()
        {
            Eventer.OnShowDialogueEdit -= ReturnToDialogueEdit;
            Eventer.OnScenarioLoaded -= OnScenarioLoaded;

            // FileBrowser.Instance is checked for null before unsubscribing, since the browser
            // object may already be gone when this one is destroyed.
            if (FileBrowser.Instance != null)
            {
                //browser events
                FileBrowser.Instance.OnOpenFilesComplete -= onOpenFilesComplete;
                FileBrowser.Instance.OnSaveFileComplete -= onSaveFileComplete;
            }
        }

        #region File Browser
        public void OpenFilesAsync()
        {
            // Opens a single-select dialog, because the multiselect argument is false, titled Open
            // Dialogue and filtered to the extensions array. The result arrives later in
            // onOpenFilesComplete.
            FileBrowser.Instance.OpenFilesAsync("Open Dialogue", "", "", false, extensions);
        }

        public void OpenSingleFolderAsync()
        {
            FileBrowser.Instance.OpenSingleFolderAsync();
        }

        public void OpenFoldersAsync()
        {
            FileBrowser.Instance.OpenFoldersAsync(true);
        }

        /// <summary>
        /// Reads the browser's current single-file data; a cancelled dialog loads nothing.
        /// </summary>
        private void onOpenFilesComplete(bool selected, string singleFile, string[] files)
        {
            if (!selected) return;
            //load data from the file
            string data = FileBrowser.Instance.CurrentOpenSingleFileData.CTToString();
            Eventer.OnScenarioFileLoaded?.Invoke(data);
        }

        private void onOpenFoldersComplete(bool selected, string singleFolder, string[] folders)
        {
            Debug.Log("onOpenFoldersComplete: " + selected + " - '" + singleFolder + "'", this);
        }

        private void onSaveFileComplete(bool selected, string file)
        {
            // When a save path comes back, its directory is stored in PlayerPrefs under the key
            // path; for example, a file saved as C:/work/a.json stores C:/work.
            if (!string.IsNullOrEmpty(file))
            {
                PlayerPrefs.SetString("path", Path.GetDirectoryName(file));

                Debug.LogWarning(file);
                Debug.LogWarning(Path.GetDirectoryName(file));
            }
        }
        #endregion

        #region Scenario Load
        private void OnScenarioLoaded()
        {
            // Every exit method is called, even for a panel that is already closed, so whichever
            // load route produced the scenario ends with its panel hidden.
            ExitTemplates();
            ExitTempSavedScenarios();
            HideLoadPanel();
        }
        private void LoadTemplates()
        {
            // Alpha is reset to zero before activation, so the panel fades in over one second
            // instead of appearing at full opacity.
            canvasGroupTemplates.alpha = 0;
            panelTemplates.SetActive(true);
            canvasGroupTemplates.DOFade(1, 1f);
            OnExitMenu?.Invoke();
        }
        private void ExitTemplates()
        {
            // The panel is deactivated only after the one-second fade-out completes, while
            // OnEnterMenu fires at once.
            canvasGroupTemplates.DOFade(0, 1f).OnComplete(() => {
                panelTemplates.SetActive(false);
            });
            OnEnterMenu?.Invoke();
        }


        private void ShowTempSavedScenarios()
        {
            canvasGroupTempSaved.alpha = 0;
            panelTempSaved.SetActive(true);

            // Earlier items are destroyed before rebuilding, so repeated openings do not stack
            // copies. The if (tr) check skips items that were already destroyed elsewhere.
            if(templateDialogueItems.Count > 0)
            {
                foreach(Transform tr in templateDialogueItems)
                {
                    if (tr)
                    {
                        Destroy(tr.gameObject);
                    }
                }
            }
            templateDialogueItems.Clear();

            // Keys for which IsNull returns true are skipped. Every other key produces one item
            // whose Setup receives the PlayerPrefs string stored under that key and false.
            foreach (string key in savedScenarios)
            {
                if (!key.IsNull())
                {
                    Transform trItem = Instantiate(prefabTemplateItem, containerTempSaveds);
                    trItem.GetComponent<TemplateDialogueItem>().Setup(PlayerPrefs.GetString(key), false);
                    if (!templateDialogueItems.Contains(trItem))
                    {
                        templateDialogueItems.Add(trItem);
                    }
                }
            }

            canvasGroupTempSaved.DOFade(1, 1f);
        }
        private void ExitTempSavedScenarios()
        {
            // Same fade-out as ExitTemplates, but it does not raise OnEnterMenu.
            canvasGroupTempSaved.DOFade(0, 1f).OnComplete(() => {
                panelTempSaved.SetActive(false);
            });
        }

        #endregion


        #region Panel Sequence

        public void ShowMenu()
        {
            // The keys are reloaded on every visit, so the temporary-saved button shows only while
            // at least one key exists; an empty list hides it.
            savedScenarios = SaveLoadManager.Instance.LoadSavedScenarios();
            btnLoadTempSaved.gameObject.SetActive(savedScenarios.Count > 0);

            panelMenu.SetActive(true);

            OnEnterMenu?.Invoke();
        }

        private void LoadJsonFile()
        {
            ShowLoadPanel();
        }

        private void ShowLoadPanel()
        {
            // The show bool drives the load panel animator, and HideLoadPanel sets it back to
            // false. The quit button stays disabled while the panel is up.
            animLoadPanel.SetBool("show", true);
            btnExitLoadPanel.Show();
            OnExitMenu?.Invoke();
            btnQuitApp.gameObject.SetActive(false);
        }

        private void HideLoadPanel()
        {
            animLoadPanel.SetBool("show", false);
            btnExitLoadPanel.Hide();
            OnEnterMenu?.Invoke();
            btnQuitApp.gameObject.SetActive(true);
        }

        //triggers when the user presses the green create new button
        private void StartNewScenario()
        {
            // OnDataReset is raised before the animator's create flag is set.
            OnExitMenu?.Invoke();
            Eventer.OnDataReset?.Invoke();
            animMenu.SetBool("create", true);
        }

        //triggers when the user has pressed create scenario and he presses the exit button to returns to menu
        private void CancelCurrentScenario()
        {
            // The warning panel gets the localized exit text with two callbacks; CancelNoAction
            // does nothing, so only ReturnToMenu changes state.
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.OnExitWarning), null, CancelNoAction, ReturnToMenu);
        }

        private void ReturnToDialogueEdit()
        {
            // Restores the state StartNewScenario leaves, with the menu object active and create
            // set, but without raising OnDataReset.
            panelMenu.SetActive(true);
            animMenu.SetBool("create", true);
        }

        //triggers via home button
        private void ReturnToHome()
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.OnExitWarning), null, CancelNoAction, HomeReturn);
        }

        //triggers via home press
        private void HomeReturn()
        {
            // Differs from cancelling only in raising OnHomeReturn before the same ReturnToMenu
            // steps.
            Eventer.OnHomeReturn?.Invoke();
            ReturnToMenu();
        }

        //cancel menu
        private void ReturnToMenu()
        {
            panelMenu.SetActive(true);
            animMenu.SetBool("create", false);
            // Data is reset before ShowMenu reloads the saved-scenario keys and raises
            // OnEnterMenu.
            Eventer.OnDataReset?.Invoke();
            ShowMenu();
        }

        private void AboutToQuit()
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.AboutToQuit), null, CancelNoAction, QuitApp);
        }

        private void CancelNoAction()
        {
            //nothing
        }
        private string GetWarningText(Warnings val)
        {
            // The enum member's name is the lookup key; for example, Warnings.AboutToQuit looks up
            // the text for AboutToQuit.
            return LocalizationManager.Instance.GetWarningText(val.ToString());
        }

        private void QuitApp()
        {
            // PlayerPrefs are written to disk before quitting, so values set during this session,
            // such as the save path, persist.
            PlayerPrefs.Save();
            Application.Quit();
        }

        #endregion
    }
}
