using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A simple wrapper over the "Warning" popup's event callbacks.
/// This way that prompt can present different buttons for different
/// situations.
/// </summary>
public class ToolWarningPanel : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// The singleton instance of the class.
    /// </summary>
    public static ToolWarningPanel Instance { get; private set; }

    /// <summary>
    /// Only the duplicate component is destroyed, not its GameObject.
    /// </summary>
    private void Awake()
    {
        // If there is an instance, and it's not me, delete myself.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }
    #endregion

    #region Variables
    // -------------------------------------------------------
    /// The holding for the whole panel. Disable this to hide
    /// the "Warning" popup.
    public GameObject panelWarning;

    /// The text mesh that displays the message.
    public TextMeshProUGUI textError;

    public Button btnClosePanel;
    public Button btnDelete;
    public Button btnCancel;
    #endregion Variables

    private void Start()
    {
        // Any open popup is closed when the tool goes back to the menu.
        ToolEvents.OnReturnToMenu += OnReturnToMenu;
    }

    private void OnReturnToMenu()
    {
        ClosePanel();
    }

    /// <summary>
    /// Sets up and shows the warning popup with an error message.
    /// Just closes the popup using a default "Close Panel" method
    /// if the "Close" button is clicked.
    /// </summary>
    public void ShowError(string message)
    {
        textError.text = message;

        ResetListeners();

        // we just present the "Close" button. 
        btnClosePanel.Show();
        // The Close button shown here only has the ClosePanel listener set by ResetListeners.
        btnDelete.Hide();
        btnCancel.Hide();

        panelWarning.SetActive(true);
    }

    /// <summary>
    /// Set up then shows a warning popup with an error message that allows different
    /// actions depending on which arguments are passed.
    /// </summary>


    public void ShowError(string msg, UnityAction del, UnityAction cancel, UnityAction close = null)
    {
        // Put the message in the error text field.
        textError.text = msg;

        // Reset all listeners, since otherwise they'll invoke whatever was last
        // put in these buttons.
        ResetListeners();

        // if all the action arguments are null, we just put the close button
        if (del == null && cancel == null && close == null)
        {
            btnClosePanel.Show();
            btnDelete.Hide();
            btnCancel.Hide();
        }
        else
        {
            // A null action hides its button. ResetListeners has already run, so each shown button
            // starts from the default close listener.
            CheckButtonAction(btnDelete, del);
            CheckButtonAction(btnCancel, cancel);
            CheckButtonAction(btnClosePanel, close);
        }

        // actually show the warning panel.
        panelWarning.SetActive(true);
    }

    /// <summary>
    /// Method to handle listeners for the buttons of the Warning object.
    /// </summary>

    void CheckButtonAction(Button btn, UnityAction action)
    {
        if (action == null)
        {
            btn.Hide();
            return;
        }

        btn.ListenTo(action);
        btn.Show();
    }

    /// <summary>
    /// Since we can be reusing the same Warning object for more than one purpose, we want to reset
    /// the listeners to ensure they're not getting multiple actions attached.
    /// </summary>

    void ResetListeners()
    {
        btnDelete.StopListening();
        btnCancel.StopListening();
        btnClosePanel.StopListening();

        // By default every button just closes the popup. ClosePanel calls this method too, so
        // closing also drops any actions added by ShowError.
        btnCancel.ListenTo(ClosePanel);
        btnDelete.ListenTo(ClosePanel);
        btnClosePanel.ListenTo(ClosePanel);
    }

    /// <summary>
    /// Close (or hide rather) the panel.
    /// </summary>

    void ClosePanel()
    {
        // Guarded because OnReturnToMenu can fire while the panel object is missing.
        if (panelWarning)
        {
            panelWarning.SetActive(false);
        }

        ResetListeners();
    }
}
