/*
 * Provides the capture device's shared control surface: a set of virtual defaults plus a state
 * machine that moves the device between blank, preview, record, stream, live-editing and
 * time-shift modes. Most audio, merge and image operations here only return false (or a failure
 * code), so they report nothing until a subclass overrides them. Other methods forward to one of
 * three controller fields, m_objSingleCtrl, m_objSinkCtrl or m_objSrcCtrl, and fail quietly when
 * that controller is null. ChangeState replaces or reuses the state object in m_objState, which
 * every state is built from, together with m_objDeviceInfo and the controllers, and initializes it
 * with m_unPipeID. After a successful change it posts a GRAPH_READY event and then adjusts PIP
 * callbacks, the LED and the network and multi-stream timers. UninitState stops and tears down the
 * current state object, and the sink-parameter setters at the end write single fields through
 * SetSinkManagerParam.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Controllayer.CapDevice.State;
using Controllayer.ComInterop;
using Controllayer.GraphManagerParam;
using Controllayer.StateParam;

using InfoTracker;
namespace Controllayer.CapDevice
{
    abstract partial class CCapDevice
    {
        #region Method
        #region CCapDevice
        #region virtual
        #region Audio

        #region GetAudioMixerExternalSource
        /// <summary>
        /// The base version returns false and leaves unSource exactly as the caller passed it, so
        /// callers must check the return value before reading the source.
        /// </summary>
        public virtual bool GetAudioMixerExternalSource(ref AVER_AUDIOMIX_EXTERNAL_SOURCE unSource)
        {
            return false;
        }
        #endregion GetAudioMixerExternalSource

        #region CheckAudioInDevice
        /// <summary>
        /// The base version returns false without touching unAudioInDetected; only an override can
        /// report a detected audio input.
        /// </summary>
        public virtual bool CheckAudioInDevice(ref uint unAudioInDetected)
        {
            return false;
        }
        #endregion CheckAudioInDevice

        #endregion Audio

        #region ImageProcess

        #region MergeVideoSample
        /// <summary>
        /// The base version ignores both the stream description and the pbData pointer and returns
        /// false, so nothing is merged unless a subclass overrides it.
        /// </summary>
        public virtual bool MergeVideoSample(GraphManagerLib.AV_VIDEO_STREAM VideoStream, IntPtr pbData)
        {
            return false;
        }
        #endregion MergeVideoSample

        #region MergeImageSample
        /// <summary>
        /// bIsAfterGraphIsReady defaults to false; the base version ignores it and returns false.
        /// </summary>
        public virtual bool MergeImageSample(GraphManagerLib.AV_VIDEO_STREAM VideoStream, bool bIsAfterGraphIsReady = false)
        {
            return false;
        }
        #endregion MergeImageSample

        #region GetTextFontSize
        /// <summary>
        /// The base version returns false and leaves unWidth and unHeight unchanged, so callers
        /// that read them without checking the return value see their own initial values.
        /// </summary>
        public virtual bool GetTextFontSize(long hFont, string strText, ref uint unWidth, ref uint unHeight)
        {
            return false;
        }
        #endregion GetTextFontSize

        #region MergeTextMarquee
        /// <summary>
        /// The base version returns false; bDeleteFont has no effect here.
        /// </summary>
        public virtual bool MergeTextMarquee(GraphManagerLib.AV_MARQUEEINFO MarqueeInfo, bool bDeleteFont)
        {
            return false;
        }
        #endregion MergeTextMarquee

        #endregion ImageProcess
        #region Merge

        #region MergeAudioSample
        /// <summary>
        /// The base version returns false for every audio stream passed in.
        /// </summary>
        public virtual bool MergeAudioSample(GraphManagerLib.AV_AUDIO_STREAM AudioStream)
        {
            return false;
        }
        #endregion MergeAudioSample

        #region SetMergeVideoInfo
        /// <summary>
        /// The base version returns false without storing the video stream description.
        /// </summary>
        public virtual bool SetMergeVideoInfo(GraphManagerLib.AV_VIDEO_STREAM VideoInfo)
        {
            return false;
        }
        #endregion SetMergeVideoInfo

        #region GetErrorAudioDevice
        /// <summary>
        /// The base version returns false and leaves both AudioInfo and bHasErrorDev as the caller
        /// passed them.
        /// </summary>
        public virtual bool GetErrorAudioDevice(ref GraphManagerLib.AV_AUDIO_DATA AudioInfo, ref bool bHasErrorDev)
        {
            return false;
        }
        #endregion GetErrorAudioDevice

        #region SetMergeAudioInfo
        /// <summary>
        /// The base version returns false whatever the merge and PTS-jump flags are.
        /// </summary>
        public virtual bool SetMergeAudioInfo(GraphManagerLib.AV_AUDIO_DATA AudioInfo, bool bMerge, bool bFixAudioPtsJump)
        {
            return false;
        }
        #endregion SetMergeAudioInfo

        #region SetVideoStreamPriority
        /// <summary>
        /// The base version returns false; bIsImage defaults to false and is ignored.
        /// </summary>
        public virtual bool SetVideoStreamPriority(uint unStreamID, uint unPriorityID, bool bIsImage = false)
        {
            return false;
        }
        #endregion SetVideoStreamPriority

        #region GetVideoStreamPriority
        /// <summary>
        /// The base version returns false and leaves unPriorityID unchanged.
        /// </summary>
        public virtual bool GetVideoStreamPriority(uint unStreamID, ref uint unPriorityID)
        {
            return false;
        }
        #endregion GetVideoStreamPriority

        #endregion Merge
        #region SwitchParentWindow
        /// <summary>
        /// The base version returns false and leaves the window untouched; eMode defaults to
        /// UNCHANGE and bReset to false.
        /// </summary>
        public virtual bool SwitchParentWindow(IntPtr pWindowHwnd, GraphManagerLib.AV_RECT rc, EVR_SWITCH_MODE eMode = EVR_SWITCH_MODE.UNCHANGE, bool bReset = false)
        {
            return false;
        }
        #endregion SwitchParentWindow

        #region OpenPropertyPage
        /// <summary>
        /// The base version returns false and opens no property page.
        /// </summary>
        public virtual bool OpenPropertyPage(GraphManagerLib.AVER_PROPERTY_PAGE_TYPE ePageType, IntPtr pHandle)
        {
            return false;
        }
        #endregion OpenPropertyPage

        #region SetSmartCamParameter
        /// <summary>
        /// Unlike the bool stubs, the base version reports failure as UNKNOWN_FAILED, so callers
        /// compare against an error code instead of testing a bool.
        /// </summary>
        public virtual GraphManagerLib.DDD_ERROR_CODE SetSmartCamParam(bool bEnable, uint unStreamID, GraphManagerLib.DDD_BKREMOVE_QUALITY eQuality, GraphManagerLib.DDD_BKREMOVE_ALGORITHM eMode, int nSmoothLevel, bool bAutoDetect = true)
        {
            return GraphManagerLib.DDD_ERROR_CODE.UNKNOWN_FAILED;
        }
        #endregion SetSmartCamParameter

        #region SetChromaKeyParam
        /// <summary>
        /// The base version returns false; the defaults of 20 for smooth range and 10 for spill
        /// only take effect in an override.
        /// </summary>
        public virtual bool SetChromaKeyParam(uint unStreamId, uint unTransparency, uint unKeyColor, uint unOffset, uint unSmoothRange = 20, uint unSpill = 10)
        {
            return false;
        }
        #endregion SetChromaKeyParam

        /// <summary>
        /// Asks the sink controller, for each graph id from 0 to nMaxGraphID - 1, whether a frame
        /// dropped during recording, and stops at the first drop. For example, with nMaxGraphID 3
        /// and a drop on graph 1, graphs 0 and 1 are queried and graph 2 is never asked. With
        /// nMaxGraphID 0 or less, or with no sink controller, nothing is queried.
        /// </summary>
        public virtual bool CheckMultiStreamFrameState(int nMaxGraphID, out bool _bIsDrop)
        {
            bool bReturn = false;
            CAVerDebug.Log("+ DeviceAction={0}");
            // An out parameter must be assigned on every path; setting it false first gives the
            // no-sink and no-drop cases a defined answer.
            _bIsDrop = false;
            if (m_objSinkCtrl != null)
            {
                for (int i = 0; i < nMaxGraphID; i++)
                {
                    // Receives the per-graph answer; only a true value is copied into _bIsDrop, so
                    // once set it stays true.
                    bool _bIsDrop_Inside = false;
                    m_objSinkCtrl.IsFrameDropDuringRecord(i, out _bIsDrop_Inside);
                    if (_bIsDrop_Inside)
                    {
                        _bIsDrop = true;
                        break;
                    }
                }
            }
            CAVerDebug.Log("-");
            return bReturn;
        }
        #region RepaintEVRVideo
        /// <summary>
        /// Prefers the single controller; only when that is null does the repaint go to the sink
        /// controller. The result is whatever the chosen controller returns.
        /// </summary>
        public virtual bool RepaintEVRVideo()
        {
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.RepaintEVRVideo();
            }
            else
            {
                bReturn = this.m_objSinkCtrl.RepaintEVRVideo();
            }
            return bReturn;
        }
        #endregion RepaintEVRVideo

        #region SetMirrorCommand
        /// <summary>
        /// Only the single controller handles mirror commands; without one the method returns false
        /// and sends nothing.
        /// </summary>
        public virtual bool SetMirrorCommand( GraphManagerLib.AVER_MIRROR_COMMAND eCommand)
        {
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.SetMirrorCommand(eCommand);
            }
            
            return bReturn;
        }
        #endregion SetMirrorCommand

        #region SetMirrorStatus
        /// <summary>
        /// Same pattern as SetMirrorCommand: the status is forwarded only to the single controller,
        /// otherwise the result is false.
        /// </summary>
        public virtual bool SetMirrorStatus(GraphManagerLib.AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.SetMirrorStatus(eStatus);
            }

            return bReturn;
        }
        #endregion SetMirrorStatus

        #region ClipVideoImage
        /// <summary>
        /// Passes the clip rectangle together with the mirror status in one call to the single
        /// controller; without one nothing is clipped and the result is false.
        /// </summary>
        public virtual bool ClipVideoImage(InfoTracker.RECT rect, GraphManagerLib.AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.ClipVideoImage(rect, eStatus);
            }
            return bReturn;
        }
        #endregion ClipVideoImage

        #region GetDefaultLedStatus
        /// <summary>
        /// Returns false when there is no single controller; in that case eLedStatus still holds
        /// the preset rainbow value, so callers must check the return value before trusting the
        /// status.
        /// </summary>
        public virtual bool GetDefaultLedStatus(out GraphManagerLib.AVER_DEFAULT_LED_STATUS eLedStatus, GraphManagerLib.AVER_LED_SETTING_TYPE type)
        {
            // The out parameter has to be assigned before the null check can skip the call, which
            // is why a concrete enum value is written first.
            eLedStatus = GraphManagerLib.AVER_DEFAULT_LED_STATUS.AVER_DEFAULT_RAINBOW_FLASH_1x_PERIOD;
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.GetDefaultLedStatus(out eLedStatus, type);
            }
            return bReturn;
        }
        #endregion GetDefaultLedStatus

        #region SetDefaultLedStatus
        /// <summary>
        /// Forwards the default LED setting to the single controller; returns false when there is
        /// none.
        /// </summary>
        public virtual bool SetDefaultLedStatus(GraphManagerLib.AVER_DEFAULT_LED_STATUS eLedStatus, GraphManagerLib.AVER_LED_SETTING_TYPE type)
        {
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.SetDefaultLedStatus(eLedStatus, type);
            }
            return bReturn;
        }
        #endregion SetDefaultLedStatus

        #region SetApLoadLedStatus
        /// <summary>
        /// Same forwarding pattern as SetDefaultLedStatus, but calls the controller's
        /// SetApLoadLedStatus.
        /// </summary>
        public virtual bool SetApLoadLedStatus(GraphManagerLib.AVER_DEFAULT_LED_STATUS eLedStatus, GraphManagerLib.AVER_LED_SETTING_TYPE type )
        {
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.SetApLoadLedStatus(eLedStatus, type);
            }
            return bReturn;
        }
        #endregion SetApLoadLedStatus

        #region SetPTZParameter
        /// <summary>
        /// Passes zoom, horizontal and vertical levels through unchanged, with no range checking
        /// here; returns false without a single controller.
        /// </summary>
        public virtual bool SetPtzParameter(int nZoomLevel, int nHorizontalLevel, int nVerticalLevel)
        {
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.SetPtzParameter(nZoomLevel, nHorizontalLevel, nVerticalLevel);
            }
            return bReturn;
        }
        #endregion SetPTZParameter

        #region GetSerialNumber
        /// <summary>
        /// strSerialNum is filled only by the single controller; with none it keeps the caller's
        /// value and the result is false.
        /// </summary>
        public virtual bool GetSerialNumber(string strDisplayName, ref string strSerialNum)
        {
            bool bReturn = false;
            if (null != m_objSingleCtrl)
            {
                bReturn = m_objSingleCtrl.GetSerialNumber(strDisplayName, ref strSerialNum);
            }
            return bReturn;
        }
        #endregion GetSerialNumber

        #region GetFWVersion
        /// <summary>
        /// The base version returns false and leaves nVersion unchanged.
        /// </summary>
        public virtual bool GetFWVersion(ref int nVersion)
        {
            return false;
        }
        #endregion GetFWVersion

        #region GetWaveSampleStrength
        /// <summary>
        /// Uses the source controller, not the sink. m_objSrcCtrl can be replaced by the
        /// live-editing branches of ChangeState, so the strength comes from whichever controller is
        /// current. Without one, nSampleStrength is untouched.
        /// </summary>
        public virtual bool GetWaveSampleStrength(ref int nSampleStrength)
        {
            bool bReturn = false;
            if (null != m_objSrcCtrl)
            {
                bReturn = m_objSrcCtrl.GetSampleStrength(ref nSampleStrength);
            }
            return bReturn;
        }
        #endregion GetWaveSampleStrength

        #region CaptureImagePath
        /// <summary>
        /// Hands the path straight to the sink controller's CaptureImage, without checking it here;
        /// returns false without a sink controller.
        /// </summary>
        public virtual bool CaptureImagePath(string strPath)
        {
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                bReturn = m_objSinkCtrl.CaptureImage(strPath);
            }
            return bReturn;
        }
        #endregion CaptureImagePath

        #region GetPipVideoMixrInstance
        /// <summary>
        /// nPipInstance is written only by the sink controller; with none the caller's pointer
        /// value comes back unchanged alongside false.
        /// </summary>
        public virtual bool GetPipVideoMixrInstance(ref IntPtr nPipInstance)
        {
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                bReturn = m_objSinkCtrl.GetPipVideoMixrInstance(ref nPipInstance);
            }
            return bReturn;
        }
        #endregion GetPipVideoMixrInstance

        #region GetPipAudioMixrInstance
        /// <summary>
        /// Audio counterpart of GetPipVideoMixrInstance, with the same behavior when the sink
        /// controller is null.
        /// </summary>
        public virtual bool GetPipAudioMixrInstance(ref IntPtr nPipInstance)
        {
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                bReturn = m_objSinkCtrl.GetPipAudioMixrInstance(ref nPipInstance);
            }
            return bReturn;
        }
        #endregion GetPipAudioMixrInstance

        #region GetMergeVideoInfo
        /// <summary>
        /// The base version returns false and leaves all seven reference parameters as passed.
        /// </summary>
        public virtual bool GetMergeVideoInfo(ref uint nPixelFormat, ref uint nColorSpace, ref uint nWidth, ref uint nHeight, ref uint nStride, ref int bUpdown, ref uint nMaxMetadataLuminance)
        {
            return false;
        }
        #endregion GetMergeVideoInfo

        #region SetNewVideoOverlayInfo
        /// <summary>
        /// The base version returns false and ignores the new width and height.
        /// </summary>
        public virtual bool SetNewVideoOverlayInfo(long lNewWidth, long lNewHeight)
        {
            return false;
        }
        #endregion SetNewVideoOverlayInfo

        #region bIsPtzAvailable
        /// <summary>
        /// The base version reports that PTZ is not available.
        /// </summary>
        public virtual bool bIsPtzAvailable()
        {
            return false;
        }
        #endregion bIsPtzAvailable

        #region HasIndividualAudio
        /// <summary>
        /// The base version reports no individual audio.
        /// </summary>
        public virtual bool HasIndividualAudio()
        {
            return false;
        }
        #endregion HasIndividualAudio

        #region RefreshParameter
        /// <summary>
        /// The base version does nothing.
        /// </summary>
        public virtual void RefreshParameter()
        {
        }
        #endregion RefreshParameter

        #region IsDiskBufferFullWhenRecording
        /// <summary>
        /// bIsBufferFull is written only when the sink call succeeds. For example, if the caller
        /// passes true and the sink call fails, bIsBufferFull is still true and the method returns
        /// false, so the return value decides whether the flag means anything.
        /// </summary>
        public virtual bool IsDiskBufferFullWhenRecording(ref bool bIsBufferFull)
        {
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                bool bIsFull = false;
                bReturn = m_objSinkCtrl.IsDiskBufferFullWhenRecording(out bIsFull);
                if (bReturn)
                {
                    bIsBufferFull = bIsFull;
                }
            }
            return bReturn;
        }
        #endregion IsDiskBufferFullWhenRecording

        #region ReRunSubAudioPreviewGraph
        /// <summary>
        /// Forwards to the sink controller; returns false when it is null.
        /// </summary>
        public virtual bool ReRunSubAudioPreviewGraph()
        {
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                bReturn = m_objSinkCtrl.ReRunSubAudioPreviewGraph();
            }
            return bReturn;
        }
        #endregion ReRunSubAudioPreviewGraph

        #region StopVideoRenderPresent
        /// <summary>
        /// bStop is passed through unchanged to the sink controller.
        /// </summary>
        public virtual bool StopVideoRenderPresent(bool bStop)
        {
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                bReturn = m_objSinkCtrl.StopVideoRenderPresent(bStop);
            }
            return bReturn;
        }
        #endregion StopVideoRenderPresent

        #region IsDesktopAudioUsed
        /// <summary>
        /// bUsed is filled by the sink controller through ref; with no controller it keeps its
        /// incoming value.
        /// </summary>
        public virtual bool IsDesktopAudioUsed(ref bool bUsed)
        {
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                bReturn = m_objSinkCtrl.IsDesktopAudioUsed(ref bUsed);
            }
            return bReturn;
        }
        #endregion IsDesktopAudioUsed

        #region GetScreenCaptureProcessInfo
        /// <summary>
        /// The base version returns false and leaves the list reference unchanged.
        /// </summary>
        public virtual bool GetScreenCaptureProcessInfo(ref List<DTVCAP_PRCSINFO> listPrcsInfo)
        {
            return false;
        }
        #endregion GetScreenCaptureProcessInfo

        #region ResetGraph
        /// <summary>
        /// The base version returns false; bIsVideo defaults to true and is ignored.
        /// </summary>
        public virtual bool ResetGraph(PREVIEW_PARAM objPreviewParam, bool bIsVideo = true)
        {
            return false;
        }
        #endregion ResetGraph
        #endregion virtual
        #region protected
        #region ChangeState
        /// <summary>
        /// Moves the device to eState. Depending on the previous state, it either toggles flags on
        /// the existing state object, or tears it down and builds a new one whose InitState gets
        /// objGraphParam and m_unPipeID. On success it records the previous state and posts
        /// GRAPH_READY. Whatever the result, it then updates the LED (unless _bSetLEDStatus is
        /// false) and switches the network and multi-stream timers. Some branches call ChangeState
        /// recursively, so a single call can post several GRAPH_READY events.
        /// </summary>
        public virtual bool ChangeState(DeviceState eState, object objGraphParam = null, bool _bSetLEDStatus = true)
        {
            CAVerDebug.Log("[DevXXX] +");
            bool bReturn = false;

            // Requesting the current state is a no-op that returns true at once, skipping the
            // event, LED and timer steps. The two live-editing states are excluded because
            // re-entering them runs an action, such as an export or a stop.
            if (null != m_objState && m_objState.State == eState && eState != DeviceState.LIVE_EDITING_EXPORT_STATE && eState != DeviceState.LIVE_EDITING_STATE)
            {
                return true;
            }

            // NULL_STATE stands for "no state object yet"; each branch compares ePreState to
            // decide between reusing the current object and building a new one.
            DeviceState ePreState = DeviceState.NULL_STATE;
            if (null != m_objState)
            {
                ePreState = m_objState.State;
            }

            // Set by branches that reuse the existing state object, and by some that build one.
            // The PIP re-link step after the switch runs only when it stays false, for example
            // when preview is entered from blank.
            bool bIsDevInited = false;

            switch (eState)
            {
                #region Blank_State
                // Recording and live-editing-live are first dropped to preview, and stream to
                // stream preview, by recursive calls. Each of those calls posts its own
                // GRAPH_READY and LED update before the blank state is built.
                case DeviceState.BLANK_STATE:

                    if (null != m_objState)
                    {
                        if (m_objState.State == DeviceState.RECORD_STATE ||
                            m_objState.State == DeviceState.LIVE_EDITING_LIVE_STATE)
                        {
                            ChangeState(DeviceState.PREVIEW_STATE);
                        }
                    }

                    #region Bug-fix [8074],[8125],[11654] : If USB input is H.264 then can't stop graph.
                    // Re-reads m_objState because the recursive call above may already have
                    // replaced it.
                    if (null != m_objState)
                    {
                        if (m_objState.State == DeviceState.STREAM_STATE)
                        {
                            ChangeState(DeviceState.STREAM_PREVIEW_STATE);
                        }
                    }
                    #endregion
                    CAVerDebug.Log("[DevXXX] Blank_State");
                    // Disposing the graph-check timers first stops their callbacks before
                    // UninitState tears the graph down; nulling them lets later code test for
                    // their absence.
                    if (null != m_timerCheckGraph)
                    {
                        m_timerCheckGraph.Dispose();
                        m_timerCheckGraph = null;
                    }
                    if (null != m_timerCheckSbeGraph)
                    {
                        m_timerCheckSbeGraph.Dispose();
                        m_timerCheckSbeGraph = null;
                    }
                    CAVerDebug.Log("[DevXXX] + UninitState");
                    UninitState();
                    CAVerDebug.Log("[DevXXX] - UninitState");
                    CAVerDebug.Log("[DevXXX] + InitState");
                    // The blank state gets the same device info and controllers as every other
                    // state; when InitState fails, its reserve value becomes lOccupiedErrorCode,
                    // and on success that code is left as it was.
                    m_objState = new CDStateBlank(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                    if (null != m_objState)
                    {
                        long lReserve = 0;
                        bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                        if (!bReturn)
                        {
                            lOccupiedErrorCode = lReserve;
                        }
                    }
                    CAVerDebug.Log("[DevXXX] - InitState");

                    CAVerDebug.Log("[DevXXX] - Blank_State");

                    break;
                #endregion
                #region Preview_State
                // Three paths. Coming from stream preview, the running CDStatePreview only has
                // StreamPreviewMode cleared. Coming from blank, the blank object is uninitialized
                // and a new preview is created with the PIP flag and initialized. From anything
                // else, the old object is uninitialized and replaced by a preview that gets no
                // InitState call here.
                case DeviceState.PREVIEW_STATE:
                    CAVerDebug.Log("[DevXXX] + Preview_State");

                    if (ePreState == DeviceState.STREAM_PREVIEW_STATE)
                    {
                        // The cast relies on the current object being a CDStatePreview; within
                        // this method STREAM_PREVIEW_STATE is only assigned to one.
                        CDStatePreview objState = (CDStatePreview)m_objState;
                        objState.StreamPreviewMode = false;
                        bReturn = true;
                        bIsDevInited = true;
                    }
                    else if (ePreState == DeviceState.BLANK_STATE)
                    {
                        CAVerDebug.Log("[DevXXX] + UninitState");
                        // This calls the state object's own UninitState, not the class method, so
                        // the STOP action and PIP callback shutdown done in CCapDevice.UninitState
                        // are not run on this path.
                        bReturn = m_objState.UninitState(null);
                        CAVerDebug.Log("[DevXXX] - UninitState");
                        CAVerDebug.Log("[DevXXX] + InitState");
                        m_objState = new CDStatePreview(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        CDStatePreview objState = (CDStatePreview)m_objState;
                        // The PIP flag is copied before InitState so the new preview is
                        // initialized in the current PIP mode.
                        objState.PIPMode = m_bIsPIPMode;
                        if (null != m_objState)
                        {
                            long lReserve = 0;
                            bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                            if (!bReturn)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                        CAVerDebug.Log("[DevXXX] + InitState");
                    }
                    else
                    {
                        // For example, coming from RECORD_STATE, the record object is
                        // uninitialized with a null argument and replaced. bReturn here is the old
                        // object's UninitState result, since no InitState follows.
                        CAVerDebug.Log("[DevXXX] + UninitState");
                        bReturn = m_objState.UninitState(null);
                        CAVerDebug.Log("[DevXXX] - UninitState");
                        m_objState = new CDStatePreview(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        if (null != m_objState)
                        {
                            CDStatePreview objState = (CDStatePreview)m_objState;
                            objState.StreamPreviewMode = false;
                        }
                        bIsDevInited = true;
                    }

                    // The State property is assigned only on success, so a failed preview change
                    // does not claim PREVIEW_STATE.
                    if (bReturn)
                    {
                        m_objState.State = eState;
                    }
                    CAVerDebug.Log("[DevXXX] - Preview_State");
                    break;
                #endregion
                #region Record_State
                // Re-entering record is reported as success without touching the graph; otherwise
                // the current object is replaced directly by a record state and initialized.
                case DeviceState.RECORD_STATE:

                    if (ePreState == DeviceState.RECORD_STATE)
                    {
                        bReturn = true;
                    }
                    else
                    {
                        m_objState = new CDStateRecord(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        if (null != m_objState)
                        {
                            long lReserve = 0;
                            bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                            if (!bReturn)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                        if (bReturn)
                        {
                            m_objState.State = eState;
                        }
                        bIsDevInited = true;
                    }

                    break;
                #endregion
                #region Stream_State
                // Same pattern as record: staying in stream succeeds immediately, and any other
                // origin builds and initializes a CDStateStream.
                case DeviceState.STREAM_STATE:
                    if (ePreState == DeviceState.STREAM_STATE)
                    {
                        bReturn = true;
                    }
                    else
                    {
                        m_objState = new CDStateStream(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        if (null != m_objState)
                        {
                            long lReserve = 0;
                            bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                            if (!bReturn)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                        if (bReturn)
                        {
                            m_objState.State = eState;
                        }
                        bIsDevInited = true;
                    }

                    break;
                #endregion
                #region STREAM_PREVIEW_STATE
                // Mirror image of the preview branch. From preview, the same object only gets
                // StreamPreviewMode set. From blank, the class-level UninitState runs before a new
                // preview is initialized. Otherwise, the old object is uninitialized with an
                // encoder count and replaced by a stream-preview object.
                case DeviceState.STREAM_PREVIEW_STATE:
                    CAVerDebug.Log("[DevXXX] + STREAM_PREVIEW_STATE");
                  
                    if (ePreState == DeviceState.PREVIEW_STATE)
                    {
                        CDStatePreview objState = (CDStatePreview)m_objState;
                        objState.StreamPreviewMode = true;
                        bReturn = true;
                        bIsDevInited = true;
                    }
                    else if (ePreState == DeviceState.BLANK_STATE)
                    {
                        CAVerDebug.Log("[DevXXX] + UninitState");
                        // Unlike the preview-from-blank path, this uses the class UninitState,
                        // which also stops the rebuild timer, the graph and the PIP callbacks.
                        bReturn = UninitState();
                        CAVerDebug.Log("[DevXXX] - UninitState");
                        CAVerDebug.Log("[DevXXX] + InitState");
                        m_objState = new CDStatePreview(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        CDStatePreview objState = (CDStatePreview)m_objState;
                        objState.PIPMode = m_bIsPIPMode;
                        if (null != m_objState)
                        {
                            long lReserve = 0;
                            bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                            if (!bReturn)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                        CAVerDebug.Log("[DevXXX] + InitState");
                    }
                    else
                    {
                        CAVerDebug.Log("[DevXXX] + UninitState");
                        // The encoder count is taken from the parameter when one is given: a
                        // CPREVIEW_STATE_PARAM with nMultiStreamEncoderCount 2 passes 2, and a
                        // null parameter passes 0.
                        CPREVIEW_STATE_PARAM pTempObj = objGraphParam as CPREVIEW_STATE_PARAM;
                        if (null != objGraphParam)
                        {
                            bReturn = m_objState.UninitState(pTempObj.nMultiStreamEncoderCount);
                        }
                        else
                        {
                            bReturn = m_objState.UninitState(0);
                        }
                        CAVerDebug.Log("[DevXXX] - UninitState");
                        m_objState = new CDStatePreview(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        if (null != m_objState)
                        {
                            CDStatePreview objState = (CDStatePreview)m_objState;
                            objState.StreamPreviewMode = true;
                        }
                        bIsDevInited = true;
                    }

                    if (bReturn)
                    {
                        m_objState.State = eState;
                    }
                    CAVerDebug.Log("[DevXXX] - Stream_Preview_State");
                    break;
                #endregion
                #region LIVE_EDITING_STATE
                // If the current object is already a CDStateLiveEditing, the previous sub-state
                // and the parameter type decide what happens. Otherwise a new live-editing state
                // is created and initialized.
                case DeviceState.LIVE_EDITING_STATE:

                    if (m_objState.GetType() == typeof(CDStateLiveEditing))
                    {
                        // With a PREVIEW_PARAM, leaving the live sub-state only clears LiveState.
                        // Leaving export, or any call whose nStopExportLiveEditingMode is 3,
                        // passes that mode to ChangeActionToTimeShiftRecordorStopRecord with -1
                        // for both times and bStopNow converted to bool.
                        if (objGraphParam is PREVIEW_PARAM)
                        {
                            PREVIEW_PARAM pObj = (PREVIEW_PARAM)objGraphParam;
                            CDStateLiveEditing objSate = (CDStateLiveEditing)m_objState;
                            if ((int)DeviceState.LIVE_EDITING_LIVE_STATE == (int)ePreState)
                            {
                                objSate.LiveState = false;
                            }
                            else if ((int)DeviceState.LIVE_EDITING_EXPORT_STATE == (int)ePreState ||
                                3 == pObj.nStopExportLiveEditingMode)
                            {
                                bReturn = objSate.ChangeActionToTimeShiftRecordorStopRecord(pObj.nStopExportLiveEditingMode, -1, -1, 0, Convert.ToBoolean(pObj.bStopNow));
                            }
                            else
                            {
                                bReturn = true;
                            }
                            bIsDevInited = true;
                        }
                        else
                        {
                            // Without a PREVIEW_PARAM, the parameter itself is converted with
                            // Convert.ToBoolean, so a null parameter converts to false, and mode 0
                            // is used for the stop.
                            CDStateLiveEditing objSate = (CDStateLiveEditing)m_objState;
                            if ((int)DeviceState.LIVE_EDITING_LIVE_STATE == (int)ePreState)
                            {
                                objSate.LiveState = false;
                            }
                            else if ((int)DeviceState.LIVE_EDITING_EXPORT_STATE == (int)ePreState)
                            {
                                bReturn = objSate.ChangeActionToTimeShiftRecordorStopRecord(0, -1, -1, 0, Convert.ToBoolean(objGraphParam));
                            }
                            else
                            {
                                bReturn = true;
                            }
                            bIsDevInited = true;
                        }
                    }
                    else
                    {
                        m_objState = new CDStateLiveEditing(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        if (null != m_objState)
                        {
                            long lReserve = 0;
                            bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                            if (!bReturn)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                    }

                    // On success the state is stamped, and the live-editing object's source
                    // controller is copied back into m_objSrcCtrl, so later source calls such as
                    // GetWaveSampleStrength use it.
                    if (bReturn)
                    {
                        m_objState.State = eState;
                        CDStateLiveEditing objSate = (CDStateLiveEditing)m_objState;
                        objSate.GetSourceControl(ref m_objSrcCtrl);
                        bIsDevInited = true;
                    }

                    break;
                #endregion
                #region LIVE_EDITING_EXPORT_STATE
                // Without a LIVE_EDIT_PARAM, a default one is used. Export proceeds only from live
                // editing, from live-editing-live, or from export again with nCommandMode 1 or 2;
                // any other origin leaves bReturn false and changes nothing.
                case DeviceState.LIVE_EDITING_EXPORT_STATE:

                    LIVE_EDIT_PARAM objSource = new LIVE_EDIT_PARAM();
                    if (objGraphParam is LIVE_EDIT_PARAM)
                    {
                        objSource = (LIVE_EDIT_PARAM)objGraphParam;
                    }
                    if (DeviceState.LIVE_EDITING_STATE == ePreState ||
                        DeviceState.LIVE_EDITING_LIVE_STATE == ePreState ||
                        (DeviceState.LIVE_EDITING_EXPORT_STATE == ePreState && (objSource.nCommandMode == 1 || objSource.nCommandMode == 2)))
                    {
                        CDStateLiveEditing objState = (CDStateLiveEditing)m_objState;

                        long lStartTime = 0;
                        long lStopTime = -1;
                        IntPtr pCallBackWnd = objSource.pCallBackWnd;

                        // The export target goes into the state's profile, which is cast to
                        // CTIMESHIFT_STATE_PARAM, so the profile must be of that type here.
                        objState.bIsExportMP4 = objSource.bIsMP4;
                        ((CTIMESHIFT_STATE_PARAM)objState.Profile).strFilePath = objSource.strPath;
                        ((CTIMESHIFT_STATE_PARAM)objState.Profile).strFileName = objSource.strFileName;


                        // A stop time of zero or less means "export from now": the start becomes
                        // the current playback position and the stop stays -1. For example,
                        // lStartTime 100 and lStopTime 500 are both used as given, while lStopTime
                        // 0 gives start = current position and stop = -1.
                        if (objSource.lStopTime <= 0)
                        {
                            bReturn = GetCurrentPosition(ref lStartTime);
                            // A position failure is only logged; bReturn is overwritten by the
                            // export call below, which then uses a start time of 0.
                            if (!bReturn)
                            {
                                CAVerDebug.Log("[GetCurrentPosition] return Fail.");
                            }
                        }
                        else
                        {
                            lStartTime = objSource.lStartTime;
                            lStopTime = objSource.lStopTime;
                            pCallBackWnd = objSource.pCallBackWnd;
                        }
                        if (objSource.bIsMP4)
                        {
                            // The export list is converted for the state object only for MP4
                            // exports.
                            objState.ExportListToPtr(objSource.listExport);
                        }
                        // Both times, including the stop time, are passed through UpdateStartTime
                        // before the export action.
                        lStartTime = objState.UpdateStartTime(lStartTime);
                        lStopTime = objState.UpdateStartTime(lStopTime);
                        // IntPtr.ToInt32 throws OverflowException on a 64-bit process if the
                        // handle value exceeds the Int32 range.
                        bReturn = objState.ChangeActionToTimeShiftRecordorStopRecord(objSource.nCommandMode, lStartTime, lStopTime, pCallBackWnd.ToInt32());

                        bIsDevInited = true;
                    }
                    if (bReturn)
                    {
                        m_objState.State = eState;
                    }
                    break;
                #endregion
                #region LIVE_EDITING_LIVE_STATE
                // If live editing is already active, LiveState is set and playback is moved to the
                // end: the duration and the current position are read, and the method returns
                // false immediately if either fails, skipping the event, LED and timer steps.
                // Otherwise a new live-editing state is built.
                case DeviceState.LIVE_EDITING_LIVE_STATE:
                    if (m_objState.GetType() == typeof(CDStateLiveEditing))
                    {
                        CDStateLiveEditing objState = (CDStateLiveEditing)m_objState;
                        if (null != objState)
                        {
                            objState.LiveState = true;

                            // BIG-58[04] - bug fixed. Sometime, can't live by GraphManagerProj because still in edit mode.
                            //
                            // In this case, try to get current position then set to the end.

                            long lDepenTotalTime = 0;
                            bReturn = GetDuration(ref lDepenTotalTime);
                            if (!bReturn)
                            {
                                CAVerDebug.Log("GetDuration is Fail.");
                                return false;
                            }

                            long lCurPos = 0;
                            bReturn = GetCurrentPosition(ref lCurPos);
                            if (!bReturn)
                            {
                                CAVerDebug.Log("GetCurrentPosition is Fail.");
                                return false;
                            }

                            // Equal position and duration is only logged; the seek to the end
                            // below is issued in every case.
                            if (lCurPos == lDepenTotalTime)
                            {
                                CAVerDebug.Log("CurrentPos == Duration");
                            }

                            // A failed seek is logged and leaves bReturn false, so the state is
                            // not stamped and no GRAPH_READY is posted.
                            bReturn = SetCurrentPosition(lDepenTotalTime, false);
                            if (!bReturn)
                            {
                                CAVerDebug.Log("SetCurrentPosition is Fail.");
                            }
                        }
                        bIsDevInited = true;
                    }
                    else
                    {
                        // From blank, a recursive change to preview runs first; then the new
                        // live-editing object gets LiveState true before InitState is called.
                        if (ePreState == DeviceState.BLANK_STATE)
                        {
                            ChangeState(DeviceState.PREVIEW_STATE);
                        }
                        m_objState = new CDStateLiveEditing(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        if (null != m_objState)
                        {
                            CDStateLiveEditing objState = (CDStateLiveEditing)m_objState;
                            objState.LiveState = true;
                            long lReserve = 0;
                            bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                            if (!bReturn)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                    }

                    if (bReturn)
                    {
                        m_objState.State = eState;
                        CDStateLiveEditing objSate = (CDStateLiveEditing)m_objState;
                        objSate.GetSourceControl(ref m_objSrcCtrl);
                    }
                    break;
                #endregion
                #region TimeShift_state
                // With an existing time-shift object: leaving the live sub-state clears LiveState
                // and issues RUN, storing the reserve code only when it is nonzero; leaving record
                // stops it with arguments 0, -1 and 0; any other origin succeeds as is. With no
                // time-shift object, the class UninitState runs before a new one is created and
                // initialized.
                case DeviceState.TIMESHIFT_STATE:

                    if (m_objState.GetType() == typeof(CDStateTimeshift))
                    {
                        CDStateTimeshift objState = (CDStateTimeshift)m_objState;
                        if ((ePreState == DeviceState.TIMESHIFT_LIVE_STATE))
                        {
                            objState.LiveState = false;
                            long lReserve = 0;
                            bReturn = objState.ChangeAction(DeviceAction.RUN, ref lReserve);
                            if (!bReturn && lReserve != 0)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                        else if (ePreState == DeviceState.TIMESHIFT_RECORD_STATE)
                        {
                            bReturn = objState.ChangeActionToTimeShiftRecordorStopRecord(0, -1, 0);
                        }
                        else
                        {
                            bReturn = true;
                        }
                        bIsDevInited = true;
                    }
                    else
                    {
                        UninitState();
                        m_objState = new CDStateTimeshift(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        if (null != m_objState)
                        {
                            long lReserve = 0;
                            bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                            if (!bReturn)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                    }

                    break;
                #endregion
                #region TimeShift_LIVE_state
                // An existing time-shift object only has LiveState set. Otherwise the current
                // state is uninitialized, and a new time-shift object is created with LiveState
                // true before InitState.
                case DeviceState.TIMESHIFT_LIVE_STATE:
                    if (m_objState.GetType() == typeof(CDStateTimeshift))
                    {
                        CDStateTimeshift objState = (CDStateTimeshift)m_objState;
                        if (null != objState)
                        {
                            objState.LiveState = true;
                            bReturn = true;
                        }
                        bIsDevInited = true;
                    }
                    else
                    {
                        UninitState();
                        m_objState = new CDStateTimeshift(m_objDeviceInfo, m_objSinkCtrl, m_objSrcCtrl);
                        if (null != m_objState)
                        {
                            CDStateTimeshift objState = (CDStateTimeshift)m_objState;
                            objState.LiveState = true;
                            long lReserve = 0;
                            bReturn = m_objState.InitState(objGraphParam, m_unPipeID, ref lReserve);
                            if (!bReturn)
                            {
                                lOccupiedErrorCode = lReserve;
                            }
                        }
                    }

                    break;
                #endregion
                #region RECORD_STATE_STATE
                // Recording is started only from time-shift or time-shift-live; any other origin
                // leaves bReturn false. bIsDevInited is set either way.
                case DeviceState.TIMESHIFT_RECORD_STATE:

                    if ((DeviceState.TIMESHIFT_STATE == ePreState) || (DeviceState.TIMESHIFT_LIVE_STATE == ePreState))
                    {
                        if (null != m_objState)
                        {
                            CDStateTimeshift objState = (CDStateTimeshift)m_objState;
                            long lStartTime = 0;
                            long lStopTime = -1;
                            IntPtr pCallBackWnd = IntPtr.Zero;

                            LIVE_EDIT_PARAM obj = new LIVE_EDIT_PARAM();
                            if (objGraphParam is LIVE_EDIT_PARAM)
                            {
                                obj = (LIVE_EDIT_PARAM)objGraphParam;
                            }
                            pCallBackWnd = obj.pCallBackWnd;
                            // Same time rule as export: with no stop time, recording starts at the
                            // current position with stop -1; otherwise the explicit range and
                            // callback window are used.
                            if (obj.lStopTime <= 0)
                            {
                                bReturn = GetCurrentPosition(ref lStartTime);
                                if (!bReturn)
                                {
                                    CAVerDebug.Log("GetCurrentPosition return Fail.");
                                }
                            }
                            else
                            {
                                lStartTime = obj.lStartTime;
                                lStopTime = obj.lStopTime;
                                pCallBackWnd = obj.pCallBackWnd;
                            }
                            // The parameter is re-cast with as, so it arrives as null unless the
                            // caller passed a CTIMESHIFT_STATE_PARAM; a LIVE_EDIT_PARAM yields
                            // null here.
                            bReturn = objState.ChangeActionToTimeShiftRecordorStopRecord(lStartTime, lStopTime, pCallBackWnd.ToInt32(), objGraphParam as CTIMESHIFT_STATE_PARAM);
                        }
                    }
                    bIsDevInited = true;
                    break;
                #endregion
            }

            // Only successful transitions update m_ePreState and notify the UI. The event carries
            // the display name, the DeviceState property as it reads now, and the previous state.
            if (bReturn)
            {
                m_ePreState = ePreState;

                {
                    STATE_PARAM obj = new STATE_PARAM();
                    obj.strDisplayName = this.DisplayName;
                    obj.eNowState = this.DeviceState;
                    obj.ePreState = m_ePreState;
                    CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_READY, obj);
                    CAVerDebug.Log("[DevXXX] [PostEvent][GRAPH_READY] to UI , DeviceState = {0}", this.DeviceState.GetDescription());
                }
            }

            // For the PIP base capture device, a successful non-blank change that built a fresh
            // graph re-enables the merge-order update and both PIP callbacks, which UninitState
            // switches off.
            if (true == bReturn && ControllayerConstance.PIP_BASE_CAPTURE == DeviceName &&
                DeviceState.BLANK_STATE != eState && !bIsDevInited
                )
            {
                // Task #18648: [BIGUSB][Mix PIP] Re-link this device can't work
                // Merge Format[CEvent] is NULL, always product this issue
                CControllayer.Singleton.SetUpdatePIPMergeOrder(DeviceName, true);
                CControllayer.Singleton.SetPIPCallback(true);
                CControllayer.Singleton.SetPIPAudioCallback(true);
            }
            // The LED update runs even when the transition failed, because bReturn is passed
            // along; callers pass false to suppress it.
            if (_bSetLEDStatus)
            {
                SetDeviceLEDStatusByDeviceState(eState, bReturn);
            }

            // The network and multi-stream status timers run only in the two stream states, and
            // objGraphParam is passed to the multi-stream timer. Every other target turns both
            // off, even when the transition failed.
            if (DeviceState.STREAM_PREVIEW_STATE== eState || DeviceState.STREAM_STATE == eState)
            {
                FiredNetStatusTimer(true);
                FiredMultiStreamStatusTimer(true, objGraphParam);
            }
            else
            {
                FiredNetStatusTimer(false);
                FiredMultiStreamStatusTimer(false, null);
            }

            CAVerDebug.Log("[DevXXX]- Change DeviceState={0}", eState);
            return bReturn;
        }

        /// <summary>
        /// Stops the rebuild timer and, for the PIP base capture device, turns off the PIP video
        /// callback (unless a mode change is in progress) and always the PIP audio callback. It
        /// then issues STOP and uninitializes the state object. The STOP result is only logged; the
        /// return value is the UninitState result, or false when there is no state object.
        /// </summary>
        protected virtual bool UninitState()
        {
            bool bReturn = false;
            CAVerDebug.Log("[DevXXX] +");
            SetRebuildGraphTimer(false);
            if (null != m_objState)
            {
                if (DeviceName == ControllayerConstance.PIP_BASE_CAPTURE)
                {
                    if (!CControllayer.Singleton.ChangeApModeIng)
                    {
                        CAVerDebug.Log("[DevXXX] + StopPIPCallback()");
                        CControllayer.Singleton.SetPIPCallback(false);
                        CAVerDebug.Log("[DevXXX] - StopPIPCallback()");
                    }
                    CAVerDebug.Log("[DevXXX] + SetPIPAudioCallback()");
                    CControllayer.Singleton.SetPIPAudioCallback(false);
                    CAVerDebug.Log("[DevXXX] - SetPIPAudioCallback()");
                }
                long lReserve = 0;
                bReturn = m_objState.ChangeAction(DeviceAction.STOP, ref lReserve);
                CAVerDebug.Log("[DevXXX] + Stop Graph = {0}", bReturn);
                bReturn = m_objState.UninitState(null);
            }
            CAVerDebug.Log("[DevXXX] -");
            return bReturn;
        }

        /// <summary>
        /// Forwards the action to the current state object and discards the reserve code, unlike
        /// the ChangeState paths that store it in lOccupiedErrorCode; with no state object it
        /// returns false.
        /// </summary>
        public bool ChangeAction(DeviceAction eAction)
        {
            CAVerDebug.Log("[DevXXX] + DeviceAction={0}", eAction);
            bool bReturn = false;
            if (null != m_objState)
            {
                long lReserve = 0;
                bReturn = m_objState.ChangeAction(eAction, ref lReserve);
            }
            CAVerDebug.Log("[DevXXX] - return={0}", bReturn);
            return bReturn;
        }
        #endregion ChangeState
        #region SourceDevice
        #region SetVideoInput
        /// <summary>
        /// Builds a fresh sink parameter with only nVideoSource set and passes it together with
        /// selector 1u; the enum is cast to int unchecked.
        /// </summary>
        public virtual bool SetVideoInput(AV_VIDEO_SOURCE nVideoInput)
        {
            CAVerDebug.Log("+ INPUT_SOURCE={0}", nVideoInput);
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                GraphManagerLib.AVSinkManagerParam param;
                param = new GraphManagerLib.AVSinkManagerParam();
                param.nVideoSource = (int)nVideoInput;
                bReturn = m_objSinkCtrl.SetSinkManagerParam(1u, param);
            }
            CAVerDebug.Log("- return={0}", bReturn);
            return bReturn;
        }
        #endregion SetVideoInput
        #region SetAudioInput
        /// <summary>
        /// Same pattern as SetVideoInput, but sets only nAudioSource and passes selector 2u.
        /// </summary>
        public virtual bool SetAudioInput(AV_AUDIO_SOURCE eAudioInput)
        {
            CAVerDebug.Log("+ AUDIO_INPUT_SOURCE={0}", eAudioInput);
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                GraphManagerLib.AVSinkManagerParam param;
                param = new GraphManagerLib.AVSinkManagerParam();
                param.nAudioSource = (int)eAudioInput;
                bReturn = m_objSinkCtrl.SetSinkManagerParam(2u, param);
            }
            CAVerDebug.Log("- return={0}", bReturn);
            return bReturn;
        }
        #endregion SetAudioInput
        #region SetColorRange
        /// <summary>
        /// Sets only ulHWColorRange and passes selector 8u, the same selector GetColorRange reads
        /// with.
        /// </summary>
        public virtual bool SetColorRange(AV_COLOR_RANGE eRange)
        {
            CAVerDebug.Log("+ COLOR_RANGE={0}", eRange);
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                GraphManagerLib.AVSinkManagerParam param;
                param = new GraphManagerLib.AVSinkManagerParam();
                param.ulHWColorRange = (int)eRange;
                bReturn = m_objSinkCtrl.SetSinkManagerParam(8u, param);
            }
            CAVerDebug.Log("- return={0}", bReturn);
            return bReturn;
        }
        #endregion SetColorRange

        #region GetColorRange
        /// <summary>
        /// eRange is overwritten only when the sink read succeeds; otherwise it keeps its incoming
        /// value, which is also what the entry log prints.
        /// </summary>
        public virtual bool GetColorRange(ref AV_COLOR_RANGE eRange)
        {
            CAVerDebug.Log("+ COLOR_RANGE={0}", eRange);
            bool bReturn = false;
            if (null != m_objSinkCtrl)
            {
                GraphManagerLib.AVSinkManagerParam param;
                param = new GraphManagerLib.AVSinkManagerParam();
                bReturn = m_objSinkCtrl.GetSinkManagerParam(8u, ref param);
                if (bReturn)
                {
                    eRange = (AV_COLOR_RANGE)param.ulHWColorRange;
                }
            }
            CAVerDebug.Log("- return={0}", bReturn);
            return bReturn;
        }
        #endregion GetColorRange
        #endregion SourceDevice
        #endregion protected
        #endregion CCapDevice
        #endregion Method
    }

}
