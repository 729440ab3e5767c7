/*
 * Connects a capture device to two graph controllers inherited from CCapDevice: a sink
 * (m_objSinkCtrl) and a source (m_objSrcCtrl). Preview and record settings come from the user
 * profile, and its "WxH" resolution text is split into width and height. Window, video-rect, mute
 * and snapshot requests are routed by DeviceState. Preview, record and stream states use the sink.
 * Time-shift and live-editing states choose between sink and source by m_bIsLive, which
 * SwitchParentWindow keeps in step. Most mixing, marquee, priority and renderer calls go straight
 * to the sink and return false when it is null.
 */
using System;
using System.Collections.Generic;

using GraphManagerLib;
using Controllayer.StateParam;
using Controllayer.GraphManagerParam;
using Controllayer.REGISTRY.STRUCTURE;

using InfoTracker;

using System.Windows.Controls;
using System.Windows;

namespace Controllayer.CapDevice
{
    /// <summary>
    /// Declares one field of its own; the window handles, graph controllers, m_bIsLive and
    /// DeviceState it reads all come from the base class.
    /// </summary>
    class CCapPIPDevice : CCapDevice
    {
        /// <summary>
        /// Holds the last flag given to SetWaveEffectMute; it is written before the state check, so
        /// it changes even when the state matches no case or the graph call fails.
        /// </summary>
        private bool m_bAudioMute;

        // []--------------------------------------------------Constructors
        public CCapPIPDevice(AVER_DEVICE_INFO info)
        {
            // The "+" and "-" log lines mark entry and exit, a pattern most methods below repeat,
            // often with the return value.
            CAVerDebug.Log("+");

            m_objDeviceInfo = info;

            CAVerDebug.Log("-");
        }

        // []--------------------------------------------------Overrides
        public override string ClassName()
        {
            return "CCapPIPDevice";
        }

        /// <summary>
        /// Lets the base class fill the preview state first. It then overwrites the source size,
        /// frame rate, encoder count, speed-test flag and HDR flag from the profile and the
        /// caller's parameters. Returns false if the base call fails or the profile has no
        /// resolution text.
        /// </summary>
        public override bool SetPreviewParam(PREVIEW_PARAM objPreviewParam, out CPREVIEW_STATE_PARAM objPrevewStateParam)
        {
            // The out parameter is assigned by this call, so both early false returns below still
            // hand the caller the base-filled state object.
            bool bResult = base.SetPreviewParam(objPreviewParam, out objPrevewStateParam);
            if (!bResult)
            {
                CAVerDebug.Log("Set preview parameter failed.");
                return false;
            }



            CREG_USER_PROFILE objCurProfile = objPreviewParam.objUserProfile;

            REGISTRY.CONSTANCES.GARVIDEX_PROFILE_RECORD_FORMAT curPrFormat = objCurProfile.eFormat;

            // A null, empty or whitespace-only resolution stops setup here and returns false;
            // without this check the IndexOf call below would throw on null.
            if (String.IsNullOrWhiteSpace(objCurProfile.strResolution))
            {
                CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                return false;
            }

            string strResolution = objCurProfile.strResolution;
            // The resolution must be width, lowercase x, height. For "1920x1080" IndexOf gives 4,
            // the text before it, "1920", becomes the width, and the 9 - 4 - 1 = 4 characters
            // after it, "1080", become the height. Text with no x gives -1 and makes Substring
            // throw, and non-numeric or negative parts make Convert.ToUInt32 throw; neither
            // exception is caught in this method.
            int nIndex = strResolution.IndexOf("x");

            uint dwConnect_width = Convert.ToUInt32(strResolution.Substring(0, nIndex));
            uint dwConnect_height = Convert.ToUInt32(strResolution.Substring(nIndex + 1, strResolution.Length - nIndex - 1));

            // The parsed unsigned sizes are cast back to int for the preview structure, while the
            // profile's int frame rate goes the other way into the unsigned PIP frame-rate field.
            objPrevewStateParam.objPrevParam.SourcePrevParam.lWidth = (int)dwConnect_width;
            objPrevewStateParam.objPrevParam.SourcePrevParam.lHeight = (int)dwConnect_height;
            objPrevewStateParam.objPrevParam.SourcePrevParam.dwPipFrameRate = (uint)objCurProfile.nFPS;

            // The caller's stream-profile count is copied as the number of multi-stream encoders.
            objPrevewStateParam.nMultiStreamEncoderCount = objPreviewParam.nStreamProfileCount;

            // The native structures take flags as ints, so Convert.ToInt32 maps true to 1 and
            // false to 0.
            objPrevewStateParam.objPrevParam.bSpeedTestMode = Convert.ToInt32(objPreviewParam.bIsSpeedTest);

            // HDR preview is always written as 0 here, replacing whatever the base call set.
            objPrevewStateParam.objPrevParam.bEnableHdrPreview = Convert.ToInt32(false);
            return true;

        }

