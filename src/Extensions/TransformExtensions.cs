using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Layout helpers for UI containers.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Rebuilds the layout of this UI container now, so its size follows its children.
    /// </summary>
    public static void Refresh(this Transform transform)
    {
        if (transform == null) return;

        RectTransform rect = transform as RectTransform;
        if (rect == null) rect = transform.GetComponent<RectTransform>();
        if (rect != null) LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
    }

    /// <summary>
    /// Active in the scene: the object and all its parents are active.
    /// </summary>
    public static bool IsRealActive(this Transform transform)
    {
        return transform != null && transform.gameObject.activeInHierarchy;
    }
}
