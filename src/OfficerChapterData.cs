/*
 * Component holding an item ID plus header and chapter localization IDs.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

[Serializable]
public class OfficerChapterData : MonoBehaviour
{
    public string ItemId;
    public string HeaderLocalID;
    public string ChapterLocalID;
}
