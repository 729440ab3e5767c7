/*
 * Builds the parameter objects for recording, timeshift, live-edit and preview from a user profile
 * and drives the device's state machine with them. It also forwards window, video-rect and
 * graph-event calls to the source and sink controls. StartRecordMode and StartPreviewMode stop the
 * graph-check timers and store the incoming request in m_objProfile. They then fill a state
 * parameter through SetRecordParam, SetTimeShiftParam or SetPreviewParam and call ChangeState,
 * recreating the timers only after the change succeeds. Most failed state changes post a
 * GRAPH_INFO event through CGraphEventManager, keyed by DisplayName. The control methods return
 * false when the control object they need is null, and the base versions of several virtual
 * members simply return false.
 */
using InfoTracker;
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using Controllayer.StateParam;
using Controllayer.REGISTRY;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.REGISTRY.CONSTANCES;
using Controllayer.GraphManagerParam;
using Controllayer.CapDevice.State;

using System.Windows;

using GraphManagerLib;
using Controllayer.CapDevice;
using Controllayer.ComInterop;

namespace Controllayer.CapDevice
{
    internal abstract partial class CCapDevice
    {
        #region Record
        /// <summary>
        /// Switches the device into plain recording or timeshift recording, depending on
        /// bIsTimeShiftMode, and returns true only when ChangeState succeeds. The preview check
        /// timer is disposed before the switch and recreated only after it, so on any false return
        /// the timer stays off.
        /// </summary>
        public bool StartRecordMode(RECORD_PARAM objRecordParam)
        {
            bool bRes = false;

            // Disposing the timer here means TimerCallback_Check_Preview is not scheduled again
            // while the state is being changed.
            if (m_timerCheckGraph != null)
            {
                m_timerCheckGraph.Dispose();
                m_timerCheckGraph = null;
            }

            // The request becomes the current profile before any check runs, so it stays stored
            // even when the call later fails.
            m_objProfile = objRecordParam;
            CREG_USER_PROFILE objProfile = objRecordParam.objUserProfile;
            bool bIsTimeShiftMode = objRecordParam.bIsTimeShiftMode;

            // For avoid hw encoder error ,force change the main10 profile to main .
            if (objProfile.eH264Profile == GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN10)
            {
                objProfile.eH264Profile = GARVIDEX_PROFILE_H264_PROFILE.PROFILE_H264_PROFILE_MAIN;
            }

            // Timeshift recording only needs output file names and the MP3 flag. No encoder
            // settings are built on this path, unlike the SetRecordParam path below.
            if (bIsTimeShiftMode)
            {
                CTIMESHIFT_STATE_PARAM objReplayParam = new CTIMESHIFT_STATE_PARAM();
                // Each name is strPath, a backslash, strFileName and the REC_TYPE description as
                // extension. For example, path C:\Rec and name clip give C:\Rec\clip followed by
                // the H264 description. A format other than H264 or TS sets no file names.
                switch (objProfile.eFormat)
                {
                    case GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_H264:
                        objReplayParam.bIsMP4 = true;
                        objReplayParam.objMP4TimeShiftParam.bstrFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + REC_TYPE.REC_H264.GetDescription();
                        objReplayParam.objRecordMP3Param.strFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + REC_TYPE.REC_MP3.GetDescription();
                        break;

                    case GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_TS:
                        objReplayParam.bIsMP4 = false;
                        objReplayParam.strFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + REC_TYPE.REC_TS.GetDescription();
                        objReplayParam.objRecordMP3Param.strFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + REC_TYPE.REC_MP3.GetDescription();
                        break;
                }
                objReplayParam.bIsRecordMP3 = objRecordParam.bIsRecordMP3;

                // A failure here returns without posting a GRAPH_INFO event, unlike the
                // plain-record failure below.
                bRes = ChangeState(DeviceState.TIMESHIFT_RECORD_STATE, objReplayParam, true);
                if (!bRes)
                {
                    CAVerDebug.Log("+:[ChangeState:TIMESHIFT_RECORD_STATE] return {0}", bRes);
                    return false;
                }
            }
            else
            {
                CRECORD_STATE_PARAM objStateParam = null;
                // SetRecordParam fills the encoder and file settings; if it fails, ChangeState is
                // never reached and the device state is left as it was.
                bRes = SetRecordParam(objRecordParam, out objStateParam);
                if (!bRes)
                {
                    CAVerDebug.Log("[StartRecordMode] Set record parameter failed.");
                    return false;
                }

                bRes = ChangeState(DeviceState.RECORD_STATE, objStateParam, true);
                if (!bRes)
                {
                    CAVerDebug.Log("+:[ChangeState:RECORD_STATE] return {0}", bRes);
                    {// Fire Event.
                        // Event code 1 is posted as a one-entry dictionary mapping DisplayName to
                        // the code, so the event names the device that failed.
                        uint unEventCode = 1;

                        Dictionary<string, uint> dictObjProfile = new Dictionary<string, uint>();
                        dictObjProfile.Add(DisplayName, unEventCode);

                        CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, dictObjProfile);
                    }

                    return false;
                }
            }

            // The timer fires once immediately (due time 0) and then every 1000 ms, with
            // m_autoEvent as its state object.
            if (m_timerCheckGraph == null)
            {
                m_timerCheckGraph = new Timer(TimerCallback_Check_Preview, m_autoEvent, 0, 1000);
            }

