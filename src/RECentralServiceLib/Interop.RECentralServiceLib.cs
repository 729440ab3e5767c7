/*
 * Declares managed records exchanged with a native service over COM: device descriptions, desktop
 * capture settings, time-shift file positions and the sink manager's large parameter block. Each
 * struct is marshaled field by field in declaration order with the packing given in its
 * StructLayout. The TypeIdentifier scope and name make each type equivalent to any other embedded
 * copy with the same pair. AVGraphParam and AVSinkManagerParam hold other records inline, so their
 * size and offsets depend on every nested type, and reordering or retyping a field breaks the
 * match with the native definition without a compile-time error.
 */
namespace RECentralServiceLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Four BSTR pointers lead the record, so the int and uint fields after them start at offset 16
    /// in a 32-bit process and at offset 32 in a 64-bit one.
    /// </summary>
    [Guid("3D7F7678-53C2-49B7-BDB7-034B1162D011"), StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVER_DEVICE_CONTROL_INFO")]
    public struct AVER_DEVICE_CONTROL_INFO
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDisplayName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDeviceName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDriverName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrPnpID;
        public int bIsAVerCapDevice;
        public uint dwHWInfo;
        public int nVideoOutPinCount;
    }

    /// <summary>
    /// Holds every parameter record inline, so one instance carries recording, streaming,
    /// time-shift, preview, desktop capture and source settings at once, and the whole block is
    /// marshaled each time it is passed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("2AB3E8A7-54B0-42F2-BEEF-CD35EFE3FB24"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVGraphParam")]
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

    [Guid("6C636791-72E6-422B-AA46-9C422D0D16ED"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVMSBE_MP4FILE_INFO"), StructLayout(LayoutKind.Sequential, Pack=8)]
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
    /// Two longs (16 bytes) and five uints (20 bytes) make 36 bytes of data, which Pack=8 rounds up
    /// to a 40-byte size because of the long fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVMSBE_TSFILE_INFO")]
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

    [Guid("AB54F756-EE74-4A9C-A450-3A0447F15F1C"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVM_DTACAP_DEVICEINFO"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct AVM_DTACAP_DEVICEINFO
    {
        /// <summary>
        /// dwVersion is followed by a BSTR pointer, which in a 64-bit process is aligned to offset
        /// 8, leaving four bytes of padding.
        /// </summary>
        public uint dwVersion;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrWasapiId;
        public Guid guidDirectsoundId;
    }

    /// <summary>
    /// Six 4-byte fields under Pack=4 give a fixed 24-byte record.
    /// </summary>
    [Guid("846B086C-193B-429C-A8F9-0B10ABA7B885"), StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVM_DTACAP_OUTPUTSETTINGS")]
    public struct AVM_DTACAP_OUTPUTSETTINGS
    {
        public uint dwVersion;
        public uint dwCaptureMode;
        public int bUseDefault;
        public uint dwChannels;
        public uint dwBitsPerSample;
        public uint dwSamplingRate;
    }

    /// <summary>
    /// The layout totals 56 bytes: two uints (8), the inline tagRECT (16), four uints (16) and four
    /// ints (16).
    /// </summary>
    [Guid("05E7E58B-27CD-4D7A-BD74-0EC3BD3D1CA9"), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVM_DTVCAP_OUTPUTSETTINGS"), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct AVM_DTVCAP_OUTPUTSETTINGS
    {
        public uint dwVersion;
        public uint dwFrameRate;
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
    /// lpWindow is declared as long, so it takes eight bytes in either process bitness and is
    /// aligned to an 8-byte boundary under Pack=8.
    /// </summary>
    [Guid("3E199C75-56E8-46A0-8C9C-69B6AA345348"), StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVM_DTVCAP_PRCSINFO")]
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

    /// <summary>
    /// Three uints give a 12-byte record.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVSbeBackingInfo"), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct AVSbeBackingInfo
    {
        public uint dwMin;
        public uint dwMax;
        public uint dwSeconds;
    }

    /// <summary>
    /// A long at offset 0 and two uints at offsets 8 and 12 give a 16-byte record.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVSbeReceiveDataInfo"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct AVSbeReceiveDataInfo
    {
        public long llDataLength;
        public uint dwStart;
        public uint dwEnd;
    }

    /// <summary>
    /// Nests several smaller records inline between scalar fields, so a size change to any of them
    /// moves every later field, including llResolution and the encoder records at the end.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AVSinkManagerParam"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct AVSinkManagerParam
    {
        public int nVideoSource;
        public int nAudioSource;
        /// <summary>
        /// This single byte sits at offset 8 after the two ints, and the next int is aligned to
        /// offset 12, leaving three padding bytes; the native side must also declare it as one
        /// byte.
        /// </summary>
        public byte ulEdidMode;
        public int ulHWColorRange;
        public int lAudioVol;
        public AV_COLOR_CTRL colorCtrl;
        public int lStabilize;
        public AV_HW_ADO hwAudioInfo;
        public uint ulColorVer;
        public AV_VIDEO_INFO videoInfo;
        public AV_AUDIO_INFO AudioInfo;
        public int nFWVersion;
        public AV_VIDEO_BR_RANGE videoBRateRange;
        public AV_AUDIO_BR_RANGE audioBRateRange;
        public AV_FPS_RANGE FpsRange;
        /// <summary>
        /// As a 64-bit field under Pack=8, llResolution is aligned to an 8-byte boundary, which may
        /// add padding after the preceding range record.
        /// </summary>
        public long llResolution;
        public uint dwRecordForamt;
        public uint dwAvailableHwEncoder;
        public AV_HW_ENCODE_CODEC AvailableHwEncodeCodec;
        public AV_HW_ENCODE_PROPERTY AvailableHwEncodeProperty;
    }

    /// <summary>
    /// lMaxBitRate comes before lMinBitRate, so the maximum is at offset 0 and the minimum at
    /// offset 4.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_AUDIO_BR_RANGE"), StructLayout(LayoutKind.Sequential, Pack=4), Guid("6331512E-CC05-4022-B248-53B108E2AC38")]
    public struct AV_AUDIO_BR_RANGE
    {
        public int lMaxBitRate;
        public int lMinBitRate;
    }

    /// <summary>
    /// Four 4-byte fields give a 16-byte record.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_AUDIO_INFO"), StructLayout(LayoutKind.Sequential, Pack=4), Guid("8F4F1A26-25FE-49A1-94E9-0A574CA6BC24")]
    public struct AV_AUDIO_INFO
    {
        public uint ulSampleRate;
        public uint ulChannels;
        public uint ulBits;
        public int bIsDolby;
    }

    /// <summary>
    /// Seven ints give a 28-byte record, with lMin, lMax, lSteppingDelta and lDefault following
    /// lProperty, lValue and lFlags in that order.
    /// </summary>
    [TypeIdentifier("1c5bc9cc-7490-42dc-b360-c133f736f35e", "RECentralServiceLib.AV_COLOR_CTRL"), StructLayout(LayoutKind.Sequential, Pack=4), Guid("78CE86F4-10FE-4EFF-960E-813DF6A4D90A")]
    public struct AV_COLOR_CTRL
    {
        public int lProperty;
        public int lValue;
        public int lFlags;
        public int lMin;
        public int lMax;
        public int lSteppingDelta;
        public int lDefault;
    }
}
