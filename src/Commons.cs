/*
 * Declares the shared structs, enums and callback delegates that the control layer uses to
 * describe capture input, stream services, device states, graph modes, commands, events and
 * picture-in-picture sources. Several structs use sequential layout with one-byte packing, so
 * their field order and size form a fixed binary layout. The two delegates use the standard-call
 * convention so they can be passed to native code as function pointers. Many enums number their
 * members by position, and GraphMode and AVER_CAPDEV_ERROR_CODE take their values from other
 * enums, so reordering those other enums changes these values.
 */
using Controllayer.DeviceParam;
using Controllayer.DTV_LIB;
using InfoTracker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;

namespace Controllayer
{
    /// <summary>
    /// Values follow declaration order: PREVIEW 0, RECORD 1, WAVEOUT 2. Inserting a member in front
    /// of another renumbers it.
    /// </summary>
    public enum MIXEROUTPUTTYPE
    {
        PREVIEW,
        RECORD,
        WAVEOUT
    }

    //The device info which will be push into the family device.
    public struct VIDEO_INFO
    {
        /// <summary>
        /// bProgressive, bHdr and bVrr are int rather than bool, so all ten fields are four-byte
        /// ints in declaration order.
        /// </summary>
        public int bProgressive;
        public int lFrameRate;
        public int lHeight;
        public int lSignalStatus;
        public int lWidth;
        public int nColorInfo;
        public int nPixelFormat;
        public int nMergeColorSpace;
        public int bHdr;
        public int bVrr;
    }
    public struct AUDIO_INFO
    {
        public uint nSampleRate;
        public uint nChannels;
        public uint nBits;
        public bool bIsDolbyAudio;
    }
    /// <summary>
    /// Both nested structs are held by value, so copying an INPUTE_INFO copies the video and audio
    /// details along with it.
    /// </summary>
    public struct INPUTE_INFO
    {
        public VIDEO_INFO videoInfo;
        public AUDIO_INFO audioInfo;
    }

    public struct LIVE_EDIT_PARAM
    {
        public long lStartTime;
        public long lStopTime;
        public bool bIsMP4;
        public string strPath;
        public string strFileName;
        public IntPtr pCallBackWnd;
        /// <summary>
        /// A struct copy copies only the reference to this list, so every copy of a LIVE_EDIT_PARAM
        /// shares the same export list.
        /// </summary>
        public List<KeyValuePair<System.TimeSpan, System.TimeSpan>> listExport;
        public int nCommandMode; // 0:LE,1:CANCEL_LE
    }
    /// <summary>
    /// Sequential layout with Pack = 1 keeps fields in declaration order with no padding. This
    /// struct is 8 bytes with the maximum first, and swapping the fields changes what each offset
    /// holds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VIDEO_BR_RANGE
    {
        public int lMaxBitRate;
        public int lMinBitRate;
    }

    /// <summary>
    /// Three packed ints give a 12-byte layout in the order max, min, range.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HW_ADO
    {
        public int lMax;
        public int lMin;
        public int lRange;
    }

