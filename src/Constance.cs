using System.ComponentModel;

namespace Controllayer
{
    /// <summary>
    /// 视频编码器类型
    /// </summary>
    public enum AVER_ENCODE_TYPE : uint
    {
        /// <summary>
        /// 视频电视软编 H264
        /// </summary>
        [Description("H.264")]
        SW_ENCODE_X264 = 0x01,

        /// <summary>
        /// 视频电视软编 H264
        /// </summary>
        [Description("H.264")]
        SW_ENCODE_H264 = 0x01 << 1,

        /// <summary>
        /// 介面显示卡硬编 Intel QSV
        /// </summary>
        [Description("QSV")]
        HW_ENCODE_QSV = 0x01 << 2,

        /// <summary>
        /// 介面显示卡硬编 AMD
        /// </summary>
        [Description("AMD")]
        HW_ENCODE_AMD = 0x01 << 3,

        /// <summary>
        /// 介面显示卡硬编 NVIDIA
        /// </summary>
        [Description("NVIDIA")]
        HW_ENCODE_NVIDIA = 0x01 << 4,
    }

    /// <summary>
    /// 画质&amp;讯务
    /// </summary>
    public enum STREAM_QUALITY_REQ_LEVEL
    {
        /// <summary>
        /// 预设
        /// </summary>
        [Description("LAB_CUSTOM")]
        NONE = -1,

        /// <summary>
        /// 最佳
        /// </summary>
        [Description("LAB_OPTIMAL")]
        HIGH = 0,

        /// <summary>
        /// 良好
        /// </summary>
        [Description("LAB_GOOD")]
        NORMAL = 1,

        /// <summary>
        /// 普通
        /// </summary>
        [Description("LAB_NORMAL")]
        LOW = 2,
    }

    /// <summary>
    /// H264重要参数
    /// </summary>
    public enum FRAME_RATE : uint
    {
        /// <summary>
        /// 60帧/秒
        /// </summary>
        [Description("60")]
        FRAME_RATE_60 = 60,

        /// <summary>
        /// 59.94帧/秒
        /// </summary>
        [Description("59.94")]
        FRAME_RATE_59 = 59,

        /// <summary>
        /// 50帧/秒
        /// </summary>
        [Description("50")]
        FRAME_RATE_50 = 50,

        /// <summary>
        /// 30帧/秒
        /// </summary>
        [Description("30")]
        FRAME_RATE_30 = 30,

        /// <summary>
        /// 25帧/秒
        /// </summary>
        [Description("25")]
        FRAME_RATE_25 = 25,

        /// <summary>
        /// 24帧/秒
        /// </summary>
        [Description("24")]
        FRAME_RATE_24 = 24,

        /// <summary>
        /// 20帧/秒
        /// </summary>
        [Description("20")]
        FRAME_RATE_20 = 20,

        /// <summary>
        /// 15帧/秒
        /// </summary>
        [Description("15")]
        FRAME_RATE_15 = 15,
    }
}
