/*
 * Shows the holder's dialogue title and description in two input fields and writes them back when
 * the user moves on to scene selection. The fields are filled when a scenario loads and one second
 * after a dialogue-edit show event, and they are cleared on data reset. Moving on requires both
 * fields to pass the IsNull check, with the description checked first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tool
{
    public class DialogueInputData : MonoBehaviour
    {
        [Header("[---- Dialogue Edit Panel ----]")]
        public TMP_InputField inputDialogueTitle;
        public TMP_InputField inputDialogueDescription;
        [Space]
        public Button btnGoToSelectScene;

        private void Start()
        {
            btnGoToSelectScene.onClick.AddListener(GoToSelectScene);

            Eventer.OnScenarioLoaded += OnScenarioLoaded;
            Eventer.OnShowDialogueEdit += DelayLoadTexts;

            Eventer.OnDataReset += OnDataReset;
        }

        private void OnDestroy()
        {
            Eventer.OnScenarioLoaded -= OnScenarioLoaded;
            Eventer.OnShowDialogueEdit -= DelayLoadTexts;

            Eventer.OnDataReset -= OnDataReset;
        }

        /// <summary>
        /// Cancelling before scheduling makes repeated show events within a second collapse into
        /// one reload, run one second after the last event.
        /// </summary>
        private void DelayLoadTexts()
        {
            CancelInvoke(nameof(OnScenarioLoaded));
            Invoke(nameof(OnScenarioLoaded), 1f);
        }

        private void OnScenarioLoaded()
        {
            inputDialogueTitle.text = ToolScenarioCreationHolder.Instance.GetDialogue().dialogue_title;
            inputDialogueDescription.text = ToolScenarioCreationHolder.Instance.GetDialogue().dialogue_description;
        }

        private void OnDataReset()
        {
            inputDialogueTitle.text = string.Empty;
            inputDialogueDescription.text = string.Empty;
        }

        private void GoToSelectScene()
        {
            // The description is checked before the title, so when both are empty only the
            // description warning appears.
            if(inputDialogueDescription.text.IsNull())
            {
                ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.EmptyDialogueDescText));
            }
            else
                if (inputDialogueTitle.text.IsNull())
            {
                ToolWarningPanel.Instance.ShowError(GetWarningText(Warnings.EmptyDialogueTitleText));
            }
            else
            {
                // The holder is updated only after both fields pass, and only then is the scene
                // panel requested.
                ToolScenarioCreationHolder.Instance.SetDialogueTitle(inputDialogueTitle.text);
                ToolScenarioCreationHolder.Instance.SetDialogueDescription(inputDialogueDescription.text);

                Eventer.OnShowSelectScenePanel?.Invoke();
            }
        }

        void JustCancelWarning()
        {
            //do nothing, cancel
        }

        string GetWarningText(Warnings val)
        {
            return LocalizationManager.Instance.GetWarningText(val.ToString());
        }
    }
}
