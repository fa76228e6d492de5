/*
 * Defines a character asset, with an ID, a character enum, a display name, a translation key and
 * an icon, and LineData, one serializable dialogue line. Each line names its speaker and its
 * animation settings, and links onward through nextLine and alternativeLines or through the ID
 * strings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

[CreateAssetMenu]
public class CharacterData : ScriptableObject
{
    public int ID;
    public AnimatorController.Character character;
    [Header("[key name for translation]")]public string nameLocaleKey;
    public string character_name;
    public Sprite icon;
}

[System.Serializable]
public class LineData
{
    public string lineID;
    public bool isAlternative;
    public AnimatorController.Character character;
    [TextArea(20, 20)]
    public string text;
    public AnimatorController.FacialExpression facialExpression;
    public float facialWeight;
    public AnimatorController.Animation animation;
    public int lookAtTargetId;
    public string[] alternativesIds;
    [Space]
    [Header("Next Line")]
    public LineData nextLine;
    public string nextLineID;

    /// <summary>
    /// A line counts as empty when its ID or its text is blank or whitespace.
    /// </summary>
    public bool IsNull() => string.IsNullOrWhiteSpace(lineID) || string.IsNullOrWhiteSpace(text);

    [Space]
    [Header("Alternative Lines")]
    public List<LineData> alternativeLines = new();
}
