/*
 * Enumerations for encoder and recording profile settings. Most are uint-backed to fit a 32-bit
 * word, while the resolution set is ulong-backed because its bits go past bit 31. Many sets are
 * bit flags (encoder type, bit depth, transcode mode, inputs, resolutions, record formats, H.264
 * profile, deinterlace), so one stored word can hold several options; the rest are sequential
 * indexes. Where present, 0 means not set and an all-ones value means unknown. Descriptions hold
 * either literal text, such as extensions and frame-rate strings, or identifiers with a LAB_
 * prefix.
 */
using System.ComponentModel;

namespace Controllayer.REGISTRY.CONSTANCES
{
    /// <summary>
    /// PROFILE_ENABLE is implicitly 1, and PROFILE_UNKNOWN is uint.MaxValue, which keeps it apart
    /// from both real states.
    /// </summary>
    public enum GARVIDEX_BOOL_ENABLE : uint
    {
        PROFILE_DISABLE = 0,
        PROFILE_ENABLE,
        PROFILE_UNKNOWN = 0xFFFFFFFF                // 0xFFFFFFFF
    };

    /// <summary>
    /// Codec values are sequential, not bit flags, so they cannot be combined in a mask.
    /// </summary>
    public enum GARVIDEX_ENCODE_CODEC_TYPE : uint
    {
        [Description("H.264")]
        CODEC_H264 = 0x00000000,
        [Description("H.265 (HEVC)")]         // 0x00000001
        CODEC_HEVC         // 0x00000001
    };
    /// <summary>
    /// Encoder types are single bits starting at 0x4, with bits 0x1 and 0x2 unused here. A mask of
    /// two types adds their bits, for example 0x4 | 0x10 = 0x14.
    /// </summary>
    public enum GARVIDEX_ENCODE_TYPE : uint
    {
        [Description("QSV")]
        HW_ENCODE_QSV = 0x00000004,
        [Description("AMD")]
        HW_ENCODE_AMD = 0x00000008,
        [Description("NVIDIA")]
        HW_ENCODE_NVIDIA = 0x00000010,
    };

    /// <summary>
    /// Each depth is one bit, so a set of supported depths fits in one word; for example, 8-bit
    /// plus 10-bit is 1 | 2 = 3.
    /// </summary>
    public enum GARVIDEX_ENCODE_BIT_DEPTH : uint
    {
        [Description("8-bit")]
        ENCODE_8_BIT = 1,
        [Description("10-bit")]
        ENCODE_10_BIT = 2,
        [Description("12-bit")]
        ENCODE_12_BIT = 4,
        [Description("16-bit")]
        ENCODE_16_BIT = 8,
    };

    /// <summary>
    /// Modes are single bits from 0x1 to 0x8, so each member has its own bit and none is zero.
    /// </summary>
    public enum GARVIDEX_TRANSCODE_MODE : uint
    {
        [Description("LAB_EDITOR_ORIGINAL")]
        TRANSCODE_MODE_ORIGINAL = 0x00000001,
        [Description("LAB_EDITOR_SDR_TRANSCODE")]
        TRANSCODE_MODE_SDR = 0x00000002,
        [Description("LAB_EDITOR_HDR_TRANSCODE")]
        TRANSCODE_MODE_HDR = 0x00000004,
        [Description("LAB_EDITOR_MP4_TRANSCODE")]
        TRANSCODE_MODE_MP4 = 0x00000008
    };

    /// <summary>
    /// Values start at 1, so 0 is not a valid member here.
    /// </summary>
    public enum GARVIDEX_VIDEO_BITRATE_MODE : uint
    {
        [Description("LAB_EDITOR_ORIGINAL")]
        VIDEO_BITRATE_ORIGIANL = 0x00000001,
        [Description("LAB_CUSTOM")]
        VIDEO_BITRATE_CUSTOM = 0x00000002
    };

    /// <summary>
    /// Values count upward from 0 for the best quality, so a larger number means lower quality.
    /// </summary>
    public enum GARVIDEX_DEVICE_QUALITY : uint
    {
        [Description("LAB_OPTIMAL")]
        PROFILE_QUALITY_BEST = 0,                     // "Best"
        [Description("LAB_GOOD")]
        PROFILE_QUALITY_MEDIUM,                             // "Good"
        [Description("LAB_NORMAL")]
        PROFILE_QUALITY_LOW,                               // "Normal"
    };

