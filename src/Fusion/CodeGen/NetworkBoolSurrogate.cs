/*
 * Lets Fusion network a NetworkBool. NetworkBoolSurrogate holds the value in the serializable Data
 * field behind DataProperty. NetworkBoolReaderWriter copies whole NetworkBool values to and from a
 * raw buffer, one 4-byte word per element.
 */
using System;
using System.Runtime.CompilerServices;
using Fusion;
using Fusion.Internal;
using Fusion.Photon.Realtime;
using Fusion.Sockets;

namespace Fusion.CodeGen {
  using static Fusion.NetworkBehaviour;

  [System.SerializableAttribute()]
  internal unsafe class NetworkBoolSurrogate : Fusion.Internal.UnityValueSurrogate<Fusion.NetworkBool, NetworkBoolReaderWriter> {
    public Fusion.NetworkBool Data;
    
    public override Fusion.NetworkBool DataProperty {
      get {
        return Data;
      }
      set {
        Data = value;
      }
    }
  }
  
  
  internal unsafe struct NetworkBoolReaderWriter : IElementReaderWriter<Fusion.NetworkBool> {
    public static IElementReaderWriter<Fusion.NetworkBool> Instance;
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Fusion.NetworkBool Read(byte* data, int index) {
      // The value is copied as a whole NetworkBool struct rather than a single byte, at a 4-byte
      // stride, so index 2 starts at byte 8.
      return *(Fusion.NetworkBool*)(data + index * 4);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Write(byte* data, int index, Fusion.NetworkBool val) {
      *(Fusion.NetworkBool*)(data + index * 4) = val;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetElementWordCount() {
      return 1;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IElementReaderWriter<Fusion.NetworkBool> GetInstance() {
      if (Instance == null) {
        // Created once and kept boxed in the static field, so later calls return the same object.
        Instance = new NetworkBoolReaderWriter();
      }
      return Instance;
    }
  }
}
