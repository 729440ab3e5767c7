// Stand-in for the devices behind the maker's COM graph server / RECentral service (not available here):
// the device list is read from a settings file (CONTROLLAYER_GRAPHSERVER_DEVICES, else GraphServerDevices.txt
// next to the assembly); each line: DisplayName|DeviceName|DriverName|PnpID|HWInfo|VideoOutPins|Width|Height|Fps|Resolutions|SampleRate|Channels|Bits|Functions
// |Temperature|FWVersion|Length: the hardware temperature (degrees C; empty: no sensor), the firmware version
// (package[;chip], dotted numbers; empty: none) and the length of a file source in seconds (empty: a live source)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GraphManagerLib;
using InfoTracker;

namespace GraphServer
{
    public class CStandInDevice
    {
        public string strDisplayName;
        public string strDeviceName;
        public string strDriverName;
        public string strPnpID;
        public uint unHWInfo;
        public int nVideoOutPinCount;
        public int nWidth;
        public int nHeight;
        public int nFrameRate;
        public List<int[]> listResolution = new List<int[]>();
        public uint unSampleRate;
        public uint unChannels;
        public uint unBits;
        public List<string> listFunction = new List<string>();
        public int? nTemperature;
        public string strFWVersion = string.Empty;
        public double dLength;

        public const string ENV_DEVICE_FILE = "CONTROLLAYER_GRAPHSERVER_DEVICES";
        private const string DEFAULT_DEVICE_FILE = "GraphServerDevices.txt";

        private static readonly object m_objLock = new object();
        private static readonly List<CStandInGraph> m_listGraph = new List<CStandInGraph>();

        public static string DeviceFilePath
        {
            get { return SettingsFilePath(ENV_DEVICE_FILE, DEFAULT_DEVICE_FILE); }
        }

        // a settings file of the stand-in server: the one the environment variable names, else the default beside the assembly
        public static string SettingsFilePath(string strEnvironment, string strDefaultFile)
        {
            string strPath = Environment.GetEnvironmentVariable(strEnvironment);
            if (string.IsNullOrEmpty(strPath))
            {
                strPath = Path.Combine(Path.GetDirectoryName(typeof(CStandInDevice).Assembly.Location), strDefaultFile);
            }
            return strPath;
        }

        public static List<CStandInDevice> ReadDevices()
        {
            List<CStandInDevice> listDevice = new List<CStandInDevice>();
            foreach (string strLine in File.ReadAllLines(DeviceFilePath))
            {
                if (string.IsNullOrWhiteSpace(strLine) || strLine.TrimStart().StartsWith("#"))
                {
                    continue;
                }

                string[] arrField = strLine.Split('|').Select(s => s.Trim()).ToArray();
                CStandInDevice objDevice = new CStandInDevice();
                objDevice.strDisplayName = arrField[0];
                objDevice.strDeviceName = arrField[1];
                objDevice.strDriverName = arrField[2];
                objDevice.strPnpID = arrField[3];
                objDevice.unHWInfo = Convert.ToUInt32(arrField[4], 16);
                objDevice.nVideoOutPinCount = int.Parse(arrField[5]);
                objDevice.nWidth = int.Parse(arrField[6]);
                objDevice.nHeight = int.Parse(arrField[7]);
                objDevice.nFrameRate = int.Parse(arrField[8]);
                foreach (string strRes in arrField[9].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] arrRes = strRes.Split('x', '@');
                    objDevice.listResolution.Add(new int[] { int.Parse(arrRes[0]), int.Parse(arrRes[1]), int.Parse(arrRes[2]) });
                }
                objDevice.unSampleRate = uint.Parse(arrField[10]);
                objDevice.unChannels = uint.Parse(arrField[11]);
                objDevice.unBits = uint.Parse(arrField[12]);
                if (arrField.Length > 13)
                {
                    objDevice.listFunction.AddRange(arrField[13].Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
                }
                if (arrField.Length > 14 && arrField[14].Length > 0)
                {
                    objDevice.nTemperature = int.Parse(arrField[14]);
                }
                if (arrField.Length > 15)
                {
                    objDevice.strFWVersion = arrField[15];
                }
                if (arrField.Length > 16 && arrField[16].Length > 0)
                {
                    objDevice.dLength = double.Parse(arrField[16], CultureInfo.InvariantCulture);
                }
                listDevice.Add(objDevice);
            }
            return listDevice;
        }

