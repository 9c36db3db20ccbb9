// Stand-in for the two Unity.VisualScripting extension methods src calls: LinqUtility.AddRange and XColor.ToHexString.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class LinqUtility
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }
    }

    public static class XColor
    {
        public static string ToHexString(this Color color) => ColorUtility.ToHtmlStringRGBA(color);
    }
}
