using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tool
{
    /// <summary>
    /// One kid in the characters panel: its picture, the name typed for this scenario and a mark
    /// when picked. A click picks or drops the kid and tells DialogueCharactersSelection through
    /// Eventer.
    /// </summary>
    public class SelectKidButton : MonoBehaviour
    {
        public Button btnSelect;
        public Image icon;
        public TMP_InputField inputName;
        public GameObject selectedMark;

        [Space]
        public CharacterData data;

        [SerializeField] bool isSelected;

        /// <summary>
        /// Setup may run before Start, so this flag keeps listeners from being added twice.
        /// </summary>
        bool isInit = false;

        void Start()
        {
            Init();
        }

        void Init()
        {
            if (isInit) return;
            isInit = true;

            btnSelect.onClick.AddListener(ToggleSelection);
            if (inputName)
            {
                inputName.onEndEdit.AddListener(OnNameEndEdit);
            }
        }

        public void Setup(CharacterData _data)
        {
            Init();

            data = _data;
            if (icon)
            {
                icon.sprite = data.icon;
            }

            RefreshName();
            ShowSelected(false);
        }

        /// <summary>
        /// Shows the kid as picked with its stored name; raises nothing.
        /// </summary>
        public void RefreshDataAsSelected()
        {
            RefreshName();
            ShowSelected(true);
        }

        /// <summary>
        /// Shows the kid as not picked; raises nothing.
        /// </summary>
        public void Deselect()
        {
            ShowSelected(false);
        }

        public void DestroyItem()
        {
            Destroy(gameObject);
        }

        void ToggleSelection()
        {
            if (isSelected)
            {
                ShowSelected(false);
                Eventer.OnCharacterDeselected?.Invoke(this);
            }
            else
            {
                // A listener may refuse the pick (more than four kids) and call Deselect.
                ShowSelected(true);
                Eventer.OnCharacterSelected?.Invoke(this);
            }
        }

        /// <summary>
        /// The typed name is the kid's name in this scenario; the selection panel checks it.
        /// </summary>
        void OnNameEndEdit(string typed)
        {
            if (data == null) return;

            data.character_name = typed == null ? string.Empty : typed.Trim();
            inputName.text = data.character_name;
        }

        void RefreshName()
        {
            if (inputName && data != null)
            {
                inputName.text = data.character_name ?? string.Empty;
            }
        }

        void ShowSelected(bool selected)
        {
            isSelected = selected;
            if (selectedMark)
            {
                selectedMark.SetActive(selected);
            }
        }
    }
}