        public static CStandInDevice Find(string strDisplayName, string strDeviceName)
        {
            List<CStandInDevice> listDevice = ReadDevices();
            CStandInDevice objDevice = listDevice.FirstOrDefault(d => d.strDisplayName == strDisplayName);
            if (objDevice == null)
            {
                objDevice = listDevice.FirstOrDefault(d => d.strDeviceName == strDeviceName);
            }
            if (objDevice == null)
            {
                // E_FAIL as the server answers for a device that is not present
                throw new COMException("device not present: " + strDisplayName, unchecked((int)0x80004005));
            }
            return objDevice;
        }

        public static void AddGraph(CStandInGraph objGraph)
        {
            lock (m_objLock) { m_listGraph.Add(objGraph); }
        }

        public static void RemoveGraph(CStandInGraph objGraph)
        {
            lock (m_objLock) { m_listGraph.Remove(objGraph); }
        }

        public static bool IsOccupied(string strDisplayName)
        {
            lock (m_objLock) { return m_listGraph.Any(g => g.Device != null && g.Device.strDisplayName == strDisplayName && g.IsGraphBuilt); }
        }

        // the graphs of the server on a device
        public static List<CStandInGraph> GraphsOf(string strDisplayName)
        {
            lock (m_objLock) { return m_listGraph.Where(g => g.Device != null && g.Device.strDisplayName == strDisplayName).ToList(); }
        }

        // from the largest mode of the device: up to 0.25 bit per pixel, in kbps
        public int MaxVideoBitRate()
        {
            int[] arrMax = listResolution.OrderBy(r => r[0] * r[1] * r[2]).LastOrDefault() ?? new int[3];
            return Math.Max(1000, arrMax[0] * arrMax[1] / 4 * Math.Max(1, arrMax[2]) / 1000);
        }

        // a function of the Functions column: a member name of the enum the query takes, or a name such as LED
        public bool Supports(string strFunction)
        {
            return listFunction.Contains(strFunction);
        }

        public bool Supports(Type typeEnum, uint unValue)
        {
            return listFunction.Any(s => Enum.IsDefined(typeEnum, s) && Convert.ToInt64(Enum.Parse(typeEnum, s)) == unValue);
        }

        public int MaxAudioBitRate()
        {
            return (int)(unSampleRate * unChannels * unBits / 1000 / 4);
        }

        public long SupportResolutionMask()
        {
            long llMask = 0;
            foreach (Enum eRes in Enum.GetValues(typeof(Controllayer.REGISTRY.CONSTANCES.GARVIDEX_PROFILE_RESOULTION)))
            {
                if (listResolution.Any(r => eRes.GetDescription() == r[0] + "x" + r[1]))
                {
                    llMask |= (long)Convert.ToUInt64(eRes);
                }
            }
            return llMask;
        }

        public AV_VIDEO_INFO VideoInfo()
        {
            AV_VIDEO_INFO objInfo = new AV_VIDEO_INFO();
            objInfo.bProgressive = 1;
            objInfo.lWidth = nWidth;
            objInfo.lHeight = nHeight;
            objInfo.lFrameRate = nFrameRate;
            objInfo.lSignalStatus = (nWidth > 0 && nHeight > 0) ? (int)VideoSignalStatus.AVER_SIGNAL_LOCKED : (int)VideoSignalStatus.AVER_SIGNAL_UNLOCKED;
            objInfo.bHdr = Convert.ToInt32(Supports("HDR"));
            objInfo.bVrr = Convert.ToInt32(Supports("VRR"));
            return objInfo;
        }

        public AV_AUDIO_INFO AudioInfo()
        {
            AV_AUDIO_INFO objInfo = new AV_AUDIO_INFO();
            objInfo.ulSampleRate = unSampleRate;
            objInfo.ulChannels = unChannels;
            objInfo.ulBits = unBits;
            return objInfo;
        }
    }

    public enum GRAPH_STATE
    {
        CLOSED = 0,
        STOPPED,
        RUNNING,
        PAUSED,
    }

