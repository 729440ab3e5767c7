/*
 * Preview-side commands of the controller: each method finds a device by display name through
 * GetActiveDevice, or finds the PIP main device through GetPIPMainDevice when merging, then fills
 * or adjusts parameter objects and calls that CCapDevice. Preview starts (UVC test, file, PIP,
 * blank), cut-video export and slave graph run, pause and stop follow this lookup-then-delegate
 * pattern. PIP merging is the larger path: SetPIPCallback walks m_listMergeInfo and handles each
 * entry by its kind. Device entries go through EnableToMergePIPDevice into
 * SetMergeVideoInfoAndCallback and SetMergeAudioInfoAndCallback, and the merge order is pushed
 * once all entries are enabled. Video merge setup takes different clipping and chroma-key paths
 * below Win_1703 and from Win_1703 on, and the code reads shared state such as m_listMergeInfo,
 * m_listDevice, m_bIsDTAOpen, nMasterFrameRate and bEnableVideoProcessor.
 */
using GraphManagerLib;
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controllayer.CapDevice;
using Controllayer.DTV_LIB;
using Controllayer.StateParam;
using Controllayer.REGISTRY;
using Controllayer.REGISTRY.CONSTANCES;
using Controllayer.REGISTRY.STRUCTURE;
using System.ComponentModel;
using System.Drawing;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Controllayer.VideoParam;

namespace Controllayer
{
    public sealed partial class CControllayer
    {
        /// <summary>
        /// Forwards the subscription to CGraphEventManager.Singleton. When that singleton does not
        /// exist, the handler is not stored anywhere and the call only writes its two log lines.
        /// </summary>
        public void RegEvent(CTRL_EVENT_ID eEID, EventHandler eHandler)
        {
            CAVerDebug.Log("+ RegEvent event id={0}", eEID);
            if (null != CGraphEventManager.Singleton)
            {
                CGraphEventManager.Singleton.RegEvent(eEID, eHandler);
            }
            CAVerDebug.Log("- RegEvent");
        }

        /// <summary>
        /// Uses the same null guard as RegEvent, so removal reaches the manager only while its
        /// singleton exists.
        /// </summary>
        public void UnRegEvent(CTRL_EVENT_ID eEID, EventHandler eHandler)
        {
            CAVerDebug.Log("+ UnRegEvent event id={0}", eEID);
            if (null != CGraphEventManager.Singleton)
            {
                CGraphEventManager.Singleton.UnRegEvent(eEID, eHandler);
            }
            CAVerDebug.Log("- UnRegEvent");
        }


        // merged audio and video items
        public List<PIP_SLAVE_INFO> listMergeInfo
        {
            // Returns the m_listMergeInfo instance itself, not a copy, so callers see and share
            // the same entries that SetPIPCallback walks.
            get
            {
                return m_listMergeInfo;
            }
        }

        #region Preview comand
        /// <summary>
        /// Starts preview for the named device in the single-frame UVC streaming mode. The caller's
        /// object is changed in place: bIsSpeedTest is forced to true and nMasterFPS is overwritten
        /// with nMasterFrameRate before StartPreviewMode reads it. A null parameter or an unknown
        /// display name returns false before anything starts.
        /// </summary>
        public Boolean StartUvcTestPreview(PREVIEW_PARAM objPreviewParam)
        {
            CAVerDebug.Log("[DevXXX] +");
            Boolean bRsult = false;
            if (null == objPreviewParam)
            {
                return bRsult;
            }
            CCapDevice objSelectDevice = null;
            CAVerDebug.Log("[DevXXX] GetActiveDevice");
            bRsult = GetActiveDevice(objPreviewParam.strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] GetActiveDevice return false.");
                return bRsult;
            }

            objPreviewParam.bIsSpeedTest = true;  // uvc 1 frame streaming solution

            objPreviewParam.nMasterFPS = nMasterFrameRate;

