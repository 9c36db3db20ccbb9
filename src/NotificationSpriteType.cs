/*
 * Notification sprite styles, Normal 0 through WhiteNormal 6.
 */
using UnityEngine;

public enum NotificationSpriteType
{
    Normal,
    FullCircle,
    Diamond,
    Counting,
    AlertOfficer,
    AlertOfficerPrefab,
    WhiteNormal
}
