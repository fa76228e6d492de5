/*
 * Owns the Scenario under construction and gives other tool components access to its scene, title,
 * description, character positions, dialogue nodes and atakes. Start creates an empty Scenario
 * with an empty jDialogue. It also collects every Character in the scene, inactive ones included,
 * sorted by characterData.ID. It then subscribes ResetData to Eventer.OnDataReset and a reset to
 * menu returns. Saving goes through the Crosstales FileBrowser async save dialog and
 * SaveLoadManager. Loading goes through the open dialog, which parses the file and raises
 * ToolEvents.OnScenarioLoadEdit instead of replacing the data here. SaveTemporary stores the
 * scenario JSON in PlayerPrefs under its scenarioID and records that ID in the "scenarios" array.
 */
using System.Collections.Generic;
using System.Linq;
using Crosstales;
using Crosstales.FB;
using UnityEngine;
using UnityEngine.UI;


public class ToolScenarioCreationHolder : MonoBehaviour
{
    /// <summary>
    /// LoadScenario, ResetData and Start replace this whole object. Lists a caller got earlier from
    /// GetNodes or GetAtakes still point to the old scenario after that.
    /// </summary>
    [SerializeField] Scenario scenarioOnCreation;
    [SerializeField] bool isFileDialogueOpened;

    [Space]
    public List<Sprite> sceneTextures = new List<Sprite>();

    [Space]
    public List<Character> characterList = new List<Character>();

    #region Singleton

    public static ToolScenarioCreationHolder Instance { get; private set; }

    void Awake()
    {
        if (Instance != null && Instance != this) Destroy(this);
        else Instance = this;
    }

    #endregion

    public Scenario GetCurrentScenario => scenarioOnCreation;

    /// <summary>
    /// Serializes the current scenario again on every read.
    /// </summary>
    public string GetJsonScenario => JsonUtility.ToJson(scenarioOnCreation);

    public List<jCharacterPosition> GetSelectedCharactersPositions()
    {
        // Returns the live list, so a caller's changes edit the scenario directly.
        return scenarioOnCreation.dialogue.characters_positions;
    }

    void Start()
    {
        scenarioOnCreation = new Scenario();
        scenarioOnCreation.dialogue = new jDialogue();

        // Passing true makes the search include inactive Characters.
        characterList = FindObjectsOfType<Character>(true).ToList();

        // Sorting by ID makes the list order independent of where the Characters sit in the
        // hierarchy.
        characterList = characterList.OrderBy(ch => ch.characterData.ID).ToList<Character>();

        // Subscribed in Start and removed in OnDestroy.
        Eventer.OnDataReset += ResetData;
        ToolEvents.OnReturnToMenu += OnReturnToMenu;
    }

    void OnDestroy()
    {
        Eventer.OnDataReset -= ResetData;
        ToolEvents.OnReturnToMenu -= OnReturnToMenu;
    }

    #region Ataka Related
    public List<jAtaka> GetAtakes()
    {
        return scenarioOnCreation.atakes;
    }
    #endregion

    #region Node Related

    public List<jDialogueNode> GetNodes()
    {
        return scenarioOnCreation.dialogue.nodes;
    }

    public jDialogue GetDialogue()
    {
        return scenarioOnCreation.dialogue;
    }

    public void DialogueAddNode(jDialogueNode node)
    {
        scenarioOnCreation.dialogue.AddNode(node);
    }
    public void DialogueRemoveNode(int nodeID)
    {
        scenarioOnCreation.dialogue.RemoveNode(nodeID);
    }

    /// <summary>
    /// Clear and AddRange keep the same list instance, so references from GetNodes see the new
    /// content. If the argument is that same list, Clear empties it first and the result is empty.
    /// </summary>
    public void DialogueReplaceNodes(List<jDialogueNode> nodes)
    {
        scenarioOnCreation.dialogue.nodes.Clear();
        scenarioOnCreation.dialogue.nodes.AddRange(nodes);
    }

