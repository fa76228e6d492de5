/*
 * Acts as one row in the saved-scenario list. Init reads the scenario JSON stored in PlayerPrefs
 * under the given ID, shows its scene picture and description, and wires the select and delete
 * buttons. Both buttons first ask for confirmation in ToolWarningPanel. Confirming select raises
 * ToolEvents.OnScenarioLoadEdit with the Scenario parsed in Init. Confirming delete asks
 * SaveLoadManager to drop the ID and destroys the row.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToolScenarioItem : MonoBehaviour
{
    public Button btnSelect, btnDelete;

    public TextMeshProUGUI textDesc;

    public string scenarioID;

    public RawImage sceneImage;
    /// <summary>
    /// Indexed from zero, so scene id 1 uses sceneTextures[0].
    /// </summary>
    public List<Texture2D> sceneTextures;

    private Scenario scenario;
    /// <summary>
    /// isValid is true only when the stored JSON parses with a scenarioID; a missing key destroys
    /// this item.
    /// </summary>
    public void Init(string scenario_id, out bool isValid)
    {
        scenarioID = scenario_id;
        isValid = false;
        if (PlayerPrefs.HasKey(scenario_id))
        {
            string theData = PlayerPrefs.GetString(scenario_id);

            scenario = JsonUtility.FromJson<Scenario>(theData);

            if (scenario != null && !string.IsNullOrWhiteSpace(scenario.scenarioID))
            {
                // For example, GetSceneID 2 gives sceneTextures[1]. An id of 0 or less leaves the
                // image unchanged.
                int id = scenario.scene.GetSceneID() - 1;
                if (id >= 0)
                {
                    sceneImage.texture = sceneTextures[id];
                }
                // Shows the ID on the first line and the scene description in the current language
                // below it.
                textDesc.text = scenarioID + "\n" + scenario.scene.GetDescription(LocalizationManager.Instance.LanguageNow);

                btnSelect.onClick.AddListener(LoadScenario);
                btnDelete.onClick.AddListener(DeleteScenario);

                isValid = true;
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void LoadScenario()
    {
        // string.Format inserts scenarioID into the localized text.
        string message = string.Format(GetWarningText("EditScenario"), this.scenarioID);

        ToolWarningPanel.Instance.ShowError(message, null, JustCancel, JustLoad);
    }

    void JustLoad()
    {
        if (Application.isEditor) Debug.LogWarning("EDIT SCENARIO " + scenarioID);
        if (Application.isEditor) Debug.LogWarning("ToolEvents.OnScenarioLoadEdit");
        // Sends the Scenario parsed in Init, not a new read from PlayerPrefs.
        ToolEvents.OnScenarioLoadEdit?.Invoke(scenario);
    }

    void DeleteScenario()
    {
        string message = string.Format(GetWarningText("DeleteScenario"), this.scenarioID);
        ToolWarningPanel.Instance.ShowError(message, JustDelete, JustCancel);
    }

    void JustDelete()
    {
        // The row is destroyed right after SaveLoadManager is asked to remove the ID.
        SaveLoadManager.Instance.DeleteScenarioID(this.scenarioID);
        Destroy(this.gameObject);
    }

    void JustCancel()
    {
    }

    private string GetWarningText(string val)
    {
        return LocalizationManager.Instance.GetWarningText(val);
    }
}