            CAVerDebug.Log("[DevXXX] objSelectDevice.StartPreviewMode");
            bRsult = objSelectDevice.StartPreviewMode(objPreviewParam);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] StartPreviewMode return false.");
                return bRsult;
            }

            CAVerDebug.Log("[DevXXX] -");

            return bRsult;
        }
        #endregion


        /// <summary>
        /// strFileName is passed to GetActiveDevice as the display name, so it must be the same
        /// name that StartCutVideoExport used, or the export is not found and false is returned.
        /// </summary>
        public Boolean StopCutVideoExport(string strFileName)
        {
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;
            bRsult = GetActiveDevice(strFileName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("[TestFile] GetActiveDevice return false.");
                return bRsult;
            }

            bRsult = objSelectDevice.StopCutVideoExportMode();
            return bRsult;
        }
        /// <summary>
        /// Starts exporting a cut of the named source. A user profile is built from VideoParam,
        /// wrapped in a RECORD_PARAM that points at the registry save folder, and passed to the
        /// device. The start and end positions are applied only after the export mode has started.
        /// </summary>
        public Boolean StartCutVideoExport(string strDisplayName, VideoParameter VideoParam, double dStartPos, double dEndPos, Boolean bTranscode)
        {
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;
            bRsult = GetActiveDevice(strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("[TestFile] GetActiveDevice return false.");
                return bRsult;
            }

            // The value held in resolution is VideoParam's file name. It is written both to the
            // profile and to RECORD_PARAM.strFileName.
            String resolution = VideoParam.strFileName;
            CREG_USER_PROFILE userProfile = new CREG_USER_PROFILE(false);
            userProfile.nFPS = Convert.ToInt32(VideoParam.nFps);
            userProfile.strFileName = resolution;
            // The resolution string is width, "x", height; for example nWidth 1920 and nHeight
            // 1080 give "1920x1080".
            userProfile.strResolution = Convert.ToString(VideoParam.nWidth) + "x" + Convert.ToString(VideoParam.nHeight);
            userProfile.nCodecType = VideoParam.nCodec;
            userProfile.nAudioBitrate = VideoParam.nAudioBitrate;
            userProfile.nAudioChannel = VideoParam.nAudioChannel;
            // The bit depth is stored as the enum's integer value. StartFilePreview instead maps
            // each enum member to 8, 10, 12 or 16.
            userProfile.nBitDepth = (int)VideoParam.eBitdepth;
            userProfile.eEncoder = VideoParam.eEncoder;
            userProfile.eH264Profile = VideoParam.eProfile;                // control h264 profile and level.
            userProfile.eH264Level = VideoParam.eLevel;
            userProfile.nVideoBitrate = VideoParam.nVideoBitrate;

            RECORD_PARAM objParam = new RECORD_PARAM();
            objParam.strDisplayName = strDisplayName;
            objParam.bIsPIPCapture = false;
            objParam.objUserProfile = userProfile;
            objParam.strPath = ControllayerHelp.GetRegistySaveFolder();
            objParam.strFileName = resolution;
            objParam.strTagName = "DorteRo";
            objParam.lSrcAudioSamplerate = VideoParam.nAudioSamplerate;

            // If StartCutVideoExportMode fails, SetCutVideoDuration is never called and false is
            // returned. dStartPos and dEndPos are passed through unchanged.
            bRsult = objSelectDevice.StartCutVideoExportMode(objParam, bTranscode);
            if (bRsult)
            {
                // set start and end position
                bRsult = objSelectDevice.SetCutVideoDuration(dStartPos, dEndPos);
            }

            return bRsult;
        }
        /// <summary>
        /// Polls the export started by StartCutVideoExport. The device fills bExport and dCurPos;
        /// when the display name is not found, both keep the values the caller passed in.
        /// </summary>
        public Boolean GetCutVideoExportStatus(string strDisplayName, ref Boolean bExport, ref double dCurPos)
        {
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;
            bRsult = GetActiveDevice(strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("[TestFile] GetActiveDevice return false.");
                return bRsult;
            }
            bRsult = objSelectDevice.GetCutVideoExportStatus(ref bExport, ref dCurPos);

            return bRsult;
        }

        /// <summary>
        /// Starts a video-only preview of a file source. The PREVIEW_PARAM has the timeshift,
        /// live-edit, PIP and screen-capture flags off and carries the caller's EVR settings. Its
        /// profile holds only resolution, frame rate and bit depth.
        /// </summary>
        public Boolean StartFilePreview(string strFileName, VideoParameter Param, EVR_PARAM EvrParam)
        {
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;

            bRsult = GetActiveDevice(strFileName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("[TestFile] GetActiveDevice return false.");
                return bRsult;
            }

            PREVIEW_PARAM objPreviewParam = new PREVIEW_PARAM();
            objPreviewParam.strDisplayName = strFileName;
            objPreviewParam.bIsTimeShiftMode = false;
            objPreviewParam.bIsLiveEditMode = false;
            objPreviewParam.bIsPIPCapture = false;
            objPreviewParam.bIsScreenCapture = false;
            objPreviewParam.strPath = ControllayerHelp.GetRegistySaveFolder();
            objPreviewParam.bIsVideoOnly = true;
            objPreviewParam.bIsPIPCapture = false;
            objPreviewParam.bIsPIPMode = false;
            objPreviewParam.nAudioSampleRate = Param.nAudioSamplerate;
            objPreviewParam.objEvrParam = EvrParam;

            CREG_USER_PROFILE userProfile = new CREG_USER_PROFILE(false);
            userProfile.strResolution = Convert.ToString(Param.nWidth) + "x" + Convert.ToString(Param.nHeight);
            userProfile.nFPS = (int)Param.nFps;
            // Maps the encoder bit-depth enum to bits per channel. Any value not listed falls back
            // to 8, the same as ENCODE_8_BIT.
            switch (Param.eBitdepth)
            {
                case GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_8_BIT:
                    userProfile.nBitDepth = 8;
                    break;
                case GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_10_BIT:
                    userProfile.nBitDepth = 10;
                    break;
                case GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_12_BIT:
                    userProfile.nBitDepth = 12;
                    break;
                case GARVIDEX_ENCODE_BIT_DEPTH.ENCODE_16_BIT:
                    userProfile.nBitDepth = 16;
                    break;
                default:
                    userProfile.nBitDepth = 8;
                    break;
            }
            objPreviewParam.objUserProfile = userProfile;

            // The failure branch and the success path both return bRsult; they differ only in the
            // log line.
            bRsult = objSelectDevice.StartPreviewMode(objPreviewParam);
            if (!bRsult)
            {
                CAVerDebug.Log("[TestFile] StartPreviewMode return false.");
                return bRsult;
            }
            return bRsult;
        }

        /// <summary>
        /// Starts preview for a PIP source. For a single-graph device whose chroma key is already
        /// on, bForceEnableChromaKey is set before the preview starts. As in StartUvcTestPreview,
        /// nMasterFPS is overwritten with nMasterFrameRate on the caller's object.
        /// </summary>
        public Boolean StartPIPPreview(PREVIEW_PARAM objPreviewParam)
        {
            CAVerDebug.Log("[DevXXX] +");
            Boolean bRsult = false;
            if (null == objPreviewParam)
            {
                return bRsult;
            }
            CCapDevice objSelectDevice = null;
            CAVerDebug.Log("[DevXXX] GetActiveDevice");
            bRsult = GetActiveDevice(objPreviewParam.strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] GetActiveDevice return false.");
                return bRsult;
            }

            // force enable chroma key
            if (objSelectDevice is CCapSingleGraphDevice)
            {
                if (((CCapSingleGraphDevice)objSelectDevice).bEnableChromaKey)
                {
                    ((CCapSingleGraphDevice)objSelectDevice).bForceEnableChromaKey = true;
                }
            }

            objPreviewParam.nMasterFPS = nMasterFrameRate;

            CAVerDebug.Log("[DevXXX] objSelectDevice.StartPreviewMode");
            bRsult = objSelectDevice.StartPreviewMode(objPreviewParam);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] StartPreviewMode return false.");
                return bRsult;
            }

            // Runs only after a successful start: while the DTA flag is set, the source's playback
            // volume is set to 0 and its wave-effect volume to -1. Neither result is checked.
            if (IsDTAOpen)
            {
                SetAudioPlaybackVolume(objPreviewParam.strDisplayName, 0);
                SetWaveEffectVolume(objPreviewParam.strDisplayName, -1);
            }

            CAVerDebug.Log("[DevXXX] -");

            return bRsult;
        }

        /// <summary>
        /// Moves the named device into BLANK_STATE with a null argument; no preview parameters are
        /// built.
        /// </summary>
        public Boolean StartPIPBlank(string strDisplayName)
        {
            CAVerDebug.Log("[DevXXX]+");
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;
            CAVerDebug.Log("[DevXXX] GetActiveDevice");
            bRsult = GetActiveDevice(strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] GetActiveDevice return false.");
                return bRsult;
            }
            CAVerDebug.Log("[DevXXX] objSelectDevice.ChangeState");
            bRsult = objSelectDevice.ChangeState(DeviceState.BLANK_STATE, null);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] ChangeState return false.");
                return bRsult;
            }
            CAVerDebug.Log("[DevXXX]-");
            return bRsult;
        }

        /// <summary>
        /// Writes bEnable into every PIP merge entry, then creates or removes each entry's merge
        /// according to its kind. Kinds are tested in this order: image, text marquee, web page,
        /// DTV screen, device. An item with several flags set is handled by the first match only.
        /// Failures are logged per item and never stop the loop or reach the caller.
        /// </summary>
        public void SetPIPCallback(Boolean bEnable)
        {
            CAVerDebug.Log("[TestDev] SetPIPCallback +");
            bool bRsult = false;
            if (null == m_listMergeInfo || 0 == m_listMergeInfo.Count)
            {
                return;
            }

            // The loop walks a copy, so adding or removing entries in m_listMergeInfo during the
            // merge calls cannot break enumeration. The items are shared objects, so bEnableMix is
            // written on the real entries.
            List<PIP_SLAVE_INFO> tmpMergeList = new List<PIP_SLAVE_INFO>(m_listMergeInfo);
            foreach (PIP_SLAVE_INFO item in tmpMergeList)
            {
                if (item != null)
                {
                    item.bEnableMix = bEnable;
                    if (item.bIsImage)
                    {
                        bRsult = MergePIPImage(item, false);
                        if (!bRsult)
                        {
                            CAVerDebug.Log("MergePIPImage fail.");
                        }
                    }
                    else if (item.bIsTextMarquee)
                    {
                        bRsult = MergePIPTextMarquee(item, false, true);
                        if (!bRsult)
                        {
                            CAVerDebug.Log("MergePIPTextMarquee fail.");
                        }
                    }
                    else if (item.bIsWebPage)
                    {
                        bRsult = EnableToMergePIPWeb_Dtv(ControllayerHelp.SlaveInfo2VideoStream(item));
                        if (!bRsult)
                        {
                            CAVerDebug.Log("EnableToMergePIPWebPage fail.");
                        }
                    }
                    else if (item.bIsDtv && item.stDtvInfo.nDtvMode == 3 && Singleton.IsWinVerUp1903() && Singleton.DtvControll != null)
                    { 
                        // A DTV entry is handled here only when nDtvMode is 3, IsWinVerUp1903
                        // reports true and DtvControll exists; otherwise it falls through to the
                        // device branch. Disabling leaves the screen by stream ID and ignores any
                        // exception. Enabling joins with a setting rebuilt from the stored DTV
                        // info.
                        if (bEnable == false)
                        {
                            try
                            {
                                Singleton.DtvControll.UserLeaveScreen(item.unStreamID);
                            }
                            catch (Exception ex) { }             
                        }
                        else 
                        {
                            Controllayer.DTV_LIB.DtvVideoSetting dtvVideoSetting = new Controllayer.DTV_LIB.DtvVideoSetting();
                            // Stored pixel-format values 0 and 1 are cast straight to PixelFormat;
                            // any other value becomes GARVIDEX_NV12.
                            dtvVideoSetting.ePixelFormat =  (item.stDtvInfo.nPixelFormat == 0 || item.stDtvInfo.nPixelFormat == 1) ? (Controllayer.DTV_LIB.PixelFormat)item.stDtvInfo.nPixelFormat : Controllayer.DTV_LIB.PixelFormat.GARVIDEX_NV12;
                            // A stored frame rate of zero or less is replaced by 60.
                            dtvVideoSetting.nFPS = item.stDtvInfo.nFps <= 0 ? 60 : item.stDtvInfo.nFps;
                            dtvVideoSetting.strMonitorName = item.stDtvInfo.strMonitorName;
                            dtvVideoSetting.unCurrentID = item.unStreamID;
                            dtvVideoSetting.StartPointRatio = item.stDtvInfo.StartPointRatio;
                            dtvVideoSetting.WidthHeightRatio = item.stDtvInfo.WidthHeightRatio;
                            dtvVideoSetting.ApplicationInfo = item.stDtvInfo.ApplicationInfo;
                            dtvVideoSetting.nMode = item.stDtvInfo.nDtvMode;
                            dtvVideoSetting.bIsHidden = item.bIsSourceHidden;
                            dtvVideoSetting.unOpacity = item.unTransparency;
                            // Converts the edge-based rcRect to position plus size. For example,
                            // Left 100, Top 50, Right 740, Bottom 410 gives a 640 by 360 rectangle
                            // at (100, 50).
                            dtvVideoSetting.rMdiRect = new Rectangle(item.rcRect.Left, item.rcRect.Top, item.rcRect.Right - item.rcRect.Left, item.rcRect.Bottom - item.rcRect.Top);
  
                            Singleton.DtvControll.UserJoinScreen(dtvVideoSetting);
                        }
                    }
                    else
                    {
                        // Any remaining entry is treated as a capture device. It is connected or
                        // disconnected by display name through both the video and audio merge
                        // paths.
                        bRsult = EnableToMergePIPDevice(item.strDisplayName, bEnable);
                        if (!bRsult)
                        {
                            CAVerDebug.Log("EnableToMergePIPDevice fail.");
                        }
                    }
                }
            }
            // control merge order after create merge item.
            if (bEnable)
            {
                // The merge order is pushed only after all entries have been enabled, so it
                // applies to merges that now exist. When disabling, no order update is made.
                UpdatePIPMergeOrder(tmpMergeList, false);
            }
            tmpMergeList.Clear();
            tmpMergeList = null;

            CAVerDebug.Log("[TestDev] SetPIPCallback -");
        }

        /// <summary>
        /// Turns merge audio on or off for every audio capture device in m_listDevice, whether or
        /// not it has a PIP merge entry. Each device has its own try/catch, so an exception on one
        /// device logs its message and the loop continues. The outer catch covers failures while
        /// enumerating the list.
        /// </summary>
        public void SetPIPAudioCallback(Boolean bEnable)
        {
            CAVerDebug.Log("[TestDev] SetPIPAudioCallback +");
            if (null == m_listDevice)
            {
                return;
            }
            try
            {
                Boolean bRsult;
                foreach (var objDevice in m_listDevice)
                {
                    try
                    {
                        if (null == objDevice)
                        {
                            continue;
                        }

                        if (!objDevice.IsAudioCapDevice)
                        {
                            continue;
                        }

                        bRsult = SetMergeAudioInfoAndCallback(objDevice.DisplayName, bEnable);
                        if (!bRsult)
                        {
                            CAVerDebug.Log("SetMergeAudioInfoAndCallback fail.");
                        }
                    }
                    catch (Exception ex)
                    {
                        CAVerDebug.Log("exception : {0}", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("exception : {0}", ex.Message);
            }
            CAVerDebug.Log("[TestDev] SetPIPAudioCallback -");

        }
        /// <summary>
        /// A plain flag backed by m_bIsDTAOpen. StartPIPPreview reads it to decide whether to
        /// silence a newly started source.
        /// </summary>
        public Boolean IsDTAOpen
        {
            get
            {
                return this.m_bIsDTAOpen;
            }
            set
            {
                this.m_bIsDTAOpen = value;
            }
        }

        #region Pause slave graph

        /// <summary>
        /// Stops or runs the named device through ChangeAction according to bStop. On failure it
        /// stores one fixed value in lOccupiedErrorCode for a failed stop and a different one for a
        /// failed run. Success leaves that field as it was.
        /// </summary>
        public Boolean StopRunSlaveGraph(string strDisplayName, Boolean bStop)
        {
            CAVerDebug.Log("[DevXXX] +");
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;

            bRsult = GetActiveDevice(strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] GetActiveDevice return false.");
                return bRsult;
            }

            if (bStop)
            {
                bRsult = objSelectDevice.ChangeAction(DeviceAction.STOP);
                if (!bRsult)
                {
                    objSelectDevice.lOccupiedErrorCode = 2147483650L;
                }
            }
            else
            {
                bRsult = objSelectDevice.ChangeAction(DeviceAction.RUN);
                if (!bRsult)
                {
                    objSelectDevice.lOccupiedErrorCode = 2147483649L;
                }
            }


            CAVerDebug.Log("[DevXXX] -");
            return bRsult;
        }
        // control stop and disconnect slave graph 
        public Boolean StopSlaveGraph(string strDisplayName)
        {
            CAVerDebug.Log("+");
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;

            bRsult = GetActiveDevice(strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRsult;
            }

            // Unlike StopRunSlaveGraph, a failed stop here leaves lOccupiedErrorCode unchanged;
            // the action's result is returned as is.
            bRsult = objSelectDevice.ChangeAction(DeviceAction.STOP);

            CAVerDebug.Log("-");
            return bRsult;
        }
        /// <summary>
        /// Device lookup followed by ChangeAction(PAUSE); the action's result is returned
        /// unchanged.
        /// </summary>
        public Boolean PauseSlaveGraph(string strDisplayName)
        {
            CAVerDebug.Log("+");
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;

            bRsult = GetActiveDevice(strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRsult;
            }

            bRsult = objSelectDevice.ChangeAction(DeviceAction.PAUSE);

            CAVerDebug.Log("-");
            return bRsult;
        }
        /// <summary>
        /// Device lookup followed by ChangeAction(RUN); failure does not touch lOccupiedErrorCode.
        /// </summary>
        public Boolean RunSlaveGraph(string strDisplayName)
        {
            CAVerDebug.Log("+");
            Boolean bRsult = false;
            CCapDevice objSelectDevice = null;

            bRsult = GetActiveDevice(strDisplayName, out objSelectDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRsult;
            }

            bRsult = objSelectDevice.ChangeAction(DeviceAction.RUN);

            CAVerDebug.Log("-");
            return bRsult;
        }
        #endregion

        #region Mirror for slave device(use AVerVMR)

        /// <summary>
        /// Re-applies the slave's stored mirror status. The main PIP device first mirrors the
        /// slave's stream at its mix position, then the slave graph receives the same status. The
        /// casts expect the main device to be a CCapPIPDevice and the slave a
        /// CCapSingleGraphDevice.
        /// </summary>
        public Boolean ResetMirrorStatusByAVerVMR(String strDisplayName)
        {
            CAVerDebug.Log("[DevXXX] + ResetMirrorStatusByAVerVMR");
            bool bRsult = false;
            try
            {
                CCapDevice objPIPMainDevice = null;
                bRsult = GetPIPMainDevice(out objPIPMainDevice);
                if (!bRsult)
                {
                    CAVerDebug.Log("GetPIPMainDevice fail.");
                    return bRsult;
                }

                CCapDevice objSlaveDevice = null;
                bRsult = GetActiveDevice(strDisplayName, out objSlaveDevice);
                CAVerDebug.Log("[DevXXX] - GetActiveDevice");
                if (!bRsult)
                {
                    CAVerDebug.Log("GetActiveDevice fail.");
                    return bRsult;
                }

                AV_VIDEO_STREAM VideoMerge = ControllayerHelp.SlaveInfo2VideoStream(objSlaveDevice.PIPInfo);
                // The mirror status is read from PIPInfo.stImmediateVideoMirrorStatus, the same
                // field SetMergeVideoInfoAndCallback uses.
                AVER_VIDEO_MIRROR_STATUS eMirrorStatus = (AVER_VIDEO_MIRROR_STATUS)objSlaveDevice.PIPInfo.stImmediateVideoMirrorStatus.unMirrorStatus;
                bRsult = ((CCapPIPDevice)objPIPMainDevice).SetMirrorStatusByAVerVMR(VideoMerge.dwStreamID, VideoMerge.rcMixPosition,
                    eMirrorStatus);
                // set ready mirror status to slave graph.
                ((CCapSingleGraphDevice)objSlaveDevice).SetMirrorStatus(eMirrorStatus);
                // After both lookups succeed, true is returned even if SetMirrorStatusByAVerVMR
                // reported false. Any exception is caught, and bRsult keeps whatever value it held
                // at that point.
                bRsult = true;
            }
            catch (Exception ex)
            {

            }
            return bRsult;
        }
        #endregion

        #region EnableToMergePIPDevice (slave device)

        /// <summary>
        /// Connects or disconnects one slave device's video and then its audio in the PIP merge.
        /// Both steps always run. A video failure is only logged, and the return value is the audio
        /// step's result alone.
        /// </summary>
        public Boolean EnableToMergePIPDevice(string strDisplayName, Boolean bEnable)
        {
            CAVerDebug.Log("[DevXXX] +");
            Boolean bRsult = false;

            //Set video settings
            CAVerDebug.Log("[DevXXX] + SetMergeVideoInfoAndCallback");
            bRsult = this.SetMergeVideoInfoAndCallback(strDisplayName, bEnable);
            CAVerDebug.Log("[DevXXX] - SetMergeVideoInfoAndCallback");
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] SetMergeVideoInfoAndCallback fail.");
            }

            //Set audio settings
            CAVerDebug.Log("[DevXXX] + SetMergeAudioInfoAndCallback");
            bRsult = SetMergeAudioInfoAndCallback(strDisplayName, bEnable);
            CAVerDebug.Log("[DevXXX] - SetMergeAudioInfoAndCallback");
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] SetMergeAudioInfoAndCallback fail.");
            }

            CAVerDebug.Log("[DevXXX] -");

            return bRsult;
        }

        /// <summary>
        /// Core of slave video merging. It checks the video processor switch and finds the main and
        /// slave devices. It then records bEnableMix, switches the slave's video callback, reads
        /// the slave's actual format and size, and applies clipping and mirroring before handing
        /// the stream description to the main device. Later steps (stream ID, chroma key, face
        /// beauty) run without their results being checked.
        /// </summary>
        public Boolean SetMergeVideoInfoAndCallback(string strDisplayName, Boolean bEnable)
        {
            CAVerDebug.Log("[TestDev] SetMergeVideoInfoAndCallback +");
            bool bRsult = false;
            // disable video processor.
            if (!bEnableVideoProcessor)
            {
                // With the video processor off, nothing is changed and false is returned;
                // EnableToMergePIPDevice still goes on to the audio step.
                CAVerDebug.Log("Disable VideoProcessor!!!");
                return bRsult;
            }

            CCapDevice objPIPMainDevice = null;
            bRsult = GetPIPMainDevice(out objPIPMainDevice);
            if (!bRsult)
            {
                CAVerDebug.Log("GetPIPMainDevice fail.");
                return bRsult;
            }

            CCapDevice objSelectDevice = null;
            CAVerDebug.Log("[DevXXX] + GetActiveDevice");
            bRsult = GetActiveDevice(strDisplayName, out objSelectDevice);
            CAVerDebug.Log("[DevXXX] - GetActiveDevice");
            if (!bRsult)
            {
                CAVerDebug.Log("GetActiveDevice return false.");
                return bRsult;
            }
            // merge status
            objSelectDevice.PIPInfo.bEnableMix = bEnable;

            CAVerDebug.Log("[DevXXX] + objSelectDevice.SetVideoCallback");
            // bEnableMix has already been written, so it holds the requested state even when
            // SetVideoCallback fails and false is returned.
            bRsult = objSelectDevice.SetVideoCallback(bEnable);
            CAVerDebug.Log("[DevXXX] - objSelectDevice.SetVideoCallback");
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] SetVideoCallback return false.");
                return bRsult;
            }

            //Set video info.
            CAVerDebug.Log("[DevXXX] + objPIPMainDevice.SetMergeVideoInfo");

            //update video Info from ori video device
            AV_VIDEO_STREAM VideoMerge = ControllayerHelp.SlaveInfo2VideoStream(objSelectDevice.PIPInfo);
            ((CCapSingleGraphDevice)objSelectDevice).GetMergeVideoInfo(ref VideoMerge.dwPixelFormat, ref VideoMerge.nColorSpace, ref VideoMerge.dwWidth,
                ref VideoMerge.dwHeight, ref VideoMerge.dwStride, ref VideoMerge.bFlipUpDown, ref VideoMerge.nMaxMetadataLuminance);
            // A zero width, height or stride from the slave means there is no usable frame
            // description. False is returned after the callback has already been switched.
            if (VideoMerge.dwWidth <= 0 || VideoMerge.dwHeight <= 0 || VideoMerge.dwStride <= 0)
            {
                return false;
            }
            CAVerDebug.Log("Check SmartCam Displayname = {0} type = {1}", strDisplayName, objSelectDevice.PIPInfo.keyInfo.unKeyingType);

            // The unclipped size is kept for the crop rectangle used from Win_1703.
            var dwWidth = VideoMerge.dwWidth;
            var dwHeight = VideoMerge.dwHeight;
            if ((objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipBottom != 0) || (objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipLeft != 0)
               || (objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipRight != 0) || (objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipTop != 0))
            {
                // Below Win_1703, for non-GDI formats, any clip edge shrinks the merged size
                // itself. For example, width 1920 with nClipLeft 10 and nClipRight 20 becomes
                // 1890. GDI-format sources keep their full size here.
                if (VideoMerge.dwPixelFormat != (uint)GARVIDEX_BitmapFormat.BitmapFormat_GDI)
                {
                    if (this.GetWindowsVersion() < WindowsVersion.Win_1703)
                    {
                        VideoMerge.dwWidth = dwWidth - (uint)objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipRight - (uint)objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipLeft;
                        VideoMerge.dwHeight = dwHeight - (uint)objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipBottom - (uint)objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipTop;

                        CAVerDebug.Log("[TestClip] SetMergeVideoInfo Clip top = {0}, bottom = {1}, left = {2}, right = {3}, ori width = {4}, ori height = {5}, new width = {6}, new height = {7}", objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipTop, objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipBottom, objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipLeft, objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipRight, dwWidth, dwHeight, VideoMerge.dwWidth, VideoMerge.dwHeight);
                    }
                }
            }

            AVER_VIDEO_MIRROR_STATUS eMirrorStatus = (AVER_VIDEO_MIRROR_STATUS)objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.unMirrorStatus;
            // Below Win_1703 the clip edges also travel in rcClipRect, and the main device
            // receives the merge info at this point. From Win_1703 this block is skipped, bRsult
            // still holds the SetVideoCallback result, and the check below passes.
            if (this.GetWindowsVersion() < WindowsVersion.Win_1703)
            {
                VideoMerge.rcClipRect.lleft = objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipLeft;
                VideoMerge.rcClipRect.lright = objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipRight;
                VideoMerge.rcClipRect.ltop = objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipTop;
                VideoMerge.rcClipRect.lbottom = objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipBottom;

                VideoMerge.bstrDisplayName = strDisplayName;
                bRsult = objPIPMainDevice.SetMergeVideoInfo(VideoMerge);
                CAVerDebug.Log("[DevXXX] - objPIPMainDevice.SetMergeVideoInfo");
            }
            if (!bRsult)
            {
                CAVerDebug.Log("[DevXXX] SetMergeAudioInfo return false.");
                return bRsult;
            }

            ((CCapSingleGraphDevice)objSelectDevice).SetNewVideoOverlayInfo(VideoMerge.dwWidth, VideoMerge.dwHeight);

            // From Win_1703, clipping is done with a crop rectangle in frame coordinates instead.
            // Right and Bottom are far edges measured from the unclipped size, so width 1920 with
            // nClipRight 20 gives Right 1900. The mirror status is passed with it.
            if (this.GetWindowsVersion() >= WindowsVersion.Win_1703)
            {
                InfoTracker.RECT rcCrop;
                rcCrop.Top = objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipTop;
                rcCrop.Left = objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipLeft;
                rcCrop.Right = (int)dwWidth - objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipRight;
                rcCrop.Bottom = (int)dwHeight - objSelectDevice.PIPInfo.stImmediateVideoMirrorStatus.nClipBottom;
                SetCropVideoRectByAVerVMR12(objSelectDevice.PIPInfo.strDisplayName, rcCrop, (int)eMirrorStatus);
            }
            ((CCapPIPDevice)objPIPMainDevice).SetMirrorStatusByAVerVMR(VideoMerge.dwStreamID, VideoMerge.rcMixPosition, eMirrorStatus);
            ((CCapSingleGraphDevice)objSelectDevice).SetMirrorStatus(eMirrorStatus);


            // keep the device online when it is resumed after switching to mirror
            bool bValue = true;
            // bValue starts as true and GetDeviceLinkMode may overwrite it. The slave's stream ID
            // is reset only when enabling, when the device has the RESET_VIDEO_STREAM_ID feature,
            // and when the link mode reports true.
            Singleton.GetDeviceLinkMode(objSelectDevice.PIPInfo.strDisplayName, ref bValue);

            bool bSupportResetVideoStreamId = Singleton.FeatureParser.GetDeviceInfo<bool>(objSelectDevice.PIPInfo.strDisplayName, CDeviceFeatureParser.DeviceFeature.RESET_VIDEO_STREAM_ID);
            if (bEnable)
            {
                if (bSupportResetVideoStreamId)
                {
                    if (bValue)
                    {
                        ((CCapSingleGraphDevice)objSelectDevice).SetVideoStreamId(VideoMerge.dwStreamID);
                    }
                }
            }
            // The main device receives the final merge info here on every Windows version, after
            // any stream-ID reset. Its result is not checked and does not change the return value.
            objPIPMainDevice.SetMergeVideoInfo(VideoMerge);
            // Chroma key is re-applied only when enabling a chroma-keyed source whose single-graph
            // device already has chroma key on. Below Win_1703 it uses the stored YUV colour and
            // offset, with 20 and 10 in the positions where the newer branch passes smooth and
            // spill. From Win_1703 it uses the stored RGB colour, offset, smooth and spill.
            if (objSelectDevice.PIPInfo.keyInfo.unKeyingType == (uint)(ENUM_KEYING.CHROMA_KEYING))
            {
                if (bEnable)   // keep ChromaKey status when resuming pip slave device.
                {
                    if (((CCapSingleGraphDevice)objSelectDevice).bEnableChromaKey)
                    {
                        if (Singleton.GetWindowsVersion() < WindowsVersion.Win_1703)
                        {
                            UInt32 dwColorUV = objSelectDevice.PIPInfo.keyInfo.unYUV;
                            UInt32 dwType = objSelectDevice.PIPInfo.keyInfo.unOffset;
                            EnableChromaKeyEffectForAVerVMR(strDisplayName, 0x00, dwColorUV, dwType, 20, 10);
                        }
                        else
                        {
                            UInt32 dwColorUV = objSelectDevice.PIPInfo.keyInfo.unRGB;
                            UInt32 dwType = objSelectDevice.PIPInfo.keyInfo.unRGBOffset;
                            UInt32 dwSmooth = objSelectDevice.PIPInfo.keyInfo.unSmooth;
                            UInt32 dwSpill = objSelectDevice.PIPInfo.keyInfo.unSpill;

                            EnableChromaKeyEffectForAVerVMR(objSelectDevice.PIPInfo.strDisplayName, 0x00, dwColorUV, dwType, dwSmooth, dwSpill);
                        }
                    }
                }
            }

            //Set Face Beauty
            if (this.GetWindowsVersion() >= WindowsVersion.Win_1703)
            {
                // Face beauty is set only from Win_1703: once for the smooth level and once for
                // the whiten level, both using the slave's bEnableFaceBeauty flag.
                EnableFaceBeautyFilter(objSelectDevice.PIPInfo.strDisplayName, objSelectDevice.PIPInfo.bEnableFaceBeauty, (UInt32)ENUM_BEAUTY_LEVEL.SMOOTH_LEVEL, objSelectDevice.PIPInfo.unSmoothLevel);
                EnableFaceBeautyFilter(objSelectDevice.PIPInfo.strDisplayName, objSelectDevice.PIPInfo.bEnableFaceBeauty, (UInt32)ENUM_BEAUTY_LEVEL.WHITEN_LEVEL, objSelectDevice.PIPInfo.unWhitenLevel);
            }

            CAVerDebug.Log("[TestDev] SetMergeVideoInfoAndCallback -");

            return bRsult;
        }
        #endregion
        #region Refresh Merge Audio Info
        /// <summary>
        /// Control slave audio device setting when process speed from master device changes
        /// </summary>
        /// <param name="strDisplayName"></param>
        /// <param name="unSamplerate"></param>
        public Boolean RefreshMergeAudioInfo(string strDisplayName, UInt32 unSamplerate)
        {
            CAVerDebug.Log("[DevAudio][RefreshMergeAudioInfo]+");
            Boolean bRsult = false;
            // Refreshes by turning the slave's merge audio off and back on through
            // SetMergeAudioInfoAndCallback. If turning it off fails, false is returned without
            // re-enabling.
            bRsult = SetMergeAudioInfoAndCallback(strDisplayName, false);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevAudio][RefreshMergeAudioInfo]Stop Merge Audio Fail");
                return bRsult;
            }

            bRsult = SetMergeAudioInfoAndCallback(strDisplayName, true);
            if (!bRsult)
            {
                CAVerDebug.Log("[DevAudio][RefreshMergeAudioInfo]Start Merge Audio Fail");
            }
            CAVerDebug.Log("[DevAudio][RefreshMergeAudioInfo]-");
            return bRsult;
        }
        #endregion
        #region Update device name
        // update device name with current port
        public bool UpdateDeviceName(String strDisplayName, ref string strDeviceName)
        {
            // Replaces strDeviceName with a port-specific name only for devices whose feature set
            // has CHANGE_FILTER_NAME. The current name is matched by substring against the
            // original port names, and the matching PORT1_NAME or PORT2_NAME value is written back
            // through strDeviceName. True is returned only when a non-empty replacement was
            // written; otherwise strDeviceName is left unchanged.
            CAVerDebug.Log("[TestIni][UpdateDeviceName] strDisplayName = {0} strDeviceName = {1}", strDisplayName, strDeviceName);
            bool bRsult = false;

            bool bIsChangeFilterName = Singleton.FeatureParser.GetDeviceInfo<bool>(strDisplayName, CDeviceFeatureParser.DeviceFeature.CHANGE_FILTER_NAME);
            if (bIsChangeFilterName)
            {
                CAVerDebug.Log("[TestIni][UpdateDeviceName] bIsChangeFilterName = {0}", bIsChangeFilterName);
                string strOriPort1Name = Singleton.FeatureParser.GetDeviceInfo<string>(strDisplayName, CDeviceFeatureParser.DeviceFeature.ORI_PORT1_NAME);
                CAVerDebug.Log("[TestIni][UpdateDeviceName] strOriPort1Name = {0}", strOriPort1Name);
                string strOriPort2Name = Singleton.FeatureParser.GetDeviceInfo<string>(strDisplayName, CDeviceFeatureParser.DeviceFeature.ORI_PORT2_NAME);
                CAVerDebug.Log("[TestIni][UpdateDeviceName] strOriPort2Name = {0}", strOriPort2Name);

                string strPortDeviceName = string.Empty;
                // Port 1 is tested first, so a name containing both original port names maps to
                // the port 1 replacement.
                if (strDeviceName.Contains(strOriPort1Name))
                {
                    strPortDeviceName = Singleton.FeatureParser.GetDeviceInfo<string>(strDisplayName, CDeviceFeatureParser.DeviceFeature.PORT1_NAME);
                }
                else if (strDeviceName.Contains(strOriPort2Name))
                {
                    strPortDeviceName = Singleton.FeatureParser.GetDeviceInfo<string>(strDisplayName, CDeviceFeatureParser.DeviceFeature.PORT2_NAME);
                }

                if (!string.IsNullOrEmpty(strPortDeviceName))
                {
                    bRsult = true;
                    strDeviceName = strPortDeviceName;
                }
            }

            return bRsult;
        }
        #endregion
    }
}
