/*
 * Wraps the COM source graph control, which reports graph state and runs MP4 recording.
 * CoCreateInstance must succeed first. Until then each other method returns false without calling
 * COM, and afterwards any exception becomes a log entry and a false return. IsCreateInstance lets
 * callers check whether creation succeeded. The methods forward start, progress, cut-point, state
 * and close requests for the recording graph, each as one COM call.
 */
using InfoTracker;
using RECentralServiceLib;
using System;

namespace Controllayer.ComInterop
{
    public sealed class CAVerREC_SrcGraphCtrl
    {
        protected ISourceGraphCtrl m_iSrcGraphCtrl = null;
        protected bool m_bIsCreateInstance = false;
        public bool IsCreateInstance { get { return m_bIsCreateInstance; } }

        public bool CoCreateInstance()
        {
            bool bRet = false;
            try
            {
                m_iSrcGraphCtrl = new SourceGraphCtrl();
                m_bIsCreateInstance = true;
                bRet = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:{0}", e);
            }
            return bRet;
        }

        public bool GetGraphState(ref SBE_RECORDING_STATE eState)
        {
            bool bRet = false;
            if (m_iSrcGraphCtrl == null)
                return bRet;

            try
            {
                // eState is ref here but an out parameter on the COM call, so its incoming value
                // is ignored.
                m_iSrcGraphCtrl.GetGraphState(out eState);
                bRet = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return bRet;
        }

        public bool GetSbeRecordProgress(ref uint unNowProgress)
        {
            bool bRet = false;
            if (m_iSrcGraphCtrl == null)
                return bRet;

            try
            {
                // unNowProgress is likewise overwritten by the out parameter; its incoming value
                // is not read.
                m_iSrcGraphCtrl.GetSbeRecordProgress(out unNowProgress);
                bRet = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+{0}", e);
            }
            return bRet;
        }

        public bool StartSbeMp4Record(string strDeviceName, SBE_MP4REC_PARAM mp4RecInfo, int lhwnd)
        {
            bool bRet = false;
            if (m_iSrcGraphCtrl == null)
                return bRet;

            try
            {
                // Passes the window handle together with the WM_TIMESHIFT_MP4RECORD message
                // number, cast to int, alongside the recording parameters.
                m_iSrcGraphCtrl.StartSbeMp4Record(strDeviceName, mp4RecInfo, lhwnd, (int)ControllayerConstance.WM_TIMESHIFT_MP4RECORD);
                bRet = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:[StartSbeMp4Record]:{0}", e);
            }
            return bRet;
        }

        public bool CloseSbeMp4RecordGraph()
        {
            bool bRet = false;
            if (m_iSrcGraphCtrl == null)
                return bRet;

            try
            {
                m_iSrcGraphCtrl.CloseSbeMp4RecordGraph();
                bRet = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:[CloseSbeMp4RecordGraph]:{0}", e);
            }
            return bRet;
        }

        public bool InsertSbeMp4RecordNode(SBE_CUTOFF_POSITION_NODE RecordNode)
        {
            bool bRet = false;
            if (m_iSrcGraphCtrl == null)
                return bRet;

            try
            {
                m_iSrcGraphCtrl.InsertSBEMp4RecordNode(RecordNode);
                bRet = true;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:[InsertSbeMp4RecordNode]:{0}", e);
            }
            return bRet;
        }

        public bool IsMp4Recording(ref bool bIsRecord)
        {
            bool bRet = false;
            if (m_iSrcGraphCtrl == null)
                return bRet;

            try
            {
                // Only RECORDING sets bIsRecord to true; every other state, including UNKNOWN,
                // gives false. If GetGraphState throws, bIsRecord keeps the caller's value and the
                // method returns false.
                SBE_RECORDING_STATE sbeRecordState = SBE_RECORDING_STATE.UNKNOWN;
                m_iSrcGraphCtrl.GetGraphState(out sbeRecordState);
                bRet = true;
                bIsRecord = SBE_RECORDING_STATE.RECORDING == sbeRecordState;
            }
            catch (Exception e)
            {
                CAVerDebug.Log("+:[IsMp4Recording]:{0}", e);
            }
            return bRet;
        }

        /// <summary>
        /// The finalizer only clears the flag and drops the reference. It makes no COM call, so a
        /// recording graph is closed only through CloseSbeMp4RecordGraph.
        /// </summary>
        ~CAVerREC_SrcGraphCtrl()
        {
            m_bIsCreateInstance = false;
            m_iSrcGraphCtrl = null;
        }
    }
}