            // The pause flag is cleared only on the success path; every early return leaves it
            // unchanged.
            m_bIsPauseCheckGraph = false;
            return bRes;
        }

        /// <summary>
        /// Get profile parameter and set it into record state parameter. 
        /// </summary>
        public virtual bool SetRecordParam(RECORD_PARAM objRecordParam, out CRECORD_STATE_PARAM objRecParam)
        {
            // Returns false when the resolution is blank or a bitrate or sample-rate query fails,
            // leaving objRecParam partly filled. Any format other than H264 or TS still returns
            // true, with only the shared fields set.
            bool bRes = false;

            CREG_USER_PROFILE objProfile = objRecordParam.objUserProfile;
            bool bIsDesktopAudio = objRecordParam.bDesktopAudio;
            
            objRecParam = new CRECORD_STATE_PARAM();

            GARVIDEX_PROFILE_RECORD_FORMAT fmt = objProfile.eFormat;
            // The resolution must have the form WIDTHxHEIGHT. A null or whitespace-only value is
            // rejected here, before the parsing below.
            if (string.IsNullOrWhiteSpace(objProfile.strResolution))
            {
                CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                return false;
            }

            // Convert.ToInt32 turns each bool into 1 or 0 for the integer flag fields of the
            // record parameter.
            objRecParam.objRecParam.bForceHdr = Convert.ToInt32(objRecordParam.bIsHdrOn);
            string strSrcResolution = objProfile.strResolution;


            objRecParam.objRecParam.bNeedAudioResampler = Convert.ToInt32(objRecordParam.bNeedAudioResampler);

            // Parsing example: "1920x1080" gives nFound 4, width Substring(0,4) = 1920 and height
            // Substring(5, 9-4-1) = 1080. A string without "x" gives nFound -1, and Substring then
            // throws ArgumentOutOfRangeException. Non-numeric parts make Convert.ToUInt32 throw
            // FormatException.
            int nFound = strSrcResolution.IndexOf("x");
            uint unWidth = Convert.ToUInt32(strSrcResolution.Substring(0, nFound));
            uint unHeight = Convert.ToUInt32(strSrcResolution.Substring(nFound + 1, strSrcResolution.Length - nFound - 1));

            
            switch (fmt)
            {
                case GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_H264:
                    // style is 1 in the H264 branch and 2 in the TS branch, and each branch fills
                    // its matching h264 or ts sub-structure.
                    objRecParam.objRecParam.style = 1;
                    objRecParam.objRecParam.bstrFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + REC_TYPE.REC_H264.GetDescription();
                    objRecParam.objRecordMP3Param.strFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + REC_TYPE.REC_MP3.GetDescription();
                    
                    VIDEO_BR_RANGE sizeBrRang = new VIDEO_BR_RANGE();
                    // Only the minimum of the reported range is used: a profile bitrate of 2000
                    // with a minimum of 4000 becomes 4000, while a value above the maximum passes
                    // through unchanged.
                    bRes = GetSupportVideoBitRate(ref sizeBrRang);
                    if (!bRes)
                    {
                        CAVerDebug.Log("GetSupportVideoBitRate is fail.");
                        return false;
                    }
                    int nVideoBitrate = objProfile.nVideoBitrate;
                    if (objProfile.nVideoBitrate < sizeBrRang.lMinBitRate)
                    {
                        nVideoBitrate = sizeBrRang.lMinBitRate;
                    }
                    objRecParam.objRecParam.h264.nVideo_RcAverageBitrate = (uint)nVideoBitrate;
                    objRecParam.objRecParam.h264.nAudio_Channel = (uint)objProfile.nAudioChannel;
                    objRecParam.objRecParam.h264.nAudio_EncodeValue = (uint)objProfile.nAudioBitrate;

                    // The MP3 side recording mirrors the channel count and audio bitrate of the
                    // main encode.
                    objRecParam.objRecordMP3Param.unAuidoChannel = (uint)objProfile.nAudioChannel;
                    objRecParam.objRecordMP3Param.unAudioBitRate = (uint)objProfile.nAudioBitrate;

                    objRecParam.objRecParam.h264.nVideo_Width = unWidth;
                    objRecParam.objRecParam.h264.nVideo_Height = unHeight;
                    // GOP length in frames is the profile GOP value times FPS, e.g. 2 x 30 = 60.
                    // When the product is 0, for example when GOP or FPS is unset, 30 is used
                    // instead.
                    objRecParam.objRecParam.h264.nVideo_GopLength = (uint)(objProfile.nVideoGOP * objProfile.nFPS);
                    if (objRecParam.objRecParam.h264.nVideo_GopLength <= 0)
                    {
                        objRecParam.objRecParam.h264.nVideo_GopLength = 30;
                    }
                    // The profile enums and codec type are cast straight to their integer values
                    // for the encoder structure.
                    objRecParam.objRecParam.h264.nVideo_Profile = (uint)objProfile.eH264Profile;
                    objRecParam.objRecParam.h264.nVideo_Level = (uint)objProfile.eH264Level;
                    objRecParam.objRecParam.h264.nQualityLevel = (uint)objProfile.eH264Quality;
                    objRecParam.objRecParam.h264.nPresetConfig = (uint)objProfile.eNvidiaQuality;
                    objRecParam.objRecParam.h264.nCodec = (uint)objProfile.nCodecType;

                    objRecParam.objRecParam.h264.nVideo_BitDepth = (uint)objProfile.nBitDepth;

                    UInt32 unSrcAudioSplFreq = 0;
                    UInt32 unTrgAudioSplFreq = 0;
                    UInt32 unRsmpAudioSplFreq = 0;
                    bool bIsAudioInputOn = false;
                    // Of the three rates GetAudioSampleRate returns, only the source rate is
                    // written to the encoder, and a failed query aborts the whole setup.
                    if (!GetAudioSampleRate(ref unSrcAudioSplFreq, ref unTrgAudioSplFreq, ref unRsmpAudioSplFreq, ref bIsAudioInputOn))
                    {
                        CAVerDebug.Log("GetAudioSampleRate is Fail.");
                        return false;
                    }
                    objRecParam.objRecParam.h264.nAudio_SamplingFrequency = (uint)unSrcAudioSplFreq;
                    break;

                case GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_TS:
                    // The TS branch fills the same bitrate, audio, size, GOP, profile and level
                    // fields in the ts sub-structure. It sets no quality, preset, codec, bit depth
                    // or sampling frequency, and a failed bitrate query returns false without
                    // logging.
                    objRecParam.objRecParam.style = 2;
                    objRecParam.objRecParam.bstrFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + REC_TYPE.REC_TS.GetDescription();
                    objRecParam.objRecordMP3Param.strFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + REC_TYPE.REC_MP3.GetDescription();
                    VIDEO_BR_RANGE sizTs = new VIDEO_BR_RANGE();
                    bRes = GetSupportVideoBitRate(ref sizTs);
                    if (!bRes)
                    {
                        return false;
                    }
                    int nBitrate = objProfile.nVideoBitrate;
                    if (objProfile.nVideoBitrate < sizTs.lMinBitRate)
                    {
                        nBitrate = sizTs.lMinBitRate;
                    }
                    objRecParam.objRecParam.ts.nVideo_RcAverageBitrate = (uint)nBitrate;

                    objRecParam.objRecParam.ts.nAudio_Channel = (uint)objProfile.nAudioChannel;
                    objRecParam.objRecParam.ts.nAudio_EncodeValue = (uint)objProfile.nAudioBitrate;

                    objRecParam.objRecordMP3Param.unAudioBitRate = (uint)objProfile.nAudioBitrate;
                    objRecParam.objRecordMP3Param.unAuidoChannel = (uint)objProfile.nAudioChannel;

                    objRecParam.objRecParam.ts.nVideo_Width = unWidth;
                    objRecParam.objRecParam.ts.nVideo_Height = unHeight;
                    objRecParam.objRecParam.ts.nVideo_GopLength = (uint)(objProfile.nVideoGOP * objProfile.nFPS);
                    if (objRecParam.objRecParam.ts.nVideo_GopLength <= 0)
                    {
                        objRecParam.objRecParam.ts.nVideo_GopLength = 30;
                    }
                    objRecParam.objRecParam.ts.nVideo_Profile = (uint)objProfile.eH264Profile;
                    objRecParam.objRecParam.ts.nVideo_Level = (uint)objProfile.eH264Level;
                    break;
                // AVI and unknown formats fill no format-specific fields and no file name, yet
                // execution continues and the method returns true.
                case GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_AVI:
                    break;
                default:
                    break;
            }

            // Frame rate and microphone name are set for every format, after the switch.
            objRecParam.objRecParam.lFrameRate = objProfile.nFPS;
            objRecParam.objRecParam.bstrAudioDevice = objRecordParam.strMicName;

            objRecParam.bIsRecordMP3 = objRecordParam.bIsRecordMP3;
            // When the MP3 side file is recorded, the microphone name set just above is cleared
            // from the main record parameter.
            if (objRecParam.bIsRecordMP3)
            {
                objRecParam.objRecParam.bstrAudioDevice = null;
            }

            // Desktop audio is requested by putting the DESKTOP_AUDIO constant into the sound card
            // field rather than a device name.
            if (bIsDesktopAudio)
            {
                objRecParam.objRecParam.bstrSoundCard = ControllayerConstance.DESKTOP_AUDIO;
            }

            // An empty capture input leaves bstrInputAudioDevice at its default instead of
            // overwriting it.
            if (!string.IsNullOrEmpty(objProfile.strAudioCapInput))
            {
                objRecParam.objRecParam.bstrInputAudioDevice = objProfile.strAudioCapInput;
            }

            objRecParam.objRecParam.dwHwEncoderType = (uint)objProfile.eEncoder;

            objRecParam.objRecParam.bIsOptimalProfile = Convert.ToInt32(objProfile.bOptimalProfile);
            return true;
        }
        #endregion

