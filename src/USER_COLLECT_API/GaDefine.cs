/*
 * Declares the enums that label analytics events: source types, text and DTV modes, stream
 * services and qualities, video formats, actions and action details. Most members carry a
 * Description attribute holding a readable label. Several enums take their numbers from the
 * program's own enums, so a value casts across unchanged. Members without explicit values, as in
 * GA_LED_MODE, are numbered from 0.
 */
using System.ComponentModel;

namespace Controllayer.USER_COLLECT_API
{
    /// <summary>
    /// Numbered 0 to 9, with UNKNOWN as 0; unlike most enums here, no member has a Description.
    /// </summary>
    public enum GA_PIP_TYPE
    {
        UNKNOWN = 0,
        AVER_DEVICE = 1,
        AVER_PC = 2,
        OTHER_DEVICE = 3,
        MEDIA_PHOTO = 4,
        MEDIA_VIDEO = 5,
        WEBCAM = 6,
        TEXT_MARQUEE = 7,
        WEB_BROSWER = 8,
        DTV_CAPTURE = 9,
    }

    /// <summary>
    /// Text modes 0 to 2, each labelled in the form "Text Mode (...)".
    /// </summary>
    public enum GA_TEXT_MODE
    {
        [Description("Text Mode (Normal)")]
        NORMAL = 0,
        [Description("Text Mode (Marquee)")]
        MARQUEE = 1,
        [Description("Text Mode (Fade Out)")]
        FADEOUT = 2,
    }

    /// <summary>
    /// NULL (0) is labelled as no DTV mode; 1 and 2 are full screen and part screen.
    /// </summary>
    public enum GA_DTV_MODE
    {
        [Description("DTV Mode (NULL)")]
        NULL = 0,
        [Description("DTV Mode (Full Screen)")]
        FULLSCREEN = 1,
        [Description("DTV Mode (Patr Screen)")]
        PARTSCREEN = 2,
    }

    /// <summary>
    /// Each member takes the number of the matching STREAM_SERVICE member, so
    /// (GA_STREAM_SERVICE)(int)STREAM_SERVICE.SERVICE_TWITCH is SERVICE_TWITCH, and its Description
    /// gives the label "Twitch". A service added to STREAM_SERVICE needs a member here too;
    /// otherwise the cast gives a value that matches no member.
    /// </summary>
    public enum GA_STREAM_SERVICE
    {
        [Description("Unknow")]
        SERVICE_NONE = (int)STREAM_SERVICE.SERVICE_NONE,
        [Description("RTMP")]
        SERVICE_RTMP = (int)STREAM_SERVICE.SERVICE_RTMP,
        [Description("Twitch")]
        SERVICE_TWITCH = (int)STREAM_SERVICE.SERVICE_TWITCH,
        /// <summary>
        /// Built from STREAM_SERVICE.STREAM_SERVICE_USTREAM, whose name does not follow the
        /// SERVICE_ pattern of the other members.
        /// </summary>
        [Description("Ustream")]
        SERVICE_USTREAM = (int)STREAM_SERVICE.STREAM_SERVICE_USTREAM,
        [Description("Youtube")]
        SERVICE_YOUTUBE = (int)STREAM_SERVICE.SERVICE_YOUTUBE,
        [Description("NicoNico")]
        SERVICE_NICONICO = (int)STREAM_SERVICE.SERVICE_NICONICO,
        [Description("SmashCast")]
        SERVICE_SMASHCAST = (int)STREAM_SERVICE.SERVICE_SMASHCAST,
        [Description("Facebook")]
        SERVICE_FACEBOOK = (int)STREAM_SERVICE.SERVICE_FACEBOOK,
        [Description("Mixer")]
        SERVICE_MIXER = (int)STREAM_SERVICE.SERVICE_MIXER,
        [Description("DouYu")]
        SERVICE_DOUYU = (int)STREAM_SERVICE.SERVICE_DOUYU,
        [Description("SOOP")]
        SERVICE_SOOP = (int)STREAM_SERVICE.SERVICE_SOOP,
        [Description("KuaiShou")]
        SERVICE_KUAI_SHOU = (int)STREAM_SERVICE.SERVICE_KUAI_SHOU,
    }

    /// <summary>
    /// Mirrors the STREAM_QUALITY numbers. The labels differ from the member names: MEDIUM is
    /// "Good", LOW is "Normal" and SELFDEF is "Custom".
    /// </summary>
    public enum GA_STREAM_QUALITY
    {
        [Description("Best")]
        QUALITY_BEST = (int)STREAM_QUALITY.QUALITY_BEST,
        [Description("Good")]
        QUALITY_MEDIUM = (int)STREAM_QUALITY.QUALITY_MEDIUM,
        [Description("Normal")]
        QUALITY_LOW = (int)STREAM_QUALITY.QUALITY_LOW,
        [Description("Custom")]
        QUALITY_SELFDEF = (int)STREAM_QUALITY.QUALITY_SELFDEF,
    }