    /// <summary>
    /// Zero means backup quality follows the stream setting, and 1 means it follows the record
    /// setting.
    /// </summary>
    public enum GARVIDEX_DEVICE_BACKUP_QUALITY : uint
    {
        [Description("LAB_BACKUP_QUALITY_AS_STREAM")]
        PROFILE_QUALITY_SAME_WITH_STREAM = 0,
        [Description("LAB_BACKUP_QUALITY_AS_RECORD")]
        PROFILE_QUALITY_SAME_WITH_RECORD
    };

    /// <summary>
    /// Each numeric value is the whole-number part of the rate, and fractional rates live only in
    /// the Description. For example, FRAME_RATE_59 is 59 but displays as "59.94", and FRAME_RATE_7
    /// is 7 but displays as "7.5", so arithmetic on the cast value loses the fraction.
    /// </summary>
    public enum FRAME_RATE : uint
    {
        [Description("360")]
        FRAME_RATE_360 = 360,
        [Description("240")]
        FRAME_RATE_240 = 240,
        [Description("144")]
        FRAME_RATE_144 = 144,
        [Description("120")]
        FRAME_RATE_120 = 120,
        [Description("119")]
        FRAME_RATE_119 = 119,
        [Description("100")]
        FRAME_RATE_100 = 100,
        [Description("60")]
        FRAME_RATE_60 = 60,
        [Description("59.94")]
        FRAME_RATE_59 = 59,
        [Description("50")]
        FRAME_RATE_50 = 50,
        [Description("30")]
        FRAME_RATE_30 = 30,
        [Description("29.97")]
        FRAME_RATE_29 = 29,
        [Description("25")]
        FRAME_RATE_25 = 25,
        [Description("24")]
        FRAME_RATE_24 = 24,
        [Description("23.98")]
        FRAME_RATE_23 = 23,
        [Description("20")]
        FRAME_RATE_20 = 20,
        [Description("15")]
        FRAME_RATE_15 = 15,
        [Description("10")]
        FRAME_RATE_10 = 10,

        [Description("8")]
        FRAME_RATE_8 = 8,
        [Description("7.5")]
        FRAME_RATE_7 = 7,
        [Description("5")]
        FRAME_RATE_5 = 5,
    }
    /// <summary>
    /// Zero means not set, 1 and 2 are separate source bits, and uint.MaxValue marks unknown.
    /// </summary>
    public enum GARVIDEX_PROFILE_AUDIO_INPUT : uint
    {
        PROFILE_AUDIO_NOTSET = 0,
        PROFILE_AUDIO_CAPTURECARD = 0x00000001,
        PROFILE_AUDIO_SOUNDCARD = 0x00000002,
        PROFILE_AUDIO_UNKNOW = 0xFFFFFFFF,
    }
    /// <summary>
    /// These are sequential codes from 0 to 7, not bits. HDMI is 0, so a zero value selects HDMI
    /// rather than meaning unset; uint.MaxValue marks unknown.
    /// </summary>
    public enum GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT : uint
    {
        [Description("LAB_SOURCE_HDMI")]
        PROFILE_AUDIO_CAPTURE_INPUT_HDMI = 0x00000000,
        [Description("LAB_SOURCE_AUDIO_IN")]
        PROFILE_AUDIO_CAPTURE_INPUT_AUDIO_LINE_IN = 0x00000001,
        [Description("LAB_LR_CHANNEL")]
        PROFILE_AUDIO_CAPTURE_INPUT_COMPONENT_LR = 0x00000002,
        [Description("LAB_DESKTOP_AUDIO")]
        PROFILE_AUDIO_CAPTURE_INPUT_DESKTOP = 0x00000003,
        [Description("LAB_HDMI_MIC")]
        PROFILE_AUDIO_CAPTURE_INPUT_HDMI_MIC = 0x00000004,
        [Description("LAB_HDMI_AUX")]
        PROFILE_AUDIO_CAPTURE_INPUT_HDMI_AUX = 0x00000005,
        [Description("LAB_STEREO_MIC")]
        PROFILE_AUDIO_CAPTURE_INPUT_LR_MIC = 0x00000006,
        [Description("LAB_STEREO_AUX")]
        PROFILE_AUDIO_CAPTURE_INPUT_LR_AUX = 0x00000007,
        PROFILE_AUDIO_CAPTURE_INPUT_UNKNOWN = 0xFFFFFFFF,
    }

