using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Player: starts the scenario chosen on the start canvas. It shows the scenario's kids at their
/// scene positions, turns the phrases into LineData and hands them to ScenarioManager; on quit it
/// takes the player back to the start canvas.
/// </summary>
public class SceneController : MonoBehaviour
{
    /// <summary>
    /// Left empty, the start canvas of VRLoadJsonFile is used.
    /// </summary>
    public GameObject canvasStart;
    public ScenarioManager scenarioManager;

    [Header("[---- Kid spots, by scene position (index 0 is position 1) ----]")]
    public List<Transform> kidSpots = new List<Transform>();

    [Header("[---- created at runtime ----]")]
    /// <summary>
    /// All kids of the scene, ordered by CharacterData.ID.
    /// </summary>
    public List<Character> characterList = new List<Character>();
    /// <summary>
    /// The playing scenario's kids in scene position order.
    /// </summary>
    public List<Character> shownKids = new List<Character>();
    private List<Transform> shownSpots = new List<Transform>();

    private void Awake()
    {
        ToolEvents.OnScenarioStartDialogue += StartScenarioDialogue;
    }

    private void Start()
    {
        FindReferences();
    }

    private void OnDestroy()
    {
        ToolEvents.OnScenarioStartDialogue -= StartScenarioDialogue;
    }

    private void FindReferences()
    {
        if (!scenarioManager)
        {
            scenarioManager = FindObjectOfType<ScenarioManager>(true);
        }

        if (!canvasStart)
        {
            VRLoadJsonFile loader = FindObjectOfType<VRLoadJsonFile>(true);
            if (loader)
            {
                canvasStart = loader.canvasStart;
            }
        }

        if (characterList.Count <= 0)
        {
            characterList = CharactersHelper.FindSceneKids();
        }
    }

    /// <summary>
    /// A scenario with no line to play (no phrase of a kid on stage) does not start.
    /// </summary>
    private void StartScenarioDialogue(Scenario scenario)
    {
        if (scenario == null || scenario.dialogue == null)
        {
            Debug.LogWarning("NO SCENARIO TO START");
            return;
        }

        FindReferences();

        List<Character> kids = CharactersHelper.KidsAtPositions(characterList, scenario.dialogue.characters_positions,
            kidSpots, out List<Transform> kidsSpots);
        List<LineData> lines = BuildLines(scenario, kids);

        if (lines.Count <= 0)
        {
            Debug.LogWarning("THE SCENARIO HAS NO LINES TO PLAY: " + scenario.scenarioID);
            return;
        }

        CharactersHelper.ShowOnly(characterList, kids, kidsSpots);
        shownKids = kids;
        shownSpots = kidsSpots;

        if (canvasStart)
        {
            canvasStart.SetActive(false);
        }

        // ClearData empties the lists it holds, so it gets lists of its own.
        scenarioManager.ClearData();
        scenarioManager.SetCharacters(new List<Character>(kids));
        scenarioManager.SetLines(lines);
        scenarioManager.SetupCharactersDictionary();
        scenarioManager.PlayLine(lines[0]);
    }

    /// <summary>
    /// Hides the kids, clears the player's data, shows the start canvas and tells the menu
    /// listeners (ToolEvents.OnReturnToMenu).
    /// </summary>
    public void ReturnPlayerToMenu()
    {
        FindReferences();

        CharactersHelper.CloseAllDialogues(shownKids);
        foreach (Character kid in characterList)
        {
            if (kid)
            {
                kid.gameObject.SetActive(false);
            }
        }
        shownKids = new List<Character>();
        shownSpots = new List<Transform>();

        if (scenarioManager)
        {
            scenarioManager.ClearData();
        }

        if (canvasStart)
        {
            canvasStart.SetActive(true);
        }

        ToolEvents.OnReturnToMenu?.Invoke();
    }

    /// <summary>
    /// Character.ResetState (ScenarioManager's restart) puts a kid back where it stood at its
    /// Awake; a kid that was awake before it was placed is put back on its spot. Nothing else
    /// moves a kid, so a kid off its spot has just been reset.
    /// </summary>
    private void LateUpdate()
    {
        for (int i = 0; i < shownKids.Count && i < shownSpots.Count; i++)
        {
            Character kid = shownKids[i];
            Transform spot = shownSpots[i];
            if (!kid || !spot) continue;

            if (Vector3.Distance(kid.transform.position, spot.position) > 0.01f)
            {
                CharactersHelper.PlaceAt(kid, spot);
            }
        }
    }

    #region Lines

