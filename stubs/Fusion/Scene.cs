// Stand-in for Photon Fusion's scene types: SceneRef (a build index), the scene manager interface and base, and the name-to-index lookup.
using System.IO;
using UnityEngine;

namespace Fusion
{
    public struct SceneRef
    {
        internal int Index;

        public static explicit operator SceneRef(int index) => new SceneRef { Index = index };
    }

    public interface INetworkSceneManager { }

    public abstract class NetworkSceneManagerBase : MonoBehaviour, INetworkSceneManager
    {
        public bool TryGetSceneRef(string nameOrPath, out SceneRef sceneRef)
        {
            int index = FusionUnitySceneManagerUtils.GetSceneBuildIndex(nameOrPath);
            sceneRef = (SceneRef)index;
            return index >= 0;
        }
    }

    public static class FusionUnitySceneManagerUtils
    {
        // -1 when no loaded scene has that name or path.
        public static int GetSceneBuildIndex(string nameOrPath)
        {
            return UnityEngine.SceneManagement.SceneManager.GetSceneByName(Path.GetFileNameWithoutExtension(nameOrPath)).buildIndex;
        }
    }
}
