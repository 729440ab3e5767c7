/*
 * Defines the setting records for recording and streaming profiles, device options and
 * multi-stream encoder setups, each filled with defaults when it is created. A user profile gets
 * its defaults in its constructor, and one encoder-quality default depends on a check against the
 * controller singleton, so that singleton must be usable before any profile, clone included, is
 * built. Cloning a profile copies its string lists into new lists, so editing the clone's lists
 * leaves the source's lists unchanged. The stream-info class joins its key and URL lists into
 * single strings separated by "][", and reading the URL string also rebuilds the matching index
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Controllayer.REGISTRY.STRUCTURE
{
    /// <summary>
    /// Settings for one recording or streaming profile: capture inputs, encoder options, output
    /// file name, stream service account data and per-stream keys and URLs. Most members are
    /// auto-properties, but nStreamQualityIndex and bOptimalProfile are plain fields.
    /// </summary>
    public class CREG_USER_PROFILE
    {
        public bool bIsSameWithStreamProfile
        {
            get; set;
        }
        public string strProfileName
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_VIDEO_INPUT eVideoInput
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_INPUT eAudioInput
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT eAudioCapInput
        {
            get; set;
        }
        public string strAudioCapInput
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_RECORD_FORMAT eFormat
        {
            get; set;
        }
        public string strResolution
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_DEINTERLACE eDeinterlance
        {
            get; set;
        }
        public int nFPS
        {
            get; set;
        }
        public int nVideoBitrate
        {
            get; set;
        }
        public int nAudioChannel
        {
            get; set;
        }
        public int nAudioBitrate
        {
            get; set;
        }
        public string strMicName
        {
            get; set;
        }
        public string strFileName
        {
            get; set;
        }
        public string strAccessToken
        {
            get; set;
        }

        public STREAM_SERVICE eStreamService
        {
            get; set;
        }
        public STREAM_QUALITY eStreamQuality
        {
            get; set;
        }
        public string strUserID
        {
            get; set;
        }
        public string strUserBrocastID
        {
            get; set;
        }
        public string strUserAccountCode
        {
            get; set;
        }
        public string strUserTargetCode
        {
            get; set;
        }
        public string strStreamType
        {
            get; set;
        }
        public string strRefreshToken
        {
            get; set;
        }
        public string strTargetUrl
        {
            get; set;
        }
        public string strChannelId
        {
            get; set;
        }
        public string strUserPW
        {
            get; set;
        }
        public string strChannelName
        {
            get; set;
        }
        public string strImageFilePath
        {
            get; set;
        }
        public string strTitle
        {
            get; set;
        }
        public int nVideoGOP
        {
            get; set;
        }
        public int nAudioFormat
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_PROFILE eH264Profile
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_LEVEL eH264Level
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_QUALITY eH264Quality
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_NVIDIA_QUALITY eNvidiaQuality
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder
        {
            get; set;
        }
        public bool bIsExportProfile
        {
            get; set;
        }
        public string strStreamQualityProfile
        {
            get; set;
        }
        /// <summary>
        /// Plain field rather than a property; DefaultValue sets it to 0, and Clone copies it like
        /// the properties.
        /// </summary>
        public int nStreamQualityIndex;
        public bool bFtlMode
        {
            get; set;
        }
        /// <summary>
        /// Not set by DefaultValue, so a new profile holds false until a caller sets it.
        /// </summary>
        public bool bOptimalProfile;
        public int nCodecType
        {
            get; set;
        }
        public int nBitDepth
        {
            get; set;
        }
        public int nResolutionMode
        {
            get; set;
        }

        /// <summary>
        /// Starts empty for every instance; Clone copies its items into a new list rather than
        /// sharing this one.
        /// </summary>
        public List<string> MultiStreamIDList = new List<string>();

        /// <summary>
        /// Holds the per-stream key and URL lists; Clone builds a new CSTREAM_STREAM_INFO with
        /// copied lists rather than reusing this object.
        /// </summary>
        public CSTREAM_STREAM_INFO AllStreamKeyUrlInfo = new CSTREAM_STREAM_INFO();

        /// <summary>
        /// With bNewProfile true, strProfileName is left null, so the caller is expected to name
        /// the profile; otherwise it starts as "Default Profile".
        /// </summary>
        public CREG_USER_PROFILE(bool bNewProfile = false)
        {
            DefaultValue(bNewProfile);
        }
        ~CREG_USER_PROFILE()
        { }

        /// <summary>
        /// Runs only from the constructor and sets the baseline values. Several string properties
        /// are not assigned here and stay null: strChannelId, strRefreshToken, strTargetUrl,
        /// strImageFilePath, strTitle, strUserAccountCode, strUserTargetCode and strStreamType.
        /// </summary>
        private void DefaultValue(bool bNewProfile)
        {
            bIsSameWithStreamProfile = false;
            // The default name matches the strRecordProfile and strBackupProfile defaults in
            // CREG_DEVICE_INFO, so a fresh device record refers to a fresh profile by name.
            if (!bNewProfile)
            {
                strProfileName = "Default Profile";
            }
            eVideoInput = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_HDMI;
            eAudioInput = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_INPUT.PROFILE_AUDIO_CAPTURECARD;
            eAudioCapInput = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI;
            strAudioCapInput = string.Empty;
            eFormat = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_H264;
            // Resolution is kept as a "WIDTHxHEIGHT" string rather than as two numbers.
            strResolution = "1920x1080";
            eDeinterlance = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_DEINTERLACE.PROFILE_DEINTERLACE_MODE_NONE;
            nFPS = 30;
            nVideoBitrate = 12000;
            nAudioBitrate = 128;
            nAudioChannel = 2;
            strMicName = string.Empty;
            strFileName = "DorteRo";
            nStreamQualityIndex = 0;
            // The NVIDIA hardware encoder is the default whatever hardware is present; the check
            // below affects only eNvidiaQuality.
            eEncoder = REGISTRY.CONSTANCES.GARVIDEX_ENCODE_TYPE.HW_ENCODE_NVIDIA;
            bFtlMode = false;

            // Account and token fields start as empty strings rather than null, so code reading a
            // fresh profile can concatenate or compare them without a null check.
            strAccessToken = string.Empty;
            eStreamService = STREAM_SERVICE.SERVICE_NONE;
            eStreamQuality = STREAM_QUALITY.QUALITY_BEST;
            strUserBrocastID = string.Empty;
            strUserID = string.Empty;
            strUserPW = string.Empty;
            strChannelName = string.Empty;
            nVideoGOP = 2;
            nAudioFormat = 0;
            eH264Profile = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH;
            eH264Quality = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_QUALITY.LAB_ENCODER_NORMAL_QUALITY;
            eH264Level = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_LEVEL.PROFILE_H264_VIDEO_LEVEL_51;

            // This call runs each time a profile is constructed, including inside Clone, before
            // Clone's initializer overwrites eNvidiaQuality with the source's value.
            if (CControllayer.Singleton.IsVGATurning() )
            {
                eNvidiaQuality = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_NVIDIA_QUALITY.LAB_ENCODER_HIGH_PERFORMANCE;
            }
            else
            {
                eNvidiaQuality = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_NVIDIA_QUALITY.LAB_ENCODER_DEFAULT;
            }
            bIsExportProfile = false;
            strStreamQualityProfile = "";
            nCodecType = 0;
            nBitDepth = 1;
            nResolutionMode = 0;
        }

        /// <summary>
        /// Builds a new profile through the parameterless constructor, so DefaultValue runs first
        /// and the object initializer then overwrites each member with this instance's value.
        /// Strings and enums are assigned directly, while MultiStreamIDList and both stream-info
        /// lists are copied into new lists. A null list in the source makes the List constructor
        /// throw. The result is typed object, so callers must cast it back to CREG_USER_PROFILE.
        /// </summary>
        public object Clone()
        {
            return new CREG_USER_PROFILE
            {
                AllStreamKeyUrlInfo = new CSTREAM_STREAM_INFO()
                {
                    GetStreamId = AllStreamKeyUrlInfo.GetStreamId,
                    StreamKeyList = new List<string>(AllStreamKeyUrlInfo.StreamKeyList),
                    StreamUrlList = new List<string>(AllStreamKeyUrlInfo.StreamUrlList),
                },
                bFtlMode = bFtlMode,
                bIsExportProfile = bIsExportProfile,
                bIsSameWithStreamProfile = bIsSameWithStreamProfile,
                bOptimalProfile = bOptimalProfile,
                eAudioCapInput = eAudioCapInput,
                eAudioInput = eAudioInput,
                eDeinterlance = eDeinterlance,
                eEncoder = eEncoder,
                eFormat = eFormat,
                eH264Level = eH264Level,
                eH264Profile = eH264Profile,
                eH264Quality = eH264Quality,
                eNvidiaQuality = eNvidiaQuality,
                eStreamQuality = eStreamQuality,
                eStreamService = eStreamService,
                eVideoInput = eVideoInput,
                MultiStreamIDList = new List<string>(MultiStreamIDList),
                nAudioBitrate = nAudioBitrate,
                nAudioChannel = nAudioChannel,
                nBitDepth = nBitDepth,
                nCodecType = nCodecType,
                nResolutionMode = nResolutionMode,
                nFPS = nFPS,
                nStreamQualityIndex = nStreamQualityIndex,
                nVideoBitrate = nVideoBitrate,
                nVideoGOP = nVideoGOP,
                nAudioFormat = nAudioFormat,
                strAccessToken = strAccessToken,
                strAudioCapInput = strAudioCapInput,
                strChannelId = strChannelId,
                strChannelName = strChannelName,
                strFileName = strFileName,
                strMicName = strMicName,
                strProfileName = strProfileName,
                strRefreshToken = strRefreshToken,
                strImageFilePath = strImageFilePath,
                strTitle = strTitle,
                strResolution = strResolution,
                strStreamQualityProfile = strStreamQualityProfile,
                strStreamType = strStreamType,
                strTargetUrl = strTargetUrl,
                strUserAccountCode = strUserAccountCode,
                strUserBrocastID = strUserBrocastID,
                strUserID = strUserID,
                strUserPW = strUserPW,
                strUserTargetCode = strUserTargetCode

            };

        }
    }

    /// <summary>
    /// Parallel lists of stream keys and stream URLs, plus derived strings that join each list with
    /// "][" as the separator.
    /// </summary>
    public class CSTREAM_STREAM_INFO
    {
        public List<string> StreamKeyList = new List<string>();
        public List<string> StreamUrlList = new List<string>();
        /// <summary>
        /// Written as a side effect of reading GetStreamUrl, so it holds current indexes only right
        /// after that getter runs; a value assigned here is replaced on the next read.
        /// </summary>
        public string GetStreamId = "";
        /// <summary>
        /// Joins StreamKeyList with "][" and returns "" for a null or empty list. Example: ["abc",
        /// "", "def"] builds "abc][NULL][def][", and trimming the last two characters gives
        /// "abc][NULL][def".
        /// </summary>
        public string GetStreamKey {
            get
            {
                if (StreamKeyList == null || StreamKeyList.Count <= 0)
                    return "";
                string strStreamKeys = "";
                foreach (string StreamKey in StreamKeyList)
                {
                    // A blank or whitespace key becomes the text NULL instead of being dropped, so
                    // each entry keeps its position and the key string lines up with the URL
                    // string.
                    strStreamKeys += string.IsNullOrWhiteSpace(StreamKey) ? "NULL][" : StreamKey + "][";
                }
                // The list is known to be non-empty here, so the string ends with at least one
                // "][" and removing two characters is always in range.
                strStreamKeys = strStreamKeys.Substring(0, strStreamKeys.Length - 2);
                return strStreamKeys;
            }
        }
        public string GetStreamUrl {
            get
            {
                GetStreamId = "";
                if (StreamUrlList == null || StreamUrlList.Count <= 0)
                    return "";
                string strStreamUrls = "";
                int nCount = 0;
                foreach (string Stream in StreamUrlList) {
                    strStreamUrls += string.IsNullOrWhiteSpace(Stream) ? "NULL][" : Stream + "][";
                    // Post-increment makes the first index 0; the int is converted to text by
                    // string concatenation.
                    GetStreamId += nCount++ + "][";
                }

                // Both strings end with "][" whenever the loop ran at least once, so each trim
                // removes exactly that trailing separator.
                if (strStreamUrls != null && strStreamUrls.Length >= 2)
                    strStreamUrls = strStreamUrls.Substring(0, strStreamUrls.Length - 2);
                if (GetStreamId != null && GetStreamId.Length >= 2)
                    GetStreamId = GetStreamId.Substring(0, GetStreamId.Length - 2);
                return strStreamUrls;
            }
        }
    }

    /// <summary>
    /// Device-wide options: recording quality, the names of the profiles to use for recording,
    /// streaming, backup and multi-stream, microphone choice, picture-back timing and recording
    /// toggles.
    /// </summary>
    public class CREG_DEVICE_INFO
    {
        public REGISTRY.CONSTANCES.GARVIDEX_DEVICE_QUALITY eQuality
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_DEVICE_BACKUP_QUALITY eQualityBackup
        {
            get; set;
        }
        public STREAM_QUALITY eStreamQuality
        {
            get; set;
        }
        public string strDefaultVideoName
        {
            get; set;
        }
        public bool bMicEnable
        {
            get; set;
        }
        public string strMicName
        {
            get; set;
        }
        public string strRecordProfile
        {
            get; set;
        }
        public string strStreamProfile
        {
            get; set;
        }
        public string strBackupProfile
        {
            get; set;
        }
        public string strMultiStreamProfile
        {
            get; set;
        }

        public REGISTRY.CONSTANCES.GARVIDEX_DEVICE_PICTURE_BACK ePictureBack
        {
            get; set;
        }
        public int nPicTime
        {
            get; set;
        }
        public bool bRecAir
        {
            get; set;
        }
        public bool bStreamDump
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_VIDEO_INPUT eVideoInput
        {
            get; set;
        }
        public REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT eAudioInput
        {
            get; set;
        }
        public string strAudioInput
        {
            get; set;
        }
        public bool EnableLiveEditing
        {
            get; set;
        }
        public bool EnableInstantHightLight
        {
            get;set;
        }
        public int nQualityIndex
        {
            get; set;
        }
        public int nQualityBackupIndex
        {
            get; set;
        }
        public int nRecAirMultiAir
        {
            get; set;
        }
        /// <summary>
        /// Plain field rather than a property, set to 30 by DefaultValue.
        /// </summary>
        public int nFlashBackTimeRange;

        public CREG_DEVICE_INFO()
        {
            DefaultValue();
        }

        /// <summary>
        /// Baseline values for a new device record. The record and backup profile names point at
        /// "Default Profile", while the stream and multi-stream profile names start empty and null
        /// respectively. EnableInstantHightLight is not assigned and so starts false.
        /// </summary>
        private void DefaultValue()
        {
            eQuality = REGISTRY.CONSTANCES.GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST;
            eQualityBackup = REGISTRY.CONSTANCES.GARVIDEX_DEVICE_BACKUP_QUALITY.PROFILE_QUALITY_SAME_WITH_RECORD;
            strDefaultVideoName = "DorteRo";
            strMicName = string.Empty;
            bMicEnable = false;
            strRecordProfile = "Default Profile";
            strStreamProfile = "";
            strBackupProfile = "Default Profile";
            ePictureBack = REGISTRY.CONSTANCES.GARVIDEX_DEVICE_PICTURE_BACK.PICTURE_BACK_CLOSE;
            nPicTime = 20;
            bRecAir = false;
            bStreamDump = false;
            eAudioInput = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI;
            eVideoInput = REGISTRY.CONSTANCES.GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_HDMI;
            strAudioInput = string.Empty;
            EnableLiveEditing = false;
            nQualityIndex = 0;
            nQualityBackupIndex = 0;
            nRecAirMultiAir = 0;
            nFlashBackTimeRange = 30;
        }


        /// <summary>
        /// Returns a new instance built by the constructor, so it holds DefaultValue's settings
        /// rather than the values of this instance.
        /// </summary>
        public object Clone()
        {
            CREG_DEVICE_INFO ret = new CREG_DEVICE_INFO();
            return ret;

        }
    }

    /// <summary>
    /// One multi-stream setup: a name, a network limit and the encoders that share it.
    /// </summary>
    public class CREG_MULTI_STREAM_INFO
    {
        public int nNetLimitation = 10000; //kb/s
        public string strMultiStreamProfileName = "";
        public List<EncoderInfo> oEncoderList = new List<EncoderInfo>();
    }

    /// <summary>
    /// Settings for one encoder in a multi-stream setup, each given an inline default;
    /// strResolution starts as an empty string and must be set by the caller.
    /// </summary>
    public class EncoderInfo
    {
        public REGISTRY.CONSTANCES.GARVIDEX_ENCODE_TYPE eEncodeType = REGISTRY.CONSTANCES.GARVIDEX_ENCODE_TYPE.HW_ENCODE_QSV;
        public string strResolution = "";
        public int nFPS = 30;
        public int nGop = 2;
        public int nAudioChannel = 2;
        public int nAudioBitrate = 128;
        public int nVideoBitrate = 4500; //kb/s
        public CONSTANCES.GARVIDEX_PROFILE_H264_PROFILE eH264Type = CONSTANCES.GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH;
        public CONSTANCES.GARVIDEX_PROFILE_H264_LEVEL eLevel = CONSTANCES.GARVIDEX_PROFILE_H264_LEVEL.PROFILE_H264_VIDEO_LEVEL_51;
        public CONSTANCES.GARVIDEX_PROFILE_H264_QUALITY eH264Quality = CONSTANCES.GARVIDEX_PROFILE_H264_QUALITY.LAB_ENCODER_NORMAL_QUALITY;
        /// <summary>
        /// Has no initializer, so it takes the enum's zero value.
        /// </summary>
        public CONSTANCES.GARVIDEX_PROFILE_NVIDIA_QUALITY eNvidiaQuality;
        /// <summary>
        /// Starts empty; each entry links the encoder to a stream account through RegStreamInfo.
        /// </summary>
        public List<RegStreamInfo> StreamProfileInfoList = new List<RegStreamInfo>();
    }

    /// <summary>
    /// Links an encoder to one stream account by ID, with an integer state that starts at 0.
    /// </summary>
    public class RegStreamInfo
    {
        public string StreamAccountID = "";
        public int nState = 0;
    }
}
