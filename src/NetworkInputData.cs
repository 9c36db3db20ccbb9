using Fusion;
using UnityEngine;

/// <summary>
/// Versus-play input sent each tick: the ship's axes, the mouse direction and the fire button.
/// </summary>
public struct NetworkInputData : INetworkInput
{
    public Vector3 manualDirection;
    public float acceleration;
    public float forwardAxis;
    public float strafingAxis;
    public float turningAxis;
    public NetworkBool isFiringPressed;
}
