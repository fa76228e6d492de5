using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The kids' work that CharacterSelection (classic flow), CharactersController (tool flow) and
/// SceneController (player) share: finding the scene's kids, placing and showing the chosen ones,
/// closing their bubbles and calming them. One piece of code serves all three.
/// </summary>
public static class CharactersHelper
{
    /// <summary>
    /// All kids of the scene, inactive ones included, ordered by CharacterData.ID (the order
    /// ToolScenarioCreationHolder keeps too).
    /// </summary>
    public static List<Character> FindSceneKids()
    {
        return Object.FindObjectsOfType<Character>(true)
            .Where(kid => kid.characterData != null)
            .OrderBy(kid => kid.characterData.ID)
            .ToList();
    }

    /// <summary>
    /// Empties the bubble of each kid; SetDialogue(null) also stops the talking and resets the
    /// animator.
    /// </summary>
    public static void CloseAllDialogues(IEnumerable<Character> kids)
    {
        foreach (Character kid in kids)
        {
            if (kid)
            {
                kid.SetDialogue(null);
            }
        }
    }

    /// <summary>
    /// Idle body, neutral face, not talking.
    /// </summary>
    public static void SetIdle(IEnumerable<Character> kids)
    {
        foreach (Character kid in kids)
        {
            if (kid && kid.animatorController)
            {
                kid.animatorController.ResetStates();
            }
        }
    }

    /// <summary>
    /// The spot at that index, or null when the list is too short.
    /// </summary>
    public static Transform SpotAt(IList<Transform> spots, int index)
    {
        if (spots == null || index < 0 || index >= spots.Count)
        {
            return null;
        }

        return spots[index];
    }

    /// <summary>
    /// Moves the kid onto the spot (position and rotation); a missing spot leaves it where it is.
    /// </summary>
    public static void PlaceAt(Character kid, Transform spot)
    {
        if (!kid || !spot)
        {
            return;
        }

        kid.transform.position = spot.position;
        kid.transform.rotation = spot.rotation;
    }

    /// <summary>
    /// Places shown[i] at shownSpots[i], hides every other kid of allKids and then activates the
    /// shown ones. A kid activated here for the first time runs its Awake on the spot, so the
    /// pose it resets to is the spot's.
    /// </summary>
    public static void ShowOnly(IEnumerable<Character> allKids, IList<Character> shown, IList<Transform> shownSpots)
    {
        for (int i = 0; i < shown.Count; i++)
        {
            PlaceAt(shown[i], SpotAt(shownSpots, i));
        }

        foreach (Character kid in allKids)
        {
            if (kid && !shown.Contains(kid))
            {
                kid.gameObject.SetActive(false);
            }
        }

        foreach (Character kid in shown)
        {
            if (kid)
            {
                kid.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The kids named by the positions (matched by characterData.ID == character_id), in
    /// scene_position order, each with its spot spots[scene_position - 1] (null when missing).
    /// Positions whose kid is not in the scene are skipped. Nothing is moved or shown.
    /// </summary>
    public static List<Character> KidsAtPositions(List<Character> allKids, IEnumerable<jCharacterPosition> positions,
        IList<Transform> spots, out List<Transform> kidSpots)
    {
        List<Character> kids = new List<Character>();
        kidSpots = new List<Transform>();

        if (positions == null)
        {
            return kids;
        }

        foreach (jCharacterPosition pos in positions.Where(p => p != null).OrderBy(p => p.scene_position))
        {
            Character kid = allKids.Find(k => k && k.characterData.ID == pos.character_id);
            if (kid == null || kids.Contains(kid))
            {
                continue;
            }

            kids.Add(kid);
            kidSpots.Add(SpotAt(spots, pos.scene_position - 1));
        }

        return kids;
    }

    /// <summary>
    /// Shows the kids named by the positions at their spots (see KidsAtPositions) and hides the
    /// others. Returns the shown kids in scene_position order.
    /// </summary>
    public static List<Character> ShowAtPositions(List<Character> allKids, IEnumerable<jCharacterPosition> positions, IList<Transform> spots)
    {
        List<Character> kids = KidsAtPositions(allKids, positions, spots, out List<Transform> kidSpots);
        ShowOnly(allKids, kids, kidSpots);
        return kids;
    }
}
