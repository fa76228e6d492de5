/*
 * Drives a language picker: one button opens a container of seven language buttons, and each
 * language handler passes its language to LocalizationManager, refreshes which buttons are shown,
 * writes the language's own name into the label, closes the container and swaps the bookmark
 * sprite. Start wires the handlers, gathers the seven button objects into a list and then replays
 * the saved language through the same handler. When nothing is saved, or the saved value has no
 * case here, Greek is applied. Only Greek has its own bookmark sprite, and every other language
 * uses the English one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Tool;

namespace Tool
{
    public class PanelLanguage : MonoBehaviour
    {
        /// <summary>
        /// Holds the GameObjects of the seven language buttons, not btnSelectLang. It is filled in
        /// Start, and ShowAllButtons and HideAllButtons walk it, so it must be filled before any
        /// Set handler runs.
        /// </summary>
        private List<GameObject> allButtons = new List<GameObject>();

        /// <summary>
        /// Opens and closes the container. It is the one button that is not added to allButtons.
        /// </summary>
        public Button btnSelectLang;
        public Button btnGreek;
        public Button btnEnglish;
        public Button btnTurkish;
        public Button btnFrench; //french
        public Button btnPortuguese; //portuguese
        public Button btnSpanish; //spanish
        public Button btnGerman; //german

        /// <summary>
        /// Parent of the language buttons. btnSelectLang toggles it, and every language selection
        /// deactivates it.
        /// </summary>
        public GameObject container;
        public TextMeshProUGUI textSelectedLanguage;

        [Space]
        public Image imageBookmark;
        /// <summary>
        /// Greek is the only language with a dedicated sprite; the six other handlers all assign
        /// iconBookmarkEnglish.
        /// </summary>
        public Sprite iconBookmarkGreek;
        public Sprite iconBookmarkEnglish;

        // Start is called before the first frame update
        void Start()
        {
            btnSelectLang.onClick.AddListener(ToggleContainer);
            btnGreek.onClick.AddListener(SetGreek);
            btnEnglish.onClick.AddListener(SetEnglish);
            btnTurkish.onClick.AddListener(SetTurkish);
            btnFrench.onClick.AddListener(SetFrench);
            btnPortuguese.onClick.AddListener(SetPortuguese);
            btnSpanish.onClick.AddListener(SetSpanish);
            btnGerman.onClick.AddListener(SetGerman);

            //add on the list
            allButtons.Add(btnGreek.gameObject);
            allButtons.Add(btnEnglish.gameObject);
            allButtons.Add(btnTurkish.gameObject);
            allButtons.Add(btnFrench.gameObject);
            allButtons.Add(btnPortuguese.gameObject);
            allButtons.Add(btnSpanish.gameObject);
            allButtons.Add(btnGerman.gameObject);

            //if the user has saved previously a language
            if (LocalizationManager.Instance.GetSavedLanguage(out EnumsHolder.Language getLanguage))
            {
                switch (getLanguage)
                {
                    case EnumsHolder.Language.GREEK:
                        SetGreek();
                        break;
                    case EnumsHolder.Language.ENGLISH:
                        SetEnglish();
                        break;
                    case EnumsHolder.Language.TURKISH:
                        SetTurkish();
                        break;
                    case EnumsHolder.Language.FRENCH:
                        SetFrench();
                        break;
                    case EnumsHolder.Language.PORTUGUESE:
                        SetPortuguese();
                        break;
                    case EnumsHolder.Language.SPANISH:
                        SetSpanish();
                        break;
                    case EnumsHolder.Language.GERMAN:
                        SetGerman();
                        break;
                    default:
                        SetGreek();
                        break;
                }
            }
            else
            {
                //if not, default the greek language
                SetGreek();
            }
        }

        private void ToggleContainer()
        {
            // Flips the current active state, so a second press closes what the first one opened.
            container.SetActive(!container.activeSelf);
        }

        private void SetGreek()
        {
            LocalizationManager.Instance.SetManualLanguage(EnumsHolder.Language.GREEK);

            // ShowAllButtons first reactivates all seven buttons, including the one the previous
            // selection acted on, before Hide is called on the newly chosen button.
            ShowAllButtons();
            btnGreek.Hide();
            // The label shows each language's name as written in that language.
            textSelectedLanguage.text = "Ελληνικά";
            // Closing the container on every selection also means the first call from Start leaves
            // it closed.
            container.SetActive(false);
            imageBookmark.sprite = iconBookmarkGreek;
        }
        private void SetEnglish()
        {
            LocalizationManager.Instance.SetManualLanguage(EnumsHolder.Language.ENGLISH);

            ShowAllButtons();
            btnEnglish.Hide();
            textSelectedLanguage.text = "English";
            container.SetActive(false);
            imageBookmark.sprite = iconBookmarkEnglish;
        }
        private void SetTurkish()
        {
            LocalizationManager.Instance.SetManualLanguage(EnumsHolder.Language.TURKISH);
            ShowAllButtons();
            btnTurkish.Hide();
            textSelectedLanguage.text = "Türkçe";
            container.SetActive(false);
            // Turkish, French, Portuguese, Spanish and German all reuse the English bookmark
            // sprite.
            imageBookmark.sprite = iconBookmarkEnglish;
        }
        private void SetFrench()
        {
            LocalizationManager.Instance.SetManualLanguage(EnumsHolder.Language.FRENCH);
            ShowAllButtons();
            btnFrench.Hide();
            textSelectedLanguage.text = "Français";
            container.SetActive(false);
            imageBookmark.sprite = iconBookmarkEnglish;
        }

        private void SetPortuguese()
        {
            LocalizationManager.Instance.SetManualLanguage(EnumsHolder.Language.PORTUGUESE);
            ShowAllButtons();
            btnPortuguese.Hide();
            textSelectedLanguage.text = "Português";
            container.SetActive(false);
            imageBookmark.sprite = iconBookmarkEnglish;
        }

        private void SetSpanish()
        {
            LocalizationManager.Instance.SetManualLanguage(EnumsHolder.Language.SPANISH);
            ShowAllButtons();
            btnSpanish.Hide();
            textSelectedLanguage.text = "Español";
            container.SetActive(false);
            imageBookmark.sprite = iconBookmarkEnglish;
        }

        private void SetGerman()
        {
            LocalizationManager.Instance.SetManualLanguage(EnumsHolder.Language.GERMAN);
            ShowAllButtons();
            btnGerman.Hide();
            textSelectedLanguage.text = "Deutsch";
            container.SetActive(false);
            imageBookmark.sprite = iconBookmarkEnglish;
        }

        /// <summary>
        /// Deactivates every button in allButtons; it is the counterpart of ShowAllButtons.
        /// </summary>
        private void HideAllButtons()
        {
            foreach(GameObject go in allButtons)
            {
                go.SetActive(false);
            }
        }
        private void ShowAllButtons()
        {
            foreach(GameObject go in allButtons)
            {
                go.SetActive(true);
            }
        }
    }
}