    /// <summary>
    /// The microphone is 0, so zero is a real choice here too, with uint.MaxValue for unknown.
    /// </summary>
    public enum GARVIDEX_PROFILE_AUDIO_SOUNDCARD_INPUT : uint
    {
        PROFILE_AUDIO_SOUNDCARD_INPUT_MIC = 0x00000000,
        PROFILE_AUDIO_SOUNDCARD_INPUT_DESKTOP = 0x00000001,
        PROFILE_AUDIO_SOUNDCARD_INPUT_UNKNOWN = 0xFFFFFFFF,
    }

    /// <summary>
    /// This enum is int-backed, unlike its neighbours. Zero, the PICTURE_BACK_CLOSE member, carries
    /// the LAB_PREVIEW label.
    /// </summary>
    public enum GARVIDEX_DEVICE_PICTURE_BACK
    {
        [Description("LAB_PREVIEW")]
        PICTURE_BACK_CLOSE = 0,
        [Description("LAB_TIMESHIFT")]
        PICTURE_BACK_TIMESHIFT,
        [Description("LAB_LIVE_EDITING")]
        PICTURE_BACK_LIVED_EDIT
    };

    /// <summary>
    /// Video inputs are single bits 1, 2 and 4 between the zero not-set value and the all-ones
    /// unknown value.
    /// </summary>
    public enum GARVIDEX_PROFILE_VIDEO_INPUT : uint
    {
        PROFILE_VIDEO_NOTSET = 0,
        [Description("LAB_SOURCE_HDMI")]
        PROFILE_VIDEO_HDMI = 0x00000001,
        [Description("LAB_SOURCE_COMPONENT")]
        PROFILE_VIDEO_COMPONENT = 0x00000002,
        [Description("D-Sub")]
        PROFILE_VIDEO_DSUB = 0x00000004,
        PROFILE_VIDEO_UNKNOW = 0xFFFFFFFF,
    }

    /// <summary>
    /// Each resolution is one bit in a 64-bit mask. The highest named bit, 0x4000000000 (bit 38)
    /// for 3840x2160, needs more than 32 bits, which is why the backing type is ulong. Bit 0x8000
    /// has no member.
    /// </summary>
    public enum GARVIDEX_PROFILE_RESOULTION : ulong
    {
        PROFILE_RESOLUTION_NOTSET = 0,
        [Description("320x180")]
        PROFILE_RESOLUTION_320x180 = 0x000000000001,
        [Description("320x240")]
        PROFILE_RESOLUTION_320x240 = 0x000000000002,
        [Description("352x240")]
        PROFILE_RESOLUTION_352x240 = 0x000000000004,
        [Description("352x288")]
        PROFILE_RESOLUTION_352x288 = 0x000000000008,
        [Description("576x360")]
        PROFILE_RESOLUTION_576x360 = 0x000000000010,
        [Description("352x480")]
        PROFILE_RESOLUTION_352x480 = 0x000000000020,
        [Description("352x576")]
        PROFILE_RESOLUTION_352x576 = 0x000000000040,
        [Description("480x480")]
        PROFILE_RESOLUTION_480x480 = 0x000000000080,
        [Description("480x576")]
        PROFILE_RESOLUTION_480x576 = 0x000000000100,
        [Description("640x360")]
        PROFILE_RESOLUTION_640x360 = 0x000000000200,
        [Description("640x480")]
        PROFILE_RESOLUTION_640x480 = 0x000000000400,
        [Description("704x576")]
        PROFILE_RESOLUTION_704x576 = 0x000000000800,
        [Description("720x480")]
        PROFILE_RESOLUTION_720x480 = 0x000000001000,
        [Description("720x576")]
        PROFILE_RESOLUTION_720x576 = 0x000000002000,
        [Description("768x480")]
        PROFILE_RESOLUTION_768x480 = 0x000000004000,
        [Description("800x600")]
        PROFILE_RESOLUTION_800x600 = 0x0000000010000,
        [Description("960x540")]
        PROFILE_RESOLUTION_960x540 = 0x0000000020000,
        [Description("1024x768")]
        PROFILE_RESOLUTION_1024x768 = 0x0000000040000,
        [Description("1152x864")]
        PROFILE_RESOLUTION_1152x864 = 0x0000000080000,
        [Description("1280x720")]
        PROFILE_RESOLUTION_1280x720 = 0x0000000100000,
        [Description("1280x768")]
        PROFILE_RESOLUTION_1280x768 = 0x0000000200000,
        [Description("1280x800")]
        PROFILE_RESOLUTION_1280x800 = 0x0000000400000,
        [Description("1280x960")]
        PROFILE_RESOLUTION_1280x960 = 0x0000000800000,
        [Description("1280x1024")]
        PROFILE_RESOLUTION_1280x1024 = 0x0000001000000,
        [Description("1360x768")]
        PROFILE_RESOLUTION_1360x768 = 0x0000002000000,
        [Description("1366x768")]
        PROFILE_RESOLUTION_1366x768 = 0x0000004000000,
        [Description("1400x1050")]
        PROFILE_RESOLUTION_1400x1050 = 0x0000008000000,
        [Description("1440x900")]
        PROFILE_RESOLUTION_1440x900 = 0x0000010000000,
        [Description("1440x1080")]
        PROFILE_RESOLUTION_1440x1080 = 0x0000020000000,
        [Description("1600x900")]
        PROFILE_RESOLUTION_1600x900 = 0x0000040000000,
        [Description("1600x1200")]
        PROFILE_RESOLUTION_1600x1200 = 0x0000080000000,
        [Description("1680x1050")]
        PROFILE_RESOLUTION_1680x1050 = 0x00000100000000,
        [Description("1920x1080")]
        PROFILE_RESOLUTION_1920x1080 = 0x00000200000000,
        [Description("1920x1200")]
        PROFILE_RESOLUTION_1920x1200 = 0x00000400000000,
        [Description("2560x1080")]
        PROFILE_RESOLUTION_2560x1080 = 0x00000800000000,
        [Description("2560x1440")]
        PROFILE_RESOLUTION_2560x1440 = 0x00001000000000,
        [Description("3440x1440")]
        PROFILE_RESOLUTION_3440x1440 = 0x00002000000000,
        [Description("3840x2160")]
        PROFILE_RESOLUTION_3840x2160 = 0x00004000000000,
        /// <summary>
        /// All 64 bits are set here, so a test such as (value &amp; PROFILE_RESOLUTION_1920x1080)
        /// != 0 is also true for this unknown value.
        /// </summary>
        PROFILE_RESOLUTION_UNKNOW = 0xFFFFFFFFFFFFFFFF,
    }

