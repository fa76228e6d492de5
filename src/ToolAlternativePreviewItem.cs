/*
 * Preview row that shows an alternative line's text above a label joining the id and kid name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToolAlternativePreviewItem : MonoBehaviour
{
    public TextMeshProUGUI myText;
    public TextMeshProUGUI textNameID;
    public Button btn;

    public void Init(string _text, string _id, string kidname)
    {
        myText.text = _text;
        textNameID.text = _id + " - " + kidname;
    }
}
