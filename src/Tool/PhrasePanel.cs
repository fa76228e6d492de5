/*
 * Edits one dialogue phrase. The user types its text, picks a kid by paging a snap-scroll list,
 * and picks body, face and look choices through dropdown events, while the chosen kid's character
 * previews the body and face choices. Kid items are rebuilt from scenario character data whenever
 * the selection or a loaded scenario changes. currPage links the list, the name field and the
 * preview target. A phrase is either started fresh or loaded, and a loaded one is copied into
 * atakaOnEditing so that saving keeps its ID and dialogue node ids. Saving builds a new phrase
 * object, broadcasts it through Eventer and closes the panel.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.UI.Extensions;
using System;

namespace Tool
{
    public class PhrasePanel : MonoBehaviour
    {
        /// <summary>
        /// Items are created in the order of the selected kids and each is set up with its index,
        /// so currPage is used directly as an index into this list.
        /// </summary>
        [Header("Runtime creation")]
        public List<KidItemAtaka> kidItemClasses = new List<KidItemAtaka>();

        public GameObject panelNewPhrase;
        public Button btnCloseAtaka;
        public Button btnCloseFromBackground;
        public Button btnAddAtakaToDialogue;

        [Header("Kid Selection")]
        public Transform prefabKidItem;
        public Transform kidContainer;
        public TMP_InputField kidName;
        public Button btnEditName;
        [Space]
        public ScrollSnap scrollSnapKids;

        [Header("Input Text")]
        public TMP_InputField inputPhraseText;

        [Space]
        public Slider sliderFacialWeight;

        /// <summary>
        /// Holds a copy of the phrase being edited. An empty object, or null after OnDataReset,
        /// means a new phrase when AddAtakaToDialogue decides whether to carry over the ID and node
        /// ids.
        /// </summary>
        [ReadOnly]
        public jAtaka atakaOnEditing;

        private int animBodyIndex = 0;
        private int animFaceIndex = 0;
        private int toLookIndex = 0;
        /// <summary>
        /// Drives both the live facial preview and the saved weight. It starts at 0.9 until the
        /// slider or a loaded phrase sets it.
        /// </summary>
        private float facialWeightNow = 0.9f;


        /// <summary>
        /// The labels are stored, but only the matching indices go into a saved phrase.
        /// </summary>
        private string animBodyLabel;
        private string animFaceLabel;
        private string toLookLabel;

        [ReadOnly]
        public string currentKidName;
        /// <summary>
        /// A value of -1 means no page of the current items has been shown, so the equality check
        /// in ScrollSnapKids_onPageChange lets the next page change through, even one to 0.
        /// </summary>
        public int currPage = -1;


        /// <summary>
        /// Every subscription made here is removed in OnDestroy, so the two lists must stay in
        /// step.
        /// </summary>
        private void Start()
        {
            atakaOnEditing = new jAtaka();

            Eventer.OnShowSelectCharactersPositions += CreateSelectedCharacters;
            Eventer.OnDataReset += OnDataReset;
            Eventer.OnNewPhrasePanelShow += ShowPanelAsNew;
            scrollSnapKids.onPageChange += ScrollSnapKids_onPageChange;


            btnCloseAtaka.onClick.AddListener(ClosePanel);
            btnCloseFromBackground.onClick.AddListener(ClosePanel);

            if (btnAddAtakaToDialogue)
                btnAddAtakaToDialogue.onClick.AddListener(AddAtakaToDialogue);

            btnEditName.onClick.AddListener(EditKidName);

            // The edited string is ignored because EndEditKidName reads kidName.text itself.
            kidName.onEndEdit.AddListener((b) => { EndEditKidName(); });

            panelNewPhrase.SetActive(false);

            Eventer.OnDropBodySelected += OnDropBodySelected;
            Eventer.OnDropFaceSelected += OnDropFaceSelected;
            Eventer.OnDropLookSelected += OnDropLookSelected;

            Eventer.OnAtakaStartEditing += LoadAtaka;
            Eventer.OnScenarioLoaded += OnScenarioLoaded;
            Eventer.OnHomeReturn += OnHomeReturn;
            Eventer.OnSelectedCharactersRefreshValues += OnScenarioLoaded;

            // A phrase can hold at most 76 characters over at most 3 lines.
            inputPhraseText.characterLimit = 76;
            inputPhraseText.lineLimit = 3;

            if (sliderFacialWeight)
                sliderFacialWeight.onValueChanged.AddListener((b) => { GetFacialWeight(); });
        }

        private void OnDestroy()
        {
            Eventer.OnShowSelectCharactersPositions -= CreateSelectedCharacters;
            Eventer.OnDataReset -= OnDataReset;
            Eventer.OnNewPhrasePanelShow -= ShowPanelAsNew;
            scrollSnapKids.onPageChange -= ScrollSnapKids_onPageChange;

            Eventer.OnDropBodySelected -= OnDropBodySelected;
            Eventer.OnDropFaceSelected -= OnDropFaceSelected;
            Eventer.OnDropLookSelected -= OnDropLookSelected;

            Eventer.OnAtakaStartEditing -= LoadAtaka;
            Eventer.OnScenarioLoaded -= OnScenarioLoaded;
            Eventer.OnHomeReturn -= OnHomeReturn;
            Eventer.OnSelectedCharactersRefreshValues -= OnScenarioLoaded;
        }

        private void OnScenarioLoaded()
        {
            // Used both when a scenario is loaded and when the selected characters' values
            // refresh, so the kid items always mirror the scenario holder.
            CreateSelectedCharacters(ToolScenarioCreationHolder.Instance.GetScenarioCharacterDatas());
        }

        /// <summary>
        /// The dropdown index is cast to the body enum, then converted by name to the animator's
        /// enum, so both enums must share member names. The preview plays on the kid of the current
        /// page.
        /// </summary>
        private void OnDropBodySelected(string val, int animIndex)
        {
            animBodyLabel = val;
            animBodyIndex = animIndex;

            if (CharactersController.Instance.GetCharacter(kidItemClasses[currPage].data.ID, out Character _character))
            {
                EnumsHolder.AnimationBody anim = (EnumsHolder.AnimationBody)animBodyIndex;
                AnimatorController.Animation animBody = anim.ToString().AsBodyAnimEnum();
                _character.animatorController.ChangeBaseAnimation(animBody, 0.075f);
            }
        }

        /// <summary>
        /// Uses the same name-based conversion as the body handler, from the facial expression enum
        /// to the animator's facial enum.
        /// </summary>
        private void OnDropFaceSelected(string val, int animIndex)
        {
            animFaceLabel = val;
            animFaceIndex = animIndex;

            if (CharactersController.Instance.GetCharacter(kidItemClasses[currPage].data.ID, out Character _character))
            {
                Debug.Log(val + " = " + animFaceIndex.ToString());

                EnumsHolder.FacialExpression fac = (EnumsHolder.FacialExpression)animFaceIndex;
                AnimatorController.FacialExpression anim = fac.ToString().AsFacialAnimEnum();

                Debug.Log(anim.ToString());

                _character.animatorController.ChangeFacialExpression(anim);
                // The preview keeps the slider's weight, the one the phrase is saved with.
                _character.animatorController.ApplyFacialWeight(facialWeightNow);
            }
        }

        /// <summary>
        /// Slider handler: keeps the value for saving and previews it at once.
        /// </summary>
        private void GetFacialWeight()
        {
            facialWeightNow = sliderFacialWeight.value;
            ApplyFacialWeight();
        }

        private void ApplyFacialWeight()
        {
            if (CharactersController.Instance.GetCharacter(kidItemClasses[currPage].data.ID, out Character _character))
            {
                _character.animatorController.ApplyFacialWeight(facialWeightNow);
            }
        }

        /// <summary>
        /// The look target is only stored for saving and has no preview.
        /// </summary>
        private void OnDropLookSelected(string val, int lookIndex)
        {
            toLookLabel = val;
            toLookIndex = lookIndex;
        }

        /// <summary>
        /// A repeated page is ignored. The name field is locked on every real page change so that
        /// an edit does not carry over to another kid.
        /// </summary>
        private void ScrollSnapKids_onPageChange(int page)
        {
            if (page == currPage)
                return;

            DeactivateInputField();

            // The name and the camera follow the page only when items exist; on an empty list
            // (a draft loaded before any kids were chosen) only currPage is kept.
            currPage = page;
            if (kidItemClasses.Count > 0)
            {
                SetKidName(kidItemClasses[page].data.character_name);
                CharactersController.Instance.MoveCameraToKid(kidItemClasses[page].data.ID);
            }
        }

        private void ShowPanelAsNew()
        {
            panelNewPhrase.SetActive(true);
            inputPhraseText.text = string.Empty;
            // The page change is what triggers ScrollSnapKids_onPageChange, which fills the name
            // field and moves the camera; if the panel is already on page 0 nothing is refreshed
            // (a rebuild of the kids resets currPage, so new items are always shown).
            scrollSnapKids.ChangePage(0);

            animBodyIndex = 0;
            toLookIndex = 0;
            animFaceIndex = 0;
        }

        /// <summary>
        /// The indices are set and the dropdowns are told through Eventer before the page changes.
        /// The slider is set without notification, so GetFacialWeight does not fire during loading.
        /// </summary>
        private void LoadAtaka(jAtaka ataka)
        {
            inputPhraseText.text = ataka.ataka_text;

            animBodyIndex = ataka.body_animation;
            toLookIndex = ataka.lookAtTargetId;
            animFaceIndex = ataka.facial_expression;

            Eventer.OnDropBodySelect.Invoke(animBodyIndex);
            Eventer.OnDropFaceSelect.Invoke(animFaceIndex);
            Eventer.OnDropLookSelect.Invoke(toLookIndex);

            KidItemAtaka kid = kidItemClasses.Find(b => b.data.ID == ataka.CharacterID);
            // Find returns null when no item has the phrase's CharacterID (its kid was dropped
            // from the scenario); the panel then opens on the first kid, as a new phrase does.
            scrollSnapKids.ChangePage(kid ? kid.pageIndex : 0);

            facialWeightNow = ataka.facial_expression_weight;
            sliderFacialWeight.SetValueWithoutNotify(facialWeightNow);

            inputPhraseText.text = ataka.ataka_text;
            // A separate object filled through CopyValuesFrom is kept rather than the caller's
            // reference.
            atakaOnEditing = new jAtaka();
            atakaOnEditing.CopyValuesFrom(ataka);

            panelNewPhrase.SetActive(true);
        }

        /// <summary>
        /// Builds a fresh phrase from the panel's current state and takes only the ID and node ids
        /// from atakaOnEditing.
        /// </summary>
        private void AddAtakaToDialogue()
        {
            // Empty text shows a warning and returns, leaving the panel open with its input
            // intact.
            if (StringExtensions.IsNull(inputPhraseText.text))
            {
                ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.EmptyPhraseText), null, JustCancelWarning, null);
                return;
            }

            jAtaka newAtaka = new jAtaka();

            newAtaka.ataka_text = inputPhraseText.text;


            // The kid is found by the trimmed text of the name field, not by currPage. If no
            // character has that name, character_id stays at its default.
            if (ToolScenarioCreationHolder.Instance.GetCharacterFromName(kidName.text.Trim(), out jCharacterPosition charData))
            {
                newAtaka.character_id = charData.character_id.ToString();
            }

            newAtaka.facial_expression = animFaceIndex;

            facialWeightNow = sliderFacialWeight.value;
            // The weight is rounded to two decimals, so 0.456 is saved as 0.46.
            newAtaka.facial_expression_weight = (float)Math.Round(facialWeightNow, 2);


            newAtaka.body_animation = animBodyIndex;
            newAtaka.lookAtTargetId = toLookIndex;


            // Clearing first means the node ids are exactly those of the edited phrase, with no
            // duplicates.
            if (atakaOnEditing != null && !atakaOnEditing.isNull())
            {
                newAtaka.ID = atakaOnEditing.ID;
                newAtaka.dialogue_node_ids.Clear();
                newAtaka.dialogue_node_ids.AddRange(atakaOnEditing.dialogue_node_ids);
            }

            Eventer.OnAtakaAddToDialogue?.Invoke(newAtaka);
            JustClose();
        }

        /// <summary>
        /// JustClose is passed to the warning panel as its last callback, so the panel closes only
        /// through that warning.
        /// </summary>
        private void ClosePanel()
        {
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.CloseEditingAtaka), null, JustCancelWarning, JustClose);
        }

        /// <summary>
        /// Shared by saving and by confirmed closing: it forgets the edited phrase, returns the
        /// list to page 0, hides the panel and notifies listeners.
        /// </summary>
        private void JustClose()
        {
            atakaOnEditing = new jAtaka();
            scrollSnapKids.ChangePage(0);
            panelNewPhrase.SetActive(false);

            Eventer.OnPhraseJustClose?.Invoke();
        }

        /// <summary>
        /// Hides the panel without the page reset or the close event that JustClose performs.
        /// </summary>
        private void OnHomeReturn()
        {
            atakaOnEditing = new jAtaka();
            panelNewPhrase.SetActive(false);
        }

        /// <summary>
        /// Also reached from CreateSelectedCharacters when the selection is null or empty, which
        /// leaves the panel with no items and currPage at -1.
        /// </summary>
        private void OnDataReset()
        {
            animBodyIndex = 0;
            animFaceIndex = 0;
            toLookIndex = 0;
            atakaOnEditing = null;
            currPage = -1;

            if (kidItemClasses.Count > 0)
            {
                foreach (KidItemAtaka kid in kidItemClasses)
                {
                    if (kid)
                    {
                        kid.DestoyItem();
                    }
                }
            }
            kidItemClasses.Clear();
        }

        /// <summary>
        /// Existing items are destroyed before new ones are made. No page change is triggered here,
        /// so the name field and camera update on the next page change.
        /// </summary>
        private void CreateSelectedCharacters(List<CharacterData> _selectedKids)
        {
            if (_selectedKids == null || _selectedKids.Count <= 0)
            {
                OnDataReset();
                return;
            }

            if (kidItemClasses.Count > 0)
            {
                foreach (KidItemAtaka kid in kidItemClasses)
                {
                    if (kid)
                    {
                        kid.DestoyItem();
                    }
                }
                kidItemClasses.Clear();
            }
            // No page of the new items is shown yet, so the next page change, page 0 included,
            // fills the name field and moves the camera.
            currPage = -1;

            for (int i = 0; i < _selectedKids.Count; i++)
            {
                KidItemAtaka kidItem = Instantiate(prefabKidItem, kidContainer).GetComponent<KidItemAtaka>();

                if (kidItem != null)
                {
                    int index = i;
                    kidItem.Setup(_selectedKids[index], index);

                    // Guards against the same component being added twice.
                    if (!kidItemClasses.Contains(kidItem))
                    {
                        kidItemClasses.Add(kidItem);
                    }
                }
            }
        }

        /// <summary>
        /// currentKidName is the baseline that EndEditKidName compares against to detect a rename.
        /// </summary>
        private void SetKidName(string character_name)
        {
            kidName.text = character_name;
            DeactivateInputField();

            currentKidName = kidName.text;
        }

        /// <summary>
        /// The name field is interactable only while the user is editing it, and
        /// DeactivateInputField locks it again.
        /// </summary>
        private void EditKidName()
        {
            kidName.interactable = true;
            kidName.Select();
        }

        /// <summary>
        /// Empty input restores the kid's stored name. A changed name, for example from A to B, is
        /// sent to the scenario holder as (A, B), written into the item data and broadcast as (A,
        /// B). Only then does it become the baseline, so each step still sees the old name.
        /// </summary>
        private void EndEditKidName()
        {
            if (StringExtensions.IsNull(kidName.text))
            {
                SetKidName(kidItemClasses[currPage].data.character_name);
            }
            else if (!kidName.text.Equals(currentKidName))
            {
                Debug.LogWarningFormat("OnKidNameChanged {0} = {1} ", kidName.text, currentKidName);
                ToolScenarioCreationHolder.Instance.ChangeCharacterName(currentKidName, kidName.text);

                if (kidItemClasses.Count > 0)
                {
                    kidItemClasses[currPage].data.character_name = kidName.text;
                }

                Eventer.OnKidNameChanged?.Invoke(currentKidName, kidName.text);
                currentKidName = kidName.text;
            }
            DeactivateInputField();
        }

        private void DeactivateInputField()
        {
            // Each call starts its own coroutine. The field is locked at the end of the current
            // frame, not immediately.
            StartCoroutine(DisableInput());
        }

        private IEnumerator DisableInput()
        {
            yield return new WaitForEndOfFrame();
            kidName.interactable = false;
        }

        private void ApplyCustomKidName(int visualPositionIndex)
        {
            ToolScenarioCreationHolder.Instance.OnCharacterApplyNewName(visualPositionIndex, name);
        }

        /// <summary>
        /// Does nothing; it is passed to the warning panel as the cancel action.
        /// </summary>
        private void JustCancelWarning()
        {
        }

        /// <summary>
        /// The enum member's name is the localization key.
        /// </summary>
        private string GetWarningText(Warnings val)
        {
            return LocalizationManager.Instance.GetWarningText(val.ToString());
        }
    }
}