        /// <summary>
        /// Builds a new record state from the profile without calling the base class. It sets the
        /// output file paths, encoder, audio and video settings, and audio device choices. Returns
        /// false only when the resolution text is blank; malformed resolution text throws from the
        /// parsing below.
        /// </summary>
        public override bool SetRecordParam(RECORD_PARAM objRecordParam, out CRECORD_STATE_PARAM objRecordStateParam)
        {
            CREG_USER_PROFILE objCurProfile = objRecordParam.objUserProfile;
            bool bDesktopAudio = objRecordParam.bDesktopAudio;

            // Created before any check so the out parameter is assigned on every path, including
            // the early false return.
            objRecordStateParam = new CRECORD_STATE_PARAM();

            REGISTRY.CONSTANCES.GARVIDEX_PROFILE_RECORD_FORMAT curPrFormat = objCurProfile.eFormat;

            // Same blank-resolution guard and width/height split as SetPreviewParam; here the
            // parsed values go to the encoder frame size.
            if (String.IsNullOrWhiteSpace(objCurProfile.strResolution))
            {
                CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                return false;
            }

            string strResolution = objCurProfile.strResolution;
            int nIndex = strResolution.IndexOf("x");

            uint dwConnect_width = Convert.ToUInt32(strResolution.Substring(0, nIndex));
            uint dwConnect_height = Convert.ToUInt32(strResolution.Substring(nIndex + 1, strResolution.Length - nIndex - 1));


            // The resampler flag is passed on as 1 or 0.
            objRecordStateParam.objRecParam.bNeedAudioResampler = Convert.ToInt32(objRecordParam.bNeedAudioResampler);

            objRecordStateParam.objRecParam.style = (uint)REC_STYLE.REC_STYLE_PMT;
            // The path is the folder, a backslash, the base name, then the text GetDescription
            // returns for REC_H264. The MP3 path below uses the same folder and base name with the
            // REC_MP3 description, so both outputs share one stem.
            objRecordStateParam.objRecParam.bstrFileName = objRecordParam.strPath + @"\" +
                                                           objRecordParam.strFileName + GraphManagerParam.REC_TYPE.REC_H264.GetDescription();

            objRecordStateParam.objRecordMP3Param.strFileName = objRecordParam.strPath + @"\" +
                                                                objRecordParam.strFileName + GraphManagerParam.REC_TYPE.REC_MP3.GetDescription();
            // The profile's audio bitrate and channel count feed both the MP3 settings here and
            // the H.264 audio settings below.
            objRecordStateParam.objRecordMP3Param.unAudioBitRate = (uint)objCurProfile.nAudioBitrate;
            objRecordStateParam.objRecordMP3Param.unAuidoChannel = (uint)objCurProfile.nAudioChannel;

            objRecordStateParam.objRecParam.h264.nVideo_RcAverageBitrate = (uint)objCurProfile.nVideoBitrate;
            objRecordStateParam.objRecParam.h264.nAudio_EncodeValue = (uint)objCurProfile.nAudioBitrate;
            objRecordStateParam.objRecParam.h264.nAudio_Channel = (uint)objCurProfile.nAudioChannel;
            objRecordStateParam.objRecParam.h264.nVideo_Width = dwConnect_width;
            objRecordStateParam.objRecParam.h264.nVideo_Height = dwConnect_height;
            // GOP length in frames is the profile GOP times the frame rate, e.g. 2 × 30 = 60. The
            // field is unsigned, so the check below only catches exactly 0, for example when
            // either factor is 0, and then 30 is used.
            objRecordStateParam.objRecParam.h264.nVideo_GopLength = (uint)(objCurProfile.nVideoGOP * objCurProfile.nFPS);
            if (objRecordStateParam.objRecParam.h264.nVideo_GopLength <= 0)
                objRecordStateParam.objRecParam.h264.nVideo_GopLength = 30;
            // Profile, level, quality and preset enums are passed as their raw numeric values.
            objRecordStateParam.objRecParam.h264.nVideo_Profile = (uint)objCurProfile.eH264Profile;
            objRecordStateParam.objRecParam.h264.nVideo_Level = (uint)objCurProfile.eH264Level;
            objRecordStateParam.objRecParam.h264.nQualityLevel = (uint)objCurProfile.eH264Quality;
            objRecordStateParam.objRecParam.h264.nPresetConfig = (uint)objCurProfile.eNvidiaQuality;
            objRecordStateParam.objRecParam.h264.nAudio_SamplingFrequency = 8;
            objRecordStateParam.objRecParam.h264.nVideo_TargetFrameRate = (uint)objCurProfile.nFPS;
            // The frame rate is written twice: as the encoder's target frame rate and as the
            // record-level lFrameRate.
            objRecordStateParam.objRecParam.lFrameRate = objCurProfile.nFPS;
            objRecordStateParam.objRecParam.bstrAudioDevice = objRecordParam.strMicName;
            objRecordStateParam.bIsRecordMP3 = objRecordParam.bIsRecordMP3;
            // When MP3 recording is requested, the microphone name assigned just above is cleared,
            // so the H.264 record parameters carry a null audio device.
            if (objRecordStateParam.bIsRecordMP3)
            {
                objRecordStateParam.objRecParam.bstrAudioDevice = null;
            }

            // Desktop audio only sets bstrSoundCard to the DESKTOP_AUDIO constant; otherwise the
            // field keeps whatever the new CRECORD_STATE_PARAM started with.
            if (bDesktopAudio)
            {
                objRecordStateParam.objRecParam.bstrSoundCard = ControllayerConstance.DESKTOP_AUDIO;
            }


            // Encoder type, codec and bit depth are copied from the profile as raw numbers.
            objRecordStateParam.objRecParam.dwHwEncoderType = (uint)objCurProfile.eEncoder;
            objRecordStateParam.objRecParam.h264.nCodec = (uint)objCurProfile.nCodecType;

            objRecordStateParam.objRecParam.h264.nVideo_BitDepth = (uint)objCurProfile.nBitDepth;

            // HDR recording follows the caller's bIsHdrOn flag, written as 1 or 0.
            objRecordStateParam.objRecParam.bForceHdr = Convert.ToInt32(objRecordParam.bIsHdrOn);
            return true;
        }