    /// <summary>
    /// Values 0x1 to 0x20 and their extensions match REC_TYPE member by member, so a numeric cast
    /// maps each format to the member with the same extension. NOTSET and UNKNOW have no REC_TYPE
    /// counterpart.
    /// </summary>
    public enum GARVIDEX_PROFILE_RECORD_FORMAT : uint
    {
        PROFILE_RECORD_FORMAT_NOTSET = 0,
        [Description(".mp4")]
        PROFILE_RECORD_FORMAT_H264 = 0x00000001,
        [Description(".ts")]
        PROFILE_RECORD_FORMAT_TS = 0x00000002,
        [Description(".avi")]
        PROFILE_RECORD_FORMAT_AVI = 0x00000004,
        [Description(".wmf")]
        PROFILE_RECORD_FORMAT_WMF = 0x00000008,
        [Description(".mp3")]
        PROFILE_RECORD_FORMAT_MP3 = 0x00000010,
        [Description(".aac")]
        PROFILE_RECORD_FORMAT_AAC = 0x00000020,
        PROFILE_RECORD_FORMAT_UNKNOW = 0xFFFFFFFF
    }


    /// <summary>
    /// Profiles are single bits, with MAIN at 2 and HIGH at 4. This ordering differs from
    /// REC_H264_PROFILE, where HIGH is 1 and MAIN is 2.
    /// </summary>
    public enum GARVIDEX_PROFILE_H264_PROFILE : uint
    {
        [Description("BASELINE")]
        PROFILE_H264_PROFILE_BASELINE = 0x1,
        [Description("MAIN")]
        PROFILE_H264_PROFILE_MAIN = 0x2,
        [Description("HIGH")]
        PROFILE_H264_PROFILE_HIGH = 0x4,
        [Description("MAIN10")]
        PROFILE_H264_PROFILE_MAIN10 = 0x8,
        [Description("UNKNOW")]
        PROFILE_H264_PROFILE_UNKNOW = 0xFFFFFFFF
    };

