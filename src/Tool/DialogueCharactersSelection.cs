/*
 * Builds one selectable button per character in ToolScenarioCreationHolder's character list,
 * records which characters the user picks, and checks the pick before passing it to the
 * character-positions step through Eventer. Three lists hold the state: selectedKids holds the
 * picked character data, selectedKidButtons holds the matching buttons, and allKidButtons holds
 * every button built. Select and deselect events keep the first two lists in step, and OnDataReset
 * empties all three and destroys the buttons. Showing the panel or loading a scenario runs a full
 * rebuild: reset, create the buttons, then mark the saved characters as selected again. Moving on
 * needs two to four characters, each with a name, and no two may share a name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using TMPro;

namespace Tool
{
    public class DialogueCharactersSelection : MonoBehaviour
    {
        public GameObject panelCharactersSelection;
        public Button btnGoToSelectCharactersPositions;
        public Button btnReturn;
        [Space]
        public Transform buttonsContainer;
        public Transform btnKidPrefab;

        [Header("[---- created at runtime ----]")]
        public List<CharacterData> selectedKids = new List<CharacterData>();
        public List<SelectKidButton> selectedKidButtons = new List<SelectKidButton>();
        public List<SelectKidButton> allKidButtons = new List<SelectKidButton>();
        

        private void Start()
        {
            // Buttons are built three seconds after start rather than immediately. A load or show
            // event arriving first rebuilds them through OnScenarioLoaded, which clears existing
            // buttons beforehand and cancels this delayed build.
            Invoke(nameof(CreateButtons), 3);

            btnGoToSelectCharactersPositions.onClick.AddListener(TryToGoToSelectCharactersPositions);

            Eventer.OnShowSelectCharactersPanel += ShowPanel;
            panelCharactersSelection.SetActive(false);
            Eventer.OnCharacterSelected += OnCharacterSelected;
            Eventer.OnCharacterDeselected += OnCharacterDeselected;

            btnReturn.onClick.AddListener(ReturnToSceneSelection);
            Eventer.OnDataReset += OnDataReset;
            Eventer.OnScenarioLoaded += OnScenarioLoaded;

            Eventer.OnHomeReturn += OnHomeReturn;
        }

        /// <summary>
        /// Detaches every handler that Start attached to the static Eventer events, so that a
        /// destroyed instance is not called later.
        /// </summary>
        private void OnDestroy()
        {
            Eventer.OnShowSelectCharactersPanel -= ShowPanel;
            Eventer.OnCharacterSelected -= OnCharacterSelected;
            Eventer.OnCharacterDeselected -= OnCharacterDeselected;

            Eventer.OnDataReset -= OnDataReset;
            Eventer.OnScenarioLoaded -= OnScenarioLoaded;

            Eventer.OnHomeReturn -= OnHomeReturn;
        }

        /// <summary>
        /// The order matters. The reset runs first so the new buttons do not pile up on the old
        /// ones. The pending delayed build is then cancelled so it cannot add a second set of
        /// buttons.
        /// </summary>
        private void OnScenarioLoaded()
        {
            OnDataReset();

            CancelInvoke(nameof(CreateButtons));
            CreateButtons();
            var savedKids = ToolScenarioCreationHolder.Instance.GetScenarioCharacterDatas();
            if(savedKids.Count > 0)
            {
                foreach (var item in savedKids)
                {
                    // Find returns null when no button has that ID, so a saved character missing
                    // from characterList is skipped without error.
                    var selectedButton = allKidButtons.Find(b => b.data.ID == item.ID);
                    if (selectedButton)
                    {
                        selectedButton.RefreshDataAsSelected();
                        // Saved characters go through the same path as a user click, so the cap
                        // still applies: with five saved, the fifth hits Count 4 >= 4 and is
                        // deselected with a warning.
                        OnCharacterSelected(selectedButton);
                    }
                }
            }
        }

        private void OnDataReset()
        {
            selectedKids.Clear();
            selectedKidButtons.Clear();
            if (allKidButtons.Count > 0)
            {
                allKidButtons.ForEach(b => b.DestroyItem());
                allKidButtons.Clear();
            }

            // Also destroys any SelectKidButton still under the container, including inactive
            // ones, which catches buttons that were never added to allKidButtons.
            var oldButtons = buttonsContainer.GetComponentsInChildren<SelectKidButton>(true).ToList();
            if (oldButtons.Count > 0)
            {
                oldButtons.ForEach(b => b.DestroyItem());
                oldButtons.Clear();
            }
        }

        /// <summary>
        /// Repeat picks of the same data are ignored. With four already picked, a fifth is undone
        /// on its button and shown the limit warning instead of being added.
        /// </summary>
        private void OnCharacterSelected(SelectKidButton kidButton)
        {
            if (!selectedKids.Contains(kidButton.data))
            {
                if(selectedKids.Count >= 4)
                {
                    kidButton.Deselect();

                    ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.charactersLimit));
                }
                else
                {
                    selectedKids.Add(kidButton.data);
                    if (!selectedKidButtons.Contains(kidButton)) selectedKidButtons.Add(kidButton);
                }
            }
        }

        /// <summary>
        /// Each list is cleaned separately, so a button whose data was never accepted is still
        /// dropped from selectedKidButtons.
        /// </summary>
        private void OnCharacterDeselected(SelectKidButton kidButton)
        {
            if (selectedKids.Contains(kidButton.data))
            {
                selectedKids.Remove(kidButton.data);
            }

            if(selectedKidButtons.Contains(kidButton))
            {
                selectedKidButtons.Remove(kidButton);
            }
        }

        private void TryToGoToSelectCharactersPositions()
        {
            // Only counts from 2 to 4 pass. A count of 0 or 1 gets the minimum warning.
            if(selectedKids.Count > 4)
            {
                ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.charactersLimit));
            }
            else if(selectedKids.Count <= 1)
            {
                ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.charactersMinLimit));
            }
            else
            {
                // Keeps the characters whose name passes the IsNull check. A shorter result means
                // at least one picked character has no usable name.
                var hasNotNullName = selectedKids.FindAll(b => !(b.character_name.IsNull()));
                if(hasNotNullName.Count != selectedKids.Count)
                {
                    ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.KidsHasNoName));
                }
                else
                {
                    //check for common names
                    List<string> uniqueNames = new List<string>();
                    // Names are compared with exact, case-sensitive string equality. For example,
                    // A, B, A gives uniqueNames {A, B}, and 2 < 3 raises the common-name warning.
                    foreach (var item in selectedKids)
                    {
                        if (!uniqueNames.Contains(item.character_name))
                        {
                            uniqueNames.Add(item.character_name);
                        }
                    }
                    if(uniqueNames.Count < selectedKids.Count)
                    {
                        ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.KidsHasCommonName));
                    }
                    else
                    {
                        GoToSelectCharactersPositions();
                    }
                }
            }
        }

        private void GoToSelectCharactersPositions()
        {
            // Passes the selectedKids list object itself, so a later OnDataReset also empties the
            // list that any receiver keeps a reference to.
            Eventer.OnShowSelectCharactersPositions?.Invoke(selectedKids);
            panelCharactersSelection.SetActive(false);
        }
        
        void CreateButtons()
        {
            for(int i = 0; i < ToolScenarioCreationHolder.Instance.characterList.Count; i++)
            {
                // If the prefab has no SelectKidButton, building stops at that point and the
                // remaining characters get no button.
                var newKidObject = Instantiate(btnKidPrefab, buttonsContainer).GetComponent<SelectKidButton>();
                if(!newKidObject)
                {
                    return;
                }

                newKidObject.Setup(ToolScenarioCreationHolder.Instance.characterList[i].characterData);
                if (!allKidButtons.Contains(newKidObject)) allKidButtons.Add(newKidObject);
            }
        }

        /// <summary>
        /// Every show rebuilds from the holder's current data, which throws away any picks made
        /// since the last rebuild.
        /// </summary>
        private void ShowPanel()
        {
            OnScenarioLoaded();

            panelCharactersSelection.SetActive(true);
        }

        void ReturnToSceneSelection()
        {
            Eventer.OnShowSelectScenePanel?.Invoke();
            panelCharactersSelection.SetActive(false);
        }

        void OnHomeReturn()
        {
            panelCharactersSelection.SetActive(false);
        }

        /// <summary>
        /// The warning's enum name is used as the localization key.
        /// </summary>
        string GetWarningText(Warnings val)
        {
            return LocalizationManager.Instance.GetWarningText(val.ToString());
        }
    }
}
