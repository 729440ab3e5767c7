/*
 * Builds, for one streaming service and one quality level, a table of the resolutions, frame
 * rates, and video and audio bit rates that the service offers. The service is fixed when the
 * object is made. Each call to GetStreamServerSupport stores the quality, then runs four steps in
 * a set order, each filling its part of one shared STREAM_SUPPORT_PARAM, which is then returned.
 * The resolution step must run before the frame-rate step, because frame rates are attached to
 * resolution entries already in the list. All values are hard-coded per service and quality; a
 * service not named in a switch gets no entries.
 */
using System;
using System.Linq;
using Controllayer.REGISTRY.CONSTANCES;

namespace Controllayer
{
    /// <summary>
    /// Keeps the chosen quality and the result object as instance state, so the Add steps read
    /// m_eQuality and write m_objSupportParam instead of passing values to each other.
    /// </summary>
    class CStreamServerSupport
    {
        /// <summary>
        /// Quality for the current request. It is set in GetStreamServerSupport and read by every
        /// Add step, so it must be set before CreateSupportInfo runs.
        /// </summary>
        GARVIDEX_DEVICE_QUALITY m_eQuality;
        /// <summary>
        /// The single result object for this instance, created with the field and returned on each
        /// call. Nothing here empties its resolution list or bit-rate tables between calls, so a
        /// second call on the same instance adds its entries after those of the first.
        /// </summary>
        STREAM_SUPPORT_PARAM m_objSupportParam = new STREAM_SUPPORT_PARAM();

        /// <summary>
        /// Records the service in the result object itself; the Add steps switch on
        /// m_objSupportParam.eServiceName, not on a separate field.
        /// </summary>
        public CStreamServerSupport(STREAM_SERVICE emSvr)
        {
            m_objSupportParam.eServiceName = emSvr;
        }

        /// <summary>
        /// Fills the shared result for the given quality and returns it. For example,
        /// SERVICE_FACEBOOK with PROFILE_QUALITY_MEDIUM yields six resolutions from 1920x1080 down
        /// to 640x480, each with 30 in its frame-rate list. It also yields one video rate, "2 Mbps"
        /// mapped to 2000, and one audio rate, "128 kbps" mapped to 128, and both flags are false.
        /// </summary>
        public STREAM_SUPPORT_PARAM GetStreamServerSupport(GARVIDEX_DEVICE_QUALITY eQuailty)
        {
            // Stored before CreateSupportInfo because the Add steps read this field rather than
            // take a parameter.
            m_eQuality = eQuailty;
            CreateSupportInfo();
            return m_objSupportParam;
        }

        /// <summary>
        /// Runs the four steps in order. AddFrameRate walks ResolutionFpsSupportList, so calling it
        /// before AddResolution would find the list empty on a new instance and add no frame rate.
        /// </summary>
        void CreateSupportInfo()
        {
            AddResolution();
            AddFrameRate();
            AddVideoRate();
            AddAudioRate();
        }

