/*
 * Implements the recording state of a capture device on top of CDeviceState, for either a
 * sink/source graph pair or a single graph. InitState builds a record subgraph on whichever
 * controller is present, then stores the profile, sets RECORD_STATE and starts MP3 recording.
 * UninitState undoes this in reverse. ChangeAction sends RUN or STOP to one of three variants,
 * chosen by the PIP device name, then by whether a single controller exists, and otherwise by the
 * sink/source pair. The Init*CaptureState methods rebuild graphs in a fixed order: close the sink
 * graph, create it if it is not ready, then configure and create the source graph. The methods
 * share m_eAction, m_objProfile, m_eState and m_bIsRecordMP3 with the base class.
 */
using System;
using System.Runtime.InteropServices;
using GraphManagerLib;
using Controllayer.ComInterop;
using Controllayer.GraphManagerParam;
using Controllayer.StateParam;
using InfoTracker;

namespace Controllayer.CapDevice.State
{
    internal class CDStateRecord : CDeviceState
    {
        /// <summary>
        /// Returns a literal rather than the reflected type name, so renaming the class leaves this
        /// string unchanged.
        /// </summary>
        public override String ClassName()
        {
            return "CDStateRecord";
        }

        /// <summary>
        /// Constructor for the two-graph layout: the sink and source controllers go to the base,
        /// and the body only logs entry and exit.
        /// </summary>
        public CDStateRecord(AVER_DEVICE_INFO objDeviceInfo, CSinkMaster objSinkCtrl, CSourceMaster objSrcCtrl)
            : base(objDeviceInfo, objSinkCtrl, objSrcCtrl)
        {
            CAVerDebug.Log("+");

            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Constructor for the single-graph layout; later, ChangeAction takes the single-graph path
        /// because m_objSingleCtrl is non-null, unless the device name is the PIP capture name.
        /// </summary>
        public CDStateRecord(AVER_DEVICE_INFO objDeviceInfo, CSingleMaster objSingleCtrl)
            : base(objDeviceInfo, objSingleCtrl)
        {
            CAVerDebug.Log("+");

            CAVerDebug.Log("-");
        }

        /// <summary>
        /// Returns false and leaves state untouched when objParam is not a CRECORD_STATE_PARAM,
        /// when neither controller exists, or when subgraph creation fails. unPipeID and
        /// unRunGraphDelayTime are not used here.
        /// </summary>
        public override Boolean InitState(object objParam, uint unPipeID, ref long rlErrCode, uint unRunGraphDelayTime = 0)
        {
            bool bRet = false;
            var objStateParam = objParam as CRECORD_STATE_PARAM;

            if (null == objStateParam)
            {
                CAVerDebug.Log("objStateParam  = null");
                return bRet;
            }

            // Only recParam is filled in; nPipeId keeps its default, unlike in InitHwCaptureState.
            AVGraphParam objGraphParam = new AVGraphParam();
            objGraphParam.recParam = objStateParam.objRecParam;

            // This block only writes diagnostics. Any exception raised while reading the nested
            // record fields is discarded, so logging alone cannot stop initialization.
            try
            {
                CAVerDebug.Log("[RECORD][InitState] bForceHdr: " + objStateParam.objRecParam.bForceHdr);
                CAVerDebug.Log("[RECORD][InitState] bstrDeviceName: " + objStateParam.objRecParam.bstrDeviceName);
                CAVerDebug.Log("[RECORD][InitState] bIsOptimalProfile: " + objStateParam.objRecParam.bIsOptimalProfile);
                CAVerDebug.Log("[RECORD][InitState] bstrFileName: " + objStateParam.objRecParam.bstrFileName);
                CAVerDebug.Log("[RECORD][InitState] dwHwEncoderType: " + objStateParam.objRecParam.dwHwEncoderType);
                CAVerDebug.Log("[RECORD][InitState] lFrameRate: " + objStateParam.objRecParam.lFrameRate);
                CAVerDebug.Log("[RECORD][InitState] Resolution: " + objStateParam.objRecParam.h264.nVideo_Width + "x" + objStateParam.objRecParam.h264.nVideo_Height);
                CAVerDebug.Log("[RECORD][InitState] RcMaxBitrate: " + objStateParam.objRecParam.h264.nVideo_RcMaxBitrate);
                CAVerDebug.Log("[RECORD][InitState] RcAverageBitrate: " + objStateParam.objRecParam.h264.nVideo_RcAverageBitrate);
                CAVerDebug.Log("[RECORD][InitState] TargetFrameRate: " + objStateParam.objRecParam.h264.nVideo_TargetFrameRate);
            }
            catch { }

            // The sink controller takes precedence when both are set. The same subgraph id 9 is
            // requested from either controller, and rlErrCode receives that controller's error
            // code.
            if (null != m_objSinkCtrl)
            {
                bRet = m_objSinkCtrl.CreateSubGraphRecord(9, objGraphParam, ref rlErrCode);
                if (!bRet)
                    return false;
            }
            else if (null != m_objSingleCtrl)
            {
                bRet = m_objSingleCtrl.CreateSubGraphRecord(9, objGraphParam, ref rlErrCode);
                if (!bRet)
                    return false;
            }
            else
            {
                CAVerDebug.Log("m_objSinkCtrl & m_objSingleCtrl = null");
                return false;
            }

            // These assignments run only after subgraph creation succeeds, so a failed InitState
            // keeps the previous profile and state.
            m_objProfile = objStateParam;
            m_eState = DeviceState.RECORD_STATE;
            // Controller-wide MP3 recording for single graphs starts regardless of bIsRecordMP3,
            // using the record file name plus the MP3 bitrate and channel values; UninitState
            // stops it the same way.
            CControllayer.Singleton.StartAllSingleGraphMp3Record(objGraphParam.recParam.bstrFileName, objStateParam.objRecordMP3Param.unAudioBitRate, objStateParam.objRecordMP3Param.unAuidoChannel);
            // The flag is kept so that UninitState knows whether to stop the MP3 graph started
            // below.
            m_bIsRecordMP3 = objStateParam.bIsRecordMP3;
            if (m_bIsRecordMP3)
            {
                StartOrStopMP3Graph(true, objStateParam.objRecordMP3Param);
            }

            return bRet;
        }

        /// <summary>
        /// Reports no frame drop and returns false for every nGraphID.
        /// </summary>
        public override bool CheckMultiStreamFrameState(int nGraphID, out bool bIsDrop)
        {
            bool bRet = false;
            CAVerDebug.Log("+ DeviceAction={0}");
            bIsDrop = false;
            CAVerDebug.Log("-");
            return bRet;
        }

        /// <summary>
        /// Returns true immediately when eAction equals the current m_eAction, so a repeated RUN or
        /// STOP does nothing. The sink/source branch does not receive rlErrCode, so the caller's
        /// code stays as it was on that path.
        /// </summary>
        public override bool ChangeAction(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            CAVerDebug.Log("+ ChangeAction={0}", eAction);

            if (eAction == m_eAction)
            {
                return true;
            }

            if (DeviceName == ControllayerConstance.PIP_BASE_CAPTURE) //PIP
            {
                return ChangeActionForPIPGraph(eAction, ref rlErrCode, objSpecial);
            }
            else if (null != m_objSingleCtrl)
            {
                return ChangeActionForSingleGraph(eAction, ref rlErrCode, objSpecial);
            }
            else
            {
                return ChangeActionForSinkSrcGraph(eAction, objSpecial);
            }
        }

        /// <summary>
        /// Both controllers are required; if either is null the method returns false without
        /// logging. Only RUN and STOP are handled, so any other action returns false and leaves
        /// m_eAction unchanged. objSpecial is not used.
        /// </summary>
        public bool ChangeActionForSinkSrcGraph(DeviceAction eAction, object objSpecial = null)
        {
            bool bRet = false;

            if (null == m_objSrcCtrl)
                return bRet;

            if (null == m_objSinkCtrl)
                return bRet;

            switch (eAction)
            {
                case DeviceAction.RUN:
                    try
                    {
                        // A local error code is used, so run failures on this path are not passed
                        // back to ChangeAction's caller.
                        long lErrCode = 0;
                        // The sink starts before the source, and the source starts only if the
                        // sink did. m_eAction changes only when both succeed, so a source failure
                        // leaves the sink running while the recorded action stays as before.
                        bRet = m_objSinkCtrl.RunGraph(ref lErrCode);
                        if (bRet)
                            bRet = m_objSrcCtrl.RunGraph(ref lErrCode);

                        if (bRet)
                            m_eAction = DeviceAction.RUN;
                    }
                    catch (COMException e)
                    {
                        CAVerDebug.ExceptionLog("Run is COMException : {0}", e);
                    }
                    break;

                case DeviceAction.STOP:
                    try
                    {
                        // STOP reverses the RUN order: the source stops first, and the sink stops
                        // only if the source stopped.
                        bRet = m_objSrcCtrl.StopGraph();
                        if (bRet)
                            bRet = m_objSinkCtrl.StopGraph();

                        if (bRet)
                            m_eAction = DeviceAction.STOP;
                    }
                    catch (COMException e)
                    {
                        CAVerDebug.ExceptionLog("STOP is COMException : {0}", e);
                    }
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// The PIP path drives only the sink graph; the source controller is never touched, and the
        /// error code is passed straight through on RUN.
        /// </summary>
        public bool ChangeActionForPIPGraph(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            bool bRet = false;

            if (null == m_objSinkCtrl)
                return bRet;

            switch (eAction)
            {
                case DeviceAction.RUN:
                    try
                    {
                        bRet = m_objSinkCtrl.RunGraph(ref rlErrCode);

                        if (bRet)
                            m_eAction = DeviceAction.RUN;
                    }
                    catch (COMException e)
                    {
                        CAVerDebug.ExceptionLog("Run is COMException : {0}", e);
                    }
                    break;

                case DeviceAction.STOP:
                    try
                    {
                        bRet = m_objSinkCtrl.StopGraph();

                        if (bRet)
                            m_eAction = DeviceAction.STOP;
                    }
                    catch (COMException e)
                    {
                        CAVerDebug.ExceptionLog("STOP is COMException : {0}", e);
                    }
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// Mirrors the PIP path but drives m_objSingleCtrl, returning false without logging when it
        /// is null.
        /// </summary>
        public bool ChangeActionForSingleGraph(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            bool bRet = false;

            if (null == m_objSingleCtrl)
                return bRet;

            switch (eAction)
            {
                case DeviceAction.RUN:
                    try
                    {
                        bRet = m_objSingleCtrl.RunGraph(ref rlErrCode);

                        if (bRet)
                            m_eAction = DeviceAction.RUN;
                    }
                    catch (COMException e)
                    {
                        CAVerDebug.ExceptionLog("Run is COMException : {0}", e);
                    }
                    break;

                case DeviceAction.STOP:
                    try
                    {
                        bRet = m_objSingleCtrl.StopGraph();

                        if (bRet)
                            m_eAction = DeviceAction.STOP;
                    }
                    catch (COMException e)
                    {
                        CAVerDebug.ExceptionLog("STOP is COMException : {0}", e);
                    }
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// Tears down in the reverse order of InitState: MP3 recording stops first, then record
        /// subgraph 9 is closed on each controller present. Both controllers are tried, so the
        /// return value is the result of the last close attempted, or false when neither exists.
        /// m_eState and m_objProfile are not reset here.
        /// </summary>
        public override bool UninitState(object obj = null)
        {
            bool bRet = false;

            // Runs unconditionally, matching the unconditional start in InitState.
            CControllayer.Singleton.StopAllSingleGraphMp3Record();
            if (m_bIsRecordMP3)
            {
                StartOrStopMP3Graph(false);
            }

            if (null != m_objSinkCtrl)
            {
                bRet = m_objSinkCtrl.CloseSubGraphRecord(9, 1);
                if (!bRet)
                {
                    CAVerDebug.Log("CloseSubGraphRecord is Fail.");
                }
            }

            if (null != m_objSingleCtrl)
            {
                bRet = m_objSingleCtrl.CloseSubGraphRecord(9, 1);
                if (!bRet)
                {
                    CAVerDebug.Log("CloseSubGraphRecord is Fail.");
                }
            }       

            return bRet;
        }

        /// <summary>
        /// Requires a non-empty DisplayName, a CRECORD_STATE_PARAM and a sink controller. The
        /// existing sink graph is closed first, so any later failure leaves the sink closed.
        /// </summary>
        public override bool InitHwCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            bool bRet = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("DisplayName is NULL.");
                return bRet;
            }

            var objStateParam = objParam as CRECORD_STATE_PARAM;
            if (null == objStateParam)
            {
                CAVerDebug.Log("RecordParam is Fail.");
                return bRet;
            }

            if (null == m_objSinkCtrl)
            {
                CAVerDebug.Log("SinkGraph is Fail(Null).");
                return bRet;
            }

            bRet = m_objSinkCtrl.CloseGraph();
            if (!bRet)
            {
                CAVerDebug.Log("Close SinkGraph is Fail.");
                return bRet;
            }
            // The profile is stored before the new graphs are built, so it is updated even if
            // creation below fails.
            m_objProfile = objParam;

            AVGraphParam objGraphParam = new AVGraphParam();
            objGraphParam.nPipeId = unPipeID;
            objGraphParam.recParam = objStateParam.objRecParam;

            // A sink graph that is already ready counts as success; CreateGraph with mode 1 runs
            // only when it is not ready.
            bRet = m_objSinkCtrl.IsSinkGraphReady();
            if (!bRet)
            {
                bRet = m_objSinkCtrl.CreateGraph(1, objGraphParam, ref rlErrCode);
            }

            if (!bRet)
            {
                CAVerDebug.Log("Create SinkRecordGraph is Fail.");
                return bRet;
            }

            // The source controller is checked only after the sink graph has been rebuilt, so a
            // null source returns false with the new sink graph left in place.
            if (null == m_objSrcCtrl)
            {
                CAVerDebug.Log("SourceGraph is Fail(Null).");
                return false;
            }

            // The pipe id is written into the source parameters, which SetSourceParam may then
            // adjust by reference before the source graph is created.
            var objSrcParam = objStateParam.objSourceParam;
            objSrcParam.nPipeId = unPipeID;

            bRet = this.SetSourceParam(ref objSrcParam);
            if (!bRet)
            {
                CAVerDebug.Log("SetSourceParam is Fail.");
                return bRet;
            }

            // The hardware pipe source is the default. When bit 8192 of unHWInfo is clear the
            // software mode is used instead: for example, unHWInfo 0x1000 gives 0x1000 & 0x2000 =
            // 0, so Convert.ToBoolean returns false and GRAPH_SW_PIPE_SOURCE is chosen.
            var eMode = AVGraphMode.GRAPH_PIPE_SOURCE;
            if (!Convert.ToBoolean(this.m_objDeviceInfo.unHWInfo & 8192u))
            {
                eMode = AVGraphMode.GRAPH_SW_PIPE_SOURCE;
            }

            bRet = m_objSrcCtrl.CreateGraph(eMode, objStateParam.objSourceParam, ref rlErrCode);
            if (!bRet)
            {
                CAVerDebug.Log("Create SourceGraph is Fail.");
                return bRet;
            }

            return bRet;
        }

        /// <summary>
        /// Follows the same sequence as hardware capture, adds a process-info check, and attaches
        /// the screen-capture parameters to the sink graph as dtParam.
        /// </summary>
        public override bool InitScreenCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            bool bRet = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return bRet;
            }

            var objStateParam = objParam as CRECORD_STATE_PARAM;
            if (null == objStateParam)
            {
                CAVerDebug.Log("RecordParam is Fail.");
                return bRet;
            }

            if (null == m_objSinkCtrl)
            {
                CAVerDebug.Log("SinkGraph is Fail(Null).");
                return bRet;
            }

            bRet = m_objSinkCtrl.CloseGraph();
            if (!bRet)
            {
                CAVerDebug.Log("Close SinkGraph is Fail.");
                return bRet;
            }

            // The process check runs after the sink graph is closed but before the profile is
            // stored, so a failed check leaves the sink closed and the old profile kept.
            bRet = CheckScreenCaptureProcInfo(objStateParam.objScreenCaptureParam.PrcsInfo);
            if (!bRet)
            {
                CAVerDebug.Log("CheckScreenCaptureProcInfo is Fail.");
                return bRet;
            }

            m_objProfile = objParam;

            AVGraphParam objGraphParam = new AVGraphParam();
            objGraphParam.nPipeId = unPipeID;
            objGraphParam.recParam = objStateParam.objRecParam;
            objGraphParam.dtParam = objStateParam.objScreenCaptureParam;

            bRet = m_objSinkCtrl.IsSinkGraphReady();
            if (!bRet)
            {
                bRet = m_objSinkCtrl.CreateGraph(1, objGraphParam, ref rlErrCode);
            }

            if (!bRet)
            {
                CAVerDebug.Log("CreateGraph SinkGraph is Fail.");
                return bRet;
            }

            // The callback is set even when the sink graph was already ready and was not
            // recreated.
            bRet = m_objSinkCtrl.SetDtvCallback();
            if (!bRet)
            {
                CAVerDebug.Log("SetDtvCallback is Fail.");
                return bRet;
            }

            if (null == m_objSrcCtrl)
            {
                CAVerDebug.Log("SourceGraph is Fail(Null).");
                return false;
            }

            var objSrcParam = objStateParam.objSourceParam;
            objSrcParam.nPipeId = unPipeID;

            bRet = this.SetSourceParam(ref objSrcParam);
            if (!bRet)
            {
                CAVerDebug.Log("SetSourceParam is Fail.");
                return bRet;
            }

            // Always uses the software pipe source, unlike hardware capture, which picks the mode
            // from unHWInfo.
            bRet = m_objSrcCtrl.CreateGraph(AVGraphMode.GRAPH_SW_PIPE_SOURCE, objSrcParam, ref rlErrCode);
            if (!bRet)
            {
                CAVerDebug.Log("Create SourceGraph is Fail.");
                return bRet;
            }

            return bRet;
        }

        /// <summary>
        /// Builds only the sink graph from recParam, with no pipe id and no source graph, which
        /// fits ChangeActionForPIPGraph driving only the sink. unPipeID is not used.
        /// </summary>
        public override bool InitPIPCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            bool bRet = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return bRet;
            }

            var objStateParam = objParam as CRECORD_STATE_PARAM;
            if (null == objStateParam)
            {
                CAVerDebug.Log("RecordParam is Fail.");
                return bRet;
            }

            if (null == m_objSinkCtrl)
            {
                CAVerDebug.Log("SinkGraph is Fail(Null).");
                return bRet;
            }

            bRet = m_objSinkCtrl.CloseGraph();
            if (!bRet)
            {
                CAVerDebug.Log("Close SinkGraph is Fail.");
                return bRet;
            }

            m_objProfile = objParam;

            AVGraphParam objGraphParam = new AVGraphParam();
            objGraphParam.recParam = objStateParam.objRecParam;

            bRet = m_objSinkCtrl.IsSinkGraphReady();
            if (!bRet)
            {
                bRet = m_objSinkCtrl.CreateGraph(1, objGraphParam, ref rlErrCode);
            }

            if (!bRet)
            {
                CAVerDebug.Log("CreateGraph SinkGraph is Fail.");
                return bRet;
            }

            return bRet;
        }

        /// <summary>
        /// Single-graph counterpart of the capture init methods. After closing, it always calls
        /// CreateGraph with mode 9u, with no readiness check, and unPipeID is not used.
        /// </summary>
        public bool InitSingleGraphState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            bool bRet = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return bRet;
            }

            var objStateParam = objParam as CRECORD_STATE_PARAM;
            if (null == objStateParam)
            {
                CAVerDebug.Log("RecordParam is Fail.");
                return bRet;
            }

            if (null == m_objSingleCtrl)
            {
                CAVerDebug.Log("SingleGraph is Fail(Null).");
                return bRet;
            }

            bRet = m_objSingleCtrl.CloseGraph();
            if (!bRet)
            {
                CAVerDebug.Log("Close SingleGraph is Fail.");
                return bRet;
            }

            m_objProfile = objParam;

            AVGraphParam objGraphParam = new AVGraphParam();
            objGraphParam.recParam = objStateParam.objRecParam;

            // There is no IsSinkGraphReady-style shortcut here, so every call rebuilds the single
            // graph from the given recParam.
            bRet = m_objSingleCtrl.CreateGraph(9u, objGraphParam, ref rlErrCode);

            if (!bRet)
            {
                CAVerDebug.Log("CreateGraph SingleGraph is Fail.");
                return bRet;
            }

            return bRet;
        }
    }
}