    /// <summary>
    /// Four packed uints give 16 bytes, with height stored before width.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FPS_RANGE
    {
        public uint ulHeight;
        public uint ulWidth;
        public uint ulMaxFps;
        public uint ulMinFps;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AUDIO_BR_RANGE
    {
        public int lMaxBitRate;
        public int lMinBitRate;
    }

    /// <summary>
    /// Seven packed ints give 28 bytes. The order must match the layout the values are exchanged
    /// with.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct COLOR_CTRL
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
    /// DescriptionAttribute text is metadata read through reflection. The enum values themselves
    /// are 0 to 3, and QUALITY_SELFDEF is 3.
    /// </summary>
    public enum STREAM_QUALITY
    {
        [Description("LAB_OPTIMAL")]
        QUALITY_BEST,
        [Description("LAB_GOOD")]
        QUALITY_MEDIUM,
        [Description("LAB_NORMAL")]
        QUALITY_LOW,
        [Description("LAB_CUSTOM")]
        QUALITY_SELFDEF
    };
    /// <summary>
    /// NONE is 0, RTMP 1, TWITCH 2 and USTREAM 3. YOUTUBE is set to 4, the same value it would get
    /// by position, and then NICONICO is 5, SMASHCAST 6 and FACEBOOK 7. MIXER jumps to 9, so no
    /// member has 8, and DOUYU, SOOP and KUAI_SHOU follow as 10, 11 and 12.
    /// </summary>
    public enum STREAM_SERVICE
    {
        [Description("Service Error")]
        SERVICE_NONE,
        [Description("Custom RTMP")]
        SERVICE_RTMP,  // 基本用戶，推 RTMP
        [Description("Twitch")]
        SERVICE_TWITCH,
        [Description("Ustream")]
        STREAM_SERVICE_USTREAM,
        [Description("Youtube Live")]
        SERVICE_YOUTUBE = 4,
        [Description("NicoNico")]
        SERVICE_NICONICO,
        [Description("Smashcast")]
        SERVICE_SMASHCAST,
        [Description("Facebook")]
        SERVICE_FACEBOOK,
        [Description("Mixer")]
        SERVICE_MIXER = 9,
        [Description("DouYu")]
        SERVICE_DOUYU,
        [Description("SOOP")]
        SERVICE_SOOP,
        [Description("KuaiShou")]
        SERVICE_KUAI_SHOU
    };

    /// <summary>
    /// 訊號狀態，有訊號，無訊號，不支援
    /// </summary>
    public enum SIGNAL_STATE
    {
        /// <summary>
        /// NO_SIGNAL is 0, so it is also the default value of a SIGNAL_STATE variable.
        /// </summary>
        NO_SIGNAL,
        OUT_RANGE,
        STABLE
    };

    #region Display Webpage on DLP
    public struct PIP_WEB_INFO
    {
        public string strCSS;
        public string strURL;
        public bool bIsCustom;
    }
    #endregion
    #region AVMixer
    public struct PIP_DTV_INFO
    {
        public string strMonitorName;
        public int nFps;
        public int nDtvMode;  //gl730 only;  0:yuv(NV12 for gc510,YUY2 for gl730) 1:Rgb
        /// <summary>
        /// The field has the same name as its type ApplicationInfo, which C# allows. Point here is
        /// System.Windows.Point, with double X and Y.
        /// </summary>
        public ApplicationInfo ApplicationInfo;
        public Point StartPointRatio;
        public Point WidthHeightRatio;
        public Point ScreenStartPoint;
        public int nPixelFormat;
    }

    /// <summary>
    /// All ten keying settings are uint, in declaration order.
    /// </summary>
    public struct PIP_KEY_INFO
    {
        public uint unKeyingType;
        public uint unYUV;
        public uint unOffset;
        public uint unSCMode;
        public uint unSCQuality;
        public uint unSCSmoothLevel;
        public uint unRGB;
        public uint unRGBOffset;
        public uint unSmooth;
        public uint unSpill;
    }

    public struct PIP_TEXTMARQUEE_INFO
    {
        public string bstrMarquee;
        public uint dwBKColor;
        public uint dwDirection;
        public uint dwDuration;
        public uint dwEdgeColor;
        public uint dwEdgeWeight;
        public uint dwFontColor;
        public uint dwSpeedByPixels;
        public uint dwStartTime;
        public uint dwTransparency;
        public int lphFont; // LOGFONT structure
        public uint dwFontTransparency;
        public uint dwXPos;
        public uint dwYPos;

        public InfoTracker.RECT rcDisplayRect;
        public uint dwHorizontalAlign;
        public uint dwVerticalAlign;
        public uint dwMoveDirection;
    }

    /// <summary>
    /// A const is compiled into each caller, so changing DEFAULT requires those callers to be
    /// rebuilt.
    /// </summary>
    public static class AVColorSpace
    {
        public const uint DEFAULT = 0;
    }

    /// <summary>
    /// A delegate passed to native code as a function pointer must stay referenced from managed
    /// code for as long as native code may call it, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate bool PIPVideoCallback(string strDisplayName, GraphManagerLib.AV_VIDEO_STREAM objVideoInfo, IntPtr pData);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate bool PIPAudioCallback(string strDisplayName, GraphManagerLib.AV_AUDIO_STREAM objAudioInfo);

    /// <summary>
    /// Numbering starts at 1, so default(ENUM_KEYING), which is 0, names no member.
    /// ENUM_BEAUTY_LEVEL works the same way.
    /// </summary>
    public enum ENUM_KEYING
    {
        CHROMA_KEYING = 1,
    }

    public enum ENUM_BEAUTY_LEVEL
    {
        SMOOTH_LEVEL = 1,
        WHITEN_LEVEL = 2,
    }

    public enum GARVIDEX_BitmapFormat
    {
        BitmapFormat_GDI = 4,
    }

    public struct PIP_VIDEO_MIRROR_STATUS
    {
        public uint unMirrorStatus; // 0:none / 1 : right / 2 : left / 3 : up / 4 : down / 5 : boarcast
        public int nClipTop;
        public int nClipBottom;
        public int nClipLeft;
        public int nClipRight;
    }
    #endregion

    /// <summary>
    /// The underlying type is uint, with PLUG_IN 0 and PLUG_OUT 1.
    /// </summary>
    public enum PLUG_STATE : uint
    {
        PLUG_IN,
        PLUG_OUT
    };

    #region Device State
    /// <summary>
    /// Members number from 0 by position (RECORD_STATE 3, NO_DEVICE 13, VIRTUAL_RECORDING 16).
    /// kDeviceState_Uninitialized is set to -1 explicitly, so default(DeviceState) is NULL_STATE,
    /// not Uninitialized.
    /// </summary>
    public enum DeviceState
    {
        [Description("Null")]
        NULL_STATE,
        [Description("Blank")]
        BLANK_STATE,
        [Description("Preview")]
        PREVIEW_STATE,
        [Description("Record")]
        RECORD_STATE,
        [Description("Stream")]
        STREAM_STATE,
        [Description("Stream Preview")]
        STREAM_PREVIEW_STATE,
        [Description("TimeShift")]
        TIMESHIFT_STATE,
        [Description("TimeShift Live")]
        TIMESHIFT_LIVE_STATE,
        [Description("TimeShift Record")]
        TIMESHIFT_RECORD_STATE,
        [Description("TimeShift Live Record")]
        TIMESHIFT_LIVE_RECORD_STATE,
        [Description("Live Editing")]
        LIVE_EDITING_STATE,
        [Description("Live Editing Live")]
        LIVE_EDITING_LIVE_STATE,
        [Description("Live Editing Export")]
        LIVE_EDITING_EXPORT_STATE,
        [Description("No Device")]
        NO_DEVICE,
        [Description("No Signal")]
        NO_SIGNAL_STATE,
        [Description("Slave Recording")]
        SLAVE_RECORDING,
        [Description("Virtual Recording")]
        VIRTUAL_RECORDING,
        [Description("Uninitialized")]
        kDeviceState_Uninitialized = -1,
    }

    public enum FreeSpaceStte
    {
        NULL_STATE,
        ENOUGH_SPACE_STATE,
        IS_RUNNING_OUT_STATE,
        NO_SPACE_STATE,
    }

    public enum GRAPH_CTRL_TYPE
    {
        SINK,
        SOURCE,
    }

    /// <summary>
    /// UNCHANGE is 0 and is the default.
    /// </summary>
    public enum EVR_SWITCH_MODE
    {
        UNCHANGE,
        SWITCH_TO_SINK,
        SWITCH_TO_SOURCE,
    }

    // the sink graph modes of GraphManagerParam.AVGraphMode
    public enum GraphMode
    {
        /// <summary>
        /// Each value is cast from AVGraphMode's position: STREAM_CAPTURE is 2, RECORDING 9, STREAM
        /// 10 and STREAM_FTL 13.
        /// </summary>
        GRAPH_STREAM_CAPTURE = (int)GraphManagerParam.AVGraphMode.GRAPH_PIPE_SNK_STREAM,
        GRAPH_RECORDING = (int)GraphManagerParam.AVGraphMode.GRAPH_REC,
        GRAPH_STREAM = (int)GraphManagerParam.AVGraphMode.GRAPH_STREAM,
        GRAPH_STREAM_FTL = (int)GraphManagerParam.AVGraphMode.GRAPH_FTL_STREAM,
    }

    public enum StreamRecStatus
    {
        OFF = 0,
    }

    public enum VideoColorCtrl
    {
        COLORCTRL_BRIGHTNESS = 0,
    }

    public enum ENUM_RESOLUTION_SCALE
    {
        RESOLUTION_UNKNOW,
        RESOLUTION_16_9,
        RESOLUTION_16_10,
        RESOLUTION_4_3,
        RESOLUTION_5_4,
        RESOLUTION_3_2,
    }
    #endregion

    #region Command / Event
    /// <summary>
    /// Values are positional, so REFLASH_DEVICE here is 36, while CTRL_EVENT_ID.REFLASH_DEVICE is
    /// 3. Compare values only within the same enum.
    /// </summary>
    public enum CTRL_CMD
    {
        GET_ACTIVE_DEVICE,
        GET_DEVICE_NUM,
        EXTERN_AUDIO,
        MIC_VOLUME,
        AUDIO_VOLUME,
        AUDIO_WAVE_VOL,
        GET_AUDIO_SAMPLE_STRENGTH,
        TIMESHIFT_DURATION,
        CUREENT_POSITION,
        AUDIO_VOLUME_RANGE,
        HDMI_COLOR_RANGE,
        DEVICE_STATE,
        GET_CAPTURE_LIST,
        GET_QUALITY_SUPPORT,
        GET_STREAM_QUALITY_SUPPORT,
        GET_CARD_SUPPORT,
        VIDEO_INPUT,
        AUDIO_INPUT,
        SOUND_CARD,
        GET_SAMPLE_STRENGTH,
        COLOR_CONTROL_VALUE,
        GET_NOTIFY_EVENT,
        GET_RECORD_PROGRESS,
        OAUTH_STREAM_KEY,
        SCREENCAPTURE_PROCESS_INFO,
        AUDIO_MUTE,
        GET_VDO_INFO,
        GET_PRE_VDO_INFO,
        GET_FW_VERSION,
        GET_ISUSED_DESKTOP_AUDIO,
        GET_LIVE_EDITING_IMAGE_BUFFER,
        GET_LIVE_EDITING_IMAGE_BUFFER_SIZE,
        GET_STREAM_VIDEO_BITRATE,
        SET_DESKTOP_AUDIO_STATE,
        COMMAND_START_MP3_RECORD,
        COMMAND_STOP_MP3_RECORD,
        REFLASH_DEVICE,
        SET_SBE_CALLBACK,
    }

    /// <summary>
    /// Event ids run from 0 to 20 in order, for example GRAPH_INFO 8 and HW_TEMPERATURE 20.
    /// </summary>
    public enum CTRL_EVENT_ID
    {
        SAMPLE,
        REBUILD_GRAPH,
        GRAPH_READY,
        REFLASH_DEVICE,
        HOT_BUTTON,
        RECORD_INFO,
        MIC_INFO,
        SIGNAL_INFO,
        GRAPH_INFO,
        TIMESHIFT_INFO,
        LIVEEDIT_TS_FINISH,
        SCREEN_CAPTURE_INFO,
        NO_ENOUGH_SPACE,
        SOURCE_INFO_CHANGE,
        STREAM_INFO,
        MULTI_STREAM_INFO,
        SLAVE_INFO,
        REFRESH_AUDIO_IN,
        REALTIME_FPS,
        INSTANT_HIGHLIGHT_EXPORT,
        HW_TEMPERATURE,
    }

    // bit positions of the GRAPH_INFO word
    public enum CALLBACK_BIT_FLAG
    {
        /// <summary>
        /// Each member is a shift count from 0 to 6. For example, BIT_FLAG_HDCP is 3, which gives a
        /// mask of 1 &lt;&lt; 3 = 8.
        /// </summary>
        BIT_FLAG_IS_NOT_NETWORK,
        BIT_FLAG_NO_SIGNAL,
        BIT_FLAG_FORMAT_CHANGE,
        BIT_FLAG_HDCP,
        BIT_FLAG_COPP,
        BIT_FLAG_NO_TARGET_PATH,
        BIT_FLAG_IS_EXIT_RECORD,
    }

    public enum AVER_CAPDEV_ERROR_CODE
    {
        /// <summary>
        /// The masks are 1, 0x20 and 0x40. Test one with a bitwise AND against the reported word.
        /// </summary>
        NETWORK_UNAVAILABLE = 1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_IS_NOT_NETWORK,
        FILE_PATH_ERROR = 1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_NO_TARGET_PATH,
        NO_FREE_SPACE = 1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_IS_EXIT_RECORD,
    }

    public enum AVER_CAP_ERROR_CODE
    {
        /// <summary>
        /// 0x80 is bit 7, one above the highest CALLBACK_BIT_FLAG position, and it is written as a
        /// literal rather than derived.
        /// </summary>
        IS_INVALID = 0x80,
    }

    public enum ENUM_CHECK_COPP_ERR_CODE
    {
        /// <summary>
        /// Zero means success and the failures count up from 1.
        /// </summary>
        COPP_OK = 0,
        COPP_INITIALIZE_FAILED,
        COPP_SESSION_FAILED,
    }

    public enum COMMAND_ERR
    {
        COM_ERR_NOERROR = 0,
    }
    #endregion

    #region Screen Cap


    /// <summary>
    /// Values are not contiguous: None is -1 and WIN_11 is 200. Win_1703 is an alias of WIN_10, so
    /// converting 100 back to a name can yield either one.
    /// </summary>
    public enum WindowsVersion
    {
        None = -1,
        VISTA = 60,
        WIN_7 = 61,
        WIN_8 = 62,
        WIN_81 = 63,
        WIN_10 = 100,
        Win_1703 = WIN_10,
        WIN_11 = 200
    }


    #endregion
}