        // CCapPIPDevice override, update relative UI display
        protected override void SendInfoUpdateUI(string strFilePath, CREG_USER_PROFILE objRegProFile)
        {
            // Builds a bit mask of status flags and classifies free space from it. It then drives
            // the device LED from the combined result, and last posts the mask under this device's
            // DisplayName as a GRAPH_INFO event. The LED step has its own try/catch, so the event
            // is posted even when that step throws.
            uint unInfo = 0;  // This variable is for binary operation, each bit represent a specific external message.

            bool bInetdownStatus = IsNetWorkUp();  // NetDown

            // The NET_DOWN bit is added only when IsNetWorkUp returns false.
            if (!bInetdownStatus)
            {
                unInfo |= (uint)AV_ERROR_CODE.AV_INFO_NET_DOWN;
            }

            // RealTimeFPS
            RefreshRealTimeFPS();

            // HDCP + FileExist and set message
            int StorageSpace = 0;
            // CheckPath ORs its own bits into the mask and writes a free-space figure through the
            // ref argument. The figure starts at 0, so if CheckPath leaves it unchanged it is
            // treated as no space.
            unInfo |= CheckPath(strFilePath, objRegProFile, ref StorageSpace);

            FreeSpaceStte eFreeSpaceState = FreeSpaceStte.NULL_STATE;
            // Free space is classified as follows: exactly 0 means no space, 1 to 900 means
            // running out, and anything above 900 or below 0 counts as enough. For example, 500
            // gives IS_RUNNING_OUT_STATE, 901 gives ENOUGH_SPACE_STATE, and -1 also gives
            // ENOUGH_SPACE_STATE.
            if (StorageSpace <= 900
                && StorageSpace >= 0)
            {
                if (StorageSpace == 0)
                {
                    eFreeSpaceState = FreeSpaceStte.NO_SPACE_STATE;
                }
                else
                {
                    eFreeSpaceState = FreeSpaceStte.IS_RUNNING_OUT_STATE;
                }
            }
            else
            {
                eFreeSpaceState = FreeSpaceStte.ENOUGH_SPACE_STATE;
            }

            AVLED_STATUS eLEDStatus;

            try
            {
                // CheckLEDStatus reduces the mask, the current device state and the free-space
                // class to one LED status.
                eLEDStatus = CheckLEDStatus(unInfo, m_objState.State, eFreeSpaceState);

                // No-space and no-network statuses, record and stream failures, and no-signal each
                // pass their own pair of flags to SetDeviceLEDStatus. AP_READY instead lets the
                // LED follow the device state. HDCP, no-driver, no-memory-card, live-editing
                // failure and any other status leave the LED unchanged.
                switch (eLEDStatus)
                {
                    case AVLED_STATUS.AVLED_WARNING_NO_SPACE:
                    case AVLED_STATUS.AVLED_ERROR_NO_SPACE:
                    case AVLED_STATUS.AVLED_ERROR_NO_NETWORK:
                        SetDeviceLEDStatus(eLEDStatus, false, true);
                        break;
                    case AVLED_STATUS.AVLED_ERROR_FAILED_RECORD:
                    case AVLED_STATUS.AVLED_ERROR_FAILED_STREAM:
                        SetDeviceLEDStatus(eLEDStatus, false, false);
                        break;
                    case AVLED_STATUS.AVLED_ERROR_NO_SIGNAL:
                        SetDeviceLEDStatus(eLEDStatus, true, false);
                        break;
                    case AVLED_STATUS.AVLED_STATUS_AP_READY:
                        SetDeviceLEDStatusByDeviceState(m_objState.State, true, true, true);
                        break;
                    case AVLED_STATUS.AVLED_ERROR_HDCP:
                        break;
                    case AVLED_STATUS.AVLED_ERROR_NO_DRIVER:
                        break;
                    case AVLED_STATUS.AVLED_ERROR_NO_MEMCARD:
                        break;
                    case AVLED_STATUS.AVLED_ERROR_FAILED_LIVE_EDITING:
                        break;
                    default:
                        break;
                }
            }
            catch(Exception ex)
            {
                // Any exception from the LED step is logged and swallowed so the info event below
                // is still posted.
                CAVerDebug.Log("Exception = {0}", ex);
            }
            

            // The payload maps this device's DisplayName to its mask, so a listener can tell which
            // device the bits belong to.
            Dictionary<string, uint> dictInfoGraphEvent = new Dictionary<string, uint>() { { DisplayName, unInfo } };
            CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, dictInfoGraphEvent);
        }

        /// <summary>
        /// Moves video output between the sink and source graphs and keeps m_bIsLive in step: a
        /// sink switch sets it true and a source switch sets it false. A switch to the side already
        /// in use is skipped and reported as true unless bReset forces it. UNCHANGE in either
        /// live-editing state reapplies the current side by recursing with bReset true. In other
        /// states it falls back to the state-routed SetParentWindow.
        /// </summary>
        public override bool SwitchParentWindow(IntPtr pWindowHwnd, AV_RECT rc, EVR_SWITCH_MODE eMode = EVR_SWITCH_MODE.UNCHANGE, bool bReset = false)
        {
            CAVerDebug.Log("+ pWindowHwnd={0}, eMode={1}", pWindowHwnd, eMode);
            bool bResult = false;

            switch (eMode)
            {
                case EVR_SWITCH_MODE.UNCHANGE:
                    // Only LIVE_EDITING_STATE and LIVE_EDITING_LIVE_STATE take the recursive path;
                    // the public SetParentWindow would return false for LIVE_EDITING_LIVE_STATE.
                    if (DeviceState == DeviceState.LIVE_EDITING_STATE || DeviceState == DeviceState.LIVE_EDITING_LIVE_STATE)
                    {
                        CAVerDebug.Log("[TestWindow] mode = {0} m_bIsLive = {1}", eMode, m_bIsLive);
                        if (m_bIsLive)
                        {
                            SwitchParentWindow(pWindowHwnd, rc, EVR_SWITCH_MODE.SWITCH_TO_SINK, true);
                        }
                        else
                        {
                            SwitchParentWindow(pWindowHwnd, rc, EVR_SWITCH_MODE.SWITCH_TO_SOURCE, true);
                        }
                    }
                    else
                    {
                        /*
                         * change UI persent condition while do screen changed, not graph status.
                         * Graph status should be with PREVIEW_STATE, RECORD_STATE, STREAM_STATE or 
                         * STREAM_PREVIEW_STATE.
                         */
                        bResult = SetParentWindow(pWindowHwnd, rc);
                    }
                    break;
                case EVR_SWITCH_MODE.SWITCH_TO_SINK:
                    if (!m_bIsLive || bReset)
                    {
                        CAVerDebug.Log("[TestWindow] SwitchParentWindow SINK pWindowHwnd = {0}", pWindowHwnd);
                        bResult = SetParentWindow(pWindowHwnd, rc, GRAPH_CTRL_TYPE.SINK);
                        // m_bIsLive becomes true whatever SetParentWindow returned, so a later
                        // SWITCH_TO_SINK without bReset returns true without trying again.
                        m_bIsLive = true;
                    }
                    else
                    {
                        bResult = true;
                    }
                    break;
                case EVR_SWITCH_MODE.SWITCH_TO_SOURCE:
                    if (m_bIsLive || bReset)
                    {
                        CAVerDebug.Log("[TestWindow] SwitchParentWindow SOURCE pWindowHwnd = {0}", pWindowHwnd);
                        bResult = SetParentWindow(pWindowHwnd, rc, GRAPH_CTRL_TYPE.SOURCE);
                        // As on the sink side, m_bIsLive is cleared even if the source call
                        // failed.
                        m_bIsLive = false;
                    }
                    else
                    {
                        bResult = true;
                    }
                    break;
                default:
                    break;
            }
            return bResult;
        }

