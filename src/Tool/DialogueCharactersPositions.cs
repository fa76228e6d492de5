using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tool
{
    /// <summary>
    /// The step between the kids and the phrases: shows the chosen kids with their scene
    /// positions (1 to 4, at first in the order they come), lets the person choose each kid's
    /// position, stores them in the scenario and opens the phrases.
    /// </summary>
    public class DialogueCharactersPositions : MonoBehaviour
    {
        public GameObject panelCharactersPositions;
        public Button btnContinue;
        public Button btnReturn;
        [Space]
        public Transform rowsContainer;
        /// <summary>
        /// A row with a TextMeshProUGUI: "name: position", and a TMP_Dropdown of the positions 1 to 4.
        /// </summary>
        public Transform rowPrefab;

        [Header("[---- created at runtime ----]")]
        public List<CharacterData> kids = new List<CharacterData>();
        /// <summary>
        /// kidPositions[i] is the scene position of kids[i].
        /// </summary>
        public List<int> kidPositions = new List<int>();
        public List<Transform> rows = new List<Transform>();

        private void Start()
        {
            btnContinue.onClick.AddListener(Continue);
            btnReturn.onClick.AddListener(ReturnToCharactersSelection);

            Eventer.OnShowSelectCharactersPositions += ShowPanel;
            Eventer.OnShowSelectCharactersPositionsPanel += ShowPanelAgain;
            Eventer.OnDataReset += OnDataReset;
            Eventer.OnHomeReturn += OnHomeReturn;

            panelCharactersPositions.SetActive(false);
        }

        private void OnDestroy()
        {
            Eventer.OnShowSelectCharactersPositions -= ShowPanel;
            Eventer.OnShowSelectCharactersPositionsPanel -= ShowPanelAgain;
            Eventer.OnDataReset -= OnDataReset;
            Eventer.OnHomeReturn -= OnHomeReturn;
        }

        /// <summary>
        /// From the kids panel: the kids stand at positions 1, 2, ... in the order given.
        /// </summary>
        private void ShowPanel(List<CharacterData> selectedKids)
        {
            kids = new List<CharacterData>(selectedKids);
            kidPositions = Enumerable.Range(1, kids.Count).ToList();

            CreateRows();
            panelCharactersPositions.SetActive(true);
        }

        /// <summary>
        /// Back from the phrases: shows the positions stored in the scenario (a loaded scenario
        /// reaches the phrases without passing here first).
        /// </summary>
        private void ShowPanelAgain()
        {
            List<jCharacterPosition> stored = ToolScenarioCreationHolder.Instance.GetSelectedCharactersPositions();
            if (stored != null && stored.Count > 0)
            {
                // Also writes the stored names into the kids' data.
                List<CharacterData> storedKids = ToolScenarioCreationHolder.Instance.GetScenarioCharacterDatas();

                kids = new List<CharacterData>();
                kidPositions = new List<int>();
                foreach (jCharacterPosition pos in stored)
                {
                    CharacterData kid = storedKids.Find(d => d.ID == pos.character_id);
                    if (kid != null && !kids.Contains(kid))
                    {
                        kids.Add(kid);
                        kidPositions.Add(pos.scene_position);
                    }
                }
            }

            CreateRows();
            panelCharactersPositions.SetActive(true);
        }

        private void CreateRows()
        {
            DestroyRows();

            if (!rowPrefab || !rowsContainer) return;

            for (int i = 0; i < kids.Count; i++)
            {
                Transform row = Instantiate(rowPrefab, rowsContainer);
                TMP_Dropdown dropPosition = row.GetComponentInChildren<TMP_Dropdown>(true);
                if (dropPosition)
                {
                    int kidIndex = i;
                    dropPosition.onValueChanged.AddListener(value => ChoosePosition(kidIndex, value + 1));
                }
                rows.Add(row);
            }
            RefreshRows();
        }

        /// <summary>
        /// Puts the kid at that position; a kid already there takes the kid's old position.
        /// </summary>
        private void ChoosePosition(int kidIndex, int position)
        {
            int other = kidPositions.IndexOf(position);
            if (other >= 0)
            {
                kidPositions[other] = kidPositions[kidIndex];
            }
            kidPositions[kidIndex] = position;
            RefreshRows();
        }

        private void RefreshRows()
        {
            for (int i = 0; i < rows.Count; i++)
            {
                TextMeshProUGUI label = rows[i].GetComponentInChildren<TextMeshProUGUI>(true);
                if (label)
                {
                    label.text = kids[i].character_name + ": " + kidPositions[i];
                }
                TMP_Dropdown dropPosition = rows[i].GetComponentInChildren<TMP_Dropdown>(true);
                if (dropPosition)
                {
                    dropPosition.SetValueWithoutNotify(kidPositions[i] - 1);
                }
            }
        }

        private void DestroyRows()
        {
            foreach (Transform row in rows)
            {
                if (row)
                {
                    Destroy(row.gameObject);
                }
            }
            rows.Clear();
        }

        private void Continue()
        {
            List<jCharacterPosition> positions = new List<jCharacterPosition>();
            for (int i = 0; i < kids.Count; i++)
            {
                positions.Add(new jCharacterPosition
                {
                    character_id = kids[i].ID,
                    character_name = kids[i].character_name,
                    scene_position = kidPositions[i]
                });
            }

            ToolScenarioCreationHolder.Instance.SetDialoguePositions(positions);

            Eventer.OnSelectedCharactersRefreshValues?.Invoke();
            Eventer.OnShowPhrasesCreation?.Invoke();
            panelCharactersPositions.SetActive(false);
        }

        private void ReturnToCharactersSelection()
        {
            Eventer.OnShowSelectCharactersPanel?.Invoke();
            panelCharactersPositions.SetActive(false);
        }

        private void OnDataReset()
        {
            kids.Clear();
            kidPositions.Clear();
            DestroyRows();
        }

        private void OnHomeReturn()
        {
            panelCharactersPositions.SetActive(false);
        }
    }
}
