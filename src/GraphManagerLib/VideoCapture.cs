/*
 * Declares the managed layouts that values take when they cross into a COM capture component. It
 * contains value structs with fixed sequential layout and explicit packing, enums with fixed
 * numeric values, and two dual COM interfaces bound by GUID. There are no method bodies: the
 * runtime builds each call from the interface declaration. It copies [In] structs to native memory
 * and copies ref and out arguments back after the call. Native code reads these types by byte
 * offset, so field order, field types, Pack values and array sizes must match the native side
 * exactly, and interface members must keep their declaration order because it fixes their vtable
 * slots.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GraphManagerLib
{
    /// <summary>
    /// Pack = 4 gives the struct 4-byte alignment. For example, 4 + 4 + 2117 bytes totals 2125,
    /// which is padded to a struct size of 2128.
    /// </summary>
    [Guid("1194D77B-E373-4E59-AA5D-B3E6FDCB6DF6")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CSharpCOPPCrlData
    {
        public uint Version;

        public uint cbCrlData;

        /// <summary>
        /// The array is embedded inline rather than as a pointer, so the marshaler writes exactly
        /// 2117 bytes. A managed array of any other length fails to marshal, so allocate it with
        /// that size before passing the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2117, ArraySubType = (UnmanagedType)80)]
        public byte[] arrCrlbData;
    }

    /// <summary>
    /// The nested CSharpCOPPCrlData is copied inline in full, while pCrlData is only a raw address:
    /// the marshaler neither allocates nor frees the memory it names.
    /// </summary>
    [Guid("DF26789A-CA17-4C71-B57B-49897F69FC99")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AV_COPPDATA
    {
        public uint ulCheckChainResult;

        public AVCOPP_CONNECT_TYPE ConnectorInfo;

        public AVCOPP_HDCP_KEY KeyData;

        public AVCOPP_PROTECT_TYPE ProtectType;

        public AVCOPP_PROTECT_LEVEL ProtectLevel;

        public IntPtr pCrlData;

        public CSharpCOPPCrlData COPPCrlDataInfo;
    }

    /// <summary>
    /// With Pack = 8 on a 64-bit process, the two BSTR pointers take offsets 0 and 8, the three
    /// ints take 16, 20 and 24, and the size is padded to 32. On a 32-bit process the offsets are
    /// 0, 4, 8, 12 and 16, giving a size of 20.
    /// </summary>
    [Guid("FB77B470-919C-4B5A-A0C8-485636701390")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AV_SBE_RESUME
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMemoryName;

        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMutexName;

        public int bIsProgressive;

        public int lWidth;

        public int lHeight;
    }

    /// <summary>
    /// Traced on a 64-bit process, the rectangle rcMixPosition spans offsets 20 to 36 and llRefTime
    /// lands at offset 48 without padding. bstrDisplayName sits at 96, lhwnd at 104, and the struct
    /// totals 112 bytes.
    /// </summary>
    [Guid("B36F8A01-D0B8-4EF1-BCF4-8E0693E5B6CA")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AV_VIDEO_STREAM
    {
        public uint dwStreamID;

        public int bEnableMix;

        public uint dwWidth;

        public uint dwHeight;

        public uint dwPixelFormat;

        public AV_RECT rcMixPosition;

        public uint dwTransparency;

        public uint dwStride;

        public int lLength;

        public long llRefTime;

        [MarshalAs(UnmanagedType.BStr)]
        public string bstrImgFileName;

        public uint dwDuration;

        public uint nColorSpace;

        public int bFlipUpDown;

        public AV_RECT rcClipRect;

        public uint nMaxMetadataLuminance;

        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDisplayName;

        /// <summary>
        /// A C# long is 8 bytes in every process, so a window handle held as an IntPtr must be
        /// widened, for example with Handle.ToInt64(), before it is stored here.
        /// </summary>
        public long lhwnd;
    }

    /// <summary>
    /// The values are sent as plain integers in steps of 25 from 0 to 100, so renumbering them
    /// changes what native code receives.
    /// </summary>
    [Guid("D3E4FD88-405A-4E3C-8AE6-E5135586A91E")]
    public enum DDD_BKREMOVE_QUALITY
    {
        QUALITY_VERYFAST = 0,
        QUALITY_FAST = 25,
        QUALITY_NORMAL = 50,
        QUALITY_HIGH = 75,
        QUALITY_VERYHEIGHT = 100
    }

    /// <summary>
    /// ALGORITHM_NORMAL has no explicit value, so it takes the previous value plus one: -1 + 1 = 0.
    /// Values 1 and 2 have no name here.
    /// </summary>
    [Guid("2ADC20FA-35B4-4DDA-B420-F9CBCF13AA15")]
    public enum DDD_BKREMOVE_ALGORITHM
    {
        ALGORITHM_PASSTHROUGH = -1,
        ALGORITHM_NORMAL,
        ALGORITHM_JUSTME = 3
    }

    /// <summary>
    /// On 64-bit the BSTR takes 8 bytes, so dwSpeedByPixels ends at offset 68 and Pack = 8 pushes
    /// lphFont to 72, leaving 4 padding bytes. On 32-bit the same field ends at 64, so lphFont
    /// needs no padding.
    /// </summary>
    [Guid("801A3284-AA97-4331-AC92-63D9B8717D9E")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AV_MARQUEEINFO
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrMarquee;

        public uint dwStreamID;

        public int bEnableMix;

        public uint dwXPos;

        public uint dwYPos;

        public uint dwHorizontalAlign;

        public uint dwVerticalAlign;

        public uint dwDirection;

        public uint dwFontColor;

        public uint dwEdgeColor;

        public uint dwBKColor;

        public uint dwEdgeWeight;

        public uint dwTransparency;

        public uint dwStartTime;

        public uint dwDuration;

        public uint dwSpeedByPixels;

        public long lphFont;

        public uint dwFontTransparency;

        public tagRECT rcDisplayRect;

        public uint dwMoveDirection;

        public int bDynamicUpdate;
    }

    /// <summary>
    /// The four ints in left, top, right, bottom order make a 16-byte rectangle with the same
    /// layout as a Win32 RECT. It is embedded in AV_VIDEO_STREAM and passed by value to
    /// SetVideoRect.
    /// </summary>
    [Guid("892BEFE6-DEF7-4016-93D3-E403701C94CB")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_RECT
    {
        public int lleft;

        public int ltop;

        public int lright;

        public int lbottom;
    }

    /// <summary>
    /// The members have no explicit values, so they number 0 through 3 in declaration order, and
    /// inserting a member shifts every later value.
    /// </summary>
    [Guid("B670E34F-4291-471F-8FA0-FA85420BDC69")]
    public enum GRAPH_TYPE
    {
        GRAPH_TYPE_AUTO,
        GRAPH_TYPE_VIDEO_CAPTURE,
        GRAPH_TYPE_VIDEO_PLAYBACK,
        GRAPH_TYPE_AUDIO_CAPTURE
    }

    /// <summary>
    /// Each nested struct is laid out inline in declaration order, so this struct's size and
    /// offsets depend on the layouts of those four types.
    /// </summary>
    [Guid("57815052-F105-43D4-8E15-808E98F14D05")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct DESKTOP_CAP_PARAM
    {
        public AVM_DTVCAP_PRCSINFO PrcsInfo;

        public AVM_DTVCAP_OUTPUTSETTINGS VideoFormat;

        public AVM_DTACAP_OUTPUTSETTINGS AudioFormat;

        public AVM_DTACAP_DEVICEINFO AudioDevInfo;
    }

    /// <summary>
    /// The struct holds seven 4-byte ints at Pack = 4, so it is 28 bytes with no padding.
    /// </summary>
    [Guid("78CE86F4-10FE-4EFF-960E-813DF6A4D90A")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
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

    /// <summary>
    /// The implicit members number 0 through 9, so CREATE_FILTER_FAILED is 9. UNKNOWN_FAILED is
    /// pinned at 99. Casting a native code between 10 and 98 gives an unnamed enum value rather
    /// than an error, because C# does not check enum casts.
    /// </summary>
    [Guid("55CCEDFD-7EB7-44AD-87EF-95F079A404BA")]
    public enum DDD_ERROR_CODE
    {
        COMPLETE_NO_ERROR,
        INVALID_DIGITAL_SIGNATURE,
        INVALID_TOKEN,
        TOKEN_EXPIRED,
        INVALID_USERID,
        SMARTCAM_NOT_INSTALLED,
        TRIAL_NOT_STARTED,
        TRIAL_LICENSE_EXPIRED,
        LICENSE_INVALID,
        CREATE_FILTER_FAILED,
        UNKNOWN_FAILED = 99
    }

    /// <summary>
    /// The level numbers run opposite to the bitrate they name: HIGH is 0 and LOW is 2.
    /// </summary>
    [Guid("36204859-3762-4B0C-BBD3-592A4A3A5832")]
    public enum AV_VIDEO_BITRATE_LEVEL
    {
        VIDEO_BITRATE_LEVEL_HIGH,
        VIDEO_BITRATE_LEVEL_MEDIUM,
        VIDEO_BITRATE_LEVEL_LOW
    }

    [Guid("9C942749-1F6E-4EFC-8E10-C3D3BA1E9677")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_HW_ADO
    {
        public int lRange;

        public int lMax;

        public int lMin;
    }

    [Guid("E51DF402-5902-4228-BE12-3788ED47E829")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_HW_ENCODE_CODEC
    {
        public int nEncoder;

        public uint dwAvailableHwEncodeCodec;
    }

    [Guid("D27BA12A-3BEC-4450-81B3-1B748C69477F")]
    public enum AV_HW_ENCODE_PROPERTY_FLAG
    {
        ENCODE_BIT_DEPTH,
        ENCODE_PROFILE,
        ENCODE_MAX_RESOLUTION
    }

    /// <summary>
    /// nPropertyFlag uses the default int underlying type, so it marshals as 4 bytes. The eight
    /// fields give a 32-byte struct.
    /// </summary>
    [Guid("2B4C2263-357C-4382-BC04-B4E96C411005")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_HW_ENCODE_PROPERTY
    {
        public int nEncoder;

        public int nCodecType;

        public AV_HW_ENCODE_PROPERTY_FLAG nPropertyFlag;

        public uint dwAvailableBitDepth;

        public uint dwAvailableProfile;

        public uint dwMaxWidth;

        public uint dwMaxHeight;

        public uint dwSupportFormat;
    }

    [Guid("CD430DC2-F533-4C67-8261-42C608F21AFF")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_PIPE_RESUME
    {
        public int lWidth;

        public int lHeight;
    }

    /// <summary>
    /// Height is declared before width here, while GetDefSupportResolutionByIndex returns width
    /// first. Set and read these fields by name, not by position.
    /// </summary>
    [Guid("B12D4231-122E-4B6C-9068-27E61C4BF64E")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_FPS_RANGE
    {
        public uint ulHeight;

        public uint ulWidth;

        public uint ulMaxFps;

        public uint ulMinFps;
    }

    [Guid("9BCB8D0A-CA84-4806-8F22-4E985728B80F")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_VIDEO_BR_RANGE
    {
        public int lMaxBitRate;

        public int lMinBitRate;
    }

    /// <summary>
    /// Every method returns void, so the runtime turns a failing HRESULT from the native call into
    /// a thrown exception rather than returning it.
    /// </summary>
    [Guid("C1E3E4C0-1F9C-4638-B436-71B7C60246D8")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISingleDeviceControl
    {
        [DispId(1)]
        void SetSingleDeviceParam([In] uint dwParamType, [In] AVSingleDeviceParam DeviceParam);

        [DispId(2)]
        void GetSingleDeviceParam([In] uint dwParamType, [In] [Out] ref AVSingleDeviceParam pDeviceParam);

        [DispId(3)]
        void QueryDeviceSupported([In] uint dwParamType, out int pbSupport);

        /// <summary>
        /// The window handle travels as a 64-bit integer, so a Windows Forms Control.Handle must be
        /// converted with ToInt64() first.
        /// </summary>
        [DispId(4)]
        void OpenPropertyPage([In] AVER_PROPERTY_PAGE_TYPE ePageType, [In] long lhwnd);

        [DispId(5)]
        void SetExternalAudioSource([In] uint dwAudioType);

        [DispId(6)]
        void GetAudioMixRatio([In] [Out] ref AVER_AUDIO_MIXER_DATA AudioMixerData);

        [DispId(7)]
        void SetAudioMixRatio([In] AVER_AUDIO_MIXER_DATA AudioMixerData);

        [DispId(8)]
        void GetExternalAudioSource(out uint dwAudioType);

        [DispId(11)]
        void IsAudioInDetected([In] AV_AUDIO_DEVICE eAudioDevice, out int pbIsDetected);

        [DispId(12)]
        void SetDeviceAudioVol([In] AV_AUDIO_DEVICE eAudioDevice, [In] uint dwVol);

        [DispId(13)]
        void GetDeviceAudioVol([In] AV_AUDIO_DEVICE eAudioDevice, out uint pdwVol);

        [DispId(16)]
        void GetDeviceAudioVolRange([In] AV_AUDIO_DEVICE eAudioDevice, out uint pdwMax, out uint pdwMin);

        [DispId(17)]
        void GetUVCStandAloneCount(out uint pnCount);

        [DispId(18)]
        void SetUVCStandAloneCount([In] uint nCount);

        [DispId(19)]
        void GetSupportVideoFormat(out uint pnSupportFormat);

        [DispId(20)]
        void SetVideoFormat([In] SOURCE_VIDEO_FORMAT nSourceFormat);

        [DispId(21)]
        void OpenPropertyPageForCommonDev([In] AVER_PROPERTY_PAGE_TYPE ePageType, [In] long lhwnd);

        [DispId(22)]
        void IsFunctionSupport([In] AVER_FUNCTION_SUPPORT eFuncType, out int bSupport);

        [DispId(25)]
        void SetPtzParameters([In] int nPanVal, [In] int nTiltVal, [In] int nZoomVal);

        [DispId(27)]
        void GetHwTemperature(out int nTemperature);

        [DispId(28)]
        void GetVideoFormat(out SOURCE_VIDEO_FORMAT pnSourceFormat);

        [DispId(29)]
        void GetColorDepth(out uint dwDepth);

        [DispId(31)]
        void SetDefaultLedStatus([In] AVER_DEFAULT_LED_STATUS nStatus, [In] AVER_LED_SETTING_TYPE eType);

        [DispId(32)]
        void GetDefaultLedStatus(out AVER_DEFAULT_LED_STATUS pnStatus, [In] AVER_LED_SETTING_TYPE eType);

        [DispId(33)]
        void SetDefFmtForResolutionFps([In] SOURCE_VIDEO_FORMAT dwFormat);

        [DispId(34)]
        void GetDefSupportFrameRateSize([In] uint nWidth, [In] uint nHeight, out uint punSize);

        /// <summary>
        /// lpFrameRate is a plain 64-bit integer, so the runtime does no marshaling or pinning for
        /// it. Any memory it refers to must be kept alive by the caller for the whole call.
        /// </summary>
        [DispId(35)]
        void GetDefSupportFrameRate([In] uint nWidth, [In] uint nHeight, [In] long lpFrameRate);

        [DispId(36)]
        void GetDefSupportResolutionCount(out uint punCount);

        [DispId(37)]
        void GetDefSupportResolutionByIndex([In] uint nIndex, out uint pdwWidth, out uint pdwHeight);

        [DispId(38)]
        void GetDefSupportFrameRateRange([In] uint nWidth, [In] uint nHeight, out uint pulMaxFps, out uint pulMinFps);

        [DispId(39)]
        void SetApLoadLedStatus([In] AVER_DEFAULT_LED_STATUS nStatus, [In] AVER_LED_SETTING_TYPE eType);

        [DispId(41)]
        void GetHdmiColorInfo(out AVER_HDMI_COLOR_INFO pnColorInfo);

        [DispId(42)]
        void GetMacroVisionLevel(out uint pulLevel);

        [DispId(43)]
        void SetLedColorSpeed([In] int nRed, [In] int nGreen, [In] int nBlue, [In] int nSpeed);

        [DispId(44)]
        void GetLedColorSpeed(out int pnRed, out int pnGreen, out int pnBlue, out int pnSpeed);

        [DispId(45)]
        void SetApDriverLoadLedColorSpeed([In] int nApRed, [In] int nApGreen, [In] int nApBlue, [In] int nApSpeed, [In] int nDriverRed, [In] int nDriverGreen, [In] int nDriverBlue, [In] int nDriverSpeed);

        [DispId(46)]
        void GetApDriverLoadLedColorSpeed(out int pnApRed, out int pnApGreen, out int pnApBlue, out int pnApSpeed, out int pnDriverRed, out int pnDriverGreen, out int pnDriverBlue, out int pnDriverSpeed);

        [DispId(47)]
        void GetDeviceHostPath([MarshalAs(UnmanagedType.BStr)] out string pbDevHsotPath);

        [DispId(48)]
        void SetDeviceRelinkMode([In] int bIsRelink);

        [DispId(49)]
        void GetDeviceRelinkMode(out int bIsRelink);

        [DispId(50)]
        void GetIsDeviceSupportVRR(out int bIsSupport);

        [DispId(51)]
        void SetEnable4kp144([In] int bIsEnable);

        [DispId(52)]
        void GetEnable4kp144(out int bIsEnable);
    }

    [Guid("5D5C02CE-3D7A-44A5-8178-DA52C79D7545")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISingleFilterControl
    {
        [DispId(1)]
        void SetSingleFilterParam([In] uint dwParamType, [In] AVSingleFilterParam FilterParam);

        [DispId(2)]
        void GetSingleFilterParam([In] uint dwParamType, [In] [Out] ref AVSingleFilterParam pFilterParam);

        [DispId(3)]
        void QueryFilterSupported([In] uint dwParamType, out int pbSupport);

        [DispId(4)]
        void CaptureImage([In] [MarshalAs(UnmanagedType.BStr)] string bstrFileName);

        /// <summary>
        /// The AV_CB_SETTING is copied by value into the call, so later edits to the caller's
        /// struct have no effect unless it is set again.
        /// </summary>
        [DispId(5)]
        void SetVideoProcessorCallback([In] AV_CB_SETTING cbSetting);

        [DispId(6)]
        void SetAudioProcessorCallback([In] AV_CB_SETTING cbSetting);

        [DispId(7)]
        void StartVideoSampleEvent();

        [DispId(8)]
        void StartAudioSampleEvent();

        [DispId(9)]
        void StopVideoSampleEvent();

        [DispId(10)]
        void StopAudioSampleEvent();

        [DispId(11)]
        void GetMixVideoStream([In] [Out] ref AV_VIDEO_STREAM pVideoInfo);

        [DispId(12)]
        void GetMixAudioStream([In] [Out] ref AV_AUDIO_DATA pAudioInfo);

        [DispId(13)]
        void SetParentWindow([In] long lhwnd, [In] int lVisible);

        [DispId(14)]
        void SetVideoRect([In] AV_RECT rcVideo);

        [DispId(15)]
        void GetTransportInfo([In] uint nStreamGraphID, [In] uint nSenderID, out STREAM_TRANSPORT_INFO_AP pTransportInfo);

        [DispId(16)]
        void GetSourceResolution(out int plWidth, out int plHeight);

        [DispId(17)]
        void GetFtlTransportInfo([In] uint nStreamGraphID, out STREAM_TRANSPORT_INFO_AP pTransportInfo);
    }

    /// <summary>
    /// The struct holds eight 4-byte ints with no padding, giving 32 bytes.
    /// </summary>
    [Guid("81BB1401-1FDA-489F-AFCE-B55ACA886409")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AV_VIDEO_INFO
    {
        public int bProgressive;

        public int lFrameRate;

        public int lWidth;

        public int lHeight;

        public int lSignalStatus;

        public int nColorInfo;

        public int bHdr;

        public int bVrr;
    }

    [Guid("4F7C30BA-E015-40D3-B8C2-D1FCA0EC69E9")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct AV_CB_SETTING
    {
        /// <summary>
        /// Both fields are C# longs, so the struct is 16 bytes in both 32-bit and 64-bit processes.
        /// If lFunctionPointer holds a pointer taken from a delegate, that delegate must stay
        /// referenced for as long as native code may call it, because a bare integer does not keep
        /// it alive.
        /// </summary>
        public long lFunctionPointer;

        public long lUserParam;
    }
}
