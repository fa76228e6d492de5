/*
 * Moves and labels a highlight for the selected dialogue node. Start caches the label's
 * RectTransform and subscribes to the node selection, data reset and language change events, and
 * OnDestroy removes the same handlers. Start also hides the highlight and loads the letter list
 * from the localized alphabet term. On a selection, node.ID picks the background sprite, the label
 * text and the vertical offset, and it shows the alternative buttons only for IDs above zero.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tool
{
    public class BackgroundNodeController : MonoBehaviour
    {
        [Space()]
        public Image SelectetTabBackgound;
        public List<Sprite> SelectetTabBackgoundSprites = new List<Sprite>();

        public TextMeshProUGUI textNodeID;
        private RectTransform rectText;
        private Vector3 textPos;

        [Space()]
        public List<string> alphabet = new List<string>();
        [Space()]
        public GameObject alternativeButtons;

        private void Start()
        {
            rectText = this.textNodeID.GetComponent<RectTransform>();
            Eventer.OnDialogueNodeSelected += OnDialogueNodeSelected;
            Eventer.OnDataReset += OnDataReset;
            Eventer.OnLanguageChanged += GetAlphabet;
            OnDataReset();
            GetAlphabet();
        }

        /// <summary>
        /// on Destroy
        /// </summary>
        private void OnDestroy()
        {
            Eventer.OnDialogueNodeSelected -= OnDialogueNodeSelected;
            Eventer.OnDataReset -= OnDataReset;
            Eventer.OnLanguageChanged -= GetAlphabet;
        }


        private void GetAlphabet()
        {
            string value = GetTerm(Terms.alphabet).Trim(' ');
            // The term is split on commas, one entry per node ID. Trimming touches only the ends
            // of the whole string, so a space after a comma stays inside the next entry.
            alphabet = value.Split(",").ToList<string>();
        }
        private void OnDialogueNodeSelected(jDialogueNode node)
        {
            // With one node or none in total, the view falls back to the reset state and nothing
            // else is updated.
            if (ToolScenarioCreationHolder.Instance.GetTotalNodes() <= 1)
            {
                OnDataReset();
                return;
            }
            SelectetTabBackgound.gameObject.SetActive(true);
            // node.ID must be a valid index into the sprite list, or this throws.
            SelectetTabBackgound.sprite = SelectetTabBackgoundSprites[node.ID];

            // IDs past the loaded letters fall back to the number itself: ID 30 with 26 entries
            // shows "30".
            textNodeID.text = node.ID < alphabet.Count ? alphabet[node.ID] : node.ID.ToString();

            textPos = rectText.anchoredPosition;
            // Each ID moves the label down by the same step, so ID 2 gives y = -132.
            textPos.y = node.ID * -66;
            rectText.anchoredPosition = textPos;

            alternativeButtons.SetActive(node.ID > 0);

        }

        private void OnDataReset()
        {
            alternativeButtons.SetActive(false);
            SelectetTabBackgound.gameObject.SetActive(false);
        }

        private string GetTerm(Terms key)
        {
            return LocalizationManager.Instance.GetTermText(key.ToString());
        }
    }
}
