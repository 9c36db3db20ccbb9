// Stand-in for Photon Fusion's attributes: [Networked], [Capacity], [Rpc] and its enums, [RpcTarget], [NetworkStructWeaved].
using System;

namespace Fusion
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NetworkedAttribute : Attribute
    {
        // Name of a static method taking Changed<T>, called when the property's value changes.
        public string OnChanged { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CapacityAttribute : Attribute
    {
        public int Length { get; }
        public CapacityAttribute(int length) { Length = length; }
    }

    [Flags]
    public enum RpcSources { StateAuthority = 1, InputAuthority = 2, Proxies = 4, All = StateAuthority | InputAuthority | Proxies }

    [Flags]
    public enum RpcTargets { StateAuthority = 1, InputAuthority = 2, Proxies = 4, All = StateAuthority | InputAuthority | Proxies }

    public enum RpcChannel { Reliable }

    // Who may call the method and on which players its body runs (Rpc.cs sends the call).
    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcSources Sources { get; }
        public RpcTargets Targets { get; }
        public RpcChannel Channel { get; set; }
        public bool InvokeLocal { get; set; } = true;
        public bool InvokeResim { get; set; }
        public bool TickAligned { get; set; } = true;

        public RpcAttribute(RpcSources sources, RpcTargets targets)
        {
            Sources = sources;
            Targets = targets;
        }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class RpcTargetAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Struct)]
    public class NetworkStructWeavedAttribute : Attribute
    {
        public int WordCount { get; }
        public NetworkStructWeavedAttribute(int wordCount) { WordCount = wordCount; }
    }
}