        #region Preview
        /// <summary>
        /// Starts preview, stream preview, timeshift or live-edit mode. The graph is torn down to
        /// BLANK_STATE when the request differs from the last one, then the request is stored,
        /// state parameters are built and the state changes. A failed change returns the device to
        /// blank and posts GRAPH_INFO, and the check timers are recreated only on success.
        /// </summary>
        public bool StartPreviewMode(PREVIEW_PARAM objPreviewParam)
        {
            bool bRes = false;
            CAVerDebug.Log("[BU113][StartPreviewMode] dev = {0} +", DisplayName);
            //Add for new hotplug, when user plug and unplug a same device, if the device is still in preview, then do avoid rebuild graph.
            if (m_PreviewParam!=null && objPreviewParam.strDisplayName.Contains(ControllayerConstance.VIDEO_FILE_SPLIT) 
                && objPreviewParam.strDisplayName.Equals(m_PreviewParam.strDisplayName) 
                && m_objState.State == DeviceState.PREVIEW_STATE)
            {
                // Hot-plug shortcut: a display name containing VIDEO_FILE_SPLIT that equals the
                // stored one while in PREVIEW_STATE returns true. It leaves the graph, the timers
                // and the stored parameters untouched.
                return true;
            }


            // A teardown happens when any profile or parameter is null, or when bForceRebuild is
            // set. It also happens when the resolution differs ignoring case ("1920x1080" equals
            // "1920X1080"), the FPS differs or the HDR flag changes. While m_PreviewParam is null
            // this path is always taken.
            if (m_PreviewParam==null || objPreviewParam==null || objPreviewParam.objUserProfile==null ||  m_PreviewParam.objUserProfile==null ||
                !objPreviewParam.objUserProfile.strResolution.Equals(m_PreviewParam.objUserProfile.strResolution, StringComparison.InvariantCultureIgnoreCase) || 
                (objPreviewParam.objUserProfile.nFPS != m_PreviewParam.objUserProfile.nFPS) ||
                (objPreviewParam.bIsHdrPreview != m_PreviewParam.bIsHdrPreview) ||
                (objPreviewParam.bForceRebuild))
            {
                CAVerDebug.Log("+ ChangeState DeviceState.BLANK_STATE");
                CAVerDebug.Log("[BU113][StartPreviewMode] changestate blank");
                bRes = ChangeState(DeviceState.BLANK_STATE, null, true);
                if (!bRes)
                {
                    return false;
                }
                CAVerDebug.Log("- ChangeState DeviceState.BLANK_STATE");
            }

            // This runs whenever the device is blank, including right after the teardown above, so
            // ChangeState(BLANK_STATE) can be issued twice in one call.
            if (m_objState!=null && m_objState.State==DeviceState.BLANK_STATE)
            {
                CAVerDebug.Log("+ ChangeState DeviceState.BLANK_STATE");
                CAVerDebug.Log("[BU113][StartPreviewMode] changestate blank 2");
                bRes = ChangeState(DeviceState.BLANK_STATE, null,true);
                if (!bRes)
                {
                    return false;
                }
                CAVerDebug.Log("- ChangeState DeviceState.BLANK_STATE");
            }
            
            // Both check timers are disposed before the new graph is built; on a failed start they
            // stay off.
            if (m_timerCheckGraph != null)
            {
                m_timerCheckGraph.Dispose();
                m_timerCheckGraph = null;
            }

            if (m_timerCheckSbeGraph != null)
            {
                m_timerCheckSbeGraph.Dispose();
                m_timerCheckSbeGraph = null;
            }

            // The request is stored before the mode checks below, so even a failed start leaves it
            // in m_PreviewParam for the next rebuild comparison.
            m_objProfile = objPreviewParam;
            m_PreviewParam = objPreviewParam;

            bool bIsTimeShiftMode = objPreviewParam.bIsTimeShiftMode;
            bool bIsLiveEditMode = objPreviewParam.bIsLiveEditMode;
            bool bIsStreamPreview = objPreviewParam.bIsStreamPreviewMode;

            if (bIsTimeShiftMode)
            {
                // Timeshift and live edit cannot be combined; this returns false after the graph
                // may already have been reset to blank and the timers stopped.
                if (bIsLiveEditMode)
                {
                    CAVerDebug.Log("[JordanXXX] bIsTimeShiftMode is {0} and bIsLiveEditMode is {1},State Error !!!", bIsTimeShiftMode.ToString(), bIsLiveEditMode.ToString());
                    return false;
                }
            }
            
            CREG_USER_PROFILE objProfile = objPreviewParam.objUserProfile;

            // Timeshift and live edit share CTIMESHIFT_STATE_PARAM. Both it and a preview
            // parameter are built before any state change, so a parameter failure returns without
            // changing state.
            if (bIsTimeShiftMode || bIsLiveEditMode)
            {
                CTIMESHIFT_STATE_PARAM objTimeShiftParam = null;
                bRes = SetTimeShiftParam(objPreviewParam, out objTimeShiftParam);
                if (!bRes)
                {
                    CAVerDebug.Log("[JordanXXX] [StartPreviewMode] Set preview parameter failed.");
                    return false;
                }

                CPREVIEW_STATE_PARAM objPrevParam = null;
                bRes = SetPreviewParam(objPreviewParam, out objPrevParam);
                if (!bRes)
                {
                    CAVerDebug.Log("[StartPreviewMode] Set preview parameter failed.");
                    return false;
                }

                // From blank, the device first enters PREVIEW_STATE and only then TIMESHIFT_STATE
                // or LIVE_EDITING_STATE. The result of this preview change is not used; only the
                // next change sets bRes.
                if (m_objState.State == DeviceState.BLANK_STATE)
                {
                    ChangeState(DeviceState.PREVIEW_STATE, objPrevParam, true);
                }

                if (bIsTimeShiftMode)
                {
                    bRes = ChangeState(DeviceState.TIMESHIFT_STATE, objTimeShiftParam, true);
                }
                else
                {
                    bRes = ChangeState(DeviceState.LIVE_EDITING_STATE, objTimeShiftParam, true);
                }

                if (!bRes)
                {
                    // Event code 128 is posted when the state reports PrcsNotFind, otherwise 1.
                    // The device is first returned to BLANK_STATE, and the method returns false
                    // whatever that teardown returns.
                    uint unEventCode = 0;
                    if ((m_objState != null) && m_objState.PrcsNotFind)
                    {
                        unEventCode = 128;
                    }
                    else
                    {
                        unEventCode = 1;
                    }

                    bRes = ChangeState(DeviceState.BLANK_STATE, null,true);
                    CAVerDebug.Log("[JordanXXX] ChangeState to BLANK_STATE is Fail.");

                    Dictionary<string, uint> dictObjProfile = new Dictionary<string, uint>();
                    dictObjProfile.Add(DisplayName, unEventCode);

                    CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, dictObjProfile);

                    return false;
                }
            }
            else
            {
                    // Plain and stream preview need only the preview parameter.
                    CAVerDebug.Log("[JordanXXX] + SetPreviewParam");
                    CPREVIEW_STATE_PARAM objPrevParam = null;
                    bRes = SetPreviewParam(objPreviewParam, out objPrevParam);
                    CAVerDebug.Log("[JordanXXX] - SetPreviewParam");

                    if (!bRes)
                    {
                        CAVerDebug.Log("[JordanXXX] [StartPreviewMode] Set preview parameter failed.");
                        return false;
                    }

                CAVerDebug.Log("[JordanXXX] + ChangeState2 DeviceState.PREVIEW_STATE");
                // bIsStreamPreviewMode picks STREAM_PREVIEW_STATE over PREVIEW_STATE, using the
                // same parameter object.
                if (bIsStreamPreview)
                {
                    bRes = ChangeState(DeviceState.STREAM_PREVIEW_STATE, objPrevParam, true);
                }
                else
                {
                    CAVerDebug.Log("[BU113][StartPreviewMode] changestate PREVIEW_STATE");
                    bRes = ChangeState(DeviceState.PREVIEW_STATE, objPrevParam, true);
                }
                CAVerDebug.Log("[JordanXXX] - ChangeState2 DeviceState.PREVIEW_STATE");
                if (!bRes)
                {
                    CAVerDebug.Log("[BU113][StartPreviewMode] changestate fail");
                    // Same failure handling as the timeshift branch: code 128 for PrcsNotFind,
                    // otherwise 1, then a teardown to blank and a GRAPH_INFO event keyed by
                    // DisplayName.
                    uint unEventCode = 0;
                    if ((m_objState != null) && m_objState.PrcsNotFind)
                    {
                        unEventCode = 128;
                    }
                    else
                    {
                        unEventCode = 1;
                    }

                    bRes = ChangeState(DeviceState.BLANK_STATE, null,true);
                    CAVerDebug.Log("[JordanXXX] ChangeState to BLANK_STATE is Fail.");

                    Dictionary<string, uint> dictObjProfile = new Dictionary<string, uint>();
                    dictObjProfile.Add(DisplayName, unEventCode);

                    CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, dictObjProfile);

                    return false;
                }
            }

            CAVerDebug.Log("[JordanXXX] Start Timer");
            if (m_timerCheckGraph == null)
            {

                // The graph check fires at once and then every 1000 ms, as in StartRecordMode.
                m_timerCheckGraph = new Timer(TimerCallback_Check_Preview, m_autoEvent, 0, 1000);
            }

            m_bIsPauseCheckGraph = false;
 
            // && binds tighter than ||, so this reads (timer null && timeshift) || live edit.
            // Because the SBE timer was disposed above, a 500 ms SBE graph check is created
            // whenever timeshift or live edit is active.
            if (m_timerCheckSbeGraph == null && bIsTimeShiftMode != false || bIsLiveEditMode)
            {
                m_timerCheckSbeGraph = new Timer(TimerCallback_Check_SbeGraph, m_autoEvent, 0, 500);
            }

            CAVerDebug.Log("[JordanXXX] -");
            return bRes;
        }


        /// <summary>
        /// Get profile parameter and set it into timeshift state parameter. 
        /// </summary>
        /// <param name="objTimeShiftParam">timeshift parameter.</param>
        /// <returns></returns>
        public virtual bool SetTimeShiftParam(PREVIEW_PARAM objPreviewParam, out CTIMESHIFT_STATE_PARAM objTimeShiftParam)
        {
            // Fills the timeshift/live-edit parameter: clamped video bitrate, audio, GOP, profile
            // and level, MP3 side settings, resolution, segment sizing, container, paths and audio
            // sources. Returns false when the bitrate query fails or the resolution is blank,
            // leaving objTimeShiftParam partly filled.
            CREG_USER_PROFILE objProfile = objPreviewParam.objUserProfile;
            bool bRes = false;
            objTimeShiftParam = new CTIMESHIFT_STATE_PARAM();

            // timeshift.
            // set video.
            VIDEO_BR_RANGE sizSrcBrRang = new VIDEO_BR_RANGE();
            sizSrcBrRang.lMaxBitRate = 0;
            sizSrcBrRang.lMinBitRate = 0;
            bRes = GetSupportVideoBitRate(ref sizSrcBrRang);
            if (!bRes)
            {
                CAVerDebug.Log("[TimeShiftMode]GetSupportVideoBitRate is Fail.");
                return false;
            }

            uint unVideoBitrate = 0;
            // Only the lower limit applies: a profile bitrate of 1500 with a minimum of 2500
            // becomes 2500, and anything at or above the minimum is used as is.
            if (objProfile.nVideoBitrate < sizSrcBrRang.lMinBitRate)
            {
                unVideoBitrate = (uint)sizSrcBrRang.lMinBitRate;
            }
            else
            {
                unVideoBitrate = (uint)objProfile.nVideoBitrate;
            }
            
            objTimeShiftParam.objTimeShiftParam.nVideo_RcAverageBitrate = unVideoBitrate;

            // set audio.
            objTimeShiftParam.objTimeShiftParam.nAudio_EncodeValue = (uint)objProfile.nAudioBitrate;
            objTimeShiftParam.objTimeShiftParam.nAudio_Channel = (uint)objProfile.nAudioChannel;

            objTimeShiftParam.objTimeShiftParam.bNeedAudioResampler = Convert.ToInt32(objPreviewParam.bNeedAudioResampler);
            // Same GOP rule as recording: profile GOP value times FPS in frames, or 30 when the
            // product is 0.
            objTimeShiftParam.objTimeShiftParam.ulGopLength = (uint)(objProfile.nVideoGOP * objProfile.nFPS);
            if (objTimeShiftParam.objTimeShiftParam.ulGopLength <= 0)
            {
                objTimeShiftParam.objTimeShiftParam.ulGopLength = 30;
            }
            objTimeShiftParam.objTimeShiftParam.ulProfile = (uint)objProfile.eH264Profile;
            objTimeShiftParam.objTimeShiftParam.ulLevel = (uint)objProfile.eH264Level;

            // set mp3.
            objTimeShiftParam.objRecordMP3Param.unAudioBitRate = (uint)objProfile.nAudioBitrate;
            objTimeShiftParam.objRecordMP3Param.unAuidoChannel = (uint)objProfile.nAudioChannel;
            // The resolution check comes after the bitrate, audio and MP3 fields are filled. It
            // uses the same WIDTHxHEIGHT parsing as SetRecordParam, with the same exceptions for a
            // missing "x" or non-numeric parts.
            if (string.IsNullOrWhiteSpace(objProfile.strResolution))
            {
                CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                return false;
            }
            string strSrcResolution = objProfile.strResolution;

            int nFound = strSrcResolution.IndexOf("x");
            uint unWidth = Convert.ToUInt32(strSrcResolution.Substring(0, nFound));
            uint unHeight = Convert.ToUInt32(strSrcResolution.Substring(nFound + 1, strSrcResolution.Length - nFound - 1));
            
            objTimeShiftParam.objTimeShiftParam.nVideo_Height = unHeight;
            objTimeShiftParam.objTimeShiftParam.nVideo_Width = unWidth;
            objTimeShiftParam.objTimeShiftParam.lFrameRate = objProfile.nFPS;

            // New feature for fix limit size.
            if (objPreviewParam.unBufferTime == 0)
            {
                // A buffer time of 0 uses file duration 60 with uint.MaxValue as the file count,
                // so the number of files is not limited in practice.
                objTimeShiftParam.objTimeShiftParam.dwFileDuration = 60;
                objTimeShiftParam.objTimeShiftParam.dwFileCount = uint.MaxValue;

            }
            else  
            {
                // Otherwise files of duration 10 are used. unBufferTime 300 gives 30 files,
                // integer division makes 305 also give 30, and any value below 10 gives 0.
                objTimeShiftParam.objTimeShiftParam.dwFileDuration = 10;
                objTimeShiftParam.objTimeShiftParam.dwFileCount = objPreviewParam.unBufferTime/objTimeShiftParam.objTimeShiftParam.dwFileDuration;

            }

            switch (objProfile.eFormat)
            {
                case GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_H264:
                    // For H264 the MP4 path is used. Its SBE input takes the profile video bitrate
                    // directly, not the clamped value set above.
                    objTimeShiftParam.bIsMP4 = true;
                    SBE_MP4REC_PARAM objSBEInput = new SBE_MP4REC_PARAM();
                    objSBEInput.mp4Info.dwAudioBitRate = ((uint)objProfile.nAudioBitrate);
                    objSBEInput.mp4Info.dwVideoBitRate = ((uint)objProfile.nVideoBitrate);                    
                    objTimeShiftParam.objMP4TimeShiftParam = objSBEInput;

                    break;
                case GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_TS:
                    // TS only clears bIsMP4; any other format leaves bIsMP4 at its default.
                    objTimeShiftParam.bIsMP4 = false;
                    break;
            }

            objTimeShiftParam.strFilePath = objPreviewParam.strPath;
            objTimeShiftParam.strFileName = objPreviewParam.strFileName;

            // Create temp Folder
            string strTmpFolderPath = String.Format("{0}\\Tmp", objPreviewParam.strPath);
            // The backing folder is strPath plus \Tmp, created hidden when missing; an existing
            // folder keeps its attributes. Directory.CreateDirectory throws on an invalid or
            // inaccessible path, and the exception leaves this method.
            if (!Directory.Exists(strTmpFolderPath))
            {
                DirectoryInfo dirObj = Directory.CreateDirectory(strTmpFolderPath);
                dirObj.Attributes = FileAttributes.Hidden|FileAttributes.Directory;
            }
            objTimeShiftParam.objTimeShiftParam.bstrBackingFolder = strTmpFolderPath;
            objTimeShiftParam.bIsRecordMP3 = objPreviewParam.bIsRecordMP3;
            // The main window handle, microphone name and desktop-audio flag are copied into the
            // state parameter; the flag becomes 1 or 0.
            objTimeShiftParam.pMainWnd = objPreviewParam.pAPMainWindow;
            objTimeShiftParam.objTimeShiftParam.bstrAudioDevice = objPreviewParam.strMicName;
            objTimeShiftParam.objTimeShiftParam.bIsDesktopAudio = Convert.ToInt32(objPreviewParam.bDesktopAudio);

            objTimeShiftParam.objTimeShiftParam.dwHwEncoderType = (uint)objProfile.eEncoder;

            objTimeShiftParam.objTimeShiftParam.bIsOptimalProfile = Convert.ToInt32(objProfile.bOptimalProfile);
            return true;
        }


        /// <summary>
        /// Copies preview settings into a new CPREVIEW_STATE_PARAM and always returns true.
        /// objUserProfile must be non-null, because its capture input is read.
        /// </summary>
        public virtual bool SetPreviewParam(PREVIEW_PARAM objPreviewParam, out CPREVIEW_STATE_PARAM objPrevewStateParam)
        {
            objPrevewStateParam = new CPREVIEW_STATE_PARAM();
            objPrevewStateParam.objPrevParam.bstrFilePath = objPreviewParam.strPath;

            if (!string.IsNullOrEmpty(objPreviewParam.objUserProfile.strAudioCapInput))
            {
                objPrevewStateParam.objPrevParam.bstrInputAudioDevice = objPreviewParam.objUserProfile.strAudioCapInput;
            }

            // for pro mode
            objPrevewStateParam.nMultiStreamEncoderCount = objPreviewParam.nStreamProfileCount;

            // The speed-test flag is stored as 1 or 0.
            objPrevewStateParam.objPrevParam.bSpeedTestMode = Convert.ToInt32(objPreviewParam.bIsSpeedTest);

            // for update sample rate
            objPrevewStateParam.objPrevParam.SourcePrevParam.lAudioSampleRate = objPreviewParam.nAudioSampleRate;

            // Set evr parameter 
            objPrevewStateParam.objEvrParam = objPreviewParam.objEvrParam;
            // The HDR preview flag is stored as 1 or 0. StartPreviewMode compares the same
            // bIsHdrPreview value to decide whether the graph must be rebuilt.
            objPrevewStateParam.objPrevParam.bEnableHdrPreview = Convert.ToInt32(objPreviewParam.bIsHdrPreview);
            return true;
        }
        #endregion

        /// <summary>
        /// Sends a REC_PARAM with only bstrFileName set and every other field at its default; the
        /// result is whatever ChangeRecordingParam returns.
        /// </summary>
        public bool ChangeRecordPath(string strPath)
        {
            bool bRes = false;

            REC_PARAM recParam = new REC_PARAM();
            recParam.bstrFileName = strPath;

            bRes = ChangeRecordingParam(recParam);
            return bRes;
        }

        #region Control
        /// <summary>
        /// Base ChangeRecordingParam()
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public virtual bool ChangeRecordingParam(REC_PARAM param)
        {
            // Without a sink control there is nothing to forward to, so false is returned.
            if (m_objSinkCtrl == null)
            { return false; }

            return m_objSinkCtrl.ChangeRecordingParam(param);
        }

        /// <summary>
        /// Base SetVideoRect()
        /// </summary>
        /// <param name="rc"></param>
        /// <returns></returns>
        public virtual bool SetVideoRect(AV_RECT rc)
        {
            bool bRes = false;
            // With no source control the rect is not applied and false is returned; a failed call
            // is logged.
            if (m_objSrcCtrl != null)
            {
                bRes = m_objSrcCtrl.SetVideoRect(rc);
                if (!bRes)
                {
                    CAVerDebug.Log("SetVideoRect is Fail.");
                }
            }

            return bRes;
        }

        /// <summary>
        /// Base SetSnapParentWindow()
        /// </summary>
        /// <param name="pWindowHwnd"></param>
        /// <param name="bVisible"></param>
        /// <param name="rc"></param>
        /// <returns></returns>
        public virtual bool SetSnapParentWindow(IntPtr pWindowHwnd, bool bVisible, AV_RECT rc)
        {
            bool bRes = false;
            if (m_objSrcCtrl != null)
            {
                // A zero handle skips the parent call and leaves bRes false, so the failure is
                // logged, yet the snap rect is still applied. The returned value reflects only
                // SetSnapVideoRect.
                if (pWindowHwnd != IntPtr.Zero)
                {
                    bRes = m_objSrcCtrl.SetSnapParentWindow(pWindowHwnd.ToInt32(), bVisible);
                }
                if (!bRes)
                {
                    CAVerDebug.Log("SetSnapParentWindow is Fail.");
                }

                bRes = m_objSrcCtrl.SetSnapVideoRect(rc);
                if (!bRes)
                {
                    CAVerDebug.Log("SetSnapVideoRect is Fail.");
                }
            }

            return bRes;
        }

        public virtual bool CancelCompleteMP4RecordEventHandle()
        {
            bool bRes = false;
            if (m_objSrcCtrl != null)
            {
                // CancelCompleteEventHandle is called with true here and with false in the display
                // variant below.
                bRes = m_objSrcCtrl.CancelCompleteEventHandle(true);
            }
            return bRes;
        }

        public virtual bool CancelCompleteDisplayEventHandle()
        {
            bool bRes = false;
            if (m_objSrcCtrl != null)
            {
                bRes = m_objSrcCtrl.CancelCompleteEventHandle(false);
            }
            return bRes;
        }

        public virtual bool CloseSbeMp4RecordGraph()
        {
            bool bRes = false;
            if (m_objSrcCtrl != null)
            {
                // Calls CloseSbeMp4RecordGraph with argument 0 on the source control, and returns
                // false when there is none.
                bRes = m_objSrcCtrl.CloseSbeMp4RecordGraph(0);
            }
            return bRes;
        }

        /// <summary>
        /// Fills the three ref values from the source control's GetGraphEvent, passing bIsMP4
        /// (default true) first. Without a source control the refs keep their incoming values and
        /// false is returned.
        /// </summary>
        public virtual bool GetNotifyEvent(ref int nEvent, ref int nwParam, ref int nlParam, bool bIsMP4 = true)
        {
            bool bRes = false;
            if (m_objSrcCtrl != null)
            {
                bRes = m_objSrcCtrl.GetGraphEvent(bIsMP4, ref nEvent, ref nwParam, ref nlParam);
            }
            return bRes;
        }

        /// <summary>
        /// Base SetParentWindow()
        /// </summary>
        /// <param name="pWindowHwnd"></param>
        /// <param name="rc"></param>
        /// <returns></returns>
        public virtual bool SetParentWindow(IntPtr pWindowHwnd, AV_RECT rc)
        {
            bool bRes = false;
            if (m_objSrcCtrl != null)
            {
                if (pWindowHwnd != IntPtr.Zero)
                {
                    bRes = m_objSrcCtrl.SetParentWindow(pWindowHwnd.ToInt32());
                    
                    // The handle is recorded in a timeshift or live-edit state's EVRWindowHandle
                    // even if SetParentWindow failed; other states keep no copy.
                    if (m_objState is CDStateTimeshift)
                    {
                        CDStateTimeshift timeshiftState = m_objState as CDStateTimeshift;
                        if (timeshiftState != null)
                            timeshiftState.EVRWindowHandle = pWindowHwnd;
                    }
                    else if (m_objState is CDStateLiveEditing)
                    {
                        CDStateLiveEditing liveedtingState = m_objState as CDStateLiveEditing;
                        if (liveedtingState != null)
                            liveedtingState.EVRWindowHandle = pWindowHwnd;
                    }

                    if (!bRes)
                    {
                        CAVerDebug.Log("SetParentWindow is Fail.");
                    }
                }

                // The video rect is applied whatever the parent-window outcome, and its result is
                // the one the method returns.
                bRes = m_objSrcCtrl.SetVideoRect(rc);
                if (!bRes)
                {
                    CAVerDebug.Log("SetVideoRect is Fail.");
                }
            }

            return bRes;
        }

        /// <summary>
        /// Base SetVideoCallback()
        /// </summary>
        /// <param name="bEnable"></param>
        /// <returns></returns>
        public virtual bool SetVideoCallback(bool bEnable)
        {
            // The base version does nothing and reports failure; being virtual, it can be
            // overridden by a subclass.
            return false;
        }

        /// <summary>
        /// Base SetAudioCallback()
        /// </summary>
        /// <param name="bEnable"></param>
        /// <returns></returns>
        public virtual bool SetAudioCallback(bool bEnable)
        {
            // Like SetVideoCallback, the base audio-callback switch only returns false.
            return false;
        }

        /// <summary>
        /// Base GetMergeAudioInfo()
        /// </summary>
        /// <param name="objAudioData"></param>
        /// <returns></returns>
        public virtual bool GetMergeAudioInfo(ref AV_AUDIO_DATA objAudioData)
        {
            // The base version leaves objAudioData untouched and returns false.
            return false;
        }

        /// <summary>
        /// Base SetAudioMixerBalance()
        /// </summary>
        /// <param name="unVol"></param>
        /// <returns></returns>
        public virtual bool SetAudioMixerBalance(uint unVol)
        {
            // The base mixer balance, external source and balance getter below all return false
            // without touching their arguments.
            return false;
        }

        /// <summary>
        /// Base SetAudioMixerExternalSource()
        /// </summary>
        /// <param name="unSource"></param>
        /// <returns></returns>
        public virtual bool SetAudioMixerExternalSource(AVER_AUDIOMIX_EXTERNAL_SOURCE unSource)
        {
            return false;
        }

        /// <summary>
        /// Base GetAudioMixerBalance()
        /// </summary>
        /// <param name="unVol"></param>
        /// <returns></returns>
        public virtual bool GetAudioMixerBalance(ref uint unVol)
        {
            return false;
        }

        #endregion
    }
}
