// Stand-in for Photon Fusion's NetworkObject: the identity and authorities of a spawned network object.
using UnityEngine;

namespace Fusion
{
    public class NetworkObject : MonoBehaviour
    {
        internal NetworkRunner Runner;
        internal PlayerRef StateAuthority;
        internal NetworkBehaviour[] Behaviours = new NetworkBehaviour[0];
        internal string Prefab;

        public NetworkId Id { get; internal set; }
        public PlayerRef InputAuthority { get; internal set; }
        public string Name => name;
        public bool HasInputAuthority => Runner != null && InputAuthority.IsValid && InputAuthority == Runner.LocalPlayer;
        public bool HasStateAuthority => Runner != null && StateAuthority.IsValid && StateAuthority == Runner.LocalPlayer;

        // In a shared session the request is granted to the asking player, and the others are told.
        public void RequestStateAuthority()
        {
            if (Runner != null)
                Runner.RequestStateAuthority(this);
        }
    }
}
