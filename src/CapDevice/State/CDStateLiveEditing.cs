/*
 * Runs a capture device in live editing mode. It builds a sink graph and an SBE source graph
 * joined by shared memory and mutex names, or one single graph holding both, then runs them. While
 * they run, marked timeline ranges can be exported either to MP4 through the source master or to
 * TS through the sink master. ChangeActionToTimeShiftRecordorStopRecord toggles between starting
 * and stopping such an export, and m_eState stays LIVE_EDITING_EXPORT_STATE while one runs.
 * Timeline positions are mapped to graph time from the tick count taken when the graph was built,
 * and an unmanaged array of export segments is owned here and freed on stop or teardown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using GraphManagerLib;
using Controllayer.ComInterop;
using Controllayer.GraphManagerParam;
using Controllayer.StateParam;
using InfoTracker;

namespace Controllayer.CapDevice.State
{
    internal class CDStateLiveEditing : CDeviceState
    {
        /// <summary>
        /// Chooses between LIVE_EDITING_LIVE_STATE and LIVE_EDITING_STATE whenever the state is set
        /// after init or after an export ends.
        /// </summary>
        protected bool m_bIsLive;
        /// <summary>
        /// Copied from the profile in InitState; true selects the MP4 export through the source
        /// master, false the TS export through the sink master.
        /// </summary>
        protected bool m_bIsExportMP4;
        /// <summary>
        /// Holds the tick count taken at graph creation, the timeline duration, the ring buffer
        /// flag and the start and stop of a running TS export.
        /// </summary>
        private TimeShiftTimeInfo m_objTimeInfo = new TimeShiftTimeInfo();
        private IntPtr m_pEVRWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Unmanaged array of SBE_CUTOFF_POSITION_NODE owned by this object; while it is non-zero
        /// the MP4 profile points at it, and FreeMergeSegmentsList releases it and clears that
        /// pointer together.
        /// </summary>
        private IntPtr m_pMergeSegmentsList = IntPtr.Zero;

        public bool LiveState
        {
            get { return this.m_bIsLive; }
            set { this.m_bIsLive = value; }
        }

        // the graph's duration; a ring buffer keeps the length that was set for it
        public long Duration
        {
            get { return this.m_objTimeInfo.m_lDuration; }
            set
            {
                if (!this.m_objTimeInfo.m_bIsRingBuffer)
                {
                    this.m_objTimeInfo.m_lDuration = value;
                }
            }
        }

        /// <summary>
        /// Writes the duration even in ring buffer mode, where the Duration setter ignores new
        /// values.
        /// </summary>
        public long RingBufferDuration
        {
            set { this.m_objTimeInfo.m_lDuration = value; }
        }

        public bool RingBuffer
        {
            get { return this.m_objTimeInfo.m_bIsRingBuffer; }
            set { this.m_objTimeInfo.m_bIsRingBuffer = value; }
        }

        public IntPtr EVRWindowHandle
        {
            get { return this.m_pEVRWindowHandle; }
            set { this.m_pEVRWindowHandle = value; }
        }

        public bool bIsExportMP4
        {
            get { return this.m_bIsExportMP4; }
            set { this.m_bIsExportMP4 = value; }
        }

        public override string ClassName()
        {
            return "CDStateLiveEditing";
        }

        public CDStateLiveEditing(AVER_DEVICE_INFO objDeviceInfo, CSinkMaster objSinkCtrl, CSourceMaster objSrcCtrl)
            : base(objDeviceInfo, objSinkCtrl, objSrcCtrl)
        {
            CAVerDebug.Log("+");

            CAVerDebug.Log("-");
        }

        public CDStateLiveEditing(AVER_DEVICE_INFO objDeviceInfo, CSingleMaster objSingleCtrl)
            : base(objDeviceInfo, objSingleCtrl)
        {
            CAVerDebug.Log("+");

            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Branches on device name first, so screen capture and PIP base devices take the
        /// sink/source path even when a single graph control exists. Only after a graph is built
        /// are the MP3 and MP4 flags read, the state set and the graphs run.
        /// </summary>
        public override bool InitState(object objParam, uint unPipeID, ref long rlErrCode, uint unRunGraphDelayTime = 0)
        {
            bool bRes = false;

            if (this.m_objDeviceInfo.strDeviceName == ControllayerConstance.SCREEN_CAPTURE)
            {
                bRes = this.InitScreenCaptureState(objParam, unPipeID, ref rlErrCode);
            }
            else if (this.m_objDeviceInfo.strDeviceName == ControllayerConstance.PIP_BASE_CAPTURE)
            {
                bRes = this.InitPIPCaptureState(objParam, unPipeID, ref rlErrCode);
            }
            else if (m_objSingleCtrl != null)
            {
                bRes = this.InitSingleGraphState(objParam, unPipeID, ref rlErrCode);
            }
            else
            {
                bRes = this.InitHwCaptureState(objParam, unPipeID, ref rlErrCode);
            }
            if (!bRes)
            {
                CAVerDebug.Log("Create Graph is Fail.");
                return false;
            }

            // Cannot be null here: every init branch has already returned false when the parameter
            // is not a CTIMESHIFT_STATE_PARAM.
            CTIMESHIFT_STATE_PARAM objProfile = objParam as CTIMESHIFT_STATE_PARAM;
            this.m_bIsRecordMP3 = objProfile.bIsRecordMP3;
            this.m_bIsExportMP4 = objProfile.bIsMP4;

            this.m_eState = this.m_bIsLive ? DeviceState.LIVE_EDITING_LIVE_STATE : DeviceState.LIVE_EDITING_STATE;

            // The state is assigned before RUN, so it stays set even when running the graphs fails
            // and false is returned.
            bRes = this.ChangeAction(DeviceAction.RUN, ref rlErrCode);
            if (!bRes)
            {
                CAVerDebug.Log("Change Action. is Fail.");
            }

            return bRes;
        }

        /// <summary>
        /// For a single graph this hands out the wrapper built in InitSingleGraphState; with no
        /// source master it returns false and leaves the ref unchanged.
        /// </summary>
        public bool GetSourceControl(ref CSourceMaster objSrcCtrl)
        {
            if (m_objSrcCtrl == null)
            {
                CAVerDebug.Log("PipeSourceGraph is Fail(Null).");
                return false;
            }

            objSrcCtrl = m_objSrcCtrl;
            return true;
        }

        // Maps a position of the live editing timeline to the time of the graph: once the ring buffer
        // is full, the timeline shows only the last Duration of the graph.
        public long UpdateStartTime(long lTime)
        {
            // Negative positions, such as the -1 sent from UninitState, and graphs without a ring
            // buffer pass through unchanged.
            if (lTime < 0 || !m_objTimeInfo.m_bIsRingBuffer)
            {
                return lTime;
            }

            // Milliseconds since graph creation, scaled to 100-ns units to match TimeSpan ticks;
            // the difference is cast to uint, so in the default unchecked context it stays correct
            // across a wrap of Environment.TickCount.
            long lHWStopTime = (uint)(Environment.TickCount - m_objTimeInfo.m_unStartTimeshiftTime) * 10000L;
            if (lHWStopTime > m_objTimeInfo.m_lDuration)
            {
                // Example: after 120 s the elapsed value is 1,200,000,000; with a Duration of
                // 600,000,000 (60 s), a position of 100,000,000 (10 s) becomes 1,200,000,000 -
                // 500,000,000 = 700,000,000, which is 70 s into the graph. Before the buffer has
                // filled, positions are already graph time.
                lTime = lHWStopTime - (m_objTimeInfo.m_lDuration - lTime);
            }
            return lTime;
        }

        /// <summary>
        /// Turns each (start, stop) pair into a cutoff node mapped through UpdateStartTime and
        /// stores the nodes as the unmanaged merge list. An MP4 export started afterwards uses this
        /// list instead of its own start and stop arguments. Null or empty input returns false and
        /// leaves any earlier list in place.
        /// </summary>
        public bool ExportListToPtr(List<KeyValuePair<TimeSpan, TimeSpan>> listExport)
        {
            if (listExport == null || listExport.Count == 0)
            {
                CAVerDebug.Log("Export list is empty.");
                return false;
            }

            List<SBE_CUTOFF_POSITION_NODE> listNode = new List<SBE_CUTOFF_POSITION_NODE>();
            foreach (KeyValuePair<TimeSpan, TimeSpan> objExport in listExport)
            {
                SBE_CUTOFF_POSITION_NODE objNode = new SBE_CUTOFF_POSITION_NODE();
                objNode.llStartTime = UpdateStartTime(objExport.Key.Ticks);
                objNode.llStopTime = UpdateStartTime(objExport.Value.Ticks);
                listNode.Add(objNode);
            }

            return SetMergeSegmentsList(listNode);
        }

        /// <summary>
        /// Replaces any earlier array: frees it, allocates one contiguous block for Count nodes and
        /// marshals node i at offset i * node size. It then points the MP4 time-shift parameter at
        /// the block with its count, and returns false without allocating when init has stored no
        /// time-shift profile.
        /// </summary>
        private bool SetMergeSegmentsList(List<SBE_CUTOFF_POSITION_NODE> listNode)
        {
            CTIMESHIFT_STATE_PARAM objProfile = m_objProfile as CTIMESHIFT_STATE_PARAM;
            if (objProfile == null)
            {
                CAVerDebug.Log("TransformParam to CTIMESHIFT_STATE_PARAM is Fail.");
                return false;
            }

            FreeMergeSegmentsList();

            int nNodeSize = Marshal.SizeOf<SBE_CUTOFF_POSITION_NODE>();
            m_pMergeSegmentsList = Marshal.AllocHGlobal(nNodeSize * listNode.Count);
            for (int i = 0; i < listNode.Count; i++)
            {
                // fDeleteOld is false because the block comes straight from AllocHGlobal and holds
                // no earlier structure to release.
                Marshal.StructureToPtr<SBE_CUTOFF_POSITION_NODE>(listNode[i], m_pMergeSegmentsList + (i * nNodeSize), false);
            }

            objProfile.objMP4TimeShiftParam.pMergeSegmentsList = m_pMergeSegmentsList;
            objProfile.objMP4TimeShiftParam.nMergeSegmentSize = (uint)listNode.Count;
            return true;
        }

        /// <summary>
        /// Returns at once when nothing is allocated, so repeated calls do nothing. Otherwise it
        /// frees the block and zeroes both the field and the profile's pointer and count, so native
        /// parameters do not keep the freed address.
        /// </summary>
        private void FreeMergeSegmentsList()
        {
            if (m_pMergeSegmentsList == IntPtr.Zero)
            {
                return;
            }

            Marshal.FreeHGlobal(m_pMergeSegmentsList);
            m_pMergeSegmentsList = IntPtr.Zero;

            CTIMESHIFT_STATE_PARAM objProfile = m_objProfile as CTIMESHIFT_STATE_PARAM;
            if (objProfile != null)
            {
                objProfile.objMP4TimeShiftParam.pMergeSegmentsList = IntPtr.Zero;
                objProfile.objMP4TimeShiftParam.nMergeSegmentSize = 0;
            }
        }

        // nMode 0: export the marked segments (or stop the running export), other modes end the export graph.
        public bool ChangeActionToTimeShiftRecordorStopRecord(int nMode, long lSartTime, long lStopTime, int lhwnd, bool bStopNow = false)
        {
            // With nMode 0 the call stops a running export or starts a new one; any other nMode
            // always goes to the stop branch. It fails early without a time-shift profile, without
            // a source master, or in TS mode without a sink master.
            bool bRes = false;
            CTIMESHIFT_STATE_PARAM objProfile = m_objProfile as CTIMESHIFT_STATE_PARAM;
            if (objProfile == null)
            {
                CAVerDebug.Log("TransformParam to CTIMESHIFT_STATE_PARAM is Fail.");
                return bRes;
            }

            if (m_objSrcCtrl == null)
            {
                CAVerDebug.Log("PipeSourceGraph is Fail(Null).");
                return bRes;
            }

            if (!m_bIsExportMP4 && m_objSinkCtrl == null)
            {
                CAVerDebug.Log("SinkCtrlGraph is Fail(Null).");
                return bRes;
            }

            // The current end of the recorded stream in 100-ns units, computed as in
            // UpdateStartTime; it is the stop point for both kinds of stop.
            long lHWStopTime = (uint)(Environment.TickCount - m_objTimeInfo.m_unStartTimeshiftTime) * 10000L;

            if (m_eState == DeviceState.LIVE_EDITING_EXPORT_STATE || nMode != 0)
            {
                if (m_bIsExportMP4)
                {
                    if (nMode == 0)
                    {
                        // UninitState passes bStopNow as true so teardown does not wait on the
                        // export.
                        bRes = m_objSrcCtrl.StopSbeMp4Record(lHWStopTime, bStopNow);
                    }
                    else
                    {
                        bRes = m_objSrcCtrl.CloseSbeMp4RecordGraph(nMode);
                    }
                    if (!bRes)
                    {
                        CAVerDebug.Log("Stop Mp4 export is fail.");
                        return bRes;
                    }
                    // Once the MP4 export has stopped, the segment array is released and the next
                    // export must supply segments again.
                    FreeMergeSegmentsList();
                }
                else
                {
                    AVMSBE_TSFILE_INFO objTimeShiftFile = new AVMSBE_TSFILE_INFO();
                    objTimeShiftFile.llStartTime = m_objTimeInfo.m_lStartSbeRecordTime;
                    objTimeShiftFile.llStopTime = lHWStopTime;
                    // A failed position lookup is only logged, and the TS export is still stopped
                    // with whatever the structure holds.
                    bRes = m_objSrcCtrl.GetSbeFilePosInfo(ref objTimeShiftFile);
                    if (!bRes)
                    {
                        CAVerDebug.Log("GetSbeFilePosInfo is fail.");
                    }

                    bRes = m_objSinkCtrl.StopSbeTsRecord(objTimeShiftFile);
                    if (!bRes)
                    {
                        CAVerDebug.Log("StopSbeTsRecord is fail.");
                        return bRes;
                    }
                    m_objTimeInfo.m_lStartSbeRecordTime = 0;
                }

                // Back in the live or non-live editing state chosen by m_bIsLive, so the next
                // mode-0 call starts a new export.
                m_eState = m_bIsLive ? DeviceState.LIVE_EDITING_LIVE_STATE : DeviceState.LIVE_EDITING_STATE;
                return bRes;
            }

            // One trailing underscore is removed before "_" and a fourteen-digit local timestamp
            // are added, so "Clip_" and "Clip" both give "Clip_" plus the timestamp. The extension
            // comes from the REC_TYPE description.
            if (!String.IsNullOrEmpty(objProfile.strFileName) && objProfile.strFileName.EndsWith("_"))
            {
                objProfile.strFileName = objProfile.strFileName.Substring(0, objProfile.strFileName.Length - 1);
            }
            string strFileName = Path.Combine(objProfile.strFilePath, objProfile.strFileName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss"));

            if (m_bIsExportMP4)
            {
                // Without a list from ExportListToPtr, one segment is built from the raw
                // arguments; unlike ExportListToPtr, these are not mapped through UpdateStartTime.
                if (m_pMergeSegmentsList == IntPtr.Zero)
                {
                    SBE_CUTOFF_POSITION_NODE objNode = new SBE_CUTOFF_POSITION_NODE();
                    objNode.llStartTime = lSartTime;
                    objNode.llStopTime = lStopTime;
                    SetMergeSegmentsList(new List<SBE_CUTOFF_POSITION_NODE>() { objNode });
                }

                objProfile.objMP4TimeShiftParam.bstrFileName = strFileName + EnumHelper.GetDescription(REC_TYPE.REC_H264);
                bRes = m_objSrcCtrl.StartSbeMp4Record(DeviceName, objProfile.objMP4TimeShiftParam, lhwnd);
                if (!bRes)
                {
                    CAVerDebug.Log("StartSbeMp4Record is Fail.");
                    return bRes;
                }
            }
            else
            {
                // The positions are passed by ref so GetSbeFilePosInfo can adjust them. The
                // adjusted start is kept as the start of the later stop call, and the structure is
                // written back into the profile before the TS export starts.
                AVMSBE_TSFILE_INFO objTimeShiftFile = objProfile.objTSTimeShiftParam;
                objTimeShiftFile.llStartTime = lSartTime;
                objTimeShiftFile.llStopTime = lStopTime;
                bRes = m_objSrcCtrl.GetSbeFilePosInfo(ref objTimeShiftFile);
                if (!bRes)
                {
                    CAVerDebug.Log("GetSbeFilePosInfo is fail.");
                }
                m_objTimeInfo.m_lStartSbeRecordTime = objTimeShiftFile.llStartTime;
                m_objTimeInfo.m_lStopSbeRecordTime = objTimeShiftFile.llStopTime;
                objProfile.objTSTimeShiftParam = objTimeShiftFile;

                bRes = m_objSinkCtrl.StartSbeTsRecord(strFileName + EnumHelper.GetDescription(REC_TYPE.REC_TS), objProfile.objTSTimeShiftParam);
                if (!bRes)
                {
                    CAVerDebug.Log("StartSbeTsRecord is fail.");
                    return bRes;
                }
            }

            // Only a successful start reaches here, so LIVE_EDITING_EXPORT_STATE means an export
            // is running and the next mode-0 call stops it.
            m_eState = DeviceState.LIVE_EDITING_EXPORT_STATE;
            return bRes;
        }

        public override bool ChangeAction(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            // Asking for the current action returns true without touching the graphs. A single
            // graph is run or stopped alone. Otherwise the sink graph goes first and the source
            // graph is acted on only after the sink call succeeds. Actions other than RUN and STOP
            // return false, and m_eAction changes only on success.
            bool bRes = false;
            CAVerDebug.Log("+ ChangeAction={0}", eAction);

            if (eAction == this.m_eAction)
            {
                return true;
            }

            if (m_objSingleCtrl != null)
            {
                switch (eAction)
                {
                    case DeviceAction.RUN:
                        bRes = m_objSingleCtrl.RunGraph(ref rlErrCode);
                        break;
                    case DeviceAction.STOP:
                        bRes = m_objSingleCtrl.StopGraph();
                        break;
                }
            }
            else
            {
                if (m_objSinkCtrl == null || m_objSrcCtrl == null)
                {
                    CAVerDebug.Log("SinkCtrlGraph or PipeSourceGraph is Fail(Null).");
                    return false;
                }

                switch (eAction)
                {
                    case DeviceAction.RUN:
                        bRes = m_objSinkCtrl.RunGraph(ref rlErrCode);
                        if (bRes)
                        {
                            bRes = m_objSrcCtrl.RunGraph(ref rlErrCode);
                        }
                        break;
                    case DeviceAction.STOP:
                        bRes = m_objSinkCtrl.StopGraph();
                        if (bRes)
                        {
                            bRes = m_objSrcCtrl.StopGraph();
                        }
                        break;
                }
            }

            if (bRes)
            {
                this.m_eAction = eAction;
            }

            return bRes;
        }

        public override bool UninitState(object obj = null)
        {
            // Teardown runs in order: a running export is stopped at once, the segment array is
            // freed, then each existing graph control is stopped and closed. Failures are logged
            // and teardown continues. The result is that of the last call made, so earlier
            // failures do not show in it, and with no controls and no export it is false.
            bool bRes = false;

            if (this.m_eState == DeviceState.LIVE_EDITING_EXPORT_STATE)
            {
                bRes = this.ChangeActionToTimeShiftRecordorStopRecord(0, -1, -1, 0, true);
            }
            FreeMergeSegmentsList();

            if (m_objSrcCtrl != null)
            {
                bRes = this.m_objSrcCtrl.StopGraph();
                if (!bRes)
                {
                    CAVerDebug.Log("Stop SbeSrcCtrl return Fail.");
                }
                bRes = this.m_objSrcCtrl.CloseGraph();
                if (!bRes)
                {
                    CAVerDebug.Log("Close SbeSrcCtrl return Fail.");
                }
            }

            if (this.m_objSinkCtrl != null)
            {
                bRes = this.m_objSinkCtrl.StopGraph();
                if (!bRes)
                {
                    CAVerDebug.Log("Stop SinkGraph return Fail.");
                }
                bRes = this.m_objSinkCtrl.CloseGraph();
                if (!bRes)
                {
                    CAVerDebug.Log("Close SinkGraph return Fail.");
                }
            }

            if (this.m_objSingleCtrl != null)
            {
                bRes = this.m_objSingleCtrl.StopGraph();
                if (!bRes)
                {
                    CAVerDebug.Log("Stop SingleGraph return Fail.");
                }
                bRes = this.m_objSingleCtrl.CloseGraph();
                if (!bRes)
                {
                    CAVerDebug.Log("Close SingleGraph return Fail.");
                }
            }

            return bRes;
        }

        public override bool InitScreenCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            // Screen capture is the only caller that passes true, which adds the process check,
            // the screen capture parameters and the DTV callback.
            return InitSbeGraphState(objParam, unPipeID, ref rlErrCode, true);
        }

        public override bool InitHwCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            return InitSbeGraphState(objParam, unPipeID, ref rlErrCode, false);
        }

        public override bool InitPIPCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            return InitSbeGraphState(objParam, unPipeID, ref rlErrCode, false);
        }

        private bool InitSbeGraphState(object objParam, uint unPipeID, ref long rlErrCode, bool bIsScreenCapture)
        {
            // The profile is stored before any graph is created, so later export calls find it
            // even if a creation step fails.
            bool bRes = false;
            #region Check params
            if (System.String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("Check DisplayName : DisplayName is Empty.");
                return bRes;
            }

            CTIMESHIFT_STATE_PARAM objProfile = objParam as CTIMESHIFT_STATE_PARAM;
            if (objProfile == null)
            {
                CAVerDebug.Log("[InitState]Transform to CTIMESHIFT_STATE_PARAM is Fail.");
                return bRes;
            }

            if (this.m_objSinkCtrl == null || this.m_objSrcCtrl == null)
            {
                CAVerDebug.Log("SinkGraph or SourceGraph is Fail(Null).");
                return bRes;
            }
            #endregion Check params

            // Both graphs are closed first so init can be repeated. A failed sink close aborts
            // init; a failed source close is only logged.
            bRes = this.m_objSinkCtrl.CloseGraph();
            if (!bRes)
            {
                CAVerDebug.Log("[InitState]Close Sink Graph is Fail.");
                return bRes;
            }

            if (!this.m_objSrcCtrl.CloseGraph())
            {
                CAVerDebug.Log("[InitState]Close Source Graph is Fail.");
            }

            if (bIsScreenCapture)
            {
                bRes = this.CheckScreenCaptureProcInfo(objProfile.objScreenCaptureParam.PrcsInfo);
                if (!bRes)
                {
                    CAVerDebug.Log("CheckScreenCaptureProcInfo is Fail.");
                    return bRes;
                }
            }

            this.m_objProfile = objParam;

            AVGraphParam ObjAVGraphParam = new AVGraphParam();
            ObjAVGraphParam.nPipeId = unPipeID;
            ObjAVGraphParam.tsParam = objProfile.objTimeShiftParam;
            if (bIsScreenCapture)
            {
                ObjAVGraphParam.dtParam = objProfile.objScreenCaptureParam;
            }
            // The timeline origin used by UpdateStartTime and the export methods is this tick
            // count, taken just before the sink graph is built.
            m_objTimeInfo.m_unStartTimeshiftTime = (uint)Environment.TickCount;

            // A sink graph that already reports ready is reused instead of being created again.
            bRes = this.m_objSinkCtrl.IsSinkGraphReady();
            if (!bRes)
            {
                bRes = this.m_objSinkCtrl.CreateGraph(EMFNodeRole.EMFNR_DTV_MP4, ObjAVGraphParam, ref rlErrCode);
            }
            if (!bRes)
            {
                CAVerDebug.Log("Create Sink Graph is Fail.");
                return bRes;
            }

            bRes = bIsScreenCapture ? m_objSinkCtrl.SetDtvCallback() : m_objSinkCtrl.SetSbeSinkCallback();
            if (!bRes)
            {
                CAVerDebug.Log("Set Sink CallBack is Fail.");
                return bRes;
            }

            //Set Data Rate,No Check bRes
            uint nDataRate = (objProfile.objTimeShiftParam.nVideo_RcAverageBitrate + objProfile.objTimeShiftParam.nAudio_EncodeValue) * 1000;
            // Example: a video average bitrate of 4000 and an audio value of 128 give (4000 + 128)
            // * 1000 = 4,128,000; the arithmetic is uint, so very large sums wrap.
            bRes = this.m_objSinkCtrl.SetSbeDataRate(nDataRate);
            if (!bRes)
            {
                CAVerDebug.Log("SetSbeDataRate is Fail.");
            }

            string strMemoryName = string.Empty;
            string strMutexName = string.Empty;
            // The sink's shared memory and mutex names join the two graphs: they go into the
            // source parameters below and, for MP4 profiles, into the MP4 export parameters.
            bRes = this.m_objSinkCtrl.GetShareMemInfo(ref strMemoryName, ref strMutexName);
            if (!bRes)
            {
                CAVerDebug.Log("Get ShareMemInfo is Fail.");
                return bRes;
            }
            if (objProfile.bIsMP4)
            {
                objProfile.objMP4TimeShiftParam.mp4Info.bstrMemoryName = strMemoryName;
                objProfile.objMP4TimeShiftParam.mp4Info.bstrMutexName = strMutexName;
            }

            #region  [CreateGraph][SBE_SOURCE]
            SOURCE_PARAM objParam1 = objProfile.objSourceParam;
            objParam1.nPipeId = unPipeID;
            objParam1.bstrMemoryName = strMemoryName;
            objParam1.bstrMutexName = strMutexName;
            bRes = this.SetSourceParam(ref objParam1);
            if (!bRes)
            {
                CAVerDebug.Log("SetSourceParam is Fail.");
                return bRes;
            }

            bRes = m_objSrcCtrl.CreateGraph(AVGraphMode.GRAPH_SBE_SOURCE, objParam1, ref rlErrCode);
            if (!bRes)
            {
                CAVerDebug.Log("Create SbeSourceGraph is Fail.");
                return bRes;
            }

            // Registers the profile's main window and WM_TIMESHIFT_DISPLAYCHANGE with the source
            // graph; a failure here is only logged and does not fail init.
            if (!m_objSrcCtrl.SetNotifyWnd(objProfile.pMainWnd.ToInt32(), (int)ControllayerConstance.WM_TIMESHIFT_DISPLAYCHANGE))
            {
                CAVerDebug.Log("SetNotifyWnd[WM_TIMESHIFT_DISPLAYCHANGE] is Fail.");
            }
            #endregion  [CreateGraph][SBE_SOURCE]

            return bRes;
        }

        public bool InitSingleGraphState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            // A single GRAPH_SBE_SINK_SOURCE graph takes the place of the sink/source pair. Its
            // source part is wrapped in a new CSourceMaster, so export and GetSourceControl reach
            // it through m_objSrcCtrl as in the two-graph case.
            bool bRes = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return bRes;
            }

            CTIMESHIFT_STATE_PARAM objProfile = objParam as CTIMESHIFT_STATE_PARAM;
            if (objProfile == null)
            {
                CAVerDebug.Log("[InitState]Transform to CTIMESHIFT_STATE_PARAM is Fail.");
                return bRes;
            }

            if (m_objSingleCtrl == null)
            {
                CAVerDebug.Log("SingleGraph is Fail(Null).");
                return bRes;
            }

            bRes = m_objSingleCtrl.CloseGraph();
            if (!bRes)
            {
                CAVerDebug.Log("Close SingleGraph is Fail.");
                return bRes;
            }

            this.m_objProfile = objParam;

            AVGraphParam ObjAVGraphParam = new AVGraphParam();
            ObjAVGraphParam.nPipeId = unPipeID;
            ObjAVGraphParam.tsParam = objProfile.objTimeShiftParam;
            m_objTimeInfo.m_unStartTimeshiftTime = (uint)Environment.TickCount;

            bRes = m_objSingleCtrl.CreateGraph((uint)AVGraphMode.GRAPH_SBE_SINK_SOURCE, ObjAVGraphParam, ref rlErrCode);
            if (!bRes)
            {
                CAVerDebug.Log("CreateGraph SingleGraph is Fail.");
                return bRes;
            }

            /* the single graph holds the SBE source graph: control it through a source master */
            IntPtr pSourceGraph = IntPtr.Zero;
            bRes = m_objSingleCtrl.GetSourceGraphInstance(out pSourceGraph);
            if (!bRes)
            {
                CAVerDebug.Log("GetSourceGraphInstance is Fail.");
                return bRes;
            }

            // The new master replaces any earlier m_objSrcCtrl. It must be created with
            // CoCreateInstance before the graph pointer is attached, and either failure ends init
            // with false.
            this.m_objSrcCtrl = new CSourceMaster(HWInfo);
            bRes = this.m_objSrcCtrl.CoCreateInstance();
            if (bRes)
            {
                bRes = this.m_objSrcCtrl.SetSourceGraphInstance(pSourceGraph);
            }
            if (!bRes)
            {
                CAVerDebug.Log("SetSourceGraphInstance is Fail.");
                return bRes;
            }

            if (!m_objSrcCtrl.SetNotifyWnd(objProfile.pMainWnd.ToInt32(), (int)ControllayerConstance.WM_TIMESHIFT_DISPLAYCHANGE))
            {
                CAVerDebug.Log("SetNotifyWnd[WM_TIMESHIFT_DISPLAYCHANGE] is Fail.");
            }

            return bRes;
        }
    }
}
