// Stand-in for PlayEveryWare's Epic Online Services manager: never initialized, never logs in.
using UnityEngine;

namespace PlayEveryWare.EpicOnlineServices
{
    public interface IEOSSubManager { }
    public interface IEOSOnConnectLogin { }

    public class EOSManager : MonoBehaviour { }
}
