// Stand-in for the maker's COM graph server (not available here): the source graph (timeshift playback,
// MP4 export of the timeshift buffer, audio capture). It keeps what the calls set and answers from it;
// positions run with the wall clock while the graph runs; it writes no video.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GraphManagerLib;
using Controllayer.GraphManagerParam;

namespace GraphServer
{
    public class SourceControl : CStandInGraph, GraphManagerLib.SourceControl, ISourceManager
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int E_ABORT = unchecked((int)0x80004004);

        private SOURCE_PARAM m_objSourceParam;
        private Dictionary<uint, AVSourceManagerParam> m_dictSourceParam = new Dictionary<uint, AVSourceManagerParam>();
        private Queue<int[]> m_queueEvent = new Queue<int[]>();
        private bool[] m_arrCancelDefault = new bool[2];
        private uint m_unPipeID;
        private long m_lSbeSourceGraph;
        private bool m_bSuspended;
        private bool m_bCoppInitialized;
        private bool m_bCoppSession;

        private bool m_bMp4Recording;
        private SBE_MP4REC_PARAM m_objMp4Param;
        private string m_strMp4DeviceName;
        private long m_llMp4StopTime;
        private List<SBE_CUTOFF_POSITION_NODE> m_listMp4Node = new List<SBE_CUTOFF_POSITION_NODE>();

        private string m_strSnapDevice;
        private long m_llSnapPos;
        private long m_lhwndSnap;
        private AV_RECT m_rcSnap;
        private string m_strAudioCaptureDevice;
        // a microphone is one for the whole system: the MP3 files of the microphones recorded, by microphone
        private static readonly Dictionary<string, string> m_dictMp3Record = new Dictionary<string, string>();

        public SBE_MP4REC_PARAM Mp4RecordParam { get { return m_objMp4Param; } }
        public static Dictionary<string, string> Mp3Records { get { return m_dictMp3Record; } }
        public List<SBE_CUTOFF_POSITION_NODE> Mp4RecordNodes { get { return m_listMp4Node; } }

        #region ISourceGraph

        public void CreateGraph(int nGraphMode, SOURCE_PARAM SourceParam)
        {
            AVGraphParam objParam = new AVGraphParam();
            objParam.SourceParam = SourceParam;
            objParam.prevParam.SourcePrevParam = SourceParam;
            m_objSourceParam = SourceParam;
            m_unGraphMode = (uint)nGraphMode;
            m_objGraphParam = objParam;
            m_eState = GRAPH_STATE.STOPPED;
            m_dPosition = 0;
            m_dtCreated = DateTime.Now;
        }

        public void RunGraph()
        {
            RunGraphState();
        }

        public void StopGraph()
        {
            StopGraphState(GRAPH_STATE.STOPPED);
        }

        public void CloseGraph()
        {
            CloseGraphState();
        }

        public void GetGraphEvent(int bMp4Recording, out int plEventcode, out int plParam1, out int plParam2)
        {
            CheckMp4Finished();
            if (m_queueEvent.Count == 0)
            {
                throw new COMException("no event", E_ABORT);
            }
            int[] arrEvent = m_queueEvent.Dequeue();
            plEventcode = arrEvent[0];
            plParam1 = arrEvent[1];
            plParam2 = arrEvent[2];
        }

        public void SetNotifyWnd(long lhwnd, int lMsg)
        {
            m_lhwndNotify = lhwnd;
            m_nNotifyMsg = lMsg;
        }