    /// <summary>
    /// Unsigned because its values come from GARVIDEX_DEVICE_QUALITY cast to uint. The labels match
    /// those of GA_STREAM_QUALITY.
    /// </summary>
    public enum GA_GARVIDEX_DEVICE_QUALITY : uint
    {
        [Description("Best")]
        PROFILE_QUALITY_BEST = (uint)REGISTRY.CONSTANCES.GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST,
        [Description("Good")]
        PROFILE_QUALITY_MEDIUM = (uint)REGISTRY.CONSTANCES.GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM,
        [Description("Normal")]
        PROFILE_QUALITY_LOW = (uint)REGISTRY.CONSTANCES.GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW,
    }

    /// <summary>
    /// Mirrors AVER_VIDEO_FORMAT as uint. FORMAT_AUTO and FORMAT_UNKNOWN have no Description,
    /// unlike every other member.
    /// </summary>
    public enum GA_AVER_VIDEO_FORMAT : uint
    {
        FORMAT_AUTO = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_AUTO,
        [Description("YUY2")]
        FORMAT_YUY2 = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_YUY2,
        [Description("H.264")]
        FORMAT_H264 = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_H264,
        [Description("Motion JPEG")]
        FORMAT_MJPG = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_MJPG,
        [Description("NV12")]
        FORMAT_NV12 = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_NV12,
        [Description("RGB32")]
        FORMAT_RGB32 = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_RGB32,
        [Description("ARGB")]
        FORMAT_ARGB = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_ARGB,
        [Description("TS")]
        FORMAT_TS = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_TS,
        [Description("YV12")]
        FORMAT_YV12 = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_YV12,
        [Description("RGB24")]
        FORMAT_RGB24 = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_RGB24,
        [Description("UYVY")]
        FORMAT_UYVY = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_UYVY,
        [Description("P010")]
        FORMAT_P010 = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_P010,
        [Description("P210")]
        FORMAT_P210 = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_P210,
        FORMAT_UNKNOWN = (uint)GraphManagerParam.AVER_VIDEO_FORMAT.FORMAT_UNKNOWN,
    }

    /// <summary>
    /// Actions numbered 0 to 21 with no gaps, each labelled by its Description.
    /// </summary>
    public enum GA_FUNCTION_ACTION
    {
        [Description("Snap Shot")]
        SNAP_SHOT = 0,
        [Description("Audio Controll")]
        AUDIO_CONTROLL = 1,
        [Description("Full Screen")]
        FULL_SCREEN = 2,
        [Description("Profile Action")]
        PROFILE_ACTION = 3,
        [Description("Scenes Action")]
        SCENES_ACTION = 4,
        [Description("Source Action")]
        SOURCE_ACTION = 5,
        [Description("Profile Import Export")]
        PROFILE_IMPORT_EXPORT = 6,
        [Description("Hot Key Setting")]
        HOT_KEY_SETTING = 7,
        [Description("FAQ Click")]
        FAQ_BUTTON = 8,
        [Description("Problem and Advice")]
        PROBLEM_AND_ADVICE = 9,
        [Description("News Click")]
        NEWS_CLICK = 10,
        [Description("Multi/Single Mode")]
        MULTI_SINGLE_MODE = 11,
        [Description("File Manager Action")]
        FILE_MANAGER_ACTION = 12,
        [Description("PC-Free Count")]
        OTHER_PCFREE_COUNT = 13,
        [Description("Audio Device Delay Setting")]
        OTHER_AUDIO_DEVICE_DELAY_SETTING = 14,
        [Description("External source Delay Setting")]
        OTHER_EXTERNAL_SOURCE_DELAY_SETTING = 15,
        [Description("FAQ Send Problem and Advice")]
        OTHER_PROBLEM_AND_ADVICE = 16,
        [Description("Language Setting")]
        OTHER_LANGUAGE_SETTING = 17,
        [Description("Multi-Stream Function Click")]
        MULTI_STREAM_FUNCTION_CLICK = 18,
        [Description("End of Stream (Image)")]
        END_OF_STREAM_IMAGE = 19,
        [Description("End of Stream (Video)")]
        END_OF_STREAM_VIDEO = 20,
        [Description("End of Stream (Other)")]
        END_OF_STREAM_OTHER = 21,
    }

