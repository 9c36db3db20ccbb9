/// <summary>
/// Audio enums in Wwise's Ak naming, covering positioning, devices, banks, buses, metering and
/// channel layouts; some are plain sequences and others are bit flags combined with |.
/// </summary>
public enum Ak3DPositionType
{
	AK_3DPositionType_Emitter = 0,
	AK_3DPositionType_EmitterWithAutomation = 1,
	AK_3DPositionType_ListenerWithAutomation = 2,
}
public enum AkActionOnEventType
{
	AkActionOnEventType_Stop = 0,
	AkActionOnEventType_Pause = 1,
	AkActionOnEventType_Resume = 2,
	AkActionOnEventType_Break = 3,
	AkActionOnEventType_ReleaseEnvelope = 4,
}
public enum Ak3DSpatializationMode
{
	AK_SpatializationMode_None = 0,
	AK_SpatializationMode_PositionOnly = 1,
	AK_SpatializationMode_PositionAndOrientation = 2,
}
public enum AkAudioAPI
{
    /// <summary>
    /// Single bits 1, 2 and 4; Default ORs them to 7, so it includes every API listed here.
    /// </summary>
    AkAPI_Wasapi = (1 << 0),
    AkAPI_XAudio2 = (1 << 1),
    AkAPI_DirectSound = (1 << 2),
    AkAPI_Default = AkAPI_Wasapi | AkAPI_XAudio2 | AkAPI_DirectSound,
}
public enum AkAudioDeviceState
{
	AkDeviceState_Unknown = 0,
	AkDeviceState_Active = 1,
	AkDeviceState_Disabled = 2,
	AkDeviceState_NotPresent = 4,
	AkDeviceState_Unplugged = 8,
	/// <summary>
	/// Unknown is 0 and the other states are bits, so All is 15; with no [Flags] attribute, an
	/// unnamed combination such as 3 prints as "3" from ToString.
	/// </summary>
	AkDeviceState_All = 1 | 2 | 4 | 8,
}
public enum AkBankContent
{
	AkBankContent_StructureOnly, // Only the structure section, HIRC, of the bank file is loaded.
	AkBankContent_All, // The entire bank file is loaded.
}
public enum AkBusHierarchyFlags
{
	AkBusHierarchy_Primary = 1 << 0,
	AkBusHierarchy_Secondary = 1 << 1,
	/// <summary>
	/// IsMaster sits at bit 7, value 128, leaving bits 2 to 6 unused between it and Secondary.
	/// </summary>
	AkBusHierarchy_IsMaster = 1 << 7,
}
public enum AkChannelConfigType
{
	AK_ChannelConfigType_Anonymous = 0, // Anonymous speaker setup
	AK_ChannelConfigType_Standard   = 1, // Setup with standard speaker configuration
	AK_ChannelConfigType_Ambisonic  = 2, // Ambisonics setup
}
public enum AkChannelOrdering
{
    ChannelOrdering_Standard, /// SMPTE ordering for standard channel configurations.
	ChannelOrdering_RunTime /// Wwise ordering for anonymous channel groupings.
}
public enum AkFloorPlane
{
	AkFloorPlane_XZ,
	AkFloorPlane_XY,
	AkFloorPlane_YZ,
	/// <summary>
	/// Default aliases XZ, both 0, so ToString on either value may print either name.
	/// </summary>
	AkFloorPlane_Default = AkFloorPlane_XZ
}
public enum AkGroupType
{
	AkGroupType_Switch,
	AkGroupType_State
}
public enum AkMeteringFlags
{
	AK_NoMetering = 0x00,
	AK_EnableBusMeter_Peak = 0x01,
	AK_EnableBusMeter_TruePeak = 0x02,
	AK_EnableBusMeter_RMS = 0x04,
	/// <summary>
	/// The values skip 0x08, so KPower is 0x10 rather than the next bit after RMS.
	/// </summary>
	AK_EnableBusMeter_KPower = 0x10,
	AK_EnableBusMeter_3DMeter = 0x20
}
public enum AkMonitorErrorLevel
{
	ErrorLevel_Message = 1 << 0,
	ErrorLevel_Error = 1 << 1,
	ErrorLevel_All = ErrorLevel_Message | ErrorLevel_Error
}
public enum AkMultiPositionType
{
	MultiPositionType_SingleSource,
	MultiPositionType_MultiSources,
	/// <summary>
	/// The semicolon after this enum's brace is allowed in C# and has no effect.
	/// </summary>
	MultiPositionType_MultiDirections
};
public enum AkPanningRule
{
	AkPanningRule_Speakers,
	AkPanningRule_Headphones,
}
public enum AkPreparationType
{
	Preparation_Load,
	Preparation_Unload,
	Preparation_LoadAndDecode,
}
public enum AkQueryRTPCValue
{
	RTPCValue_Default,
	RTPCValue_Global,
	RTPCValue_GameObject,
	RTPCValue_PlayingID,
	RTPCValue_Unavailable,
}
public enum AkSourceChannelOrdering
{
	SourceChannelOrdering_Standard, /// SMPTE ordering.
	SourceChannelOrdering_Film, // Film ordering
	SourceChannelOrdering_FuMa // Also known as FuMa channel ordering.
}
public enum AkSpeakerPanningType
{
	AK_DirectSpeakerAssignment,
	AK_BalanceFadeHeight
}
public enum AkConnectionType
{
	ConnectionType_Direct = 0,
	ConnectionType_GameDefSend = 1,
	ConnectionType_UserDefSend = 2,
	ConnectionType_ReflectionsSend = 3
}
public enum AkDiffractionFlags
{
	DiffractionFlags_UseBuiltInParam = 1 << 0,
	DiffractionFlags_UseObstruction = 1 << 1,
	DiffractionFlags_CalcEmitterVirtualPosition = 1 << 3,
	/// <summary>
	/// Bit 1 &lt;&lt; 2 is unused; the default sets bits 0, 1 and 3, giving 1 + 2 + 8 = 11.
	/// </summary>
	DefaultDiffractionFlags = DiffractionFlags_UseBuiltInParam | DiffractionFlags_UseObstruction | DiffractionFlags_CalcEmitterVirtualPosition
}
public enum AkDynamicSequenceType
{
	DynamicSequenceType_SampleAccurate = 0,
	DynamicSequenceType_NormalTransition = 1,
}
