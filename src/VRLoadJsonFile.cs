using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Crosstales;
using Crosstales.FB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class works as a launcher for scenarios.  Loads the available
/// scenarios from the "scenarios" directory before the child is placed into
/// the VR world, and allows to select the scenario to play.
/// </summary>

public class VRLoadJsonFile : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private Scenario scenarioOnLoad;

    //to aviod multiple dialogue opening
    bool isFileDialogueOpened;

    /// The "start" canvas, hosting this script.
    public GameObject canvasStart;

    /// The display which displays the scenario info as loaded.
    public GameObject panelStartScenario;

    /// The display panel which you interact with
    public GameObject panelLoadScenario;

    public TextMeshProUGUI textScenarioTitle;
    public TextMeshProUGUI textDialodueDesc;
    public RawImage imageScene;

    /// This is the "Load Scenario Item" object that gets
    /// spawned when we populate the available scenario list.
    /// It's instantiated into the "scenarioItemParent" object
    /// which hosts all scenarios in the "load scenario" panel.
    [Space(8f)]
    public Transform scenarioItemPrefab;
    public Transform scenarioItemsParent;

    /// If there are no files in the scenario directory,
    /// this warning message appears.
    public GameObject warningMissingScenarios;

    [Space(8f)]
    /// An array we access to grab and load the sprites for the scene
    /// selection to display.
    public List<Texture> sceneTextures = new List<Texture>();
    #endregion Variables

    /// <summary>
    /// This is null-free only after ResetData or a successful LoadScenarioJson has set it.
    /// </summary>
    public Scenario GetCurrentScenario { get { return scenarioOnLoad; } }

    public void OpenMenuCanvas()
    {
        panelLoadScenario.SetActive(true);

        panelStartScenario.SetActive(false);
        canvasStart.SetActive(true);
    }

    void Start()
    {
        warningMissingScenarios.SetActive(false); // ensure message doesn't show
        ToolEvents.OnReturnToMenu += OnReturnToMenu;

        // Populates the scene selection gallery.
        string iScenarioPath = Path.GetFullPath(Application.dataPath + "/../[### Scenarios ###]/");

        // Make sure the folder exists first.
        if (!Directory.Exists(iScenarioPath))
        {
            // The folder is created next to the data folder so that staff have a place to drop
            // scenario files.
            Directory.CreateDirectory(iScenarioPath);
        }

        // Build an array of files in the directory with
        // the ".json" extension.
        string[] files = Directory.GetFiles(iScenarioPath, "*.json");

        // If it's an empty list, display a message warning that
        // there are no scenarios found.
        if (files.Length == 0)
        {
            // Nothing is spawned, and only the warning message is shown.
            Debug.LogWarning("NO FILES FOUND!!!");
            warningMissingScenarios.SetActive(true);
            return;
        }

        foreach (string iFilePath in files)
        {
            string jsonStr = File.ReadAllText(iFilePath);

            Scenario iScenario;
            try
            {
                iScenario = JsonUtility.FromJson<Scenario>(jsonStr);
            }
            catch (System.ArgumentException)
            {
                // A file that is not valid JSON gets no list item; the later files are still read.
                continue;
            }

            if (iScenario != null)
            {
                // Files without a scenario ID get no list item.
                if (!string.IsNullOrWhiteSpace(iScenario.scenarioID))
                {
                    ScenarioItemRuntime theObject =
                        Instantiate(scenarioItemPrefab, scenarioItemsParent)
                        .GetComponent<ScenarioItemRuntime>();


                    // Scene ids 1 to 5 map to texture indices 0 to 4, so scene 3 uses
                    // sceneTextures[2]. Id 0 gives -1: the item is still spawned but Init is not
                    // called. An id above sceneTextures.Count throws.
                    int _sceneId = iScenario.scene.GetSceneID() - 1;

                    if (_sceneId >= 0)
                    {
                        theObject.Init(iScenario, sceneTextures[_sceneId]);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Starts the routine that loads a scenario locally.
    /// </summary>
    [ContextMenu("LoadScenarioLocally")]
    public void LoadScenarioLocally()
    {
        isFileDialogueOpened = true;
        StartCoroutine(ShowLoadDialogCoroutine());
    }


    IEnumerator ShowLoadDialogCoroutine()
    {
        string _path = string.Empty;

        if (PlayerPrefs.HasKey("path"))
        {
            _path = PlayerPrefs.GetString("path");
        }

        _path = string.IsNullOrWhiteSpace(_path) ? "C:\\Users" : _path;

        FileBrowser.Instance.OnOpenFilesComplete += OnLoadDialogComplete;
        FileBrowser.Instance.OpenFilesAsync("Load Scenario", _path, "", false, "json");

        isFileDialogueOpened = false;
        yield break;
    }

    void OnLoadDialogComplete(bool selected, string singleFile, string[] files)
    {
        FileBrowser.Instance.OnOpenFilesComplete -= OnLoadDialogComplete;
        if (selected) LoadScenarioJson(FileBrowser.Instance.CurrentOpenSingleFileData.CTToString());
        else OnCancelLoad();
    }

    /// <summary>
    /// The loaded scenario and the panels change only when the JSON has a scenario ID. Otherwise
    /// the current state is kept.
    /// </summary>
    private void LoadScenarioJson(string scenarioJson)
    {
        Scenario _scenario = JsonUtility.FromJson<Scenario>(scenarioJson);

        if (_scenario != null && !string.IsNullOrWhiteSpace(_scenario.scenarioID))
        {
            scenarioOnLoad = _scenario;

            int _sceneId = _scenario.scene.GetSceneID() - 1;

            if (_sceneId >= 0)
            {
                imageScene.texture = sceneTextures[_sceneId];
            }
            else
            {
                // Clears the picture of the previously loaded scenario.
                imageScene.texture = null;
            }

            textScenarioTitle.text = scenarioOnLoad.scene.scene_name;
            textDialodueDesc.text = scenarioOnLoad.dialogue.dialogue_description;

            panelStartScenario.SetActive(true);
            panelLoadScenario.SetActive(false);
        }
    }

    public void StartScenarioDialogue()
    {
        // If nobody subscribes, nothing happens.
        ToolEvents.OnScenarioStartDialogue?.Invoke(scenarioOnLoad);
    }


    void OnCancelLoad()
    {
        isFileDialogueOpened = false;
        panelLoadScenario.SetActive(true);
    }

    void OnReturnToMenu()
    {
        isFileDialogueOpened = false;
        ResetData();
    }

    public void ResetData()
    {
        // StartScenarioDialogue then sends an empty scenario instead of the previous one.
        scenarioOnLoad = new Scenario();
        scenarioOnLoad.dialogue = new jDialogue();
    }

    void OnDestroy()
    {
        ToolEvents.OnReturnToMenu -= OnReturnToMenu;
    }
}
