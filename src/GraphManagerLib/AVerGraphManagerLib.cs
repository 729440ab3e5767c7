/*
 * Declares the managed shapes used to talk to an unmanaged COM graph manager. These are one COM
 * interface with eleven methods and a set of records that the interop marshaler converts field by
 * field, in declaration order, to their unmanaged layouts. Callers fill a record and pass it
 * through a method such as SetSourceManagerParam or GetSourceManagerParam. The larger records nest
 * smaller ones inline, for example REC_PARAM carries one of each encoder record and PREV_PARAM
 * carries a SOURCE_PARAM, so changing a nested struct changes the size and offsets of every record
 * that contains it. Field order, field types and Pack values must therefore match the unmanaged
 * definitions, and a mismatch shows no compile-time error.
 */
namespace GraphManagerLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// The runtime calls a ComImport interface through the unmanaged vtable in declaration order,
    /// so methods here must not be reordered, inserted or removed unless the native interface
    /// changes the same way. The empty TypeIdentifier makes this interface equivalent to any other
    /// embedded copy with the same Guid.
    /// </summary>
    [ComImport, Guid("61CB6301-8879-42C1-A69D-8063F4EDDF28"), TypeIdentifier]
    public interface ISourceManager
    {
        /// <summary>
        /// DispId values matter only when the object is called through IDispatch; vtable calls
        /// ignore them. These methods return void without PreserveSig, so a failing HRESULT from
        /// the native side is raised as an exception instead of being returned.
        /// </summary>
        [DispId(1)]
        void SetSourceManagerParam([In] uint dwParamType, [In] AVSourceManagerParam SourceParam);
        /// <summary>
        /// The struct is passed by reference as both input and output: values set before the call
        /// reach the native side, and the callee's changes are copied back into the caller's
        /// variable when the call returns.
        /// </summary>
        [DispId(2)]
        void GetSourceManagerParam([In] uint dwParamType, [In, Out] ref AVSourceManagerParam pSourceParam);
        /// <summary>
        /// The answer comes back as a 32-bit int through the out parameter, not as a return value.
        /// </summary>
        [DispId(3)]
        void QuerySourceFuncSupported([In] uint dwParamType, out int pbSupport);
        /// <summary>
        /// The file name crosses the boundary as a BSTR that the marshaler allocates for the
        /// duration of the call.
        /// </summary>
        [DispId(4)]
        void CaptureImage([In, MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        [DispId(5)]
        void PowerResume([In] AVSharedInfo ShareInfo);
        [DispId(6)]
        void PowerSuspend();
        [DispId(7)]
        void InitializeCopp();
        [DispId(8)]
        void UnInitializeCopp();
        [DispId(9)]
        void StartCoppSession();
        [DispId(10)]
        void SetPipeSourceID([In] uint unPipeID);
        [DispId(11)]
        void GetPipeSourceID(out uint punPipeID);
    }

    /// <summary>
    /// Pack=8 lets 8-byte fields such as hwndPreviewWindow sit on 8-byte boundaries, so the
    /// marshaler may insert padding after a preceding 4-byte field. The unmanaged struct must use
    /// the same packing.
    /// </summary>
    [Guid("EE532A85-EBB4-407F-B4A2-EAA1AF75A673"), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.PREV_PARAM"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct PREV_PARAM
    {
        public int bInfTeeFilter;
        /// <summary>
        /// SourcePrevParam is embedded inline, not by pointer, so its full size sits inside this
        /// struct, and any change to SOURCE_PARAM moves every later field here.
        /// </summary>
        public SOURCE_PARAM SourcePrevParam;
        public int bReserved;
        /// <summary>
        /// Each BStr string is marshaled as a pointer to a BSTR in a pointer-sized slot, so this
        /// struct is larger in a 64-bit process than in a 32-bit one.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrInputAudioDevice;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrFilePath;
        public int bSpeedTestMode;
        /// <summary>
        /// Declared as long, the window handle takes eight bytes in both 32- and 64-bit processes,
        /// so a 32-bit handle value has to be widened into it.
        /// </summary>
        public long hwndPreviewWindow;
        public int bEnableHdrPreview;
    }

    /// <summary>
    /// Eleven uint fields come first (44 bytes), then two BSTR pointers. Under Pack=8 the first
    /// pointer starts at offset 44 in a 32-bit process and is padded to offset 48 in a 64-bit one.
    /// </summary>
    [Guid("B1003638-CD84-4552-B9CC-29FECA10C226"), StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.REC_AVIParam")]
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

    /// <summary>
    /// The 26 leading uint fields occupy offsets 0 to 103, so MetaData starts at offset 104.
    /// nQualityLevel follows the array, aligned to four bytes under Pack=4.
    /// </summary>
    [Guid("B3CFAC39-DF8E-44E7-BFB4-5FE0F12721F7"), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.REC_H264Param"), StructLayout(LayoutKind.Sequential, Pack=4)]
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
        /// ByValArray embeds the array in the struct, not as a pointer, so the layout reserves a
        /// fixed block of 0x1f (31) elements whatever length the managed array has.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x1f, ArraySubType=(UnmanagedType) 80)]
        public byte[] MetaData;
        public uint nQualityLevel;
        public uint nPresetConfig;
    }

    /// <summary>
    /// Four uint fields give a fixed 16-byte layout with no padding.
    /// </summary>
    [Guid("96AA656A-FDFC-493F-A9CC-21D8C961A393"), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.REC_MP3Param"), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct REC_MP3Param
    {
        public uint nAudio_SampleRate;
        public uint nAudio_BitRate;
        public uint nAudio_Mode;
        public uint nAudio_Channel;
    }

    /// <summary>
    /// Embeds avi, mp3, h264, ts and wmf inline one after another, so all five are marshaled on
    /// every call and each needs contents the marshaler accepts, even when only one of them is
    /// used.
    /// </summary>
    [Guid("9BA21D06-D823-46B7-AC54-21484042A7C3"), StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.REC_PARAM")]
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
        /// <summary>
        /// Each nested record keeps its own internal packing, so the Pack=4 records that follow are
        /// laid out inside with 4-byte alignment while this outer struct places them under its
        /// Pack=8 rules.
        /// </summary>
        public REC_AVIParam avi;
        public REC_MP3Param mp3;
        public REC_H264Param h264;
        public REC_TSParam ts;
        public REC_WMFParam wmf;
        public uint nRecordSourceFormat;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDeviceName;
        public int bIsOptimalProfile;
        public int bEnableResetPts;
        public int bHasAudio;
        public int bNeedAudioResampler;
        public int bForceHdr;
    }

    [Guid("D59079B4-E109-4C09-B31D-984E80B88C6B"), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.REC_TSParam"), StructLayout(LayoutKind.Sequential, Pack=4)]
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

    [Guid("FC219EA7-A36F-4789-A5D0-1B5D0CE17B08"), StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.REC_WMFParam")]
    public struct REC_WMFParam
    {
        /// <summary>
        /// A Guid is 16 bytes, so this record is one 16-byte block.
        /// </summary>
        public Guid guidProfile;
    }

    /// <summary>
    /// Two 64-bit values give a 16-byte record with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("96126AE0-60C2-4069-9B9E-4905120A9D6A"), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.SBE_CUTOFF_POSITION_NODE")]
    public struct SBE_CUTOFF_POSITION_NODE
    {
        public long llStartTime;
        public long llStopTime;
    }

    [TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.SBE_MP4REC_PARAM"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct SBE_MP4REC_PARAM
    {
        public AVMSBE_MP4FILE_INFO mp4Info;
        /// <summary>
        /// The marshaler copies only the IntPtr value and does not follow it, so the caller must
        /// place the list in unmanaged memory and keep it valid for the call. Its count travels
        /// separately in nMergeSegmentSize. The IntPtr also makes the struct's size differ between
        /// 32- and 64-bit processes.
        /// </summary>
        public IntPtr pMergeSegmentsList;
        public uint nMergeSegmentSize;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrFileName;
        public int bStreamScope;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAudioDevice;
        public int bTimeShiftRecord;
        /// <summary>
        /// Under Pack=8 this long is aligned to eight bytes, so four bytes of padding follow
        /// bTimeShiftRecord whenever that int ends on a 4-byte boundary.
        /// </summary>
        public long nStartPosition;
    }

    /// <summary>
    /// Starts with two BSTR pointers, then a run of 4-byte fields with two more BSTRs in the
    /// middle. It is embedded in PREV_PARAM, so any field change here also shifts that struct's
    /// layout.
    /// </summary>
    [Guid("8122735F-9647-42AA-98CE-275BFA265936"), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.SOURCE_PARAM"), StructLayout(LayoutKind.Sequential, Pack=8)]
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
    /// Every named value except AUTO occupies its own bit, from 1 up to 0x1000, plus 0x100000 for
    /// UNKNOWN, so values can be OR-ed together and stay separable: YUY2 | NV12 is 1 | 8 = 9. AUTO
    /// is 0 and cannot be found by a bit test. The enum has no Flags attribute, so ToString on such
    /// a combination prints the number 9.
    /// </summary>
    [TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.SOURCE_VIDEO_FORMAT"), Guid("0E60CF41-299E-4CDE-A41E-0CBC74D0D68D")]
    public enum SOURCE_VIDEO_FORMAT
    {
        SOURCE_FORMAT_AUTO = 0,
        SOURCE_FORMAT_YUY2 = 1,
        SOURCE_FORMAT_H264 = 2,
        SOURCE_FORMAT_MJPG = 4,
        SOURCE_FORMAT_NV12 = 8,
        SOURCE_FORMAT_RGB32 = 0x10,
        SOURCE_FORMAT_ARGB = 0x20,
        SOURCE_FORMAT_TS = 0x40,
        SOURCE_FORMAT_YV12 = 0x80,
        SOURCE_FORMAT_RGB24 = 0x100,
        SOURCE_FORMAT_I420 = 0x200,
        SOURCE_FORMAT_UYVY = 0x400,
        SOURCE_FORMAT_P010 = 0x800,
        SOURCE_FORMAT_P210 = 0x1000,
        SOURCE_FORMAT_UNKNOWN = 0x100000
    }

    /// <summary>
    /// Shares many fields with REC_PARAM but carries only the H.264 record inline and adds stream
    /// target strings, so the two structs are not interchangeable.
    /// </summary>
    [Guid("74D17535-7BC6-4206-9486-505BC255D8F7"), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.STREAM_PARAM"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct STREAM_PARAM
    {
        public uint style;
        public uint dwHwEncoderType;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrStreamKey;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrStreamURL;
        /// <summary>
        /// Each field whose name ends in Array is a single BSTR, not an array; this declaration
        /// does not define how several entries would be held in it.
        /// </summary>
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
        public REC_H264Param h264;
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
    /// Three doubles (24 bytes) followed by two ints (8 bytes) give a 32-byte record with no
    /// padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("F6A9B1CC-031C-4CD7-B7B9-12B934F14AE9"), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.STREAM_TRANSPORT_INFO_AP")]
    public struct STREAM_TRANSPORT_INFO_AP
    {
        public double fSendBitrate;
        public double fReceiveBitrate;
        public double fVideoBitrate;
        public int nBufferSize;
        public int nCurrentAvailableBufferSize;
    }

    /// <summary>
    /// bIsDesktopAudio, lFrameRate and dwHwEncoderType fill offsets 0 to 11. The first BSTR pointer
    /// then starts at 12 in a 32-bit process and is padded to 16 in a 64-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.TIMESHIFT_PARAM"), Guid("D43F971D-4511-48E3-8048-45676AC2DF5A")]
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
    /// Four ints make the 16-byte left, top, right, bottom layout of the Win32 RECT; it is embedded
    /// inline in AVM_DTVCAP_OUTPUTSETTINGS.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("7b8ec46d-7ce5-4d58-92e6-e00102d78252", "GraphManagerLib.tagRECT")]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
