/*
 * Declares three Fusion network structs, each an explicit-layout block of 4-byte int words. Each
 * struct's Data field sits at offset 0 and is a nested buffer type whose StructLayout Size sets
 * the block length. The NetworkStructWeaved argument equals that length in words: 4 bytes gives 1,
 * 68 gives 17, 16 gives 4. The private int fields lie over later words of the same buffer, so
 * writing one changes the matching bytes of Data. NonSerialized keeps those fields out of
 * serialization, so only Data carries the bytes.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Fusion;

	namespace Fusion.CodeGen {

	[NetworkStructWeaved(1)]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	[Serializable]
	internal unsafe struct _Mockup_Nested2_Network_Struct : Fusion.INetworkStruct {
	/// <summary>
	/// Covers bytes 0 to 3, which is the whole 4-byte struct.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffsetAttribute(0)]
	public _Mockup_Nested2_Network_Struct.FixedArray Data;
		/// <summary>
		/// Fixed Size Buffer
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		[UnsafeValueType]
		public unsafe struct FixedArray {
			/// <summary>
			/// Size = 4 fixes the buffer at exactly this one int.
			/// </summary>
			int FixedElementField;
		}
	}
	}
	namespace Fusion.CodeGen {

	[NetworkStructWeaved(17)]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	[Serializable]
	internal unsafe struct _Mockup_Nested0_Network_Struct : Fusion.INetworkStruct {
	[System.Runtime.InteropServices.FieldOffsetAttribute(0)]
	public _Mockup_Nested0_Network_Struct.FixedArray Data;
	/// <summary>
	/// Lies over Data's second word; each _n sits at byte 4n, up to _16 at byte 64.
	/// </summary>
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(4)]
	private int _1;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(8)]
	private int _2;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(12)]
	private int _3;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(16)]
	private int _4;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(20)]
	private int _5;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(24)]
	private int _6;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(28)]
	private int _7;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(32)]
	private int _8;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(36)]
	private int _9;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(40)]
	private int _10;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(44)]
	private int _11;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(48)]
	private int _12;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(52)]
	private int _13;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(56)]
	private int _14;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(60)]
	private int _15;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(64)]
	private int _16;
		/// <summary>
		/// Fixed Size Buffer
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 68)]
		[UnsafeValueType]
		public unsafe struct FixedArray {
			/// <summary>
			/// Size = 68 pads this single int field out to 17 words, matching
			/// NetworkStructWeaved(17).
			/// </summary>
			int FixedElementField;
		}
	}
	}
	namespace Fusion.CodeGen {

	[NetworkStructWeaved(4)]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	[Serializable]
	internal unsafe struct _Mockup_Nested1_Network_Struct : Fusion.INetworkStruct {
	[System.Runtime.InteropServices.FieldOffsetAttribute(0)]
	public _Mockup_Nested1_Network_Struct.FixedArray Data;
	/// <summary>
	/// Lies over bytes 4 to 7 of Data; _2 and _3 follow at 8 and 12, filling the 16-byte buffer.
	/// </summary>
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(4)]
	private int _1;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(8)]
	private int _2;
	[NonSerialized]
	[System.Runtime.InteropServices.FieldOffsetAttribute(12)]
	private int _3;
		/// <summary>
		/// Fixed Size Buffer
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 16)]
		[UnsafeValueType]
		public unsafe struct FixedArray {
			int FixedElementField;
		}
	}
}
