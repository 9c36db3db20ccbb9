/*
 * Lets Fusion network a byte field. ByteSurrogate keeps the value in the serializable Data field
 * behind DataProperty. ByteReaderWriter reads and writes byte elements in a raw buffer, giving
 * each element one 4-byte word.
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
  internal unsafe class ByteSurrogate : Fusion.Internal.UnityValueSurrogate<System.Byte, ByteReaderWriter> {
    public System.Byte Data;
    
    public override System.Byte DataProperty {
      get {
        return Data;
      }
      set {
        Data = value;
      }
    }
  }
  
  
  internal unsafe struct ByteReaderWriter : IElementReaderWriter<System.Byte> {
    /// <summary>
    /// Shared instance, created on the first GetInstance call and stored boxed as the interface.
    /// </summary>
    public static IElementReaderWriter<System.Byte> Instance;
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public System.Byte Read(byte* data, int index) {
      // The index is scaled by 4, so index 3 reads data[12]; the other three bytes of each word
      // are left untouched.
      return data[index * 4];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Write(byte* data, int index, System.Byte val) {
      data[index * 4] = val;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetElementWordCount() {
      return 1;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IElementReaderWriter<System.Byte> GetInstance() {
      if (Instance == null) {
        Instance = new ByteReaderWriter();
      }
      return Instance;
    }
  }
}
