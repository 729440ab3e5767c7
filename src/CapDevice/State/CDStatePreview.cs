/*
 * Runs a capture device in preview. InitState builds the graphs that fit the device: screen
 * capture, PIP base, single graph, or a separate hardware sink and source. It then sets the state
 * to stream preview or preview and runs them. ChangeAction sends run and stop to the same kind of
 * graph and records the new action only when the graph calls succeed. For single graphs in PIP
 * mode, sample callbacks are attached together with the video and audio mixer instances of the PIP
 * main device.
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
    internal class CDStatePreview : CDeviceState
    {
        /// <summary>
        /// Chooses STREAM_PREVIEW_STATE over PREVIEW_STATE in InitState; it does not change how the
        /// graphs are built.
        /// </summary>
        private bool m_bIsStreamPreviewMode = false;
        /// <summary>
        /// Read only by InitSingleGraphState, where it turns on the PIP callback setup.
        /// </summary>
        private bool m_bIsPIPMode = false;
        /// <summary>
        /// Callback pointers for PIP mode; a zero pointer skips registering that callback.
        /// </summary>
        private IntPtr m_pPIPVideoCallback = IntPtr.Zero;
        private IntPtr m_pPIPAudioCallback = IntPtr.Zero;

        public bool StreamPreviewMode
        {
            get { return m_bIsStreamPreviewMode; }
            set { m_bIsStreamPreviewMode = value; }
        }

        public bool PIPMode
        {
            get { return m_bIsPIPMode; }
            set { m_bIsPIPMode = value; }
        }

        public IntPtr PIPVideoCallback
        {
            get { return m_pPIPVideoCallback; }
            set { m_pPIPVideoCallback = value; }
        }

        public IntPtr PIPAudioCallback
        {
            get { return m_pPIPAudioCallback; }
            set { m_pPIPAudioCallback = value; }
        }

        public override String ClassName()
        {
            return "CDStatePreview";
        }

        public CDStatePreview(AVER_DEVICE_INFO objDeviceInfo, CSinkMaster objSinkCtrl, CSourceMaster objSrcCtrl)
            : base(objDeviceInfo, objSinkCtrl, objSrcCtrl)
        {
            CAVerDebug.Log("+");

            CAVerDebug.Log("-");
        }

        public CDStatePreview(AVER_DEVICE_INFO objDeviceInfo, CSingleMaster objSingleCtrl)
            : base(objDeviceInfo, objSingleCtrl)
        {
            CAVerDebug.Log("+");

            CAVerDebug.Log("-");
        }

        public override Boolean InitState(object objParam, uint unPipeID, ref long rlErrCode, uint unRunGraphDelayTime = 0)
        {
            // Device name is checked before the single graph control, so screen capture and PIP
            // base devices always take their own sink paths. The state is set before RUN, so it
            // stays set even when running fails and false is returned.
            bool bRet = false;

            if (DeviceName == ControllayerConstance.SCREEN_CAPTURE)
            {
                bRet = InitScreenCaptureState(objParam, unPipeID, ref rlErrCode);
            }
            else if (DeviceName == ControllayerConstance.PIP_BASE_CAPTURE)
            {
                bRet = InitPIPCaptureState(objParam, unPipeID, ref rlErrCode);
            }
            else if (null != m_objSingleCtrl)
            {
                bRet = InitSingleGraphState(objParam, unPipeID, ref rlErrCode);
            }
            else
            {
                bRet = InitHwCaptureState(objParam, unPipeID, ref rlErrCode);
            }

            if (!bRet)
            {
                CAVerDebug.Log("Create Graph is Fail.");
                return false;
            }

            m_eState = m_bIsStreamPreviewMode ? DeviceState.STREAM_PREVIEW_STATE : DeviceState.PREVIEW_STATE;

            bRet = ChangeAction(DeviceAction.RUN, ref rlErrCode);
            if (!bRet)
            {
                CAVerDebug.Log("Change Action is Fail.");
            }

            return bRet;
        }

        public override bool ChangeAction(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            // An action equal to the current one returns true at once. PIP base devices run only
            // their sink graph, devices with a single graph control use that control, and all
            // others use the sink and source pair.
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
                return ChangeActionForSinkSrcGraph(eAction, ref rlErrCode, objSpecial);
            }
        }

        public bool ChangeActionForSinkSrcGraph(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            // Runs the sink graph before the source and stops the source before the sink; the
            // second graph is touched only after the first call succeeds. A missing control or an
            // action other than RUN or STOP returns false. A COMException is logged and ends the
            // action without updating m_eAction.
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
                        bRet = m_objSinkCtrl.RunGraph(ref rlErrCode);
                        if (bRet)
                            bRet = m_objSrcCtrl.RunGraph(ref rlErrCode);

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

        public bool ChangeActionForPIPGraph(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            // A PIP base device has no source graph in this state, so only the sink graph is run
            // or stopped; a null sink master returns false.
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

        public bool ChangeActionForSingleGraph(DeviceAction eAction, ref long rlErrCode, object objSpecial = null)
        {
            // Same run/stop handling as the other variants, applied to the single graph control
            // alone.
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

        public override bool UninitState(object obj = null)
        {
            // Closes the graphs without stopping them first. The result starts true, so with no
            // controls the call succeeds. A failed source close is only logged; otherwise the
            // result is that of the last sink or single graph close that ran.
            bool bRet = true;

            if (null != m_objSrcCtrl)
            {
                if (!m_objSrcCtrl.CloseGraph())
                {
                    CAVerDebug.Log("Close SourceGraph is Fail.");
                }
            }

            if (null != m_objSinkCtrl)
            {
                bRet = m_objSinkCtrl.CloseGraph();
                if (!bRet)
                {
                    CAVerDebug.Log("Close SinkGraph is Fail.");
                }
            }

            if (null != m_objSingleCtrl)
            {
                bRet = m_objSingleCtrl.CloseGraph();
                if (!bRet)
                {
                    CAVerDebug.Log("Close SingleGraph is Fail.");
                }
            }

            return bRet;
        }

        private AVGraphParam GetPreviewGraphParam(CPREVIEW_STATE_PARAM objStateParam, uint unPipeID)
        {
            // Copies the preview parameters for the given pipe. When an EVR parameter with a
            // non-zero video window is supplied, that handle, widened to 64 bits, replaces the
            // preview window. The log lines record the values the graph is built with.
            AVGraphParam objGraphParam = new AVGraphParam();
            objGraphParam.nPipeId = unPipeID;
            objGraphParam.prevParam = objStateParam.objPrevParam;
            if (null != objStateParam.objEvrParam && IntPtr.Zero != objStateParam.objEvrParam.pVideoWnd)
            {
                objGraphParam.prevParam.hwndPreviewWindow = objStateParam.objEvrParam.pVideoWnd.ToInt64();
            }

            CAVerDebug.Log("[PREVIEW][InitState] DisplayName: " + DisplayName);
            CAVerDebug.Log("[PREVIEW][InitState] Resolution: " + objGraphParam.prevParam.SourcePrevParam.lWidth + "x" + objGraphParam.prevParam.SourcePrevParam.lHeight);
            CAVerDebug.Log("[PREVIEW][InitState] lFrameRate: " + objGraphParam.prevParam.SourcePrevParam.lFrameRate);
            CAVerDebug.Log("[PREVIEW][InitState] bEnableHdrPreview: " + objGraphParam.prevParam.bEnableHdrPreview);

            return objGraphParam;
        }

        public override bool InitHwCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            // Closes and rebuilds the sink preview graph, reusing one that already reports ready,
            // then creates the source graph for the same pipe. The profile is stored right after
            // the close, before any step that can fail.
            bool bRet = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("DisplayName is NULL.");
                return bRet;
            }

            var objStateParam = objParam as CPREVIEW_STATE_PARAM;
            if (null == objStateParam)
            {
                CAVerDebug.Log("PreviewParam is Fail.");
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

            AVGraphParam objGraphParam = GetPreviewGraphParam(objStateParam, unPipeID);

            bRet = m_objSinkCtrl.IsSinkGraphReady();
            if (!bRet)
            {
                bRet = m_objSinkCtrl.CreateGraph((int)AVGraphMode.GRAPH_PIPE_SNK_PREV, objGraphParam, ref rlErrCode);
            }

            if (!bRet)
            {
                CAVerDebug.Log("Create SinkPreviewGraph is Fail.");
                return bRet;
            }

            // The source master is checked only after the sink graph exists, so a missing source
            // leaves a built sink graph behind and returns false.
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

            var eMode = AVGraphMode.GRAPH_PIPE_SOURCE;
            // Bit 0x2000 of the hardware info picks the source mode: when set, GRAPH_PIPE_SOURCE
            // is kept, and when clear, GRAPH_SW_PIPE_SOURCE is used. For example, unHWInfo
            // 0x00002001 has the bit set and 0x00000001 does not.
            if (!Convert.ToBoolean(this.m_objDeviceInfo.unHWInfo & 8192u))
            {
                eMode = AVGraphMode.GRAPH_SW_PIPE_SOURCE;
            }

            bRet = m_objSrcCtrl.CreateGraph(eMode, objSrcParam, ref rlErrCode);
            if (!bRet)
            {
                CAVerDebug.Log("Create SourceGraph is Fail.");
                return bRet;
            }

            return bRet;
        }

        public override bool InitScreenCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            // Differs from the hardware path in three steps. The process info is checked before
            // the profile is stored, the screen capture parameters go into the sink graph with the
            // DTV callback attached, and the source is always GRAPH_SW_PIPE_SOURCE.
            bool bRet = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return bRet;
            }

            var objStateParam = objParam as CPREVIEW_STATE_PARAM;
            if (null == objStateParam)
            {
                CAVerDebug.Log("PreviewParam is Fail.");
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

            bRet = CheckScreenCaptureProcInfo(objStateParam.objScreenCaptureParam.PrcsInfo);
            if (!bRet)
            {
                CAVerDebug.Log("CheckScreenCaptureProcInfo is Fail.");
                return bRet;
            }

            m_objProfile = objParam;

            AVGraphParam objGraphParam = GetPreviewGraphParam(objStateParam, unPipeID);
            objGraphParam.dtParam = objStateParam.objScreenCaptureParam;

            bRet = m_objSinkCtrl.IsSinkGraphReady();
            if (!bRet)
            {
                bRet = m_objSinkCtrl.CreateGraph((int)AVGraphMode.GRAPH_PIPE_SNK_PREV, objGraphParam, ref rlErrCode);
            }

            if (!bRet)
            {
                CAVerDebug.Log("CreateGraph SinkGraph is Fail.");
                return bRet;
            }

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

            bRet = m_objSrcCtrl.CreateGraph(AVGraphMode.GRAPH_SW_PIPE_SOURCE, objSrcParam, ref rlErrCode);
            if (!bRet)
            {
                CAVerDebug.Log("Create SourceGraph is Fail.");
                return bRet;
            }

            return bRet;
        }

        public override bool InitPIPCaptureState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            // A PIP base device gets only the sink preview graph and no source graph, which
            // matches ChangeActionForPIPGraph running the sink alone.
            bool bRet = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return bRet;
            }

            var objStateParam = objParam as CPREVIEW_STATE_PARAM;
            if (null == objStateParam)
            {
                CAVerDebug.Log("PreviewParam is Fail.");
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

            AVGraphParam objGraphParam = GetPreviewGraphParam(objStateParam, unPipeID);

            bRet = m_objSinkCtrl.IsSinkGraphReady();
            if (!bRet)
            {
                bRet = m_objSinkCtrl.CreateGraph((int)AVGraphMode.GRAPH_PIPE_SNK_PREV, objGraphParam, ref rlErrCode);
            }

            if (!bRet)
            {
                CAVerDebug.Log("CreateGraph SinkGraph is Fail.");
                return bRet;
            }

            return bRet;
        }

        public bool InitSingleGraphState(object objParam, uint unPipeID, ref long rlErrCode)
        {
            // Builds one GRAPH_PREV graph from the same preview parameters. In PIP mode, callback
            // registration failures are only logged, so init still succeeds once the graph exists.
            bool bRet = false;

            if (String.IsNullOrEmpty(this.DisplayName))
            {
                CAVerDebug.Log("Display Name is Fail and NULL.");
                return bRet;
            }

            var objStateParam = objParam as CPREVIEW_STATE_PARAM;
            if (null == objStateParam)
            {
                CAVerDebug.Log("PreviewParam is Fail.");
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

            AVGraphParam objGraphParam = GetPreviewGraphParam(objStateParam, unPipeID);

            bRet = m_objSingleCtrl.CreateGraph((uint)AVGraphMode.GRAPH_PREV, objGraphParam, ref rlErrCode);
            if (!bRet)
            {
                CAVerDebug.Log("CreateGraph SingleGraph is Fail.");
                return bRet;
            }

            if (m_bIsPIPMode)
            {
                IntPtr pPipVideoInstance = IntPtr.Zero;
                IntPtr pPipAudioInstance = IntPtr.Zero;
                CCapDevice objPIPMainDevice = null;
                // The mixer instances come from the PIP main device held by the control layer
                // singleton; when no such device is found they stay zero and are passed as zero to
                // the callbacks below.
                if (CControllayer.Singleton.GetPIPMainDevice(out objPIPMainDevice) && null != objPIPMainDevice)
                {
                    objPIPMainDevice.GetPipVideoMixrInstance(ref pPipVideoInstance);
                    objPIPMainDevice.GetPipAudioMixrInstance(ref pPipAudioInstance);
                }

                if (IntPtr.Zero != m_pPIPVideoCallback &&
                    !m_objSingleCtrl.SetVideoSampleCallback(DisplayName, m_pPIPVideoCallback, pPipVideoInstance))
                {
                    CAVerDebug.Log("SetVideoSampleCallback is Fail.");
                }

                if (IntPtr.Zero != m_pPIPAudioCallback &&
                    !m_objSingleCtrl.SetAudioSampleCallback(DisplayName, m_pPIPAudioCallback, pPipAudioInstance))
                {
                    CAVerDebug.Log("SetAudioSampleCallback is Fail.");
                }
            }

            return bRet;
        }
    }
}
