/*
 * Mirrors, in managed code, the structs, enumerations and two COM interfaces shared with a native
 * COM component, so each field's type, order and packing must match the native definition exactly.
 * The structs use sequential layout with Pack 4 or Pack 8, and every string field marshals as a
 * BSTR pointer. Several structs nest others by value: REC_PARAM holds the AVI, MP3, H.264, TS and
 * WMF blocks inline, PREV_PARAM holds a SOURCE_PARAM and STREAM_PARAM holds a REC_H264Param, so
 * resizing an inner struct shifts every later offset of the outer one. The interfaces take these
 * structs in by value or fill them through out parameters.
 */
namespace RECentralServiceLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Four uints in a row make a 16-byte struct with no padding. Height comes before width here,
    /// so fill it by field name. The Guid attribute gives the COM identity, while TypeIdentifier's
    /// scope and name let the runtime treat this type as equivalent to a same-named type in another
    /// assembly.
    /// </summary>
    [Guid("B12D4231-122E-4B6C-9068-27E61C4BF64E"), StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_FPS_RANGE")]
    public struct AV_FPS_RANGE
    {
        public uint ulHeight;
        public uint ulWidth;
        public uint ulMaxFps;
        public uint ulMinFps;
    }

    /// <summary>
    /// Three ints, 12 bytes, in the order range, max, min; that order is part of the layout, so
    /// keep it even though it reads oddly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), Guid("9C942749-1F6E-4EFC-8E10-C3D3BA1E9677"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_HW_ADO")]
    public struct AV_HW_ADO
    {
        public int lRange;
        public int lMax;
        public int lMin;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_HW_ENCODE_CODEC"), Guid("E51DF402-5902-4228-BE12-3788ED47E829")]
    public struct AV_HW_ENCODE_CODEC
    {
        public int nEncoder;
        /// <summary>
        /// Unsigned, so a value with the top bit set reads as a large positive number rather than a
        /// negative one.
        /// </summary>
        public uint dwAvailableHwEncodeCodec;
    }

    [Guid("2B4C2263-357C-4382-BC04-B4E96C411005"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_HW_ENCODE_PROPERTY"), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct AV_HW_ENCODE_PROPERTY
    {
        public int nEncoder;
        public int nCodecType;
        /// <summary>
        /// Enums marshal as their underlying int, so this field takes four bytes and the struct
        /// stays at eight 4-byte fields, 32 bytes.
        /// </summary>
        public RECentralServiceLib.AV_HW_ENCODE_PROPERTY_FLAG nPropertyFlag;
        public uint dwAvailableBitDepth;
        public uint dwAvailableProfile;
        public uint dwMaxWidth;
        public uint dwMaxHeight;
        public uint dwSupportFormat;
    }

    /// <summary>
    /// Members are listed out of numeric order (0, 2, 1); only the explicit numbers reach native
    /// code, so keep each value when reordering or adding members.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_HW_ENCODE_PROPERTY_FLAG"), Guid("D27BA12A-3BEC-4450-81B3-1B748C69477F")]
    public enum AV_HW_ENCODE_PROPERTY_FLAG
    {
        ENCODE_BIT_DEPTH = 0,
        ENCODE_MAX_RESOLUTION = 2,
        ENCODE_PROFILE = 1
    }

    [Guid("9BCB8D0A-CA84-4806-8F22-4E985728B80F"), StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_VIDEO_BR_RANGE")]
    public struct AV_VIDEO_BR_RANGE
    {
        public int lMaxBitRate;
        public int lMinBitRate;
    }

    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_VIDEO_INFO"), StructLayout(LayoutKind.Sequential, Pack=4), Guid("81BB1401-1FDA-489F-AFCE-B55ACA886409")]
    public struct AV_VIDEO_INFO
    {
        /// <summary>
        /// Fields prefixed b are plain 4-byte ints rather than bool, which keeps each slot the same
        /// size as its neighbours; the eight fields make 32 bytes.
        /// </summary>
        public int bProgressive;
        public int lFrameRate;
        public int lWidth;
        public int lHeight;
        public int lSignalStatus;
        public int nColorInfo;
        public int bHdr;
        public int bVrr;
    }

    /// <summary>
    /// The four members are whole structs laid inline in declared order, so this struct's size is
    /// the sum of theirs plus any Pack 8 alignment padding.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.DESKTOP_CAP_PARAM"), StructLayout(LayoutKind.Sequential, Pack=8), Guid("57815052-F105-43D4-8E15-808E98F14D05")]
    public struct DESKTOP_CAP_PARAM
    {
        public AVM_DTVCAP_PRCSINFO PrcsInfo;
        public AVM_DTVCAP_OUTPUTSETTINGS VideoFormat;
        public AVM_DTACAP_OUTPUTSETTINGS AudioFormat;
        public AVM_DTACAP_DEVICEINFO AudioDevInfo;
    }

    /// <summary>
    /// A COM interface with no InterfaceType attribute: calls go through vtable slots in
    /// declaration order, so reordering methods breaks them, while the DispIds serve late-bound
    /// callers. The methods have no PreserveSig, so a failing HRESULT surfaces as an exception
    /// instead of a return value.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("93AD9DBC-2779-4CB6-BE28-3ECABF88A89D")]
    public interface IDeviceCreater
    {
        [DispId(2)]
        void GetDeviceInfoCount(out int pnCount);
        /// <summary>
        /// The device record is copied back by value into the caller's struct when the call
        /// returns.
        /// </summary>
        [DispId(3)]
        void GetDeviceInfoByIndex([In] int nIndex, out RECentralServiceLib.AVER_DEVICE_CONTROL_INFO pDeviceCtrl);
        /// <summary>
        /// Reports through three out values: the int flag and two BSTRs, which the marshaler turns
        /// into managed strings and frees after the call.
        /// </summary>
        [DispId(4)]
        void isDeviceOccupiedByProcess([In, MarshalAs(UnmanagedType.BStr)] string strDisplayName, out int pbIsDeviceOccupied, [MarshalAs(UnmanagedType.BStr)] out string strProcessName, [MarshalAs(UnmanagedType.BStr)] out string strPackagedProcessList);
    }

    [ComImport, Guid("5F2683DE-C25D-481A-8E86-EF4BB811252A"), TypeIdentifier]
    public interface ISourceGraphCtrl
    {
        /// <summary>
        /// The parameter struct goes in by value, so native code gets a copy and its BSTR fields
        /// are allocated for the call only. The window handle is a 64-bit long even in a 32-bit
        /// process, so widen it, for example with IntPtr.ToInt64, before passing it.
        /// </summary>
        [DispId(1)]
        void StartSbeMp4Record([In, MarshalAs(UnmanagedType.BStr)] string bstrDeviceName, [In] RECentralServiceLib.SBE_MP4REC_PARAM mp4RecInfo, [In] long lhwnd, [In] int lMsg);
        [DispId(2)]
        void CloseSbeMp4RecordGraph();
        [DispId(3)]
        void GetSbeRecordProgress(out uint pdwProgress);
        /// <summary>
        /// The state arrives as a 32-bit number cast to SBE_RECORDING_STATE without checks, so a
        /// number outside 0 to 3 comes through as an unnamed enum value.
        /// </summary>
        [DispId(4)]
        void GetGraphState(out RECentralServiceLib.SBE_RECORDING_STATE nState);
        /// <summary>
        /// The node travels by value; changes made afterwards to the caller's copy do not reach the
        /// native side.
        /// </summary>
        [DispId(5)]
        void InsertSBEMp4RecordNode([In] RECentralServiceLib.SBE_CUTOFF_POSITION_NODE RecordNode);
    }

    /// <summary>
    /// Pack 8 matters here: on a 64-bit process bInfTeeFilter ends at offset 4 and the first BSTR
    /// of SourcePrevParam aligns to 8, whereas Pack 4 would put it at 4 and shift every later
    /// field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("EE532A85-EBB4-407F-B4A2-EAA1AF75A673"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.PREV_PARAM")]
    public struct PREV_PARAM
    {
        public int bInfTeeFilter;
        public RECentralServiceLib.SOURCE_PARAM SourcePrevParam;
        public int bReserved;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrInputAudioDevice;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrFilePath;
        public int bSpeedTestMode;
        /// <summary>
        /// Stored as a long, 8 bytes, whatever the process bitness.
        /// </summary>
        public long hwndPreviewWindow;
        public int bEnableHdrPreview;
    }

    /// <summary>
    /// Pack 8 although REC_H264Param uses Pack 4; on a 64-bit process the eleven uints end at
    /// offset 44 and bstrVideoEncoderName starts at 48.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.REC_AVIParam"), Guid("B1003638-CD84-4552-B9CC-29FECA10C226"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct REC_AVIParam
    {
        public uint nVideo_Width;
        public uint nVideo_Height;
        public uint nVideo_FrameRate;
        public uint nAudio_SampleRate;
        public uint nAudio_Bits;
        public uint nAudio_Channel;
        public uint nVideoEncoder_Quality;
        public uint nAudioEncoder_SampleRate;
        public uint nAudioEncoder_Bits;
        public uint nAudioEncoder_Channel;
        public uint nAudioEncoder_BytesPerSec;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrVideoEncoderName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAudioEncoderName;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4), Guid("B3CFAC39-DF8E-44E7-BFB4-5FE0F12721F7"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.REC_H264Param")]
    public struct REC_H264Param
    {
        public uint nVideo_Width;
        public uint nVideo_Height;
        public uint nVideo_Profile;
        public uint nVideo_Level;
        public uint nVideo_Format;
        public uint nVideo_RcMode;
        public uint nVideo_RcAverageBitrate;
        public uint nVideo_RcMaxBitrate;
        public uint nVideo_EntropyCodingMode;
        public uint nVideo_SourceFrameRate;
        public uint nVideo_TargetFrameRate;
        public uint nVideo_AutoAspectRatio;
        public uint nVideo_AspectRatio;
        public uint nVideo_GopLength;
        public uint nAudio_SamplingFrequency;
        public uint nAudio_MpegVersion;
        public uint nAudio_EncodeMode;
        public uint nAudio_EncodeValue;
        public uint nAudio_FreqCutUsed;
        public uint nAudio_BandWidth;
        public uint nAudio_Channel;
        public uint nMux_InputStreamType;
        public uint nMux_Format;
        public uint nUseDownScale;
        public uint nCodec;
        public uint nVideo_BitDepth;
        /// <summary>
        /// Marshaled inline as a fixed block of 31 elements between nVideo_BitDepth and
        /// nQualityLevel, so the length set by SizeConst decides where the last two fields sit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType=(UnmanagedType)80, SizeConst=0x1f)]
        public byte[] MetaData;
        public uint nQualityLevel;
        public uint nPresetConfig;
    }

    [Guid("96AA656A-FDFC-493F-A9CC-21D8C961A393"), StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.REC_MP3Param")]
    public struct REC_MP3Param
    {
        public uint nAudio_SampleRate;
        public uint nAudio_BitRate;
        public uint nAudio_Mode;
        public uint nAudio_Channel;
    }

    /// <summary>
    /// Holds the AVI, MP3, H.264, TS and WMF parameter blocks inline all at once, so a change to
    /// any of those structs shifts every field from nRecordSourceFormat on.
    /// </summary>
    [Guid("9BA21D06-D823-46B7-AC54-21484042A7C3"), StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.REC_PARAM")]
    public struct REC_PARAM
    {
        public uint style;
        public uint dwHwEncoderType;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrFileName;
        public int bReserved;
        public int lFrameRate;
        public int lAudioSourceSamplerate;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAudioDevice;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrSoundCard;
        public int bDeskTopAudioMode;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrInputAudioDevice;
        public uint nSourceWidth;
        public uint nSourceHeight;
        public uint nSourceFrameRate;
        public RECentralServiceLib.REC_AVIParam avi;
        public RECentralServiceLib.REC_MP3Param mp3;
        public RECentralServiceLib.REC_H264Param h264;
        public RECentralServiceLib.REC_TSParam ts;
        public RECentralServiceLib.REC_WMFParam wmf;
        public uint nRecordSourceFormat;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDeviceName;
        public int bIsOptimalProfile;
        public int bEnableResetPts;
        public int bHasAudio;
        public int bNeedAudioResampler;
        public int bForceHdr;
    }

    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.REC_TSParam"), Guid("D59079B4-E109-4C09-B31D-984E80B88C6B"), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct REC_TSParam
    {
        public uint nVideo_Width;
        public uint nVideo_Height;
        public uint nVideo_GopLength;
        public uint nVideo_RcMode;
        public uint nVideo_Profile;
        public uint nVideo_Level;
        public uint nVideo_RcAverageBitrate;
        public uint nVideo_RcMaxBitrate;
        public uint nAudio_EncodeValue;
        public uint nAudio_Channel;
    }

    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.REC_WMFParam"), Guid("FC219EA7-A36F-4789-A5D0-1B5D0CE17B08"), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct REC_WMFParam
    {
        /// <summary>
        /// A Guid is 16 bytes laid inline, so this struct is exactly 16 bytes.
        /// </summary>
        public System.Guid guidProfile;
    }

    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.SBE_CUTOFF_POSITION_NODE"), Guid("96126AE0-60C2-4069-9B9E-4905120A9D6A"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct SBE_CUTOFF_POSITION_NODE
    {
        /// <summary>
        /// Two 64-bit values; with Pack 8 the node is 16 bytes.
        /// </summary>
        public long llStartTime;
        public long llStopTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("14FF7105-C8F3-4EE1-9E4D-3115993DE0C3"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.SBE_MP4REC_PARAM")]
    public struct SBE_MP4REC_PARAM
    {
        public RECentralServiceLib.AVMSBE_MP4FILE_INFO mp4Info;
        /// <summary>
        /// A raw pointer: the marshaler copies only its address, so whatever memory it points to
        /// stays the caller's to allocate, keep alive across the call and free.
        /// </summary>
        public System.IntPtr pMergeSegmentsList;
        public uint nMergeSegmentSize;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrFileName;
        public int bStreamScope;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAudioDevice;
        public int bTimeShiftRecord;
        public long nStartPosition;
    }

    /// <summary>
    /// No explicit values, so UNKNOWN is 0, RECORDING 1, COMPLETED 2 and FAILED 3; inserting a
    /// member renumbers the ones after it.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.SBE_RECORDING_STATE"), Guid("D5699ECB-5C2C-4B70-A91E-CABFE9A151F0")]
    public enum SBE_RECORDING_STATE
    {
        UNKNOWN,
        RECORDING,
        COMPLETED,
        FAILED
    }

    /// <summary>
    /// BSTRs sit among the ints, so Pack 8 adds padding on 64-bit processes: the eleven 4-byte
    /// fields from bIsProgressive to bDeskTopAudioMode run from offset 16 to 60, and bstrSoundCard
    /// starts at 64.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.SOURCE_PARAM"), Guid("8122735F-9647-42AA-98CE-275BFA265936")]
    public struct SOURCE_PARAM
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMemoryName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMutexName;
        public int bIsProgressive;
        public int bEnableScaler;
        public int bConnectWaveEffect;
        public int bMute;
        public int lVPID;
        public int lAPID;
        public int lWidth;
        public int lHeight;
        public int lColorFormula;
        public uint dwVideoBitRate;
        public int bDeskTopAudioMode;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrSoundCard;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAudioDevice;
        public int lBitDepth;
        public uint dwEncoderType;
        public uint nPipeId;
        public int bScreenCapture;
        public uint dwPipFrameRate;
        public int lProfile;
        public int lLevel;
        public int lFrameRate;
        public int lGop;
        public uint dwAudioBitRate;
        public int lAudioSampleRate;
        public int bAudioAlreadyBuild;
    }

    /// <summary>
    /// Carries only the H.264 block inline, unlike REC_PARAM; each of the array-named fields is
    /// still a single BSTR.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("74D17535-7BC6-4206-9486-505BC255D8F7"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.STREAM_PARAM")]
    public struct STREAM_PARAM
    {
        public uint style;
        public uint dwHwEncoderType;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrStreamKey;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrStreamURL;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrSenderIdArray;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrStreamKeyArray;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrStreamUrlArray;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrFileName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrReserved;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrInputAudioDevice;
        public int bRecordStream;
        public int lFrameRate;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAudioDevice;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrSoundCard;
        public int bDeskTopAudioMode;
        public uint nSourceWidth;
        public uint nSourceHeight;
        public uint nSourceFrameRate;
        public RECentralServiceLib.REC_H264Param h264;
        public uint nRecordSourceFormat;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDeviceName;
        public int bIsOptimalProfile;
        public int bEnableResetPts;
        public uint nStreamGraphID;
        public int bNeedAudioResampler;
        public int bForceHdr;
    }

    /// <summary>
    /// Height comes before width here, the reverse of REC_TSParam and REC_H264Param, so assign
    /// these by name.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.TIMESHIFT_PARAM"), Guid("D43F971D-4511-48E3-8048-45676AC2DF5A"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TIMESHIFT_PARAM
    {
        public int bIsDesktopAudio;
        public int lFrameRate;
        public uint dwHwEncoderType;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAudioDevice;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrBackingFolder;
        public uint dwFileDuration;
        public uint dwFileCount;
        public uint nVideo_Height;
        public uint nVideo_Width;
        public uint nVideo_RcAverageBitrate;
        public uint nAudio_EncodeValue;
        public uint ulGopLength;
        public uint ulProfile;
        public uint ulLevel;
        public uint ulEncodeMode;
        public uint nSourceFrameRate;
        public uint nRecordSourceFormat;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDeviceName;
        public int bIsOptimalProfile;
        public uint nAudio_Channel;
        public int bNeedAudioResampler;
    }

    /// <summary>
    /// Four ints, 16 bytes, in left, top, right, bottom order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.tagRECT")]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