    /// <summary>
    /// UNKNOW is -1, outside the labelled range of 0 to 45, and has no Description. Labels ending
    /// in "(0/1)" describe a two-state setting reported as 0 or 1.
    /// </summary>
    public enum GA_FUNCTION_DETIAL
    {
        UNKNOW = -1,
        [Description("Audio Contorl Window Click")]
        AUDIO_CONTORL_WINDOW_CLICK = 0,
        [Description("Device Sound Preview On/Off (0/1)")]
        DEVICE_SOUND_PREVIEW_CLICK = 1,
        [Description("All Audio Mute/Not Mut (0/1)")]
        ALL_AUDIO_MUTE_SWITCH = 2,
        [Description("DTA On/Off (0/1)")]
        DTA = 3,
        [Description("Full Screen On/Off (0/1)")]
        FULL_SCREEN = 4,
        [Description("External Source Add Click")]
        EXTERNAL_SOURCE_ADD_CLICK = 5,
        [Description("External Source Delete Click")]
        EXTERNAL_SOURCE_DELETE_CLICK = 6,
        [Description("All External Source Mute/Not Mut (0/1)")]
        ALL_EXTERNAL_SOURCE_MUTE_SWITCH = 7,
        [Description("Record Profile Add/Remove (0/1)")]
        RECORD_PROFILE = 8,
        [Description("Stream Profile Add/Remove (0/1)")]
        STREAM_PROFILE = 9,
        [Description("Backup Profile Add/Remove (0/1)")]
        BACKUP_PROFILE = 10,
        [Description("DXVA On/Off (0/1)")]
        DXVA_SWITCH = 11,
        [Description("Scenes Action (Normal Add)")]
        SCENES_ADD_NORMAL = 12,
        [Description("Scenes Action (Basic Add)")]
        SCENES_ADD_BASIC = 13,
        [Description("Scenes Action (Record Add)")]
        SCENES_ADD_RECORD = 14,
        [Description("Scenes Action (Stream Add)")]
        SCENES_ADD_STREAM = 15,
        [Description("Scenes Action (Chat Add)")]
        SCENES_ADD_CHAT = 16,
        [Description("Scenes Action (Away Add)")]
        SCENES_ADD_AWAY = 17,
        [Description("Scenes Action (Auto Stream Plus Word Add)")]
        SCENES_ADD_AUTO_STREAM_WORD = 18,
        [Description("Scenes Action (Auto Stream Add)")]
        SCENES_ADD_AUTO_STREAM = 19,
        [Description("Scenes Action (Auto Basic Add)")]
        SCENES_ADD_AUTO_BASIC = 20,
        [Description("Scenes Delete Click")]
        SCENES_DELETE_CLICK = 21,
        [Description("Profile Import/Export (0/1)")]
        PROFILE_IMPORT_EXPORT = 22,
        [Description("Hot Key (Start/Stop Record/Stream)")]
        HOT_KEY_START_STOP_RECORD_STREAM = 23,
        [Description("Hot Key (On/Off Mic)")]
        HOT_KEY_ON_OFF_MIC = 24,
        [Description("Hot Key (Snapshot)")]
        HOT_KEY_SNAPSHOT = 25,
        [Description("Hot Key (Live Editing Mark)")]
        HOT_KEY_LIVE_EDITING_MARK = 26,
        [Description("Hot Key (Hold for Speak)")]
        HOT_KEY_HOLD_FOR_SPEAK = 27,
        [Description("Multi-Mode Click")]
        MULTI_MODE_CLICK = 28,
        [Description("Single-Mode Click")]
        SINGLE_MODE_CLICK = 29,
        [Description("File Manager Edit Click")]
        FILE_MANAGER_EDIT_CLICK = 30,
        [Description("File Manager Delete Click")]
        FILE_MANAGER_DELETE_CLICK = 31,
        [Description("Record Times")]
        OTHER_RECORD_TIMES = 32,
        [Description("Send Problem")]
        OTHER_SEND_PROBLEM = 33,
        [Description("Send Advice")]
        OTHER_SEND_ADVICE = 34,
        [Description("Multi-Stream Create Profile")]
        MULTI_STREAM_CREATE_PROFILE = 35,
        [Description("Multi-Stream Edit Profile")]
        MULTI_STREAM_EDIT_PROFILE = 36,
        [Description("Multi-Stream Delete Profile")]
        MULTI_STREAM_DELETE_PROFILE = 37,
        [Description("Multi-Stream Add Stream Platform")]
        MULTI_STREAM_ADD_STREAM_PLATFORM = 38,
        [Description("Multi-Stream Speed Test Link")]
        MULTI_STREAM_SPEED_TEST_LINK = 39,
        [Description("Multi-Stream Smart Analytic")]
        MULTI_STREAM_SMART_ANALYTIC = 40,
        [Description("Multi-Stream Manual editing")]
        MULTI_STREAM_MANUAL_EDITING = 41,
        [Description("Multi-Stream Add Encoder Profile")]
        MULTI_STREAM_ADD_ENCODER_PROFILE = 42,
        [Description("Multi-Stream Add Encoder Des Info")]
        MULTI_STREAM_ADD_ENCODER_DES_INFO = 43,
        [Description("Multi-Stream Manual Caculate")]
        MULTI_STREAM_MANUAL_CACULATE = 44,
        [Description("Multi-Stream Manual Delete Encoder Profile")]
        MULTI_STREAM_MANUAL_DELETE_ENCODER_PROFILE = 45,
    }

    /// <summary>
    /// Has no explicit values, so RAINBOW is 0 and SINGLE_COLOR is 1.
    /// </summary>
    public enum GA_LED_MODE
    {
        [Description("Rainbow")]
        RAINBOW,
        [Description("Single Color")]
        SINGLE_COLOR,
    }

    /// <summary>
    /// Only the values 0 and 1, with no Description labels.
    /// </summary>
    public enum FACEBOOK_TARGET_TYPE
    {
        FB_SELF_WALL = 0,
        FB_ACOUNTS = 1,
    }
}
