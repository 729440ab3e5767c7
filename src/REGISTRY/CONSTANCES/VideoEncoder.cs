/*
 * Lists the H.264 level choices as an enum whose members, except the last, each carry a
 * Description attribute holding the dotted level text, so code that reads DescriptionAttribute can
 * turn a member into a label such as "3.1".
 */
using System.ComponentModel;

namespace Controllayer.REGISTRY.CONSTANCES
{
    /// <summary>
    /// Members have no explicit values, so each number is its position counted from zero, not the
    /// level itself: PROFILE__H264_VIDEO_LEVEL_31 is 8 and PROFILE__H264_VIDEO_LEVEL_51 is 14;
    /// inserting or reordering members changes every later number.
    /// </summary>
    public enum GARVIDEX_PROFILE__H264_LEVEL
    {
        /// <summary>
        /// 1
        /// </summary>
       [Description("1")]
        PROFILE__H264_VIDEO_LEVEL_1,

        /// <summary>
        /// 1.1
        /// </summary>
        [Description("1.1")]
        PROFILE__H264_VIDEO_LEVEL_11,

        /// <summary>
        /// 1.2
        /// </summary>
        [Description("1.2")]
        PROFILE__H264_VIDEO_LEVEL_12,

        /// <summary>
        /// 1.3
        /// </summary>
        [Description("1.3")]
        PROFILE__H264_VIDEO_LEVEL_13,

        /// <summary>
        /// 2
        /// </summary>
        [Description("2")]
        PROFILE__H264_VIDEO_LEVEL_2,

        /// <summary>
        /// 2.1
        /// </summary>
        [Description("2.1")]
        PROFILE__H264_VIDEO_LEVEL_21,

        /// <summary>
        /// 2.2
        /// </summary>
        [Description("2.2")]
        PROFILE__H264_VIDEO_LEVEL_22,

        /// <summary>
        /// 3
        /// </summary>
        [Description("3")]
        PROFILE__H264_VIDEO_LEVEL_3,

        /// <summary>
        /// 3.1
        /// </summary>
        [Description("3.1")]
        PROFILE__H264_VIDEO_LEVEL_31,

        /// <summary>
        /// 3.2
        /// </summary>
        [Description("3.2")]
        PROFILE__H264_VIDEO_LEVEL_32,

        /// <summary>
        /// 4
        /// </summary>
        [Description("4")]
        PROFILE__H264_VIDEO_LEVEL_4,

        /// <summary>
        /// 4.1
        /// </summary>
        [Description("4.1")]
        PROFILE__H264_VIDEO_LEVEL_41,

        /// <summary>
        /// 4.2
        /// </summary>
        [Description("4.2")]
        PROFILE__H264_VIDEO_LEVEL_42,

        /// <summary>
        /// 5
        /// </summary>
        [Description("5")]
        PROFILE__H264_VIDEO_LEVEL_5,

        /// <summary>
        /// 5.1
        /// </summary>
        [Description("5.1")]
        PROFILE__H264_VIDEO_LEVEL_51,

        /// <summary>
        /// Has no Description attribute, so a DescriptionAttribute lookup finds none here; its
        /// value is 15, one past PROFILE__H264_VIDEO_LEVEL_51.
        /// </summary>
        PROFILE__H264_VIDEO_LEVEL_AUTO,
    }
}
