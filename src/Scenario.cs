using System.Collections.Generic;

/// <summary>
/// One authored scenario: the school area, the dialogue (title, kids, nodes) and its phrases.
/// Stored and read with JsonUtility, so only the public fields are kept.
/// </summary>
[System.Serializable]
public class Scenario
{
    public string scenarioID = string.Empty;
    // Left null on a new scenario; SetScene / SetDialogue (or a loaded file) fill them.
    public jScene scene;
    public jDialogue dialogue;
    public List<jAtaka> atakes = new List<jAtaka>();
}

/// <summary>
/// The school area of a scenario: scene_id "1".."5" is class, corridor, gym, kitchen, toilets.
/// </summary>
[System.Serializable]
public class jScene
{
    public string scene_id = string.Empty;
    public string scene_name = string.Empty;

    /// <summary>
    /// The number of scene_id, or 0 when it is empty or not a number.
    /// </summary>
    public int GetSceneID()
    {
        return int.TryParse(scene_id, out int id) ? id : 0;
    }

    /// <summary>
    /// The area name of this scene in the given language code ("gr", "en", ...), read from the
    /// terms; the stored scene_name when the terms have no text for it.
    /// </summary>
    public string GetDescription(string lang)
    {
        string key = GetAreaTermKey();
        LocalizationManager localization = LocalizationManager.Instance;

        if (key != null && localization != null)
        {
            // The terms database holds every language, so the asked one is picked here; the
            // manager's lookup only gives the current language.
            if (localization.termsDatabase != null && !lang.IsNull()
                && localization.termsDatabase.GetText(key, out cLocalizedText[] texts) && texts != null)
            {
                foreach (cLocalizedText text in texts)
                {
                    if (text != null && text.key != null && text.key.Trim().ToLower() == lang.Trim().ToLower()
                        && !text.text.IsNull())
                    {
                        return text.text;
                    }
                }
            }

            string current = localization.GetTermText(key);
            if (!current.IsNull()) return current;
        }

        return scene_name ?? string.Empty;
    }

    string GetAreaTermKey()
    {
        switch (GetSceneID())
        {
            case 1: return nameof(Terms.ClassArea);
            case 2: return nameof(Terms.CorridorArea);
            case 3: return nameof(Terms.GymArea);
            case 4: return nameof(Terms.KitchenArea);
            case 5: return nameof(Terms.ToiletsArea);
            default: return null;
        }
    }
}
