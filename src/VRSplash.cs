/*
 * Shows a splash screen, then after splashDuration seconds (at least 3) fades its sprites over 2
 * seconds. Three seconds after the fade starts, it enables the start canvas and UI pointer. Awake
 * forces showSplash to true, so the skip branch runs only if something clears it between Awake and
 * Start.
 */
using DG.Tweening;
using UnityEngine;

public class VRSplash : MonoBehaviour
{
    public float splashDuration = 5f;

    #region Variables
    public GameObject splashScreen;
    public GameObject startCanvas;

    public GameObject UIPointer;

    public SpriteRenderer[] sprites;

    public bool showSplash;
    #endregion Variables

    private void Awake()
    {
        if (splashDuration < 3f)
        {
            splashDuration = 3f;
        }

        showSplash = true;
    }

    void Start()
    {
        DG.Tweening.DOTween.Init();

        if (!showSplash)
        {
            splashScreen.SetActive(false);
            startCanvas.SetActive(true);
            UIPointer.SetActive(true);
        }
        else
        {
            splashScreen.SetActive(true);
            // Invoke finds the method by its string name, so renaming HideSplash breaks this call
            // without a compile error.
            Invoke("HideSplash", splashDuration);
        }
    }

    void HideSplash()
    {
        foreach (SpriteRenderer spriteRenderer in sprites)
        {
            spriteRenderer.DOFade(0f, 2f);
        }

        // The 3-second delay outlasts the 2-second fade, so the canvas appears after the sprites
        // have vanished.
        this.Invoke("ShowStartCanvas", 3);
    }

    void ShowStartCanvas()
    {
        startCanvas.SetActive(true);
        UIPointer.SetActive(true);
    }
}
