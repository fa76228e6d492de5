/*
 * Displays one dialogue line (a jAtaka) as a speech bubble with the speaker's icon and name, and
 * turns its buttons into events. A tap plays the line or, in node-selection mode, picks it for a
 * new node; edit and delete raise their own events with the item's jAtaka. Setup and Start both
 * subscribe the listeners, guarded by isInit so that whichever runs first subscribes once, and
 * OnDestroy unsubscribes them. After Setup or RefreshRect, Update forces a layout rebuild of
 * rectParent each frame for about two seconds.
 */
using System;
using Object = UnityEngine.Object;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Tool
{
    public class PhraseItem : MonoBehaviour
    {
        public RectTransform rectParent;
        public Image kidIcon;
        public TextMeshProUGUI textKidName;
        public TextMeshProUGUI textPhrase;
        public Button btnEdit;
        public Button btnDelete;
        public Button btnPhrase;

        [Space]
        public jAtaka ataka;

        [Space]
        public GameObject mySpace;

        [Space]
        public Image imgBubble;
        public Sprite sprMain;
        public Sprite sprAlternative;
        public Color colTextKidMain;
        public Color colTextPhraseMain;
        public Color colTextKidAlternative;
        public Color colTextPhraseAlternative;

        [Space]
        public Animator anim;
        public GameObject hoverButtons;

        /// <summary>
        /// Stops a second subscription when Setup runs before Start, or when Start runs after
        /// Setup.
        /// </summary>
        bool isInit = false;

        private bool nodeSelection = false;

        /// <summary>
        /// Seconds left in the current layout-rebuild window; Setup and RefreshRect reset it to 2.
        /// </summary>
        private float timeToRefresh = 2f;
        private bool isRefreshing = false;

        void Start()
        {
            if (!isInit)
            {
                AddListeners(true);

                isInit = true;
            }

        }

        private void OnDestroy()
        {
            isRefreshing = false;

            if (mySpace != null)
            {
                Destroy(mySpace);
            }

            AddListeners(false);

        }

        public void Setup(jAtaka _ataka)
        {
            if (!isInit)
            {
                AddListeners(true);

                isInit = true;
            }

            // Lines that belong to node 0 use the main bubble sprite and colors; all other lines
            // use the alternative ones.
            imgBubble.sprite = _ataka.BelongsToNode(0) ? 
                sprMain : sprAlternative;

            textKidName.color = _ataka.BelongsToNode(0) ?  
                colTextKidMain : colTextKidAlternative;

            textPhrase.color = _ataka.BelongsToNode(0) ? 
                colTextPhraseMain : colTextPhraseAlternative;

            ataka = new jAtaka();
            ataka.CopyValuesFrom(_ataka);

            kidIcon.sprite = ToolScenarioCreationHolder.Instance.GetCharacterIconFromId(ataka.CharacterID);
            textKidName.text = ToolScenarioCreationHolder.Instance.GetCharacterNameFromId(ataka.CharacterID);
            textPhrase.text = ataka.ataka_text;

            timeToRefresh = 2f;
            isRefreshing = true;
        }

        public void RefreshRect()
        {
            timeToRefresh = 2f;
            isRefreshing = true;

        }

        private void Update()
        {
            if (!isRefreshing) return;

            // The frame in which the timer drops below zero still rebuilds, because the flag is
            // cleared before DelayRefresh runs.
            timeToRefresh -= Time.deltaTime;
            if(timeToRefresh < 0)
            {
                isRefreshing = false;
            }

            DelayRefresh();
        }


        void OnKidNameChanged(string oldName, string newName)
        {
            // Only the shown name is updated; the icon and the stored jAtaka are not touched.
            if (textKidName.text.Equals(oldName))
            {
                textKidName.text = newName;
            }
        }

        private void AddListeners(bool val)
        {
            if (val)
            {
                btnDelete.onClick.AddListener(DeletePhrase);
                btnEdit.onClick.AddListener(EditPhrase);
                btnPhrase.onClick.AddListener(TapPhrase );

                Eventer.OnKidNameChanged += OnKidNameChanged;
                Eventer.OnEnableButtonSelectAtakaForNode += OnEnableAtakesButtonSelectForNode;
                Eventer.OnDisableButtonSelectAtakaForNode += OnDisableAtakesButtonSelectForNode;
            }
            else
            {
                // RemoveAllListeners clears every click listener on these buttons, not only the
                // ones added above.
                btnDelete.onClick.RemoveAllListeners();
                btnEdit.onClick.RemoveAllListeners();
                btnPhrase.onClick.RemoveAllListeners();
                Eventer.OnKidNameChanged -= OnKidNameChanged;

                Eventer.OnEnableButtonSelectAtakaForNode -= OnEnableAtakesButtonSelectForNode;
                Eventer.OnDisableButtonSelectAtakaForNode -= OnDisableAtakesButtonSelectForNode;

            }
        }

        void StartNodeAtaka()
        {
            Eventer.OnAtakaForNewNodeSelected?.Invoke(ataka.ID);
        }

        void OnEnableAtakesButtonSelectForNode()
        {
            nodeSelection = true;
            // Hover buttons are hidden while the bubble blinks and come back when node selection
            // is turned off.
            anim.SetBool("blink", true);

            hoverButtons.SetActive(false);
        }
        void OnDisableAtakesButtonSelectForNode()
        {
            nodeSelection = false;
            anim.SetBool("blink", false);

            hoverButtons.SetActive(true);
        }

        private void TapPhrase()
        {
            // In node-selection mode a tap sends only the line's ID and does not play the line.
            if (nodeSelection)
            {
                StartNodeAtaka();

                return;
            }

            Eventer.OnAtakaPlayText?.Invoke(ataka);
        }

        void DeletePhrase()
        {
            Eventer.OnAtakaDelete?.Invoke(ataka);
            Debug.LogFormat("Request to delete ataka {0}", ataka.ataka_id);
        }

        void EditPhrase()
        {
            Eventer.OnAtakaStartEditing?.Invoke(ataka);
        }

        void DelayRefresh()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectParent);
        }
    }
}