    // What a graph of the server keeps: the device, the graph built, its state and sub-graphs.
    public class CStandInGraph
    {
        protected CStandInDevice m_objDevice;
        protected uint m_unGraphMode;
        protected AVGraphParam m_objGraphParam;
        protected GRAPH_STATE m_eState = GRAPH_STATE.CLOSED;
        protected Dictionary<uint, Dictionary<uint, AVGraphParam>> m_dictSubGraph = new Dictionary<uint, Dictionary<uint, AVGraphParam>>();
        protected Dictionary<Tuple<uint, uint>, DateTime> m_dictSubGraphCreated = new Dictionary<Tuple<uint, uint>, DateTime>();
        protected DateTime m_dtRunStart;
        protected DateTime m_dtCreated;
        protected double m_dPosition;
        protected long m_lhwndNotify;
        protected int m_nNotifyMsg;
        protected long m_lhwndParent;
        protected AV_RECT m_rcVideo;
        protected AV_CB_SETTING m_objVideoCallback;
        protected AV_CB_SETTING m_objAudioCallback;
        protected bool m_bVideoSampleEvent;
        protected bool m_bAudioSampleEvent;
        protected List<AV_AUDIO_DATA> m_listMergeAudio = new List<AV_AUDIO_DATA>();

        protected List<CStandInGraph> m_listJoined = new List<CStandInGraph>();

        public CStandInDevice Device { get { return m_objDevice; } }
        public bool IsGraphBuilt { get { return m_eState != GRAPH_STATE.CLOSED; } }
        public GRAPH_STATE State { get { return m_eState; } }
        public uint GraphMode { get { return m_unGraphMode; } }
        public AVGraphParam GraphParam { get { return m_objGraphParam; } }

        protected void InitDevice(AVDeviceInfo DeviceInfo)
        {
            m_objDevice = CStandInDevice.Find(DeviceInfo.bstrDisplayName, DeviceInfo.bstrDeviceName);
            CStandInDevice.AddGraph(this);
        }

        protected void UnInitDevice()
        {
            CloseGraphState();
            CStandInDevice.RemoveGraph(this);
        }

        protected void CheckDevice()
        {
            if (m_objDevice == null)
            {
                throw new COMException("not initialized", unchecked((int)0x8000FFFF));
            }
        }

        protected void CheckGraph()
        {
            if (m_eState == GRAPH_STATE.CLOSED)
            {
                throw new COMException("no graph", unchecked((int)0x80040209));
            }
        }

        // a graph held inside another one (the SBE source of a sink+source graph) runs, stops and closes with it
        protected void JoinGraph(CStandInGraph objHolder, uint unGraphMode)
        {
            objHolder.CheckGraph();
            m_objDevice = objHolder.m_objDevice;
            m_unGraphMode = unGraphMode;
            m_objGraphParam = objHolder.m_objGraphParam;
            m_eState = objHolder.m_eState;
            m_dtRunStart = objHolder.m_dtRunStart;
            m_dtCreated = objHolder.m_dtCreated;
            m_dPosition = objHolder.m_dPosition;
            objHolder.m_listJoined.Add(this);
            CStandInDevice.AddGraph(this);
        }

        protected void CreateGraphState(uint unGraphMode, AVGraphParam GraphParam)
        {
            CheckDevice();
            m_unGraphMode = unGraphMode;
            m_objGraphParam = GraphParam;
            m_eState = GRAPH_STATE.STOPPED;
            m_dPosition = 0;
            m_dtCreated = DateTime.Now;
        }

        protected void RunGraphState()
        {
            CheckGraph();
            if (m_eState != GRAPH_STATE.RUNNING)
            {
                m_dtRunStart = DateTime.Now;
                m_eState = GRAPH_STATE.RUNNING;
            }
            foreach (CStandInGraph objJoined in m_listJoined.Where(g => g.IsGraphBuilt))
            {
                objJoined.RunGraphState();
            }
        }

        protected void StopGraphState(GRAPH_STATE eState)
        {
            CheckGraph();
            m_dPosition = CurrentPosition();
            m_eState = eState;
            foreach (CStandInGraph objJoined in m_listJoined.Where(g => g.IsGraphBuilt))
            {
                objJoined.StopGraphState(eState);
            }
        }

