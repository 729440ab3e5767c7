/*
 * Holds shared constants and plain parameter classes that carry settings into, and results out of,
 * the capture, preview, record, stream, quality, authorization and device-query calls. The
 * constants cover registered window message ids, authorization URL templates with client id and
 * secret fields, capture display names, and disk and time-shift defaults. Most classes are fields
 * with default values. sResolutionFps derives size and text from its width and height.
 * STREAM_SUPPORT_PARAM copies itself, and YOUTUBE_PARAM prepares its nested objects in its
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Management;
using System.Windows;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.ComponentModel;

using InfoTracker;

using Conv = InfoTracker.EnumHelper;
using COM = Controllayer.ComInterop;
using StreamLib = Controllayer.StreamPlug;
using REG = Controllayer.REGISTRY;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Controllayer
{
    public sealed class ControllayerConstance
    {
        /// <summary>
        /// The explicit 0 and 1 fix the integer behind each name, so casts between this enum and
        /// int give the same result even if members are reordered.
        /// </summary>
        public enum CONST_SIGNAL_STATUS
        {
            NO_SIGNAL = 0,
            FORMAT_CHANGE = 1,
        }

        /// <summary>
        /// The id comes from the wrapper call when the class's static fields are initialized, not
        /// from a fixed number, so compare incoming messages against this field and never against a
        /// literal.
        /// </summary>
        public static uint WM_TIMESHIFT_MP4RECORD = CPlusHelp.RegisterWindowMessage("WM_TIMESHIFT_MP4RECORD");
        public static uint WM_TIMESHIFT_DISPLAYCHANGE = CPlusHelp.RegisterWindowMessage("WM_TIMESHIFT_DISPLAYCHANGE");

        #region SOOP

        /// <summary>
        /// The {0} slot takes the client id through string.Format.
        /// </summary>
        public static string SOOP_API_GET_CODE_URL = @"https://openapi.sooplive.co.kr/auth/code?client_id={0}";

        public static string SOOP_CLIENT_ID = @"YOUR_SOOP_CLIENT_ID";
        public static string SOOP_CLIENT_SECRET = @"YOUR_SOOP_CLIENT_SECRET";
        #endregion

        #region KUAI_SHOU

        /// <summary>
        /// Both templates have the same query and differ only in the redirect target. {0} takes the
        /// app id and {1} the client secret, and string.Format throws a FormatException if the
        /// second argument is missing.
        /// </summary>
        public static string KUAI_SHOU_API_GET_CODE_URL = @"https://open.kuaishou.com/oauth2/authorize?app_id={0}&client_secret={1}&response_type=code&scope=user_info,user_video_live&ua=pc&redirect_uri=https://www.capture-vendor.example";
        public static string KUAI_SHOU_API_GET_CODE_URL_CN = @"https://open.kuaishou.com/oauth2/authorize?app_id={0}&client_secret={1}&response_type=code&scope=user_info,user_video_live&ua=pc&redirect_uri=http://cn.capture-vendor.example";

        public static string KUAI_SHOU_CLIENT_ID = @"YOUR_KUAI_SHOU_CLIENT_ID";
        public static string KUAI_SHOU_CLIENT_SECRET = @"YOUR_KUAI_SHOU_CLIENT_SECRET";
        #endregion

        #region Twitch

        /// <summary>
        /// {0} takes the client id. response_type=token asks for the token itself instead of an
        /// authorization code.
        /// </summary>
        public static string TWITCH_API_GET_TOKEN_URL = @"https://api.twitch.tv/kraken/oauth2/authenticate?action=authorize&client_id={0}&redirect_uri=https://www.capture-vendor.example/&response_type=token&scope=channel_read+channel_editor";
        public static string TWITCH_CLIENT_ID = @"YOUR_TWITCH_CLIENT_ID";

        #endregion

        #region Youtube

        /// <summary>
        /// {0} takes the client id. response_type=code with offline access asks for an
        /// authorization code that is then exchanged for tokens, not a token in the redirect.
        /// </summary>
        public static string YOUTUBE_API_GET_TOKEN_URL = @"https://accounts.google.com/o/oauth2/auth?client_id={0}&redirect_uri=urn:ietf:wg:oauth:2.0:oob&scope=https://www.googleapis.com/auth/youtube%20https://www.googleapis.com/auth/userinfo.email%20https://www.googleapis.com/auth/userinfo.profile&response_type=code&access_type=offline";
        public static string YOUTUBE_CLIENT_ID = @"YOUR_YOUTUBE_CLIENT_ID";

        #endregion

        #region Smashcast

        public static string SMASHCAST_API_GET_TOKEN_URL = @"https://api.smashcast.tv/oauth/login?app_token={0}&force_auth=true"; //{0} 放入 app id，必須要提供一組跟Hitbox溝通的密碼,
        public static string SMASHCAST_CLIENT_ID = @"YOUR_SMASHCAST_CLIENT_ID";

        #endregion


        /// <summary>
        /// Audio Device DisplayName for STREAM QUALITY PROFILE DEFINED
        /// </summary>
        public static string DESKTOP_AUDIO = @"DorteRo Desktop Audio Capture";
        public static string SCREEN_CAPTURE = @"DorteRo Desktop Capture";
        public static string PIP_BASE_CAPTURE = @"DorteRo PIP Capture";

        public static string DTA_DISPLAYNAME = @"DESKTOP_AUDIO_DisplayName";
        public static string DEFAULT_MICROPHONE_DISPLAYNAME = @"Default_Microphone_DisplayName";

        /// <summary>
        /// Record Video FileName Split
        /// </summary>
        public static string VIDEO_FILE_SPLIT = @"_%DorteRoRECVideoID%_";

        public static int DRMCRL_V10_SIZE = 2117;

        //using 1024 = 1K; 1024*1024 = 1M;
        public static uint DISK_BASE = 1024;


        #region LIVEHOUSE.IN

        /// <summary>
        /// Only {0}, the client id, is a format slot. The rest of the query is fixed.
        /// </summary>
        public static string LIVEHOUSEIN_URL = @"https://livehouse.in/oauth/authorize?client_id={0}&redirect_uri=urn:ietf:wg:oauth:2.0:oob&response_type=code&scope=channel_read+channel_write+user_read";
        public static string LIVEHOUSEIN_CLIENT_ID = @"YOUR_LIVEHOUSEIN_CLIENT_ID";

        #endregion

        #region MIXER

        public static string MIXER_CLIENT_ID = @"YOUR_MIXER_CLIENT_ID";
        public static string MIXER_SECRET = @"YOUR_MIXER_SECRET";
        /// <summary>
        /// {0} takes the client id and {1} the secret.
        /// </summary>
        public static string MIXER_OAUTH_URL = @"https://mixer.com/oauth/authorize?client_id={0}&redirect_uri=https://www.capture-vendor.example&display=popup&response_type=token&client_secret={1}&scope=channel:streamKey:self&channel:details&user:details:self";

        #endregion

        /// <summary>
        /// CAP10 Windows Record
        /// </summary>
        public const uint RESERVED_TIMESHIFT_DISK_SPACE = 500;

        /// <summary>
        /// CAP10 Windows Record
        /// </summary>
        public const uint RESERVED_DISK_SPACE = 200;

        /// <summary>
        /// These are const, so their values are compiled into any assembly that uses them, and
        /// changing one requires rebuilding those callers.
        /// </summary>
        public const uint DEFAULT_TIMESHIFT_DISK_SPACE = 1550;
        public const uint DEFAULT_TIMESHIFT_BUFFER_TIME = 3600;
        public const uint MIN_TIMESHIFT_BUFFER_TIME = 600;
        public const uint RECORD_RESERVE_SPACE = 900;

        /// <summary>
        /// 450 multiplied by 8 gives 3600, the same figure as DEFAULT_TIMESHIFT_BUFFER_TIME.
        /// </summary>
        public const uint SBE_DEFAULT_DURATION = 450;
        public const uint SBE_DEFAULT_COUNT = 8;

        #region Facebook Live

        /// <summary>
        /// {0} takes the client id and {1} the request id. FACEBOOK_PARAM.strRequestId holds a
        /// request id field.
        /// </summary>
        public static string NEXUS_FACEBOOK_LOGIN_URL = "https://login.capture-vendor.example/api/v2/garvidex/authorize?client_id={0}&request_type=garvidex_facebook_login&request_id={1}";
        /// <summary>
        /// {0} takes the client id and {1} the client secret.
        /// </summary>
        public static string FACEBOOK_ACCESS_URL = "https://www.facebook.com/dialog/oauth?client_id={0}&redirect_uri=https://www.capture-vendor.example/&display=popup&response_type=token&client_secret={1}&scope=publish_video,pages_show_list,pages_manage_posts,public_profile,pages_read_engagement";
        public static string FACEBOOK_CLIENT_ID = @"YOUR_FACEBOOK_CLIENT_ID";
        public static string FACEBOOK_CLIENT_SECRET = @"YOUR_FACEBOOK_CLIENT_SECRET";

        #endregion

        public const int MP4MUX_EC_USER_COMPLETE = 0x8201;
        public const int EC_COMPLETE = 0x01;/*DVR recording complete notification*/
        public const int EC_DISPLAY_CHANGED = 0x16;

    }

    /// <summary>
    /// Pairs a device display name with a window handle and a video rectangle. pWindowHandle stays
    /// IntPtr.Zero until a caller sets a real window.
    /// </summary>
    public class WINDOWHANDLE_PARAM
    {
        public string strDisplayName = null;
        public IntPtr pWindowHandle = IntPtr.Zero;
        public GraphManagerLib.AV_RECT objVideoWndRect;
    }

    /// <summary>
    /// Every field starts null, so the path, file name and tag must be filled in before the object
    /// is passed on.
    /// </summary>
    public class SNAPSHOT_PARAM
    {
        public string strDisplayName = null;
        public string strPath = null;
        public string strFileName = null;
        public string strTagName = null;
    }

    /// <summary>
    /// Common
    /// 設定VideoRender位置、大小及父視窗
    /// </summary>
    public class EVR_PARAM
    {
        public string strDisplayName = null;
        /// <summary>
        /// Starts as a default-constructed RECT, so it holds a value before a caller assigns one.
        /// </summary>
        public InfoTracker.RECT oRect = new RECT();
        public IntPtr pVideoWnd = IntPtr.Zero;
        /// <summary>
        /// pSrcVideoWnd is a separate handle from pVideoWnd, and both start as IntPtr.Zero.
        /// </summary>
        public IntPtr pSrcVideoWnd = IntPtr.Zero;
        public bool bIsTimeShiftLive = false;
        public bool bKeepAspectRatio = false;
    }

    /// <summary>
    /// Common
    /// 取得Graph目前狀態
    /// </summary>
    public class STATE_PARAM
    {
        public string strDisplayName = null;
        /// <summary>
        /// Both states start as uninitialized, so a caller comparing eNowState with ePreState sees
        /// no transition until the values are filled in.
        /// </summary>
        public DeviceState eNowState = DeviceState.kDeviceState_Uninitialized;
        public DeviceState ePreState = DeviceState.kDeviceState_Uninitialized;
    }

    /// <summary>
    /// PreviewMode
    /// 設定Preview Only需要的參數
    /// </summary>
    public class PREVIEW_PARAM
    {
        /// <summary>
        /// Preview settings. Apart from bIsPIPMode, every flag defaults to false, so a new instance
        /// describes a plain preview until options are switched on.
        /// </summary>
        public bool bIsHdrPreview = false;
        public string strDisplayName = null;
        public string strPath = null;
        public string strFileName = null;
        public string strTagName = null;
        /// <summary>
        /// Defaults to 10, the only non-zero numeric default in this class.
        /// </summary>
        public uint unBufferTime = 10;
        public bool bIsTimeShiftMode = false;
        public bool bIsTimeShiftLive = false;
        public bool bIsLiveEditMode = false;
        public bool bStopNow = false;
        public bool bIsStreamPreviewMode = false;
        public IntPtr pAPMainWindow = IntPtr.Zero;
        public bool bDesktopAudio = false;
        public bool bIsRecordMP3 = false;
        public REG.STRUCTURE.CREG_USER_PROFILE objUserProfile = null;
        public int nStreamProfileCount = 0;
        public bool bIsScreenCapture = false;
        public DTVCAP_PRCSINFO objPrcInfo = null;
        /// <summary>
        /// Default-constructed so screen-capture code gets a rectangle even when none is set.
        /// </summary>
        public RECT objScreenCapRect = new RECT();
        public bool IsKeepAspectRatio = false;
        public bool bIsPIPCapture = false;
        public int nMasterFPS = 0;
        public bool bIsSpeedTest = false;
        /// <summary>
        /// Obsolete makes the compiler warn on each use, but the field is still present and starts
        /// as an empty string, not null.
        /// </summary>
        [Obsolete]
        public string strMicName = string.Empty;
        public bool bIsVideoOnly = false;
        public int nAudioSampleRate = 0;
        public bool bNeedAudioResampler = false;
        public bool bForceRebuild = false;
        public bool bHasScaler = false;
        /// <summary>
        /// Defaults to true, unlike the other flags here, so it must be cleared explicitly to turn
        /// it off.
        /// </summary>
        public bool bIsPIPMode = true;
        public bool bAutoModify = false;
        public int  nStopExportLiveEditingMode = 0;
        public bool bIsCreateInstantHighLight = false;
        /// <summary>
        /// The initializer runs for each new PREVIEW_PARAM, so each instance gets its own render
        /// settings object, non-null and not shared with other instances.
        /// </summary>
        public EVR_PARAM objEvrParam = new EVR_PARAM();
        public bool bIsHdrOn = false;
    }

    /// <summary>
    /// RecordMode
    /// 設定Record需要的參數
    /// </summary>
    public class RECORD_PARAM
    {
        public string strDisplayName = null;
        public string strPath = null;
        public string strFileName = null;
        public string strTagName = null;
        public bool bIsTimeShiftMode = false;
        public bool bIsTimeShiftLive = false;
        /// <summary>
        /// Has no initializer, so it holds the default value of its type until a caller assigns it.
        /// </summary>
        public LIVE_EDIT_PARAM objLiveEditParam;
        public bool bDesktopAudio = false;
        public bool bIsRecordMP3 = false;
        public REG.STRUCTURE.CREG_USER_PROFILE objUserProfile = null;
        public bool bIsScreenCapture = false;
        public DTVCAP_PRCSINFO objPrcInfo = null;
        public RECT objScreenCapRect = new RECT();
        public bool IsKeepAspectRatio = false;
        public bool bIsPIPCapture = false;
        [Obsolete]
        public string strMicName = string.Empty;
        public bool bIsHdrSrc = false;
        /// <summary>
        /// Declared as long, while PREVIEW_PARAM keeps its sample rate in an int, so copying
        /// between them needs a conversion.
        /// </summary>
        public long lSrcAudioSamplerate = 0;
        public bool bNeedAudioResampler = false;
        public bool bIsHdrOn = false;
    }

    public class REC_MP3_PARAM
    {   
        public string strFileName = null;
        /// <summary>
        /// A new instance asks for 128 audio bit rate and 2 channels unless changed.
        /// </summary>
        public uint unAudioBitRate = 128;
        public uint unAuidoChannel = 2;
    }

    public class STREAM_PARAM
    {
        public string strDisplayName = null;
        public string strPath = null;
        public string strFileName = null;
        public string strTagName = null;
        public bool bIsDump = false;
        public string strStreamURL = null;
        public string strStreamKey = null;
        public bool bIsNewStream = false;
        public bool bDesktopAudio = false;
        public bool bIsRecordMP3 = false;
        public REG.STRUCTURE.CREG_USER_PROFILE objUserProfile = null;
        /// <summary>
        /// The backup profile starts null like the main profile, so code that reads it must handle
        /// an unset value.
        /// </summary>
        public REG.STRUCTURE.CREG_USER_PROFILE objBackupProfile = null;

        public bool bIsScreenCapture = false;
        public DTVCAP_PRCSINFO objPrcInfo = null;
        public RECT objScreenCapRect = new RECT();   
        public bool IsKeepAspectRatio = false;
        public bool bIsPIPCapture = false;
        /// <summary>
        /// Starts null, unlike the pre-created lists in other classes here, so it must be assigned
        /// before items are added.
        /// </summary>
        public List<REG.STRUCTURE.CREG_USER_PROFILE> objMultiStreamProfileList = null;
        public bool bIsTestMode = false;
        public bool bIsMultiStream = false;

        /// <summary>
        /// Obsolete only raises compiler warnings. The field still defaults to an empty string.
        /// </summary>
        [Obsolete]
        public string strMicName = string.Empty;

        public bool bNeedAudioResampler = false;
        public bool bIsHdrOn = false;
    }

    public class MultiStreamInfo
    {
        /// <summary>
        /// Starts at -1 rather than 0, so a new instance never matches graph id 0 by accident.
        /// </summary>
        public int nGraphID = -1;
        /// <summary>
        /// Created empty, so callers can Add entries at once without a null check.
        /// </summary>
        public List<StreamInfo> StreamPlatform = new List<StreamInfo>();
    }

    public class StreamInfo
    {
        /// <summary>
        /// Strings start empty rather than null, so they can be concatenated or compared without a
        /// null check.
        /// </summary>
        public int nSenderId = -1;
        public string StreamKey = "";
        public string StreamUrl = "";

    }



    public class sResolutionFps
    {
        /// <summary>
        /// A new instance describes 1920x1080 with an empty frame rate list.
        /// </summary>
        public uint unWidth = 1920;
        public uint unHeight = 1080;
        public List<int> nFpsList = new List<int>();

        /// <summary>
        /// 畫質大小
        /// </summary>
        public int nResolutionSize
        {
            get
            {
                // The product is computed in uint and then cast to int. For example, 1920 × 1080 =
                // 2073600. In the default unchecked context, a product above int.MaxValue turns
                // negative after the cast.
                return (int)(unWidth * unHeight);
            }
        }

        public string strResolution
        {
            get
            {
                // Width comes first, so the defaults give "1920x1080".
                return string.Concat(unWidth, "x", unHeight);
            }
        }

        public string strResolution_Oppsite
        {
            get
            {
                // Height comes first, so the defaults give "1080x1920". This is the text for the
                // same size turned on its side.
                return string.Concat(unHeight, "x", unWidth);
            }
        }
    }

    public class SUPPORT_PARAM
    {
        public string strDisplayName = null;
        public bool bIsScreenCapture = false;
        public bool bIsFullRangeFrameRate = false;

        /// <summary>
        /// Every dictionary is allocated up front, so a query can fill it in directly.
        /// dicHwEncodeSupport is the only one whose values are uint.
        /// </summary>
        public Dictionary<string, int> dicFormatSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicVideoBitRateSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicAudioBitRateSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicAudioChannelSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicH264ProfileSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicH264LevelSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicGOPSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicAudioFormatSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicH264Quality = new Dictionary<string, int>();
        public Dictionary<string, int> dicNvidiaQuality = new Dictionary<string, int>();
        public Dictionary<string, uint> dicHwEncodeSupport = new Dictionary<string, uint>();

        public List<sResolutionFps> ResolutionFpsSupportList = new List<sResolutionFps>();
        /// <summary>
        /// A second list kept beside ResolutionFpsSupportList. Each starts empty and neither is
        /// filled from the other in this class.
        /// </summary>
        public List<sResolutionFps> ProfileResolutionFpsSupportList = new List<sResolutionFps>();
    }

    public class STREAM_SUPPORT_PARAM
    {
        public string strDisplayName = null;
        public bool bIsScreenCapture = false;
        public STREAM_SERVICE eServiceName = STREAM_SERVICE.STREAM_SERVICE_USTREAM;
        public STREAM_QUALITY eReqLv = STREAM_QUALITY.QUALITY_SELFDEF;

        /// <summary>
        /// Same layout as SUPPORT_PARAM. The extra codec and bit-depth maps hold uint values.
        /// </summary>
        public Dictionary<string, int> dicVideoBitRateSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicAudioBitRateSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicAudioChannelSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicH264Support = new Dictionary<string, int>();
        public Dictionary<string, int> dicH264LvSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicGOPSupport = new Dictionary<string, int>();
        public Dictionary<string, int> dicAudioFormatSupport = new Dictionary<string, int>();
        public Dictionary<string, uint> dicHwEncodeSupport = new Dictionary<string, uint>();
        public Dictionary<string, uint> dicHwEncodeCodecSupport = new Dictionary<string, uint>();
        public Dictionary<string, uint> dicHwEncodeBitDepthSupport = new Dictionary<string, uint>();
        public Dictionary<string, int> dicH264Quality = new Dictionary<string, int>();
        public Dictionary<string, int> dicNvidiaQuality = new Dictionary<string, int>();

        public List<sResolutionFps> ResolutionFpsSupportList = new List<sResolutionFps>();

        /// <summary>
        /// Despite the name, every collection is rebuilt. Each dictionary gets new key and value
        /// pairs, and each resolution entry gets a new object with its own fps list, so changing
        /// the copy never alters the original's collections. Every field of the class is copied, so
        /// a newly added field must also be copied here or it falls back to its default in the
        /// copy.
        /// </summary>
        public STREAM_SUPPORT_PARAM ShallowCopy()
        {
            STREAM_SUPPORT_PARAM objRet = new STREAM_SUPPORT_PARAM();
            objRet.strDisplayName = this.strDisplayName;
            objRet.bIsScreenCapture = this.bIsScreenCapture;
            objRet.eServiceName = this.eServiceName;
            objRet.eReqLv = this.eReqLv;

            // ToDictionary throws ArgumentNullException if a caller has set one of these public
            // fields to null. Duplicate keys cannot arise because the source is already a
            // dictionary.
            objRet.dicVideoBitRateSupport = this.dicVideoBitRateSupport.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicAudioBitRateSupport = this.dicAudioBitRateSupport.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicAudioChannelSupport = this.dicAudioChannelSupport.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicH264Support = this.dicH264Support.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicH264LvSupport = this.dicH264LvSupport.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicGOPSupport = this.dicGOPSupport.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicAudioFormatSupport = this.dicAudioFormatSupport.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicH264Quality = this.dicH264Quality.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicNvidiaQuality = this.dicNvidiaQuality.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicHwEncodeSupport = this.dicHwEncodeSupport.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicHwEncodeCodecSupport = this.dicHwEncodeCodecSupport.ToDictionary(entry => entry.Key, entry => entry.Value);
            objRet.dicHwEncodeBitDepthSupport = this.dicHwEncodeBitDepthSupport.ToDictionary(entry => entry.Key, entry => entry.Value);

            // A null source list makes the foreach below throw a NullReferenceException.
            objRet.ResolutionFpsSupportList = new List<sResolutionFps>();

            sResolutionFps objTmp = null;
            foreach (sResolutionFps item in this.ResolutionFpsSupportList)
            {
                objTmp = new sResolutionFps();
                objTmp.unWidth = item.unWidth;
                objTmp.unHeight = item.unHeight;
                // Fps values are ints, so adding them one by one gives a list fully separate from
                // the source's list.
                objTmp.nFpsList = new List<int>();
                foreach (int nFPS in item.nFpsList)
                {
                    objTmp.nFpsList.Add(nFPS);
                }
                objRet.ResolutionFpsSupportList.Add(objTmp);
            }

            // These two flags are declared after the method but are copied all the same.
            objRet.bIsSameAsSource = this.bIsSameAsSource;
            objRet.bIsHighestFps = this.bIsHighestFps;
            return objRet;
        }

        public bool bIsSameAsSource = false;
        public bool bIsHighestFps = false;
    }

    public class STREAM_VIDEO_BITRATE_INFO
    {
        public string strDisplayName = null;
        public STREAM_SERVICE eService = STREAM_SERVICE.STREAM_SERVICE_USTREAM;
        public bool bIs4KResolution = false;
        /// <summary>
        /// Zero until the bit rate is filled in.
        /// </summary>
        public int nVideoBitrate = 0;
    }

    public class QUALITY_PARAM
    {
        public string strDisplayName = null;
        public bool bIsScreenCapture = false;
        /// <summary>
        /// Each profile is constructed with the same false argument, so all three exist before any
        /// quality lookup fills them.
        /// </summary>
        public REG.STRUCTURE.CREG_USER_PROFILE objHighQuality = new REG.STRUCTURE.CREG_USER_PROFILE(false);
        public REG.STRUCTURE.CREG_USER_PROFILE objMidQuality = new REG.STRUCTURE.CREG_USER_PROFILE(false);
        public REG.STRUCTURE.CREG_USER_PROFILE objLowQuality = new REG.STRUCTURE.CREG_USER_PROFILE(false);

    }

    public class STREAM_QUALITY_PARAM
    {
        public string strDisplayName = null;
        public bool bIsScreenCapture = false;
        public STREAM_SERVICE eServiceName = STREAM_SERVICE.STREAM_SERVICE_USTREAM;
        /// <summary>
        /// Pre-created so a lookup can write into it without allocating it first.
        /// </summary>
        public REG.STRUCTURE.CREG_USER_PROFILE objRetQuality = new REG.STRUCTURE.CREG_USER_PROFILE(false);
        public STREAM_QUALITY eReqLv = STREAM_QUALITY.QUALITY_SELFDEF;

    }

    public class STREAM_OAUTH_PARAM
    {
        /// <summary>
        /// Input
        /// </summary>
        public STREAM_SERVICE eServiceName = STREAM_SERVICE.STREAM_SERVICE_USTREAM;
        /// <summary>
        /// Starts null, so it must be assigned before use.
        /// </summary>
        public List<Controllayer.StreamPlug.STREAM_LIB_STREAM_INFO> listUstreamInfo = null;

        public YOUTUBE_PARAM objYoutubeParam = null;
        public FACEBOOK_PARAM objFacebookParam = null;
        public bool bIsNewVersionStream = false;
        public bool bFtlMode = false;
        
        /// <summary>
        /// Return
        /// </summary>
        public Controllayer.StreamPlug.GARVIDEX_LIB_STREAM_ERROR eReturnValue = StreamLib.GARVIDEX_LIB_STREAM_ERROR.GARVIDEX_LIB_STREAM_ERROR_UNKNOWN;
        /// <summary>
        /// Defaults to true, unlike the other flags in this class.
        /// </summary>
        public bool bGetStreamURL = true;

        /// <summary>
        /// For Facebook, Youtube, Beam, Hitbox, Vaughnlive
        /// </summary>
        public string strAccessToken = string.Empty;
        public string strRefreshToken = string.Empty;
        public string strUserName = string.Empty;

        //Ustream User&Password
        public string strUserPassword = string.Empty;

        //For Sooplive
        public string strFilePath  = "";
        public string strTitle = "";

    }

    public class YOUTUBE_PARAM
    {
        /// <summary>
        /// Starts false and nothing in this class sets it.
        /// </summary>
        public bool bIsValid = false; 
        public List<StreamLib.LibStreamAuth.YoutubeCategoryInfo> listCategoryInfo = null;
        public string strAccessToken = string.Empty;
        public string strRefreshToken = string.Empty;
        public string strUserName = string.Empty;
        public string strUserEmail = string.Empty;
        public string strUserCulture = string.Empty;
        public string strChannelID = string.Empty;
        public StreamLib.LibStreamAuth.YoutubeBroadcastInfo objBroadcastInfo = new StreamLib.LibStreamAuth.YoutubeBroadcastInfo();
        public StreamLib.LibStreamAuth.YoutubeBroadcastVideoInfo objVideoInfo = new StreamLib.LibStreamAuth.YoutubeBroadcastVideoInfo();
        public StreamLib.LibStreamAuth.YoutubeStreamInfo objStreamInfo = new StreamLib.LibStreamAuth.YoutubeStreamInfo();

        /// <summary>
        /// Field initializers run before the constructor body, so the three nested objects already
        /// exist when their Init methods are called here.
        /// </summary>
        public YOUTUBE_PARAM()
        {
            this.objBroadcastInfo.InitYoutubeBroadcastInfo();
            this.objVideoInfo.InitYoutubeBroadcastVideoInfo();
            this.objStreamInfo.InitYoutubeStreamInfo();
        }
    }

    public class FACEBOOK_PARAM
    {
        /// <summary>
        /// All numbers start at zero and all strings empty, never null.
        /// </summary>
        public int nPrivacy = 0;
        public int nTargetType = 0;
        public int nTargetIndex = 0;
        public int nLevelUp = 0;
        public string strRequestId = "";
        public string strStreamId = "";
        public string strDescription = "";
        public string strTitle = "";
    }

    public class AV_AUDIO_VOLUME_RANGE
    {
        public string strDisplayName = null;
        public int lMax = 0;
        public int lMin = 0;
        /// <summary>
        /// lRange is a separate field and is not computed from lMax and lMin, so nothing here keeps
        /// it equal to their difference.
        /// </summary>
        public int lRange = 0;
    }

    public class COLOR_CTRL_PARAM
    {
        /// <summary>
        /// Input
        /// </summary>
        public string strDisplayName = null;
        public VideoColorCtrl eVideoColorCtrl = VideoColorCtrl.COLORCTRL_BRIGHTNESS;
        /// <summary>
        /// bSupport defaults to false, and objColorCtrl has no initializer, so it holds its type's
        /// default until filled in.
        /// </summary>
        public bool bSupport = false;
        public COLOR_CTRL objColorCtrl;
    }

    public class AVER_DEVICE_INFO
    {
        /// <summary>
        /// Name, driver and plug-and-play id fields start null, and unHWInfo starts at zero.
        /// </summary>
        public string strDeviceName = null;
        public string strDisplayName = null;
        public string strDriverName = null;
        public string strPnpID = null;
        public uint unHWInfo = 0;
        public bool bIsScreenCapture = false;
        public bool bIsAVerCapDevice = false;
        public bool bIsAudioCapDevice = false;
        public bool bIsInListWebcam = false;
        public bool bNotSupportSingle = false;
    }

    public class DTVCAP_PRCSINFO
    {
        public uint unVersion = 0;
        public uint unProcessId = 0;
        public string strProcessName = null;
        public uint unWidth = 0;
        public uint unHeight = 0;
        public uint unProcessType = 0;
        /// <summary>
        /// Stored as an int, not an IntPtr like the handles in WINDOWHANDLE_PARAM and EVR_PARAM.
        /// Every field here starts at zero or null.
        /// </summary>
        public int nWindowHandle = 0;
    }
}
