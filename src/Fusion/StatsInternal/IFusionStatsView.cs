/*
 * Contract for stats views: initialize, compute layout, refresh, and expose Unity's active flag
 * and transform.
 */
using UnityEngine;
using UnityEngine.UI;
using Fusion;

namespace Fusion.StatsInternal {
  public interface IFusionStatsView {
    void Initialize();

    void CalculateLayout();

    void Refresh();

    bool isActiveAndEnabled { get; }

    Transform transform { get; }
  }
}
