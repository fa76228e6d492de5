/*
 * Builds the body-animation dropdown from the names of EnumsHolder.AnimationBody and keeps a set
 * of labels showing the chosen animation's localized text. A choice arrives either by key through
 * OnDropBodySelected, raised by a clicked DropValue, or by index through OnDropBodySelect. In both
 * cases every label is updated and the panel closes. A new phrase panel resets the choice to the
 * first value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using Object = UnityEngine.Object;

namespace Tool
{
    public class DropdownBody : MonoBehaviour
    {
        public Button btnBodyDropdownShow;
        public Button btnBodyDropdownHide;

        public GameObject DropPanel_Body;

        public List<TextMeshProUGUI> dropBodySelectedLabels =new List<TextMeshProUGUI>();

        public Transform bodyValuesContainer;
        public Transform prefabDropValue;
        /// <summary>
        /// Filled once in Start, in enum declaration order, so each item's myIndex equals its
        /// position in this list.
        /// </summary>
        List<DropValue> dropValues = new List<DropValue>();

        // Start is called before the first frame update
        void Start()
        {
            btnBodyDropdownShow.onClick.AddListener(OpenDrop);
            btnBodyDropdownHide.onClick.AddListener(CloseDrop);

            CreateValues();

            CloseDrop();
        }

        /// <summary>
        /// Handlers are added on enable and removed on disable, so re-enabling the object
        /// subscribes them again.
        /// </summary>
        private void OnEnable()
        {
            Eventer.OnDropBodySelected += OnDropBodySelected;
            Eventer.OnNewPhrasePanelShow += ResetSelection;
            Eventer.OnDropBodySelect += OnDropBodySelect;
        }

        private void OnDisable()
        {
            Eventer.OnDropBodySelected -= OnDropBodySelected;
            Eventer.OnNewPhrasePanelShow -= ResetSelection;
            Eventer.OnDropBodySelect -= OnDropBodySelect;
        }

        void ResetSelection()
        {
            // Relies on CreateValues having run, since it reads element 0; the first enum name
            // becomes the shown choice.
            OnDropBodySelected(dropValues[0].myKeyValue, dropValues[0].myIndex);
        }

        void OnDropBodySelect(int indx)
        {
            // Looks up by myIndex; for example, index 2 selects the item for the third enum name.
            DropValue valueSelected = dropValues.Find(x=>x.myIndex == indx);
            OnDropBodySelected(valueSelected.myKeyValue, valueSelected.myIndex);
        }

        void OnDropBodySelected(string animKey, int indx)
        {
            foreach (TextMeshProUGUI label in dropBodySelectedLabels)
            {
                // Labels show the localized animation text for the key, not the raw enum name.
                label.text = GetAnimationText(animKey);
            }

            CloseDrop();
        }

        private void CreateValues()
        {
            string[] names = Enum.GetNames(typeof(EnumsHolder.AnimationBody));

            for (int i = 0; i < names.Length; i++)
            {
                DropValue t = Instantiate(prefabDropValue, bodyValuesContainer).GetComponent<DropValue>();

                int j = i;
                t.Setup(names[j], EnumsHolder.DropMode.BODY,j);
                if (!dropValues.Contains(t)) dropValues.Add(t);
            }

        }


        void OpenDrop()
        {
            DropPanel_Body.SetActive(true);
        }
        void CloseDrop()
        {
            DropPanel_Body.SetActive(false);
        }

        private string GetAnimationText(string val)
        {
            return LocalizationManager.Instance.GetAnimationText(val);
        }


    }
}
