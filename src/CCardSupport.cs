/*
 * Wraps a capture device and turns the bit masks, value ranges and byte arrays it reports into
 * label-to-value dictionaries and lists that describe which recording settings can be offered.
 * GetProfileInformation fills the shared objSupportParam by calling most of the getters in turn.
 * Frame rates for a resolution come first from GetFrameRateByArray, and GetFrameRateByRange is
 * used whenever that returns null. Hardware encoder support is cached in the CControllayer
 * singleton under its encoder lock, so every instance shares one dictionary. Several getters read
 * label text from WPF application resources, so they need a running Application.Current.
 */
#region Using Directives

using InfoTracker;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using GARVIDEX_PROFILE_RESOULTION = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_RESOULTION;
using GARVIDEX_PROFILE_RECORD_FORMAT = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_RECORD_FORMAT;
using GARVIDEX_PROFILE_VIDEO_INPUT = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_VIDEO_INPUT;
using GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT;
using FRAME_RATE = Controllayer.REGISTRY.CONSTANCES.FRAME_RATE;
using GARVIDEX_PROFILE_H264_PROFILE = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_PROFILE;
using GARVIDEX_PROFILE_H264_LEVEL = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_LEVEL;
using GARVIDEX_PROFILE_NVIDIA_QUALITY = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_NVIDIA_QUALITY;
using GARVIDEX_PROFILE_H264_QUALITY = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_H264_QUALITY;
using GARVIDEX_ENCODE_TYPE = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_ENCODE_TYPE;
using GARVIDEX_ENCODE_CODEC_TYPE = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_ENCODE_CODEC_TYPE;
using GARVIDEX_ENCODE_BIT_DEPTH = Controllayer.REGISTRY.CONSTANCES.GARVIDEX_ENCODE_BIT_DEPTH;
using AVDeviceType = Controllayer.DeviceParam.AVDeviceType;

#endregion

namespace Controllayer
{
    class CCardSupport
    {
        #region Private Data

        /// <summary>
        /// Serializes the device frame-rate array queries made through this instance, so two
        /// threads never have GetFrameRateByArray calls in flight on the same object at once.
        /// </summary>
        private object m_LockGetFps = new object();

        #endregion Private Data

        #region Public Data

        /// <summary>
        /// Target of every device query in this class; it stays null when the constructor receives
        /// null, and any getter that touches it then throws.
        /// </summary>
        public CapDevice.CCapDevice m_objDevice;

        public uint nCurrentFormat = 999999999;

        /// <summary>
        /// Result holder that GetProfileInformation overwrites field by field; callers read it
        /// after that call.
        /// </summary>
        public SUPPORT_PARAM objSupportParam = new SUPPORT_PARAM();

        #endregion Public Data

        #region Public Method

        public CCardSupport(CapDevice.CCapDevice objDevice)
        {
            if (objDevice == null)
            {
                // An early return leaves m_objDevice null rather than throwing, so the failure
                // surfaces only at the first getter call.
                return;
            }

            m_objDevice = objDevice;

        }

        /// <summary>
        /// Overwrites every listed field of objSupportParam with fresh query results; it does not
        /// reset fields it does not assign, such as bIsFullRangeFrameRate.
        /// </summary>
        public void GetProfileInformation()
        {
            objSupportParam.dicFormatSupport = GetRecordFormat();
            objSupportParam.dicVideoBitRateSupport = GetVideoBitRate();
            objSupportParam.dicAudioChannelSupport = GetAudioChannel();
            objSupportParam.dicAudioBitRateSupport = GetAudioBitRate();
            objSupportParam.dicH264ProfileSupport = GetH264Profile();
            objSupportParam.dicH264LevelSupport = GetH264Level();
            objSupportParam.dicGOPSupport = GetGOP();
            objSupportParam.dicAudioFormatSupport = GetAudioFormat();
            objSupportParam.dicH264Quality = GetH264Quality();
            objSupportParam.dicNvidiaQuality = GetNvidiaQuality();
            // Passes whatever bIsFullRangeFrameRate currently holds; this method never sets that
            // flag itself.
            objSupportParam.ResolutionFpsSupportList = GetResolutionXFpsList(objSupportParam.bIsFullRangeFrameRate);
            objSupportParam.ProfileResolutionFpsSupportList = GetProfileResolutionXFpsList();
            // GetHwEncode returns the singleton's dictionary itself, so this field and every other
            // instance's field refer to the same object.
            objSupportParam.dicHwEncodeSupport = GetHwEncode();
        }
        #endregion
  
        #region Public Virtual Method