        /// <summary>
        /// Sets bIsSameAsSource and appends fixed width and height pairs to
        /// ResolutionFpsSupportList, chosen first by service and then by quality. The source flag
        /// is set only for SERVICE_YOUTUBE and the shared group below at PROFILE_QUALITY_BEST; in
        /// those cases no resolution is added. Quality values other than the three named add
        /// nothing and leave the flag false.
        /// </summary>
        void AddResolution()
        {
            // Reset first so that a true value from an earlier call with PROFILE_QUALITY_BEST does
            // not carry into a call for a lower quality.
            m_objSupportParam.bIsSameAsSource = false;
            switch (m_objSupportParam.eServiceName)
            {
                case STREAM_SERVICE.SERVICE_YOUTUBE:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.bIsSameAsSource = true;
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1920, unHeight = 1080 });
                            break;
                        // Two entries, larger first: 1280x720, then 640x480.
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 720 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 640, unHeight = 480 });                            
                            break;
                    }
                    break;
                // Five services share this one table, so any change here applies to all of them.
                // SERVICE_RTMP shares these resolutions but takes its bit rates from the
                // SERVICE_YOUTUBE branch of AddVideoRate.
                case STREAM_SERVICE.SERVICE_TWITCH:
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                case STREAM_SERVICE.SERVICE_MIXER:
                case STREAM_SERVICE.SERVICE_DOUYU:
                case STREAM_SERVICE.SERVICE_RTMP:
                    {
                        switch (m_eQuality)
                        {
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                                m_objSupportParam.bIsSameAsSource = true;
                                break;
                            // Added in this order, which is not by area: 1280x800 comes before the
                            // larger 1280x1024.
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1920, unHeight = 1080 });
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 800 });
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 1024 });
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1024, unHeight = 768 });
                                break;
                            // Four entries, from 1280x720 down to 640x480.
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 720 });
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 768, unHeight = 480 });
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 720, unHeight = 576 });
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 640, unHeight = 480 });
                                break;
                        }
                    }
                    break;
                // The three named qualities share one pair, 640x360 and 576x360, so quality does
                // not change the resolutions for this service, and the source flag is never set
                // here.
                case STREAM_SERVICE.SERVICE_NICONICO:
                    switch (m_eQuality)
                    {                        
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 640, unHeight = 360 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 576, unHeight = 360 });
                            break;
                    }
                    break;
                // Unlike the SERVICE_YOUTUBE branch, PROFILE_QUALITY_BEST here lists 1920x1080
                // explicitly and leaves bIsSameAsSource false.
                case STREAM_SERVICE.SERVICE_FACEBOOK:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1920, unHeight = 1080 });
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1920, unHeight = 1080 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 720 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 848, unHeight = 480 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 768, unHeight = 480 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 720, unHeight = 576 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 640, unHeight = 480 });
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 720 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 640, unHeight = 360 });
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 576, unHeight = 360 });
                            break;
                    }
                    break;
                // BEST and MEDIUM give the same single 1280x720 entry; only LOW differs, with
                // 640x360.
                case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 720 });
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 720 });
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 640, unHeight = 360 });
                            break;
                    }
                    break;
                // BEST and MEDIUM both give 1920x1080; LOW gives 1280x720.
                case STREAM_SERVICE.SERVICE_SOOP:
                    {
                        switch (m_eQuality)
                        {
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1920, unHeight = 1080 });
                                break;
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1920, unHeight = 1080 });
                                break;
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                                m_objSupportParam.ResolutionFpsSupportList.Add(new sResolutionFps() { unWidth = 1280, unHeight = 720 });
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets bIsHighestFps and adds a frame rate to each resolution entry that AddResolution
        /// placed in the list. 30 is the only rate this method ever adds, and it is added only
        /// through the entries already present.
        /// </summary>
        void AddFrameRate()
        {
            // Reset for the same reason as bIsSameAsSource: the flag must reflect only the current
            // quality.
            m_objSupportParam.bIsHighestFps = false;
            switch (m_objSupportParam.eServiceName)
            {
                case STREAM_SERVICE.SERVICE_YOUTUBE:
                    switch (m_eQuality)
                    {
                        // Sets the flag without touching the list. At this quality AddResolution
                        // added no entries for this service, so there is nothing to attach a rate
                        // to.
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.bIsHighestFps = true;
                            break;
                        // For SERVICE_YOUTUBE at MEDIUM, the list holds one entry, 1920x1080,
                        // which ends with 30 in its frame-rate list. At LOW, both 1280x720 and
                        // 640x480 get 30.
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            {
                                // Walks every entry by index. With an empty list the loop body
                                // never runs and no rate is added.
                                for (int i = 0; i < m_objSupportParam.ResolutionFpsSupportList.Count; i++)
                                {
                                    // Checks first so that 30 is not added a second time to an
                                    // entry that already holds it.
                                    if (!m_objSupportParam.ResolutionFpsSupportList[i].nFpsList.Contains(30))
                                    {
                                        m_objSupportParam.ResolutionFpsSupportList[i].nFpsList.Add(30);
                                    }
                                }
                            }
                            break;
                    }
                    break;
                // Same rule as SERVICE_YOUTUBE: BEST sets the flag, while MEDIUM and LOW add 30 to
                // each entry.
                case STREAM_SERVICE.SERVICE_TWITCH:                
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                case STREAM_SERVICE.SERVICE_MIXER:
                case STREAM_SERVICE.SERVICE_DOUYU:
                case STREAM_SERVICE.SERVICE_RTMP:
                    {
                        switch (m_eQuality)
                        {
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                                m_objSupportParam.bIsHighestFps = true;
                                break;
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                                {
                                    for (int i = 0; i < m_objSupportParam.ResolutionFpsSupportList.Count; i++)
                                    {
                                        if (!m_objSupportParam.ResolutionFpsSupportList[i].nFpsList.Contains(30))
                                        {
                                            m_objSupportParam.ResolutionFpsSupportList[i].nFpsList.Add(30);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;
                // These four services never set bIsHighestFps. Every named quality, BEST included,
                // adds 30 to each entry; for example, SERVICE_FACEBOOK at BEST ends with a single
                // 1920x1080 entry holding 30.
                case STREAM_SERVICE.SERVICE_NICONICO:
                case STREAM_SERVICE.SERVICE_SOOP:
                case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                case STREAM_SERVICE.SERVICE_FACEBOOK:
                    switch (m_eQuality)
                    {                        
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            {
                                for (int i = 0; i < m_objSupportParam.ResolutionFpsSupportList.Count; i++)
                                {
                                    if (!m_objSupportParam.ResolutionFpsSupportList[i].nFpsList.Contains(30))
                                    {
                                        m_objSupportParam.ResolutionFpsSupportList[i].nFpsList.Add(30);
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds display labels mapped to integer rates into dicVideoBitRateSupport. The integer is
        /// the label's rate in kbps: "4.5 Mbps" maps to 4500 and "0.3 Mbps" to 300. Each named
        /// quality gives one entry, except SERVICE_YOUTUBE and SERVICE_RTMP at BEST, which give
        /// two. The default branches, reached only by quality values other than the three named,
        /// give three.
        /// </summary>
        void AddVideoRate()
        {
            switch (m_objSupportParam.eServiceName)
            {
                case STREAM_SERVICE.SERVICE_YOUTUBE:
                // SERVICE_RTMP takes its bit rates from here, although its resolutions and frame
                // rates come from the group it shares with SERVICE_TWITCH.
                case STREAM_SERVICE.SERVICE_RTMP:
                    switch (m_eQuality)
                    {
                        // The higher rate is added first: 20000, then 4500.
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.dicVideoBitRateSupport.Add("20 Mbps", 20000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("4.5 Mbps", 4500);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.dicVideoBitRateSupport.Add("3 Mbps", 3000);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            break;
                        // Reached only for a quality outside the three named. It adds 9000, 2000
                        // and 1000, a set that no named quality produces for these services.
                        default:
                            m_objSupportParam.dicVideoBitRateSupport.Add("9 Mbps", 9000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            break;
                    }
                    break;
                // BEST is 4500, MEDIUM is 2000 and LOW is 1000, and the default branch adds all
                // three of these.
                case STREAM_SERVICE.SERVICE_TWITCH:
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.dicVideoBitRateSupport.Add("4.5 Mbps", 4500);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            break;
                        default:
                            m_objSupportParam.dicVideoBitRateSupport.Add("4.5 Mbps", 4500);
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            break;
                    }
                    break;
                // SERVICE_KUAI_SHOU and SERVICE_SOOP carry identical tables: 6000, 4000 and 2000
                // for the named qualities, with 8000 appearing only in the default branch.
                case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.dicVideoBitRateSupport.Add("6 Mbps", 6000);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.dicVideoBitRateSupport.Add("4 Mbps", 4000);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            break;
                        default:
                            m_objSupportParam.dicVideoBitRateSupport.Add("8 Mbps", 8000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("4 Mbps", 4000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            break;
                    }
                    break;
                // Same values as SERVICE_KUAI_SHOU, but written as a separate case, so editing one
                // does not change the other.
                case STREAM_SERVICE.SERVICE_SOOP:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.dicVideoBitRateSupport.Add("6 Mbps", 6000);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.dicVideoBitRateSupport.Add("4 Mbps", 4000);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            break;
                        default:
                            m_objSupportParam.dicVideoBitRateSupport.Add("8 Mbps", 8000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("4 Mbps", 4000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            break;
                    }
                    break;
                // The named qualities match SERVICE_TWITCH (4500, 2000, 1000), but the default
                // branch adds 9000 at its top rather than 4500.
                case STREAM_SERVICE.SERVICE_MIXER:
                case STREAM_SERVICE.SERVICE_DOUYU:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.dicVideoBitRateSupport.Add("4.5 Mbps", 4500);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            break;
                        default:
                            m_objSupportParam.dicVideoBitRateSupport.Add("9 Mbps", 9000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            break;
                    }
                    break;
                // Every named quality gets the same single 300 entry; only the default branch
                // lists more, with 2000, 1000 and 300.
                case STREAM_SERVICE.SERVICE_NICONICO:
                    switch (m_eQuality)
                    {                        
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicVideoBitRateSupport.Add("0.3 Mbps", 300);
                            break;
                        default:
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("0.3 Mbps", 300);
                            break;
                    }
                    break;
                // BEST is 3500, MEDIUM is 2000 and LOW is 1000, and the default branch adds all
                // three.
                case STREAM_SERVICE.SERVICE_FACEBOOK:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                            m_objSupportParam.dicVideoBitRateSupport.Add("3.5 Mbps", 3500);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            break;
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            break;
                        default:
                            m_objSupportParam.dicVideoBitRateSupport.Add("3.5 Mbps", 3500);
                            m_objSupportParam.dicVideoBitRateSupport.Add("2 Mbps", 2000);
                            m_objSupportParam.dicVideoBitRateSupport.Add("1 Mbps", 1000);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the audio rate table. Every service listed gets a single "128 kbps" entry mapped to
        /// 128, whatever the quality, including in the default branches. The switches only decide
        /// which services get an entry at all.
        /// </summary>
        void AddAudioRate()
        {
            switch (m_objSupportParam.eServiceName)
            {
                case STREAM_SERVICE.SERVICE_YOUTUBE:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicAudioBitRateSupport.Add("128 kbps", 128);
                            break;
                        default:
                            m_objSupportParam.dicAudioBitRateSupport.Add("128 kbps", 128);
                            break;
                    }
                    break;
                // This grouping matches the shared group in AddResolution, with SERVICE_RTMP
                // included here as it is there.
                case STREAM_SERVICE.SERVICE_TWITCH:
                case STREAM_SERVICE.SERVICE_SMASHCAST:
                case STREAM_SERVICE.SERVICE_MIXER:
                case STREAM_SERVICE.SERVICE_DOUYU:
                case STREAM_SERVICE.SERVICE_RTMP:
                    switch (m_eQuality)
                    {
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicAudioBitRateSupport.Add("128 kbps", 128);
                            break;
                        default:
                            m_objSupportParam.dicAudioBitRateSupport.Add("128 kbps", 128);
                            break;
                    }
                    break;
                // The same single entry applies to the remaining four services. A STREAM_SERVICE
                // value absent from all three groups gets no audio rate.
                case STREAM_SERVICE.SERVICE_NICONICO:
                case STREAM_SERVICE.SERVICE_KUAI_SHOU:
                case STREAM_SERVICE.SERVICE_SOOP:
                case STREAM_SERVICE.SERVICE_FACEBOOK:
                    switch (m_eQuality)
                    {                        
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_BEST:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_MEDIUM:
                        case GARVIDEX_DEVICE_QUALITY.PROFILE_QUALITY_LOW:
                            m_objSupportParam.dicAudioBitRateSupport.Add("128 kbps", 128);
                            break;
                        default:
                            m_objSupportParam.dicAudioBitRateSupport.Add("128 kbps", 128);
                            break;
                    }
                    break;
            }
        }

    }
}
