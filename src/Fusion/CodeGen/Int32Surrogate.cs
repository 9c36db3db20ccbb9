/*
 * Lets Fusion network a 32-bit integer. Int32Surrogate holds the value in the serializable Data
 * field behind DataProperty. Int32ReaderWriter reads and writes ints in a raw buffer, one 4-byte
 * word per element.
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
  internal unsafe class Int32Surrogate : Fusion.Internal.UnityValueSurrogate<System.Int32, Int32ReaderWriter> {
    public System.Int32 Data;
    
    public override System.Int32 DataProperty {
      get {
        return Data;
      }
      set {
        Data = value;
      }
    }
  }
  
  
  internal unsafe struct Int32ReaderWriter : IElementReaderWriter<System.Int32> {
    public static IElementReaderWriter<System.Int32> Instance;
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public System.Int32 Read(byte* data, int index) {
      // An int exactly fills its 4-byte slot, so index 3 reads bytes 12 through 15.
      return *(int*)(data + index * 4);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Write(byte* data, int index, System.Int32 val) {
      *(int*)(data + index * 4) = val;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetElementWordCount() {
      // One word per element, matching the 4-byte stride of Read and Write.
      return 1;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IElementReaderWriter<System.Int32> GetInstance() {
      if (Instance == null) {
        Instance = new Int32ReaderWriter();
      }
      return Instance;
    }
  }
}
