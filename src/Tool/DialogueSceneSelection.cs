/*
 * Drives the scene-choice panel of scenario creation. It opens on an event, pages the scroller to
 * the holder's current scene after a short delay, and keeps a jScene built from a scroller index.
 * SelectScene turns index 0 to 4 into a scene with id "1" to "5" and a localized name.
 * GoToSelectCharacters hands that scene to ToolScenarioCreationHolder and closes the panel.
 * Subscriptions made in Start are removed only in OnDestroy, so the panel keeps listening while
 * hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples.FancyScrollViewExample02;
using System.Linq;
using Object = UnityEngine.Object;

using TMPro;

namespace Tool
{
    public class DialogueSceneSelection : MonoBehaviour
    {
        public GameObject panelSceneSelection;
        public Button btnGoToSelectCharacters;
        public Button btnReturn;

        /// <summary>
        /// Set only by the Set* methods and read by GoToSelectCharacters, which passes it to the
        /// holder as it is.
        /// </summary>
        private jScene sceneSelected;

        [Space]
        public Transform cellsParent;

        [Space]
        public TextMeshProUGUI textSceneName;
        [Space]
        public int sceneIndex = 0;
        public Example02 scroller;

        private void Start()
        {
            btnGoToSelectCharacters.onClick.AddListener(GoToSelectCharacters);
         
            Eventer.OnShowSelectScenePanel += ShowPanel;
            Eventer.OnScenarioLoaded += OnScenarioLoaded;
            Eventer.OnHomeReturn += OnHomeReturn;

            panelSceneSelection.SetActive(false);

            btnReturn.onClick.AddListener(ReturnToDialogueEdit);

        }

        private void OnDestroy()
        {
            Eventer.OnShowSelectScenePanel -= ShowPanel;
            Eventer.OnScenarioLoaded -= OnScenarioLoaded;
            Eventer.OnHomeReturn -= OnHomeReturn;

        }

        void OnHomeReturn()
        {
            panelSceneSelection.SetActive(false);
        }

        private void ShowPanel()
        {
            panelSceneSelection.SetActive(true);

            // A holder index of 3 gives page 2; a holder index of 0 or less gives page 0.
            sceneIndex = ToolScenarioCreationHolder.Instance.GetSceneIndex() - 1;
            if (sceneIndex < 0)
            {
                sceneIndex = 0;
            }

            // Cancelling first means several quick ShowPanel calls page the scroller once, a
            // quarter second after the last activation.
            CancelInvoke("DelaySetScene");
            Invoke("DelaySetScene", .25f);

        }

        void DelaySetScene()
        {
            scroller.SetPage(sceneIndex);
        }

        private void ReturnToDialogueEdit()
        {
            Eventer.OnShowDialogueEdit?.Invoke();
            panelSceneSelection.SetActive(false);
        }



        public void DelayGetCells(int x)
        {
            // Inactive cells are included, and the list follows hierarchy order under cellsParent.
            List<CellItem> myCells = cellsParent.GetComponentsInChildren<CellItem>(true).ToList();

            Debug.Log("ALL CELLS ARE " + myCells.Count);

            for(int i =0; i < myCells.Count; i++)
            {
                // Cell i is named by its index and shows scene texture i, so cell order must match
                // the holder's texture order.
                myCells[i].transform.name = i.ToString();
                myCells[i].img.sprite = ToolScenarioCreationHolder.Instance.GetSceneTexture(i);
            }
            
            scroller.SetPage(0);
        }

        void OnScenarioLoaded()
        {
            // There is no clamp here: a holder index of 0 yields -1, which SelectScene ignores,
            // keeping the earlier scene and label.
            sceneIndex = ToolScenarioCreationHolder.Instance.GetSceneIndex() - 1;
            SelectScene(sceneIndex);
        }

        /// <summary>
        /// Index 0 to 4 maps to scene_id "1" to "5". Any other index keeps the previous selection,
        /// and if nothing was ever selected the name is left empty.
        /// </summary>
        public void SelectScene(int index)
        {
            if (index == 0)
            {
                SetClass();
            }
            else if (index == 1)
            {
                SetCorridor();
            }
            else if (index == 2)
            {
                SetGym();
            }
            else if (index == 3)
            {
                SetKitchen();
            }
            else if (index == 4)
            {
                SetToilets();
            }

            textSceneName.text = sceneSelected?.scene_name;
        }

        private void GoToSelectCharacters()
        {
            // Listeners of OnShowSelectCharactersPanel run before SetScene, so during that event
            // the holder still has its previous scene.
            Eventer.OnShowSelectCharactersPanel?.Invoke();
            ToolScenarioCreationHolder.Instance.SetScene(sceneSelected);

            panelSceneSelection.SetActive(false);
        }



        private void SetClass()
        {
            sceneSelected = new jScene
            {
                scene_id = "1",
                scene_name = GetTermText(Terms.ClassArea),
            };
        }

        private void SetCorridor()
        {
            sceneSelected = new jScene
            {
                scene_id = "2",
                scene_name = GetTermText(Terms.CorridorArea),
            };
        }
        private void SetGym()
        {
            sceneSelected = new jScene
            {
                scene_id = "3",
                scene_name = GetTermText(Terms.GymArea),
            };
        }
        private void SetKitchen()
        {
            sceneSelected = new jScene
            {
                scene_id = "4",
                scene_name = GetTermText(Terms.KitchenArea),
            };
        }
        private void SetToilets()
        {
            sceneSelected = new jScene
            {
                scene_id = "5",
                scene_name = GetTermText(Terms.ToiletsArea),
            };
        }

        /// <summary>
        /// The Terms member name is the lookup key; for example, Terms.GymArea looks up "GymArea".
        /// </summary>
        private string GetTermText(Terms val)
        {
            return LocalizationManager.Instance.GetTermText(val.ToString());
        }
    }
}
