/*
 * Runs a dialogue scenario as one coroutine per line: the speaker shows the text and animates, the
 * coroutine waits a reading time, then plays nextLine or, at the end of the chain, shows the
 * restart screen. Characters are found by their character enum in a dictionary built from the
 * characters list. On a replay, a line with alternativeLines opens a screen of answer buttons
 * instead, and the chosen line continues the chain. currentLineData, lineCoroutine, isIntro and
 * isReplay are shared by these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Linq;

public class ScenarioManager : MonoBehaviour
{
    [Space]
    [Header("Alternative Answers Screen"), SerializeField]
    private GameObject alternativeAnswersScreen;
    /// <summary>
    /// When false, Start plays lines[0] from the inspector list, which must then hold at least one
    /// entry; when true, Start plays nothing.
    /// </summary>
    public bool UseJsonLogic;
    public LineData currentLineData;
    [Space]
    public GameObject CanvasDialogue;
    [Space]
    public GameObject QuitPanel;
    public Transform gridAlternativesParent;
    public Transform btnAlternativePrefab;

    [Space]
    [Header("Restart Screen"), SerializeField]
    private GameObject restartScreen;
    [SerializeField]
    private Button restartButton;

    public bool isReplay;

    public SceneController sceneController;
    public VRLoadJsonFile LoaderJsonScenario;

    public List<Character> characters = new();
    public List<LineData> lines = new();

    public List<GameObject> altButtonItems = new();

    private Dictionary<AnimatorController.Character, Character> charactersDictionary;
    private bool isIntro;

    /// <summary>
    /// Handle of the running line, kept so that only one line plays at a time.
    /// </summary>
    private Coroutine lineCoroutine;

    public const float CAMERA_TRANSITION = 0.8f;

    /// <summary>
    /// Seconds per word used to size each line's time on screen.
    /// </summary>
    public const float READING_TIME_PER_WORD = 0.45f;
    public void ClearData() 
    {
        characters.Clear();
        lines.Clear();
        charactersDictionary.Clear();
        currentLineData = null;
        if(lineCoroutine != null)
        {
            StopCoroutine(lineCoroutine);
            lineCoroutine = null;
        }
    }
    public void SetCharacters(List<Character> kids)
    {
        // Replaces the list only; SetupCharactersDictionary must run afterwards for PlayLine to
        // find these characters.
        characters = kids;
    }
    public void SetLines(List<LineData> newLines)
    {
        Debug.LogWarning("Create New Lines = " + newLines.Count);

        lines = newLines;

        Debug.LogWarning("Now My Lines = " + lines.Count);

    }

    private void Awake()
    {
        // Initialize builds the dictionary from the inspector list before the scene lookups below.
        Initialize();
        SubscribeButtons();

        LoaderJsonScenario = FindObjectOfType<VRLoadJsonFile>();
        sceneController = FindObjectOfType<SceneController>();
    }

    private void Start()
    {
        if(!UseJsonLogic)
            PlayLine(lines[0]);
    }

    private void Initialize()
    {
        isIntro = true;
        isReplay = false;

        EnableAlternativeAnswersScreen(false);
        EnableRestartScreen(false);
        QuitPanel.SetActive(false);

        SetupCharactersDictionary();
    }

    public void ShowQuitCurrentScenarioWarning()
    {
        QuitPanel.SetActive(true);
        CanvasDialogue.SetActive(true);
    }

    public void CancelQuit()
    {
        QuitPanel.SetActive(false);
    }

    public void QuitApp()
    {
        Application.Quit();
    }
    public void QuitScenario()
    {

        if (lineCoroutine != null)
        {
            StopCoroutine(lineCoroutine);
            lineCoroutine = null;
        }

        // Reset back to home
        sceneController.ReturnPlayerToMenu();
        LoaderJsonScenario.OpenMenuCanvas();
        // Restoring isIntro and clearing isReplay gives the next scenario the intro delay again
        // and hides alternatives.
        ResetViewAndData();

        QuitPanel.SetActive(false);
    }

    private void ResetViewAndData()
    {        
        isIntro = true;
        isReplay = false;

        EnableAlternativeAnswersScreen(false);
        EnableRestartScreen(false);
    }

    public void SetupCharactersDictionary()
    {
        charactersDictionary = new();
        Debug.Log("total characters = " + characters.Count);
        // With no characters the dictionary stays empty and every PlayLine call ends at once.
        if (characters.Count <= 0) return;

        foreach (var character in characters)
        {
            // Add throws if two characters share the same character enum value.
            charactersDictionary.Add(character.characterData.character, character);
        }
    }

    private void SubscribeButtons()
    {
        restartButton.onClick.AddListener(RestartButtonPressed);
    }

    public void PlayLine(LineData _lineData)
    {
        // A new line cancels whatever line is still waiting or playing.
        if (lineCoroutine != null)
        {
            StopCoroutine(lineCoroutine);
            lineCoroutine = null;
        }
        lineCoroutine = StartCoroutine(PlayLineEnumerator(_lineData));
    }

    private IEnumerator PlayLineEnumerator(LineData _lineData)
    {
        if (charactersDictionary.Count <= 0) yield break;

        // Add delay before playing audio at the start of the dialogue.
        if (isIntro)
        {
            // The 3-second pause happens once; isIntro stays false until QuitScenario resets it,
            // so a restart begins without it.
            yield return new WaitForSeconds(3f);
            isIntro = false;
        }

        // Checked again because ClearData may have emptied the dictionary during the wait.
        if (charactersDictionary.Count <= 0) yield break;

        // Reset previous line.
        if (currentLineData != null && !currentLineData.IsNull())
        {
            // The previous speaker stops talking and loses its dialogue before the new line is
            // shown.
            Character lastCharacter = charactersDictionary[currentLineData.character];
            lastCharacter.animatorController.EnableTalking(false);
            lastCharacter.SetDialogue(null,false);
        }

        // Store current line.
        currentLineData = _lineData;

        // The indexer throws for a character not in the dictionary; the null test below only
        // catches an entry that compares equal to null.
        Character currentCharacter = charactersDictionary[_lineData.character];

        if (currentCharacter == null)
        {
            yield break;
        }

        // Display has alternatives.
        bool hasAlternatives = isReplay && currentLineData.alternativeLines != null && currentLineData.alternativeLines.Count > 0;
        // Alternatives are offered only on a replay, so the first run always follows nextLine.
        currentCharacter.SetDialogue(_lineData.text, hasAlternatives);

        if (hasAlternatives)
        {
            // Sets delay between dialogues.
            yield return new WaitForSeconds(2);
            // check destroyed
            if (charactersDictionary.Count <= 0) yield break;

            if (currentCharacter == null)
            {
                yield break;
            }

            // The coroutine ends here; the chain goes on only when an answer button calls
            // PlayAlternative.
            EnableAlternativeAnswersScreen(true);
            CanvasDialogue.SetActive(true);
            QuitPanel.SetActive(false);
            yield break;
        }

        // check destroyed
        if (charactersDictionary.Count <= 0) yield break;

        if (currentCharacter == null)
        {
            yield break;
        }

        currentCharacter.animatorController.EnableTalking(true);

        currentCharacter.animatorController.ChangeBaseAnimation(_lineData.animation, true, 0.075f);
        currentCharacter.animatorController.ChangeFacialExpression(_lineData.facialExpression);
        currentCharacter.animatorController.ApplyFacialWeight(_lineData.facialWeight);

        float totalWordCount = _lineData.text.Split(new char[] { ' ' }).Length;
        // Adds two words of slack plus one second: "Hello there friend" has 3 words, so (3 + 2) *
        // 0.45 + 1 = 3.25 seconds. Words are counted by splitting on single spaces, so a double
        // space adds an empty entry.
        float dialogueTime = (totalWordCount + 2) * READING_TIME_PER_WORD + 1f;

        yield return new WaitForSeconds(dialogueTime);

        // check destroyed
        if (charactersDictionary.Count <= 0) yield break;

        if (currentCharacter == null)
        {
            yield break;
        }

        currentCharacter.animatorController.ChangeBaseAnimation(AnimatorController.Animation.IDLE_1, 0.075f);

        if (currentLineData.nextLine == null)
        {
            // check destroyed
            if (charactersDictionary.Count <= 0) yield break;

            if (currentCharacter == null)
            {
                yield break;
            }

            // On the last line the speaker falls silent and the dialogue clears, and the restart
            // screen appears 2 seconds later.
            currentCharacter.animatorController.EnableTalking(false);
            currentCharacter.SetDialogue(null,false);

            yield return new WaitForSeconds(2);

            // check destroyed
            if (charactersDictionary.Count <= 0) yield break;

            if (currentCharacter == null)
            {
                yield break;
            }

            EnableRestartScreen(true);
            CanvasDialogue.SetActive(true);
            QuitPanel.SetActive(false);
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        // check destroyed
        if (charactersDictionary.Count <= 0) yield break;

        if (currentCharacter == null)
        {
            yield break;
        }

        // Chains into the next line through PlayLine, which puts a fresh coroutine in
        // lineCoroutine.
        PlayLine(currentLineData.nextLine);
    }

    private void EnableAlternativeAnswersScreen(bool _enable)
    {
        alternativeAnswersScreen.SetActive(_enable);

        // Old buttons are destroyed whatever _enable is, and new ones are built below from
        // currentLineData's alternatives, also whatever _enable is.
        if (altButtonItems.Count > 0)
            altButtonItems.ForEach(b=> Destroy(b));
        altButtonItems.Clear();

        if (currentLineData == null) return;
        if (currentLineData.IsNull() || currentLineData.alternativeLines == null) return;

        if (currentLineData.alternativeLines.Count <= 0) return;

        for (int i = 0; i < currentLineData.alternativeLines.Count; i++)
        {
            Transform pButtonItem = Instantiate(btnAlternativePrefab,gridAlternativesParent);
            ButtonAlternativeItem itemButton = pButtonItem.GetComponent<ButtonAlternativeItem>();
            if (itemButton != null)
            {
                // Copying into a local inside the loop gives each button's listener its own line.
                LineData lineData = currentLineData.alternativeLines[i];
                itemButton.btnSelect.onClick.AddListener(() => PlayAlternative(lineData));
                itemButton.txt.text = lineData.text;
            }
            // Instances without a ButtonAlternativeItem are still tracked so the next call
            // destroys them.
            altButtonItems.Add(pButtonItem.gameObject);
        }


    }

    private void PlayAlternative(LineData lineData)
    {
        // Ignores clicks when the current line has no alternatives to choose from.
        if( currentLineData == null || currentLineData.alternativeLines.Count <= 0 ) return;

        // The screen is cleared before PlayLine makes the chosen alternative the current line.
        EnableAlternativeAnswersScreen(false);
        PlayLine(lineData);
    }

    private void EnableRestartScreen(bool _enable)
    {
        restartScreen.SetActive(_enable);
    }

    private void RestartButtonPressed()
    {
        // Set before replaying so lines with alternatives now open the answer screen.
        isReplay = true;

        ResetCharacters();
        EnableRestartScreen(false);
        PlayLine(lines[0]);
    }

    private void ResetCharacters()
    {
        foreach (Character character in characters)
        {
            character.ResetState();
        }
    }
}