        protected void CloseGraphState()
        {
            m_eState = GRAPH_STATE.CLOSED;
            lock (m_dictSubGraph)
            {
                m_dictSubGraph.Clear();
                m_dictSubGraphCreated.Clear();
            }
            m_dPosition = 0;
            foreach (CStandInGraph objJoined in m_listJoined)
            {
                objJoined.CloseGraphState();
                CStandInDevice.RemoveGraph(objJoined);
            }
            m_listJoined.Clear();
        }

        protected double CurrentPosition()
        {
            if (m_eState == GRAPH_STATE.RUNNING)
            {
                return m_dPosition + (DateTime.Now - m_dtRunStart).TotalSeconds;
            }
            return m_dPosition;
        }

        protected void SetPosition(double dPos)
        {
            m_dPosition = dPos;
            m_dtRunStart = DateTime.Now;
        }

        protected uint AddSubGraph(uint unGraphMode, AVGraphParam GraphParam)
        {
            CheckGraph();
            lock (m_dictSubGraph)
            {
                Dictionary<uint, AVGraphParam> dictGraph;
                if (!m_dictSubGraph.TryGetValue(unGraphMode, out dictGraph))
                {
                    dictGraph = new Dictionary<uint, AVGraphParam>();
                    m_dictSubGraph[unGraphMode] = dictGraph;
                }
                uint unStreamID = 0;
                while (dictGraph.ContainsKey(unStreamID))
                {
                    unStreamID++;
                }
                dictGraph[unStreamID] = GraphParam;
                m_dictSubGraphCreated[Tuple.Create(unGraphMode, unStreamID)] = DateTime.Now;
                return unStreamID;
            }
        }

        protected void CloseSubGraph(uint nGraphStreamID, uint unGraphMode)
        {
            lock (m_dictSubGraph)
            {
                Dictionary<uint, AVGraphParam> dictGraph;
                if (!m_dictSubGraph.TryGetValue(unGraphMode, out dictGraph) || !dictGraph.Remove(nGraphStreamID))
                {
                    throw new COMException("no sub graph", unchecked((int)0x80004005));
                }
                m_dictSubGraphCreated.Remove(Tuple.Create(unGraphMode, nGraphStreamID));
                if (dictGraph.Count == 0)
                {
                    m_dictSubGraph.Remove(unGraphMode);
                }
            }
        }

        public bool HasSubGraph(uint unGraphMode)
        {
            lock (m_dictSubGraph)
            {
                return m_dictSubGraph.ContainsKey(unGraphMode);
            }
        }

        public List<AVGraphParam> SubGraphParams(uint unGraphMode)
        {
            lock (m_dictSubGraph)
            {
                Dictionary<uint, AVGraphParam> dictGraph;
                return m_dictSubGraph.TryGetValue(unGraphMode, out dictGraph) ? dictGraph.Values.ToList() : new List<AVGraphParam>();
            }
        }

        protected void ChangeRecordParam(REC_PARAM recParam)
        {
            CheckGraph();
            m_objGraphParam.recParam = recParam;
            lock (m_dictSubGraph)
            {
                foreach (var dictGraph in m_dictSubGraph.Values)
                {
                    foreach (uint unID in dictGraph.Keys.ToList())
                    {
                        AVGraphParam objParam = dictGraph[unID];
                        objParam.recParam = recParam;
                        dictGraph[unID] = objParam;
                    }
                }
            }
        }

        // the size and rate the graph runs at: what the graph was built with, else the device's signal
        protected void GraphVideoFormat(out uint unWidth, out uint unHeight, out uint unFps)
        {
            CheckDevice();
            SOURCE_PARAM objSource = IsGraphBuilt ? m_objGraphParam.prevParam.SourcePrevParam : new SOURCE_PARAM();
            unWidth = (uint)(objSource.lWidth > 0 ? objSource.lWidth : m_objDevice.nWidth);
            unHeight = (uint)(objSource.lHeight > 0 ? objSource.lHeight : m_objDevice.nHeight);
            unFps = (uint)(objSource.lFrameRate > 0 ? objSource.lFrameRate : m_objDevice.nFrameRate);
        }

