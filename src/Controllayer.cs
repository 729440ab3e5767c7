/*
 * Declares the data types of several control-layer namespaces: web-overlay settings and browser
 * pixel codes, window and desktop capture settings with their result codes, graph modes and
 * parameter masks, copy-protection flags, audio-mixer choices, and device capability, type and
 * resolution masks. Most parameter enums give each member its own bit, so several members can be
 * combined with OR into one mask and tested with AND. GraphMode casts AVGraphMode members to int,
 * so the positional order of AVGraphMode is part of that mapping. PixelFormat, DtvVideoSetting and
 * ResultCode are each declared in more than one namespace with different members, so the namespace
 * a caller imports decides which one it gets.
 */
using CefSharp;
using CefSharp.OffScreen;
using InfoTracker;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Management;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using Screen = System.Windows.Forms.Screen;
namespace Controllayer.EMBWEB
{
    /// <summary>
    /// webInfo is a struct held by value, so editing the webInfo of a copied WebResourceObject
    /// leaves the original's settings unchanged.
    /// </summary>
    public struct WebResourceObject
    {
        public WebInfo webInfo;
        public SimpleDispatcher dispatcher;
    }

    /// <summary>
    /// rRect is an integer System.Drawing.Rectangle, while the initial size and zoom level are
    /// doubles.
    /// </summary>
    public struct WebInfo
    {
        public int nHeight;
        public int nWidth;
        public int nFPS;
        public uint unCurrentID;
        public string strURL;
        public System.Drawing.Rectangle rRect;
        public double dInitWidth;
        public double dInitHeight;
        public double dWebZoomLevel;
        public bool bIsAutoResize;
        public bool bIsHidden;
    }

    /// <summary>
    /// Values are positional: preKeyUp 0, preKeyDown 1, preInput 2.
    /// </summary>
    public enum WebKeyInType
    {
        preKeyUp,
        preKeyDown,
        preInput,
    }

    namespace CefSharp
    {
        /// <summary>
        /// This nested namespace is Controllayer.EMBWEB.CefSharp. Inside Controllayer.EMBWEB the
        /// name CefSharp binds to it before the library namespace, so a qualified library reference
        /// there needs global::. IBrowser and IFrame come from the file-level using.
        /// </summary>
        public delegate void OnLoadEndEventHandler(IBrowser browser, IFrame frame, int httpStatusCode);

        // AV_VIDEO_STREAM.dwPixelFormat / nColorSpace of a web overlay (2:NV12 / 3:BGRA, 6:RGB)
        public enum PixelFormat : uint
        {
            /// <summary>
            /// This enum is separate from DTV_LIB.PixelFormat, where 2 means GARVIDEX_NV12. Its
            /// uint base lets a member be cast straight into an unsigned field.
            /// </summary>
            kPixelFormat_Opaque = 2,
            kPixelFormat_AlphaNoninverted = 3,
        }

        public enum ColorSpace : uint
        {
            /// <summary>
            /// kMCSpace_RGB is the only color space declared, with the value 6.
            /// </summary>
            kMCSpace_RGB = 6,
        }
    }
}

namespace Controllayer.DTV_LIB
{
    /// <summary>
    /// Describes one application window: process id, title, file and process names, window handle,
    /// whether it is active, and its rectangle across all screens.
    /// </summary>
    public struct ApplicationInfo
    {
        public int nProcessId;
        public string strWindowsTitleName;
        public string strFileName;
        public IntPtr pWindowsHandler;
        public string strWIndowsProcessName;
        public bool bIsCurrentActiveWindows;
        public InfoTracker.RECT rRectInAllScreen;
    }

