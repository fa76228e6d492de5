using UnityEngine;

/// <summary>
/// Marks a field the inspector shows but does not let anyone edit; it changes nothing at run
/// time.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
