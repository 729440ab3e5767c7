/*
 * Enumerations shared by the capture, recording and streaming code: container formats, color
 * ranges and conversions, audio and video sources, deinterlace modes, protection function codes,
 * LED status codes and graph flags. Some are bit flags that can be OR-combined, while others are
 * plain sequential indexes, so check which kind an enum is before combining values. Two enums take
 * their values from other enums: AVGRAPH_RUNTIMEINFO shifts 1 by CALLBACK_BIT_FLAG positions, and
 * AVSUBGRAPH_TYPE starts at AVGraphMode.GRAPH_EXPORT, so renumbering those enums silently changes
 * these. Description attributes carry file extensions or label text for members.
 */
using System.ComponentModel;

namespace Controllayer.GraphManagerParam
{
    /// <summary>
    /// Members are implicit 0, 1 and 2 in declaration order, so inserting a member renumbers the
    /// ones after it.
    /// </summary>
    public enum GARVIDEX_ENCODE_PROPERTY
    {
        ENCODE_BIT_DEPTH,
        ENCODE_PROFILE,
        ECODE_MAX_RESOLUTION,
    }

    /// <summary>
    /// Each member is a single bit, so several formats fit in one mask; for example REC_H264 |
    /// REC_AAC is 0x21. Each Description holds the file extension for that format.
    /// </summary>
    public enum REC_TYPE
    {
        [Description(".mp4")]
        REC_H264 = 0x00000001,
        [Description(".ts")]
        REC_TS = 0x00000002,
        [Description(".avi")]
        REC_AVI = 0x00000004,
        [Description(".wmf")]
        REC_WMF_CUSTOMIZE = 0x00000008,

        [Description(".mp3")]
        REC_MP3 = 0x00000010,
        [Description(".aac")]
        REC_AAC = 0x00000020,
    }

    /// <summary>
    /// The first three members are 0, 1 and 2, and COLOR_UNDEF_RANGE is 3.
    /// </summary>
    public enum AV_COLOR_RANGE
    {
        COLOR_LIMIT_RANGE,
        COLOR_FULL_RANGE,
        COLOR_AUTO_RANGE,
        COLOR_UNDEF_RANGE,
        /// <summary>
        /// MAX_COLOR_RANGE is an alias with the same value 3 as COLOR_UNDEF_RANGE, so ToString on 3
        /// may return either name.
        /// </summary>
        MAX_COLOR_RANGE=COLOR_UNDEF_RANGE,
    }

    public enum COLOR_CONVERSION
    {
        COLOR_CONVERSION_601_LIMIT,
        COLOR_CONVERSION_601_FULL,
        COLOR_CONVERSION_709_LIMIT,
        COLOR_CONVERSION_709_FULL,
    }

    public enum AV_EDID_MODE
    {
        NOTIFY_EDID_MONITOR = 0,
        /// <summary>
        /// The nested parentheses do not change the value: 1 &lt;&lt; 2 is 4.
        /// </summary>
        NOTIFY_EDID_MERGED = ((((( 1 << 2)))))
    };

    /// <summary>
    /// Values are 0 for BASELINE, 1 for HIGH and 2 for MAIN. GARVIDEX_PROFILE_H264_PROFILE instead
    /// uses bits 1, 2 and 4 with MAIN before HIGH, so converting between the two needs an explicit
    /// mapping rather than a cast.
    /// </summary>
    public enum REC_H264_PROFILE : uint
    {
        [Description("BASELINE")]
        REC_H264_VIDEO_PROFILE_BASELINE,
        [Description("HIGH")]
        REC_H264_VIDEO_PROFILE_HIGH,
        [Description("MAIN")]
        REC_H264_VIDEO_PROFILE_MAIN,
    };
    /// <summary>
    /// Each value is a position from 0 to 15, not the level number itself: REC_H264_VIDEO_LEVEL_31
    /// is 8, and AUTO is 15.
    /// </summary>
    public enum REC_H264_LEVEL
    {
        REC_H264_VIDEO_LEVEL_1,
        REC_H264_VIDEO_LEVEL_11,
        REC_H264_VIDEO_LEVEL_12,
        REC_H264_VIDEO_LEVEL_13,
        REC_H264_VIDEO_LEVEL_2,
        REC_H264_VIDEO_LEVEL_21,
        REC_H264_VIDEO_LEVEL_22,
        REC_H264_VIDEO_LEVEL_3,
        REC_H264_VIDEO_LEVEL_31,
        REC_H264_VIDEO_LEVEL_32,
        REC_H264_VIDEO_LEVEL_4,
        REC_H264_VIDEO_LEVEL_41,
        REC_H264_VIDEO_LEVEL_42,
        REC_H264_VIDEO_LEVEL_5,
        REC_H264_VIDEO_LEVEL_51,
        REC_H264_VIDEO_LEVEL_AUTO
    };

    public enum AV_AUDIO_SOURCE
    {
        /// <summary>
        /// AUDIO_NONE is 0 and has no Description, unlike the real sources.
        /// </summary>
        AUDIO_NONE,
        [Description("HDMI")]
        AUDIO_HDMI,
        [Description("Audio In")]
        AUDIO_LINE_IN,
        [Description("Component-LR")]
        AUDIO_COMPONENT_LR,
    };
    public enum AV_VIDEO_SOURCE
    {
        VIDEO_NONE,
        [Description("HDMI")]
        VIDEO_HDMI,
        [Description("Component")]
        VIDEO_COMPONENT,
        [Description("D-Sub")]
        VIDEO_DSUB,
        [Description("SDI")]
        VIDEO_SDI
    };

    public enum AV_STABILIZE
    {
        NOISE_FILTER_LOW,
        NOISE_FILTER_MEDIUM,
        NOISE_FILTER_HIGH
    };