        /// <summary>
        ///  Get resolution / fps list
        /// </summary>
        public virtual List<sResolutionFps> GetResolutionFpsList(bool bIsFullRangeFrameRate = false)
        {
            List<sResolutionFps> listRetV = new List<sResolutionFps>();
            // The device's list is returned as is, without the per-resolution frame-rate fill that
            // GetResolutionXFpsList performs.
            listRetV = m_objDevice.GetSupportResolutionAndFps();

            return listRetV;
        }

        /// <summary>
        ///  Get the list of Resouutions.
        /// </summary>
        public virtual Dictionary<string, long> GetResolution()
        {
            Dictionary<string, long> dicRetV = new Dictionary<string, long>();
            long unSupportResolution = 0;
            bool bRet = false;
            // The device reports all supported resolutions as one bit mask; a false return yields
            // an empty dictionary.
            bRet = m_objDevice.GetSupportResolution(ref unSupportResolution);
            if (bRet)
            {
                InfoTracker.CAVerDebug.Log("GetSupportResolution = {0}", unSupportResolution);

                foreach (GARVIDEX_PROFILE_RESOULTION nResolution in Enum.GetValues(typeof(GARVIDEX_PROFILE_RESOULTION)))
                {
                    // NOTSET and UNKNOW are excluded because they are markers, not selectable
                    // resolutions.
                    if (nResolution != GARVIDEX_PROFILE_RESOULTION.PROFILE_RESOLUTION_NOTSET && nResolution != GARVIDEX_PROFILE_RESOULTION.PROFILE_RESOLUTION_UNKNOW)
                    {
                        // A resolution counts as supported when any bit of its enum value is also
                        // set in the mask; for example, a value of 4 is added only if bit 2 of the
                        // mask is set.
                        if (Convert.ToBoolean(unSupportResolution & (long)nResolution))
                        {
                            // Keys are enum descriptions, so two members sharing a description
                            // would make Dictionary.Add throw ArgumentException.
                            dicRetV.Add(nResolution.GetDescription(), (long)nResolution);
                        }
                    }
                }
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get profile resolution / fps list
        /// </summary>
        public virtual List<sResolutionFps> GetProfileResolutionXFpsList()
        {
            List<sResolutionFps> listRetV = new List<sResolutionFps>();
            bool bIsFullRangeFrameRate = false;

            // The device fills bIsFullRangeFrameRate through the ref argument, and below that flag
            // is passed as bDefResolution, which switches both frame-rate helpers to the device's
            // profile queries.
            listRetV = m_objDevice.GetProfileSupportResolutionAndFps(ref bIsFullRangeFrameRate);

            for (int i = 0; i < listRetV.Count; i++)
            {
                List<int> listAllFps = new List<int>();
                // get all fps
                listAllFps = GetFrameRateByArray(listRetV[i].unWidth, listRetV[i].unHeight, bIsFullRangeFrameRate);
                // A null result means the array query failed or gave no array; an empty array
                // instead gives an empty list and skips this fallback.
                if (listAllFps == null)
                {
                    listAllFps = GetFrameRateByRange(listRetV[i].unWidth, listRetV[i].unHeight, bIsFullRangeFrameRate);
                }

                // If both queries fail, nFpsList keeps whatever the device put there.
                if (listAllFps != null)
                {
                    // Sorted ascending because the array path keeps the device's order; the
                    // normal-resolution variant below does not sort.
                    listAllFps.Sort();
                    listRetV[i].nFpsList = listAllFps;
                }
            }

            return listRetV;
        }


        /// <summary>
        ///  Get resolution / fps list
        /// </summary>
        public virtual List<sResolutionFps> GetResolutionXFpsList(bool bIsFullRangeFrameRate = false)
        {
            List<sResolutionFps> listRetV = new List<sResolutionFps>();

            listRetV = m_objDevice.GetSupportResolutionAndFps();

            for (int i = 0; i < listRetV.Count; i++)
            {
                List<int> listAllFps = new List<int>();

                // Always uses the non-profile device queries, whatever bIsFullRangeFrameRate
                // holds.
                listAllFps = GetFrameRateByArray(listRetV[i].unWidth, listRetV[i].unHeight);
                if (listAllFps == null)
                {
                   listAllFps = GetFrameRateByRange(listRetV[i].unWidth, listRetV[i].unHeight);
                }

                if (listAllFps != null)
                {
                    listRetV[i].nFpsList = listAllFps;
                }
            }

            return listRetV;
        }

        /// <summary>
        ///  Get the list of Record fomat.
        /// </summary>
        public virtual Dictionary<string, int> GetRecordFormat()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            uint unSupportFormat = 0;

            // Same bit-mask scheme as GetResolution, but with a uint mask and int values.
            bool bRet = m_objDevice.GetSupportRecordFormat(ref unSupportFormat);
            if (bRet)
            {
                foreach (GARVIDEX_PROFILE_RECORD_FORMAT nFormat in Enum.GetValues(typeof(GARVIDEX_PROFILE_RECORD_FORMAT)))
                {
                    // Excludes the zero member (no bit to test) and the UNKNOW marker.
                    if (nFormat != 0 && nFormat != GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_UNKNOW)
                    {
                        if (Convert.ToBoolean(unSupportFormat & (uint)nFormat))
                        {
                            dicRetV.Add(nFormat.GetDescription(), (int)nFormat);
                        }
                    }
                }
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get the list of Video input.
        /// </summary>
        public virtual Dictionary<string, int> GetVideoInput()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            // HWInfo bit values 1, 2 and 4 map to the HDMI, component and D-sub video inputs;
            // several can be set at once.
            if (Convert.ToBoolean(m_objDevice.HWInfo & 1u))
            {
                dicRetV.Add(GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_HDMI.GetDescription(), (int)GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_HDMI);
            }

            if (Convert.ToBoolean(m_objDevice.HWInfo & 2u))
            {
                dicRetV.Add(GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_COMPONENT.GetDescription(), (int)GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_COMPONENT);
            }

            if (Convert.ToBoolean(m_objDevice.HWInfo & 4u))
            {
                dicRetV.Add(GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_DSUB.GetDescription(), (int)GARVIDEX_PROFILE_VIDEO_INPUT.PROFILE_VIDEO_DSUB);
            }

            return dicRetV;
        }

        /// <summary>
        /// Upper-cases the display name, then runs the ordinal Contains test against the
        /// description unchanged. A match therefore needs the description's letters to be upper
        /// case, and a null display name throws.
        /// </summary>
        internal static bool HasAudioMixer(string strDisplayName)
        {
            return ((strDisplayName.ToUpper()).Contains((AVDeviceType.GL730.GetDescription().ToString())));
        }

        /// <summary>
        ///  Get the list of Audio input.
        /// </summary>
        public virtual Dictionary<string, int> GetAudioInput()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            bool bHasAudioMixer = HasAudioMixer(m_objDevice.DisplayName);

            // Bit 1 of HWInfo marks HDMI for both video (GetVideoInput) and audio.
            if (Convert.ToBoolean(m_objDevice.HWInfo & 1u))
                dicRetV.Add(GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI.GetDescription(), (int)GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI);

            if (Convert.ToBoolean(m_objDevice.HWInfo & 256u))
                dicRetV.Add(GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_AUDIO_LINE_IN.GetDescription(), (int)GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_AUDIO_LINE_IN);

            if (Convert.ToBoolean(m_objDevice.HWInfo & 512u))
                dicRetV.Add(GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_COMPONENT_LR.GetDescription(), (int)GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_COMPONENT_LR);

            // Mixer variants are added only alongside their base input. For example, HWInfo 0x201
            // on a mixer device yields six entries: HDMI, Component LR, HDMI MIC, HDMI AUX, LR MIC
            // and LR AUX.
            if (bHasAudioMixer && Convert.ToBoolean(m_objDevice.HWInfo & 1u))
            {
                dicRetV.Add(GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI_MIC.GetDescription(), (int)GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI_MIC);
                dicRetV.Add(GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI_AUX.GetDescription(), (int)GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_HDMI_AUX);
            }

            if (bHasAudioMixer && Convert.ToBoolean(m_objDevice.HWInfo & 512u))
            {
                dicRetV.Add(GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_LR_MIC.GetDescription(), (int)GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_LR_MIC);
                dicRetV.Add(GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_LR_AUX.GetDescription(), (int)GARVIDEX_PROFILE_AUDIO_CAPTURE_INPUT.PROFILE_AUDIO_CAPTURE_INPUT_LR_AUX);
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get video bit rate.
        /// </summary>
        public virtual Dictionary<string, int> GetVideoBitRate()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            VIDEO_BR_RANGE objVideoBitRate = new VIDEO_BR_RANGE();
            // Only the success flag is used; the list below is a fixed ladder and does not depend
            // on the range fields the device returns.
            bool bRet = m_objDevice.GetSupportVideoBitRate(ref objVideoBitRate);

            if (bRet)
            {
                // Upper bound in Mbps; the last entry is the largest stepped value not above it.
                float fMaxVideoBitRate = 500;

                float fBitRate = 0.3F;
                while (fBitRate <= fMaxVideoBitRate)
                {
                    // The value is in kbps, truncated by the int cast. For example, 2.5 Mbps gives
                    // 2500.
                    int nWidthBitRate = (int)(fBitRate * 1000);

                    // Rounding to two places hides float accumulation error in the label, so a
                    // value like 0.70000005 is shown as "0.7 Mbps"; ToString uses the current
                    // culture's decimal separator.
                    double dVer = Math.Round((double)fBitRate, 2, MidpointRounding.AwayFromZero);
                    string strBitRate = dVer.ToString() + " Mbps";
                    dicRetV.Add(strBitRate, nWidthBitRate);

                    // The step grows with the rate: 0.1 below 1, 0.5 below 9, 1 below 20, and 10
                    // from then on, which keeps the list short at high rates.
                    if (fBitRate < 1)
                    {
                        fBitRate += 0.1F;
                    }
                    else if (fBitRate < 9)
                    {
                        fBitRate += 0.5F;
                    }
                    else if (fBitRate < 20)
                    {
                        fBitRate += 1;
                    }
                    else
                    {
                        fBitRate += 10;
                    }
                }
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get audio channel type.
        /// </summary>
        public virtual Dictionary<string, int> GetAudioChannel()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            // The stored value is the channel count, so 5.1 maps to 6.
            dicRetV.Add("2 channels", 2);
            dicRetV.Add("5.1 channels", 6);

            return dicRetV;
        }

        /// <summary>
        ///  Get audio bit rate.
        /// </summary>
        public virtual Dictionary<string, int> GetAudioBitRate()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            AUDIO_BR_RANGE objAudioBitRate = new AUDIO_BR_RANGE();
            bool bRet = m_objDevice.GetSupportAudioBitRate(ref objAudioBitRate);
            if (bRet)
            {
                // Steps by 32 kbps from the device minimum. For example, min 64 and max 192 give
                // 64, 96, 128, 160 and 192. A maximum below the minimum gives an empty dictionary,
                // and an unaligned maximum is skipped if it does not fall on a step.
                for (int i = objAudioBitRate.lMinBitRate; i <= objAudioBitRate.lMaxBitRate; i += 32)
                {
                    dicRetV.Add(i.ToString() + " kbps", i);
                }
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get full range frame rate.
        /// </summary>
        public virtual Dictionary<string, List<int>> GetFullRangeFrameRate()
        {
            Dictionary<string, List<int>> dicRetV = new Dictionary<string, List<int>>();

            // Builds a frame-rate list for every known resolution, not only those the device
            // reports as supported.
            foreach (GARVIDEX_PROFILE_RESOULTION nResolution in Enum.GetValues(typeof(GARVIDEX_PROFILE_RESOULTION)))
            {
                if (nResolution != GARVIDEX_PROFILE_RESOULTION.PROFILE_RESOLUTION_NOTSET && nResolution != GARVIDEX_PROFILE_RESOULTION.PROFILE_RESOLUTION_UNKNOW)
                {
                    string strResolution = nResolution.GetDescription();
                    // Each description must look like "WIDTHxHEIGHT". For "1920x1080", i is 4,
                    // giving width 1920 and height "1080". Without an "x", Substring(0, -1) throws
                    // ArgumentOutOfRangeException.
                    int i = strResolution.IndexOf("x");
                    int nWidth = Convert.ToInt32(strResolution.Substring(0, i));
                    int nHeight = Convert.ToInt32(strResolution.Substring(i + 1, strResolution.Length - i - 1));

                    // The fixed 15 to 240 bounds replace whatever the device reports; the device
                    // call only decides whether a resolution gets an entry at all.
                    List<int> listAllFps = GetFrameRateByRange((uint)nWidth, (uint)nHeight, REGISTRY.CONSTANCES.FRAME_RATE.FRAME_RATE_15, REGISTRY.CONSTANCES.FRAME_RATE.FRAME_RATE_240);
                    // Resolutions the device rejects are left out of the dictionary rather than
                    // mapped to an empty list.
                    if (listAllFps != null)
                    {
                        dicRetV.Add(strResolution, listAllFps);
                    }
                }
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get frame rate.
        /// </summary>
        public virtual Dictionary<string, List<int>> GetFrameRate()
        {
            Dictionary<string, List<int>> dicRetV = new Dictionary<string, List<int>>();

            foreach (GARVIDEX_PROFILE_RESOULTION nResolution in Enum.GetValues(typeof(GARVIDEX_PROFILE_RESOULTION)))
            {
                if (nResolution != GARVIDEX_PROFILE_RESOULTION.PROFILE_RESOLUTION_NOTSET && nResolution != GARVIDEX_PROFILE_RESOULTION.PROFILE_RESOLUTION_UNKNOW)
                {
                    string strResolution = nResolution.GetDescription();
                    int i = strResolution.IndexOf("x");
                    int nWidth = Convert.ToInt32(strResolution.Substring(0, i));
                    int nHeight = Convert.ToInt32(strResolution.Substring(i + 1, strResolution.Length - i - 1));

                    // The array query is tried first; the range query runs only when the array
                    // query returns null.
                    List<int> listAllFps = GetFrameRateByArray((uint)nWidth, (uint)nHeight);
                    if (listAllFps == null)
                    {
                      listAllFps = GetFrameRateByRange((uint)nWidth, (uint)nHeight);
                    }

                    if (listAllFps != null)
                    {
                        dicRetV.Add(strResolution, listAllFps);
                    }
                }
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get frame rate.
        /// </summary>
        public virtual List<int> GetFrameRate(string _strResolution)
        {
            // The caller's string must follow the "WIDTHxHEIGHT" form that the parsing below
            // expects.
            List<int> listRetV = new List<int>();

            string strResolution = _strResolution;
            int i = strResolution.IndexOf("x");
            int nWidth = Convert.ToInt32(strResolution.Substring(0, i));
            int nHeight = Convert.ToInt32(strResolution.Substring(i + 1, strResolution.Length - i - 1));

            listRetV = GetFrameRateByArray((uint)nWidth, (uint)nHeight);
            if (listRetV == null)
            {
                listRetV = GetFrameRateByRange((uint)nWidth, (uint)nHeight);
            }

            // Can return null when both queries fail, unlike the dictionary getters, which just
            // omit such entries.
            return listRetV;
        }

        /// <summary>
        /// Overload with explicit bounds: the device call serves only as a support check, because
        /// its min and max are overwritten just after it succeeds.
        /// </summary>
        private List<int> GetFrameRateByRange(uint nWidth, uint nHeight, REGISTRY.CONSTANCES.FRAME_RATE min, REGISTRY.CONSTANCES.FRAME_RATE max)
        {
            FPS_RANGE objFps = new FPS_RANGE();
            objFps.ulHeight = nHeight;
            objFps.ulWidth = nWidth;
            bool bRet = m_objDevice.GetSupportFrameRate(ref objFps);
            if (bRet)
            {
                objFps.ulMaxFps = (uint)max;
                objFps.ulMinFps = (uint)min;

                List<int> listRetV = new List<int>();
                foreach (REGISTRY.CONSTANCES.FRAME_RATE nFps in Enum.GetValues(typeof(REGISTRY.CONSTANCES.FRAME_RATE)))
                {
                    // Keeps every FRAME_RATE member whose numeric value lies within the bounds, in
                    // enum order; the result is the discrete enum ladder, not every integer in the
                    // range.
                    if ((uint)nFps >= objFps.ulMinFps && (uint)nFps <= objFps.ulMaxFps)
                    {
                        listRetV.Add((int)nFps);
                    }
                }
                return listRetV;

            }
            return null;
        }

        /// <summary>
        /// bDefResolution selects the profile variant of the device query; both variants fill the
        /// same FPS_RANGE structure.
        /// </summary>
        private List<int> GetFrameRateByRange(uint nWidth, uint nHeight, bool bDefResolution = false)
        {
            FPS_RANGE objFps = new FPS_RANGE();
            objFps.ulHeight = nHeight;
            objFps.ulWidth = nWidth;
            bool bRet = false;
            if (!bDefResolution)
            {
                bRet = m_objDevice.GetSupportFrameRate(ref objFps);
            }
            else
            {
                bRet = m_objDevice.GetProfileSupportFrameRate(ref objFps);
            }
            if (bRet)
            {
                // A zero bound is treated as unset and widened to FRAME_RATE_360 for the maximum
                // or FRAME_RATE_15 for the minimum. For example, a reported 0 to 60 becomes
                // FRAME_RATE_15 to 60.
                if (objFps.ulMaxFps == 0)
                    objFps.ulMaxFps = (uint)REGISTRY.CONSTANCES.FRAME_RATE.FRAME_RATE_360;

                if (objFps.ulMinFps == 0)
                    objFps.ulMinFps = (uint)REGISTRY.CONSTANCES.FRAME_RATE.FRAME_RATE_15;


                List<int> listRetV = new List<int>();
                // As in the other overload, only enum members inside the bounds are listed, so a
                // rate missing from FRAME_RATE never appears.
                foreach (REGISTRY.CONSTANCES.FRAME_RATE nFps in Enum.GetValues(typeof(REGISTRY.CONSTANCES.FRAME_RATE)))
                {
                    if ((uint)nFps >= objFps.ulMinFps && (uint)nFps <= objFps.ulMaxFps)
                    {
                        listRetV.Add((int)nFps);
                    }
                }
                return listRetV;

            }
            // Null on failure, so callers can tell a failed query apart from an empty range.
            return null;
        }

        private List<int> GetFrameRateByArray(uint nWidth, uint nHeight, bool bDefResolution = false)
        {
            lock (m_LockGetFps)
            {
                // The device allocates and returns this buffer through the ref argument.
                byte[] pfFps = null;
                bool bRet = false;
                if (!bDefResolution)
                {
                    bRet = m_objDevice.GetSupportFrameRate(nWidth, nHeight, ref pfFps);
                }
                else
                {
                    bRet = m_objDevice.GetProfileSupportFrameRate(nWidth, nHeight, ref pfFps);
                }
                if (bRet && pfFps != null)
                {
                    List<int> listRetV = new List<int>();
                    // The buffer is read as consecutive 4-byte integers in machine byte order, so
                    // its length must be a multiple of 4 or the last BitConverter.ToInt32 call
                    // throws ArgumentException.
                    for (int i = 0; i < pfFps.Length; i = i + 4)
                    {
                        int d = BitConverter.ToInt32(pfFps, i);
                        // Zero or negative entries are dropped, so padding vanishes. For example,
                        // bytes encoding 30, 60 and 0 give [30, 60], in the device's order.
                        if (d > 0)
                            listRetV.Add(d);
                    }
                    return listRetV;
                }
            }
            // Reached only when the query fails or returns no buffer, which tells callers to fall
            // back to the range query.
            return null;
        }

        /// <summary>
        ///  Get h264 profile.
        /// </summary>
        public virtual Dictionary<string, int> GetH264Profile()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            // A fixed set of three profiles that does not depend on the device.
            dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_BASELINE.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_BASELINE);
            dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN);
            dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH);

            return dicRetV;
        }

        /// <summary>
        ///  Get h264 level.
        /// </summary>
        public virtual Dictionary<string, int> GetH264Level()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();

            foreach (GARVIDEX_PROFILE_H264_LEVEL nLevel in Enum.GetValues(typeof(GARVIDEX_PROFILE_H264_LEVEL)))
            {
                // AUTO is left out, so every other level is listed under its description.
                if (nLevel != GARVIDEX_PROFILE_H264_LEVEL.PROFILE_H264_VIDEO_LEVEL_AUTO)
                {
                    dicRetV.Add(nLevel.GetDescription(), (int)nLevel);
                }
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get nvidia quality.
        /// </summary>
        public virtual Dictionary<string, int> GetNvidiaQuality()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();

            var array = Enum.GetValues(typeof(GARVIDEX_PROFILE_NVIDIA_QUALITY));
            // Enum.GetValues returns a new array on each call, so reversing it only changes this
            // list's order, from the highest enum value down.
            Array.Reverse(array);
            foreach (var nQuality in array)
            {
                // The description is used as a WPF resource key; a missing key makes FindResource
                // throw, and a non-string resource becomes a null key that Dictionary.Add rejects.
                string strTitle = Application.Current.FindResource(((GARVIDEX_PROFILE_NVIDIA_QUALITY)nQuality).GetDescription()) as string;
                dicRetV.Add(strTitle, (int)((GARVIDEX_PROFILE_NVIDIA_QUALITY)nQuality));
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get h264 quality.
        /// </summary>
        public virtual Dictionary<string, int> GetH264Quality()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();

            var array = Enum.GetValues(typeof(GARVIDEX_PROFILE_H264_QUALITY));
            Array.Reverse(array);
            foreach (var nQuality in array)
            {
                // Same scheme as GetNvidiaQuality: reversed enum order with localized labels
                // looked up by description.
                string strTitle = Application.Current.FindResource(((GARVIDEX_PROFILE_H264_QUALITY)nQuality).GetDescription()) as string;
                dicRetV.Add(strTitle, (int)((GARVIDEX_PROFILE_H264_QUALITY)nQuality));
            }

            return dicRetV;
        }

        /// <summary>
        ///  Get encode profile.
        /// </summary>
        public virtual Dictionary<string, int> GetEncodeProfile(GARVIDEX_ENCODE_TYPE eEncoderType, GARVIDEX_ENCODE_CODEC_TYPE eCodecType)
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            uint unSupportProfile = 0;
            bool bRet = m_objDevice.GetSupportEncodeProfile(eEncoderType, eCodecType, ref unSupportProfile);
            InfoTracker.CAVerDebug.Log("[Test][GetEncodePrfoile]bRet = {0} Encoder = {1} Codec = {2} unSupportProfile = {3}", bRet, (uint)eEncoderType, (uint)eCodecType, unSupportProfile);
            // When the query fails, the three standard profiles are offered without Main10.
            if (!bRet)
            {
                dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_BASELINE.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_BASELINE);
                dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN);
                dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH);
            }
            else
            {
                // Bits 1, 2, 4 and 8 map to Baseline, Main, High and Main10. For example, a mask
                // of 6 gives Main and High only.
                if (Convert.ToBoolean(unSupportProfile & 1u))
                    dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_BASELINE.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_BASELINE);

                if (Convert.ToBoolean(unSupportProfile & 2u))
                    dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN);

                if (Convert.ToBoolean(unSupportProfile & 4u))
                    dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_HIGH);

