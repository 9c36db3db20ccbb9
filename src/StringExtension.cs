/*
 * Wraps text in a rich-text color tag with an RGB hex code; alpha is dropped.
 */
using UnityEngine;

public static class StringExtension
{
    public static string InColor(this string targetString, Color color)
    {
        return $"<color=#{ColorUtility.ToHtmlStringRGB(color)}>" + targetString + $"</color>";
    }
}
