/*
 * Builds the template dialogue items for the current UI language and turns loaded scenario JSON
 * into the scenario being edited. In Start and on every Eventer.OnLanguageChanged, it destroys the
 * earlier template items. It then picks the TextAsset list that matches
 * LocalizationManager.Instance.SelectedLanguage and spawns one prefab per asset, passing that
 * asset's text to its TemplateDialogueItem. LoadScenarioJson listens to
 * Eventer.OnScenarioFileLoaded. It parses the JSON into a Scenario, hands it to
 * ToolScenarioCreationHolder and raises Eventer.OnScenarioLoaded. If an exception is thrown, it
 * shows a localized JSON warning instead.
 */
using System.Collections.Generic;
using Tool;
using UnityEngine;

public class ToolPrepareLoadScenario : MonoBehaviour
{
    [Space]
    public List<TextAsset> templates = new List<TextAsset>();
    public List<TextAsset> templatesEnglish = new List<TextAsset>();
    public List<TextAsset> templatesTURKISH = new List<TextAsset>();
    public List<TextAsset> templatesFRENCH = new List<TextAsset>();
    public List<TextAsset> templatesPORTUGUESE = new List<TextAsset>();
    public List<TextAsset> templatesSPANISH = new List<TextAsset>();
    public List<TextAsset> templatesGERMAN = new List<TextAsset>();

    /// <summary>
    /// Tracks the spawned items so the next language change can destroy them before building new
    /// ones.
    /// </summary>
    List<Transform> loadedTemplates = new List<Transform>();
    public Transform containerTemplates;
    public Transform prefabTemplateItem;

    public static ToolPrepareLoadScenario Instance { get; private set; }

    void Awake()
    {
        if (Instance != null && Instance != this) Destroy(this);
        else Instance = this;
    }

    void Start()
    {
        // Start runs after the Awake calls of the scene's objects, so the first build can read
        // LocalizationManager.Instance.
        OnLanguageChanged();
    }

    private void OnEnable()
    {
        // Subscribed on enable and removed in OnDisable, so re-enabling the object subscribes
        // again.
        Eventer.OnScenarioFileLoaded += LoadScenarioJson;
        Eventer.OnLanguageChanged += OnLanguageChanged;
    }

    private void OnDisable()
    {
        Eventer.OnScenarioFileLoaded -= LoadScenarioJson;
        Eventer.OnLanguageChanged -= OnLanguageChanged;
    }

    void OnLanguageChanged()
    {
        DestroyTemplates();
        List<TextAsset> theTemplatesToLoad = new List<TextAsset>();

        switch (LocalizationManager.Instance.SelectedLanguage)
        {
            // GREEK and any unlisted language share the default list.
            case EnumsHolder.Language.GREEK:
            default:
                theTemplatesToLoad.AddRange(templates);
                break;
            case EnumsHolder.Language.ENGLISH:
                theTemplatesToLoad.AddRange(templatesEnglish);
                break;
            case EnumsHolder.Language.TURKISH:
                theTemplatesToLoad.AddRange(templatesTURKISH);
                break;
            case EnumsHolder.Language.FRENCH:
                theTemplatesToLoad.AddRange(templatesFRENCH);
                break;
            case EnumsHolder.Language.PORTUGUESE:
                theTemplatesToLoad.AddRange(templatesPORTUGUESE);
                break;
            case EnumsHolder.Language.SPANISH:
                theTemplatesToLoad.AddRange(templatesSPANISH);
                break;
            case EnumsHolder.Language.GERMAN:
                theTemplatesToLoad.AddRange(templatesGERMAN);
                break;
        }
        if (theTemplatesToLoad.Count < 0) return;
        foreach (TextAsset ta in theTemplatesToLoad)
        {
            Transform generatedItem = Instantiate(prefabTemplateItem, containerTemplates);
            generatedItem.GetComponent<Tool.TemplateDialogueItem>().Setup(ta.text, true);
            loadedTemplates.Add(generatedItem);
        }
    }

    void DestroyTemplates()
    {
        if (loadedTemplates.Count > 0)
            loadedTemplates.ForEach(b => Destroy(b.gameObject));
        loadedTemplates.Clear();
    }

    void LoadScenarioJson(string scenarioJson)
    {
        try
        {
            Scenario scenario = JsonUtility.FromJson<Scenario>(scenarioJson);
            // JSON that parses but has a blank scenarioID is dropped with no warning.
            if (scenario != null && !string.IsNullOrWhiteSpace(scenario.scenarioID))
            {
                ToolScenarioCreationHolder.Instance.LoadScenario(scenario);
                // Raised after the holder has the new scenario, so listeners read the loaded data.
                Eventer.OnScenarioLoaded?.Invoke();
            }
        }
        catch (System.Exception)
        {
            ToolWarningPanel.Instance.ShowError(
                     GetWarningText(Warnings.JsonError), null, JustCancel);
        }
    }

    void JustCancel()
    {
    }

    string GetWarningText(Warnings val)
    {
        return LocalizationManager.Instance.GetWarningText(val.ToString());
    }
}
