// Stand-in for Photon Fusion's value types: PlayerRef, NetworkId, NetworkBool, networked collections, prediction keys and the interfaces structs and inputs implement.
using System;
using System.Collections.Generic;

namespace Fusion
{
    public interface INetworkStruct { }

    public interface INetworkInput { }

    [Serializable]
    public struct PlayerRef : IEquatable<PlayerRef>
    {
        // The player id plus one, so the default value is no player.
        readonly int _raw;

        internal PlayerRef(int playerId) { _raw = playerId + 1; }

        internal static PlayerRef None => default;
        internal static PlayerRef FromEncoded(int raw) => new PlayerRef(raw - 1);
        internal bool IsValid => _raw > 0;
        public int RawEncoded => _raw;

        public static implicit operator int(PlayerRef player) => player._raw - 1;
        public static bool operator ==(PlayerRef a, PlayerRef b) => a._raw == b._raw;
        public static bool operator !=(PlayerRef a, PlayerRef b) => a._raw != b._raw;
        public bool Equals(PlayerRef other) => _raw == other._raw;
        public override bool Equals(object obj) => obj is PlayerRef p && p._raw == _raw;
        public override int GetHashCode() => _raw;
        public override string ToString() => IsValid ? $"[Player:{_raw - 1}]" : "[Player:None]";
    }

    [Serializable]
    public struct NetworkId : IEquatable<NetworkId>
    {
        readonly uint _raw;

        internal NetworkId(uint raw) { _raw = raw; }

        internal uint Raw => _raw;

        public static bool operator ==(NetworkId a, NetworkId b) => a._raw == b._raw;
        public static bool operator !=(NetworkId a, NetworkId b) => a._raw != b._raw;
        public bool Equals(NetworkId other) => _raw == other._raw;
        public override bool Equals(object obj) => obj is NetworkId id && id._raw == _raw;
        public override int GetHashCode() => (int)_raw;
        public override string ToString() => $"[Id:{_raw}]";
    }

    [Serializable]
    public struct NetworkBool : IEquatable<NetworkBool>
    {
        readonly int _value;

        internal NetworkBool(bool value) { _value = value ? 1 : 0; }

        public static implicit operator bool(NetworkBool value) => value._value != 0;
        public static implicit operator NetworkBool(bool value) => new NetworkBool(value);
        public bool Equals(NetworkBool other) => (_value != 0) == (other._value != 0);
        public override bool Equals(object obj) => obj is NetworkBool b && Equals(b);
        public override int GetHashCode() => _value != 0 ? 1 : 0;
        public override string ToString() => (_value != 0).ToString();
    }

    public struct NetworkObjectPredictionKey
    {
        public byte Byte0;
        public byte Byte1;
    }

    // A networked collection's items, as the session carries them.
    internal interface INetworkCollection
    {
        System.Collections.IList Items { get; }
        Type ElementType { get; }
    }

    // Fixed-length networked array; copies share the same storage, as views of one buffer do.
    public struct NetworkArray<T> : INetworkCollection
    {
        readonly T[] _items;

        internal NetworkArray(int length) { _items = new T[length]; }

        System.Collections.IList INetworkCollection.Items => _items;
        Type INetworkCollection.ElementType => typeof(T);

        public int Length => _items == null ? 0 : _items.Length;
        /// <summary>
        /// The indexer only reads in this stub, so writes must go through Set. Fusion's
        /// NetworkArray indexer can also set.
        /// </summary>
        public T this[int index] => _items[index];
        public void Set(int index, T value) { _items[index] = value; }
    }

    // Networked list of at most Capacity items; copies share the same storage.
    public struct NetworkLinkedList<T> : INetworkCollection
    {
        /// <summary>
        /// Only Count, the indexer and Clear exist here, so nothing can be added to the list
        /// through this stub. Fusion's NetworkLinkedList also has Add, Remove and Contains.
        /// </summary>
        readonly List<T> _items;

        internal NetworkLinkedList(int capacity) { _items = new List<T>(capacity); }

        System.Collections.IList INetworkCollection.Items => _items;
        Type INetworkCollection.ElementType => typeof(T);

        public int Count => _items == null ? 0 : _items.Count;
        public T this[int index] => _items[index];
        public void Clear() { _items?.Clear(); }
    }
}
