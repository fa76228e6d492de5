/*
 * Shows one saved or template scenario as a card. Setup parses its JSON into a Scenario and fills
 * the title, description, scene image and up to four character icons by scene position. Loading
 * raises OnScenarioFileLoaded with the raw JSON. Deleting asks for confirmation through
 * ToolWarningPanel, after which SaveLoadManager removes the scenario by ID and the card is
 * destroyed. Any exception while filling the card destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

using Object = UnityEngine.Object;

namespace Tool
{
    public class TemplateDialogueItem : MonoBehaviour
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI desc;
        public Image sceneImage;
        public Image kid1;
        public Image kid2;
        public Image kid3;
        public Image kid4;

        public Button btnLoadScenario;
        public Button btnDeleteScenario;

        /// <summary>
        /// Raw JSON kept for LoadScenario, which sends it on without parsing.
        /// </summary>
        string jsonFile;

        [Space]
        public Scenario scenario;

        private void Start()
        {
            btnLoadScenario.onClick.AddListener(LoadScenario);

            // The delete button is optional; Unity's object check skips it when it is not
            // assigned.
            if (btnDeleteScenario)
            {
                btnDeleteScenario.onClick.AddListener(DeleteScenario);
            }
        }

        private void OnDestroy()
        {
           btnLoadScenario.onClick.RemoveAllListeners();

            if (btnDeleteScenario)
            {
                btnDeleteScenario.onClick.RemoveAllListeners();
            }
        }

        public void Setup(string scenarioFile, bool isTemplate = true)
        {
            jsonFile = scenarioFile;

            if (btnDeleteScenario)
            {
                // Template cards hide the delete button; only non-template cards can be deleted.
                btnDeleteScenario.gameObject.SetActive(!isTemplate);
            }

            try
            {
                scenario = JsonUtility.FromJson<Scenario>(jsonFile);

                // With no scenarioID the card keeps its prefab texts and images, but it is not
                // destroyed and can still be loaded.
                if (string.IsNullOrEmpty(scenario.scenarioID))
                {
                    return;
                }

                title.text = scenario.dialogue.dialogue_title;
                desc.text = scenario.dialogue.dialogue_description;

                // Scene ids start at 1 while textures start at 0, so scene id 3 picks texture 2,
                // the same page DialogueSceneSelection uses for scene_id "3".
                int j = scenario.scene.GetSceneID() - 1;
                sceneImage.sprite = ToolScenarioCreationHolder.Instance.GetSceneTexture(j);

                List<jCharacterPosition> allKids = scenario.dialogue.characters_positions;

                // Positions 1 to 4 map to kid1 to kid4; if two characters share a position, Find
                // keeps the first, and any other position is not shown.
                jCharacterPosition k1 = allKids.Find(x => x.scene_position == 1);
                jCharacterPosition k2 = allKids.Find(x => x.scene_position == 2);
                jCharacterPosition k3 = allKids.Find(x => x.scene_position == 3);
                jCharacterPosition k4 = allKids.Find(x => x.scene_position == 4);

                kid1.gameObject.SetActive(k1 != null);
                kid2.gameObject.SetActive(k2 != null);
                kid3.gameObject.SetActive(k3 != null);
                kid4.gameObject.SetActive(k4 != null);

                if (k1 != null)
                {
                    kid1.sprite = GetSprite(k1.character_id);
                }

                if (k2 != null)
                {
                    kid2.sprite = GetSprite(k2.character_id);
                }

                if (k3 != null)
                {
                    kid3.sprite = GetSprite(k3.character_id);
                }

                if (k4 != null)
                {
                    kid4.sprite = GetSprite(k4.character_id);
                }
            }
            catch (Exception)
            {
                // Any failure while parsing or filling, such as a null dialogue, removes the card
                // rather than leaving it in the list.
                Destroy(gameObject);
                
            }
        }

        Sprite GetSprite(int kidID)
        {
            return ToolScenarioCreationHolder.Instance.GetCharacterIconFromId(kidID);
        }

        void LoadScenario()
        {
            if (!string.IsNullOrWhiteSpace(jsonFile))
            {
                Eventer.OnScenarioFileLoaded?.Invoke(jsonFile);
            }
        }

        void DeleteScenario()
        {
            // JustDelete and JustCancel are the confirm and cancel callbacks; cancelling leaves
            // the card and the saved scenario as they are.
            ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.DeleteDialogue),
                JustDelete, JustCancel, null);


        }

        void JustDelete()
        {
            SaveLoadManager.Instance.DeleteScenarioID(scenario.scenarioID);

            Destroy(gameObject);
        }

        void JustCancel()
        {

        }

        private string GetWarningText(Warnings val)
        {
            return LocalizationManager.Instance.GetWarningText(val.ToString());
        }
    }
}
