using System.Collections.Generic;

/// <summary>
/// One phrase ("ataka") of the dialogue: who says it, how, and in which dialogue nodes it is.
/// Stored with JsonUtility, so only the public fields are kept; ID and CharacterID are numeric
/// views of ataka_id and character_id, not values of their own.
/// </summary>
[System.Serializable]
public class jAtaka
{
    public string ataka_id = string.Empty;
    public string character_id = string.Empty;
    public string ataka_text = string.Empty;
    public bool isAlternative;
    public int body_animation;
    public int facial_expression;
    public float facial_expression_weight;
    public int lookAtTargetId;
    public string next_ataka_id = string.Empty;
    public List<int> dialogue_node_ids = new List<int>();

    /// <summary>
    /// ataka_id as a number; 0 when it is empty or not a number.
    /// </summary>
    public int ID
    {
        get { return int.TryParse(ataka_id, out int id) ? id : 0; }
        set { ataka_id = value.ToString(); }
    }

    /// <summary>
    /// character_id as a number; -1 when no kid is set (0 is a kid).
    /// </summary>
    public int CharacterID
    {
        get { return int.TryParse(character_id, out int id) ? id : -1; }
        set { character_id = value.ToString(); }
    }

    #region Nodes

    /// <summary>
    /// Adds the phrase to a node once.
    /// </summary>
    public void AddNodeID(int nodeID)
    {
        if (!dialogue_node_ids.Contains(nodeID)) dialogue_node_ids.Add(nodeID);
    }

    public bool BelongsToNode(int nodeID)
    {
        return dialogue_node_ids.Contains(nodeID);
    }

    /// <summary>
    /// In this node and in no other.
    /// </summary>
    public bool BelongsOnlyToNode(int nodeID)
    {
        return dialogue_node_ids.Count > 0 && dialogue_node_ids.TrueForAll(b => b == nodeID);
    }

    /// <summary>
    /// In the main node (0) and in at least one other.
    /// </summary>
    public bool BelongsAlsoToMainNode()
    {
        return dialogue_node_ids.Contains(0) && dialogue_node_ids.Exists(b => b != 0);
    }

    public bool BelongsOnlyToMainNode()
    {
        return BelongsOnlyToNode(0);
    }

    /// <summary>
    /// In exactly one node, and that node is an alternative one.
    /// </summary>
    public bool BelongsOnlyInOneNodeAndNotTheMainNode()
    {
        return dialogue_node_ids.Count > 0 && dialogue_node_ids[0] != 0 && BelongsOnlyToNode(dialogue_node_ids[0]);
    }

    // Deleting node N (DialoguePhrasesCreation.JustDeleteNode) runs, over every phrase:
    //   RemoveAll(BelongsOnlyToNode(N)); ForEach(DecreaseNodeID(N)); ForEach(RemoveNodeIDandDecreaseTheRest(N));
    // so the two below split the work and the pair removes N and shifts the higher IDs exactly
    // once: DecreaseNodeID only drops the phrase's membership in N, and
    // RemoveNodeIDandDecreaseTheRest drops N if still there and moves every ID above N down by one.
    // Example, N = 2: [0, 2, 3] -> [0, 3] -> [0, 2]. RemoveNodeIDandDecreaseTheRest alone does the
    // whole change too. DecreaseNodeID must not run after it: by then node N+1 has become N.

    /// <summary>
    /// The node deletedId is gone: the phrase leaves it. The IDs above it are left for
    /// RemoveNodeIDandDecreaseTheRest to shift.
    /// </summary>
    public void DecreaseNodeID(int deletedId)
    {
        dialogue_node_ids.RemoveAll(b => b == deletedId);
    }

    /// <summary>
    /// The node deletedId is gone: the phrase leaves it and every node ID above it goes down by
    /// one, as the nodes themselves do (jDialogueNode.DecreaseNodeID).
    /// </summary>
    public void RemoveNodeIDandDecreaseTheRest(int deletedId)
    {
        dialogue_node_ids.RemoveAll(b => b == deletedId);
        for (int i = 0; i < dialogue_node_ids.Count; i++)
        {
            if (dialogue_node_ids[i] > deletedId) dialogue_node_ids[i]--;
        }
    }

    #endregion

    /// <summary>
    /// Copies every stored value; the node list is copied, not shared.
    /// </summary>
    public void CopyValuesFrom(jAtaka other)
    {
        if (other == null) return;

        ataka_id = other.ataka_id;
        character_id = other.character_id;
        ataka_text = other.ataka_text;
        isAlternative = other.isAlternative;
        body_animation = other.body_animation;
        facial_expression = other.facial_expression;
        facial_expression_weight = other.facial_expression_weight;
        lookAtTargetId = other.lookAtTargetId;
        next_ataka_id = other.next_ataka_id;
        dialogue_node_ids = other.dialogue_node_ids != null ? new List<int>(other.dialogue_node_ids) : new List<int>();
    }

    public void AddAtakaText(string text)
    {
        ataka_text = text ?? string.Empty;
    }

    public string GetAtakaText()
    {
        return ataka_text ?? string.Empty;
    }
}

/// <summary>
/// isNull is an extension so it also answers for a missing phrase: callers ask it of a
/// List.Find result that may be null (DialoguePhrasesCreation.IsAtakaFromEdit).
/// </summary>
public static class AtakaExtensions
{
    /// <summary>
    /// True for null, or for a phrase with neither an id nor a text (a blank new jAtaka()).
    /// </summary>
    public static bool isNull(this jAtaka ataka)
    {
        return ataka == null || (ataka.ataka_id.IsNull() && ataka.ataka_text.IsNull());
    }
}
