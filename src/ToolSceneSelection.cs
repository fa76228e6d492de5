/*
 * Scene-picking panel in the scenario-creation flow. Start wires five scene buttons and finds each
 * button's "tick" marker, then hides the panel. Picking a scene shows only that tick, stores a
 * jScene with id "1" to "5" and a localized name, and reveals the continue button. Continuing
 * hands the stored scene to ToolScenarioCreationHolder and opens character selection. ResetData
 * restores id "0" and pushes that to the holder as well; it runs from ShowPanel and from
 * ToolEvents.OnReturnToMenu.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToolSceneSelection : MonoBehaviour
{
    #region singleton
    /// <summary>
    /// Set once by the first instance to wake up, and read by other panels through
    /// ToolSceneSelection.Instance.
    /// </summary>
    public static ToolSceneSelection Instance { get; private set; }

    private void Awake()
    {
        // A second copy destroys only its component, not its GameObject, and leaves Instance
        // pointing at the first copy.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;

    }
    #endregion


    #region variables
    /// <summary>
    /// Filled in Start in button order. ResetData walks sceneButtons to re-enable every scene
    /// button.
    /// </summary>
    private List<Button> sceneButtons = new List<Button>();
    private List<GameObject> ticks = new List<GameObject>();

    public GameObject panel;

    public Button btnShowInput;
    public Button btnShowCharacterSelection;
    public Button btnReturn;

    public Button btnClass;
    public Button btnCorridor;
    public Button btnGym;
    public Button btnKitchen;
    public Button btnToilets;

    public GameObject inputDescPanel;
    public TMP_InputField inputScenarioDescription;

    private GameObject tickClass;
    private GameObject tickCorridor;
    private GameObject tickGym;
    private GameObject tickKitchen;
    private GameObject tickToilets;

    /// <summary>
    /// The scene passed on to the holder. It stays null until a Set method or ResetData runs.
    /// </summary>
    private jScene sceneSelected;
    private GameObject selectedScene; 
    #endregion

    private void Start()
    {
        // Clicking btnShowInput continues to character selection with the picked scene.
        btnShowInput.onClick.AddListener(ShowCharacterSelectionPanel);
        btnReturn.onClick.AddListener(CancelReturn);

        btnClass.onClick.AddListener(SetClass);
        btnCorridor.onClick.AddListener(SetCorridor);
        btnGym.onClick.AddListener(SetGym);
        btnKitchen.onClick.AddListener(SetKitchen);
        btnToilets.onClick.AddListener(SetToilets);


        sceneButtons.Add(btnClass);
        sceneButtons.Add(btnCorridor);
        sceneButtons.Add(btnGym);
        sceneButtons.Add(btnKitchen);
        sceneButtons.Add(btnToilets);

        // class ticK
        tickClass = btnClass.transform.Find("tick").gameObject;
        // Transform.Find with a plain name searches direct children only. A button with no child
        // named "tick" makes Find return null, and reading .gameObject then throws, which ends
        // Start early.
        tickCorridor = btnCorridor.transform.Find("tick").gameObject;
        tickGym = btnGym.transform.Find("tick").gameObject;
        tickKitchen = btnKitchen.transform.Find("tick").gameObject;
        tickToilets = btnToilets.transform.Find("tick").gameObject;


        ticks.Add(tickClass);
        ticks.Add(tickCorridor);
        ticks.Add(tickGym);
        ticks.Add(tickKitchen);
        ticks.Add(tickToilets);

        // Ticks are set up in the prefab, so they are cleared here to start the panel with nothing
        // marked.
        HideAllTicks();

        // Resets the selection on return to menu even while the panel is hidden.
        ToolEvents.OnReturnToMenu += ResetData;

        // hide panel at end
        panel.SetActive(false);
    }

    /// <summary>
    /// Clears any earlier pick before the panel appears, so the continue button stays hidden until
    /// a new scene is chosen.
    /// </summary>
    public void ShowPanel()
    {
        ResetData();
        panel.SetActive(true);
    }

    private void SetClass()
    {
        HideAllTicks();
        tickClass.SetActive(true);
        // Id "1" is the class area. The other buttons use "2" to "5" in the order they were added
        // to sceneButtons.
        sceneSelected = new jScene { scene_id = "1", scene_name = GetTermText(Terms.ClassArea) };

        // show button to continue
        btnShowInput.gameObject.SetActive(true);
    }

    private void SetCorridor()
    {
        HideAllTicks();
        tickCorridor.SetActive(true);
        sceneSelected = new jScene { scene_id = "2",scene_name = GetTermText(Terms.CorridorArea) };

        // show button to continue
        btnShowInput.gameObject.SetActive(true);
    }

    private void SetGym()
    {
        HideAllTicks();
        tickGym.SetActive(true);
        sceneSelected = new jScene { scene_id = "3", scene_name = GetTermText(Terms.GymArea) };

        // show button to continue
        btnShowInput.gameObject.SetActive(true);
    }

    private void SetKitchen()
    {
        HideAllTicks();
        tickKitchen.SetActive(true);

        sceneSelected = new jScene { scene_id = "4", scene_name = GetTermText(Terms.KitchenArea) };

        // show button to continue
        btnShowInput.gameObject.SetActive(true);
    }

    private void SetToilets()
    {
        HideAllTicks();
        tickToilets.SetActive(true);
        sceneSelected = new jScene { scene_id = "5", scene_name = GetTermText(Terms.ToiletsArea) };

        // show button to continue
        btnShowInput.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each tick is null-checked because ResetData can run through ShowPanel before Start has
    /// assigned them.
    /// </summary>
    private void HideAllTicks()
    {
        if (tickClass)
        {
            tickClass.SetActive(false);
        }

        if (tickCorridor)
        {
            tickCorridor.SetActive(false);
        }

        if (tickGym)
        {
            tickGym.SetActive(false);
        }

        if (tickKitchen)
        {
            tickKitchen.SetActive(false);
        }

        if (tickToilets)
        {
            tickToilets.SetActive(false);
        }
    }


    /// <summary>
    /// The scene is handed over before the next panel opens, so that panel can read it.
    /// </summary>
    private void ShowCharacterSelectionPanel()
    {
        ToolScenarioCreationHolder.Instance.SetScene(sceneSelected);
        CharacterSelection.Instance.ShowSelectCharactersPanel();
        panel.SetActive(false);
    }

    /// <summary>
    /// Leaves the current pick in place; it is cleared on the next ShowPanel or OnReturnToMenu.
    /// </summary>
    public void CancelReturn()
    {
        ToolMenuManager.Instance.ShowMenu();
        panel.SetActive(false);
    }

    private void ResetData()
    {
        if (btnShowCharacterSelection)
        {
            btnShowCharacterSelection.gameObject.SetActive(false);
        }

        if (btnShowInput)
        {
            btnShowInput.gameObject.SetActive(false);
        }

        HideAllTicks();
        // The list is still empty before Start. Buttons that have been destroyed test false and
        // are skipped.
        if (sceneButtons.Count > 0)
        {
            foreach (Button b in sceneButtons)
            {
                if (b)
                {
                    b.gameObject.SetActive(true);
                    b.interactable = true;
                }
            }
        }

        // Id "0" with an empty name means no scene is chosen. Pushing it to the holder keeps an
        // earlier pick from carrying over.
        sceneSelected = new jScene { scene_id = "0", scene_name = "" };
        ToolScenarioCreationHolder.Instance.SetScene(sceneSelected);
    }

    /// <summary>
    /// The Terms member name is used as the localization key, for example Terms.GymArea becomes
    /// "GymArea".
    /// </summary>
    string GetTermText(Terms val)
    {
        return LocalizationManager.Instance.GetTermText(val.ToString());
    }
}
