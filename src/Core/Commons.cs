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
    public enum MIXEROUTPUTTYPE
    {
        PREVIEW,
        RECORD
    }

    //The device info which will be push into the family device.
    public struct VIDEO_INFO
    {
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
    }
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
        public List<KeyValuePair<System.TimeSpan, System.TimeSpan>> listExport;
        public int nCommandMode; // 0:LE,1:CANCEL_LE
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VIDEO_BR_RANGE
    {
        public int lMaxBitRate;
        public int lMinBitRate;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HW_ADO
    {
        public int lMax;
        public int lMin;
        public int lRange;
    }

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
    public enum STREAM_SERVICE
    {
        [Description("Service Error")]
        SERVICE_NONE,
        [Description("Custom RTMP")]
        SERVICE_RTMP,  // 基本用戶，推 RTMP
        [Description("Twitch")]
        SERVICE_TWITCH,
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
        public ApplicationInfo ApplicationInfo;
        public Point StartPointRatio;
        public Point WidthHeightRatio;
        public Point ScreenStartPoint;
        public int nPixelFormat;
    }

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

        public RECT rcDisplayRect;
        public uint dwHorizontalAlign;
        public uint dwVerticalAlign;
        public uint dwMoveDirection;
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

    public enum PLUG_STATE : uint
    {
        PLUG_IN,
        PLUG_OUT
    };

    #region Screen Cap


    public enum WindowsVersion
    {
        None = -1,
        VISTA = 60,
        WIN_7 = 61,
        WIN_8 = 62,
        WIN_81 = 63,
        WIN_10 = 100,
        WIN_11 = 200
    }


    #endregion
}
