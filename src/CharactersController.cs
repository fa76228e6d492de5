using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tool flow: the kids in the scene. It places the scenario's chosen kids at their spots when the
/// phrases open or a scenario is loaded, lets them speak a phrase and moves the preview camera in
/// front of one of them.
/// </summary>
public class CharactersController : MonoBehaviour
{
    public static CharactersController Instance { get; private set; }

    [Header("[---- Preview camera ----]")]
    public Transform cameraKid;
    /// <summary>
    /// Where the camera stands from the kid's position: the same 0.9 up and 10 along z as the
    /// classic preview camera.
    /// </summary>
    public Vector3 cameraOffset = new Vector3(0f, 0.9f, 10f);

    [Header("[---- Kid spots, by scene position (index 0 is position 1) ----]")]
    public List<Transform> kidSpots = new List<Transform>();

    [Header("[---- created at runtime ----]")]
    /// <summary>
    /// All kids of the scene, ordered by CharacterData.ID.
    /// </summary>
    public List<Character> characterList = new List<Character>();
    /// <summary>
    /// The scenario's kids in scene position order.
    /// </summary>
    public List<Character> selectedCharacters = new List<Character>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;

        // Heard from Awake so the kids stand in place before the phrases panel (subscribed from
        // Start) previews them.
        Eventer.OnShowPhrasesCreation += PlaceScenarioKids;
        Eventer.OnScenarioLoaded += PlaceScenarioKids;
    }

    private void Start()
    {
        RefreshSceneKids();
    }

    private void OnDestroy()
    {
        if (Instance != this) return;

        Eventer.OnShowPhrasesCreation -= PlaceScenarioKids;
        Eventer.OnScenarioLoaded -= PlaceScenarioKids;
    }

    private void RefreshSceneKids()
    {
        characterList = CharactersHelper.FindSceneKids();
    }

    /// <summary>
    /// Shows the kids of ToolScenarioCreationHolder's positions at kidSpots[scene_position - 1]
    /// and hides the others.
    /// </summary>
    private void PlaceScenarioKids()
    {
        if (characterList.Count <= 0)
        {
            RefreshSceneKids();
        }

        List<jCharacterPosition> positions = ToolScenarioCreationHolder.Instance.GetSelectedCharactersPositions();
        selectedCharacters = CharactersHelper.ShowAtPositions(characterList, positions, kidSpots);
    }

    /// <summary>
    /// Finds the scene's kid with that CharacterData.ID.
    /// </summary>
    public bool GetCharacter(int id, out Character ch)
    {
        if (characterList.Count <= 0)
        {
            RefreshSceneKids();
        }

        ch = characterList.Find(kid => kid && kid.characterData.ID == id);
        return ch != null;
    }

    public void MoveCameraToKid(int id)
    {
        if (!cameraKid) return;

        if (GetCharacter(id, out Character ch))
        {
            cameraKid.position = ch.transform.position + cameraOffset;
        }
    }

    public void CharacterSpeakAtaka(jAtaka ataka)
    {
        if (ataka == null) return;

        if (GetCharacter(ataka.CharacterID, out Character ch))
        {
            ch.SpeakAtaka(ataka);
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
}
