/*
 * Declares the managed side of a COM boundary with a graph server: coclass interfaces for creating
 * its sink, source and single-graph objects, the sequential structs exchanged with it, and enums
 * whose values come from Controllayer.DeviceParam and Controllayer.GraphManagerParam constants.
 * The structs carry no logic. Their field order, field types and Pack values fix the native memory
 * layout, so reordering, retyping or adding a field changes what the other side reads. Several
 * enum groups reuse one set of parameter constants under different names, so a value can be cast
 * from one group to another and keep its meaning.
 */
namespace GraphManagerLib
{
    using System;
    using System.Runtime.InteropServices;
    using Controllayer.GraphManagerParam;

    #region Coclasses

    /// <summary>
    /// Because the interface is ComImport and names a CoClass, new SinkControl() creates a
    /// GraphServer.SinkControl instance and returns it through this interface; every callable
    /// member comes from ISinkGraph.
    /// </summary>
    [ComImport, Guid("1F5E766F-9A63-417D-8113-E7414F7C6251"), CoClass(typeof(GraphServer.SinkControl))]
    public interface SinkControl : ISinkGraph
    {
    }

    /// <summary>
    /// Same pattern as SinkControl: new SourceControl() creates GraphServer.SourceControl and
    /// exposes ISourceGraph.
    /// </summary>
    [ComImport, Guid("BDE9056D-B88E-4F6B-A527-4D9FBC3C67DC"), CoClass(typeof(GraphServer.SourceControl))]
    public interface SourceControl : ISourceGraph
    {
    }

    /// <summary>
    /// new SingleControl() creates GraphServer.SingleControl and exposes ISingleGraphControl.
    /// </summary>
    [ComImport, Guid("CD81C4F7-849F-4C2C-AC10-B6E483AD610F"), CoClass(typeof(GraphServer.SingleControl))]
    public interface SingleControl : ISingleGraphControl
    {
    }

    #endregion

    #region Structures

