/*
 * Lets Fusion network a 16-bit integer. Int16Surrogate holds the value in the serializable Data
 * field behind DataProperty. Int16ReaderWriter reads and writes shorts in a raw buffer, one 4-byte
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
  internal unsafe class Int16Surrogate : Fusion.Internal.UnityValueSurrogate<System.Int16, Int16ReaderWriter> {
    public System.Int16 Data;
    
    public override System.Int16 DataProperty {
      get {
        return Data;
      }
      set {
        Data = value;
      }
    }
  }
  
  
  internal unsafe struct Int16ReaderWriter : IElementReaderWriter<System.Int16> {
    public static IElementReaderWriter<System.Int16> Instance;
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public System.Int16 Read(byte* data, int index) {
      // A short fills only the first two bytes of its 4-byte slot, so index 5 reads the short at
      // byte 20.
      return *(short*)(data + index * 4);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Write(byte* data, int index, System.Int16 val) {
      *(short*)(data + index * 4) = val;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetElementWordCount() {
      // One word per element, even though a short needs only half of it.
      return 1;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IElementReaderWriter<System.Int16> GetInstance() {
      if (Instance == null) {
        Instance = new Int16ReaderWriter();
      }
      return Instance;
    }
  }
}
