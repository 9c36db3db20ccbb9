/*
 * Wraps a string for Fusion as a serializable surrogate. DataProperty gets and sets the public
 * Data field, and the surrogate is paired with the StringReaderWriter type.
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
  internal unsafe class StringSurrogate : Fusion.Internal.UnityValueSurrogate<System.String, StringReaderWriter> {
    public System.String Data;
    
    public override System.String DataProperty {
      get {
        return Data;
      }
      set {
        Data = value;
      }
    }
  }
}