                if(Convert.ToBoolean(unSupportProfile & 8u))
                    dicRetV.Add(GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN10.GetDescription(), (int)GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN10);
            }
            return dicRetV;
        }

        /// <summary>
        ///  Get codec.
        /// </summary>
        public virtual Dictionary<string, int> GetCodec(GARVIDEX_ENCODE_TYPE eEncoderType)
        {
            Dictionary<string, int> listRetV = new Dictionary<string, int>();
            uint unSupportCodec = 0;
            bool bRet = m_objDevice.GetSupportEncoderCodec(eEncoderType, ref unSupportCodec);
            if (bRet)
            {
                // Once the query succeeds, H264 is always listed with the literal value 0, and
                // HEVC with 1 only if bit 1 is set; a failed query yields an empty dictionary.
                listRetV.Add(GARVIDEX_ENCODE_CODEC_TYPE.CODEC_H264.GetDescription(), 0);
                if (Convert.ToBoolean(unSupportCodec & 1u))
                    listRetV.Add(GARVIDEX_ENCODE_CODEC_TYPE.CODEC_HEVC.GetDescription(), 1);

                InfoTracker.CAVerDebug.Log("[GetCodec]encoder = {0} unSuportCodec = {1}", Convert.ToInt32(eEncoderType), Convert.ToInt32(unSupportCodec));
            }

            return listRetV;
        }

        /// <summary>
        /// Get stream type
        /// </summary>
        public virtual Dictionary<string, uint> GetStreamCodec(GARVIDEX_ENCODE_TYPE eEncoderType)
        {
            Dictionary<string, uint> listRetV = new Dictionary<string, uint>();

            // Returns the same single H264 entry for any encoder type.
            listRetV.Add(GARVIDEX_ENCODE_CODEC_TYPE.CODEC_H264.GetDescription(), 0);

            return listRetV;
        }

        /// <summary>
        /// Get Pixel format
        /// </summary>
        public virtual Dictionary<string, uint> GetStreamVideoBitDepth(GARVIDEX_ENCODE_TYPE eEncoderType, GARVIDEX_ENCODE_CODEC_TYPE eCodecType)
        {
            Dictionary<string, uint> listRetV = new Dictionary<string, uint>();

            // Only 8-bit is offered, whatever encoder and codec are passed.
            listRetV.Add(GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_8_BIT.GetDescription(), (uint)GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_8_BIT);

            return listRetV;
        }

        /// <summary>
        ///  Get encode max resolution.
        /// </summary>
        public virtual bool GetEncodeMaxResolution(GARVIDEX_ENCODE_TYPE eEncoderType, GARVIDEX_ENCODE_CODEC_TYPE eCodecType, ref int nWidth, ref int nHeight)
        {
            bool bRet = true;
            try
            {
                // Exceptions from the device query are turned into false; nWidth and nHeight then
                // hold whatever the device left in them.
                bRet = m_objDevice.GetSupportMaxEncodeResolution(eEncoderType, eCodecType, ref nWidth, ref nHeight);
            }
            catch (Exception)
            {
                return false;
            }
            return bRet;
        }

        /// <summary>
        ///  Get video bit depth.
        /// </summary>
        public virtual Dictionary<string, int> GetVideoBitDepth(GARVIDEX_ENCODE_TYPE eEncoderType, GARVIDEX_ENCODE_CODEC_TYPE eCodecType)
        {
            Dictionary<string, int> listRetV = new Dictionary<string, int>();
            // 8-bit is listed first and unconditionally, so the result is never empty.
            listRetV.Add(GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_8_BIT.GetDescription(), (int)GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_8_BIT);

            uint unSupportCodec = 0;
            bool bRet = m_objDevice.GetSupportEncodeBitDepth(eEncoderType, eCodecType, ref unSupportCodec);
            if (bRet)
            {
                // Bits 2, 4 and 8 add 10, 12 and 16 bit; bit 1 is not tested. For example, a mask
                // of 6 gives 8, 10 and 12 bit.
                if (Convert.ToBoolean(unSupportCodec & 2u))
                    listRetV.Add(GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_10_BIT.GetDescription(), (int)GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_10_BIT);

                if (Convert.ToBoolean(unSupportCodec & 4u))
                    listRetV.Add(GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_12_BIT.GetDescription(), (int)GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_12_BIT);

                if (Convert.ToBoolean(unSupportCodec & 8u))
                    listRetV.Add(GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_16_BIT.GetDescription(), (int)GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_16_BIT);
            }
            return listRetV;
        }

        /// <summary>
        ///  Get gop list.
        /// </summary>
        public virtual Dictionary<string, int> GetGOP()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();

            // Keys run from "1 seconds" to "5 seconds", and the values are the seconds themselves.
            for (int i = 1; i <= 5; i++)
            {
                string strKey = string.Format("{0} seconds", i.ToString());
                dicRetV.Add(strKey, i);
            }

            return dicRetV;
        }

        public virtual Dictionary<string, int> GetAudioFormat()
        {
            Dictionary<string, int> dicRetV = new Dictionary<string, int>();
            // Labels come from application resources, while the values are fixed: 0 for auto and 1
            // for AAC.
            string strAuto = Application.Current.FindResource("LAB_EDIT_AUDIO_FORMAT_AUTO") as string;
            string strAAC = Application.Current.FindResource("LAB_EDIT_AUDIO_FORMAT_AAC") as string;
            dicRetV.Add(strAuto, 0);
            dicRetV.Add(strAAC, 1);

            return dicRetV;
        }

        public virtual Dictionary<string, uint> GetHwEncode()
        {
            InfoTracker.CAVerDebug.Log("+");
            // The singleton's encoder lock guards the shared cache and mask, so concurrent callers
            // across instances neither duplicate the query nor add entries twice.
            lock (CControllayer.Singleton.oEncoderLock)
            {
                // A non-empty cached dictionary is returned at once, so the device is queried
                // again only while the cache is empty; this early return also skips the exit log
                // line.
                if (CControllayer.Singleton.dicHwEncodeSupport != null)
                {
                    if (CControllayer.Singleton.dicHwEncodeSupport.Count > 0)
                    {
                        return CControllayer.Singleton.dicHwEncodeSupport;
                    }
                }

                bool bRet = false;
                // The device writes the encoder mask straight into the singleton field through
                // ref.
                bRet = m_objDevice.GetSupportHwEncode(ref CControllayer.Singleton.unSupportHwEncode);
                if (bRet)
                {
                    // Each encoder type's enum value is used as its own bit mask; the Add calls
                    // need the singleton dictionary to exist already.
                    if (Convert.ToBoolean(CControllayer.Singleton.unSupportHwEncode & (uint)GARVIDEX_ENCODE_TYPE.HW_ENCODE_NVIDIA))
                        CControllayer.Singleton.dicHwEncodeSupport.Add(GARVIDEX_ENCODE_TYPE.HW_ENCODE_NVIDIA.GetDescription(), (uint)GARVIDEX_ENCODE_TYPE.HW_ENCODE_NVIDIA);

                    if (Convert.ToBoolean(CControllayer.Singleton.unSupportHwEncode & (uint)GARVIDEX_ENCODE_TYPE.HW_ENCODE_AMD))
                        CControllayer.Singleton.dicHwEncodeSupport.Add(GARVIDEX_ENCODE_TYPE.HW_ENCODE_AMD.GetDescription(), (uint)GARVIDEX_ENCODE_TYPE.HW_ENCODE_AMD);

                    if (Convert.ToBoolean(CControllayer.Singleton.unSupportHwEncode & (uint)GARVIDEX_ENCODE_TYPE.HW_ENCODE_QSV))
                        CControllayer.Singleton.dicHwEncodeSupport.Add(GARVIDEX_ENCODE_TYPE.HW_ENCODE_QSV.GetDescription(), (uint)GARVIDEX_ENCODE_TYPE.HW_ENCODE_QSV);

                    CControllayer.Singleton.bAlreadyGetHW = true;
                }
                else
                {
                    // On failure the mask is cleared and the dictionary stays empty, so the next
                    // call queries the device again.
                    CControllayer.Singleton.unSupportHwEncode = 0;
                }
            }
            InfoTracker.CAVerDebug.Log("-");

            // The returned dictionary is the shared singleton instance, so any change a caller
            // makes is seen by every user of it.
            return CControllayer.Singleton.dicHwEncodeSupport;
        }

        #endregion Public Virtual Method
    }
}
