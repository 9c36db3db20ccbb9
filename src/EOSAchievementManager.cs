/*
 * Declares a class that implements two interfaces and has no members of its own.
 */
using PlayEveryWare.EpicOnlineServices;
using UnityEngine;
using TMPro;

public class EOSAchievementManager : IEOSSubManager, IEOSOnConnectLogin
{
}
