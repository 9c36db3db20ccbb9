namespace Fusion {
  public static class NetworkRunnerExtensions {

    ///<inheritdoc cref="INetworkSceneManager.TryGetSceneRef"/>
    ///<returns>true if the SceneRef was found and the scene set as active, otherwise false</returns>
    public static bool SetActiveScene(this NetworkRunner runner, string sceneNameOrPath) {
      // A NetworkSceneManagerBase resolves the name itself. Any other scene manager falls back to
      // the Unity build index.
      if (runner.SceneManager is NetworkSceneManagerBase nsmb) {
        if (nsmb.TryGetSceneRef(sceneNameOrPath, out var sceneRef)) {
          runner.SetActiveScene(sceneRef);
          return true;
        } else {
          return false;
        }
      } else {
        var index = FusionUnitySceneManagerUtils.GetSceneBuildIndex(sceneNameOrPath);
        // A negative index means the scene is not in the build settings. The active scene is left
        // unchanged.
        if (index >= 0) {
          runner.SetActiveScene((SceneRef)index);
          return true;
        } else {
          return false;
        }
      }
    }

  }
}
