/*
 * Builds the look-direction dropdown: two localized choices, none and camera, followed by every
 * character name from ToolScenarioCreationHolder. The list is destroyed and rebuilt when a new
 * phrase panel opens, when the selected characters are refreshed, when a scenario is loaded and
 * when a character is renamed, so it follows the current cast. Picking a value writes its key into
 * all selected labels and closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Tool
{
    public class DropdownLook : MonoBehaviour
    {
        public Button btnLookDropdownShow;
        public Button btnLookDropdownHide;

        public GameObject DropPanel_Look;
        public List<TextMeshProUGUI> dropLookSelectedLabels =new List<TextMeshProUGUI>();


        public Transform lookValuesContainer;
        public Transform prefabDropValue;

        List<DropValue> dropValues = new List<DropValue>();

        // Start is called before the first frame update
        void Start()
        {
            btnLookDropdownShow.onClick.AddListener(OpenDrop);
            btnLookDropdownHide.onClick.AddListener(CloseDrop);

            // Unlike the body and face dropdowns, Start builds no values; the list first appears
            // when one of the events subscribed in OnEnable fires.
            CloseDrop();
        }

        private void OnEnable()
        {
            Eventer.OnDropLookSelected += OnDropLookSelected;
            // This handler is added before ResetSelection on the same event, so the list is
            // rebuilt before its first entry is selected.
            Eventer.OnNewPhrasePanelShow += ShowPanelAsNew;
            Eventer.OnKidNameChanged += OnKidNameChanged;
            Eventer.OnNewPhrasePanelShow += ResetSelection;
            Eventer.OnDropLookSelect += OnDropLookSelect;

            Eventer.OnSelectedCharactersRefreshValues += CreateValues;
            Eventer.OnScenarioLoaded += CreateValues;
        }

        private void OnDisable()
        {
            Eventer.OnDropLookSelected -= OnDropLookSelected;
            Eventer.OnNewPhrasePanelShow -= ShowPanelAsNew;
            Eventer.OnKidNameChanged -= OnKidNameChanged;
            Eventer.OnNewPhrasePanelShow -= ResetSelection;
            Eventer.OnDropLookSelect -= OnDropLookSelect;

            Eventer.OnSelectedCharactersRefreshValues -= CreateValues;
            Eventer.OnScenarioLoaded -= CreateValues;
        }

        void ShowPanelAsNew()
        {
            CreateValues();
        }

        void ResetSelection()
        {
            OnDropLookSelected(dropValues[0].myKeyValue, dropValues[0].myIndex);
        }

        void OnDropLookSelect(int indx)
        {
            DropValue valueSelected = dropValues.Find(x => x.myIndex == indx);
            OnDropLookSelected(valueSelected.myKeyValue, valueSelected.myIndex);

        }

        void OnDropLookSelected(string key, int indx)
        {
            foreach (TextMeshProUGUI label in dropLookSelectedLabels)
            {
                // Keys are shown as given, because they are already localized terms or character
                // names.
                label.text = key;
            }

            CloseDrop();
        }

        void OnKidNameChanged(string oldName, string newName)
        {
            foreach(TextMeshProUGUI label in dropLookSelectedLabels)
            {
                // Only labels showing exactly the old name change, so a label showing another
                // character or a direction keeps its text.
                if (label.text.Equals(oldName))
                {
                    label.text = newName;
                }
            }

            CreateValues();
        }

        private void CreateValues()
        {
            // Old items are destroyed before the list is cleared, and the null check skips items
            // already destroyed elsewhere.
            if (dropValues.Count > 0)
            {
                foreach (DropValue d in dropValues)
                {
                    if (d != null)
                    {
                        d.DestoyItem();
                    }
                }

                dropValues.Clear();
            }

            List<String> names = new List<string>()
            {
                GetTermText(Terms.LookDirectionNone),
                GetTermText(Terms.LookDirectionCamera)
            };
         
            // Character names follow the two fixed entries, so with two characters index 2 is the
            // first name and index 3 the second.
            names.AddRange(ToolScenarioCreationHolder.Instance.GetCharactersNames());

            for (int i = 0; i < names.Count; i++)
            {
                DropValue t = Instantiate(prefabDropValue, lookValuesContainer).GetComponent<DropValue>();

                int j = i;
                t.Setup(names[j], EnumsHolder.DropMode.LOOK,j);
                dropValues.Add(t);
            }
        }


        void OpenDrop()
        {
            DropPanel_Look.SetActive(true);
        }
        void CloseDrop()
        {
            DropPanel_Look.SetActive(false);
        }

        private string GetTermText(Terms val)
        {
            return LocalizationManager.Instance.GetTermText(val.ToString());
        }


    }
}
