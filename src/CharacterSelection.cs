using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Classic flow: the kids panel between the area choice (ToolSceneSelection) and the names and
/// phrases (ToolDialogueCreation). Two to four kids are picked; the order of picking gives their
/// scene positions 1 to 4. It also places the picked kids for the editing view and the playback.
/// </summary>
public class CharacterSelection : MonoBehaviour
{
    public static CharacterSelection Instance { get; private set; }

    public const int MIN_KIDS = 2;
    public const int MAX_KIDS = 4;

    [Header("[---- Select Characters Panel ----]")]
    public GameObject panel;
    public Transform kidButtonsContainer;
    /// <summary>
    /// A Button with a TextMeshProUGUI child: the kid's name, with its position when picked.
    /// </summary>
    public Transform kidButtonPrefab;
    public Button btnContinue;
    public Button btnReturn;

    [Header("[---- Kid spots, by position (index 0 is position 1) ----]")]
    public List<Transform> dialogueViewSpots = new List<Transform>();
    public List<Transform> playbackSpots = new List<Transform>();

    [Header("[---- created at runtime ----]")]
    /// <summary>
    /// All kids of the scene, ordered by CharacterData.ID.
    /// </summary>
    public List<Character> characterList = new List<Character>();
    /// <summary>
    /// The picked kids in position order: selectedCharacters[i] stands at position i + 1.
    /// </summary>
    public List<Character> selectedCharacters = new List<Character>();
    public List<jCharacterPosition> characterPositions = new List<jCharacterPosition>();

    private readonly List<Button> kidButtons = new List<Button>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;