    public int GetTotalNodes()
    {
        return scenarioOnCreation.dialogue.nodes.Count;
    }

    #endregion

    /// <summary>
    /// Called when you changing name from the names panel
    /// </summary>
    public void OnCharacterApplyNewName(int visualPositionIndex, string newName)
    {
        if (base.name.IsNull()) return;

        // An index outside characters_positions is ignored without a message.
        if (visualPositionIndex < 0 || visualPositionIndex >= scenarioOnCreation.dialogue.characters_positions.Count)
            return;

        scenarioOnCreation.dialogue.characters_positions[visualPositionIndex].character_name = newName;
    }

    public Sprite GetCharacterIconFromId(int kidID)
    {
        Character theKid = characterList.Find(b => b.GetID == kidID);
        return theKid.characterData.icon;
    }

    /// <summary>
    /// Matches each position's character_id to a scene Character and writes the position's name
    /// into that Character's shared characterData. Duplicates are skipped. For example, two
    /// positions with character_id 4 named "A" then "B" give one entry named "B".
    /// </summary>
    public List<CharacterData> GetScenarioCharacterDatas()
    {
        List<CharacterData> theData = new List<CharacterData>();

        if (GetSelectedCharactersPositions().Count <= 0)
            return theData;

        foreach (jCharacterPosition pos in GetSelectedCharactersPositions())
        {
            Character ch = characterList.Find(b => b.GetID == pos.character_id);

            if (ch != null)
            {
                ch.characterData.character_name = pos.character_name;
                if (!theData.Contains(ch.characterData))
                {
                    theData.Add(ch.characterData);
                }
            }
        }
        return theData;
    }

    public jCharacterPosition GetCharacterFromId(int val)
    {
        return scenarioOnCreation.dialogue.characters_positions.Find(b => b.character_id == val);
    }

    /// <summary>
    /// Exact string match. When names repeat, the first position in the list wins.
    /// </summary>
    public bool GetCharacterFromName(string val, out jCharacterPosition _pos)
    {
        jCharacterPosition theCharPos = scenarioOnCreation.dialogue.characters_positions.Find(b => b.character_name == val);
        if (theCharPos != null)
        {
            _pos = theCharPos;
            return true;
        }
        _pos = null;
        return false;
    }

    public string GetCharacterNameFromId(int val)
    {
        jCharacterPosition theCharPos = GetCharacterFromId(val);
        if (theCharPos == null) return string.Empty;

        return theCharPos.character_name;
    }

    /// <summary>
    /// Returns the renamed position's scene_position, or -1 when no position has oldName. Only the
    /// first match is renamed.
    /// </summary>
    public int ChangeCharacterName(string oldName, string newName)
    {
        if (GetCharacterFromName(oldName, out jCharacterPosition _pos))
        {
            _pos.character_name = newName;
            return _pos.scene_position;
        }
        return -1;
    }

    public List<string> GetCharactersNames()
    {
        List<string> charNames = new List<string>();
        foreach (jCharacterPosition pos in scenarioOnCreation.dialogue.characters_positions)
        {
            charNames.Add(pos.character_name);
        }

        return charNames;
    }

    public void LoadScenario(Scenario _val)
    {
        // Keeps the given object itself, so later edits here also change the caller's Scenario.
        scenarioOnCreation = _val;
    }

    public void ResetData()
    {
        isFileDialogueOpened = false;

        scenarioOnCreation = new Scenario();
        scenarioOnCreation.dialogue = new jDialogue();

        // Clears the names that GetScenarioCharacterDatas wrote into the shared CharacterData.
        characterList.ForEach(b =>
        {
            b.characterData.character_name = string.Empty;
        });
    }

    public void SetDialogueTitle(string title)
    {
        scenarioOnCreation.dialogue.dialogue_title = title;
    }

