/*
 * Builds encoder profiles for a capture device at best, medium or low quality, for recording or
 * for streaming; each profile holds resolution, frame rate, video and audio bitrate, audio
 * channels, H.264 settings and encoder type. The record path starts at GetQualitySupportInfo,
 * which branches on the device name: fixed tables for PIP and screen capture, and values derived
 * from the device's resolution/fps list and bitrate table for any other device. The stream path
 * needs the second constructor, which loads the device's stream capabilities and a server-support
 * helper. GetStreamQualitySupportInfo then fetches the server's limits for the requested quality
 * and matches them against the device's. Both paths read the source VIDEO_INFO captured at
 * construction, and the stream path also reads a per-user registry flag that overrides some
 * Facebook values.
 */
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Controllayer.REGISTRY;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.CapDevice;
using Controllayer.REGISTRY.CONSTANCES;

namespace Controllayer
{
    class CQualitySupport : CCardSupport
    {
        /// <summary>
        /// Multiplied by width times height to give the minimum video bitrate GetVideoBitrate looks
        /// for. For example, 1920 x 1080 = 2073600 pixels, which gives a limit of 60000.
        /// </summary>
        public const double dBaseVideoBitrateValue = 0.028935185185185185;
        /// <summary>
        /// Source video description read once in each constructor. Best-quality record resolution,
        /// the screen-capture resolution and stream frame-rate fallbacks all read it later, so it
        /// is not refreshed after construction.
        /// </summary>
        protected VIDEO_INFO m_objVideoInfo;
        /// <summary>
        /// True only if the device returned video info at construction; the code reads
        /// m_objVideoInfo only when this is set.
        /// </summary>
        protected bool m_bVideoInfoExist;
        private bool bIsInlistWebCam = false;
        private bool bNotSupportSingle = false;
        /// <summary>
        /// Last profile produced by GetQualitySupportInfo for each quality. A call replaces only
        /// the field that matches its quality.
        /// </summary>
        public CREG_USER_PROFILE HightQuality = new CREG_USER_PROFILE(false);
        public CREG_USER_PROFILE MediumQuality = new CREG_USER_PROFILE(false);
        public CREG_USER_PROFILE LowQuality = new CREG_USER_PROFILE(false);
        /// <summary>
        /// Created only by the stream constructor. With the record constructor it stays null, so
        /// GetStreamQualitySupportInfo must not be called on such an instance.
        /// </summary>
        private CStreamServerSupport m_objServerSupport = null;
        /// <summary>
        /// Server limits for the quality currently being built; it is replaced at the start of
        /// every GetStreamQualitySupportInfo call.
        /// </summary>
        private STREAM_SUPPORT_PARAM m_objSvrSupportParam;
        private STREAM_SERVICE m_eService;
        /// <summary>
        /// Device-side stream capabilities (bitrate tables and resolution/fps list), filled once by
        /// the stream constructor. GetStreamFrameRate removes entries from its fps lists, so the
        /// changes persist across calls.
        /// </summary>
        private STREAM_SUPPORT_PARAM m_objStreamSupportParam;
        /// <summary>
        /// Profile most recently returned by GetStreamQualitySupportInfo; a new instance is created
        /// on every call.
        /// </summary>
        private CREG_USER_PROFILE m_objStreamQuality;
        /// <summary>
        /// Record-side constructor: it captures the source video info and the two device flags but
        /// sets up no stream or server state.
        /// </summary>
        public CQualitySupport(CCapDevice objDevice)
            : base(objDevice)
        {
            m_bVideoInfoExist = objDevice.GetVideoInfo(ref m_objVideoInfo);
            bIsInlistWebCam = objDevice.bIsInListWebcam;
            bNotSupportSingle = objDevice.bNotSupportSingle;
        }

        #region Record Quality Related
        /// <summary>
        /// Entry point for recording profiles. It fills a fresh profile through one of three
        /// builders, chosen by comparing the device name with the PIP and screen-capture constants;
        /// any other name uses the generic device builder. The result is also cached in the public
        /// field for its quality, and a quality outside the three listed cases is returned without
        /// being cached.
        /// </summary>
        public CREG_USER_PROFILE GetQualitySupportInfo(GARVIDEX_DEVICE_QUALITY eQuality)
        {
            CREG_USER_PROFILE objRecordQuality = new CREG_USER_PROFILE(false);

            if (ControllayerConstance.PIP_BASE_CAPTURE == m_objDevice.DeviceName)
            {
                GetPIPDeviceQualitySupport(ref objRecordQuality, eQuality);
            }
            else if (ControllayerConstance.SCREEN_CAPTURE == m_objDevice.DeviceName)
            {
                GetScreenCaptureSupportQuality(ref objRecordQuality, eQuality);
            }
            else
            {
                GetDeviceQualitySupport(ref objRecordQuality, eQuality);
            }

            // Overwrites the cached profile so that callers reading HightQuality, MediumQuality or
            // LowQuality see the latest build.
            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    HightQuality = objRecordQuality;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    MediumQuality = objRecordQuality;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    LowQuality = objRecordQuality;
                    break;
            }

            return objRecordQuality;
        }

