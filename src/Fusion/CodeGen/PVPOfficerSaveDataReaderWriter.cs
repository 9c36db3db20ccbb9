/*
 * Reads and writes PVPOfficerSaveData values in a raw Fusion buffer, copying each one as a whole
 * struct into its own 88-byte slot. It is paired with a lazily created shared instance, and no
 * surrogate class is declared alongside it.
 */
using System.Runtime.CompilerServices;
using Fusion;
using Fusion.Internal;
using Fusion.Photon.Realtime;
using Fusion.Sockets;

namespace Fusion.CodeGen {
  using static Fusion.NetworkBehaviour;

  internal unsafe struct PVPOfficerSaveDataReaderWriter : IElementReaderWriter<global::PVPOfficerSaveData> {
    public static IElementReaderWriter<global::PVPOfficerSaveData> Instance;
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public global::PVPOfficerSaveData Read(byte* data, int index) {
      // Each element occupies 88 bytes, so index 2 starts at byte 176.
      return *(global::PVPOfficerSaveData*)(data + index * 88);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Write(byte* data, int index, global::PVPOfficerSaveData val) {
      *(global::PVPOfficerSaveData*)(data + index * 88) = val;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetElementWordCount() {
      // Twenty-two words of 4 bytes each equal the 88-byte stride.
      return 22;
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IElementReaderWriter<global::PVPOfficerSaveData> GetInstance() {
      if (Instance == null) {
        Instance = new PVPOfficerSaveDataReaderWriter();
      }
      return Instance;
    }
  }
}
