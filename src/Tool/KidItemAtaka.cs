using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tool
{
    /// <summary>
    /// One page of the phrase panel's kids scroller: the picture and name of a kid who may say the
    /// phrase. pageIndex is its page in the scroller.
    /// </summary>
    public class KidItemAtaka : MonoBehaviour
    {
        public Image icon;
        public TextMeshProUGUI textName;

        [Space]
        public CharacterData data;
        public int pageIndex;

        public void Setup(CharacterData _data, int index)
        {
            data = _data;
            pageIndex = index;

            if (icon)
            {
                icon.sprite = data.icon;
            }

            RefreshName();
        }

        public void DestoyItem()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// The phrase panel renames the kid in its data and then raises OnKidNameChanged.
        /// </summary>
        private void OnEnable()
        {
            Eventer.OnKidNameChanged += OnKidNameChanged;
            RefreshName();
        }

        private void OnDisable()
        {
            Eventer.OnKidNameChanged -= OnKidNameChanged;
        }

        private void OnKidNameChanged(string oldName, string newName)
        {
            RefreshName();
        }

        private void RefreshName()
        {
            if (textName && data != null)
            {
                textName.text = data.character_name ?? string.Empty;
            }
        }
    }
}
