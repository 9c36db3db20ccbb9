/*
 * Pairs a required Toggle with the legend marker type it controls, caching the Toggle in Awake, so
 * GetToggle returns null before Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class LocationLegendToggle:MonoBehaviour
{
   [SerializeField] private WorldMapModule.LegendMarkerTypes legendMarkerType;
   private Toggle toggle;

   public WorldMapModule.LegendMarkerTypes LegendMarkerType
   {
      get { return legendMarkerType; }
      set { legendMarkerType = value; }
   }

   private void Awake()
   {
      toggle = GetComponent<Toggle>();
   }

   public Toggle GetToggle()
   {
      return toggle;
   }
}
