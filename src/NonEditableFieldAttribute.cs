using UnityEngine;

/// <summary>
/// Shows a field in the inspector without letting it be edited.
/// </summary>
public class NonEditableFieldAttribute : PropertyAttribute
{
}