    /// <summary>
    /// ePixelFormat binds to DTV_LIB.PixelFormat, because a type in the enclosing namespace takes
    /// precedence over types brought in by using directives.
    /// </summary>
    public struct DtvVideoSetting
    {
        public int nFPS;
        public uint unCurrentID;
        public string strMonitorName;
        public PixelFormat ePixelFormat;
        public System.Drawing.Rectangle rMdiRect;
        public Point StartPointRatio;
        public Point WidthHeightRatio;
        public Point ScreenStartPoint;
        public bool bIsHidden;
        public uint unOpacity;
        public ApplicationInfo ApplicationInfo;
        public int nMode;
    }

    /// <summary>
    /// YUY2 is 0, ARGB 1 and GARVIDEX_NV12 2. The TEST enum shares the first two values but has no
    /// NV12.
    /// </summary>
    public enum PixelFormat
    {
        YUY2,
        ARGB,
        GARVIDEX_NV12,
    }

    /// <summary>
    /// Success is 0 and every listed failure is negative, from -1 to -5, so a sign test separates
    /// success from these errors.
    /// </summary>
    internal enum ResultCode
    {
        AVM_DTC_EC_SUCCESS = 0,
        AVM_DTC_EC_NOT_SUPPORTED = -1,
        AVM_DTC_EC_INVALID_PARAM = -2,
        AVM_DTC_EC_ERROR_STATE = -3,
        AVM_DTC_EC_OUTOFMEMORY = -4,
        AVM_DTC_EC_UNKNOWN_ERROR = -5,
    }
}

namespace Controllayer.DTV_LIB.TEST
{
    /// <summary>
    /// This variant binds to TEST.PixelFormat and stores rRect in place of rMdiRect. It has no
    /// window, ratio, opacity or mode fields.
    /// </summary>
    public struct DtvVideoSetting
    {
        public int nFPS;
        public uint unCurrentID;
        public string strMonitorName;
        public PixelFormat ePixelFormat;
        public System.Drawing.Rectangle rRect;
    }

    public enum PixelFormat
    {
        YUY2,
        ARGB,
    }

    /// <summary>
    /// These are the same numbers as DTV_LIB.ResultCode but a separate type, so converting between
    /// the two needs a cast through int.
    /// </summary>
    internal enum ResultCode
    {
        AVM_DTC_EC_SUCCESS = 0,
        AVM_DTC_EC_NOT_SUPPORTED = -1,
        AVM_DTC_EC_INVALID_PARAM = -2,
        AVM_DTC_EC_ERROR_STATE = -3,
        AVM_DTC_EC_OUTOFMEMORY = -4,
        AVM_DTC_EC_UNKNOWN_ERROR = -5,
    }
}

namespace Controllayer.GraphManagerParam
{
    /// <summary>
    /// Members are positional from GRAPH_PIPE_SNK_PREV 0 to GRAPH_EXPORT 14. GraphMode reads
    /// GRAPH_PIPE_SNK_STREAM as 2, GRAPH_REC 9, GRAPH_STREAM 10 and GRAPH_FTL_STREAM 13, so
    /// reordering this list changes those values.
    /// </summary>
    public enum AVGraphMode
    {
        GRAPH_PIPE_SNK_PREV,  // C985 + C875;C127 + C875　Preview，X355 + YUY2
        GRAPH_PIPE_SNK_REC,  // C985 + C875/C877;C127 + C875/C877 Recording
        GRAPH_PIPE_SNK_STREAM,  //C985 + C877; C127 + C877 UsbStreaming
        GRAPH_PIPE_SOURCE,  // X355
        GRAPH_SBE_SNK,  // X355
        GRAPH_SBE_SOURCE_REC,  // X355+方案一
        GRAPH_SBE_SOURCE,  // X355+方案二
        GRAPH_SW_PIPE_SOURCE,  // X355 + YUY2
        GRAPH_PREV, //C985 + C877; C127 + C877
        GRAPH_REC,  //C985 + C877;C127 + C877
        GRAPH_STREAM,
        GRAPH_PIP_CALLBACK, //CaptureScreen + CallBack
        GRAPH_SBE_SINK_SOURCE,  //X355  兩條拆成一張圖
        GRAPH_FTL_STREAM,  //C985 + C877; C127 + C877
        GRAPH_EXPORT,
    };

