using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The dialogue of a scenario: its texts, the kids at their scene positions and the nodes
/// (node 0 is the main path, the others are alternative branches).
/// </summary>
[System.Serializable]
public class jDialogue
{
    public string dialogue_id = string.Empty;
    public string first_ataka_id = string.Empty;
    public string dialogue_title = string.Empty;
    public string dialogue_description = string.Empty;
    public string scene_id = string.Empty;
    public List<jCharacterPosition> characters_positions = new List<jCharacterPosition>();
    public List<jDialogueNode> nodes = new List<jDialogueNode>();

    /// <summary>
    /// True when every kid position carries a name.
    /// </summary>
    public bool HasCustomNames
    {
        get
        {
            return characters_positions != null && characters_positions.Count > 0
                && characters_positions.TrueForAll(b => b != null && !b.character_name.IsNull());
        }
    }

    /// <summary>
    /// Adds the node, keeping the list ordered by ID. A node with the same ID is replaced, so the
    /// caller's object (which its tab also holds) is the one kept.
    /// </summary>
    public void AddNode(jDialogueNode node)
    {
        if (node == null || nodes.Contains(node)) return;

        nodes.RemoveAll(b => b != null && b.ID == node.ID);

        int index = nodes.FindIndex(b => b != null && b.ID > node.ID);
        if (index < 0) nodes.Add(node);
        else nodes.Insert(index, node);
    }

    /// <summary>
    /// Removes the node with this ID. The other nodes keep their IDs: the only caller
    /// (ToolDialogueCreation.JustDeleteNode) drops only this ID from the phrases' node lists and
    /// leaves the other tabs as they are, so shifting here would point them at the wrong nodes;
    /// the gap is filled again by
    /// GetFirstAvailableNodeID. The tool flow (DialoguePhrasesCreation.JustDeleteNode) does not
    /// call this: it shifts phrases and nodes itself and hands the renumbered list back.
    /// </summary>
    public void RemoveNode(int id)
    {
        nodes.RemoveAll(b => b == null || b.ID == id);
    }

    /// <summary>
    /// The lowest non-negative ID that no node uses: nodes 0,1,3 give 2; no nodes give 0.
    /// </summary>
    public int GetFirstAvailableNodeID()
    {
        int id = 0;
        while (nodes.Exists(b => b != null && b.ID == id)) id++;
        return id;
    }

    /// <summary>
    /// The kid names ordered by scene position. skins gets each kid's character_id (the kid's
    /// picture is "kids/" + skin) and positions its scene_position, in the same order, as
    /// CharacterSelection.GetKidNamesWithPosOrder(out skins, out positions) gives them.
    /// </summary>
    public List<string> GetNamesPositionOrdered(out List<int> skins, out List<int> positions)
    {
        List<jCharacterPosition> ordered = GetPositionsOrdered();

        skins = ordered.Select(b => b.character_id).ToList();
        positions = ordered.Select(b => b.scene_position).ToList();
        return ordered.Select(b => b.character_name ?? string.Empty).ToList();
    }

    /// <summary>
    /// Writes the names, given in scene-position order, into the positions in that order. A name
    /// with no position yet gets a new one for the kid skins[i] at position i + 1.
    /// </summary>
    public void AddNames(List<string> names, List<int> skins)
    {
        if (names == null) return;

        List<jCharacterPosition> ordered = GetPositionsOrdered();

        for (int i = 0; i < names.Count; i++)
        {
            jCharacterPosition position = i < ordered.Count ? ordered[i] : null;
            if (position == null)
            {
                position = new jCharacterPosition
                {
                    character_id = skins != null && i < skins.Count ? skins[i] : i,
                    scene_position = i + 1
                };
                characters_positions.Add(position);
            }

            position.character_name = names[i] ?? string.Empty;
        }
    }

    List<jCharacterPosition> GetPositionsOrdered()
    {
        if (characters_positions == null) characters_positions = new List<jCharacterPosition>();

        // OrderBy is stable: kids with the same position keep their list order.
        return characters_positions.Where(b => b != null).OrderBy(b => b.scene_position).ToList();
    }
}

/// <summary>
/// A node of the dialogue: 0 is the main path, higher IDs are alternative branches.
/// </summary>
[System.Serializable]
public class jDialogueNode
{
    public int ID;
    public EnumsHolder.DialogueNodeType Type;

    /// <summary>
    /// After the node deletedId is removed, a node above it moves down by one (3 becomes 2).
    /// </summary>
    public void DecreaseNodeID(int deletedId)
    {
        if (ID > deletedId) ID--;
    }
}

/// <summary>
/// A kid of the dialogue: character_id is the kid (CharacterData.ID, also its picture "skin"),
/// scene_position its place in the scene (1..4).
/// </summary>
[System.Serializable]
public class jCharacterPosition
{
    public int character_id;
    public string character_name = string.Empty;
    public int scene_position;
}