        /// <summary>
        /// Chooses the graph for the current state. Preview, record and stream states always use
        /// the sink. Time-shift, time-shift record, live editing and live-editing export use the
        /// sink when m_bIsLive is set, and the source otherwise. Any other state, including
        /// LIVE_EDITING_LIVE_STATE, returns false without storing the handle. SetWaveEffectMute,
        /// GetAudioIsMute and CaptureImagePath use the same routing.
        /// </summary>
        public override bool SetParentWindow(IntPtr pWindowHwnd, AV_RECT rc)
        {
            switch (DeviceState)
            {
                case DeviceState.PREVIEW_STATE:
                case DeviceState.RECORD_STATE:
                case DeviceState.STREAM_STATE:
                case DeviceState.STREAM_PREVIEW_STATE:
                    return SetParentWindow(pWindowHwnd, rc, GRAPH_CTRL_TYPE.SINK);
                case DeviceState.TIMESHIFT_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    if (m_bIsLive)
                    {
                        return SetParentWindow(pWindowHwnd, rc, GRAPH_CTRL_TYPE.SINK);
                    }
                    else
                    {
                        return SetParentWindow(pWindowHwnd, rc, GRAPH_CTRL_TYPE.SOURCE);
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Stores the handle for the chosen graph before trying it, so m_pEVRWndhandle or
        /// m_pSrcWndHandle is updated even when the controller is null or refuses. The sink only
        /// gets its parent window. The source also gets the rectangle, and SetVideoRect's result
        /// becomes the return value. An unknown graph type returns false.
        /// </summary>
        private bool SetParentWindow(IntPtr pWindowHwnd, AV_RECT rc, GRAPH_CTRL_TYPE eGraphCtrl)
        {

            CAVerDebug.Log("+ pWindowHwnd={0}, eGraphCtrl={1}", pWindowHwnd, eGraphCtrl);
            bool bResult = false;
            switch (eGraphCtrl)
            {
                case GRAPH_CTRL_TYPE.SINK:
                    m_pEVRWndhandle = pWindowHwnd;
                    // The explicit (int) conversion of an IntPtr throws OverflowException for a
                    // 64-bit handle value outside the int range; the same holds on the source
                    // path.
                    if (m_objSinkCtrl == null ||
                        m_objSinkCtrl.SetParentWindow((int)pWindowHwnd) == false)
                    {
                        bResult = false;
                        CAVerDebug.Log("SetParentWindow is Fail.");
                    }
                    else
                    {
                        bResult = true;
                    }
                    break;
                case GRAPH_CTRL_TYPE.SOURCE:
                    m_pSrcWndHandle = pWindowHwnd;
                    if (m_objSrcCtrl == null ||
                        m_objSrcCtrl.SetParentWindow((int)pWindowHwnd) == false)
                    {
                        bResult = false;
                        CAVerDebug.Log("SetParentWindow is Fail.");
                    }
                    else
                    {
                        bResult = true;
                        // This overwrites the true just set, so a failing SetVideoRect makes the
                        // whole call false and triggers the log below.
                        bResult = m_objSrcCtrl.SetVideoRect(rc);
                        CAVerDebug.Log("CaseyLog Source w:{0}, h.{1}", rc.lright - rc.lleft, rc.lbottom - rc.ltop);
                    }
                    if (bResult == false)
                    {
                        CAVerDebug.Log("SetVideoRect is Fail.");
                    }
                    break;
                default:
                    break;
            }
            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }


        /// <summary>
        /// Resizes video on the sink in preview, record and stream states, and on the source in
        /// time-shift and live-editing states. Unlike SetParentWindow it ignores m_bIsLive, so in
        /// those states the source is resized even when output is live. A null controller or any
        /// other state returns false.
        /// </summary>
        public override bool SetVideoRect(AV_RECT rc)
        {
            bool bResult = false;
            switch (DeviceState)
            {
                case DeviceState.PREVIEW_STATE:
                case DeviceState.RECORD_STATE:
                case DeviceState.STREAM_STATE:
                case DeviceState.STREAM_PREVIEW_STATE:
                    if (m_objSinkCtrl != null)
                    {
                        bResult = m_objSinkCtrl.SetVideoRect(rc);
                        if (bResult == false)
                        {
                            CAVerDebug.Log("SetVideoRect is Fail.");

                        }
                    }
                    break;
                case DeviceState.TIMESHIFT_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    if (m_objSrcCtrl != null)
                    {
                        bResult = m_objSrcCtrl.SetVideoRect(rc);
                        if (bResult == false)
                        {
                            CAVerDebug.Log("SetVideoRect is Fail.");

                        }
                    }
                    break;
                default:
                    break;
            }
            return bResult;
        }


        /// <summary>
        /// Always stores the handle as the sink window handle first, even in states that then use
        /// the source. For the chosen graph it registers the window with SetNotifyWnd using the
        /// fixed value 1554. Only if that succeeds does it make the window the parent; either
        /// failure returns false. Uses the same state split as SetVideoRect, with no m_bIsLive
        /// check.
        /// </summary>
        public override bool SetWindowHandle(IntPtr pWndHandle)
        {
            bool bResult = false;
            m_pEVRWndhandle = pWndHandle;
            switch (DeviceState)
            {
                case DeviceState.PREVIEW_STATE:
                case DeviceState.RECORD_STATE:
                case DeviceState.STREAM_STATE:
                case DeviceState.STREAM_PREVIEW_STATE:
                    if (m_objSinkCtrl != null)
                    {
                        // ToInt32 throws OverflowException when a 64-bit handle value does not fit
                        // in an int.
                        int pHwnd = pWndHandle.ToInt32();
                        bResult = m_objSinkCtrl.SetNotifyWnd(pHwnd, 1554);
                        if (bResult)
                        {
                            bResult = m_objSinkCtrl.SetParentWindow(pHwnd);
                        }
                        if (bResult == false)
                        {
                            CAVerDebug.Log("SetWindowHandle is Fail.");

                        }
                    }
                    break;
                case DeviceState.TIMESHIFT_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    if (m_objSrcCtrl != null)
                    {
                        int pHwnd = pWndHandle.ToInt32();
                        bResult = m_objSrcCtrl.SetNotifyWnd(pHwnd, 1554);
                        if (bResult)
                        {
                            bResult = m_objSrcCtrl.SetParentWindow(pHwnd);
                        }
                        if (bResult == false)
                        {
                            CAVerDebug.Log("SetWindowHandle is Fail.");

                        }
                    }
                    break;
                default:
                    break;
            }
            return bResult;
        }

        /// <summary>
        /// Stores the requested flag, then routes it like SetParentWindow: sink for preview, record
        /// and stream states; sink or source by m_bIsLive in time-shift and live-editing states;
        /// false in any other state.
        /// </summary>
        public override bool SetWaveEffectMute(bool bEnable)
        {
            m_bAudioMute = bEnable;
            switch (DeviceState)
            {
                case DeviceState.PREVIEW_STATE:
                case DeviceState.RECORD_STATE:
                case DeviceState.STREAM_STATE:
                case DeviceState.STREAM_PREVIEW_STATE:
                    return SetWaveEffectMute(bEnable, GRAPH_CTRL_TYPE.SINK);
                case DeviceState.TIMESHIFT_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    if (m_bIsLive)
                    {
                        return SetWaveEffectMute(bEnable, GRAPH_CTRL_TYPE.SINK);
                    }
                    else
                    {
                        return SetWaveEffectMute(bEnable, GRAPH_CTRL_TYPE.SOURCE);
                    }
                default:
                    return false;

            }
        }

        /// <summary>
        /// Reads the mute state from the same graph that SetWaveEffectMute would write to, using
        /// identical routing, so a set followed by a get in one state hits one controller.
        /// </summary>
        public override bool GetAudioIsMute(ref bool bIsMute)
        {
            switch (DeviceState)
            {
                case DeviceState.PREVIEW_STATE:
                case DeviceState.RECORD_STATE:
                case DeviceState.STREAM_STATE:
                case DeviceState.STREAM_PREVIEW_STATE:
                    return GetAudioIsMute(ref bIsMute, GRAPH_CTRL_TYPE.SINK);
                case DeviceState.TIMESHIFT_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    if (m_bIsLive)
                    {
                        return GetAudioIsMute(ref bIsMute, GRAPH_CTRL_TYPE.SINK);
                    }
                    else
                    {
                        return GetAudioIsMute(ref bIsMute, GRAPH_CTRL_TYPE.SOURCE);
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// The sink has its own mute call. The source takes mute through a generic parameter block
        /// sent under SOURCE_PARAM_ID_AUDIO_MUTE, with bMute as 1 or 0. A null controller or
        /// unknown graph type leaves the result false.
        /// </summary>
        private bool SetWaveEffectMute(bool bEnable, GRAPH_CTRL_TYPE eGraphCtrl)
        {
            CAVerDebug.Log("+ bEnable={0}, eGraphCtrl={1}", bEnable, eGraphCtrl);
            bool bResult = false;
            AVSourceManagerParam objSourceParam;
            switch (eGraphCtrl)
            {
                case GRAPH_CTRL_TYPE.SINK:
                    if (m_objSinkCtrl != null)
                    {
                        bResult = m_objSinkCtrl.SetWaveMute(bEnable);
                    }
                    break;
                case GRAPH_CTRL_TYPE.SOURCE:
                    if (m_objSrcCtrl != null)
                    {
                        objSourceParam = new AVSourceManagerParam();
                        objSourceParam.bMute = Convert.ToInt32(bEnable);
                        bResult = m_objSrcCtrl.SetSourceManagerParam((uint)SOURCE_PARAM_ID.SOURCE_PARAM_ID_AUDIO_MUTE, objSourceParam);
                    }
                    break;
            }
            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }

        /// <summary>
        /// Mirrors the setter. The sink answers directly, while the source fills a parameter block
        /// read under the same ID. bMute is turned back into a bool only when that read succeeds,
        /// so on failure bIsMute keeps the caller's value.
        /// </summary>
        private bool GetAudioIsMute(ref bool bIsMute, GRAPH_CTRL_TYPE eGraphCtrl)
        {
            CAVerDebug.Log("+ bIsMute={0}, eGraphCtrl={1}", bIsMute, eGraphCtrl);
            bool bResult = false;
            AVSourceManagerParam objSourceParam;
            switch (eGraphCtrl)
            {
                case GRAPH_CTRL_TYPE.SINK:
                    if (m_objSinkCtrl != null)
                    {
                        bResult = m_objSinkCtrl.GetWaveMute(ref bIsMute);
                    }
                    break;
                case GRAPH_CTRL_TYPE.SOURCE:
                    if (m_objSrcCtrl != null)
                    {
                        objSourceParam = new AVSourceManagerParam();
                        bResult = m_objSrcCtrl.GetSourceManagerParam((uint)SOURCE_PARAM_ID.SOURCE_PARAM_ID_AUDIO_MUTE, ref objSourceParam);
                        if (bResult)
                        {
                            bIsMute = Convert.ToBoolean(objSourceParam.bMute);
                        }
                    }
                    break;
            }
            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }


        /// <summary>
        /// Saves a snapshot to strPath from the graph chosen by the same state and m_bIsLive
        /// routing as SetParentWindow; other states return false.
        /// </summary>
        public override bool CaptureImagePath(string strPath)
        {
            switch (DeviceState)
            {
                case DeviceState.PREVIEW_STATE:
                case DeviceState.RECORD_STATE:
                case DeviceState.STREAM_STATE:
                case DeviceState.STREAM_PREVIEW_STATE:
                    return CaptureImagePath(strPath, GRAPH_CTRL_TYPE.SINK);
                case DeviceState.TIMESHIFT_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    if (m_bIsLive)
                    {
                        return CaptureImagePath(strPath, GRAPH_CTRL_TYPE.SINK);
                    }
                    else
                    {
                        return CaptureImagePath(strPath, GRAPH_CTRL_TYPE.SOURCE);
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Passes the path to the chosen controller; returns false when that controller is null.
        /// </summary>
        private bool CaptureImagePath(string strPath, GRAPH_CTRL_TYPE eGraphCtrl)
        {
            CAVerDebug.Log("+ strPath={0}, eGraphCtrl={1}", strPath, eGraphCtrl);
            bool bResult = false;
            switch (eGraphCtrl)
            {
                case GRAPH_CTRL_TYPE.SINK:
                    if (m_objSinkCtrl != null)
                    {
                        bResult = m_objSinkCtrl.CaptureImage(strPath);
                    }
                    break;
                case GRAPH_CTRL_TYPE.SOURCE:
                    if (m_objSrcCtrl != null)
                    {
                        bResult = m_objSrcCtrl.CaptureImage(strPath);
                    }
                    break;
            }
            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }

        



        /// <summary>
        /// Returns the sink's capture buffer size only in time-shift and live-editing states. It
        /// returns 0 in every other state or when the sink is null. The source controller is never
        /// asked here.
        /// </summary>
        public uint GetCapImageBufferSize()
        {
            switch (DeviceState)
            {
                case DeviceState.TIMESHIFT_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    return (m_objSinkCtrl != null) ? (uint)(m_objSinkCtrl.GetCapImageBufferSize()) : 0;
            }
            return 0;
        }

        /// <summary>
        /// A transparency of exactly 1 turns chroma keying off; any other value turns it on, so 0
        /// and 50 both give bEnable true. Smoothing range and spill default to 20 and 10. Returns
        /// false without a sink controller.
        /// </summary>
        public override bool SetChromaKeyParam(uint unStreamID, uint unTransparency, uint unKeyColor, uint unOffset,uint unSmoothRange=20, uint unSpill = 10)
        {
            bool bResult = false;
            if (m_objSinkCtrl == null)
                return bResult;

            bool bEnable = unTransparency == 1 ? false : true;

            bResult = m_objSinkCtrl.SetChromaKeyParam(bEnable, unStreamID, unTransparency, unKeyColor, unOffset, unSmoothRange, unSpill);

            return bResult;
        }

        /// <summary>
        /// Fills ImgBuffer from the sink in the same four states as GetCapImageBufferSize.
        /// TIMESHIFT_LIVE_RECORD_STATE, LIVE_EDITING_LIVE_STATE and every other state return false
        /// without touching the buffer.
        /// </summary>
        public bool GetCapImageBuffer(byte[] ImgBuffer)
        {
            bool bResult = false;
            switch (DeviceState)
            {
                case DeviceState.TIMESHIFT_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    bResult = (m_objSinkCtrl != null) ? m_objSinkCtrl.GetCapImageBuffer(ImgBuffer) : false;
                    break;
                case DeviceState.TIMESHIFT_LIVE_RECORD_STATE:
                    break;
                case DeviceState.LIVE_EDITING_LIVE_STATE:
                    break;
                default:
                    break;
            }

            return bResult;
        }


        /// <summary>
        /// A method that MergeVideoSample picture .
        /// </summary>
        /// <param name="VideoStream">This value represents the objectVideoStream.</param>
        /// <param name="pbData">This value represents the pointer that data.</param>
        /// <returns>Returning the result of MergeVideoSample</returns>
        public override bool MergeVideoSample(AV_VIDEO_STREAM VideoStream, IntPtr pbData)
        {
            // Passes the stream descriptor and data pointer straight to the sink; returns false
            // when there is no sink.
            CAVerDebug.Log("+");
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                bResult = m_objSinkCtrl.MergeVideoSample(VideoStream, pbData);
            }

            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }


        /// <summary>
        /// A method that MergeImageSample image.
        /// </summary>
        /// <param name="VideoStream">This value represents the objectVideoStream.</param>
        /// <param name="bIsAfterGraphIsReady">This value represents the state.</param>
        /// <returns>Returning the result of MergeImageSample</returns>
        public override bool MergeImageSample(AV_VIDEO_STREAM VideoStream, bool bIsAfterGraphIsReady = false)
        {
            CAVerDebug.Log("+");
            // Before merging, both graphs' video is cleared with an empty rectangle on the stored
            // sink and source handles. Those calls' results are ignored, and any exception from
            // them is only logged. This clearing only happens when a sink exists.
            bool bResult = false;
            if (m_objSinkCtrl != null)
            {
                try
                {
                    //let wnd to black screen and update vedeo rect to none. Because live start to preview, after MergeImageSample, 
                    // need set all rect to none.
                    SetParentWindow(m_pEVRWndhandle, new AV_RECT(), GRAPH_CTRL_TYPE.SINK);
                    SetParentWindow(m_pSrcWndHandle, new AV_RECT(), GRAPH_CTRL_TYPE.SOURCE);
                }
                catch(Exception ex)
                {
                    CAVerDebug.Log("[SetParentWindow]={0}", ex.Message);
                }

                // NOTE: if enable mix = ture and bIsAfterGraphIsReady =  false, we will stop.
                if (VideoStream.bEnableMix == 0 || (VideoStream.bEnableMix == 1 && bIsAfterGraphIsReady == true))
                {
                    // A bEnableMix value other than 0 or 1 also skips this call. In every skipped
                    // case the method returns false, even though the windows above have already
                    // been cleared.
                    bResult = m_objSinkCtrl.MergeImageSample(VideoStream);
                    CAVerDebug.Log("MergeImageSample Enable: {0},  w: {1},  h:  {2}              CaseyLog", 
                        VideoStream.bEnableMix == 1, VideoStream.rcMixPosition.lright - VideoStream.rcMixPosition.lleft,
                        VideoStream.rcMixPosition.lbottom - VideoStream.rcMixPosition.ltop);
                }
            }

            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }

        /// <summary>
        /// A method that MergeTextMarquee image.
        /// </summary>
        /// <param name="MarqueeInfo">This value represents the Marquee.</param>
        /// <param name="bDeleteFont">This value represents the font.</param>
        /// <returns>Returning the result of MergeTextMarquee</returns>
        public override bool MergeTextMarquee(AV_MARQUEEINFO MarqueeInfo, bool bDeleteFont)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // The marquee data and the font-deletion flag are passed through unchanged.
                bResult = m_objSinkCtrl.MergeTextMarquee(MarqueeInfo, bDeleteFont);
            }

            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }

        /// <summary>
        /// A method that GetTextFontSize image.
        /// </summary>
        /// <param name="hFont">This value represents the font.</param>
        /// <param name="strText">This value represents the string.</param>
        /// <param name="unWidth">This value represents the string width.</param>
        /// <param name="unHeight">This value represents the string height.</param>
        /// <returns>Returning the result of GetTextFontSize</returns>
        public override bool GetTextFontSize(long hFont, string strText, ref uint unWidth, ref uint unHeight)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // unWidth and unHeight go to the sink by ref and keep their incoming values when
                // there is no sink.
                bResult = m_objSinkCtrl.GetTextFontSize(hFont, strText, ref unWidth, ref unHeight);
            }

            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }


        /// <summary>
        /// A method that MergeAudioSample picture.
        /// </summary>
        /// <param name="AudioStream">This value represents the AudioStream.</param>
        /// <returns>Returning the result of MergeAudioSample</returns>
        public override bool MergeAudioSample(AV_AUDIO_STREAM AudioStream)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // The audio stream descriptor goes to the sink unchanged; false without a sink.
                bResult = m_objSinkCtrl.MergeAudioSample(AudioStream);
            }

            CAVerDebug.Log("- return={0}", bResult);

            return bResult;
        }

        /// <summary>
        /// A method that SetMergeVideoInfo.
        /// </summary>
        /// <param name="VideoInfo">This value represents the VideoInfo.</param>
        /// <returns>Returning the result of SetMergeVideoInfo</returns>
        public override bool SetMergeVideoInfo(AV_VIDEO_STREAM VideoInfo)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // Only the sink is updated; the source controller never receives merge video info.
                bResult = m_objSinkCtrl.SetMergeVideoInfo(VideoInfo);
            }

            CAVerDebug.Log("[JordanXXX]- return={0}", bResult);

            return bResult;
        }