    /// <summary>
    /// Each member is a single bit from 0x01 to 0x400, so members can be combined. The enum has no
    /// [Flags] attribute, so ToString on a combination prints a number.
    /// </summary>
    public enum AVER_SOURCE_PARAM
    {
        AVSRM_SBE_CURPOS = 0x01,
        AVSRM_ASPR = 0x02,
        AVSRM_WAVE_STATE = 0x04,    // for HDX2 firmware 2.1.22093+
        AVSRM_WAVE_VOL = 0x08,
        AVSRM_INTERLACE = 0x10,
        AVSRM_ADO_MUTE = 0x20,
        AVSRM_COPP = 0x40,
        AVSRM_SBE_DUR = 0x80,
        AVSRM_WAVE_SAMPLE = 0x100,
        AVSRM_VDO_RENDER_DRAWN = 0x200,
        AVSRM_SBE_SNAP_PREVIEW = 0x400,
    };

    /// <summary>
    /// Numbering starts at 100, so PROCESS_REMOVED is 101.
    /// </summary>
    public enum AVER_DTVCAP_EVENT
    {
        AVER_DTVCAP_RESOLUTION_CHANGED = 100,
        AVER_DTVCAP_PROCESS_REMOVED
    }

    /// <summary>
    /// UNKNOWN is 0, which is also the default value.
    /// </summary>
    public enum AVER_SBE_RECORD_STATE
    {
        UNKNOWN = 0,
        RECORDING,
        COMPLETED,
        FAILED,
    };

    /// <summary>
    /// Events are numbered 0 to 8 by position, so RECORD_FINISHED is 0 and is the default.
    /// </summary>
    public enum AVER_SBE_EVENT
    {
        AVER_SBE_RECORD_FINISHED = 0,
        AVER_SBE_SHAREDMEMORY_FAILED,
        AVER_SBE_GET_LOCK_FAILED,
        AVER_SBE_TEMPFILE_FAILED,
        AVER_SBE_WRITE_RECFILE_FAILED,
        AVER_SBE_SPACE_INSUFFICIENT,
        AVER_SBE_RECORD_MPEG4_FINISHED,
        AVER_SBE_RINGBUFFER_TO_LIVEEDITING,
        AVER_SBE_LIVEEDITING_TO_RINGBUFFER,
    };

    /// <summary>
    /// Each format is one bit of a uint, so a set of supported formats fits in one mask.
    /// FORMAT_AUTO is 0 and sets no bit, and FORMAT_UNKNOWN sits apart at bit 28.
    /// </summary>
    public enum AVER_VIDEO_FORMAT : uint
    {
        FORMAT_AUTO = 0,
        [Description("YUY2")]
        FORMAT_YUY2 = 0x1,
        [Description("H.264")]
        FORMAT_H264 = 0x2,
        [Description("Motion JPEG")]
        FORMAT_MJPG = 0x4,
        [Description("NV12")]
        FORMAT_NV12 = 0x8,
        [Description("RGB32")]
        FORMAT_RGB32 = 0x10,
        [Description("ARGB")]
        FORMAT_ARGB = 0x20,
        [Description("TS")]
        FORMAT_TS = 0x40,
        [Description("YV12")]
        FORMAT_YV12 = 0x80,
        [Description("RGB24")]
        FORMAT_RGB24 = 0x100,
        [Description("UYVY")]
        FORMAT_UYVY = 0x400,
        [Description("P010")]
        FORMAT_P010 = 0x800,
        [Description("P210")]
        FORMAT_P210 = 0x1000,
        FORMAT_UNKNOWN = 0x10000000,
    }
}

