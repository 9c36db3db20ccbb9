/*
 * Lets Fusion network a Unity Color. ColorSurrogate holds the value in the serializable Data field
 * behind DataProperty. ColorReaderWriter copies whole Color values to and from a raw buffer, 16
 * bytes per element.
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
  internal unsafe class ColorSurrogate : Fusion.Internal.UnityValueSurrogate<UnityEngine.Color, ColorReaderWriter> {
    public UnityEngine.Color Data;
    
    public override UnityEngine.Color DataProperty {
      get {
        return Data;
      }
      set {
        Data = value;
      }
    }
  }
  
  
  internal unsafe struct ColorReaderWriter : IElementReaderWriter<UnityEngine.Color> {
    public static IElementReaderWriter<UnityEngine.Color> Instance;
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public UnityEngine.Color Read(byte* data, int index) {
      // Each element is 16 bytes, so index 2 starts at byte 32; the four float channels are copied
      // together as one struct.
      return *(UnityEngine.Color*)(data + index * 16);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Write(byte* data, int index, UnityEngine.Color val) {
      *(UnityEngine.Color*)(data + index * 16) = val;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetElementWordCount() {
      // Four 4-byte words, matching the 16-byte stride used by Read and Write.
      return 4;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IElementReaderWriter<UnityEngine.Color> GetInstance() {
      if (Instance == null) {
        Instance = new ColorReaderWriter();
      }
      return Instance;
    }
  }
}