    public enum DEINTERLACE_MODE
    {
        DEINTERLACE_NONE,
        DEINTERLACE_WEAVE,
        DEINTERLACE_BOB,
        DEINTERLACE_BLEND,
        DEINTERLACE_LOWLOSS,
        DEINTERLACE_TEMPORAL,
        DEINTERLACE_EDGEPROGRESSIVE,
        DEINTERLACE_VMR,
    }

    /// <summary>
    /// Each function code is a single bit from 0x00010000 upward, which leaves the low 16 bits of
    /// the word clear.
    /// </summary>
    public enum AV_COPP_FUNC
    {
        AV_CHAIN_XML = 0x00010000,
        AV_CHECK_CHAIN = 0x00020000,
        AV_BUS_TYPE = 0x00040000,
        AV_CONNECTOR_TYPE = 0x00080000,
        AV_Display_DATA = 0x00100000,
        AV_HDCP_KEY = 0x00200000,
        AV_PROTECT_TYPE = 0x00400000,
        AV_PROTECT_LEVEL = 0x00800000,
        AV_COPP_CTRL = 0x01000000,
        AV_SIGNAL_DATA = 0x02000000,
        AV_CSHARP_COPP_CTRL = 0x04000000,
        AV_CRL_SIZE = 0x08000000,
        AV_LOAD_DRM = 0x10000000,
    }

    public enum AVLED_STATUS
    {
        [Description("power-on status")]
        AVLED_STATUS_POWER_ON = 1,
        [Description("Found driver status")]
        AVLED_STATUS_DEVICE_READY = 2,
        [Description("Opening AP")]
        AVLED_STATUS_AP_OPEN = 3,
        [Description("AP is ready")]
        AVLED_STATUS_AP_READY = 4,
        [Description("Closing AP")]
        AVLED_STATUS_AP_CLOSE = 5,
        [Description("change capture mode")]
        AVLED_STATUS_CHANGE_MODE = 6,
        [Description("Start recording")]
        AVLED_STATUS_START_RECORD = 7,
        [Description("Start streaming")]
        AVLED_STATUS_START_STREAM = 8,
        [Description("export live editing")]
        AVLED_STATUS_EXPORT_LIVE_EDITING = 9,
        [Description("Disk-space is running out")]
        AVLED_WARNING_NO_SPACE = 10,
        [Description("Error HDCP")]
        AVLED_ERROR_HDCP = 11,
        [Description("Error for no driver")]
        AVLED_ERROR_NO_DRIVER = 12,
        [Description("Error for no space")]
        AVLED_ERROR_NO_SPACE = 13,
        [Description("Error when disk-space is running out")]
        AVLED_ERROR_NO_MEMCARD = 14,
        [Description("Error failed recording")]
        AVLED_ERROR_FAILED_RECORD = 15,
        [Description("Error failed streaming")]
        AVLED_ERROR_FAILED_STREAM = 16,
        [Description("Error failed live editing")]
        AVLED_ERROR_FAILED_LIVE_EDITING = 17,
        [Description("Error no network")]
        AVLED_ERROR_NO_NETWORK = 18,
        [Description("Error no signal")]
        AVLED_ERROR_NO_SIGNAL = 19,

        /// <summary>
        /// Numbering jumps from 19 to 28, so values 20 to 27 have no named member.
        /// </summary>
        AVLED_BRIGHTNESS_0 = 28,
        AVLED_BRIGHTNESS_25 = 29,
        AVLED_BRIGHTNESS_50 = 30,
        AVLED_BRIGHTNESS_75 = 31,
        AVLED_BRIGHTNESS_100 = 32,
        AVLED_STATUS_CHANGE_AP_MODE = 33,
    }
    public enum AVGRAPHSTYLE : uint
    {
        AVGRAPH_H264 = 1,
        AVGRAPH_H264_STREAM = 3,
    }

    // masks of the graph info word (see CALLBACK_BIT_FLAG)
    public enum AVGRAPH_RUNTIMEINFO : uint
    {
        /// <summary>
        /// Masks are built from CALLBACK_BIT_FLAG bit positions. Test a member with (info &amp;
        /// mask) != 0, and note that it moves if that flag enum is renumbered.
        /// </summary>
        AVGRAPH_RUNTIMEINFO_STREAM_STOP = 1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_IS_NOT_NETWORK,
        AVGRAPH_RUNTIMEINFO_NO_SIGNAL = 1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_NO_SIGNAL,
    }

    public enum AVSUBGRAPH_TYPE
    {
        /// <summary>
        /// This member takes the numeric value of AVGraphMode.GRAPH_EXPORT, and ASG_TRANSCODE_VIDEO
        /// follows it as that value plus one.
        /// </summary>
        ASG_EXPORT_VIDEO = (int)AVGraphMode.GRAPH_EXPORT,
        ASG_TRANSCODE_VIDEO,
    }

    public enum AVSUBGRAPH_SOURCE_TYPE
    {
        ASST_DEVICE = 0,
    }

    public enum START_GRAPH_RESULT : uint
    {
        /// <summary>
        /// The two results are separate bits, 0x100 and 0x200, so a single result word can report
        /// both plug-ins.
        /// </summary>
        CReturnRecordPlugIn = 0x100,
        CReturnStreamPlugin = 0x200,
    }

    /// <summary>
    /// for Message
    /// </summary>
    public enum GAMECODER_MESSAGE_TYPE { WM_USER = 0x0400, WM_DIRECTSHOW_EVENT = WM_USER + 530, WM_CLOSE_VIDEO, WM_PLAYBACK_FINISH, WM_TIMESHIFT_EVENT };
}