    /// <summary>
    /// This int-backed index follows the same order as REC_H264_LEVEL, from 0 for level 1 to 15 for
    /// AUTO, so a cast between the two keeps the level. Each Description gives the dotted level
    /// text, for example "3.1" for value 8.
    /// </summary>
    public enum GARVIDEX_PROFILE_H264_LEVEL
    {
        [Description("1")]
        PROFILE_H264_VIDEO_LEVEL_1,
        [Description("1.1")]
        PROFILE_H264_VIDEO_LEVEL_11,
        [Description("1.2")]
        PROFILE_H264_VIDEO_LEVEL_12,
        [Description("1.3")]
        PROFILE_H264_VIDEO_LEVEL_13,
        [Description("2")]
        PROFILE_H264_VIDEO_LEVEL_2,
        [Description("2.1")]
        PROFILE_H264_VIDEO_LEVEL_21,
        [Description("2.2")]
        PROFILE_H264_VIDEO_LEVEL_22,
        [Description("3")]
        PROFILE_H264_VIDEO_LEVEL_3,
        [Description("3.1")]
        PROFILE_H264_VIDEO_LEVEL_31,
        [Description("3.2")]
        PROFILE_H264_VIDEO_LEVEL_32,
        [Description("4")]
        PROFILE_H264_VIDEO_LEVEL_4,
        [Description("4.1")]
        PROFILE_H264_VIDEO_LEVEL_41,
        [Description("4.2")]
        PROFILE_H264_VIDEO_LEVEL_42,
        [Description("5")]
        PROFILE_H264_VIDEO_LEVEL_5,
        [Description("5.1")]
        PROFILE_H264_VIDEO_LEVEL_51,
        PROFILE_H264_VIDEO_LEVEL_AUTO
    };

    /// <summary>
    /// Quality rises from 0 for lowest to 4 for optimal, which is the opposite direction to
    /// GARVIDEX_DEVICE_QUALITY, where 0 is best.
    /// </summary>
    public enum GARVIDEX_PROFILE_H264_QUALITY : uint
    {
        [Description("LAB_ENCODER_LOWEST_QUALITY")]
        LAB_ENCODER_LOWEST_QUALITY = 0,
        [Description("LAB_ENCODER_LOW_QUALITY")]
        LAB_ENCODER_LOW_QUALITY,
        [Description("LAB_ENCODER_NORMAL_QUALITY")]
        LAB_ENCODER_NORMAL_QUALITY,
        [Description("LAB_ENCODER_GOOD_QUALITY")]
        LAB_ENCODER_GOOD_QUALITY,
        [Description("LAB_ENCODER_OPTIMAL_QUALITY")]
        LAB_ENCODER_OPTIMAL_QUALITY
    };

    /// <summary>
    /// Three sequential values run from 0 for the default to 2 for the high-quality setting.
    /// </summary>
    public enum GARVIDEX_PROFILE_NVIDIA_QUALITY : uint
    {
        [Description("LAB_ENCODER_DEFAULT")]
        LAB_ENCODER_DEFAULT = 0,
        [Description("LAB_ENCODER_HIGH_PERFORMANCE")]
        LAB_ENCODER_HIGH_PERFORMANCE,
        [Description("LAB_ENCODER_HIGH_QUALITY")]
        LAB_ENCODER_HIGH_QUALITY
    };

    /// <summary>
    /// These are the DEINTERLACE_MODE modes in the same order, but as bits. For a DEINTERLACE_MODE
    /// index n of 1 or more, the bit is 1 &lt;&lt; (n - 1): BLEND at index 3 becomes 0x4, and VMR
    /// at index 7 becomes 0x40, while NONE stays 0.
    /// </summary>
    public enum GARVIDEX_PROFILE_DEINTERLACE : uint
    {
        PROFILE_DEINTERLACE_MODE_NONE = 0x00000000,
        PROFILE_DEINTERLACE_MODE_WEAVE = 0x00000001,
        PROFILE_DEINTERLACE_MODE_BOB = 0x00000002,
        PROFILE_DEINTERLACE_MODE_BLEND = 0x00000004,
        PROFILE_DEINTERLACE_MODE_LOWLOSS = 0x00000008,
        PROFILE_DEINTERLACE_MODE_TEMPORAL = 0x00000010,
        PROFILE_DEINTERLACE_MODE_EDGEPROGRESSIVE = 0x00000020,
        PROFILE_DEINTERLACE_MODE_VMR = 0x00000040,
    };
}
