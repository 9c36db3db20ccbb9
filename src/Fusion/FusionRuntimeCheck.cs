/*
 * Runs three environment checks from RuntimeUnityFlagsSetup once at startup, before the first
 * scene loads.
 */
using UnityEngine;

namespace Fusion {
  static class FusionRuntimeCheck {
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void RuntimeCheck() {
      RuntimeUnityFlagsSetup.Check_ENABLE_MONO();
      RuntimeUnityFlagsSetup.Check_NET_4_6();
      RuntimeUnityFlagsSetup.Check_UNITY_2019_4_OR_NEWER();
    }
  }
}
