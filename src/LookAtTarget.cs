using UnityEngine;

/// <summary>
/// Marks the point a kid turns to for look id 1 ("look at the camera"); Character finds it with
/// FindObjectOfType, inactive objects included.
/// </summary>
public class LookAtTarget : MonoBehaviour
{
}