        // what the stream graph nStreamGraphID (the graph itself or a sub-graph of unGraphMode) has sent to the sender
        // strSenderID (null: any) at its video and audio bitrates (kbps) in the time it has run
        protected STREAM_TRANSPORT_INFO_AP TransportInfo(uint unGraphMode, uint nStreamGraphID, string strSenderID)
        {
            CheckGraph();
            List<Tuple<STREAM_PARAM, double>> listStream = new List<Tuple<STREAM_PARAM, double>> { Tuple.Create(m_objGraphParam.streamParam, CurrentPosition()) };
            lock (m_dictSubGraph)
            {
                Dictionary<uint, AVGraphParam> dictGraph;
                if (m_dictSubGraph.TryGetValue(unGraphMode, out dictGraph))
                {
                    listStream.AddRange(dictGraph.Select(p => Tuple.Create(p.Value.streamParam,
                        Math.Min(CurrentPosition(), (DateTime.Now - m_dictSubGraphCreated[Tuple.Create(unGraphMode, p.Key)]).TotalSeconds))));
                }
            }
            Tuple<STREAM_PARAM, double> objStream = listStream.FirstOrDefault(t => !string.IsNullOrEmpty(t.Item1.bstrStreamURL) && t.Item1.nStreamGraphID == nStreamGraphID
                && (strSenderID == null || (t.Item1.bstrSenderIdArray ?? string.Empty).Split(new string[] { "][" }, StringSplitOptions.None).Contains(strSenderID)));
            if (objStream == null)
            {
                throw new COMException("no such stream graph or sender", unchecked((int)0x80070057));
            }
            STREAM_TRANSPORT_INFO_AP objInfo = new STREAM_TRANSPORT_INFO_AP();
            double dBitrate = objStream.Item1.h264.nVideo_RcAverageBitrate + objStream.Item1.h264.nAudio_EncodeValue;
            if (m_eState == GRAPH_STATE.RUNNING)
            {
                objInfo.fVideoBitrate = objStream.Item1.h264.nVideo_RcAverageBitrate;
                objInfo.fSendBitrate = dBitrate;
                objInfo.fReceiveBitrate = dBitrate;
            }
            // the bytes sent; none of them waits in the sender's buffer
            objInfo.nBufferSize = (int)Math.Min(int.MaxValue, dBitrate * 1000 / 8 * objStream.Item2);
            objInfo.nCurrentAvailableBufferSize = objInfo.nBufferSize;
            return objInfo;
        }

        protected bool IsRecording()
        {
            lock (m_dictSubGraph)
            {
                return m_dictSubGraph.Values.Any(d => d.Values.Any(p => !string.IsNullOrEmpty(p.recParam.bstrFileName)));
            }
        }

        protected bool IsStreaming()
        {
            lock (m_dictSubGraph)
            {
                return m_dictSubGraph.Values.Any(d => d.Values.Any(p => !string.IsNullOrEmpty(p.streamParam.bstrStreamURL)))
                    || !string.IsNullOrEmpty(m_objGraphParam.streamParam.bstrStreamURL);
            }
        }

        protected static void WriteInts(long lpBuffer, IEnumerable<int> listValue)
        {
            int[] arrValue = listValue.ToArray();
            Marshal.Copy(arrValue, 0, new IntPtr(lpBuffer), arrValue.Length);
        }

        protected IEnumerable<int> FrameRates(uint nWidth, uint nHeight)
        {
            return m_objDevice.listResolution.Where(r => r[0] == nWidth && r[1] == nHeight).Select(r => r[2]);
        }

        protected void UpdateMergeAudio(AV_AUDIO_DATA AudioData, bool bAdd)
        {
            m_listMergeAudio.RemoveAll(a => a.guidSocket == AudioData.guidSocket);
            if (bAdd)
            {
                m_listMergeAudio.Add(AudioData);
            }
        }

        protected AV_AUDIO_DATA DeviceAudioData()
        {
            AV_AUDIO_DATA objData = new AV_AUDIO_DATA();
            objData.dwChannels = m_objDevice.unChannels;
            objData.dwSamplingRate = m_objDevice.unSampleRate;
            objData.dwBitsPerSample = m_objDevice.unBits;
            objData.byDeviceName = new byte[260];
            byte[] arrName = System.Text.Encoding.Default.GetBytes(m_objDevice.strDeviceName);
            Array.Copy(arrName, objData.byDeviceName, Math.Min(arrName.Length, 259));
            return objData;
        }
    }
}