        public void Initialize(uint dwHWInfo)
        {
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void UnInitialize()
        {
            UnInitDevice();
        }

        public void SetParentWindow(long lhwnd, int lVisible, int lWindowStyle)
        {
            m_lhwndParent = lhwnd;
        }

        public void SetVideoRect(AV_RECT rcVideo)
        {
            m_rcVideo = rcVideo;
        }

        public void CancelCompleteEventHandle(int bIsMpeg4Record)
        {
            m_arrCancelDefault[bIsMpeg4Record != 0 ? 1 : 0] = true;
        }

        public void IsMp4Recording(out int pbRecording)
        {
            CheckMp4Finished();
            pbRecording = Convert.ToInt32(m_bMp4Recording);
        }

        public void GetSbeRecordProgress(out uint pdwProgress)
        {
            CheckMp4Finished();
            long llStart = m_objMp4Param.nStartPosition;
            long llStop = m_llMp4StopTime > 0 ? m_llMp4StopTime : SbeDuration();
            if (!m_bMp4Recording)
            {
                pdwProgress = string.IsNullOrEmpty(m_objMp4Param.bstrFileName) ? 0u : 100u;
            }
            else
            {
                pdwProgress = llStop > llStart ? (uint)Math.Min(100, Math.Max(0, (SbePosition() - llStart) * 100 / (llStop - llStart))) : 0u;
            }
        }

        public void StartSbeMp4Record(string bstrDeviceName, SBE_MP4REC_PARAM mp4RecInfo, long lhwnd, int lMsg)
        {
            CheckGraph();
            m_strMp4DeviceName = bstrDeviceName;
            m_objMp4Param = mp4RecInfo;
            m_llMp4StopTime = 0;
            m_listMp4Node.Clear();
            // the segments to merge are read when the export starts
            int nNodeSize = Marshal.SizeOf<SBE_CUTOFF_POSITION_NODE>();
            for (int i = 0; mp4RecInfo.pMergeSegmentsList != IntPtr.Zero && i < mp4RecInfo.nMergeSegmentSize; i++)
            {
                m_listMp4Node.Add(Marshal.PtrToStructure<SBE_CUTOFF_POSITION_NODE>(mp4RecInfo.pMergeSegmentsList + i * nNodeSize));
            }
            m_lhwndNotify = lhwnd;
            m_nNotifyMsg = lMsg;
            m_bMp4Recording = true;
        }

        public void StopSbeMp4Record(long llStopTime, int bStopNow, int bTimeShiftRecord)
        {
            if (!m_bMp4Recording)
            {
                throw new COMException("not recording", E_ABORT);
            }
            m_llMp4StopTime = llStopTime;
            if (bStopNow != 0)
            {
                FinishMp4();
            }
        }

        public void CloseSbeMp4RecordGraph(int bTimeShiftRecord)
        {
            m_bMp4Recording = false;
            m_listMp4Node.Clear();
        }

        public void SbePreviewSnapGraph(string bstrDeviceName, string lpMemoryName, string lpMutexName, uint ulColorFormula, long llPos)
        {
            m_strSnapDevice = bstrDeviceName;
            m_llSnapPos = llPos;
        }

        public void ClosePreviewSnapGraph()
        {
            m_strSnapDevice = null;
        }

        public void SetSnapParentWindow(long lhwnd, int lVisible, int lWindowStyle)
        {
            m_lhwndSnap = lhwnd;
        }

        public void SetSnapVideoRect(AV_RECT rcVideo)
        {
            m_rcSnap = rcVideo;
        }

        public void GetSbeFilePosInfo(ref AVMSBE_TSFILE_INFO pFileInfo)
        {
            // the range asked for within the buffer; no stop time (negative) is the end of the buffer
            CheckGraph();
            long llDuration = SbeDuration();
            pFileInfo.llStartTime = Math.Max(0, Math.Min(pFileInfo.llStartTime, llDuration));
            pFileInfo.llStopTime = pFileInfo.llStopTime < 0 ? llDuration : Math.Max(pFileInfo.llStartTime, Math.Min(pFileInfo.llStopTime, llDuration));
        }

        public void StartAudioCaptureGraph(string lpAudioCaptureDevice)
        {
            m_strAudioCaptureDevice = lpAudioCaptureDevice;
        }

        public void StopAudioCaptureGraph()
        {
            m_strAudioCaptureDevice = null;
        }

        public void GetSampleStrength(int nCount, out int npFrequency)
        {
            if (m_strAudioCaptureDevice == null)
            {
                throw new COMException("no audio capture graph", E_ABORT);
            }
            // no audio samples pass through the stand-in
            npFrequency = 0;
        }

        public void StartRecordMp3(string lpAudioCaptureDevice, string lpFileName, REC_MP3Param recMp3)
        {
            m_dictMp3Record[lpAudioCaptureDevice] = lpFileName;
        }

        public void StopRecordMp3(string lpAudioCaptureDevice)
        {
            if (!m_dictMp3Record.Remove(lpAudioCaptureDevice))
            {
                throw new COMException("not recording", E_ABORT);
            }
        }

        public void InsertSBEMp4RecordNode(SBE_CUTOFF_POSITION_NODE RecordNode)
        {
            m_listMp4Node.Add(RecordNode);
        }

        public void SetSbeSourceGraphInstance(long lSbeSourceGraph)
        {
            // the SBE source held by another graph of the server: this control drives it from now on
            CStandInGraph objHolder = lSbeSourceGraph != 0 ? GCHandle.FromIntPtr(new IntPtr(lSbeSourceGraph)).Target as CStandInGraph : null;
            if (objHolder == null)
            {
                throw new COMException("no such graph", unchecked((int)0x80070057));
            }
            JoinGraph(objHolder, (uint)AVGraphMode.GRAPH_SBE_SOURCE);
            m_objSourceParam = m_objGraphParam.SourceParam;
            m_lSbeSourceGraph = lSbeSourceGraph;
        }

        #endregion

        #region ISourceManager

        public void SetSourceManagerParam(uint dwParamType, AVSourceManagerParam SourceParam)
        {
            if (dwParamType == (uint)AVER_SOURCE_PARAM.AVSRM_SBE_CURPOS)
            {
                // positions are in 100 ns
                SetPosition(Math.Min(SourceParam.llCurrentPos, SbeDuration()) / 1e7);
            }
            m_dictSourceParam[dwParamType] = SourceParam;
        }

        public void GetSourceManagerParam(uint dwParamType, ref AVSourceManagerParam pSourceParam)
        {
            AVSourceManagerParam objSet;
            m_dictSourceParam.TryGetValue(dwParamType, out objSet);
            switch ((AVER_SOURCE_PARAM)dwParamType)
            {
                case AVER_SOURCE_PARAM.AVSRM_SBE_CURPOS:
                    pSourceParam.llCurrentPos = SbePosition();
                    break;
                case AVER_SOURCE_PARAM.AVSRM_SBE_DUR:
                    pSourceParam.llDuration = SbeDuration();
                    break;
                case AVER_SOURCE_PARAM.AVSRM_ADO_MUTE:
                    pSourceParam.bMute = objSet.bMute;
                    break;
                case AVER_SOURCE_PARAM.AVSRM_WAVE_VOL:
                    pSourceParam.nWaveVol = objSet.nWaveVol;
                    break;
                case AVER_SOURCE_PARAM.AVSRM_WAVE_STATE:
                    pSourceParam.bEnableWaveAnalyze = objSet.bEnableWaveAnalyze;
                    break;
                case AVER_SOURCE_PARAM.AVSRM_ASPR:
                    pSourceParam.bEnableASPR = objSet.bEnableASPR;
                    break;
                default:
                    throw new COMException("not supported", E_NOTIMPL);
            }
        }

        public void QuerySourceFuncSupported(uint dwParamType, out int pbSupport)
        {
            pbSupport = Convert.ToInt32(Enum.IsDefined(typeof(AVER_SOURCE_PARAM), (int)dwParamType)
                && dwParamType != (uint)AVER_SOURCE_PARAM.AVSRM_COPP);
        }

        public void CaptureImage(string bstrFileName)
        {
            // an image is a frame of video: the stand-in writes none
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void PowerResume(AVSharedInfo ShareInfo)
        {
            m_objSourceParam.bstrMemoryName = ShareInfo.bstrMemoryName;
            m_objSourceParam.bstrMutexName = ShareInfo.bstrMutexName;
            m_bSuspended = false;
        }

        public void PowerSuspend()
        {
            if (m_eState == GRAPH_STATE.RUNNING)
            {
                StopGraphState(GRAPH_STATE.STOPPED);
            }
            m_bSuspended = true;
        }

        public void InitializeCopp()
        {
            m_bCoppInitialized = true;
        }

        public void UnInitializeCopp()
        {
            m_bCoppInitialized = false;
            m_bCoppSession = false;
        }

        // a session protects the video of a running graph
        public void StartCoppSession()
        {
            if (!m_bCoppInitialized || m_eState != GRAPH_STATE.RUNNING)
            {
                throw new COMException("no running graph to protect", E_ABORT);
            }
            m_bCoppSession = true;
        }

        public void SetPipeSourceID(uint unPipeID)
        {
            m_unPipeID = unPipeID;
        }

        public void GetPipeSourceID(out uint punPipeID)
        {
            punPipeID = m_unPipeID;
        }

        #endregion

        // the timeshift buffer holds what was written since the graph (a joined source: its holder) was built,
        // at most its files, in 100 ns
        private long SbeDuration()
        {
            if (!IsGraphBuilt)
            {
                return 0;
            }
            long llMax = (long)m_objGraphParam.tsParam.dwFileCount * m_objGraphParam.tsParam.dwFileDuration * 10000000;
            long llDuration = (DateTime.Now - m_dtCreated).Ticks;
            return llMax > 0 ? Math.Min(llDuration, llMax) : llDuration;
        }

        private long SbePosition()
        {
            return Math.Min((long)(CurrentPosition() * 1e7), SbeDuration());
        }

        private void CheckMp4Finished()
        {
            if (m_bMp4Recording && m_llMp4StopTime > 0 && SbePosition() >= m_llMp4StopTime)
            {
                FinishMp4();
            }
        }

        private void FinishMp4()
        {
            m_bMp4Recording = false;
            m_queueEvent.Enqueue(new int[] { (int)AVER_SBE_EVENT.AVER_SBE_RECORD_MPEG4_FINISHED, 0, 0 });
        }
    }
}
