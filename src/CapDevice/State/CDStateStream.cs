/*
 * Builds, starts, stops and tears down a capture device's streaming graphs, using either a
 * sink-and-source pair of graph controllers or a single graph controller supplied at construction.
 * InitState turns a list of stream profiles into stream, FTL-stream and recording subgraphs. The
 * capture-specific Init methods instead close and rebuild a whole graph, and for screen and
 * hardware capture they also build a source graph on the same pipe. ChangeAction then runs or
 * stops whichever graphs this device uses, and UninitState closes the subgraphs again. All methods
 * work on the controllers, stored profile, state and current action inherited from the base class,
 * and most report failure by logging and returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GraphManagerLib;
using Controllayer.GraphManagerParam;
using InfoTracker;

using Controllayer.StateParam;

namespace Controllayer.CapDevice.State
{
    /// <summary>
    /// State object for a device in streaming mode; it declares no fields of its own and works
    /// entirely on members inherited from CDeviceState.
    /// </summary>
    internal class CDStateStream : CDeviceState
    {
        /// <summary>
        /// Returns a fixed name string rather than querying the runtime type.
        /// </summary>
        public override string ClassName()
        {
            return "CDStateStream";
        }

        /// <summary>
        /// Sink-and-source form; the base constructor keeps the controllers, and this body only
        /// logs entry and exit.
        /// </summary>
        public CDStateStream(AVER_DEVICE_INFO objDeviceInfo, ComInterop.CSinkMaster objSinkCtrl, ComInterop.CSourceMaster objSrcCtrl)
            : base(objDeviceInfo, objSinkCtrl, objSrcCtrl)
        {
            CAVerDebug.Log("+");

            CAVerDebug.Log("-");
        }


        /// <summary>
        /// Single-controller form, for the paths that check m_objSingleCtrl; the body again only
        /// logs entry and exit.
        /// </summary>
        public CDStateStream(AVER_DEVICE_INFO objDeviceInfo, ComInterop.CSingleMaster objSingleCtrl)
            : base(objDeviceInfo, objSingleCtrl)
        {
            CAVerDebug.Log("+");

            CAVerDebug.Log("-");
        }

        /// <summary>
        /// To init SinkGraph or SourceGraph
        /// </summary>
        /// <param name="objParam">structure STREAM_STATE_PARAM</param>
        /// <param name="unPipeID">OutputHDMI-1/DP0-1/DP1-0</param>
        /// <param name="rlErrCode">error code</param>
        /// <returns>true/false</returns>
        public override bool InitState(object objParam, uint unPipeID, ref long rlErrCode, uint unRunGraphDelayTime = 0)
        {
            // Holds the result of the latest subgraph creation; any failed creation returns false
            // at once, leaving subgraphs already built for earlier profiles in place.
            bool bRet = false;

            // Expects a List of CSTREAM_STATE_PARAM; any other type, null or an empty list yields
            // false before any graph is touched.
            List<CSTREAM_STATE_PARAM> objStateParam = objParam as List<CSTREAM_STATE_PARAM>;
            if (objStateParam == null || objStateParam.Count <= 0)
            {
                CAVerDebug.Log("objStateParam  = null");
                return bRet;
            }

            // Graph IDs are numbered from 0 only across profiles whose recording flag is OFF; for
            // example profiles [OFF, ON, OFF] get IDs 0 and 1, while the ON profile keeps the
            // nStreamGraphID it arrived with.
            UInt32 unSubGraphID = 0;
            foreach (CSTREAM_STATE_PARAM objProfile in objStateParam)
            {
                // A fresh AVGraphParam per profile carries that profile's stream and record
                // settings to the controller.
                AVGraphParam param = new AVGraphParam();
                param.streamParam = objProfile.objStreamParam;
                param.recParam = objProfile.objRecParam;

                // The sink controller takes precedence; the single controller is used only when no
                // sink controller exists.
                if (m_objSinkCtrl != null)
                {
                    // Recording OFF: one stream subgraph, in FTL mode when bIsFtlStreamMode is
                    // set, otherwise in plain stream mode.
                    if (objProfile.objStreamParam.bRecordStream == (int)StreamRecStatus.OFF)
                    {
                        param.streamParam.nStreamGraphID = unSubGraphID++;
                        bRet = m_objSinkCtrl.CreateSubGraphRecord(objProfile.bIsFtlStreamMode ? (int)GraphMode.GRAPH_STREAM_FTL : (int)GraphMode.GRAPH_STREAM, param, ref rlErrCode);

                    }
                    else
                    {
                        // Recording ON with a separate backup profile: the record flag is cleared
                        // for the stream subgraph, and a second subgraph in recording mode is then
                        // built from the same param; with a shared profile one stream subgraph is
                        // created with the record flag still ON.
                        if (!objProfile.bIsBackupProfileSameWithStreamProfile)
                        {
                            param.streamParam.bRecordStream = (int)StreamRecStatus.OFF; // Backup and Streaming should have different settings. Use streaming settngs only.
                        }

                        bRet = m_objSinkCtrl.CreateSubGraphRecord(objProfile.bIsFtlStreamMode ? (int)GraphMode.GRAPH_STREAM_FTL : (int)GraphMode.GRAPH_STREAM, param, ref rlErrCode);
                        if (!bRet)
                        {
                            return false;
                        }
                        if (!objProfile.bIsBackupProfileSameWithStreamProfile)
                        {
                            bRet = m_objSinkCtrl.CreateSubGraphRecord((int)GraphMode.GRAPH_RECORDING, param, ref rlErrCode);
                            if (!bRet)
                            {
                                return false;
                            }
                        }

                    }

                    // This is where a failed recording-OFF creation stops the loop; the recording
                    // branch has already returned on its own failures.
                    if (!bRet)
                    {
                        return false;
                    }

                    // Profile and STREAM_STATE are set after each successful profile, so after the
                    // loop m_objProfile holds the last profile in the list.
                    m_objProfile = objProfile;
                    m_eState = DeviceState.STREAM_STATE;
                }
                else if (m_objSingleCtrl != null)
                {//standard
                    // Same sequence as the sink branch, run against the single controller.
                    if (objProfile.objStreamParam.bRecordStream == (int)StreamRecStatus.OFF)
                    {
                        param.streamParam.nStreamGraphID = unSubGraphID++;
                        bRet = m_objSingleCtrl.CreateSubGraphRecord(objProfile.bIsFtlStreamMode ? (int)GraphMode.GRAPH_STREAM_FTL : (int)GraphMode.GRAPH_STREAM, param, ref rlErrCode);

                    }
                    else
                    {
                        if (!objProfile.bIsBackupProfileSameWithStreamProfile)
                        {
                            param.streamParam.bRecordStream = (int)StreamRecStatus.OFF; // Backup and Streaming should have different settings. Use streaming settngs only.
                        }

                        bRet = m_objSingleCtrl.CreateSubGraphRecord(objProfile.bIsFtlStreamMode ? (int)GraphMode.GRAPH_STREAM_FTL : (int)GraphMode.GRAPH_STREAM, param, ref rlErrCode);
                        if (!bRet)
                        {
                            return false;
                        }
                        if (!objProfile.bIsBackupProfileSameWithStreamProfile)
                        {
                            bRet = m_objSingleCtrl.CreateSubGraphRecord((int)GraphMode.GRAPH_RECORDING, param, ref rlErrCode);
                            if (!bRet)
                            {
                                return false;
                            }
                        }

                    }

                    if (!bRet)
                    {
                        return false;
                    }

                    m_objProfile = objProfile;
                    m_eState = DeviceState.STREAM_STATE;
                }
                else
                {
                    // Neither controller exists, so no subgraph can be created and the loop stops
                    // on the first profile.
                    CAVerDebug.Log("m_objSinkCtrl & m_objSingleCtrl = null");
                    return false;
                }

            }

            // Reaching this line means every profile's creations succeeded, so bRet is true.
            return bRet;
        }

        public override bool CheckMultiStreamFrameState(int nGraphID, out bool bIsDrop)
        {
            // Queries no graph: bIsDrop is always false and the method always returns false.
            bool bRet = false;
            CAVerDebug.Log("+ DeviceAction={0}");

            bIsDrop = false;

            CAVerDebug.Log("-");

            return bRet;
        }

        public override bool ChangeAction(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            CAVerDebug.Log("+ ChangeAction={0}", eAction);

            // Requesting the action already recorded in m_eAction reports success without touching
            // any graph.
            if (eAction == m_eAction)
            {
                return true;
            }

            // The PIP capture device name is checked before the controllers, so a PIP device takes
            // the sink-only path even when a single controller is also present.
            if (DeviceName == ControllayerConstance.PIP_BASE_CAPTURE)
            {//PIP
                return ChangeActionForPIPGraph(eAction, ref rlErrCode, objSpecial);
            }
            else if (m_objSingleCtrl != null)
            {//standard
                return ChangeActionForSingleGraph(eAction, ref rlErrCode, objSpecial);
            }

            // Sink-and-source path; rlErrCode is not passed on, so the caller's error code stays
            // unchanged here.
            return ChangeActionForSinkSrcGraph(eAction, objSpecial);
        }

        public bool ChangeActionForSinkSrcGraph(DeviceAction eAction, object objSpecial = null)
        {
            bool ok = false;

            // Both controllers are required; if either is missing the method returns false without
            // changing m_eAction.
            if (m_objSrcCtrl == null)
            {
                return ok;
            }
            if (m_objSinkCtrl == null)
            {
                return ok;
            }

            // Local error code, reset before running and never handed back to the caller.
            long rlErrCode;
            // Actions other than RUN and STOP fall through and return false.
            switch (eAction)
            {
                case DeviceAction.RUN:
                    {
                        try
                        {
                            rlErrCode = 0;
                            // The sink graph is started before the source graph, and the source
                            // only if the sink succeeded; a failed source start leaves the sink
                            // running and m_eAction unchanged.
                            ok = m_objSinkCtrl.RunGraph(ref rlErrCode);
                            if (ok)
                            {
                                ok = m_objSrcCtrl.RunGraph(ref rlErrCode);
                            }

                            // m_eAction records RUN only when both graphs started.
                            if (ok) m_eAction = DeviceAction.RUN;
                        }
                        catch (COMException ex)
                        {
                            // A COM failure is logged and swallowed; m_eAction keeps its previous
                            // value.
                            CAVerDebug.ExceptionLog("Run is COMException : {0}", ex);
                        }
                    }
                    break;

                case DeviceAction.STOP:
                    {
                        try
                        {
                            // Stopping runs in the reverse order, source first and then sink, so
                            // the sink is not stopped while the source still runs; if the source
                            // fails to stop, the sink is left as it was.
                            ok = m_objSrcCtrl.StopGraph();
                            if (ok)
                            {
                                ok = m_objSinkCtrl.StopGraph();
                            }

                            if (ok) m_eAction = DeviceAction.STOP;
                        }
                        catch (COMException ex)
                        {
                            CAVerDebug.ExceptionLog("STOP is COMException : {0}", ex);
                        }
                    }
                    break;
            }
            return ok;
        }

        public bool ChangeActionForPIPGraph(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            // PIP path drives the sink graph alone; no source graph is started or stopped.
            bool ok = false;

            if (m_objSinkCtrl == null)
            {
                return ok;
            }

            // Only RUN and STOP are handled; any other action returns false.
            switch (eAction)
            {
                case DeviceAction.RUN:
                    {
                        try
                        {
                            // m_eAction follows only a true result; a false result or a COM
                            // exception leaves it unchanged.
                            ok = m_objSinkCtrl.RunGraph(ref rlErrCode);

                            if (ok) m_eAction = DeviceAction.RUN;
                        }
                        catch (COMException ex)
                        {
                            CAVerDebug.ExceptionLog("Run is COMException : {0}", ex);
                        }
                    }
                    break;

                case DeviceAction.STOP:
                    {
                        try
                        {
                            ok = m_objSinkCtrl.StopGraph();
                            if (ok) m_eAction = DeviceAction.STOP;
                        }
                        catch (COMException ex)
                        {
                            CAVerDebug.ExceptionLog("STOP is COMException : {0}", ex);
                        }
                    }
                    break;
            }
            return ok;
        }

        public bool ChangeActionForSingleGraph(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            // Single-graph path: the same RUN and STOP handling as the PIP path, applied to the
            // single controller.
            bool ok = false;

            if (m_objSingleCtrl == null)
            {
                return ok;
            }

            switch (eAction)
            {
                case DeviceAction.RUN:
                    {
                        try
                        {
                            ok = m_objSingleCtrl.RunGraph(ref rlErrCode);

                            if (ok) m_eAction = DeviceAction.RUN;
                        }
                        catch (COMException ex)
                        {
                            CAVerDebug.ExceptionLog("Run is COMException : {0}", ex);
                        }
                    }
                    break;

                case DeviceAction.STOP:
                    {
                        try
                        {
                            ok = m_objSingleCtrl.StopGraph();
                            if (ok) m_eAction = DeviceAction.STOP;
                        }
                        catch (COMException ex)
                        {
                            CAVerDebug.ExceptionLog("STOP is COMException : {0}", ex);
                        }
                    }
                    break;
            }
            return ok;
        }

        public override bool UninitState(object obj = null)
        {
            bool ok = false;

            int nPreCaptureSecond = 0;
            // The argument counts only when it is a boxed int; anything else, including a numeric
            // string, is treated as 0.
            if (obj == null || !(obj is int) || !int.TryParse(obj.ToString(), out nPreCaptureSecond))
            {
                nPreCaptureSecond = 0;
            }

            // 0 becomes 99, so UninitState() and UninitState("5") both close the stream subgraphs
            // with 99 while UninitState(5) uses 5; negative ints pass through unchanged.
            if (nPreCaptureSecond == 0)
            {
                nPreCaptureSecond = 99;
            }

            //release subgraphs
            if (m_objSinkCtrl != null)
            {
                // Stream and FTL-stream subgraphs are closed with the computed seconds value, the
                // recording subgraph always with 1, and all three closes run whatever the earlier
                // results were.
                ok = m_objSinkCtrl.CloseSubGraphRecord((int)GraphMode.GRAPH_STREAM, nPreCaptureSecond);
                ok = m_objSinkCtrl.CloseSubGraphRecord((int)GraphMode.GRAPH_STREAM_FTL, nPreCaptureSecond);
                ok = m_objSinkCtrl.CloseSubGraphRecord((int)GraphMode.GRAPH_RECORDING, 1);


                // ok is overwritten by each close, so only the recording close decides this log
                // message and the return value.
                if (!ok)
                {
                    CAVerDebug.Log("m_objSinkCtrl CloseSubGraphRecord is Fail.");
                }
            }

            // When both controllers exist, the single controller's result replaces the sink's;
            // with neither, false is returned.
            if (m_objSingleCtrl != null)
            {
                ok = m_objSingleCtrl.CloseSubGraphRecord((int)GraphMode.GRAPH_STREAM, nPreCaptureSecond);
                ok = m_objSingleCtrl.CloseSubGraphRecord((int)GraphMode.GRAPH_STREAM_FTL, nPreCaptureSecond);
                ok = m_objSingleCtrl.CloseSubGraphRecord((int)GraphMode.GRAPH_RECORDING, 1);


                if (!ok)
                {
                    CAVerDebug.Log("m_objSingleCtrl CloseSubGraphRecord is Fail.");
                }
            }

            return ok;
        }

        #region

        /// <summary>
        /// Builds a whole single graph from one profile object, not a list: it needs a display
        /// name, a CSTREAM_STATE_PARAM and the single controller, closes any existing graph, then
        /// creates a new one in stream mode.
        /// </summary>
        public bool InitSingleGraphState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            bool ok = false;

            if (string.IsNullOrEmpty(DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return ok;
            }

            CSTREAM_STATE_PARAM objProfile = objParam as CSTREAM_STATE_PARAM;
            if (objProfile == null)
            {
                CAVerDebug.Log("StreamParam is Fail.");
                return ok;
            }

            if (m_objSingleCtrl == null)
            {
                CAVerDebug.Log("SingleGraph is Fail(Null).");
                return ok;
            }

            // The existing graph must close first; a failed close returns false with the previous
            // profile still stored.
            ok = m_objSingleCtrl.CloseGraph();
            if (!ok)
            {
                CAVerDebug.Log("Close SingleGraph is Fail.");
                return ok;
            }
            // The profile is stored before creation, so it stays recorded even if CreateGraph
            // fails.
            m_objProfile = objParam;

            AVGraphParam param = new AVGraphParam();
            // Only the stream settings are passed; no record, pipe or source settings are used on
            // this path.
            param.streamParam = objProfile.objStreamParam;

            ok = m_objSingleCtrl.CreateGraph((int)GraphMode.GRAPH_STREAM, param, ref rlErrCode);
            if (!ok)
            {
                CAVerDebug.Log("CreateGraph SingleGraph is Fail.");
                return ok;
            }

            return ok;
        }

        /// <summary>
        /// Rebuilds the sink graph alone in stream-capture mode, with the same checks and
        /// close-then-store order as InitSingleGraphState.
        /// </summary>
        public override bool InitPIPCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            bool ok = false;

            if (string.IsNullOrEmpty(DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return ok;
            }

            CSTREAM_STATE_PARAM objProfile = objParam as CSTREAM_STATE_PARAM;
            if (objProfile == null)
            {
                CAVerDebug.Log("StreamParam is Fail.");
                return ok;
            }

            if (m_objSinkCtrl == null)
            {
                CAVerDebug.Log("SinkGraph is Fail(Null).");
                return ok;
            }

            ok = m_objSinkCtrl.CloseGraph();
            if (!ok)
            {
                CAVerDebug.Log("Close SinkGraph is Fail.");
                return ok;
            }
            m_objProfile = objParam;

            AVGraphParam param = new AVGraphParam();
            param.streamParam = objProfile.objStreamParam;

            // CreateGraph runs only when IsSinkGraphReady reports false; if it reports true the
            // method succeeds without creating a graph.
            ok = m_objSinkCtrl.IsSinkGraphReady();
            if (!ok)
            {
                ok = m_objSinkCtrl.CreateGraph((int)GraphMode.GRAPH_STREAM_CAPTURE, param, ref rlErrCode);
            }

            if (!ok)
            {
                CAVerDebug.Log("CreateGraph SinkGraph is Fail.");
                return ok;
            }

            return ok;
        }

        /// <summary>
        /// Rebuilds the sink graph for screen capture, then builds a software pipe source graph on
        /// the same pipe; the sink steps come first, so a failure in the source steps leaves the
        /// new sink graph in place.
        /// </summary>
        public override bool InitScreenCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            bool ok = false;

            if (string.IsNullOrEmpty(DisplayName))
            {
                CAVerDebug.Log("DisplayName is Fail and NULL.");
                return ok;
            }

            CSTREAM_STATE_PARAM objProfile = objParam as CSTREAM_STATE_PARAM;
            if (objProfile == null)
            {
                CAVerDebug.Log("StreamParam is Fail.");
                return ok;
            }

            if (m_objSinkCtrl == null)
            {
                CAVerDebug.Log("SinkGraph is Fail(Null).");
                return false;
            }

            //Sink
            ok = m_objSinkCtrl.CloseGraph();
            if (!ok)
            {
                CAVerDebug.Log("Close SinkGraph is Fail.");
                return ok;
            }

            // The screen-capture process info is checked after the sink close but before the
            // profile is stored, so a failed check returns false with the sink closed and the
            // previous profile kept.
            ok = CheckScreenCaptureProcInfo(objProfile.objScreenCaptureParam.PrcsInfo);
            if (!ok)
            {
                CAVerDebug.Log("CheckScreenCaptureProcInfo is Fail.");
                return ok;
            }

            m_objProfile = objParam;

            // Unlike the PIP path, the sink param also carries the pipe ID and the screen-capture
            // settings.
            AVGraphParam param = new AVGraphParam();
            param.nPipeId = unPipeID;
            param.streamParam = objProfile.objStreamParam;
            param.dtParam = objProfile.objScreenCaptureParam;


            // As in InitPIPCaptureState, CreateGraph runs only when the sink does not report
            // ready.
            ok = m_objSinkCtrl.IsSinkGraphReady();
            if (!ok)
            {
                ok = m_objSinkCtrl.CreateGraph((int)GraphMode.GRAPH_STREAM_CAPTURE, param, ref rlErrCode);
            }

            if (!ok)
            {
                CAVerDebug.Log("CreateGraph SinkStreamGraph is Fail.");
                return ok;
            }

            //to set the list of desktop capture video & audio info
            ok = m_objSinkCtrl.SetDtvCallback();
            if (!ok)
            {
                CAVerDebug.Log("SetDtvCallback is Fail.");
                return ok;
            }

            //source
            if (m_objSrcCtrl == null)
            {
                // The source controller is checked only after the sink graph and its callback are
                // already set up.
                CAVerDebug.Log("SourceGraph is Fail(Null).");
                return false;
            }

            // The profile's source settings are taken and their pipe ID set to unPipeID, so sink
            // and source use the same pipe.
            SOURCE_PARAM sourParam = new SOURCE_PARAM();
            sourParam = objProfile.objSourceParam;

            sourParam.nPipeId = unPipeID;

            // SetSourceParam receives the settings by ref, so any change it makes is what
            // CreateGraph sees.
            ok = SetSourceParam(ref sourParam);
            if (!ok)
            {
                CAVerDebug.Log("SetSourceParam is Fail.");
                return false;
            }

            // Screen capture always uses the software pipe source mode, with no hardware
            // capability check.
            ok = m_objSrcCtrl.CreateGraph(AVGraphMode.GRAPH_SW_PIPE_SOURCE, sourParam, ref rlErrCode);
            if (!ok)
            {
                CAVerDebug.Log("Create SourceGraph is Fail.");
                return ok;
            }
            return ok;
        }

        /// <summary>
        /// Same sink-then-source sequence as screen capture, without the process check,
        /// screen-capture settings or callback, and with the source mode chosen from the device's
        /// capability bits.
        /// </summary>
        public override bool InitHwCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            bool ok = false;
            if (string.IsNullOrEmpty(DisplayName))
            {
                CAVerDebug.Log("DisplayName is NULL.");
                return ok;
            }

            CSTREAM_STATE_PARAM objProfile = objParam as CSTREAM_STATE_PARAM;
            if (objProfile == null)
            {
                CAVerDebug.Log("StreamParam is Fail.");
                return ok;
            }

            if (m_objSinkCtrl == null)
            {
                CAVerDebug.Log("SinkCtrlGraph is Fail(Null).");
                return ok;
            }

            ok = m_objSinkCtrl.CloseGraph();
            if (!ok)
            {
                CAVerDebug.Log("Close SinkGraph is Fail.");
                return ok;
            }
            m_objProfile = objParam;

            AVGraphParam param = new AVGraphParam();
            param.nPipeId = unPipeID;
            param.streamParam = objProfile.objStreamParam;


            // As in the other capture paths, an existing ready sink graph is kept rather than
            // recreated.
            ok = m_objSinkCtrl.IsSinkGraphReady();
            if (!ok)
            {
                ok = m_objSinkCtrl.CreateGraph((int)GraphMode.GRAPH_STREAM_CAPTURE, param, ref rlErrCode);
            }

            if (!ok)
            {
                CAVerDebug.Log("CreateGraph SinkStreamGraph is Fail.");
                return ok;
            }


            if (m_objSrcCtrl == null)
            {
                CAVerDebug.Log("SourceGraph is Fail(Null).");
                return false;
            }

            SOURCE_PARAM sourParam = new SOURCE_PARAM();
            sourParam = objProfile.objSourceParam;
            sourParam.nPipeId = unPipeID;

            ok = SetSourceParam(ref sourParam);
            if (!ok)
            {
                CAVerDebug.Log("SetSourceParam is Fail.");
                return false;
            }

            // GRAPH_PIPE_SOURCE is the default; a clear AVerHWCap_HWENCODE bit in unHWInfo
            // switches to GRAPH_SW_PIPE_SOURCE, so a value with that bit set keeps the default and
            // 0 gives the software mode.
            AVGraphMode emSourMode = AVGraphMode.GRAPH_PIPE_SOURCE;
            if (!Convert.ToBoolean(m_objDeviceInfo.unHWInfo & (uint)Controllayer.DeviceParam.AVER_DEVICE_CAP.AVerHWCap_HWENCODE))
            {
                emSourMode = AVGraphMode.GRAPH_SW_PIPE_SOURCE;
            }
            ok = m_objSrcCtrl.CreateGraph(emSourMode, sourParam, ref rlErrCode);
            if (!ok)
            {
                CAVerDebug.Log("Create SourceGraph is Fail.");
                return ok;
            }
            return ok;
        }

        #endregion
    }
}
