/*
 * Narrows a capture card's generic encoder options down to what one streaming target accepts. The
 * target is fixed at construction and each override here switches on it. Resolutions are parsed
 * from the description text of each resolution enum value, then filtered per target. Frame rates
 * and video bit rates come from the base class and are filtered per target, while audio bit rates
 * are copied unchanged. GetProfileInformation and GetAllSupportInformation call these getters in
 * turn and store every result in one parameter object.
 */
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Linq;
using Controllayer.REGISTRY.CONSTANCES;

namespace Controllayer
{
    class CStreamSupport : CCardSupport
    {
        /// <summary>
        /// Selects the branch taken by every switch below; it is assigned only in the constructor.
        /// </summary>
        private STREAM_SERVICE m_eStreamService;

        /// <summary>
        /// The device is handed to the base class, whose frame-rate and bit-rate tables the
        /// overrides below filter; the service chooses how that filtering is done.
        /// </summary>
        public CStreamSupport(Controllayer.CapDevice.CCapDevice objDevice,STREAM_SERVICE eService)
            : base(objDevice)
        {
            m_eStreamService=eService;
        }
        /// <summary>
        /// Fills each support table in turn inside one try. If a getter throws, the exception is
        /// swallowed: fields assigned before it keep their new values and the later ones keep
        /// whatever the caller passed in.
        /// </summary>
        public void GetProfileInformation(ref STREAM_SUPPORT_PARAM objSupportParam)
        {
            try
            {
                objSupportParam.dicVideoBitRateSupport = GetVideoBitRate();
                objSupportParam.dicAudioBitRateSupport = GetAudioBitRate();
                objSupportParam.dicAudioChannelSupport = GetAudioChannel();
                // This class does not override the H.264, GOP and hardware-encode getters, so
                // these tables come from the base class without per-service filtering.
                objSupportParam.dicH264Support = GetH264Profile();
                objSupportParam.dicH264LvSupport = GetH264Level();
                objSupportParam.dicH264Quality = GetH264Quality();
                objSupportParam.dicNvidiaQuality = GetNvidiaQuality();
                objSupportParam.dicGOPSupport = GetGOP();
                objSupportParam.dicHwEncodeSupport = GetHwEncode();
                objSupportParam.ResolutionFpsSupportList = GetResolutionXFpsList(true);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Fills the same tables as GetProfileInformation but with no catch, so a failing getter's
        /// exception reaches the caller and the remaining fields are left untouched.
        /// </summary>
        public void GetAllSupportInformation(ref STREAM_SUPPORT_PARAM objSupportParam)
        {
            objSupportParam.dicVideoBitRateSupport = GetVideoBitRate();
            objSupportParam.dicAudioBitRateSupport = GetAudioBitRate();
            objSupportParam.dicAudioChannelSupport = GetAudioChannel();
            objSupportParam.dicH264Support = GetH264Profile();
            objSupportParam.dicH264LvSupport = GetH264Level();
            objSupportParam.dicH264Quality = GetH264Quality();
            objSupportParam.dicGOPSupport = GetGOP();
            objSupportParam.dicHwEncodeSupport = GetHwEncode();
            objSupportParam.dicNvidiaQuality = GetNvidiaQuality();
            objSupportParam.ResolutionFpsSupportList = GetResolutionXFpsList(false);
        }

        /// <summary>
        /// Delegates straight to GetResolutionFpsList with the same flag and returns its list.
        /// </summary>
        public override List<sResolutionFps> GetResolutionXFpsList(bool bIsFullRangeFrameRate = false)
        {
            List<sResolutionFps> nDefaultList = new List<sResolutionFps>();
            List<sResolutionFps> nResolutionXFpsList = new List<sResolutionFps>();

            nResolutionXFpsList = GetResolutionFpsList(bIsFullRangeFrameRate);

            return nResolutionXFpsList;
        }

        /// <summary>
        /// Builds one entry per resolution enum value whose description reads as WIDTHxHEIGHT; for
        /// example, "1920x1080" splits into "1920" and "1080", giving width 1920 and height 1080.
        /// Values with an empty description, or with a split that does not give exactly two parts,
        /// are skipped. A non-numeric part makes UInt32.Parse throw, and nothing here catches that.
        /// </summary>
        public List<sResolutionFps> GetFullResolutionFps()
        {
            List<sResolutionFps> resolutionFpsList = new List<sResolutionFps>();
            foreach (GARVIDEX_PROFILE_RESOULTION eResolution in Enum.GetValues(typeof(GARVIDEX_PROFILE_RESOULTION)))
            {
                string strResolution = InfoTracker.EnumHelper.GetDescription(eResolution);
                if (!string.IsNullOrEmpty(strResolution))
                {
                    string[] strWidthHeight = strResolution.Split('x');
                    if (strWidthHeight.Length == 2)
                    {
                        sResolutionFps resolutionFps = new sResolutionFps();
                        resolutionFps.unWidth = System.UInt32.Parse(strWidthHeight[0]);
                        resolutionFps.unHeight = System.UInt32.Parse(strWidthHeight[1]);

                        // Every entry receives every FRAME_RATE value; per-service trimming of
                        // these rates happens later in GetResolutionFpsList.
                        foreach (REGISTRY.CONSTANCES.FRAME_RATE eFrameRate in Enum.GetValues(typeof(REGISTRY.CONSTANCES.FRAME_RATE)))
                        {
                            try
                            {
                                resolutionFps.nFpsList.Add((Int32)(uint)eFrameRate);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        resolutionFpsList.Add(resolutionFps);
                    }
                }
                
            }
            return resolutionFpsList;
        }

        /// <summary>
        /// Starts from the full table and drops every rate above 60, then keeps only the sizes the
        /// current service accepts. Most branches match exact pairs in both orientations, so a
        /// portrait 1080x1920 passes wherever 1920x1080 does. A service without a case here returns
        /// the empty list created on the first line.
        /// </summary>
        public override List<sResolutionFps> GetResolutionFpsList(bool bIsFullRangeFrameRate = false)
        {
            List<sResolutionFps> nResultList = new List<sResolutionFps>();
            List<sResolutionFps> nResolutionFpsList = GetFullResolutionFps();

            foreach (sResolutionFps tmp in nResolutionFpsList)
            {
                // Applied before the switch, so every service sees at most 60 fps; for example, a
                // list of 30, 60 and 120 becomes 30 and 60.
                tmp.nFpsList.RemoveAll(x => x > 60);
            }

            switch (m_eStreamService)
            {
                case STREAM_SERVICE.SERVICE_YOUTUBE:
                    // Keeps seven sizes, from 3840x2160 down to 360x240, each in landscape or
                    // portrait orientation.
                    nResultList = nResolutionFpsList.Where(x => ((x.unWidth == 3840 && x.unHeight == 2160) || (x.unHeight == 3840 && x.unWidth == 2160)) ||
                                                                       ((x.unWidth == 2560 && x.unHeight == 1440) || (x.unHeight == 2560 && x.unWidth == 1440)) ||
                                                                       ((x.unWidth == 1920 && x.unHeight == 1080) || (x.unHeight == 1920 && x.unWidth == 1080)) ||
                                                                       ((x.unWidth == 1280 && x.unHeight == 720) || (x.unHeight == 1280 && x.unWidth == 720))  ||
                                                                       ((x.unWidth == 854 && x.unHeight == 480) || (x.unHeight == 854 && x.unWidth == 480))||
                                                                        (x.unWidth == 640 && x.unHeight == 360) || (x.unHeight == 640 && x.unWidth == 360) ||
                                                                        (x.unWidth == 360 && x.unHeight == 240) || (x.unHeight == 360 && x.unWidth == 240)).ToList();
                    // Runs over the source list after the filter, yet still trims the returned
                    // entries because they hold the same fps lists. Only 30 and 60 survive, so a
                    // list of 24, 30, 50 and 60 ends as 30 and 60.
                    foreach (sResolutionFps tmp in nResolutionFpsList)
                    {
                        tmp.nFpsList.RemoveAll(x => ((x != 60 ) && (x != 30)));
                    }

                    break;
                case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                    // Keeps 1920x1080, 1280x720 and 360x240 in either orientation, with only the
                    // earlier 60 fps cap applied.
                    nResultList = nResolutionFpsList.Where(x => ((x.unWidth == 1920 && x.unHeight == 1080) || (x.unHeight == 1920 && x.unWidth == 1080)) ||
                                                                        ((x.unWidth == 1280 && x.unHeight == 720) || (x.unHeight == 1280 && x.unWidth == 720)) ||
                                                                        (x.unWidth == 360 && x.unHeight == 240) || (x.unHeight == 360 && x.unWidth == 240)).ToList();
                    break;
                case STREAM_SERVICE.SERVICE_SOOP:
                    // Keeps only 1920x1080 and 1280x720 in either orientation.
                    nResultList = nResolutionFpsList.Where(x => ((x.unWidth == 1920 && x.unHeight == 1080) || (x.unHeight == 1920 && x.unWidth == 1080)) ||
                                                                        ((x.unWidth == 1280 && x.unHeight == 720) || (x.unHeight == 1280 && x.unWidth == 720)) ).ToList();
                    break;
                case STREAM_SERVICE.SERVICE_TWITCH:
                case STREAM_SERVICE.SERVICE_MIXER:
                    // Limits the longer side to 1920: landscape or square entries need width ≤
                    // 1920, and portrait entries need height ≤ 1920. Since && binds before ||, the
                    // second half is one condition; for example, 2560x1440 fails and 1080x1920
                    // passes.
                    nResultList = nResolutionFpsList.Where(x => (((x.unWidth <= 1920) && (x.unWidth >= x.unHeight)) ||
                                                                        (x.unHeight <= 1920) && (x.unWidth <= x.unHeight))).ToList();
                    break;
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                    // Tests the height alone, so any width passes when the height is listed; for
                    // example, both 1440x1080 and 1920x1080 pass, while a portrait size passes
                    // only if its height happens to be listed.
                    nResultList = nResolutionFpsList.Where(x => ((x.unHeight == 2160) || (x.unHeight == 1080) || (x.unHeight == 1050) || (x.unHeight == 900) ||
                                                                        (x.unHeight == 768) || (x.unHeight == 1024) || (x.unHeight == 800) || (x.unHeight == 600) ||
                                                                        (x.unHeight == 720) || (x.unHeight == 480) || (x.unHeight == 360))).ToList();
                    break;
                case STREAM_SERVICE.SERVICE_RTMP:
                case STREAM_SERVICE.SERVICE_NICONICO:
                case STREAM_SERVICE.SERVICE_DOUYU:
                    // These targets take the whole table; only the 60 fps cap applies.
                    nResultList = nResolutionFpsList;
                    break;
                case STREAM_SERVICE.SERVICE_FACEBOOK:
                    // The first pass applies the same long-side limit of 1920 as the TWITCH and
                    // MIXER branch.
                    nResolutionFpsList = nResolutionFpsList.Where(x => (((x.unWidth <= 1920) && (x.unWidth >= x.unHeight)) ||
                                                                      (x.unHeight <= 1920) && (x.unWidth <= x.unHeight))).ToList();
                    // The second pass requires the short side (height for landscape, width for
                    // portrait) to be one of thirteen values. For example, 1280x720 and 1280x1024
                    // pass, but 1920x1200 fails; a square size is tested by both halves.
                    nResultList = nResolutionFpsList.Where(x => (((x.unWidth >= x.unHeight) && ((x.unHeight == 180) || (x.unHeight == 240) ||
                                                                        (x.unHeight == 1080) || (x.unHeight == 288)  || (x.unHeight == 576) ||
                                                                        (x.unHeight == 540)  || (x.unHeight == 768)  || (x.unHeight == 1024) ||
                                                                        (x.unHeight == 864)  ||
                                                                        (x.unHeight == 600)  || (x.unHeight == 720)  || (x.unHeight == 480) ||
                                                                        (x.unHeight == 360))) ||
                                                                        ((x.unWidth <= x.unHeight) && ((x.unWidth == 180) || (x.unWidth == 240) ||
                                                                        (x.unWidth == 1080)       || (x.unWidth == 288)  || (x.unWidth == 576) ||
                                                                        (x.unWidth == 540)        || (x.unWidth == 768)  || (x.unWidth == 1024) ||
                                                                        (x.unWidth == 864)        || (x.unWidth == 600)  || (x.unWidth == 720) ||
                                                                        (x.unWidth == 480)        || (x.unWidth == 360))))).ToList();
                    break;
            }

            return nResultList;
        }

        /// <summary>
        /// Builds a table of frame-rate lists per key from the base full-range table. YOUTUBE keeps
        /// only 30 and 60. RTMP, TWITCH, SMASHCAST, MIXER, DOUYU and SOOP get the base dictionary
        /// exactly as returned. NICONICO and FACEBOOK get a copy with every rate. KUAI_SHOU and
        /// every unlisted service keep rates up to 30.
        /// </summary>
        public override Dictionary<string, List<int>> GetFrameRate()
        {
            Dictionary<string, List<int>> dictionaryFpsSupport = new Dictionary<string, List<int>>();

            switch (m_eStreamService)
            {
                case STREAM_SERVICE.SERVICE_YOUTUBE:
                    {
                        Dictionary<string, List<int>> fullRangeFrameRate = base.GetFullRangeFrameRate();

                        foreach (KeyValuePair<string, List<int>> stringlistkvp in fullRangeFrameRate)
                        {
                            List<int> intList = new List<int>();

                            foreach (int fps in fullRangeFrameRate[stringlistkvp.Key])
                            {
                                if (fps == 30 || fps == 60)
                                {
                                    intList.Add(fps);
                                }
                            }

                            // A key whose list ends up empty is left out, so a key holding only 50
                            // and 120 disappears for YOUTUBE.
                            if (intList.Count != 0)
                            {
                                dictionaryFpsSupport.Add(stringlistkvp.Key, intList);
                            }
                        }
                        break;
                    }
                case STREAM_SERVICE.SERVICE_RTMP:
                case STREAM_SERVICE.SERVICE_TWITCH:
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                case STREAM_SERVICE.SERVICE_MIXER:
                case STREAM_SERVICE.SERVICE_DOUYU:
                case STREAM_SERVICE.SERVICE_SOOP:
                    dictionaryFpsSupport = base.GetFullRangeFrameRate();
                    break;
                case STREAM_SERVICE.SERVICE_NICONICO:
                case STREAM_SERVICE.SERVICE_FACEBOOK:
                    {
                        Dictionary<string, List<int>> fullRangeFrameRate = base.GetFullRangeFrameRate();

                        foreach (KeyValuePair<string, List<int>> stringlistkvp in fullRangeFrameRate)
                        {
                            List<int> intList = new List<int>();

                            foreach (int fps in fullRangeFrameRate[stringlistkvp.Key])
                            {
                                intList.Add(fps);
                            }
                            // Copies each list so the result does not share List objects with the
                            // table from the base class.
                            if (intList.Count != 0)
                            {
                                dictionaryFpsSupport.Add(stringlistkvp.Key, intList);
                            }
                        }
                        break;
                    }
                case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                default:
                    {
                        Dictionary<string, List<int>> fullRangeFrameRate = base.GetFullRangeFrameRate();

                        foreach (KeyValuePair<string, List<int>> stringlistkvp in fullRangeFrameRate)
                        {
                            List<int> intList = new List<int>();

                            foreach (int fps in fullRangeFrameRate[stringlistkvp.Key])
                            {
                                // For example, a list of 15, 30 and 60 becomes 15 and 30 for these
                                // services.
                                if (fps <= 30)
                                {
                                    intList.Add(fps);
                                }
                            }
                            if (intList.Count != 0)
                            {
                                dictionaryFpsSupport.Add(stringlistkvp.Key, intList);
                            }
                        }
                        break;
                    }
            }
            return dictionaryFpsSupport;
        }  

        /// <summary>
        /// Picks a ceiling per service, then keeps each base-class entry whose value is at or below
        /// it. With TWITCH's 8000, an entry of 8000 stays and one of 9000 is dropped. The values
        /// use the same units as the base table, and unlisted services fall back to 4500.
        /// </summary>
        public override Dictionary<string, int> GetVideoBitRate()
        {
            Dictionary<string, int> nVideoBitRate = new Dictionary<string, int>();
            int nLimitBitRate = 0;
            switch (m_eStreamService)
            {
                case STREAM_SERVICE.SERVICE_RTMP:
                case STREAM_SERVICE.SERVICE_YOUTUBE:
                case STREAM_SERVICE.SERVICE_DOUYU:
                    nLimitBitRate = 50000;
                    break;
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                    nLimitBitRate = 7500;
                    break;
                case STREAM_SERVICE.SERVICE_TWITCH:
                    nLimitBitRate = 8000;
                    break;
                case STREAM_SERVICE.SERVICE_NICONICO:
                    nLimitBitRate = 50000;
                    break;
                case STREAM_SERVICE.SERVICE_FACEBOOK:
                    nLimitBitRate = 20000;
                    break;
                case STREAM_SERVICE.SERVICE_MIXER:
                    nLimitBitRate = 7000;
                    break;
                case STREAM_SERVICE.SERVICE_SOOP:
                case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                    nLimitBitRate = 8000;
                    break;
                default:
                    nLimitBitRate = 4500;
                    break;
            }

            Dictionary<string, int> nFullRangeDictionary = base.GetVideoBitRate();
            foreach (KeyValuePair<string, int> kvp in nFullRangeDictionary)
            {
                if (kvp.Value <= nLimitBitRate)
                {
                    nVideoBitRate.Add(kvp.Key, kvp.Value);
                }
            }
            return nVideoBitRate;
        }

        /// <summary>
        /// Copies the base audio table entry by entry into a new dictionary, so every service gets
        /// the same choices and the caller receives its own dictionary.
        /// </summary>
        public override Dictionary<string, int> GetAudioBitRate()
        {
            Dictionary<string, int> nAudioBitRate = new Dictionary<string, int>();
            Dictionary<string, int> fullRangeDictionary = base.GetAudioBitRate();
            foreach (KeyValuePair<string, int> stringintkvp in fullRangeDictionary)
            {
                nAudioBitRate.Add(stringintkvp.Key, stringintkvp.Value);
            }
            return nAudioBitRate;
        }
    }
}