        /// <summary>
        /// A method that SetVideoStreamPriority.
        /// </summary>
        /// <param name="unStreamID">This value represents the StreamID.</param>
        /// <param name="unPriorityID">This value represents the PriorityID.</param>
        /// <param name="bIsImage">This value represents the picture</param>
        /// <returns>Returning the result of SetVideoStreamPriority</returns>
        public override bool SetVideoStreamPriority(uint unStreamID, uint unPriorityID, bool bIsImage = false)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // bIsImage defaults to false when the caller omits it.
                bResult = m_objSinkCtrl.SetVideoStreamPriority(unStreamID, unPriorityID, bIsImage);
            }

            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }

        /// <summary>
        /// A method that GetVideoStreamPriority.
        /// </summary>
        /// <param name="unStreamID">This value represents the StreamID.</param>
        /// <param name="unPriorityID">This value represents the PriorityID.</param>
        /// <returns>Returning the result of GetVideoStreamPriority</returns>
        public override bool GetVideoStreamPriority(uint unStreamID, ref uint unPriorityID)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // unPriorityID keeps the caller's value when there is no sink.
                bResult = m_objSinkCtrl.GetVideoStreamPriority(unStreamID, ref unPriorityID);
            }

            CAVerDebug.Log("- return={0}", bResult);

            return bResult;
        }

        /// <summary>
        /// A method that GetErrorAudioDevice.
        /// </summary>
        /// <param name="AudioInfo">This value represents the audio.</param>
        /// <param name="bHasErrorDev">This value represents the audio.</param>
        /// <returns>Returning the result of GetErrorAudioDevice</returns>
        public override bool GetErrorAudioDevice(ref AV_AUDIO_DATA AudioInfo, ref bool bHasErrorDev)
        {
            CAVerDebug.Log("+");
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // Maps to the sink's GetErrorAudioDeviceInfo; both ref values stay untouched when
                // no sink exists.
                bResult = m_objSinkCtrl.GetErrorAudioDeviceInfo(ref AudioInfo, ref bHasErrorDev);
            }

            CAVerDebug.Log("- return={0}", bResult);
            return bResult;
        }

        /// <summary>
        /// A method that SetMergeAudioInfo.
        /// </summary>
        /// <param name="AudioInfo">This value represents the audio.</param>
        /// <param name="bMerge">This value represents the bMerge.</param>
        /// <param name="bFixAudioPtsJump">This value represents the condition</param>
        /// <returns>Returning the result of SetMergeAudioInfo</returns>
        public override bool SetMergeAudioInfo(AV_AUDIO_DATA AudioInfo, bool bMerge, bool bFixAudioPtsJump)
        {
            CAVerDebug.Log("+, bMerge = {0}", bMerge);
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // The sampling rate is set to 48000 before either call, replacing whatever the
                // caller put there.
                AudioInfo.dwSamplingRate = 48000;

                // bMerge chooses between adding the audio to the mix and removing it; the PTS-jump
                // flag only reaches the adding call.
                if (bMerge)
                {
                    bResult = m_objSinkCtrl.SetMergeAudioInfo(AudioInfo, bFixAudioPtsJump);
                }
                else
                {
                    bResult = m_objSinkCtrl.RemoveMergeAudioInfo(AudioInfo);
                }
            }

            CAVerDebug.Log("- return={0}", bResult);

            return bResult;
        }

        /// <summary>
        /// A method that GetPipAudioMixrInstance.
        /// </summary>
        /// <param name="nPipInstance">This acts as an IntPtr to nPipInstance.</param>
        /// <returns>Returning the result of GetPipAudioMixrInstance</returns>
        public override bool GetPipAudioMixrInstance(ref IntPtr nPipInstance)
        {
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // nPipInstance is only written by the sink; without one it keeps the caller's
                // value and false is returned.
                bResult = m_objSinkCtrl.GetPipAudioMixrInstance(ref nPipInstance);
            }


            return bResult;
        }

        /// <summary>
        /// A method that GetPipVideoMixrInstance.
        /// </summary>
        /// <param name="nPipInstance">This acts as an IntPtr to nPipInstance.</param>
        /// <returns>Returning the result of GetPipVideoMixrInstance</returns>
        public override bool GetPipVideoMixrInstance(ref IntPtr nPipInstance)
        {
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // Same pattern as the audio mixer lookup: only the sink can fill nPipInstance.
                bResult = m_objSinkCtrl.GetPipVideoMixrInstance(ref nPipInstance);
            }

            return bResult;
        }

        /// <summary>
        /// A method that GetCallbackFrameRate.
        /// </summary>
        /// <param name="fFps">This acts as an float to GetCallbackFrameRate.</param>
        /// <returns>Returning the result of GetCallbackFrameRate</returns>
        public override bool GetCallbackFrameRate(ref float fFps)
        {
            bool bResult = false;

            if (m_objSinkCtrl != null)
            {
                // fFps keeps the caller's value when there is no sink.
                bResult = m_objSinkCtrl.GetCallbackFrameRate(ref fFps);
            }

            return bResult;
        }


        /// <summary>
        /// A method that sets SetCropVideoRectByAVerVMR Screen.
        /// </summary>
        /// <param name="unStreamID">This value represents the Crop StreamID.</param>
        /// <param name="rectVideoPos">This value represents the crop rectangle.</param>
        /// <param name="nWidh">This value represents the nWidh.</param>
        /// <param name="nHeight">This value represents the nHeight.</param>
        /// <returns>Returns the result of SetCropVideoRectByAVerVMR12.</returns>
        public bool SetCropVideoRectByAVerVMR12(uint unStreamID, RECT rectVideoPos, int nWidh, int nHeight)
        {
            bool bResult = false;

            if (m_objSinkCtrl == null)
                return bResult;

            // The crop rectangle, width and height go to the sink for the given stream unchanged.
            bResult = m_objSinkCtrl.SetCropVideoRectByAVerVMR12(unStreamID, rectVideoPos, nWidh, nHeight);

            return bResult;
        }


        /// <summary>
        /// A method that sets SetFaceBeautyParamByAVerVMR12 Screen.
        /// </summary>
        /// <param name="unStreamID">This value represents the FaceBeauty  StreamID.</param>
        /// <param name="bEnable">This value represents the bEnable.</param>
        /// <param name="unMode">This value represents the detection modes.</param>
        /// <param name="unLevel">This value represents the smoothness levels.</param>
        /// <returns>Returns the result of SetFaceBeautyParamByAVerVMR12.</returns>
        public bool SetFaceBeautyParamByAVerVMR12(uint unStreamID, bool bEnable, uint unMode, uint unLevel)
        {
            bool bResult = false;

            if (m_objSinkCtrl == null)
                return bResult;

            // The enable flag, mode and level are passed through as given; no range check happens
            // here.
            bResult = m_objSinkCtrl.SetFaceBeautyParamByAVerVMR12(unStreamID, bEnable, unMode, unLevel);

            return bResult;
        }


        /// <summary>
        /// A method that sets SetMirrorStatusByAVerVMR Screen.
        /// </summary>
        /// <param name="unStreamID">This value represents the Mirror  StreamID.</param>
        /// <param name="rectVideoPos">This value represents the RECT.</param>
        /// <param name="eMirrorStatus">This value represents the mirror status of the image.</param>
        /// <returns>Returns the result of SetMirrorStatusByAVerVMR.</returns>
        public bool SetMirrorStatusByAVerVMR(uint unStreamID, AV_RECT rectVideoPos, AVER_VIDEO_MIRROR_STATUS eMirrorStatus)
        {
            bool bResult = false;

            if (m_objSinkCtrl == null)
                return bResult;

            // The stream ID, rectangle and mirror status go to the sink unchanged; false without a
            // sink.
            bResult = m_objSinkCtrl.SetMirrorStatusByAVerVMR(unStreamID, rectVideoPos, eMirrorStatus);

            return bResult;
        }


        /// <summary>
        /// A method that sets IsDiskBufferFullWhenRecording.
        /// </summary>
        /// <param name="bIsBufferFull">This value represents the buffer state .</param>
        /// <returns>Returns the result of IsDiskBufferFullWhenRecording.</returns>
        public override bool IsDiskBufferFullWhenRecording(ref bool bIsBufferFull)
        {
            bool bResult = false;
            if (m_objSinkCtrl != null)
            {
                bool bIsRecordBufferFull = false;
                // The sink reports through an out variable. bIsBufferFull is copied from it only
                // when the query succeeds, so on failure the caller's value is kept.
                bResult = m_objSinkCtrl.IsDiskBufferFullWhenRecording(out bIsRecordBufferFull);
                if (bResult)
                {
                    bIsBufferFull = bIsRecordBufferFull;
                }
            }

            return bResult;
        }


        /// <summary>
        /// A method that sets ReRunSubAudioPreviewGraph.
        /// </summary>
        /// <returns>Returns the result of ReRunSubAudioPreviewGraph.</returns>
        public override bool ReRunSubAudioPreviewGraph()
        {
            bool bResult = false;
            if (m_objSinkCtrl == null)
                return bResult;
            
            // Returns the sink's own result directly; false is only produced here when there is no
            // sink.
            return m_objSinkCtrl.ReRunSubAudioPreviewGraph();
        }


        /// <summary>
        /// A method that sets StopVideoRenderPresent.
        /// </summary>
        /// <param name="bStop">This value represents stop or not.</param>
        /// <returns>Returns the result of StopVideoRenderPresent.</returns>
        public override bool StopVideoRenderPresent(bool bStop)
        {
            bool bResult = false;
            if (m_objSinkCtrl == null)
                return bResult;

            // bStop is passed through unchanged; false is returned when there is no sink.
            return m_objSinkCtrl.StopVideoRenderPresent(bStop);
        }
    }

}