    public void SetDialogueDescription(string description)
    {
        scenarioOnCreation.dialogue.dialogue_description = description;
    }

    public void SetScene(jScene scene)
    {
        // For example, scene_id "3" gives "scenario_3_" followed by the time stamp. Calling
        // SetScene again gives a new ID, and so a new PlayerPrefs key in SaveTemporary.
        scenarioOnCreation.scenarioID = "scenario_" + scene.scene_id + "_" + TimeUtilities.GetTimeStamp();
        scenarioOnCreation.scene = scene;
    }

    public void SetDialogue(jDialogue dialogue)
    {
        scenarioOnCreation.dialogue = dialogue;
        // Needs SetScene first, because it reads scene.scene_id.
        scenarioOnCreation.dialogue.scene_id = scenarioOnCreation.scene.scene_id;
    }



    public void SaveAtakes(List<jAtaka> atakaList)
    {
        scenarioOnCreation.atakes = atakaList;

        // scene_id is copied only once SetScene has given the scenario an ID.
        if (!scenarioOnCreation.scenarioID.IsNull() && scenarioOnCreation.dialogue != null)
        {
            scenarioOnCreation.dialogue.scene_id = scenarioOnCreation.scene.scene_id;
        }
    }

    public void SetDialoguePositions(List<jCharacterPosition> kidPosisitions)
    {
        // Also needs the scene to be set. The list instance is kept and refilled.
        scenarioOnCreation.dialogue.scene_id = scenarioOnCreation.scene.scene_id;
        scenarioOnCreation.dialogue.characters_positions.Clear();
        scenarioOnCreation.dialogue.characters_positions.AddRange(kidPosisitions);
    }

    public string GetSceneName()
    {
        return scenarioOnCreation.scene.scene_name;
    }

    public string GetSceneID()
    {
        return scenarioOnCreation.scene.scene_id;
    }

    public int GetSceneIndex()
    {
        // Returns 0 when there is no scenario or scene yet.
        if (scenarioOnCreation == null) return 0;
        if (scenarioOnCreation.scene == null) return 0;
        return scenarioOnCreation.scene.GetSceneID();
    }

    public Sprite GetSceneTexture()
    {
        if (int.TryParse(scenarioOnCreation.scene.scene_id, out int index))
        {
            // Scene ids start at 1 and sprites at 0: scene_id "3" gives sceneTextures[2]; "0"
            // gives -1 and no texture.
            index--;
            if (index >= 0 && index < sceneTextures.Count)
                return this.sceneTextures[index];
        }
        return null;
    }

    public Sprite GetSceneTexture(int id)
    {
        // Zero-based, unlike the method above; a negative id gives no texture.
        if (id >= 0 && id < sceneTextures.Count)
            return this.sceneTextures[id];
        return null;
    }

    public string GetDialogueDescription()
    {
        if (scenarioOnCreation != null && scenarioOnCreation.dialogue != null)
            return scenarioOnCreation.dialogue.dialogue_description;

        return string.Empty;
    }

    #region Save

    /// <summary>
    /// ContextMenu lets this run from the component's Inspector menu.
    /// </summary>
    [ContextMenu("SaveScenarioLocally")]
    public void SaveScenarioLocally()
    {
        isFileDialogueOpened = true;
        // The handler is attached before the async dialog starts, and OnSaveFileComplete detaches
        // it, so repeated saves do not stack handlers.
        FileBrowser.Instance.OnSaveFileComplete += OnSaveFileComplete;
        // Opens in the folder stored under "path" (an empty string when unset) and offers the
        // scenarioID as the file name with a json extension.
        FileBrowser.Instance.SaveFileAsync("Save Dialogue", PlayerPrefs.GetString("path"), scenarioOnCreation.scenarioID, "json");
    }