namespace Controllayer.CoppParam
{
    /// <summary>
    /// Mask is Unknown | HDCP | ACP | CGMSA | DPCP, that is 0x80000000 + 0x1 + 0x2 + 0x4 + 0x10 =
    /// 0x80000017, so value &amp; Mask keeps only those bits. The uint base is needed to hold
    /// 0x80000000.
    /// </summary>
    [Flags]
    public enum COPP_ProtectionType : uint
    {
        COPP_ProtectionType_Unknown = 0x80000000,
        COPP_ProtectionType_None = 0x00000000,
        COPP_ProtectionType_HDCP = 0x00000001,
        COPP_ProtectionType_ACP = 0x00000002,
        COPP_ProtectionType_CGMSA = 0x00000004,
        COPP_ProtectionType_DPCP = 0x00000010,
        COPP_ProtectionType_Mask = 0x80000017,
        COPP_ProtectionType_Reserved = 0x7FFFFFF8
    }

    /// <summary>
    /// As an int, -4 is 0xFFFFFFFC, which is every bit except LinkLost and RenegotiationRequired.
    /// </summary>
    public enum COPP_StatusFlags
    {
        COPP_StatusNormal = 0, //good
        COPP_LinkLost = 0x00000001, //bad  Restart
        COPP_RenegotiationRequired = 0x00000002, // bad Timeout
        COPP_StatusFlagsReserved = -4, //good
    }
    /// <summary>
    /// Level0 and LevelMin are both 0, and Level1 and LevelMax are both 1, so converting 0 or 1 to
    /// a name can return either alias.
    /// </summary>
    public enum COPP_HDCP_Protection_Level
    {
        COPP_HDCP_Level0 = 0,
        COPP_HDCP_LevelMin = 0,
        COPP_HDCP_Level1 = 1,
        COPP_HDCP_LevelMax = 1,
        COPP_HDCP_ForceDWORD = 0x7fffffff
    };//HDCP encription level
}

namespace Controllayer.GraphManagerParam
{
    /// <summary>
    /// Each parameter is one bit, the highest being 0x40000000 (bit 30). With the int base type, a
    /// next bit of 0x80000000 would not fit without changing the underlying type.
    /// </summary>
    public enum AVER_SINK_PARAM
    {
        AVSNM_VDO_SRC               = 0x01,
        AVSNM_ADO_SRC               = 0x02,
        AVSNM_EDID                  = 0x04,
        AVSNM_HW_COLOR_RANGE        = 0x08,
        AVSNM_ADO_VOL               = 0x10,
        AVSNM_COLOR_CTRL            = 0x20,
        AVSNM_STABILIZE             = 0x40,
        AVSNM_HW_ADO                = 0x80,
        AVSNM_COLOR_VER             = 0x100,
        AVSNM_VDO_INFO              = 0x200,
        AVSNM_PRE_VDO_INFO          = 0x400,
        AVSNM_ADO_INFO              = 0x800,
        AVSNM_PRE_ADO_INFO          = 0x1000,
        AVSNM_FW_VER                = 0x2000,
        AVSNM_VDO_BR_RANGE          = 0x4000,
        AVSNM_ADO_BR_RANGE          = 0x8000,
        AVSNM_FPS                   = 0x10000,
        AVSNM_RESOLUTION            = 0x20000,
        AVSNM_SCALER                = 0x40000,
        AVSNM_PRE_SCALER            = 0x80000,
        AVSNM_ADOIN_PLUG            = 0x100000,
        AVSNM_ADO_IN_HDMI           = 0x200000,
        AVSNM_COPY_PROTECT          = 0x400000,
        AVSNM_DEV_RUNNING           = 0x800000,
        AVSNM_RECORD_FORMAT         = 0x1000000,
        AVSNM_STREAM_VDO_BR_RANGE   = 0x2000000,
        AVSNM_DESKTOP_AUDIO_EXIST   = 0x4000000,
        AVSNM_ORG_VDO_INFO          = 0x8000000,
        AVSNM_AVAILABLE_HW_ENCODER  = 0x10000000,
        AVSNM_AVAILABLE_HW_ENCODE_CODEC = 0x20000000,
        AVSNM_AVAILABLE_HW_ENCODE_PROPERTY = 0x40000000,
    };

