/*
 * Drives a capture device's streaming, timeshift and video export. ReBuildGraph restarts the graph
 * from the stored profile in m_objProfile. Several timers poll graph, network, stream and
 * timeshift status and post the results through CGraphEventManager. StartStreamMode stores the
 * profile, turns each user profile into encoder parameters (SetStreamParam, and optionally
 * SetBackupParam), enters STREAM_STATE and starts a 200 ms check timer that passes m_autoEvent as
 * its state. When a rebuild is needed, that check callback arms a one-shot rebuild timer; the
 * rebuild callback waits on m_autoEvent, which the next check tick sets, and then calls
 * ReBuildGraph, which dispatches back into the Start*Mode methods.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.IO;

using InfoTracker;

using Controllayer.CapDevice.State;
using Controllayer.ComInterop;
using Controllayer.StateParam;
using Controllayer.REGISTRY;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.REGISTRY.CONSTANCES;
using System.Security.Cryptography;

#endregion Using Directives


namespace Controllayer.CapDevice
{
    internal abstract partial class CCapDevice
    {
        #region +++ virtual +++

        /// <summary>
        /// Picks one LED status from the graph runtime bits, the device state and the free-space
        /// state, testing in a fixed order where the first match wins. The order is: stream stopped
        /// while streaming, low space while recording, no space while recording or previewing, no
        /// signal while recording or streaming, then ready. For example, RECORD_STATE with
        /// NO_SPACE_STATE and the NO_SIGNAL bit set returns AVLED_ERROR_NO_SPACE, because the space
        /// test comes first. It also updates m_bPreDeviceStateIsStreamState as a side effect.
        /// </summary>
        protected virtual GraphManagerParam.AVLED_STATUS CheckLEDStatus(UInt32 nGraphInfo, DeviceState eState, FreeSpaceStte eFreeSpaceState)
        {
            if (DeviceState.STREAM_STATE == eState)
            {
                // The flag is set before any early return, so it stays true whenever the device is
                // streaming and an error status is reported.
                m_bPreDeviceStateIsStreamState = true;
            }
            // Masks the single runtime-info bit; any non-zero result converts to true.
            if (Convert.ToBoolean(nGraphInfo & (UInt32)GraphManagerParam.AVGRAPH_RUNTIMEINFO.AVGRAPH_RUNTIMEINFO_STREAM_STOP))
            {
                if (DeviceState.STREAM_PREVIEW_STATE == eState || DeviceState.STREAM_STATE == eState)
                {
                    return GraphManagerParam.AVLED_STATUS.AVLED_ERROR_NO_NETWORK;
                }
            }
            // watch warining firstly before error
            if (DeviceState.RECORD_STATE == eState && eFreeSpaceState == FreeSpaceStte.IS_RUNNING_OUT_STATE)
            {
                return GraphManagerParam.AVLED_STATUS.AVLED_WARNING_NO_SPACE;
            }
            // Unlike the warning check above, a full disk is an error in preview as well as in
            // recording.
            if (DeviceState.RECORD_STATE == eState || DeviceState.PREVIEW_STATE == eState)
            {
                if (eFreeSpaceState == FreeSpaceStte.NO_SPACE_STATE)
                {
                    return GraphManagerParam.AVLED_STATUS.AVLED_ERROR_NO_SPACE;
                }
            }
            // The no-signal bit only maps to an error in record and stream states; in every other
            // state it falls through to the ready status.
            if (Convert.ToBoolean(nGraphInfo & (UInt32)GraphManagerParam.AVGRAPH_RUNTIMEINFO.AVGRAPH_RUNTIMEINFO_NO_SIGNAL))
            {
                switch(eState)
                {
                    case DeviceState.RECORD_STATE:
                    case DeviceState.STREAM_STATE:
                        return GraphManagerParam.AVLED_STATUS.AVLED_ERROR_NO_SIGNAL;
                    // Preview and the other states ignore no-signal here and end up returning
                    // AVLED_STATUS_AP_READY.
                    default:
                        break;
                }
            }
            else
            {
                // The flag is cleared only when no earlier branch returned and the no-signal bit
                // is clear. A STREAM_STATE call with a good signal therefore sets the flag and
                // then clears it in the same call.
                m_bPreDeviceStateIsStreamState = false;
            }

            return GraphManagerParam.AVLED_STATUS.AVLED_STATUS_AP_READY;
        }

        /// <summary>
        /// Restarts the graph by dispatching on the runtime type of m_objProfile to the matching
        /// Start*Mode method and returns that method's result. A null profile, or any other type,
        /// matches no branch and returns false.
        /// </summary>
        public bool ReBuildGraph()
        {
            CAVerDebug.Log("+");
            bool bRet = false;

            if (m_objProfile is PREVIEW_PARAM)
            {
                CAVerDebug.Log("PREVIEW_PARAM");
                var preview_param = (PREVIEW_PARAM)m_objProfile;
                CAVerDebug.Log("[BU113][RebuildGraph] dev = {0} StartPreviewMode", this.DisplayName);
                // StartPreviewMode receives the same profile object that is already stored, so the
                // rebuild reuses the current settings.
                bRet = StartPreviewMode(preview_param);
            }
            else if (m_objProfile is STREAM_PARAM)
            {
                CAVerDebug.Log("STREAM_PARAM");
                var stream_param = (STREAM_PARAM)m_objProfile;
                // StartStreamMode reassigns m_objProfile to this same object and restarts the 200
                // ms check timer.
                bRet = StartStreamMode(stream_param);
            }
            else if (m_objProfile is RECORD_PARAM)
            {
                CAVerDebug.Log("RECORD_PARAM");
                var record_param = (RECORD_PARAM)m_objProfile;
                bRet = StartRecordMode(record_param);
            }

            CAVerDebug.Log("- bRet=>{0}", bRet);

            return bRet;
        }

        #endregion +++ virtual +++


        /// <summary>
        /// Runs every 200 ms while streaming and is also the hand-off point for a pending rebuild.
        /// It pauses itself, pushes UI info for the current profile, checks the HDMI color info,
        /// and arms the rebuild timer if needed. Ticks that arrive while paused return before
        /// taking m_objlocker, so they never queue up behind the lock.
        /// </summary>
        public void TimerCallback_Check_Preview(Object State)
        {
            if (m_bIsPauseCheckGraph)
                return;
            lock (m_objlocker)
            {
                CAVerDebug.Log("TimerCallback_Check_Preview({0}) +", DisplayName);
                try
                {
                    // Pausing first makes later ticks bail out at the top while this body or a
                    // rebuild is running. Every return inside the try exits with the pause still
                    // set.
                    PauseCheckGraphTimer(true);

                    // m_bCanRunCheckTimer is false only while the rebuild callback is blocked on
                    // m_autoEvent. In that case this tick does no checking and just releases the
                    // rebuild.
                    if (m_bCanRunCheckTimer == false)
                    {
                        if (State is AutoResetEvent)
                        {
                            // StartStreamMode passes m_autoEvent as the timer state, so this Set
                            // wakes the WaitOne in the rebuild callback. The pause set above stays
                            // on, which keeps the check out while the rebuild runs.
                            AutoResetEvent ev = (AutoResetEvent)State;
                            ev.Set();
                        }
                        return;
                    }

                    bool bIsScreenCapture = false;
                    // The registry save folder is the default path reported to the UI; only a
                    // record profile overrides it with its own strPath.
                    String strRecFilePath = ControllayerHelp.GetRegistySaveFolder();
                    CREG_USER_PROFILE objUserParam = null;
                    if (m_objProfile is PREVIEW_PARAM)
                    {
                        PREVIEW_PARAM objPreviewParam = (PREVIEW_PARAM)m_objProfile;

                        objUserParam = objPreviewParam.objUserProfile;
                        // Screen and PIP capture sources are excluded from the automatic rebuild
                        // below.
                        bIsScreenCapture = objPreviewParam.bIsScreenCapture || objPreviewParam.bIsPIPCapture;
                    }
                    else if (m_objProfile is STREAM_PARAM)
                    {
                        STREAM_PARAM objStreamParam = (STREAM_PARAM)m_objProfile;

                        objUserParam = objStreamParam.objUserProfile;
                        bIsScreenCapture = objStreamParam.bIsScreenCapture || objStreamParam.bIsPIPCapture;
                    }
                    else if (m_objProfile is RECORD_PARAM)
                    {
                        RECORD_PARAM objRecordParam = (RECORD_PARAM)m_objProfile;

                        objUserParam = objRecordParam.objUserProfile;
                        bIsScreenCapture = objRecordParam.bIsScreenCapture || objRecordParam.bIsPIPCapture;
                        strRecFilePath = objRecordParam.strPath;
                    }
                    else
                    {
                        // With no recognized profile the tick ends here, and the check timer stays
                        // paused.
                        return;
                    }

                    SendInfoUpdateUI(strRecFilePath, objUserParam);

                    // When auto color range is on, a change in the source's HDMI color info
                    // compared with PreviousSourceColorInfo resets the range to COLOR_UNDEF_RANGE.
                    if (IsAutoColorRange)
                    {
                        int nCurrentValue = CControllayer.Singleton.GetHdmiColorInfo(DisplayName);
                        if (PreviousSourceColorInfo != nCurrentValue)
                        {
                            SetColorRange(GraphManagerParam.AV_COLOR_RANGE.COLOR_UNDEF_RANGE);
                        }
                    }

                    // If a rebuild timer is already pending, SetRebuildGraphTimer returns without
                    // creating a second one.
                    if (bIsScreenCapture == false && IsRebuildGraph())
                    {
                        SetRebuildGraphTimer();
                    }

                    // Reached only on the normal path; an exception jumps to the catch, and the
                    // pause stays set.
                    PauseCheckGraphTimer(false);
                }
                catch (Exception ex)
                {
                    CAVerDebug.Log("Exception = {0}", ex);
                }

                CAVerDebug.Log("TimerCallback_Check_Preview -");
            }
        }

        /// <summary>
        /// The flag is written and read without m_objlocker, because the check callback tests it
        /// before entering the lock.
        /// </summary>
        public void PauseCheckGraphTimer(bool bPause)
        {
            m_bIsPauseCheckGraph = bPause;
        }

        /// <summary>
        /// Arms or clears a one-shot timer that rebuilds the graph after a feature-defined delay.
        /// With bFired true it creates the timer only if none exists, so repeated requests while
        /// one is pending are ignored. With bFired false it disposes the pending timer and clears
        /// the field so a later request can arm a new one; the callback does this itself when it
        /// finishes.
        /// </summary>
        private void SetRebuildGraphTimer(bool bFired = true)
        {
            CAVerDebug.Log("SetRebuildGraphTimer({0}) +", bFired);

            if (m_timerRebuildGraph != null)
            {
                if (bFired == false)
                {
                    m_timerRebuildGraph.Dispose();
                    m_timerRebuildGraph = null;
                }
                return;
            }

            // Clearing m_bCanRunCheckTimer tells the next check tick to set m_autoEvent instead of
            // checking. The callback then blocks here until that tick runs, so the rebuild starts
            // only after the check callback has released m_objlocker.
            TimerCallback tmrCallback = delegate (Object o)
            {
                m_bCanRunCheckTimer = false;
                m_autoEvent.WaitOne();
                m_bCanRunCheckTimer = true;
                // if resolution did not change, no nned to rebuild
                if (IsResolutionChange() == false && IsAudioSamplerateChange() == false)
                {
                    // No change was detected, so the check timer is unpaused and this one-shot
                    // timer is disposed without rebuilding.
                    PauseCheckGraphTimer(false);
                    SetRebuildGraphTimer(false);
                    return;
                }

                // checking:
                // boundary case: check graph state, if it is preview_state?
                DeviceState eState = this.m_objState.State;
                // Preview states are moved to BLANK_STATE before the rebuild; other states go
                // straight to ReBuildGraph.
                if (eState == Controllayer.DeviceState.PREVIEW_STATE ||
                    eState == Controllayer.DeviceState.STREAM_PREVIEW_STATE)
                    ChangeState(DeviceState.BLANK_STATE, null, true);

                CAVerDebug.Log("[SetRebuildGraphTimer] RebuildGraph +");

                // Takes a separate list of the current merge entries before the rebuild, so
                // UpdatePIPMergeList receives the entries as they were before.
                List<PIP_SLAVE_INFO> oldMergeInfo = new List<PIP_SLAVE_INFO>();
                if (CControllayer.Singleton.listMergeInfo != null)
                {
                    foreach (var item in CControllayer.Singleton.listMergeInfo)
                    {
                        oldMergeInfo.Add(item);
                    }
                }

                // Starts as true, and GetDeviceLinkMode may overwrite it through the ref
                // parameter.
                var IsInPipList = true;
                CControllayer.Singleton.GetDeviceLinkMode(DisplayName,ref IsInPipList);

                var IsRebuildGraphSuccess = false;
                var isIgnoreBuildGraphAfterSrcChanged = CControllayer.Singleton.FeatureParser.GetDeviceInfo<bool>(DisplayName, CDeviceFeatureParser.DeviceFeature.IGNORE_SRC_CHANGED_BUILD);
                // The rebuild is skipped only when the device feature IGNORE_SRC_CHANGED_BUILD is
                // set and the device is in the PIP list. In that case IsRebuildGraphSuccess stays
                // false, so the device goes to BLANK_STATE below.
                if (!isIgnoreBuildGraphAfterSrcChanged || !IsInPipList)
                {
                    IsRebuildGraphSuccess = ReBuildGraph();
                }

                if (!IsRebuildGraphSuccess)
                {
                    CAVerDebug.Log("[SetRebuildGraphTimer] Rebuild graph Fail.");
                    // A failed or skipped rebuild leaves the device in BLANK_STATE. Check-timer
                    // ticks keep returning early while m_bIsPauseCheckGraph stays true.
                    ChangeState(DeviceState.BLANK_STATE, null, true);
                }
                else
                {
                    try
                    {
                        // The merge list is restored only after a successful rebuild. Its
                        // exceptions are logged, not thrown, so the timer is still disposed below.
                        CControllayer.Singleton.UpdatePIPMergeList(oldMergeInfo);
                    }
                    catch(Exception ex)
                    {
                        CAVerDebug.Log("error: " + ex.Message);
                    }
                }

                CAVerDebug.Log("[SetRebuildGraphTimer] RebuildGraph -");
                // Disposes this timer from inside its own callback and nulls the field, so the
                // next SetRebuildGraphTimer call can arm a new one.
                SetRebuildGraphTimer(false);
            };

            // The delay comes from the device feature table, in milliseconds as Timer takes it.
            UInt32 nDuetime = CControllayer.Singleton.FeatureParser.GetDeviceInfo<UInt32>(DisplayName, CDeviceFeatureParser.DeviceFeature.REBUILD_DUETIME);

            // A period of -1 makes the timer fire once after nDuetime.
            m_timerRebuildGraph = new Timer(tmrCallback, null, nDuetime, -1);

            CAVerDebug.Log("SetRebuildGraphTimer -");
        }

        /// <summary>
        /// The base implementation reports that no audio info was refreshed; device subclasses can
        /// override it.
        /// </summary>
        protected virtual bool RefreshAudioInfo()
        {
            return false;
        }

        /// <summary>
        /// Polls the timeshift or live-editing source for duration and position and posts them as
        /// TIMESHIFT_INFO. It stops its own timer on entry and re-arms it as a one-shot 500 ms
        /// timer at the end, so ticks never overlap. An exception before the re-arm leaves the
        /// timer stopped.
        /// </summary>
        public void TimerCallback_Check_SbeGraph(Object State)
        {
            lock (m_objlocker)
            {
                try
                {
                    if (m_timerCheckSbeGraph != null)
                    {
                        // Change(-1, -1) stops the timer while this tick runs.
                        m_timerCheckSbeGraph.Change(-1, -1);
                    }

                    bool bIsSuccess = false;

                    long lnDuration = 0;
                    // On failure lnDuration stays 0, and the failure is only logged.
                    bIsSuccess = GetDuration(ref lnDuration);
                    if (bIsSuccess == false)
                        CAVerDebug.Log("GetDuration is Fail. DeviceState = {0}", ((DeviceState)(this.m_objState).State).ToString());
                    if (this.m_objState is CDStateLiveEditing)
                    {
                        CDStateLiveEditing obj = (CDStateLiveEditing)this.m_objState;
                        obj.Duration = lnDuration;
                        // In ring-buffer mode the duration is read back from the state after the
                        // assignment, so the posted value is whatever that property returns, not
                        // necessarily the raw source duration.
                        if (obj.RingBuffer)
                        {
                            lnDuration = obj.Duration;
                        }
                    }
                    // Negative values from the source are clamped to 0 before being posted.
                    if (lnDuration < 0)
                        lnDuration = 0;

                    long lnCurrentPos = 0;
                    bIsSuccess = GetCurrentPosition(ref lnCurrentPos);
                    if (bIsSuccess == false)
                        CAVerDebug.Log("GetCurrentPosition is Fail.  DeviceState = {0}", ((DeviceState)(this.m_objState).State).ToString());
                    if (lnCurrentPos < 0)
                        lnCurrentPos = 0;

                    // Truncates to whole units of 10,000,000. For example, 25,678,901,234 becomes
                    // 2,567 and then 25,670,000,000, so the posted position moves in steps of one
                    // such unit.
                    UInt32 CurrentPosInSec = (UInt32)((lnCurrentPos) / 10000000);
                    lnCurrentPos = CurrentPosInSec * 10000000;

                    bool IsRingBuffer = false;
                    // Timeshift is always reported as a ring buffer, and its state caches the
                    // rounded position each tick; live editing reports its own RingBuffer flag.
                    if (this.m_objState is CDStateTimeshift)
                    {
                        CDStateTimeshift obj = (CDStateTimeshift)this.m_objState;
                        obj.CurrentPos = lnCurrentPos;
                        IsRingBuffer = true;
                    }
                    else if (this.m_objState is CDStateLiveEditing)
                    {
                        CDStateLiveEditing obj = (CDStateLiveEditing)this.m_objState;
                        IsRingBuffer = obj.RingBuffer;
                    }

                    TIMESHIFT_EVENT_INFO tinfo = new TIMESHIFT_EVENT_INFO();
                    tinfo.strDisplayName = this.DisplayName;
                    tinfo.lCurrentPos = lnCurrentPos;
                    tinfo.lDuration = lnDuration;
                    tinfo.bIsRingBuffer = IsRingBuffer;
                    tinfo.eState = this.m_objState.State;
                    // bIsTimeShiftMode is set only for the three timeshift states; live editing
                    // posts false.
                    if (this.m_objState.State == DeviceState.TIMESHIFT_STATE ||
                        this.m_objState.State == DeviceState.TIMESHIFT_LIVE_STATE ||
                        this.m_objState.State == DeviceState.TIMESHIFT_RECORD_STATE)
                        tinfo.bIsTimeShiftMode = true;

                    CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.TIMESHIFT_INFO, tinfo);
                    CAVerDebug.Log("CurrentPos = {0} , Duration = {1}", tinfo.lCurrentPos.ToString(), tinfo.lDuration.ToString());
                    if (m_timerCheckSbeGraph != null)
                    {
                        // A due time of 500 and period 0 fire once, so each tick schedules the
                        // next one.
                        m_timerCheckSbeGraph.Change(500, 0);
                    }

                    // A caller that passed an AutoResetEvent as state is released only after the
                    // event has been posted and the timer re-armed.
                    if (State is AutoResetEvent)
                    {
                        AutoResetEvent ev = (AutoResetEvent)State;
                        ev.Set();
                    }
                }
                catch (Exception ex)
                {
                    CAVerDebug.Log("Exception = {0}", ex);
                }
            }
        }

        #region SBE (Timeshift, Live Editing)

        /// <summary>
        /// True for the timeshift and live-editing states, which use the SBE source parameters
        /// below.
        /// </summary>
        protected bool IsUseSbeGraph()
        {
            return (m_objState is CDStateTimeshift) || (m_objState is CDStateLiveEditing);
        }

        /// <summary>
        /// Reads AVSRM_SBE_DUR through the state's pipe source control. lDuration is left
        /// unchanged, and false is returned, when there is no state or control or the query fails.
        /// </summary>
        public bool GetDuration(ref long lDuration)
        {
            bool bRet = false;
            if (m_objState != null && m_objState.PipeSourceCtrl != null)
            {
                GraphManagerLib.AVSourceManagerParam objSrcParam = new GraphManagerLib.AVSourceManagerParam();
                bRet = m_objState.PipeSourceCtrl.GetSourceManagerParam((uint)GraphManagerParam.AVER_SOURCE_PARAM.AVSRM_SBE_DUR, ref objSrcParam);
                if (bRet)
                {
                    lDuration = objSrcParam.llDuration;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Reads AVSRM_SBE_CURPOS the same way; lCurrentPos is left unchanged on any failure.
        /// </summary>
        public bool GetCurrentPosition(ref long lCurrentPos)
        {
            bool bRet = false;
            if (m_objState != null && m_objState.PipeSourceCtrl != null)
            {
                GraphManagerLib.AVSourceManagerParam objSrcParam = new GraphManagerLib.AVSourceManagerParam();
                bRet = m_objState.PipeSourceCtrl.GetSourceManagerParam((uint)GraphManagerParam.AVER_SOURCE_PARAM.AVSRM_SBE_CURPOS, ref objSrcParam);
                if (bRet)
                {
                    lCurrentPos = objSrcParam.llCurrentPos;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Seeks the SBE source by writing AVSRM_SBE_CURPOS. With bKeepPos, a successful seek in
        /// timeshift also stores the position on the state. TimerCallback_Check_SbeGraph overwrites
        /// that value on its next tick.
        /// </summary>
        public bool SetCurrentPosition(long lCurrentPos, bool bKeepPos)
        {
            bool bRet = false;
            if (m_objState != null && m_objState.PipeSourceCtrl != null)
            {
                GraphManagerLib.AVSourceManagerParam objSrcParam = new GraphManagerLib.AVSourceManagerParam();
                objSrcParam.llCurrentPos = lCurrentPos;
                bRet = m_objState.PipeSourceCtrl.SetSourceManagerParam((uint)GraphManagerParam.AVER_SOURCE_PARAM.AVSRM_SBE_CURPOS, objSrcParam);
                if (bRet && bKeepPos && m_objState is CDStateTimeshift)
                {
                    ((CDStateTimeshift)m_objState).CurrentPos = lCurrentPos;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Asks the sink control for the remaining SBE time and copies it into the int only on
        /// success; with no sink control it returns false.
        /// </summary>
        protected bool GetSbeRemainingTime(ref int nRemainingTime)
        {
            bool bRet = false;
            if (m_objSinkCtrl != null)
            {
                UInt32 unRemainingTime = 0;
                bRet = m_objSinkCtrl.GetSbeRemainingTime(ref unRemainingTime);
                if (bRet)
                {
                    nRemainingTime = (int)unRemainingTime;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Records ring-buffer settings on a live-editing state; any other state returns false.
        /// RingBufferDuration is written only when the ring buffer is on, so turning it off keeps
        /// the previous duration.
        /// </summary>
        public bool SetSbeCallback(bool bIsRingBuffer, long lDuration)
        {
            CDStateLiveEditing objState = m_objState as CDStateLiveEditing;
            if (objState == null)
            {
                return false;
            }

            objState.RingBuffer = bIsRingBuffer;
            if (bIsRingBuffer)
            {
                objState.RingBufferDuration = lDuration;
            }
            CAVerDebug.Log("DisplayName = {0}, RingBuffer = {1}, Duration = {2}", DisplayName, bIsRingBuffer, lDuration);
            return true;
        }

        #endregion SBE (Timeshift, Live Editing)

        /// <summary>
        /// Disposes only the graph-check and SBE timers. The rebuild, network, stream-status and
        /// multi-stream timers are handled by their own methods.
        /// </summary>
        public void StopTimer()
        {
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
        }

        #region Stream status

        /// <summary>
        /// Reports the value last polled by TimerCallback_Check_NetWorkUp. It is forced to true
        /// when FiredNetStatusTimer(false) stops monitoring.
        /// </summary>
        protected bool IsNetWorkUp()
        {
            return m_bNetWorkUp;
        }

        /// <summary>
        /// Reads stream transport statistics from the sink control, using the FTL query when
        /// bIsFtlMode is set. Returns false when there is no sink control.
        /// </summary>
        protected virtual bool GetTransportInfo(ref GraphManagerLib.STREAM_TRANSPORT_INFO_AP objTransportInfo, bool bIsFtlMode = false, uint GraphId = 0, uint SenderId = 0)
        {
            if (m_objSinkCtrl == null)
            {
                return false;
            }

            if (!bIsFtlMode)
            {
                return m_objSinkCtrl.GetTransportInfo(ref objTransportInfo, GraphId, SenderId);
            }
            else
            {
                return m_objSinkCtrl.GetTransportInfoFtl(ref objTransportInfo, GraphId, SenderId);
            }
        }

        /// <summary>
        /// Always disposes both status timers first, so repeated calls never stack timers. With
        /// bFired true it starts both timers immediately with a 1000 ms period; with false it only
        /// resets the network flag to up.
        /// </summary>
        protected void FiredNetStatusTimer(bool bFired)
        {
            if (m_timerCheckNetWorkUp != null)
            {
                m_timerCheckNetWorkUp.Dispose();
                m_timerCheckNetWorkUp = null;
            }
            if (m_timerCheckStreamStatus != null)
            {
                m_timerCheckStreamStatus.Dispose();
                m_timerCheckStreamStatus = null;
            }

            if (!bFired)
            {
                m_bNetWorkUp = true;
                return;
            }

            m_timerCheckNetWorkUp = new Timer(TimerCallback_Check_NetWorkUp, null, 0, 1000);
            m_timerCheckStreamStatus = new Timer(TimerCallback_Check_StreamStatus, null, 0, 1000);
        }

        /// <summary>
        /// Restarts the multi-stream frame check for the number of encoders in objGraphParam. That
        /// is the list count for stream parameters, or nMultiStreamEncoderCount for preview. A null
        /// or other type, or a count of zero or less, leaves no timer running.
        /// </summary>
        protected void FiredMultiStreamStatusTimer(bool bFired, object objGraphParam = null)
        {
            if (m_timerCheckMultiStreamState != null)
            {
                m_timerCheckMultiStreamState.Dispose();
                m_timerCheckMultiStreamState = null;
            }

            if (!bFired)
            {
                return;
            }

            int nStreamCount = 0;
            if (objGraphParam is List<CSTREAM_STATE_PARAM>)
            {
                nStreamCount = ((List<CSTREAM_STATE_PARAM>)objGraphParam).Count;
            }
            else if (objGraphParam is CPREVIEW_STATE_PARAM)
            {
                nStreamCount = ((CPREVIEW_STATE_PARAM)objGraphParam).nMultiStreamEncoderCount;
            }

            if (nStreamCount <= 0)
            {
                return;
            }

            // The stream count is passed as the timer state and unboxed in
            // TimerCallback_Check_MultiStreamState.
            m_timerCheckMultiStreamState = new Timer(TimerCallback_Check_MultiStreamState, nStreamCount, 0, 1000);
        }

        private void TimerCallback_Check_NetWorkUp(Object State)
        {
            try
            {
                // GetIsNetworkAvailable reports whether any network connection is available. Only
                // a change is logged, but the flag is written every tick.
                bool bNetWorkUp = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                if (bNetWorkUp != m_bNetWorkUp)
                {
                    CAVerDebug.Log("DisplayName = {0}, NetWorkUp = {1}", DisplayName, bNetWorkUp);
                }
                m_bNetWorkUp = bNetWorkUp;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception = {0}", ex);
            }
        }

        private void TimerCallback_Check_StreamStatus(Object State)
        {
            try
            {
                GraphManagerLib.STREAM_TRANSPORT_INFO_AP objTransportInfo = new GraphManagerLib.STREAM_TRANSPORT_INFO_AP();
                // Uses m_bIsFtlMode, which StartStreamMode copied from the user profile, so the
                // FTL query follows the current stream profile.
                bool bRet = GetTransportInfo(ref objTransportInfo, m_bIsFtlMode);
                if (!bRet)
                {
                    // A failed query posts nothing for this tick.
                    return;
                }

                Dictionary<string, GraphManagerLib.STREAM_TRANSPORT_INFO_AP> dicData = new Dictionary<string, GraphManagerLib.STREAM_TRANSPORT_INFO_AP>();
                // The event carries a one-entry dictionary keyed by DisplayName, so listeners can
                // tell which device it came from.
                dicData.Add(DisplayName, objTransportInfo);
                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.STREAM_INFO, dicData);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception = {0}", ex);
            }
        }

        private void TimerCallback_Check_MultiStreamState(Object State)
        {
            try
            {
                // State is the boxed count set in FiredMultiStreamStatusTimer.
                int nStreamCount = (int)State;
                bool bIsDrop = false;
                CheckMultiStreamFrameState(nStreamCount, out bIsDrop);

                Dictionary<string, bool> dicData = new Dictionary<string, bool>();
                dicData.Add(DisplayName, bIsDrop);
                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.MULTI_STREAM_INFO, dicData);
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("Exception = {0}", ex);
            }
        }

        #endregion Stream status

        /// <summary>
        /// Starts streaming. It stops the check timer, stores the profile, builds one state
        /// parameter per stream profile, adds backup or dump settings to the first entry, and
        /// enters STREAM_STATE. A failed ChangeState posts GRAPH_INFO with CReturnStreamPlugin and
        /// returns false. On success it starts the 200 ms check timer and clears the pause.
        /// </summary>
        public bool StartStreamMode(STREAM_PARAM objStreamParam)
        {
            bool bRet = false;
            if (m_timerCheckGraph != null)
            {
                m_timerCheckGraph.Dispose();
                m_timerCheckGraph = null;
            }

            m_objProfile = objStreamParam;
            // objUserProfile must be non-null here, or this line throws before any state changes
            // except m_objProfile.
            m_bIsFtlMode = objStreamParam.objUserProfile.bFtlMode;
            List<CSTREAM_STATE_PARAM> objStateParamList = new List<CSTREAM_STATE_PARAM>();
            bRet = SetStreamParam(objStreamParam, out objStateParamList);
            // Only the first entry of the list gets backup settings. A backup identical to the
            // stream profile is just flagged; otherwise, in dump mode, SetBackupParam fills that
            // entry's record parameters.
            if (objStreamParam.objBackupProfile != null && objStreamParam.objBackupProfile.bIsSameWithStreamProfile
                && objStateParamList != null && objStateParamList.Count > 0)
            {
                objStateParamList[0].bIsBackupProfileSameWithStreamProfile = true;
            }
            else if (objStreamParam.objBackupProfile != null && objStreamParam.bIsDump == true
                && objStateParamList != null && objStateParamList.Count > 0)
            {
                CSTREAM_STATE_PARAM objBackupStateParam = objStateParamList[0];
                bRet = SetBackupParam(objStreamParam, ref objBackupStateParam);
                // Writes the value updated through ref back into the list slot.
                objStateParamList[0] = objBackupStateParam;
            }
            // When the backup branch ran, bRet holds SetBackupParam's result and replaces that of
            // SetStreamParam.
            if (bRet == false)
            {
                CAVerDebug.Log("[StartStreamMode] Set stream parameter failed.");
                return false;
            }

            bRet = ChangeState(DeviceState.STREAM_STATE, objStateParamList, true);
            if (bRet == false)
            {
                CAVerDebug.Log("+:[ChangeState:STREAM_STATE] return {0}", bRet);
                UInt32 nID = (UInt32)GraphManagerParam.START_GRAPH_RESULT.CReturnStreamPlugin;
                Dictionary<string, UInt32> data = new Dictionary<string, UInt32>();
                data.Add(DisplayName, nID);
                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, data);
                return false;
            }
            if (m_timerCheckGraph == null)
            {
                // Passing m_autoEvent as the state lets the check callback release a pending
                // rebuild wait.
                m_timerCheckGraph = new System.Threading.Timer(new TimerCallback(TimerCallback_Check_Preview), m_autoEvent, 0, 200);
            }

            // Clears any pause left by the check callback or by a rebuild, so checking resumes.
            m_bIsPauseCheckGraph = false;

            return bRet;
        }

        /// <summary>
        /// Converts each profile in objMultiStreamProfileList into one CSTREAM_STATE_PARAM. An
        /// entry is added only when the registry save folder exists, so a missing folder gives an
        /// empty list and false. For example, two profiles and an existing folder give two entries
        /// and true.
        /// </summary>
        virtual public bool SetStreamParam(STREAM_PARAM objStreamParam, out List<CSTREAM_STATE_PARAM> objStreamStateParamList)
        {
            objStreamStateParamList = new List<CSTREAM_STATE_PARAM>();
            List<CREG_USER_PROFILE> profileList = objStreamParam.objMultiStreamProfileList;

            for (int loopCnt = 0; loopCnt < profileList.Count; loopCnt++)
            {
                var objStateParam = new CSTREAM_STATE_PARAM();
                {
                    objStateParam.objStreamParam.style = (UInt32)GraphManagerParam.AVGRAPHSTYLE.AVGRAPH_H264_STREAM;
                    objStateParam.objStreamParam.bForceHdr = Convert.ToInt32(objStreamParam.bIsHdrOn);
                    if (profileList[loopCnt] != null && profileList[loopCnt] != null)
                    {
                        objStateParam.bIsFtlStreamMode = profileList[loopCnt].bFtlMode;
                    }

                    objStateParam.objStreamParam.h264.nVideo_RcAverageBitrate = (uint)profileList[loopCnt].nVideoBitrate;
                    objStateParam.objStreamParam.h264.nAudio_Channel = (uint)profileList[loopCnt].nAudioChannel;
                    objStateParam.objStreamParam.h264.nAudio_EncodeValue = (uint)profileList[loopCnt].nAudioBitrate;

                    objStateParam.objStreamParam.h264.nCodec = (uint)profileList[loopCnt].nCodecType;
                    objStateParam.objStreamParam.h264.nVideo_BitDepth = (uint)profileList[loopCnt].nBitDepth;
                    objStateParam.objStreamParam.bNeedAudioResampler = Convert.ToInt32(objStreamParam.bNeedAudioResampler);
                    // Resolution
                    String strResolution = profileList[loopCnt].strResolution;
                    // Resolution is "WIDTHxHEIGHT". For "1920x1080", idx is 4, width is "1920",
                    // and height is Substring(5, 4) = "1080". Without an "x", idx is -1 and
                    // Substring throws.
                    int idx = strResolution.IndexOf("x");
                    int nRezWidth = Convert.ToInt32(strResolution.Substring(0, idx));
                    int nRezHeight = Convert.ToInt32(strResolution.Substring(idx + 1, strResolution.Length - idx - 1));
                    objStateParam.objStreamParam.h264.nVideo_Height = (uint)nRezHeight;
                    objStateParam.objStreamParam.h264.nVideo_Width = (uint)nRezWidth;
                    objStateParam.objStreamParam.lFrameRate = profileList[loopCnt].nFPS;
                    // GOP length is nVideoGOP multiplied by FPS; for example, 2 and 30 give 60.
                    // The field is unsigned, so the check below only catches 0, which becomes 30.
                    objStateParam.objStreamParam.h264.nVideo_GopLength = (uint)(profileList[loopCnt].nVideoGOP * profileList[loopCnt].nFPS);
                    if (objStateParam.objStreamParam.h264.nVideo_GopLength <= 0)
                        objStateParam.objStreamParam.h264.nVideo_GopLength = 30;

                    objStateParam.objStreamParam.h264.nVideo_Profile = (uint)profileList[loopCnt].eH264Profile;
                    objStateParam.objStreamParam.h264.nVideo_Level = (uint)profileList[loopCnt].eH264Level;
                    objStateParam.objStreamParam.h264.nQualityLevel = (uint)profileList[loopCnt].eH264Quality;
                    objStateParam.objRecParam.h264.nPresetConfig = (uint)profileList[loopCnt].eNvidiaQuality;

                    // An empty mic name is passed as null rather than as an empty string.
                    if (String.IsNullOrEmpty(objStreamParam.strMicName) == true)
                    {
                        objStateParam.objStreamParam.bstrAudioDevice = null;
                    }
                    else
                    {
                        objStateParam.objStreamParam.bstrAudioDevice = objStreamParam.strMicName;
                    }
                    // The key and key-array fields both take the same value from
                    // AllStreamKeyUrlInfo, and the URL fields do likewise.
                    objStateParam.objStreamParam.bstrStreamKey = profileList[loopCnt].AllStreamKeyUrlInfo.GetStreamKey;
                    objStateParam.objStreamParam.bstrStreamKeyArray = profileList[loopCnt].AllStreamKeyUrlInfo.GetStreamKey;
                    objStateParam.objStreamParam.bstrStreamURL = profileList[loopCnt].AllStreamKeyUrlInfo.GetStreamUrl;
                    objStateParam.objStreamParam.bstrStreamUrlArray = profileList[loopCnt].AllStreamKeyUrlInfo.GetStreamUrl;
                    objStateParam.objStreamParam.bstrSenderIdArray = profileList[loopCnt].AllStreamKeyUrlInfo.GetStreamId;

                    // File Path
                    String strFilePath = ControllayerHelp.GetRegistySaveFolder();

                    // Without a usable save folder, this profile is skipped entirely rather than
                    // added with partial settings.
                    if (String.IsNullOrEmpty(strFilePath) || !Directory.Exists(strFilePath))
                    {
                        CAVerDebug.Log("FileName is Fail.");
                    }
                    else
                    {
                        if (objStreamParam.bIsDump == true)
                        {
                            objStateParam.objStreamParam.bRecordStream = Convert.ToInt32(true);
                            // The dump file name is folder + "\" + strFileName + the description
                            // text of REC_H264.
                            objStateParam.objStreamParam.bstrFileName = strFilePath + "\\" + objStreamParam.strFileName + EnumHelper.GetDescription(GraphManagerParam.REC_TYPE.REC_H264);
                        }

                        bool IsDesktopAudioOption = objStreamParam.bDesktopAudio;
                        if (IsDesktopAudioOption)
                        {
                            // Desktop audio replaces the sound card with the DESKTOP_AUDIO
                            // constant.
                            objStateParam.objStreamParam.bstrSoundCard = ControllayerConstance.DESKTOP_AUDIO;
                        }

                        if (string.IsNullOrEmpty(profileList[loopCnt].strAudioCapInput) == false)
                        {
                            objStateParam.objStreamParam.bstrInputAudioDevice = profileList[loopCnt].strAudioCapInput;
                        }

                        objStateParam.bIsRecordMP3 = objStreamParam.bIsRecordMP3;
                        if (objStateParam.bIsRecordMP3)
                        {
                            objStateParam.objRecordMP3Param.unAudioBitRate = (uint)profileList[loopCnt].nAudioBitrate;
                            // The MP3 file uses the same folder and base name with the REC_MP3
                            // description appended.
                            objStateParam.objRecordMP3Param.strFileName = strFilePath + "\\" + objStreamParam.strFileName + EnumHelper.GetDescription(GraphManagerParam.REC_TYPE.REC_MP3);
                            objStateParam.objRecordMP3Param.unAuidoChannel = (uint)profileList[loopCnt].nAudioChannel;
                        }

                        objStateParam.objStreamParam.dwHwEncoderType = (uint)profileList[loopCnt].eEncoder;
                        objStateParam.objStreamParam.bIsOptimalProfile = Convert.ToInt32(profileList[loopCnt].bOptimalProfile);
                        objStreamStateParamList.Add(objStateParam);
                    }
                }
            }

            // Succeeds only if at least one profile produced an entry.
            if (objStreamStateParamList.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills the record parameters of one stream state parameter from objBackupProfile, which
        /// must be non-null. A missing save folder returns false after most fields are already
        /// written. In dump mode the record file name copies the stream's dump file name set
        /// earlier by SetStreamParam.
        /// </summary>
        virtual public bool SetBackupParam(STREAM_PARAM objStreamParam, ref CSTREAM_STATE_PARAM objStreamStateParam)
        {
            CREG_USER_PROFILE objBackupUserProfile = objStreamParam.objBackupProfile;
            {
                objStreamStateParam.objRecParam.style = (UInt32)GraphManagerParam.AVGRAPHSTYLE.AVGRAPH_H264;
                objStreamStateParam.objRecParam.h264.nVideo_RcAverageBitrate = (uint)objBackupUserProfile.nVideoBitrate;
                objStreamStateParam.objRecParam.h264.nAudio_Channel = (uint)objBackupUserProfile.nAudioChannel;
                objStreamStateParam.objRecParam.h264.nAudio_EncodeValue = (uint)objBackupUserProfile.nAudioBitrate;

                // Resolution
                String strResolution = objBackupUserProfile.strResolution;
                // Same "WIDTHxHEIGHT" parsing as in SetStreamParam; a string without "x" throws.
                int idx = strResolution.IndexOf("x");
                int nRezWidth = Convert.ToInt32(strResolution.Substring(0, idx));
                int nRezHeight = Convert.ToInt32(strResolution.Substring(idx + 1, strResolution.Length - idx - 1));
                objStreamStateParam.objRecParam.h264.nVideo_Height = (uint)nRezHeight;
                objStreamStateParam.objRecParam.h264.nVideo_Width = (uint)nRezWidth;
                objStreamStateParam.objRecParam.lFrameRate = objBackupUserProfile.nFPS;
                // Same GOP rule: GOP multiplied by FPS, with 0 replaced by 30.
                objStreamStateParam.objRecParam.h264.nVideo_GopLength = (uint)(objBackupUserProfile.nVideoGOP * objBackupUserProfile.nFPS);
                if (objStreamStateParam.objRecParam.h264.nVideo_GopLength <= 0)
                    objStreamStateParam.objRecParam.h264.nVideo_GopLength = 30;
                objStreamStateParam.objRecParam.h264.nVideo_Profile = (uint)objBackupUserProfile.eH264Profile;
                objStreamStateParam.objRecParam.h264.nVideo_Level = (uint)objBackupUserProfile.eH264Level;
                objStreamStateParam.objRecParam.h264.nQualityLevel = (uint)objBackupUserProfile.eH264Quality;
                objStreamStateParam.objRecParam.h264.nPresetConfig = (uint)objBackupUserProfile.eNvidiaQuality;
                objStreamStateParam.objRecParam.h264.nCodec = (uint)objBackupUserProfile.nCodecType;
                objStreamStateParam.objRecParam.h264.nVideo_BitDepth = (uint)objBackupUserProfile.nBitDepth;

                if (String.IsNullOrEmpty(objStreamParam.strMicName) == true)
                {
                    objStreamStateParam.objRecParam.bstrAudioDevice = null;
                }
                else
                {
                    objStreamStateParam.objRecParam.bstrAudioDevice = objStreamParam.strMicName;
                }

                // File Path
                String strFilePath = ControllayerHelp.GetRegistySaveFolder();

                if (String.IsNullOrEmpty(strFilePath) || !Directory.Exists(strFilePath))
                {
                    CAVerDebug.Log("FileName is Fail.");
                    return false;
                }

                if (objStreamParam.bIsDump == true)
                {
                    objStreamStateParam.objStreamParam.bRecordStream = Convert.ToInt32(true);
                    // Reuses bstrFileName from the stream parameters, so the call depends on
                    // SetStreamParam having run with bIsDump first.
                    objStreamStateParam.objRecParam.bstrFileName = objStreamStateParam.objStreamParam.bstrFileName;
                }

                bool IsDesktopAudioOption = objStreamParam.bDesktopAudio;
                if (IsDesktopAudioOption)
                {
                    objStreamStateParam.objRecParam.bstrSoundCard = ControllayerConstance.DESKTOP_AUDIO;
                }

                if (string.IsNullOrEmpty(objBackupUserProfile.strAudioCapInput) == false)
                {
                    objStreamStateParam.objRecParam.bstrInputAudioDevice = objBackupUserProfile.strAudioCapInput;
                }

                objStreamStateParam.objRecParam.dwHwEncoderType = (uint)objBackupUserProfile.eEncoder;
                objStreamStateParam.objRecParam.bIsOptimalProfile = Convert.ToInt32(objBackupUserProfile.bOptimalProfile);

                return true;
            }
        }

        /// <summary>
        /// Closes the stream backup subgraph, but only in STREAM_STATE with a sink control;
        /// otherwise it returns false. The record path is cleared whatever the close returns.
        /// </summary>
        virtual public bool StopStreamBackUp()
        {
            if (m_objState == null || m_objState.State != DeviceState.STREAM_STATE || m_objSinkCtrl == null)
            {
                return false;
            }

            bool bRet = m_objSinkCtrl.CloseSubGraphRecord((int)GraphManagerLib.AVER_GRAPH_TYPE.AV_STREAM_BUP, 1);
            ChangeRecordPath("");

            return bRet;
        }

        #region Cut Video, Record Trancode for Export Video

        /// <summary>
        /// Forwards to the single-graph control and returns false when there is none;
        /// SetCutVideoDuration and StopCutVideoExportMode follow the same pattern.
        /// </summary>
        public bool GetCutVideoExportStatus(ref bool bExport, ref double dCurPos)
        {
            bool bRet = false;
            if (m_objSingleCtrl == null)
            {
                return bRet;
            }
            bRet = m_objSingleCtrl.GetCutVideoExportStatus(ref bExport, ref dCurPos);
            return bRet;
        }
        public bool SetCutVideoDuration(double dStartPos, double dEndPos)
        {
            bool bRet = false;
            if (m_objSingleCtrl == null)
            {
                return bRet;
            }
            bRet = m_objSingleCtrl.SetCutVideoDuration(dStartPos, dEndPos);
            return bRet;
        }
        public bool StopCutVideoExportMode()
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            // Closes only the export-video subgraph with a device source type. A subgraph started
            // with bTranscode is a different subgraph type.
            bool bRet = m_objSingleCtrl.CloseSubGraphRecord((Int32)GraphManagerParam.AVSUBGRAPH_TYPE.ASG_EXPORT_VIDEO, (Int32)GraphManagerParam.AVSUBGRAPH_SOURCE_TYPE.ASST_DEVICE);
            return bRet;
        }
        /// <summary>
        /// Builds H.264 record parameters from the user profile and opens an export subgraph, or a
        /// transcode subgraph when bTranscode is set, on the single-graph control. m_objProfile is
        /// replaced before any validation, so a later ReBuildGraph dispatches to StartRecordMode
        /// even if this call fails.
        /// </summary>
        public bool StartCutVideoExportMode(RECORD_PARAM objRecordParam, bool bTranscode = false)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            m_objProfile = objRecordParam;

            var userProfile = objRecordParam.objUserProfile;
            CRECORD_STATE_PARAM objStateParam = new CRECORD_STATE_PARAM();
            {
                objStateParam.objRecParam.style = (UInt32)GraphManagerParam.AVGRAPHSTYLE.AVGRAPH_H264;
                objStateParam.objRecParam.bstrFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + EnumHelper.GetDescription(GraphManagerParam.REC_TYPE.REC_H264);
                objStateParam.objRecordMP3Param.strFileName = objRecordParam.strPath + "\\" + objRecordParam.strFileName + EnumHelper.GetDescription(GraphManagerParam.REC_TYPE.REC_MP3);
                VIDEO_BR_RANGE vbr;
                vbr = new VIDEO_BR_RANGE();
                // Fails before any subgraph is created if the supported bitrate range is
                // unavailable.
                bool bRet = GetSupportVideoBitRate(ref vbr);
                if (!bRet)
                {
                    CAVerDebug.Log("GetSupportVideoBitRate is fail.");
                    return false;
                }

                int nVideoBitRate = userProfile.nVideoBitrate;
                // Only the lower bound is applied. For example, with lMinBitRate 1000 and a
                // profile value of 500, 1000 is used, and any value above the minimum passes
                // unchanged.
                if (userProfile.nVideoBitrate < vbr.lMinBitRate)
                {
                    nVideoBitRate = Convert.ToInt32(vbr.lMinBitRate);
                }

                objStateParam.objRecParam.h264.nVideo_RcAverageBitrate = (uint)nVideoBitRate;

                objStateParam.objRecParam.h264.nAudio_Channel = (uint)userProfile.nAudioChannel;
                objStateParam.objRecParam.h264.nAudio_EncodeValue = (uint)userProfile.nAudioBitrate;

                objStateParam.objRecordMP3Param.unAudioBitRate = (uint)userProfile.nAudioBitrate;
                objStateParam.objRecordMP3Param.unAuidoChannel = (uint)userProfile.nAudioChannel;
                // Resolution
                String strResolution = userProfile.strResolution;
                int idx = strResolution.IndexOf("x");
                // Convert.ToUInt32 throws on negative or non-numeric text; a missing "x" makes
                // Substring throw first.
                UInt32 nRezWidth = Convert.ToUInt32(strResolution.Substring(0, idx));
                UInt32 nRezHeight = Convert.ToUInt32(strResolution.Substring(idx + 1, strResolution.Length - idx - 1));
                objStateParam.objRecParam.h264.nVideo_Width = nRezWidth;
                objStateParam.objRecParam.h264.nVideo_Height = nRezHeight;

                // GOP multiplied by FPS, with 0 replaced by 30, as in the stream path.
                objStateParam.objRecParam.h264.nVideo_GopLength = (uint)(userProfile.nVideoGOP * userProfile.nFPS);
                if (objStateParam.objRecParam.h264.nVideo_GopLength <= 0)
                    objStateParam.objRecParam.h264.nVideo_GopLength = 30;

                objStateParam.objRecParam.h264.nVideo_Profile = (uint)userProfile.eH264Profile;
                objStateParam.objRecParam.h264.nVideo_Level = (uint)userProfile.eH264Level;
                objStateParam.objRecParam.h264.nQualityLevel = (uint)userProfile.eH264Quality;
                objStateParam.objRecParam.h264.nPresetConfig = (uint)userProfile.eNvidiaQuality;
                objStateParam.objRecParam.h264.nCodec = (uint)userProfile.nCodecType;
                objStateParam.objRecParam.h264.nVideo_BitDepth = (uint)userProfile.nBitDepth;

                objStateParam.objRecParam.h264.nAudio_SamplingFrequency = 48000;//48kHz, important!
                objStateParam.objRecParam.lFrameRate = userProfile.nFPS;

                // MP3 output is turned off here even though the MP3 file name and audio fields
                // were filled above.
                objStateParam.bIsRecordMP3 = false;

                objStateParam.objRecParam.dwHwEncoderType= (System.UInt32)userProfile.eEncoder;
                objStateParam.objRecParam.bIsOptimalProfile = Convert.ToInt32(userProfile.bOptimalProfile);
            }

            GraphManagerLib.AVGraphParam objGParam = new GraphManagerLib.AVGraphParam();
            {
                // recParam gets the record parameters built above, then the source audio sample
                // rate is added to the copy held in objGParam.
                objGParam.recParam = objStateParam.objRecParam;

                objGParam.recParam.lAudioSourceSamplerate = (int)objRecordParam.lSrcAudioSamplerate;
            }

            Int64 lnSubGraphFlags = 0;
            Boolean bSucceed = false;
            // The subgraph type is the only difference between export and transcode; both use the
            // same parameters.
            if (bTranscode == false)
            {
                bSucceed = m_objSingleCtrl.CreateSubGraphRecord((Int32)GraphManagerParam.AVSUBGRAPH_TYPE.ASG_EXPORT_VIDEO, objGParam, ref lnSubGraphFlags);
            }
            else
            {
                bSucceed = m_objSingleCtrl.CreateSubGraphRecord((Int32)GraphManagerParam.AVSUBGRAPH_TYPE.ASG_TRANSCODE_VIDEO, objGParam, ref lnSubGraphFlags);
            }

            // On failure, a GRAPH_INFO event with CReturnRecordPlugIn is posted for this device.
            if (bSucceed == false)
            {
                CAVerDebug.Log("+:[ChangeState:RECORD_STATE] return {0}", bSucceed);
                UInt32 nID = (UInt32)GraphManagerParam.START_GRAPH_RESULT.CReturnRecordPlugIn;
                Dictionary<string, UInt32> data = new Dictionary<string, UInt32>();
                data.Add(DisplayName, nID);
                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, data);
                return false;
            }

            return bSucceed;
        }
        #endregion
    }
}