        /// <summary>
        /// Screen-capture profile: a fixed 30 fps, bitrates of 15000/10000/5000 for
        /// best/medium/low, 128 audio bitrate on 2 channels, and QSV encoding with GOP 3, unlike
        /// the NVIDIA encoder used by the other builders.
        /// </summary>
        private void GetScreenCaptureSupportQuality(ref CREG_USER_PROFILE m_objRecordQuality, GARVIDEX_DEVICE_QUALITY eQuality)
        {
            #region get video resolution
            
            // The resolution is set only when source info exists; otherwise strResolution keeps
            // whatever value the fresh profile holds.
            if (m_bVideoInfoExist)
            {
                // The screen-capture flag makes the resolution lookup skip exact source matches,
                // so best quality picks the largest listed resolution.
                m_objRecordQuality.strResolution = GetQualityResolution(eQuality, true);
            }
            #endregion
            #region get frames per second
            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    m_objRecordQuality.nFPS = 30;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    m_objRecordQuality.nFPS = 30;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    m_objRecordQuality.nFPS = 30;
                    break;
            }
            #endregion
            #region get video bitrate
            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    m_objRecordQuality.nVideoBitrate = 15000;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    m_objRecordQuality.nVideoBitrate = 10000;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    m_objRecordQuality.nVideoBitrate = 5000;
                    break;
            }
            #endregion
            #region get audio setting
            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    m_objRecordQuality.nAudioBitrate = 128;
                    m_objRecordQuality.nAudioChannel = 2;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    m_objRecordQuality.nAudioBitrate = 128;
                    m_objRecordQuality.nAudioChannel = 2;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    m_objRecordQuality.nAudioBitrate = 128;
                    m_objRecordQuality.nAudioChannel = 2;
                    break;
            }
            #endregion

            m_objRecordQuality.eH264Profile = GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN;
            m_objRecordQuality.eH264Level = GARVIDEX_PROFILE_H264_LEVEL.PROFILE_H264_VIDEO_LEVEL_51;
            m_objRecordQuality.nVideoGOP = 3;
            m_objRecordQuality.eEncoder = GARVIDEX_ENCODE_TYPE.HW_ENCODE_QSV;
        }

        /// <summary>
        /// PIP profile: it uses fixed tables only and does not consult the device's resolution or
        /// bitrate lists. Best is 1080p60 at 30000, medium 1080p30 at 20000 and low 720p30 at
        /// 12000, all with 192 audio bitrate on 2 channels.
        /// </summary>
        private void GetPIPDeviceQualitySupport(ref CREG_USER_PROFILE m_objRecordQuality, GARVIDEX_DEVICE_QUALITY eQuality)
        {
            #region get video resolution. temp, set default resolution
            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    m_objRecordQuality.strResolution = "1920x1080";
                    m_objRecordQuality.nFPS = 60;
                    m_objRecordQuality.nVideoBitrate = 30000;
                    m_objRecordQuality.nAudioBitrate = 192;
                    m_objRecordQuality.nAudioChannel = 2;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    m_objRecordQuality.strResolution = "1920x1080";
                    m_objRecordQuality.nFPS = 30;
                    m_objRecordQuality.nVideoBitrate = 20000; 
                    m_objRecordQuality.nAudioBitrate = 192;
                    m_objRecordQuality.nAudioChannel = 2;
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    m_objRecordQuality.strResolution = "1280x720";
                    m_objRecordQuality.nFPS = 30;
                    m_objRecordQuality.nVideoBitrate = 12000;
                    m_objRecordQuality.nAudioBitrate = 192;
                    m_objRecordQuality.nAudioChannel = 2;
                    break;
            }
            #endregion
            m_objRecordQuality.eH264Profile = GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH;
            m_objRecordQuality.eH264Quality = GARVIDEX_PROFILE_H264_QUALITY.LAB_ENCODER_NORMAL_QUALITY;
            // When the global controller reports this condition, the NVIDIA encoder is set to
            // high-performance mode; otherwise it keeps its default mode. The same choice is
            // repeated in the device and stream builders.
            if( CControllayer.Singleton.IsVGATurning() )
            {
                m_objRecordQuality.eNvidiaQuality = GARVIDEX_PROFILE_NVIDIA_QUALITY.LAB_ENCODER_HIGH_PERFORMANCE;
            }
            else
            {
                m_objRecordQuality.eNvidiaQuality = GARVIDEX_PROFILE_NVIDIA_QUALITY.LAB_ENCODER_DEFAULT;
            }
            m_objRecordQuality.eH264Level = GARVIDEX_PROFILE_H264_LEVEL.PROFILE_H264_VIDEO_LEVEL_51;
            m_objRecordQuality.nVideoGOP = 2;
            m_objRecordQuality.eEncoder = GARVIDEX_ENCODE_TYPE.HW_ENCODE_NVIDIA;
        }
        
        /// <summary>
        /// Generic device profile. It sets resolution and fps first, then derives the video bitrate
        /// from them, so the order of these regions matters: the bitrate step reads the resolution
        /// and fps already written into the profile.
        /// </summary>
        private void GetDeviceQualitySupport(ref CREG_USER_PROFILE m_objRecordQuality, GARVIDEX_DEVICE_QUALITY eQuality)
        {
            #region get video resolution
            switch (eQuality)
            {
                // Best uses the cached source info and picks the source resolution if the device
                // lists it (or the largest one), then the source fps if that resolution supports
                // it. Without source info, resolution and fps stay unset here.
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    if (m_bVideoInfoExist)
                    {
                        m_objRecordQuality.strResolution = GetQualityResolution(eQuality);
                        m_objRecordQuality.nFPS = GetFrameRate(m_objVideoInfo.lFrameRate, m_objRecordQuality.strResolution);
                    }
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    // Medium and low use fixed resolutions and query the device again for the
                    // current frame rate. A frame rate of 0 or a failed query leaves nFPS
                    // untouched, and GetVideoBitrate then assumes 60.
                    m_objRecordQuality.strResolution = "1920x1080";
                    VIDEO_INFO sourceInfoMedium = new VIDEO_INFO();
                    bool bMediumGetInfo = m_objDevice.GetVideoInfo(ref sourceInfoMedium);
                    if (bMediumGetInfo && sourceInfoMedium.lFrameRate != 0)
                    {
                        m_objRecordQuality.nFPS = sourceInfoMedium.lFrameRate;
                    }
                    CAVerDebug.Log("[TestProfile] resolution = {0} fps = {1}", m_objRecordQuality.strResolution, m_objRecordQuality.nFPS);
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    m_objRecordQuality.strResolution = "1280x720";
                    VIDEO_INFO sourceInfoLow = new VIDEO_INFO();
                    bool bLowGetInfo = m_objDevice.GetVideoInfo(ref sourceInfoLow);
                    if (bLowGetInfo && sourceInfoLow.lFrameRate != 0)
                    {
                        m_objRecordQuality.nFPS = sourceInfoLow.lFrameRate;
                    }
                    CAVerDebug.Log("[TestProfile] resolution = {0} fps = {1}", m_objRecordQuality.strResolution, m_objRecordQuality.nFPS);
                    break;
            }
            #endregion
            #region get video bitrate
            // The profile is passed by ref because GetVideoBitrate may replace an empty or
            // malformed resolution with 1920x1080 in the profile itself.
            m_objRecordQuality.nVideoBitrate = GetVideoBitrate(ref m_objRecordQuality, eQuality);
            #endregion
            #region get audio setting
            m_objRecordQuality.nAudioBitrate = GetAudioBitrate(eQuality);
            m_objRecordQuality.nAudioChannel = GetAudioChannel(eQuality);
            #endregion
            m_objRecordQuality.eH264Profile = GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH;
            m_objRecordQuality.eH264Level = GARVIDEX_PROFILE_H264_LEVEL.PROFILE_H264_VIDEO_LEVEL_51;
            m_objRecordQuality.eH264Quality = GARVIDEX_PROFILE_H264_QUALITY.LAB_ENCODER_NORMAL_QUALITY;
            if (CControllayer.Singleton.IsVGATurning() )
            {
                m_objRecordQuality.eNvidiaQuality = GARVIDEX_PROFILE_NVIDIA_QUALITY.LAB_ENCODER_HIGH_PERFORMANCE;
            }
            else
            {
                m_objRecordQuality.eNvidiaQuality = GARVIDEX_PROFILE_NVIDIA_QUALITY.LAB_ENCODER_DEFAULT;
            }
            m_objRecordQuality.nVideoGOP = 2;
            m_objRecordQuality.eEncoder = GARVIDEX_ENCODE_TYPE.HW_ENCODE_NVIDIA;
        }
        /// <summary>
        /// Derives a video bitrate from the profile's resolution and fps. It computes a minimum
        /// from pixel count, scales it up for fps above 60, then takes the first entry of the
        /// device's bitrate table that is positive and meets that minimum. The result starts at
        /// 60000, is kept if no entry qualifies, and is capped at 150000. Any exception returns
        /// whatever value has been reached so far.
        /// </summary>
        private int GetVideoBitrate(ref CREG_USER_PROFILE m_objRecordQuality, GARVIDEX_DEVICE_QUALITY eQuality)
        {
            int nVideoBitrate = 60000;
            try
            {
                Dictionary<string, int> VideoBitrateList = GetVideoBitRate();
                // Calculate bitrate by resolution as well as pre-set fps
                int bitrateResolution_Width = 1920;
                int bitrateResolution_Height = 1080;
                int bitrateFps = 60;
                // Guarantees that Split below yields parts. The fallback is written back to the
                // caller's profile, not only used locally.
                if (String.IsNullOrWhiteSpace(m_objRecordQuality.strResolution) ||
                    !m_objRecordQuality.strResolution.Contains("x"))
                {
                    m_objRecordQuality.strResolution = "1920x1080";
                }
                string[] resolutionStrings = m_objRecordQuality.strResolution.Split(new char[] { 'x' });
                if( resolutionStrings != null )
                {
                    if ( resolutionStrings.Count() == 2 )
                    {
                        int parsedWitdh = 0;
                        int parsedHeight = 0;
                        // Both parts must parse, or the 1920x1080 defaults stay. For example,
                        // "1280x720" gives 1280 and 720, while "1280x" leaves 1920x1080.
                        if (int.TryParse(resolutionStrings[0], out parsedWitdh) && int.TryParse(resolutionStrings[1], out parsedHeight) )
                        {
                            bitrateResolution_Width = parsedWitdh;
                            bitrateResolution_Height = parsedHeight;
                        }
                    }
                }
                // A fps of 0 or less means it was not set, and the calculation keeps 60.
                if( m_objRecordQuality.nFPS > 0 )
                {
                    bitrateFps = m_objRecordQuality.nFPS;
                }

                // For 1920x1080 this is 60000, and for 1280x720 it is 26666.67.
                double dLimit = dBaseVideoBitrateValue * (double)bitrateResolution_Width * (double)bitrateResolution_Height;
                // Above 60 fps the limit grows by one third of the excess ratio, truncated to
                // whole percent. At 120 fps: (120/60 - 1)/3 + 1 = 1.333, which gives 133 percent,
                // so 60000 becomes 79800. Rates of 60 or below leave the limit unchanged.
                if( bitrateFps > 60 )
                {
                    dLimit = dLimit * ( (int)( 100.0 * ( ( (double)bitrateFps / 60.0 - 1.0 ) / 3.0 + 1.0 ) ) ) / 100.0;
                }
                // Picks by the table's enumeration order, not by the smallest qualifying value, so
                // the table must be in ascending order for this to be the nearest bitrate. With no
                // match the result is a default pair whose Value is 0.
                KeyValuePair<string, int> oMinBitrateItem = VideoBitrateList.Where(x => x.Value > 0 && x.Value >= dLimit).FirstOrDefault();

                if (oMinBitrateItem.Value > 0)
                {
                    nVideoBitrate = oMinBitrateItem.Value;
                }

                if (nVideoBitrate > 150000 )
                {
                    nVideoBitrate = 150000;
                }
            }
            catch (Exception) { }

            return nVideoBitrate;
        }

        /// <summary>
        /// Every quality, and any other value, gives 2 channels. The stream builder also uses this
        /// method.
        /// </summary>
        private int GetAudioChannel(GARVIDEX_DEVICE_QUALITY eQuality)
        {
            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    return 2;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    return 2;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    return 2;
                default:
                    return 2;

            }
        }
        /// <summary>
        /// Uses the last entry of the device audio bitrate table as its maximum and returns that
        /// value capped at 192. An empty table gives 0, and a quality other than the three listed
        /// gives 0.
        /// </summary>
        private int GetAudioBitrate(GARVIDEX_DEVICE_QUALITY eQuality)
        {
            int nMaxAudioBitRate = GetAudioBitRate().LastOrDefault().Value;

            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    if (nMaxAudioBitRate < 192)
                    {
                        return nMaxAudioBitRate;
                    }
                    else
                    {
                        return 192;
                    }
                default:
                    return 0;

            }
        }
        /// <summary>
        /// Best returns the source resolution if it is in the device's list, or the largest listed
        /// one; medium and low pick a step down the same-aspect ladder through
        /// GetQualityResolutionInList. Any other quality gives an empty string.
        /// </summary>
        private string GetQualityResolution(GARVIDEX_DEVICE_QUALITY eQuality, bool bIsScreenCapture = false)
        {
            string strResolution;

            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    // The casts read the source width and height as unsigned values. The flag is
                    // passed through so that screen capture ignores exact source matches.
                    strResolution = GetQualityResolution((uint)m_objVideoInfo.lWidth, (uint)m_objVideoInfo.lHeight, bIsScreenCapture);
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    strResolution = GetQualityResolutionInList(eQuality, (uint)m_objVideoInfo.lWidth, (uint)m_objVideoInfo.lHeight, bIsScreenCapture);
                    break;
                default:
                    strResolution = "";
                    break;
            }
            return strResolution;
        }

        /// <summary>
        /// Gives all three qualities the same resolution, the one best quality would get. It never
        /// skips exact source matches.
        /// </summary>
        private string GetWebCamQualityResolution(GARVIDEX_DEVICE_QUALITY eQuality)
        {
            string strResolution;

            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    strResolution = GetQualityResolution((uint)m_objVideoInfo.lWidth, (uint)m_objVideoInfo.lHeight, false);
                    break;
                default:
                    strResolution = "";
                    break;
            }
            return strResolution;
        }

        /// <summary>
        /// Walks the device's resolution/fps list. Unless this is screen capture, an entry equal to
        /// the source size wins immediately. Otherwise the entry with the largest area is kept,
        /// with the first entry winning any tie. An empty list gives an empty string.
        /// </summary>
        private string GetQualityResolution(uint unSourceWidth, uint unSourceHeight, bool bIsScreenCapture)
        {
            //go through resolution fps list and get biggest resolution as default
            List<sResolutionFps> ResolutionFpsList = GetProfileResolutionXFpsList();
            string strResolution = "";
            uint unBiggestResolution = 0;

            foreach (sResolutionFps oResolutionFps in ResolutionFpsList)
            {
                uint width = oResolutionFps.unWidth;
                uint height = oResolutionFps.unHeight;

                if (!bIsScreenCapture && width == unSourceWidth && height == unSourceHeight)
                {
                    strResolution = oResolutionFps.unWidth + "x" + oResolutionFps.unHeight;
                    break;
                }

                // Earlier larger entries may already have set strResolution, but an exact match
                // later in the list still overrides them through the break above.
                uint unTempResolution = width * height;
                if (unTempResolution > unBiggestResolution)
                {
                    strResolution = oResolutionFps.unWidth + "x" + oResolutionFps.unHeight;
                    unBiggestResolution = unTempResolution;
                }

            }

            return strResolution;
        }

        /// <summary>
        /// Builds a ladder of resolutions sorted from largest to smallest area that share the
        /// source aspect ratio, then indexes it by quality. For a 1920x1080 source and a list of
        /// 3840x2160, 1920x1080, 1280x720 and 640x360, the ladder is [1920x1080, 1280x720,
        /// 640x360], so best, medium and low get those three in order.
        /// </summary>
        private string GetQualityResolutionInList(GARVIDEX_DEVICE_QUALITY eQuality, uint unSourceWidth, uint unSourceHeight, bool bIsScreenCapture)
        {
            List<sResolutionFps> ResolutionFpsList = GetProfileResolutionXFpsList();
            string strResolution = "";
            // OrderBy followed by Reverse gives descending size. Because OrderBy is stable,
            // Reverse also flips the original order of entries with equal size.
            List<sResolutionFps> orderedResolutionFpsList = ResolutionFpsList.OrderBy(x => x.nResolutionSize).ToList();
            orderedResolutionFpsList.Reverse();
            List<string> strResolutionList = new List<string>();
            
            int intSourceResolution = orderedResolutionFpsList.FindIndex(x => x.unWidth == unSourceWidth && x.unHeight == unSourceHeight);
            var indexAfterSourceResolution = 0;

            // When the source is listed, it becomes the top rung and scanning starts after it.
            // When it is not listed, scanning starts at 0, and larger same-ratio entries can then
            // lead the ladder.
            if (intSourceResolution >= 0)
            {
                strResolutionList.Add(orderedResolutionFpsList[intSourceResolution].unWidth + "x" + orderedResolutionFpsList[intSourceResolution].unHeight);
                indexAfterSourceResolution = intSourceResolution + 1;
            }

            //collect resolutions that follow with source resolution
            for (int i = indexAfterSourceResolution; i < orderedResolutionFpsList.Count; ++i)
            {
                //4:3, 16:10, 16:9
                double w_factor = (double)orderedResolutionFpsList[i].unWidth;
                double h_factor = (double)orderedResolutionFpsList[i].unHeight;
                double w_source = (double)unSourceWidth;
                double h_source = (double)unSourceHeight;

                // A ratio of ratios within 1 percent counts as the same shape. For example,
                // 1366x768 against 1280x720 gives 1.7786 / 1.7778, about 1.0005, so it matches.
                double sameRatioFlag = (w_source / h_source) / (w_factor / h_factor);
                if (sameRatioFlag == 1.0 || (sameRatioFlag >= 0.99 && sameRatioFlag <= 1.01))
                {
                    strResolutionList.Add(orderedResolutionFpsList[i].unWidth + "x" + orderedResolutionFpsList[i].unHeight);
                }
            }

            // With no same-ratio entries, a nonzero quality falls back to the fixed table for the
            // source's aspect class, and the enum's zero value gets the raw source size.
            if (strResolutionList.Count == 0)
            {
                if( eQuality != 0 )
                {
                    ENUM_RESOLUTION_SCALE eScale = CheckResolutionScale(unSourceWidth, unSourceHeight);
                    strResolution = GetQualityResolution(eQuality, eScale);
                }
                else
                {
                    strResolution = unSourceWidth + "x" + unSourceHeight;
                }
            }
            else if (strResolutionList.Count >= 3)
            {
                strResolution = eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM ? strResolutionList[1]
                        : eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST ? strResolutionList[0]
                        : strResolutionList[2];
            }
            else if (strResolutionList.Count == 2)
            {
                strResolution = eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM ? strResolutionList[1]
                        : eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST ? strResolutionList[0]
                        : strResolutionList[1];
            }
            else
            {
                strResolution = strResolutionList[0];
            }

            return strResolution;
        }

        /// <summary>
        /// Fallback resolutions per aspect class. Low gets the smaller size, while medium and any
        /// other quality share the larger one. An unknown class is treated as 16:9.
        /// </summary>
        private string GetQualityResolution(GARVIDEX_DEVICE_QUALITY eQuality, ENUM_RESOLUTION_SCALE eScale)
        {
            string strBestResolution = "";
            string strLowMediumResolution = "";

            switch (eScale)
            {
                case ENUM_RESOLUTION_SCALE.RESOLUTION_16_9:
                    strBestResolution = "1920x1080";
                    strLowMediumResolution = "1280x720";
                    break;
                case ENUM_RESOLUTION_SCALE.RESOLUTION_16_10:
                    strBestResolution = "1280x800";
                    strLowMediumResolution = "768x480";
                    break;
                case ENUM_RESOLUTION_SCALE.RESOLUTION_4_3:
                    strBestResolution = "1024x768";
                    strLowMediumResolution = "640x480";
                    break;
                case ENUM_RESOLUTION_SCALE.RESOLUTION_5_4:
                    strBestResolution = "1280x1024";
                    strLowMediumResolution = "720x576";
                    break;
                case ENUM_RESOLUTION_SCALE.RESOLUTION_3_2:
                    strBestResolution = "720x480";
                    strLowMediumResolution = "720x480";
                    break;
                default:
                    strBestResolution = "1920x1080";
                    strLowMediumResolution = "1280x720";
                    break;
            }

            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    return strLowMediumResolution;
                default:
                    return strBestResolution;
            }
        }


        /// <summary>
        /// Rounds width/height to two decimals, away from zero at midpoints, and matches it against
        /// known aspect classes. For example, 1920/1080 = 1.777... becomes 1.78 and is 16:9,
        /// 1280/800 = 1.6 is 16:10, 1024/768 becomes 1.33 and is 4:3, 1280/1024 = 1.25 is 5:4, and
        /// 720/480 = 1.5 is 3:2. A height of 0 makes the ratio infinite or NaN, so the result stays
        /// unknown.
        /// </summary>
        private ENUM_RESOLUTION_SCALE CheckResolutionScale(uint unWidth, uint unHeight)
        {
            ENUM_RESOLUTION_SCALE estimatedResolution = ENUM_RESOLUTION_SCALE.RESOLUTION_UNKNOW;
            double dRatio = Math.Round((double)unWidth / (double)unHeight, 2, MidpointRounding.AwayFromZero);

            if (dRatio >= 1.77 && dRatio <= 1.78)
            {
                estimatedResolution = ENUM_RESOLUTION_SCALE.RESOLUTION_16_9;
            }
            else if (dRatio == 1.6)
            {
                estimatedResolution = ENUM_RESOLUTION_SCALE.RESOLUTION_16_10;
            }
            else if (dRatio >= 1.33 && dRatio <= 1.34)
            {
                estimatedResolution = ENUM_RESOLUTION_SCALE.RESOLUTION_4_3;
            }
            else if (dRatio == 1.25)
            {
                estimatedResolution = ENUM_RESOLUTION_SCALE.RESOLUTION_5_4;
            }
            else if (dRatio == 1.5)
            {
                estimatedResolution = ENUM_RESOLUTION_SCALE.RESOLUTION_3_2;
            }            

            return estimatedResolution;
        }

        /// <summary>
        /// Looks up the fps values the device supports at the given resolution through the
        /// single-argument overload. It returns the source rate if that rate is listed, otherwise
        /// the highest listed rate. A missing or empty list, or any exception, returns 0.
        /// </summary>
        private int GetFrameRate(int nSourceFrameRate, string strResolution)
        {
            try
            {
                List<int> nFpsList = GetFrameRate(strResolution);
                if (nFpsList == null || nFpsList.Count == 0)
                {
                    return 0;
                }


                var nFpsListWithSourceFps =
                from Fps in nFpsList
                where Fps == nSourceFrameRate
                select Fps;

                if (nFpsListWithSourceFps.Count() > 0)
                {
                    // The match equals nSourceFrameRate, so this simply returns the source rate.
                    return nFpsListWithSourceFps.FirstOrDefault();
                }
                else
                {
                    return nFpsList.Max();

                }
            }
            catch
            {
                return 0;
            }
        }

        #endregion

        #region Stream Quality Related

        /// <summary>
        /// Stream-side constructor: it captures source info, remembers the service, creates the
        /// server-support helper, and fills m_objStreamSupportParam from the device's stream
        /// profile once. Those capabilities are then reused for every quality requested on this
        /// instance.
        /// </summary>
        public CQualitySupport(CCapDevice objDevice, STREAM_SERVICE eService)
            : base(objDevice)
        {
            m_bVideoInfoExist = objDevice.GetVideoInfo(ref m_objVideoInfo);
            m_eService = eService;
            m_objServerSupport = new CStreamServerSupport(eService);
            m_objStreamSupportParam = new STREAM_SUPPORT_PARAM();
            CStreamSupport objStreamSupport = new CStreamSupport(objDevice, eService);
            objStreamSupport.GetProfileInformation(ref m_objStreamSupportParam);
        }

        /// <summary>
        /// Entry point for streaming profiles. It fetches server limits for the quality first,
        /// because the resolution and bitrate steps below read m_objSvrSupportParam. It then sets
        /// resolution, fps, bitrate and audio in that order, since the fps lookup uses the chosen
        /// resolution and the bitrate uses the 4K flag derived from it.
        /// </summary>
        public CREG_USER_PROFILE GetStreamQualitySupportInfo(GARVIDEX_DEVICE_QUALITY eQuality)
        {
            bool bIs4KCase = false;
            int nSourceWidth = 1920;
            int nSourceHeight = 1080;
            m_objStreamQuality = new CREG_USER_PROFILE(false);

            #region get support parameter from server
            m_objSvrSupportParam = m_objServerSupport.GetStreamServerSupport(eQuality);
            #endregion

            #region get video resolution

            // The device-name comparisons pass the PIP and screen-capture cases into the
            // resolution chooser, where service-specific rules take precedence over them.
            m_objStreamQuality.strResolution = GetStreamQualityResolution(eQuality, 
                    ControllayerConstance.PIP_BASE_CAPTURE == m_objDevice.DeviceName, 
                    ControllayerConstance.SCREEN_CAPTURE == m_objDevice.DeviceName);

            // When the per-user registry flag is set for Facebook, fixed resolutions replace the
            // computed ones. The same flag later forces fps and bitrate.
            if (STREAM_SERVICE.SERVICE_FACEBOOK == m_eService && IsFacebookLevelUp())
            {
                switch (eQuality)
                {
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        m_objStreamQuality.strResolution = "1920x1080";
                        break;
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        m_objStreamQuality.strResolution = "1920x1080";
                        break;
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                        m_objStreamQuality.strResolution = "1280x720";
                        break;
                }
            }                       
           
            // Parses the chosen resolution only to set the 4K flag; if parsing throws, the flag
            // stays false. For example, "3840x2160" sets it, while "4096x1080" does not, because
            // both dimensions must reach the 4K size.
            if (m_objStreamQuality != null && !String.IsNullOrWhiteSpace(m_objStreamQuality.strResolution) && m_objStreamQuality.strResolution.Contains("x"))
            {
                try
                {
                    string[] wxh = m_objStreamQuality.strResolution.Split(new char[] { 'x' });
                    if (wxh != null && wxh.Length == 2)
                    {
                        nSourceWidth = int.Parse(wxh[0]);
                        nSourceHeight = int.Parse(wxh[1]);
                        bIs4KCase = nSourceWidth >= 3840 && nSourceHeight >= 2160 ? true : false;
                    }
                }
                catch (Exception) { }
            }
            #endregion

            #region get frames per second


            // Screen capture always streams at 30 fps, with no Facebook override. Other devices
            // take fps from the device's list for the chosen resolution.
            if (ControllayerConstance.SCREEN_CAPTURE == m_objDevice.DeviceName)  //screen capture
            {
                m_objStreamQuality.nFPS = 30; // fix fps to 30
            }
            else
            {
                m_objStreamQuality.nFPS = GetStreamFrameRate(m_objStreamQuality.strResolution);

                if (m_eService == STREAM_SERVICE.SERVICE_FACEBOOK && IsFacebookLevelUp())
                {
                    if (eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST)
                    {
                        m_objStreamQuality.nFPS = 60;
                    }

                    if (eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM)
                    {
                        m_objStreamQuality.nFPS = 30;
                    }

                    if (eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW)
                    {
                        m_objStreamQuality.nFPS = 30;
                    }
                }
            }
            #endregion
            #region get video bitrate
            // The Facebook override below replaces this value entirely: 16000, 5000 or 3000 for
            // best, medium or low.
            m_objStreamQuality.nVideoBitrate = GetStreamVideoBitrate(eQuality, bIs4KCase);

            if (m_eService == STREAM_SERVICE.SERVICE_FACEBOOK && IsFacebookLevelUp())
            {
                if (eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST)
                {
                    m_objStreamQuality.nVideoBitrate = (int)16 * 1000;
                }

                if (eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM)
                {
                    m_objStreamQuality.nVideoBitrate = (int)5 * 1000;
                }

                if (eQuality == GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW)
                {
                    m_objStreamQuality.nVideoBitrate = (int)3 * 1000;
                }
            }
            #endregion
            #region get audio setting
            m_objStreamQuality.nAudioBitrate = GetStreamAudioBitrate(eQuality);
            
            m_objStreamQuality.nAudioChannel = GetAudioChannel(eQuality);
            #endregion
            m_objStreamQuality.eH264Profile = GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN;
            m_objStreamQuality.eH264Level = GARVIDEX_PROFILE_H264_LEVEL.PROFILE_H264_VIDEO_LEVEL_51;
            m_objStreamQuality.eH264Quality = GARVIDEX_PROFILE_H264_QUALITY.LAB_ENCODER_NORMAL_QUALITY;

            if (CControllayer.Singleton.IsVGATurning())
            {
                m_objStreamQuality.eNvidiaQuality = GARVIDEX_PROFILE_NVIDIA_QUALITY.LAB_ENCODER_HIGH_PERFORMANCE;
            }
            else
            {
                m_objStreamQuality.eNvidiaQuality = GARVIDEX_PROFILE_NVIDIA_QUALITY.LAB_ENCODER_DEFAULT;
            }
            m_objStreamQuality.nVideoGOP = 2;
            m_objStreamQuality.eEncoder = GARVIDEX_ENCODE_TYPE.HW_ENCODE_NVIDIA;

            return m_objStreamQuality;
        }

        /// <summary>
        /// Chooses a video bitrate by reconciling the server's bitrate table with the device's. A
        /// server value the device also lists is used directly; otherwise it is bounded by the
        /// device's extreme values. A quality outside the three listed cases returns 0.
        /// </summary>
        public int GetStreamVideoBitrate(GARVIDEX_DEVICE_QUALITY eQuality, bool bIs4KCase)
        {
            int nVideoBitrate = 0;
            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    {
                        // The device maximum is the last table entry, which assumes the table is
                        // in ascending order; an empty table gives 0.
                        int streamVideoBitrateSupportMax = m_objStreamSupportParam.dicVideoBitRateSupport.LastOrDefault().Value;   // stream bitrate from device
                        // The baseline reference is the first server value below 10000, or 0 when
                        // there is none; the 4500 initialiser is overwritten on the next line.
                        int serverVideoBitrateLargerThan10M = m_objSvrSupportParam.dicVideoBitRateSupport.FirstOrDefault(x => x.Value < 10000).Value; //stream bitrate from server smaller than 10 M                        
                        int serverHighMediumBitrateRefer = 4500;
                        serverHighMediumBitrateRefer = serverVideoBitrateLargerThan10M;
                        try
                        {
                            #region 4K support
                            int serverVideoBitrateLargerThan20M = m_objSvrSupportParam.dicVideoBitRateSupport.FirstOrDefault(x => x.Value >= 20000).Value; //stream bitrate from server large than 20 M
                            int serverVideoBitrateFrom10Mto20M = m_objSvrSupportParam.dicVideoBitRateSupport.FirstOrDefault(x => x.Value < 20000 && x.Value >= 10000).Value; //stream bitrate from server from 10 M to 20 M
                            //if it is 4K Case (set by resolution), use the highest available server bitrate
                            if (bIs4KCase)
                            {
                                if (serverVideoBitrateLargerThan20M > 0 && serverVideoBitrateLargerThan20M > serverHighMediumBitrateRefer)
                                {
                                    serverHighMediumBitrateRefer = serverVideoBitrateLargerThan20M;
                                }
                                else if (serverVideoBitrateFrom10Mto20M > 0 && serverVideoBitrateFrom10Mto20M > serverHighMediumBitrateRefer)
                                {
                                    serverHighMediumBitrateRefer = serverVideoBitrateFrom10Mto20M;
                                }
                            }
                            #endregion

                        }
                        catch (Exception) { }

                        // If the device lists the reference it is used as is. A reference above
                        // the device maximum is clamped to that maximum, and any other value
                        // passes through even if the device does not list it.
                        if (m_objStreamSupportParam.dicVideoBitRateSupport.ContainsValue(serverHighMediumBitrateRefer))
                        {
                            nVideoBitrate = serverHighMediumBitrateRefer;
                        }
                        else if (serverHighMediumBitrateRefer > streamVideoBitrateSupportMax)
                        {
                            nVideoBitrate = streamVideoBitrateSupportMax;
                        }
                        else
                        {
                            nVideoBitrate = serverHighMediumBitrateRefer;
                        }
                    }
                    break;
                // Medium takes the first server value, in the server table's order, that the
                // device also lists.
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    {
                        bool bGetBitrateFlag = false;

                        #region
                        foreach (var oServer in m_objSvrSupportParam.dicVideoBitRateSupport)
                        {
                            if (m_objStreamSupportParam.dicVideoBitRateSupport.ContainsValue(oServer.Value))
                            {
                                bGetBitrateFlag = true;
                                nVideoBitrate = oServer.Value;
                                break;
                            }
                        }
                        #endregion

                        if (!bGetBitrateFlag)
                        {
                            // With no common value, the middle server entry is used. Math.Round
                            // rounds halves to even here, so a count of 5 gives Round(2.5) = 2 and
                            // index 1, and a count of 3 gives Round(1.5) = 2 and index 1. An empty
                            // table gives index -1 and Value 0.
                            int nDeviceQualityCount = m_objSvrSupportParam.dicVideoBitRateSupport.Count();
                            int nMediumIndex = (int)Math.Round((nDeviceQualityCount / 2.0), 0) - 1;
                            #region
                            nVideoBitrate = m_objSvrSupportParam.dicVideoBitRateSupport.ElementAtOrDefault(nMediumIndex).Value;
                            // Scans the device table from its end and takes the first value below
                            // that middle entry. If none is lower, including when the middle value
                            // is 0, the device's last entry is used.
                            foreach (var oStreamSupport in m_objStreamSupportParam.dicVideoBitRateSupport.Reverse())
                            {
                                if (oStreamSupport.Value < nVideoBitrate)
                                {
                                    bGetBitrateFlag = true;
                                    nVideoBitrate = oStreamSupport.Value;
                                    break;
                                }
                            }
                            #endregion

                            if (!bGetBitrateFlag)
                            {
                                nVideoBitrate = m_objStreamSupportParam.dicVideoBitRateSupport.LastOrDefault().Value;
                            }
                        }
                    }
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    {
                        // Low compares the server's last value with the device's first (minimum)
                        // value. A shared value is used directly, a server value below the device
                        // minimum is raised to it, and anything else passes through.
                        int nDevVideoBitrateMin = m_objStreamSupportParam.dicVideoBitRateSupport.FirstOrDefault().Value;     //bitrate setting in unchange resolution
                        int nSvrVideoBitrate = m_objSvrSupportParam.dicVideoBitRateSupport.LastOrDefault().Value;           //bitrate setting trenscoded
                        if (m_objStreamSupportParam.dicVideoBitRateSupport.ContainsValue(nSvrVideoBitrate))
                        {
                            nVideoBitrate = nSvrVideoBitrate;
                        }
                        else if (nSvrVideoBitrate < nDevVideoBitrateMin)
                        {
                            nVideoBitrate = nDevVideoBitrateMin;
                        }
                        else
                        {
                            nVideoBitrate = nSvrVideoBitrate;
                        }
                    }
                    break;
            }            
           return nVideoBitrate;
        }

        /// <summary>
        /// Audio counterpart of GetStreamVideoBitrate, with the same three matching rules. Best
        /// uses the server's first audio value capped at the device's last value, and there is no
        /// 4K adjustment. A quality outside the three listed cases gives 0.
        /// </summary>
        private int GetStreamAudioBitrate(GARVIDEX_DEVICE_QUALITY eQuality)
        {
            int nAudioBitrate = 0;

            switch (eQuality)
            {
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                    {
                        int nDevAudioBitrateMax = m_objStreamSupportParam.dicAudioBitRateSupport.LastOrDefault().Value;
                        int nSvrAudioBitrate = m_objSvrSupportParam.dicAudioBitRateSupport.FirstOrDefault().Value;
                        if (m_objStreamSupportParam.dicAudioBitRateSupport.ContainsValue(nSvrAudioBitrate))
                        {
                            nAudioBitrate = nSvrAudioBitrate;
                        }
                        else if (nSvrAudioBitrate > nDevAudioBitrateMax)
                        {
                            nAudioBitrate = nDevAudioBitrateMax;
                        }
                        else
                        {
                            nAudioBitrate = nSvrAudioBitrate;
                        }
                    }
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                    {
                        bool bGetBitrateFlag = false;

                        #region
                        foreach (var oServer in m_objSvrSupportParam.dicAudioBitRateSupport)
                        {
                            if (m_objStreamSupportParam.dicAudioBitRateSupport.ContainsValue(oServer.Value))
                            {
                                bGetBitrateFlag = true;
                                nAudioBitrate = oServer.Value;
                                break;
                            }
                        }
                        #endregion

                        if (!bGetBitrateFlag)
                        {
                            // Same middle-index rule as the video path: a count of 4 gives
                            // Round(2.0) - 1 = 1, and 0 gives -1 and a default Value of 0.
                            int nDeviceQualityCount = m_objSvrSupportParam.dicAudioBitRateSupport.Count();
                            int nMediumIndex = (int)Math.Round((nDeviceQualityCount / 2.0), 0) - 1;
                            #region
                            nAudioBitrate = m_objSvrSupportParam.dicAudioBitRateSupport.ElementAtOrDefault(nMediumIndex).Value;
                            foreach (var oStreamSupport in m_objStreamSupportParam.dicAudioBitRateSupport.Reverse())
                            {
                                if (oStreamSupport.Value < nAudioBitrate)
                                {
                                    bGetBitrateFlag = true;
                                    nAudioBitrate = oStreamSupport.Value;
                                    break;
                                }
                            }
                            #endregion

                            if (!bGetBitrateFlag)
                            {
                                nAudioBitrate = m_objStreamSupportParam.dicAudioBitRateSupport.LastOrDefault().Value;
                            }
                        }
                    }
                    break;
                case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                    {
                        int nDevAudioBitrateMin = m_objStreamSupportParam.dicAudioBitRateSupport.FirstOrDefault().Value;
                        int nSvrAudioBitrate = m_objSvrSupportParam.dicAudioBitRateSupport.LastOrDefault().Value;
                        if (m_objStreamSupportParam.dicAudioBitRateSupport.ContainsValue(nSvrAudioBitrate))
                        {
                            nAudioBitrate = nSvrAudioBitrate;
                        }
                        else if (nSvrAudioBitrate < nDevAudioBitrateMin)
                        {
                            nAudioBitrate = nDevAudioBitrateMin;
                        }
                        else
                        {
                            nAudioBitrate = nSvrAudioBitrate;
                        }
                    }
                    break;
            }
            
            return nAudioBitrate;            
        }

        /// <summary>
        /// Removes every backslash so that the device string can be used as one registry subkey
        /// name.
        /// </summary>
        private string SimplifyDeviceName(string _strReplace)
        {
            string strName = _strReplace.Replace("\\", "");
            return strName;
        }

        /// <summary>
        /// Reads the UserSelfCheckedLevelUp value from a per-device Stream key under
        /// HKEY_CURRENT_USER, opened read-only. It returns true only if the value is a string that
        /// parses to a positive integer. A missing key, a non-string value, or text such as "0" or
        /// "yes" gives false. The registry is read on every call.
        /// </summary>
        private bool IsFacebookLevelUp()
        {
            string strPath = @"SOFTWARE\DorteRo\RECentral 3\Device\{0}\Stream";
            string strDeviceName = SimplifyDeviceName(@"@device:sw:{860BB310-5D01-11D0-BD3B-00A0C911CE86}\{680D5FEE-EA3B-4D5C-A668-4180FCBB510A}");
            string strSubPath = string.Format(strPath, strDeviceName);
             
            string strUserSelfCheckedLevelUp = "";
            int nUserSelfCheckedLevelUp = 0;

            // OpenSubKey returns null when the key does not exist, which leaves the count at 0 and
            // the result false.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(strSubPath, false);
            if (null != reg)
            {
                // The as-cast yields null for non-string registry types such as DWORD, and
                // TryParse then fails and leaves the count at 0.
                strUserSelfCheckedLevelUp = reg.GetValue("UserSelfCheckedLevelUp") as string;
                int.TryParse(strUserSelfCheckedLevelUp, out nUserSelfCheckedLevelUp);
                reg.Close();

                if (null == strUserSelfCheckedLevelUp)
                {
                    strSubPath = string.Empty;
                }
            }

            if (nUserSelfCheckedLevelUp > 0)
            {
                return true;
            }
             
            return false;
        }

        /// <summary>
        /// Chooses the stream resolution, with service rules checked before device type. Niconico
        /// picks by source aspect ratio, Facebook and Kuai Shou use fixed per-quality sizes, PIP
        /// uses fixed sizes, and everything else is negotiated between the server and device lists.
        /// </summary>
        private string GetStreamQualityResolution(GARVIDEX_DEVICE_QUALITY eQuality, bool bIsPIPCapture = false, bool bIsScreenCapture = false)
        {
            #region for special service
            if (STREAM_SERVICE.SERVICE_NICONICO == m_eService)
            {
                ENUM_RESOLUTION_SCALE eScale = ENUM_RESOLUTION_SCALE.RESOLUTION_UNKNOW;
                // Without source info, the aspect ratio stays unknown and Niconico falls to the
                // default 640x360.
                if (m_bVideoInfoExist)
                {
                    eScale = CheckResolutionScale((uint)m_objVideoInfo.lWidth, (uint)m_objVideoInfo.lHeight);
                }
                switch (eScale)
                {
                    case ENUM_RESOLUTION_SCALE.RESOLUTION_16_9:
                        return "640x360";
                    case ENUM_RESOLUTION_SCALE.RESOLUTION_16_10:
                        return "576x360";
                    default:
                        return "640x360";
                }
            }

            if (STREAM_SERVICE.SERVICE_FACEBOOK == m_eService)
            {
                switch (eQuality)
                {
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        return "1920x1080";
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        return "1920x1080";
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                        return "1280x720";
                    default:
                        return "1920x1080";
                }
            }

            if (STREAM_SERVICE.SERVICE_KUAI_SHOU == m_eService)
            {
                switch (eQuality)
                {
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        return "1280x720";
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        return "1280x720";
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                        return "640x360";
                    default:
                        return "1280x720";
                }
            }
            #endregion

            if (bIsPIPCapture)
            {
                switch (eQuality)
                {
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        return "1920x1080";
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        return "1920x1080";
                    case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                        return "1280x720";
                    default:
                        return "1920x1080";
                }
            }

            return GetStreamQualityResolution(bIsScreenCapture);
        }
                
        /// <summary>
        /// Returns the first server resolution, in server order, that the device also supports by
        /// width and height, so the server list's order sets the preference. Without a common entry
        /// it falls back to a source-based choice, or an empty string when source info is missing.
        /// </summary>
        private string GetStreamQualityResolution(bool bIsScreenCapture = false)
        {
            foreach (sResolutionFps oResolution in m_objSvrSupportParam.ResolutionFpsSupportList)
            {
                if (m_objStreamSupportParam.ResolutionFpsSupportList.Exists(x => x.unWidth == oResolution.unWidth && x.unHeight == oResolution.unHeight))
                {
                    return oResolution.strResolution;
                }
            }

            if (m_bVideoInfoExist)
            {
                return GetStreamQualityResolution((uint)m_objVideoInfo.lWidth, (uint)m_objVideoInfo.lHeight, bIsScreenCapture);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Picks a device resolution relative to the source size. The server's same-as-source flag
        /// decides the scan direction. Unless this is screen capture, an exact match ends the scan.
        /// Otherwise each entry larger in area than the source overwrites the choice, so the last
        /// larger entry in scan order wins. The first entry serves as the fallback, and an empty
        /// list ends in the logged exception and "1280x720".
        /// </summary>
        private string GetStreamQualityResolution(uint unSourceWidth, uint unSourceHeight, bool bIsScreenCapture)
        {
            try
            {
                List<sResolutionFps> ResolutionFpsSupportList = new List<sResolutionFps>();
                // Reverses a copy so that the shared device list keeps its own order; the other
                // branch uses the device list directly and must not reorder it.
                if (m_objSvrSupportParam.bIsSameAsSource)
                {
                    ResolutionFpsSupportList = new List<sResolutionFps>(m_objStreamSupportParam.ResolutionFpsSupportList);
                    ResolutionFpsSupportList.Reverse();
                }
                else
                {
                    ResolutionFpsSupportList = m_objStreamSupportParam.ResolutionFpsSupportList;
                }

                string strSourceResolution = "";
                uint unSourceResolution = unSourceWidth * unSourceHeight;
                // A zero source area, such as unknown dimensions, returns the first entry without
                // scanning.
                if (unSourceResolution == 0)
                {
                    return ResolutionFpsSupportList[0].strResolution;
                }

                bool bFound = false;
                foreach (sResolutionFps oResolutionFps in ResolutionFpsSupportList)
                {
                    uint width = oResolutionFps.unWidth;
                    uint height = oResolutionFps.unHeight;

                    if (!bIsScreenCapture && width == unSourceWidth && height == unSourceHeight)
                    {
                        bFound = true;
                        strSourceResolution = oResolutionFps.strResolution;
                        break;
                    }

                    uint unTempResolution = width * height;
                    if (unTempResolution > unSourceResolution)
                    {
                        strSourceResolution = oResolutionFps.strResolution;
                    }
               }

                // Reached when no entry exceeds the source area; the first entry in scan order is
                // then used.
                if (!bFound && String.IsNullOrEmpty(strSourceResolution))
                {
                    strSourceResolution = ResolutionFpsSupportList[0].strResolution;
                }

                return strSourceResolution;
            }
            catch (Exception e)
            {
                CAVerDebug.Log(e);
            }

            return "1280x720"; // set default
        }

        /// <summary>
        /// Chooses a stream fps for the given resolution from the device's list. The server's
        /// highest-fps flag selects between two strategies, and a resolution missing from the
        /// device list falls back to the source rate or 30. Any exception is logged and gives 0.
        /// </summary>
        private int GetStreamFrameRate(string strSupportResolution)
        {
            try
            {
                // This loop permanently edits the shared device capability lists, so later calls
                // never see these rates. List.Remove drops only the first occurrence of each
                // value.
                for (int j = 0; j < m_objStreamSupportParam.ResolutionFpsSupportList.Count; j++)  //remove specific fps (ex 120, 144)
                {
                    m_objStreamSupportParam.ResolutionFpsSupportList[j].nFpsList.Remove(144);
                    m_objStreamSupportParam.ResolutionFpsSupportList[j].nFpsList.Remove(120);
                    m_objStreamSupportParam.ResolutionFpsSupportList[j].nFpsList.Remove(240);
                    m_objStreamSupportParam.ResolutionFpsSupportList[j].nFpsList.Remove(100);
                }
                // Matches "WxH" built from each entry against the resolution string without regard
                // to case; the null-conditional yields null when no entry matches.
                List<int> nFpsList = m_objStreamSupportParam.ResolutionFpsSupportList.Find(
                    x => String.Format("{0}x{1}", x.unWidth, x.unHeight).
                        Equals(strSupportResolution, StringComparison.InvariantCultureIgnoreCase))?.nFpsList;
                if (nFpsList == null)  //resolution not in device list
                {
                    return m_objVideoInfo.lFrameRate > 0 ? m_objVideoInfo.lFrameRate : 30;
                }

                // Highest-fps mode returns the source rate if it is listed, otherwise the last
                // entry. For example, [30, 60] with a source of 50 gives 60, assuming ascending
                // order.
                if (m_objSvrSupportParam.bIsHighestFps)
                {
                    var nFpsListWithSourceFps =
                        from Fps in nFpsList
                        where Fps == m_objVideoInfo.lFrameRate
                        select Fps;

                    if (nFpsListWithSourceFps.Count() > 0)
                    {
                        return nFpsListWithSourceFps.LastOrDefault();
                    }
                    else
                    {
                        return nFpsList.LastOrDefault();
                    }
                }
                else
                {
                    int nFps = 0;
                    if (nFpsList != null)
                    {
                        // Otherwise any rate at or below 30 wins, and the last such rate in list
                        // order is used. For example, [25, 30, 50, 60] gives 30.
                        if (nFpsList.Exists(x => x <= 30))
                        {
                            foreach (int nFpsLow in nFpsList)
                            {
                                if (nFpsLow <= 30)
                                {
                                    nFps = nFpsLow;
                                }
                            }
                            return nFps;
                        }
                    }

                    // With nothing at or below 30, 60 is preferred. Without 60, the source rate is
                    // used if listed, else the first entry, and a non-positive first entry becomes
                    // 30. For example, [50, 59] with a source of 50 gives 50, and with a source of
                    // 0 it also gives 50.
                    if (nFpsList.Exists(x => x == 60))  //server ask for 60 priority
                    {
                        nFps = 60;
                    }
                    else
                    {
                        if (m_objVideoInfo.lFrameRate > 0)
                        {
                            var nFpsListWithSourceFps =
                            from Fps in nFpsList
                            where Fps == m_objVideoInfo.lFrameRate
                            select Fps;

                            if (nFpsListWithSourceFps.Count() > 0)
                            {
                                return nFpsListWithSourceFps.LastOrDefault();
                            }

                        }

                        nFps = nFpsList.FirstOrDefault();
                        if (nFps <= 0)  //if fail to get fps
                        {
                            nFps = 30;
                        }
                    }

                    return nFps;
                }
            }
            catch (Exception e)
            {
                CAVerDebug.Log(e.Message);
            }

            return 0;
        }
        #endregion
    }

}