        // The only listener: it selects the kids first, then opens the loaded scenario.
        ToolEvents.OnScenarioLoadEdit += OnScenarioLoadEdit;
    }

    private void Start()
    {
        characterList = CharactersHelper.FindSceneKids();

        CreateKidButtons();

        btnContinue.onClick.AddListener(TryToContinue);
        btnReturn.onClick.AddListener(ReturnToMenu);

        ToolEvents.OnReturnToMenu += ResetData;

        panel.SetActive(false);
    }

    private void OnDestroy()
    {
        if (Instance != this) return;

        ToolEvents.OnScenarioLoadEdit -= OnScenarioLoadEdit;
        ToolEvents.OnReturnToMenu -= ResetData;
    }

    #region Panel

    public void ShowSelectCharactersPanel()
    {
        RefreshKidButtons();
        panel.SetActive(true);
    }

    private void CreateKidButtons()
    {
        kidButtons.ForEach(b => { if (b) Destroy(b.gameObject); });
        kidButtons.Clear();

        if (!kidButtonPrefab || !kidButtonsContainer) return;

        foreach (Character kid in characterList)
        {
            Button button = Instantiate(kidButtonPrefab, kidButtonsContainer).GetComponent<Button>();
            if (!button) return;

            // Each listener keeps its own kid.
            Character theKid = kid;
            button.onClick.AddListener(() => ToggleKid(theKid));
            kidButtons.Add(button);
        }

        RefreshKidButtons();
    }

    /// <summary>
    /// Each button shows its kid's name in the current language, preceded by the position when
    /// the kid is picked, e.g. "2. Maria".
    /// </summary>
    private void RefreshKidButtons()
    {
        for (int i = 0; i < kidButtons.Count && i < characterList.Count; i++)
        {
            TextMeshProUGUI label = kidButtons[i].GetComponentInChildren<TextMeshProUGUI>(true);
            if (!label) continue;

            Character kid = characterList[i];
            int position = selectedCharacters.IndexOf(kid) + 1;
            string kidName = GetKidName(kid);
            label.text = position > 0 ? position + ". " + kidName : kidName;
        }
    }

    /// <summary>
    /// Picking appends the kid (next position); picking it again drops it and the later kids move
    /// up one position. A fifth kid is refused.
    /// </summary>
    private void ToggleKid(Character kid)
    {
        if (selectedCharacters.Contains(kid))
        {
            selectedCharacters.Remove(kid);
        }
        else if (selectedCharacters.Count >= MAX_KIDS)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.charactersLimit));
        }
        else
        {
            selectedCharacters.Add(kid);
        }

        RefreshKidButtons();
    }

    private void TryToContinue()
    {
        if (selectedCharacters.Count < MIN_KIDS)
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.charactersMinLimit));
            return;
        }

        characterPositions = new List<jCharacterPosition>();
        for (int i = 0; i < selectedCharacters.Count; i++)
        {
            characterPositions.Add(new jCharacterPosition
            {
                character_id = selectedCharacters[i].characterData.ID,
                character_name = selectedCharacters[i].GetName(),
                scene_position = i + 1
            });
        }

        // A copy of the list (same entries): the holder clears its own list before filling it,
        // and later the dialogue may hold characterPositions itself.
        ToolScenarioCreationHolder.Instance.SetDialoguePositions(new List<jCharacterPosition>(characterPositions));

        ToolDialogueCreation.Instance.ShowPanel();
        panel.SetActive(false);
    }

    private void ReturnToMenu()
    {
        ToolMenuManager.Instance.ShowMenu();
        panel.SetActive(false);
    }

    private void ResetData()
    {
        selectedCharacters.Clear();
        characterPositions = new List<jCharacterPosition>();
        RefreshKidButtons();
    }

    /// <summary>
    /// A saved scenario opened for editing brings its kids and positions, becomes the scenario
    /// being authored, and opens in the phrases panel in place of the menu.
    /// </summary>
    private void OnScenarioLoadEdit(Scenario scenario)
    {
        if (scenario == null || scenario.dialogue == null || scenario.dialogue.characters_positions == null) return;

        if (characterList.Count <= 0)
        {
            characterList = CharactersHelper.FindSceneKids();
        }

        characterPositions = scenario.dialogue.characters_positions
            .Where(p => p != null)
            .OrderBy(p => p.scene_position)
            .ToList();

        selectedCharacters.Clear();
        foreach (jCharacterPosition pos in characterPositions)
        {
            Character kid = characterList.Find(k => k.characterData.ID == pos.character_id);
            if (kid != null && !selectedCharacters.Contains(kid))
            {
                selectedCharacters.Add(kid);
            }
        }

        RefreshKidButtons();

        ToolScenarioCreationHolder.Instance.LoadScenario(scenario);
        ToolMenuManager.Instance.CloseMenuPanel();
        ToolDialogueCreation.Instance.LoadScenario(scenario);
    }

    #endregion

    #region Queries

    /// <summary>
    /// The kids' names in position order; skins are the kids' IDs (the "kids/ID" pictures) and
    /// positions their scene positions, in the same order.
    /// </summary>
    public List<string> GetKidNamesWithPosOrder(out List<int> skins, out List<int> positions)
    {
        List<jCharacterPosition> ordered = characterPositions.OrderBy(p => p.scene_position).ToList();

        skins = ordered.Select(p => p.character_id).ToList();
        positions = ordered.Select(p => p.scene_position).ToList();
        return ordered.Select(p => p.character_name ?? string.Empty).ToList();
    }

    /// <summary>
    /// World position of the picked kid at that index.
    /// </summary>
    public Vector3 GetSelectedCharaterPos(int index)
    {
        if (index < 0 || index >= selectedCharacters.Count) return Vector3.zero;

        return selectedCharacters[index].transform.position;
    }

    /// <summary>
    /// Index in selectedCharacters of the kid with that CharacterData.ID, or -1.
    /// </summary>
    public int GetCharacterIndexFromId(int id)
    {
        return selectedCharacters.FindIndex(kid => kid.characterData.ID == id);
    }

    #endregion

    #region Kids in the scene

    public void MoveSelectedCharactersToDialogueView()
    {
        CharactersHelper.ShowOnly(characterList, selectedCharacters, dialogueViewSpots);
    }

    /// <summary>
    /// Also records the spot's rotation as the kid's playback rotation, which
    /// Character.ResetToPlaybackRotation returns to.
    /// </summary>
    public void MoveSelectedCharactersToPlaybackDialogue()
    {
        CharactersHelper.ShowOnly(characterList, selectedCharacters, playbackSpots);

        foreach (Character kid in selectedCharacters)
        {
            // A kid under an inactive parent has not run its Awake yet and has nothing to record.
            if (kid.gameObject.activeInHierarchy)
            {
                kid.SetPlaybackRotation(kid.transform.localEulerAngles);
            }
        }
    }

    public void SelectedCharactersCloseAllDialogues()
    {
        CharactersHelper.CloseAllDialogues(selectedCharacters);
    }

    public void SetSelectedKidsAsIdleOnPreview()
    {
        CharactersHelper.SetIdle(selectedCharacters);
    }

    #endregion

    private string GetKidName(Character kid)
    {
        string kidName = kid.GetName();
        return string.IsNullOrWhiteSpace(kidName) ? kid.characterData.character.ToString() : kidName;
    }

    private string GetWarningText(Warnings val)
    {
        return LocalizationManager.Instance.GetWarningText(val.ToString());
    }
}
