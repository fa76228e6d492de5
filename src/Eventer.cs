/*
 * Global event hub built from static delegate fields. One side subscribes with += and another side
 * raises the event, with no reference needed between them. Each field starts out null and stays
 * null until someone subscribes, so raisers should invoke it with ?. or a null check. Because the
 * fields are static, every handler added stays attached across scene loads until it is removed
 * with -=.
 */
using System.Collections.Generic;
using UnityEngine;


public class Eventer : MonoBehaviour
{

    /// <summary>
    /// Parameterless signature shared by most of the notification events declared below.
    /// </summary>
    public delegate void GeneralActions();
    public static GeneralActions OnLanguageChanged;
    public static GeneralActions OnDataReset;
    public static GeneralActions OnShowDialogueEdit;
    public static GeneralActions OnShowSelectScenePanel;
    public static GeneralActions OnShowSelectCharactersPanel;
    public static GeneralActions OnShowPhrasesCreation;

    public static GeneralActions OnNewPhrasePanelShow;
    public static GeneralActions OnPhraseJustClose;

    public static GeneralActions OnShowSelectCharactersPositionsPanel;

    public static GeneralActions OnEnableButtonSelectAtakaForNode;
    public static GeneralActions OnDisableButtonSelectAtakaForNode;

    public static GeneralActions OnScenarioSaved;
    public static GeneralActions OnScenarioLoaded;

    public static GeneralActions OnSelectedCharactersRefreshValues;

    public static GeneralActions OnHomeReturn;

    public static GeneralActions OnDialogueStop;
    public static GeneralActions OnToggleFullScreen;

    /// <summary>
    /// Used here only by OnScenarioFileLoaded.
    /// </summary>
    public delegate void StringEvents(string val);

    /// <summary>
    /// Takes two strings. OnPhraseStarted and OnPhraseEnded both use this signature.
    /// </summary>
    public delegate void StringAction(string str, string str2);

    public delegate void BolleanAction(bool val);

    public static BolleanAction OnFullScreen;

    public delegate void CharacterSelection(Tool.SelectKidButton kidButton);
    /// <summary>
    /// Selection and deselection share one signature, so a single handler method can subscribe to
    /// either event.
    /// </summary>
    public static CharacterSelection OnCharacterSelected, OnCharacterDeselected;

    public delegate void CharacterListDataAction(List<CharacterData> selectedKids);
    public static CharacterListDataAction OnShowSelectCharactersPositions;


    public delegate void StringIntActions(string val, int indx);
    /// <summary>
    /// The three drop-down events with a string and an index share this signature. Their int-only
    /// counterparts on the next line use IntegerActions instead.
    /// </summary>
    public static StringIntActions OnDropBodySelected, OnDropFaceSelected, OnDropLookSelected;

    public delegate void IntegerActions(int val);
    public static IntegerActions OnDropBodySelect, OnDropFaceSelect, OnDropLookSelect, OnAtakaForNewNodeSelected;

    /// <summary>
    /// OnKidNameChanged is the only event here with this two-string signature.
    /// </summary>
    public delegate void StringsActions(string val1, string val2);
    public static StringsActions OnKidNameChanged;

    public delegate void AtakaActions(jAtaka _ataka);
    public static AtakaActions OnAtakaAddToDialogue;
    public static AtakaActions OnAtakaStartEditing;
    public static AtakaActions OnAtakaDelete;

    public static AtakaActions OnAtakaPlayText;

    /// <summary>
    /// Only OnDialogueNodeSelected uses this signature.
    /// </summary>
    public delegate void DialogueNodeActions(jDialogueNode dialogueNode);

    public static DialogueNodeActions OnDialogueNodeSelected;

	public static StringEvents OnScenarioFileLoaded;
	public static StringAction OnPhraseStarted;
	public static StringAction OnPhraseEnded;
}