    private void OnSaveFileComplete(bool selected, string file)
    {
        FileBrowser.Instance.OnSaveFileComplete -= OnSaveFileComplete;
        if (selected) OnSuccessPickPath(new[] { file });
        else OnCancelSave();
    }

    private void OnSuccessPickPath(string[] paths)
    {
        if (paths.Length > 0)
        {
            string path = paths[0];
            if (!string.IsNullOrWhiteSpace(path))
            {
                // SaveLoadManager reports the outcome through OnSaved.
                SaveLoadManager.Instance.SaveScenario(scenarioOnCreation, path, OnSaved);
            }
        }
    }

    private void OnSaved(bool result, string error)
    {
        isFileDialogueOpened = false;
        if (result)
        {
            Eventer.OnScenarioSaved?.Invoke();
        }
        else
        {
            // On a failed save, the error is shown. CloseErrorPanel then opens the save dialog
            // again so another path can be chosen.
            ToolWarningPanel.Instance.ShowError(error,
                null, null
                , CloseErrorPanel);
        }
    }

    public void CloseErrorPanel()
    {
        // Waits half a second before reopening the dialog.
        Invoke(nameof(SaveScenarioLocally), 0.5f);
    }

    private void OnCancelSave()
    {
        isFileDialogueOpened = false;
    }
    #endregion

    #region Load
    public void LoadScenarioLocally()
    {
        isFileDialogueOpened = true;
        // Same attach-then-detach pattern as saving, with a single json file allowed.
        FileBrowser.Instance.OnOpenFilesComplete += OnOpenFilesComplete;
        FileBrowser.Instance.OpenFilesAsync("Open Dialogue", PlayerPrefs.GetString("path"), "", false, "json");
    }

    private void OnOpenFilesComplete(bool selected, string singleFile, string[] files)
    {
        FileBrowser.Instance.OnOpenFilesComplete -= OnOpenFilesComplete;
        isFileDialogueOpened = false;
        if (!selected) return;
        try
        {
            // Reads the data FileBrowser loaded for the chosen file.
            Scenario scenario = JsonUtility.FromJson<Scenario>(FileBrowser.Instance.CurrentOpenSingleFileData.CTToString());
            // As in the tool's loader, JSON without a scenarioID is ignored.
            if (scenario != null && !scenario.scenarioID.IsNull()) ToolEvents.OnScenarioLoadEdit?.Invoke(scenario);
        }
        catch (System.ArgumentException)
        {
            ToolWarningPanel.Instance.ShowError(LocalizationManager.Instance.GetWarningText(Warnings.JsonError.ToString()));
        }
    }
    #endregion

    private void OnReturnToMenu()
    {
        isFileDialogueOpened = false;
        ResetData();
    }

    /// <summary>
    /// Saves data to playerprefs in order not to loose the process
    /// </summary>
    public void SaveTemporary()
    {
        // Reads the scenario through Instance, not this.
        Scenario scen = ToolScenarioCreationHolder.Instance.GetCurrentScenario;

        // A scenario without an ID, such as one before SetScene, is not stored.
        if (scen.scenarioID.IsNull())
            return;

        string finalString = JsonUtility.ToJson(scen);

        if (finalString.IsNull())
            return;

        string key = scen.scenarioID;

        List<string> existingInMemoryScenarios = new List<string>();

        // The scenario JSON is written before its ID is added to the index.
        PlayerPrefs.SetString(key, finalString);

        if (PlayerPrefs.HasKey("scenarios"))
        {
            existingInMemoryScenarios = PlayerPrefsX.GetStringArray("scenarios").ToList();
        }

        // Saving the same scenario again keeps a single entry in the index.
        if (!existingInMemoryScenarios.Contains(key))
        {
            existingInMemoryScenarios.Add(key);
        }

        PlayerPrefsX.SetStringArray("scenarios", existingInMemoryScenarios.ToArray());

        // Writes PlayerPrefs to disk right away.
        PlayerPrefs.Save();
    }
}
