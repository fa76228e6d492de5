/*
 * Builds the facial-expression dropdown from the names of EnumsHolder.FacialExpression and mirrors
 * the chosen expression's localized text into every selected label. Selection comes from a clicked
 * DropValue through OnDropFaceSelected or by index through OnDropFaceSelect, and both paths close
 * the panel. Opening a new phrase panel falls back to the first expression.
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
    public class DropdownFace : MonoBehaviour
    {
        public Button btnFaceDropdownShow;
        public Button btnFaceDropdownHide;

        public GameObject DropPanel_Face;

        public List<TextMeshProUGUI> dropFaceSelectedLabels =new List<TextMeshProUGUI>();


        public Transform faceValuesContainer;
        public Transform prefabDropValue;

        /// <summary>
        /// Created once in Start; positions follow the enum's declaration order and match each
        /// item's myIndex.
        /// </summary>
        List<DropValue> dropValues = new List<DropValue>();

        // Start is called before the first frame update
        void Start()
        {
            btnFaceDropdownShow.onClick.AddListener(OpenDrop);
            btnFaceDropdownHide.onClick.AddListener(CloseDrop);

            CreateValues();

            CloseDrop();
        }

        private void OnEnable()
        {
            Eventer.OnDropFaceSelected += OnDropFaceSelected;
            Eventer.OnNewPhrasePanelShow += ResetSelection;
            Eventer.OnDropFaceSelect += OnDropFaceSelect;
        }

        private void OnDisable()
        {
            Eventer.OnDropFaceSelected -= OnDropFaceSelected;
            Eventer.OnNewPhrasePanelShow -= ResetSelection;
            Eventer.OnDropFaceSelect -= OnDropFaceSelect;
        }

        void ResetSelection()
        {
            // Element 0 exists only after Start has created the values; it is the first
            // FacialExpression name.
            OnDropFaceSelected(dropValues[0].myKeyValue, dropValues[0].myIndex);
        }

        void OnDropFaceSelect(int indx)
        {
            // Index 1, for instance, picks the item built from the second enum name.
            DropValue valueSelected = dropValues.Find(x => x.myIndex == indx);
            OnDropFaceSelected(valueSelected.myKeyValue, valueSelected.myIndex);

        }

        void OnDropFaceSelected(string animKey, int indx)
        {
            foreach (TextMeshProUGUI label in dropFaceSelectedLabels)
            {
                // The key is an enum name, translated through GetAnimationText before display.
                label.text = GetAnimationText(animKey);
            }

            CloseDrop();
        }

        private void CreateValues()
        {
            string[] names = Enum.GetNames(typeof(EnumsHolder.FacialExpression));

            for (int i = 0; i < names.Length; i++)
            {
                DropValue t = Instantiate(prefabDropValue, faceValuesContainer).GetComponent<DropValue>();

                int j = i;
                t.Setup(names[j], EnumsHolder.DropMode.FACE,j);
                if (!dropValues.Contains(t)) dropValues.Add(t);
            }
        }


        void OpenDrop()
        {
            DropPanel_Face.SetActive(true);
        }
        void CloseDrop()
        {
            DropPanel_Face.SetActive(false);
        }

        private string GetAnimationText(string val)
        {
            return LocalizationManager.Instance.GetAnimationText(val);
        }
    }
}
