/*
 * Static delegate fields act as a shared message bus between tool components: a sender calls a
 * field with ?.Invoke, and listeners attach with += and detach with -=. Because the fields are
 * static, handlers stay attached until they are removed, so listeners detach themselves when they
 * go away.
 */
using UnityEngine;

public class ToolEvents : MonoBehaviour
{
    public delegate void GeneralEvents();
    public delegate void ChangeNameActions(int pos, string newName);
    public delegate void BooleanEvents(bool val);
    public delegate void IntegerEvents(int val);
    public delegate void StringEvents(string val);
    public delegate void ScenarioEvents(Scenario scenario);
    public delegate void DialogueNodeActions(jDialogueNode dialogueNode);

    #region VOID ARG
    /// <summary>
    /// Raised at the end of ToolMenuManager.ShowMenu. ToolScenarioCreationHolder clears its
    /// scenario when it receives this.
    /// </summary>
    public static GeneralEvents OnReturnToMenu;
    public static GeneralEvents OnScenarioSaved;
    public static GeneralEvents OnEnableAtakesButtonSelectForNode;
    public static GeneralEvents OnDisableAtakesButtonSelectForNode;
    #endregion

    #region STRING ARG
    public static StringEvents OnAtakaEdit;
    public static StringEvents OnScenarioFileLoaded;
    #endregion

    public static IntegerEvents OnAtakaNodeStartSelected;
    /// <summary>
    /// Raised with a parsed Scenario by ToolScenarioItem and by the JSON open dialog in
    /// ToolScenarioCreationHolder.
    /// </summary>
    public static ScenarioEvents OnScenarioLoadEdit;
    public static ScenarioEvents OnScenarioStartDialogue;
    public static BooleanEvents OnToggleAtakesView;
    public static ChangeNameActions OnCharacterApplyNewName;
    public static DialogueNodeActions OnDialogueNodeSelected;
}