    /// <summary>
    /// PC output is 0 and TX output is 1.
    /// </summary>
    public enum AVER_AUDIOMIX_OUTPUT
    {
        OUTPUT_TYPE_PC = 0,
        OUTPUT_TYPE_TX,
    };

    /// <summary>
    /// NONE is 0. LINEIN is 1 and MIC is 2, and their Description texts are AUX and MIC.
    /// </summary>
    public enum AVER_AUDIOMIX_EXTERNAL_SOURCE
    {
        AUDIO_MIXER_NONE = 0,
        [Description("AUX")]
        AUDIO_MIXER_LINEIN = 1,
        [Description("MIC")]
        AUDIO_MIXER_MIC,
    };

}

namespace Controllayer.DeviceParam
{
    /// <summary>
    /// Capabilities are single bits that combine into one mask. For example, HDMI with AudioIn
    /// gives 0x101, and a capability is present when caps &amp; flag is nonzero.
    /// </summary>
    public enum AVER_DEVICE_CAP
    {
        AVerHWCap_HDMI = 0x00000001,
        AVerHWCap_COMPONENT = 0x00000002,
        AVerHWCap_VGA = 0x00000004,
        AVerHWCap_AudioIn = 0x00000100,
        AVerHWCap_ComponentLR = 0x00000200,
        AVerHWCap_SOUNDCARD = 0x00001000,
        AVerHWCap_HWENCODE = 0x00002000,
        AVerHWCap_RAWDATA_OUT = 0x00004000,  // 新加
        AVerHWCap_HDMI_COLOR = 0x00008000,  // 新加
        AVerHWCap_COLOR_RANGE = 0x00010000,  // 新加
        AVerHWCap_DTA_CAPTURE = 0x00020000,  //使用DTA dll 抓圖方式(X355/X30等等）
        AVerHWCap_ONEPC_COMPONENT = 0x00040000, //One PC Component (二代)
        AVerSWCap_SCREEN_CAP = 0x00080000,
        AVerSWCap_PIP_CAP = 0x00100000,
        ThirdParty_WEBCAM_CAP = 0x00200000,   // 透過 webcam driver 擷取的         
        AVerHWCap_DTA_DEVICE = 0x00800000,   // 擷取裝置使用圖卡名稱
        AVerHWCap_UVC_DEVICE = 0x01000000,   // 使用UVC方式抓圖
    }

    /// <summary>
    /// Description texts are PCI VEN/DEV/SUBSYS or USB VID/PID fragments in the form used in
    /// Windows hardware IDs. The types number from C985 0 to BU110 9, and UNKNOWN is -1, so
    /// default(AVDeviceType) is C985, not UNKNOWN.
    /// </summary>
    public enum AVDeviceType
    {
        [Description("VEN_1AF2&DEV_A001&SUBSYS_A0011AF2")] C985,
        [Description("VEN_1A0A&DEV_6202&SUBSYS_620C1461")] C127,
        [Description("VID_07CA&PID_0875")] C875,
        [Description("VID_07CA&PID_C835")] C835,
        [Description("VID_07CA&PID_C877")] C877,
        [Description("VID_07CA&PID_0710")] C877_B,
        [Description("VID_07CA&PID_4710")] GL730,
        [Description("VID_07CA&PID_1510")] GC510,
        [Description("VID_07CA&PID_0570")] GC570,
        [Description("VID_07CA&PID_0110")] BU110,
        [Description("UNKNOWN")] UNKNOWN = -1,
    }

