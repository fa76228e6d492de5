using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Short forms for showing, enabling and wiring buttons.
/// </summary>
public static class ButtonExtensions
{
    public static void Show(this Button button)
    {
        if (button == null) return;
        button.gameObject.SetActive(true);
    }

    public static void Hide(this Button button)
    {
        if (button == null) return;
        button.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds a click listener.
    /// </summary>
    public static void ListenTo(this Button button, UnityAction action)
    {
        if (button == null || action == null) return;
        button.onClick.AddListener(action);
    }

    /// <summary>
    /// Removes every runtime click listener.
    /// </summary>
    public static void StopListening(this Button button)
    {
        if (button == null) return;
        button.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Lets the button be pressed or not (used by the preview's next/previous buttons); the
    /// button stays visible either way.
    /// </summary>
    public static void EnableChild(this Button button, bool enable)
    {
        if (button == null) return;
        button.interactable = enable;
    }
}
