/*
 * Represents one option in a dropdown. Setup stores the key, mode and index, and a click raises
 * the selection event that matches the mode, passing that key and index. LOOK options show the key
 * as plain text, while BODY and FACE options hand the key to a LocaleItem.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Object = UnityEngine.Object;

namespace Tool
{
    public class DropValue : MonoBehaviour
    {
        public Button btnSelect;
        public TextMeshProUGUI label;
        public LocaleItem localeItem;

        public string myKeyValue;
        public EnumsHolder.DropMode dropMode;
        public int myIndex;

        public void Setup(string key, EnumsHolder.DropMode mode, int indx)
        {
            myIndex = indx;
            dropMode = mode;
            myKeyValue = key;
            // LOOK keys from DropdownLook are already localized terms or character names and are
            // shown unchanged.
            if (mode == EnumsHolder.DropMode.LOOK)
            {
               label.text = key;
                localeItem.enabled = false;
                
            }
            else
            {
                localeItem.key = key;
                localeItem.IsAnimation = true;
                localeItem.Setup();
            }
            
        }

        private void OnSelect()
        {
            switch (dropMode)
            {
                case EnumsHolder.DropMode.BODY:
                    Eventer.OnDropBodySelected?.Invoke(myKeyValue,myIndex);
                    break;
                case EnumsHolder.DropMode.FACE:
                    Eventer.OnDropFaceSelected?.Invoke(myKeyValue, myIndex);
                    break;
                case EnumsHolder.DropMode.LOOK:
                    Eventer.OnDropLookSelected?.Invoke(myKeyValue, myIndex);
                    break;
            }
        }

        public void DestoyItem()
        {
            Destroy(gameObject);
        }

        private void OnEnable()
        {
            btnSelect.onClick.AddListener(OnSelect);
        }
        private void OnDisable()
        {
            // RemoveAllListeners pairs with the AddListener in OnEnable, so each enable leaves one
            // OnSelect handler.
            btnSelect.onClick.RemoveAllListeners();
        }
    }
}