    // 透過緩存大小快速鎖定解析度
    public enum AVER_VIDEO_BUFFER : long
    {
        /// <summary>
        /// NONE is 0 and sets no bit.
        /// </summary>
        VIDEO_BUFFER_NONE = 0,
        /// <summary>
        /// Each resolution takes one bit of a long, so a set of resolutions can be held in a single
        /// mask and tested with AND.
        /// </summary>
        [Description("320x180")] VIDEO_BUFFER_320x180 = 1L << 0,
        [Description("320x240")] VIDEO_BUFFER_320x240 = 1L << 1,
        [Description("352x240")] VIDEO_BUFFER_352x240 = 1L << 2,
        [Description("352x288")] VIDEO_BUFFER_352x288 = 1L << 3,
        [Description("576x360")] VIDEO_BUFFER_576x360 = 1L << 4,
        [Description("352x480")] VIDEO_BUFFER_352x480 = 1L << 5,
        [Description("352x576")] VIDEO_BUFFER_352x576 = 1L << 6,
        [Description("480x480")] VIDEO_BUFFER_480x480 = 1L << 7,
        [Description("480x576")] VIDEO_BUFFER_480x576 = 1L << 8,
        [Description("640x360")] VIDEO_BUFFER_640x360 = 1L << 9,
        [Description("640x480")] VIDEO_BUFFER_640x480 = 1L << 10,
        [Description("704x576")] VIDEO_BUFFER_704x576 = 1L << 11,
        [Description("720x480")] VIDEO_BUFFER_720x480 = 1L << 12,
        [Description("720x576")] VIDEO_BUFFER_720x576 = 1L << 13,
        [Description("768x480")] VIDEO_BUFFER_768x480 = 1L << 14,
        [Description("800x600")] VIDEO_BUFFER_800x600 = 1L << 16,
        [Description("960x540")] VIDEO_BUFFER_960x540 = 1L << 17,
        [Description("1024x768")] VIDEO_BUFFER_1024x768 = 1L << 18,
        [Description("1152x864")] VIDEO_BUFFER_1152x864 = 1L << 19,
        [Description("1280x720")] VIDEO_BUFFER_1280x720 = 1L << 20,
        [Description("1280x768")] VIDEO_BUFFER_1280x768 = 1L << 21,
        [Description("1280x800")] VIDEO_BUFFER_1280x800 = 1L << 22,
        [Description("1280x960")] VIDEO_BUFFER_1280x960 = 1L << 23,
        [Description("1280x1024")] VIDEO_BUFFER_1280x1024 = 1L << 24,
        [Description("1360x768")] VIDEO_BUFFER_1360x768 = 1L << 25,
        [Description("1366x768")] VIDEO_BUFFER_1366x768 = 1L << 26,
        [Description("1400x1050")] PROFILE_RESOLUTION_1400x1050 = 1L << 27,
        [Description("1440x900")] VIDEO_BUFFER_1440x900 = 1L << 28,
        [Description("1440x1080")] VIDEO_BUFFER_1440x1080 = 1L << 29,
        [Description("1600x900")] PROFILE_RESOLUTION_1600x900 = 1L << 30,
        [Description("1600x1200")] VIDEO_BUFFER_1600x1200 = 1L << 31,
        [Description("1680x1050")] VIDEO_BUFFER_1680x1050 = 1L << 32,
        /// <summary>
        /// 1L &lt;&lt; 33 is 8589934592, beyond 32 bits. Without the L suffix, an int shift masks
        /// its count to five bits, so 1 &lt;&lt; 33 would equal 1 &lt;&lt; 1 and collide with
        /// 320x240.
        /// </summary>
        [Description("1920x1080")] VIDEO_BUFFER_1920x1080 = 1L << 33,
        [Description("1920x1200")] VIDEO_BUFFER_1920x1200 = 1L << 34,
        [Description("2560x1080")]VIDEO_BUFFER_2560x1080 = 1L << 35,
        [Description("2560x1440")] VIDEO_BUFFER_2560x1440 = 1L << 36,
        [Description("3440x1440")] VIDEO_BUFFER_3440x1440 = 1L << 37,
        [Description("3840x2160")] VIDEO_BUFFER_3840x2160 = 1L << 38
    }

}
