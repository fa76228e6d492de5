using UnityEngine;

/// <summary>
/// Available animations will be at AnimatorController.Animation enum
/// </summary>
public class AnimationManager : MonoBehaviour
{
    // Singleton - DestroyOnLoad
    public static AnimationManager Instance { get; private set; }
    /// <summary>
    /// Same singleton rule: a duplicate removes only its own component.
    /// </summary>
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }
}
