/*
 * Declares a MonoBehaviour component that has no members of its own.
 */
using Galaxy.Api;
using UnityEngine;

public class AirshipGOGAchievements : MonoBehaviour
{
}