    /// <summary>
    /// Each string is marshalled as a BSTR pointer, so the struct holds three pointers: 24 bytes in
    /// a 64-bit process, 12 in a 32-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVDeviceInfo
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDisplayName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDeviceName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrPnpID;
    }

    /// <summary>
    /// Same fields in the same order as AVSinkManagerParam but without ulEdidMode and ulColorVer,
    /// so the two structs differ in size and offsets and cannot be reinterpreted as each other.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVSingleDeviceParam
    {
        public int nVideoSource;
        public int nAudioSource;
        public int ulHWColorRange;
        public int lAudioVol;
        public AV_COLOR_CTRL colorCtrl;
        public int lStabilize;
        public AV_HW_ADO hwAudioInfo;
        public AV_VIDEO_INFO VideoInfo;
        public AV_AUDIO_INFO AudioInfo;
        public int nFWVersion;
        public AV_VIDEO_BR_RANGE videoBRateRange;
        public AV_AUDIO_BR_RANGE audioBRateRange;
        public AV_FPS_RANGE FpsRange;
        /// <summary>
        /// An 8-byte field under Pack 8, so padding may be inserted before it, depending on the
        /// sizes of the preceding nested structs.
        /// </summary>
        public long llResolution;
        public uint dwRecordForamt;
        public uint dwAvailableHwEncoder;
        public AV_HW_ENCODE_CODEC AvailableHwEncodeCodec;
        public AV_HW_ENCODE_PROPERTY AvailableHwEncodeProperty;
    }

    /// <summary>
    /// Five 4-byte ints with no padding, 20 bytes; the b-prefixed fields are ints, so they cross
    /// the boundary as 4-byte values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVSingleFilterParam
    {
        public int bAspectRatio;
        public int bWaveAnalyze;
        public int nWaveVol;
        public int bMute;
        public int nSampleStrength;
    }

    /// <summary>
    /// Offsets trace as llCurrentPos at 0, the four ints at 8, 12, 16 and 20, and llDuration at 24,
    /// giving 32 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVSourceManagerParam
    {
        public long llCurrentPos;
        public int bEnableASPR;
        public int bEnableWaveAnalyze;
        public int nWaveVol;
        public int bMute;
        public long llDuration;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVSharedInfo
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMemoryName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMutexName;
    }

    /// <summary>
    /// The Guid takes 16 bytes and the five 4-byte fields end at 36, so the name array starts at
    /// offset 36 and the struct is 296 bytes; no field needs 8-byte alignment, so Pack 8 adds
    /// nothing here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AV_AUDIO_DATA
    {
        public Guid guidSocket;
        public int bUseOriginal;
        public uint dwAudioType;
        public uint dwChannels;
        public uint dwSamplingRate;
        public uint dwBitsPerSample;
        /// <summary>
        /// The name is carried as raw bytes inline in the struct; no character encoding is
        /// declared, so turning it into text is left to the caller.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] byDeviceName;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AV_AUDIO_STREAM
    {
        public Guid guidSocket;
    }

    /// <summary>
    /// One BSTR pointer followed by three inline 32-byte arrays: 8 + 96 = 104 bytes in a 64-bit
    /// process, 4 + 96 = 100 in a 32-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVER_UVC_DEVICE_INFO
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDisplayName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] bySerialNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] byFWVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] byPackageFWVersion;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AVER_AUDIO_MIXER_DATA
    {
        public uint dwOutputType;
        public uint dwSourceVol;
        public uint dwExternalVol;
    }

    #endregion

    #region Same layout as RECentralServiceLib

    /// <summary>
    /// The Guid attribute gives this struct an identity as a COM record type; the six nested
    /// parameter structs after nPipeId are embedded by value in declaration order.
    /// </summary>
    [Guid("2AB3E8A7-54B0-42F2-BEEF-CD35EFE3FB24"), StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVGraphParam
    {
        public uint nPipeId;
        public REC_PARAM recParam;
        public STREAM_PARAM streamParam;
        public TIMESHIFT_PARAM tsParam;
        public PREV_PARAM prevParam;
        public DESKTOP_CAP_PARAM dtParam;
        public SOURCE_PARAM SourceParam;
    }

    /// <summary>
    /// Starts with the same two BSTR fields as AVSharedInfo and adds two 4-byte bit-rate fields.
    /// </summary>
    [Guid("6C636791-72E6-422B-AA46-9C422D0D16ED"), StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVMSBE_MP4FILE_INFO
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMemoryName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMutexName;
        public uint dwAudioBitRate;
        public uint dwVideoBitRate;
    }

    /// <summary>
    /// Two 8-byte times and five 4-byte fields reach 36 bytes; Pack 8 rounds the size up to 40, so
    /// the longs stay 8-byte aligned in arrays of this struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVMSBE_TSFILE_INFO
    {
        public long llStartTime;
        public long llStopTime;
        public uint dwFlags;
        public uint dwStartFileIndex;
        public uint dwStartFileOffset;
        public uint dwStopFileIndex;
        public uint dwStopFileOffset;
    }

    /// <summary>
    /// In a 64-bit process dwVersion is followed by 4 padding bytes so the BSTR pointers start at
    /// 8, which leaves the Guid at 24 and a size of 40 bytes; in a 32-bit process there is no
    /// padding and the size is 28.
    /// </summary>
    [Guid("AB54F756-EE74-4A9C-A450-3A0447F15F1C"), StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVM_DTACAP_DEVICEINFO
    {
        public uint dwVersion;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrWasapiId;
        public Guid guidDirectsoundId;
    }

    [Guid("846B086C-193B-429C-A8F9-0B10ABA7B885"), StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AVM_DTACAP_OUTPUTSETTINGS
    {
        public uint dwVersion;
        public uint dwCaptureMode;
        public int bUseDefault;
        public uint dwChannels;
        public uint dwBitsPerSample;
        public uint dwSamplingRate;
    }

    [Guid("05E7E58B-27CD-4D7A-BD74-0EC3BD3D1CA9"), StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AVM_DTVCAP_OUTPUTSETTINGS
    {
        public uint dwVersion;
        public uint dwFrameRate;
        /// <summary>
        /// tagRECT is embedded by value between dwFrameRate and dwWidth, so any change to its
        /// definition shifts every later field.
        /// </summary>
        public tagRECT rcClipRect;
        public uint dwWidth;
        public uint dwHeight;
        public uint dwAspectRatioX;
        public uint dwAspectRatioY;
        public int bOverlayCursor;
        public int bShowHooked;
        public int bLockFps;
        public int bCapLayeredWindow;
    }

    /// <summary>
    /// lpWindow is a long, so it takes 8 bytes in every process. Tracing 64-bit: the BSTR sits at 8
    /// and dwWidth, dwHeight and dwProcessType at 16, 20 and 24; 4 padding bytes then put lpWindow
    /// at 32, for 40 bytes. In 32-bit, lpWindow lands at 24 and the size is 32.
    /// </summary>
    [Guid("3E199C75-56E8-46A0-8C9C-69B6AA345348"), StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVM_DTVCAP_PRCSINFO
    {
        public uint dwVersion;
        public uint dwProcessId;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrName;
        public uint dwWidth;
        public uint dwHeight;
        public uint dwProcessType;
        public long lpWindow;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AVSbeBackingInfo
    {
        public uint dwMin;
        public uint dwMax;
        public uint dwSeconds;
    }

    /// <summary>
    /// llDataLength at 0 and the two 4-byte fields at 8 and 12 give 16 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVSbeReceiveDataInfo
    {
        public long llDataLength;
        public uint dwStart;
        public uint dwEnd;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AVSinkManagerParam
    {
        public int nVideoSource;
        public int nAudioSource;
        /// <summary>
        /// A single byte between two ints sits at offset 8 and is followed by 3 padding bytes, so
        /// ulHWColorRange starts at 12.
        /// </summary>
        public byte ulEdidMode;
        public int ulHWColorRange;
        public int lAudioVol;
        public AV_COLOR_CTRL colorCtrl;
        public int lStabilize;
        public AV_HW_ADO hwAudioInfo;
        /// <summary>
        /// Present here but not in AVSingleDeviceParam, so every later field sits at a different
        /// offset in the two structs.
        /// </summary>
        public uint ulColorVer;
        public AV_VIDEO_INFO VideoInfo;
        public AV_AUDIO_INFO AudioInfo;
        public int nFWVersion;
        public AV_VIDEO_BR_RANGE videoBRateRange;
        public AV_AUDIO_BR_RANGE audioBRateRange;
        public AV_FPS_RANGE FpsRange;
        public long llResolution;
        public uint dwRecordForamt;
        public uint dwAvailableHwEncoder;
        public AV_HW_ENCODE_CODEC AvailableHwEncodeCodec;
        public AV_HW_ENCODE_PROPERTY AvailableHwEncodeProperty;
    }

    [Guid("6331512E-CC05-4022-B248-53B108E2AC38"), StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_AUDIO_BR_RANGE
    {
        /// <summary>
        /// Maximum comes before minimum; swapping the fields would swap the values the native side
        /// reads.
        /// </summary>
        public int lMaxBitRate;
        public int lMinBitRate;
    }

    /// <summary>
    /// Four 4-byte fields, 16 bytes; bIsDolby is an int flag.
    /// </summary>
    [Guid("8F4F1A26-25FE-49A1-94E9-0A574CA6BC24"), StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_AUDIO_INFO
    {
        public uint ulSampleRate;
        public uint ulChannels;
        public uint ulBits;
        public int bIsDolby;
    }

    #endregion

    #region Enumerations

    /// <summary>
    /// Each member copies its value from Controllayer.DeviceParam.AVER_DEVICE_CAP, so casting
    /// between the two enums keeps the meaning, and a change to that enum changes these values at
    /// the next build.
    /// </summary>
    public enum AVER_DEVICE_CAP
    {
        AVerHWCap_HDMI = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_HDMI,
        AVerHWCap_COMPONENT = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_COMPONENT,
        AVerHWCap_VGA = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_VGA,
        AVerHWCap_AudioIn = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_AudioIn,
        AVerHWCap_ComponentLR = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_ComponentLR,
        AVerHWCap_SOUNDCARD = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_SOUNDCARD,
        AVerHWCap_HWENCODE = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_HWENCODE,
        AVerHWCap_RAWDATA_OUT = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_RAWDATA_OUT,
        AVerHWCap_HDMI_COLOR = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_HDMI_COLOR,
        AVerHWCap_COLOR_RANGE = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_COLOR_RANGE,
        AVerHWCap_DTA_CAPTURE = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_DTA_CAPTURE,
        AVerHWCap_ONEPC_COMPONENT = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_ONEPC_COMPONENT,
        AVerSWCap_SCREEN_CAP = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerSWCap_SCREEN_CAP,
        AVerSWCap_PIP_CAP = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerSWCap_PIP_CAP,
        ThirdParty_WEBCAM_CAP = Controllayer.DeviceParam.AVER_DEVICE_CAP.ThirdParty_WEBCAM_CAP,
        AVerHWCap_DTA_DEVICE = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_DTA_DEVICE,
        AVerHWCap_UVC_DEVICE = Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_UVC_DEVICE,
    }

    public enum AVER_PROPERTY_PAGE_TYPE
    {
        PROPERTY_CAPTURE = 0,
        PROPERTY_PIN,
    }

    /// <summary>
    /// Members are bits: AV_AUDIO_DEVICE_ALL is 0x01 | 0x02 = 0x03, so a value of ALL also passes a
    /// bitwise test for either single device but is not equal to either.
    /// </summary>
    [Flags]
    public enum AV_AUDIO_DEVICE
    {
        AV_AUDIO_DEVICE_HDMI = 0x01,
        AV_AUDIO_DEVICE_LINEIN = 0x02,
        AV_AUDIO_DEVICE_ALL = AV_AUDIO_DEVICE_HDMI | AV_AUDIO_DEVICE_LINEIN,
    }

    public enum AVER_FUNCTION_SUPPORT
    {
        FUNCTION_CROSSBAR = 0,
    }

    public enum AVER_HDMI_COLOR_INFO
    {
        AVER_HDMI_COLOR_RGB_LIMIT = 0,
        AVER_HDMI_COLOR_RGB_FULL,
    }

    public enum AVER_DEFAULT_LED_STATUS
    {
        AVER_DEFAULT_RAINBOW_FLASH_1x_PERIOD = 0,
    }

    public enum AVER_LED_SETTING_TYPE
    {
    }

    public enum AVER_MIRROR_COMMAND
    {
    }

    // 0:none / 1 : right / 2 : left / 3 : up / 4 : down / 5 : boarcast (PIP_SLAVE_INFO.stImmediateVideoMirrorStatus)
    public enum AVER_VIDEO_MIRROR_STATUS
    {
        /// <summary>
        /// Later members take implicit consecutive values, so inserting a member in the middle
        /// renumbers every member after it.
        /// </summary>
        AVER_VIDEO_MIRROR_NONE = 0,
        AVER_VIDEO_MIRROR_RIGHT,
        AVER_VIDEO_MIRROR_LEFT,
        AVER_VIDEO_MIRROR_UP,
        AVER_VIDEO_MIRROR_DOWN,
        AVER_VIDEO_MIRROR_BROADCAST,
    }

    public enum AVER_GRAPH_TYPE
    {
        AV_STREAM_BUP = Controllayer.GraphManagerParam.AVGraphMode.GRAPH_REC,    // the backup record sub-graph of a stream (CDStateStream)
        AV_MP3_RECORD = 0x100,
    }

    /// <summary>
    /// Each member aliases an AVER_SINK_PARAM value. RENDERDEVICE_MANAGER_METHOD below aliases the
    /// same values under AD_ names, so PROPERTY_VIDEO_SOURCE and AD_SOURCE both equal
    /// AVSNM_VDO_SRC, and a value cast from one enum to the other keeps its meaning.
    /// </summary>
    public enum DeviceProperty : uint
    {
        PROPERTY_VIDEO_SOURCE = AVER_SINK_PARAM.AVSNM_VDO_SRC,
        PROPERTY_AUDIO_SOURCE = AVER_SINK_PARAM.AVSNM_ADO_SRC,
        PROPERTY_COLOR_RANGE = AVER_SINK_PARAM.AVSNM_HW_COLOR_RANGE,
        PROPERTY_AUDIO_VOLUME = AVER_SINK_PARAM.AVSNM_ADO_VOL,
        PROPERTY_COLOR_CONTROL = AVER_SINK_PARAM.AVSNM_COLOR_CTRL,
        PROPERTY_STABILIZER = AVER_SINK_PARAM.AVSNM_STABILIZE,
        PROPERTY_AUDIO_VOLUME_RANGE = AVER_SINK_PARAM.AVSNM_HW_ADO,
        PROPERTY_VIDEOINFO = AVER_SINK_PARAM.AVSNM_VDO_INFO,
        PROPERTY_PRV_VIDEOINFO = AVER_SINK_PARAM.AVSNM_PRE_VDO_INFO,
        PROPERTY_AUDIO_SAMPLERATE = AVER_SINK_PARAM.AVSNM_ADO_INFO,
        PROPERTY_PRV_AUDIO_SAMPLERATE = AVER_SINK_PARAM.AVSNM_PRE_ADO_INFO,
        PROPERTY_FIRMWAREVERSION = AVER_SINK_PARAM.AVSNM_FW_VER,
        PROPERTY_VIDEO_BITRATE_RANGE = AVER_SINK_PARAM.AVSNM_VDO_BR_RANGE,
        PROPERTY_AUDIO_BITRATE_RANGE = AVER_SINK_PARAM.AVSNM_ADO_BR_RANGE,
        PROPERTY_FPS = AVER_SINK_PARAM.AVSNM_FPS,
        PROPERTY_RESOLUTION = AVER_SINK_PARAM.AVSNM_RESOLUTION,
        QUERY_SCALER_ENABLE = AVER_SINK_PARAM.AVSNM_SCALER,
        QUERY_PREV_SCALER_ENABLE = AVER_SINK_PARAM.AVSNM_PRE_SCALER,
        QUERY_DEVICE_RUNNNIG = AVER_SINK_PARAM.AVSNM_DEV_RUNNING,
        PROPERTY_RECORD_FORMAT = AVER_SINK_PARAM.AVSNM_RECORD_FORMAT,
        PROPERTY_ORIGINAL_VIDEOINFO = AVER_SINK_PARAM.AVSNM_ORG_VDO_INFO,
        PROPERTY_AVALIABLE_HW_ENCODER = AVER_SINK_PARAM.AVSNM_AVAILABLE_HW_ENCODER,
        PROPERTY_AVAILABLE_HW_ENCODE_CODEC = AVER_SINK_PARAM.AVSNM_AVAILABLE_HW_ENCODE_CODEC,
        PROPERTY_AVAILABLE_HW_ENCODE_PROPERTY = AVER_SINK_PARAM.AVSNM_AVAILABLE_HW_ENCODE_PROPERTY,
    }

    /// <summary>
    /// Has no member for AVSNM_HW_COLOR_RANGE, AVSNM_VDO_INFO or AVSNM_FW_VER, so casting those
    /// DeviceProperty values to this type gives unnamed enum values.
    /// </summary>
    public enum RENDERDEVICE_MANAGER_METHOD : uint
    {
        AD_SOURCE = AVER_SINK_PARAM.AVSNM_VDO_SRC,
        AD_AUDIO_SOURCE = AVER_SINK_PARAM.AVSNM_ADO_SRC,
        AD_CONTROL = AVER_SINK_PARAM.AVSNM_ADO_VOL,
        AD_COLOR_CONTROL = AVER_SINK_PARAM.AVSNM_COLOR_CTRL,
        AD_FILTER_SETTING = AVER_SINK_PARAM.AVSNM_STABILIZE,
        AD_AUDIO_VOL_RANGE = AVER_SINK_PARAM.AVSNM_HW_ADO,
        AD_PREVIOUS_VIDEO_INFO = AVER_SINK_PARAM.AVSNM_PRE_VDO_INFO,
        AD_AUDIO_INFO = AVER_SINK_PARAM.AVSNM_ADO_INFO,
        AD_PREVIOUS_AUDIO_INFO = AVER_SINK_PARAM.AVSNM_PRE_ADO_INFO,
        AD_VIDEO_BR_RANGE = AVER_SINK_PARAM.AVSNM_VDO_BR_RANGE,
        AD_AUDIO_BR_RANGE = AVER_SINK_PARAM.AVSNM_ADO_BR_RANGE,
        AD_FRAME_RATE_RANGE = AVER_SINK_PARAM.AVSNM_FPS,
        AD_RESOLUTION = AVER_SINK_PARAM.AVSNM_RESOLUTION,
        AD_SCALER_ENABLE = AVER_SINK_PARAM.AVSNM_SCALER,
        AD_PREVIOUS_SCALER_ENABLE = AVER_SINK_PARAM.AVSNM_PRE_SCALER,
        AD_IS_VIDEO_OPENED = AVER_SINK_PARAM.AVSNM_DEV_RUNNING,
        AD_RECORD_FORMAT = AVER_SINK_PARAM.AVSNM_RECORD_FORMAT,
        AD_ORIGINAL_VIDEO_INFO = AVER_SINK_PARAM.AVSNM_ORG_VDO_INFO,
        AD_ENCODER = AVER_SINK_PARAM.AVSNM_AVAILABLE_HW_ENCODER,
        AD_CODEC = AVER_SINK_PARAM.AVSNM_AVAILABLE_HW_ENCODE_CODEC,
        AD_PROPERTY = AVER_SINK_PARAM.AVSNM_AVAILABLE_HW_ENCODE_PROPERTY,
    }

    /// <summary>
    /// VEFilterProperty and KS_SOURCE_MANAGER_METHOD both alias AVER_SOURCE_PARAM values; only this
    /// enum names AVSRM_WAVE_SAMPLE.
    /// </summary>
    public enum VEFilterProperty : uint
    {
        PROPERTY_FILTER = AVER_SOURCE_PARAM.AVSRM_ASPR,
        PROPERTY_WAVE_ANALYZE = AVER_SOURCE_PARAM.AVSRM_WAVE_STATE,
        PROPERTY_WAVE_VOLUME = AVER_SOURCE_PARAM.AVSRM_WAVE_VOL,
        PROPERTY_WAVE_MUTE = AVER_SOURCE_PARAM.AVSRM_ADO_MUTE,
        PROPERTY_WAVE_SAMPLE_STRENGTH = AVER_SOURCE_PARAM.AVSRM_WAVE_SAMPLE,
    }

    public enum KS_SOURCE_MANAGER_METHOD : uint
    {
        AS_ASPECTRATIO = AVER_SOURCE_PARAM.AVSRM_ASPR,
        AS_ENABLE_WAVE_ANALYZE = AVER_SOURCE_PARAM.AVSRM_WAVE_STATE,
        AS_WAVE_VOL = AVER_SOURCE_PARAM.AVSRM_WAVE_VOL,
        AS_WAVE_MUTE = AVER_SOURCE_PARAM.AVSRM_ADO_MUTE,
    }

    public enum SOURCE_PARAM_ID : uint
    {
        SOURCE_PARAM_ID_AUDIO_MUTE = AVER_SOURCE_PARAM.AVSRM_ADO_MUTE,
    }

    public enum AVM_DTACAP_OUTPUTSETTING_MODE : uint
    {
        AVM_DTAC_MODE_NO = 0,
        AVM_DTAC_MODE_USER,
    }

    /// <summary>
    /// Only 0 and 2 are named; a value of 1 still casts to this type but matches neither member.
    /// </summary>
    public enum VideoSignalStatus
    {
        AVER_SIGNAL_UNLOCKED = 0,
        AVER_SIGNAL_LOCKED = 2,
    }

    public enum REC_STYLE : uint
    {
        REC_STYLE_PMT = 0,
    }

    [Flags]
    public enum AV_ERROR_CODE : uint
    {
        AV_INFO_NET_DOWN = 0x01,
    }

    public enum AVCOPP_CONNECT_TYPE
    {
    }

    public enum AVCOPP_HDCP_KEY
    {
    }

    public enum AVCOPP_PROTECT_TYPE
    {
    }

    public enum AVCOPP_PROTECT_LEVEL
    {
    }

    public static class EMFNodeRole
    {
        /// <summary>
        /// As a const int in a static class, it compares with int values without a cast; it takes
        /// the value of AVGraphMode.GRAPH_SBE_SNK and follows it at each build.
        /// </summary>
        public const int EMFNR_DTV_MP4 = (int)AVGraphMode.GRAPH_SBE_SNK;
    }

    #endregion
}
