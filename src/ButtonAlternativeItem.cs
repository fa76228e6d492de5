/*
 * Holds the label and button of one alternative-answer choice.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonAlternativeItem : MonoBehaviour
{
    public TextMeshProUGUI txt;
    public Button btnSelect;
}
