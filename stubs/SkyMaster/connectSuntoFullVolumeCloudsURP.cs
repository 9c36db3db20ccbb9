// Stand-in for the sky asset's volumetric-cloud camera component: holds its settings; draws nothing.
using UnityEngine;

namespace Artngame.SKYMASTER
{
    public class connectSuntoFullVolumeCloudsURP : MonoBehaviour
    {
        public int steps;
        public int downSample;
    }
}
