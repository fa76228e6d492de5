/*
 * Drives the tool's main menu: a splash fade, the menu panel, a panel that lists scenarios saved
 * in PlayerPrefs for editing, and a confirmed quit that plays the splash again before exiting.
 * Awake wires the buttons and sets showSplash. Start then fades the logo in, and HideSplash fades
 * it out and chains into ShowMenu. ShowMenu reloads the saved IDs and raises
 * ToolEvents.OnReturnToMenu so other components reset. LoadScenariosForEditing rebuilds the list
 * each time it opens. It destroys the earlier rows, then spawns one ToolScenarioItem per ID and
 * keeps the rows whose Init reported valid.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToolMenuManager : MonoBehaviour
{
    public GameObject panelMenu;
    public GameObject panelSplash;
    /// <summary>
    /// Awake overwrites this with true, so the Inspector value never reaches Start. Start and
    /// ShowMenu both read it.
    /// </summary>
    public bool showSplash = false;
    public CanvasGroup groupSplash, groupLogo;

    //load scenarios panel
    public GameObject panelLoadScenarios;
    public Transform containerScenarioItems;
    public Transform scenarioItemPrefab;

    [Space]
    public Button btnNewScenario;
    public Button btnEditScenario, btnQuitApp, btnReturnToMenu;
    public Button btnCloseLoadScenarioPanel, btnLoadJsonFile, btnMinimizeApp;
    [Space]
    public TextMeshProUGUI textVersion;

    [Space]
    public Animator animMenu;

    /// <summary>
    /// Holds only the rows whose Init reported valid. DestroyScenarioItems destroys the rows in
    /// this list.
    /// </summary>
    public List<ToolScenarioItem> toolScenarioItems = new List<ToolScenarioItem>();
    public List<string> savedScenarios = new List<string>();

    public static ToolMenuManager Instance { get; private set; }

    private void Awake()
    {
        // Keeps the first instance. On a duplicate, Destroy(this) removes only this component at
        // the end of the frame and leaves its GameObject in place.
        if (Instance != null && Instance != this) Destroy(this);
        else Instance = this;

        btnNewScenario.onClick.AddListener(StartNewScenario);
        btnReturnToMenu.onClick.AddListener(CancelStartNewScenario);
        btnQuitApp.onClick.AddListener(AboutToQuit);
        btnEditScenario.onClick.AddListener(LoadScenariosForEditing);
        btnCloseLoadScenarioPanel.onClick.AddListener(CloseLoadPanel);
        btnLoadJsonFile.onClick.AddListener(LoadJsonFile);
        textVersion.text = "v" + Application.version;
        btnMinimizeApp.onClick.AddListener(MinimizeApp);

        // Awake runs before Start, so Start always takes the splash branch.
        showSplash = true;
    }

    void MinimizeApp()
    {
        // The only effect here is that the app keeps running when it loses focus.
        Application.runInBackground = true;
    }

    void LoadJsonFile()
    {
        ToolScenarioCreationHolder.Instance.LoadScenarioLocally();
    }

    private void Start()
    {
        DOTween.Init();
        // Preallocates DOTween room for 500 tweeners and 250 sequences so the pools do not have to
        // grow during fades.
        DOTween.SetTweensCapacity(500, 250);

        // The logo starts hidden on both branches so it can fade in later.
        groupLogo.alpha = 0;
        if (showSplash)
        {
            groupSplash.alpha = 1;
            panelSplash.SetActive(true);
            groupLogo.DOFade(1, 2);
            // Timeline: the logo fades in over 2 s, HideSplash starts at 7 s, and its 2 s fade-out
            // ends in ShowMenu. The menu therefore appears about 9 s after Start.
            Invoke(nameof(HideSplash), 7);
        }
        else
        {
            Invoke(nameof(ShowMenu), 1);
        }
    }

    void HideSplash()
    {
        // ShowMenu runs only after the logo fade-out completes.
        groupLogo.DOFade(0, 2).OnComplete(ShowMenu);
    }
    /// <summary>
    /// After splash
    /// </summary>
    public void ShowMenu()
    {
        savedScenarios = SaveLoadManager.Instance.LoadSavedScenarios();

        if (showSplash)
        {
            // The menu panel is activated right away under the splash. The splash panel is
            // switched off only when its 2 s fade finishes.
            groupSplash.DOFade(0, 2).OnComplete(() =>
            {
                panelSplash.SetActive(false);
            });
        }
        panelMenu.SetActive(true);
        panelLoadScenarios.SetActive(false);
        // Back in the menu state, so the next "new scenario" switches the view again.
        animMenu.SetBool("create", false);

        ToolEvents.OnReturnToMenu?.Invoke();
    }

    void LoadScenariosForEditing()
    {
        // Clears the earlier rows first, so opening the panel again does not stack duplicate rows.
        DestroyScenarioItems();
        panelLoadScenarios.SetActive(true);

        savedScenarios = SaveLoadManager.Instance.LoadSavedScenarios();

        // With a null list, the panel stays open and empty.
        if (savedScenarios == null) return;

        if (savedScenarios.Count > 0)
        {
            for (int i = 0; i < savedScenarios.Count; i++)
            {
                ToolScenarioItem toolScenarioItem = Instantiate(scenarioItemPrefab, containerScenarioItems).GetComponent<ToolScenarioItem>();
                if (toolScenarioItem != null)
                {
                    // Init reports false when the stored JSON has no scenarioID. When the
                    // PlayerPrefs key is missing, Init destroys the row itself.
                    toolScenarioItem.Init(savedScenarios[i], out bool isValid);
                    if (isValid) toolScenarioItems.Add(toolScenarioItem);
                }
            }
        }

    }

    void DestroyScenarioItems()
    {
        if (toolScenarioItems.Count > 0)
        {
            foreach (ToolScenarioItem item in toolScenarioItems)
            {
                if (item != null)
                    Destroy(item.gameObject);
            }
            // Both lists are cleared only when at least one row existed.
            toolScenarioItems.Clear();
            savedScenarios.Clear();
        }
    }

    #region Create New Scenario
    private void StartNewScenario()
    {
        // The holder's scenario is reset before the animator switches to the creation view, so a
        // new scenario starts empty.
        ToolScenarioCreationHolder.Instance.ResetData();
        animMenu.SetBool("create", true);
    }

    void CancelStartNewScenario()
    {
        animMenu.SetBool("create", false);
    }

    public void CloseMenuPanel()
    {
        panelMenu.SetActive(false);
        panelLoadScenarios.SetActive(false);
    }
    #endregion

    void CloseLoadPanel()
    {
        panelLoadScenarios.SetActive(false);
        DestroyScenarioItems();
    }

    void AboutToQuit()
    {
        // The warning panel gets CancelQuit and ShowSplashOnQuit as callbacks, and only
        // ShowSplashOnQuit leads to quitting.
        ToolWarningPanel.Instance.ShowError(
            GetWarningText(Warnings.AboutToQuit),
            null,
            CancelQuit,
            ShowSplashOnQuit
            );
    }
    void CancelQuit()
    {
    }

    void ShowSplashOnQuit()
    {
        // Reverses the start-up look: the logo is fully visible and the splash background fades in
        // over it.
        groupSplash.alpha = 0;
        groupLogo.alpha = 1;
        panelSplash.SetActive(true);

        
        groupSplash.DOFade(1, 2);

        // The app quits 7 s after the fade starts. QuitApp flushes PlayerPrefs before
        // Application.Quit, which has no effect in the editor.
        Invoke(nameof(QuitApp), 7);
    }

    string GetWarningText(string val)
    {
        return LocalizationManager.Instance.GetWarningText(val);
    }
    /// <summary>
    /// The enum member's name is used as the localization key.
    /// </summary>
    string GetWarningText(Warnings val)
    {
        return LocalizationManager.Instance.GetWarningText(val.ToString());
    }
    void QuitApp()
    {
        PlayerPrefs.Save();
        Application.Quit();
    }



}