    /// <summary>
    /// Turns the scenario's phrases into the chain of lines ScenarioManager plays.
    /// <para>Main path: the phrases of node 0 in ID order, each line's nextLine the following
    /// one; a phrase's next_ataka_id is followed instead when it names a later phrase of the same
    /// path. The last line has no nextLine.</para>
    /// <para>Alternative node N: its own phrases (of node N and not of node 0) in ID order, linked
    /// the same way. Its first line is added to the alternativeLines (and its lineID to the
    /// alternativesIds) of the main line where node N leaves the main path: the last phrase that
    /// belongs to node 0 and node N. Nodes are taken in ID order. At such a branch point the main
    /// path's nextLine, when there is one, comes first among the alternativeLines.</para>
    /// <para>Each line: lineID = ataka_id, character = its kid's AnimatorController.Character,
    /// text, animation and face by name, facial weight, look target. Phrases whose kid is not
    /// among kids are left out; phrases with no node at all count as main path. The returned list
    /// holds the main path first (lines[0] starts the scenario), then each alternative chain.</para>
    /// </summary>
    public static List<LineData> BuildLines(Scenario s, List<Character> kids)
    {
        List<LineData> lines = new List<LineData>();
        if (s == null || s.atakes == null || kids == null)
        {
            return lines;
        }

        List<jAtaka> atakes = new List<jAtaka>();
        foreach (jAtaka ataka in s.atakes.Where(a => a != null).Distinct().OrderBy(a => a.ID))
        {
            if (FindKid(kids, ataka.CharacterID) == null)
            {
                Debug.LogWarning("PHRASE " + ataka.ataka_id + " LEFT OUT: NO KID WITH ID " + ataka.CharacterID);
                continue;
            }
            atakes.Add(ataka);
        }

        List<jAtaka> mainAtakes = atakes.FindAll(IsMainPath);
        List<LineData> mainLines = BuildChain(mainAtakes, kids, false);
        lines.AddRange(mainLines);

        List<int> alternativeNodes = atakes
            .Where(a => a.dialogue_node_ids != null)
            .SelectMany(a => a.dialogue_node_ids)
            .Where(id => id != 0)
            .Distinct()
            .OrderBy(id => id)
            .ToList();

        foreach (int node in alternativeNodes)
        {
            List<jAtaka> ownAtakes = atakes.FindAll(a => a.BelongsToNode(node) && !IsMainPath(a));
            if (ownAtakes.Count <= 0)
            {
                continue;
            }

            // The list is in ID order, so the last shared phrase is the branch point.
            int branchIndex = mainAtakes.FindLastIndex(a => a.BelongsToNode(node));
            if (branchIndex < 0)
            {
                Debug.LogWarning("ALTERNATIVE NODE " + node + " LEFT OUT: IT SHARES NO PHRASE WITH THE MAIN PATH");
                continue;
            }

            List<LineData> alternativeLines = BuildChain(ownAtakes, kids, true);
            mainLines[branchIndex].alternativeLines.Add(alternativeLines[0]);
            lines.AddRange(alternativeLines);
        }

        foreach (LineData line in mainLines)
        {
            if (line.alternativeLines.Count > 0 && line.nextLine != null)
            {
                line.alternativeLines.Insert(0, line.nextLine);
            }
            line.alternativesIds = line.alternativeLines.Select(l => l.lineID).ToArray();
        }

        return lines;
    }

    private static bool IsMainPath(jAtaka ataka)
    {
        return ataka.BelongsToNode(0) || ataka.dialogue_node_ids == null || ataka.dialogue_node_ids.Count <= 0;
    }

    private static Character FindKid(List<Character> kids, int id)
    {
        return kids.Find(kid => kid && kid.characterData.ID == id);
    }

    /// <summary>
    /// One line per phrase (in the order given), each linked to the next one, or to the later
    /// phrase its next_ataka_id names.
    /// </summary>
    private static List<LineData> BuildChain(List<jAtaka> chain, List<Character> kids, bool isAlternative)
    {
        List<LineData> chainLines = chain.Select(a => ToLine(a, FindKid(kids, a.CharacterID), isAlternative)).ToList();

        for (int i = 0; i < chain.Count; i++)
        {
            int next = i + 1;

            string nextId = chain[i].next_ataka_id;
            if (!string.IsNullOrWhiteSpace(nextId))
            {
                int named = chain.FindIndex(a => a.ataka_id == nextId);
                // Only forward, so a chain always ends.
                if (named > i)
                {
                    next = named;
                }
            }

            if (next < chainLines.Count)
            {
                chainLines[i].nextLine = chainLines[next];
                chainLines[i].nextLineID = chainLines[next].lineID;
            }
            else
            {
                chainLines[i].nextLine = null;
                chainLines[i].nextLineID = string.Empty;
            }
        }

        return chainLines;
    }

    private static LineData ToLine(jAtaka ataka, Character kid, bool isAlternative)
    {
        // Phrase values are EnumsHolder indices; they reach the animator's enums by name.
        EnumsHolder.AnimationBody body = (EnumsHolder.AnimationBody)ataka.body_animation;
        EnumsHolder.FacialExpression face = (EnumsHolder.FacialExpression)ataka.facial_expression;

        return new LineData
        {
            lineID = ataka.ataka_id,
            isAlternative = isAlternative,
            character = kid.characterData.character,
            text = ataka.ataka_text ?? string.Empty,
            animation = body.ToString().AsBodyAnimEnum(),
            facialExpression = face.ToString().AsFacialAnimEnum(),
            facialWeight = ataka.facial_expression_weight,
            lookAtTargetId = ataka.lookAtTargetId,
            alternativesIds = new string[0],
            nextLine = null,
            nextLineID = string.Empty,
            alternativeLines = new List<LineData>()
        };
    }

    #endregion
}
