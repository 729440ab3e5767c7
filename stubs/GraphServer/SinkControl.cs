// Stand-in for the maker's COM graph server (not available here): the sink graph of a device (PIP mixer,
// desktop capture, timeshift sink). It keeps what the calls set and answers from it and from the device list;
// it writes no video. The desktop capture sources, microphones and speakers it lists are read from a settings
// file (CONTROLLAYER_GRAPHSERVER_DESKTOP, else GraphServerDesktop.txt next to the assembly).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GraphManagerLib;
using Controllayer.GraphManagerParam;

namespace GraphServer
{
    public class SinkControl : CStandInGraph, GraphManagerLib.SinkControl, ISinkManager
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int E_INVALIDARG = unchecked((int)0x80070057);
        public const string ENV_DESKTOP_FILE = "CONTROLLAYER_GRAPHSERVER_DESKTOP";
        private const string DEFAULT_DESKTOP_FILE = "GraphServerDesktop.txt";
        private const int AUDIO_VOLUME_MAX = 100;

        private Dictionary<uint, AVSinkManagerParam> m_dictSinkParam = new Dictionary<uint, AVSinkManagerParam>();
        private Dictionary<uint, AV_VIDEO_STREAM> m_dictMergeVideo = new Dictionary<uint, AV_VIDEO_STREAM>();
        private Dictionary<uint, uint> m_dictStreamPriority = new Dictionary<uint, uint>();
        private Dictionary<uint, int[]> m_dictChromaKey = new Dictionary<uint, int[]>();
        private Dictionary<uint, AVER_VIDEO_MIRROR_STATUS> m_dictMirror = new Dictionary<uint, AVER_VIDEO_MIRROR_STATUS>();
        private Dictionary<uint, tagRECT> m_dictCrop = new Dictionary<uint, tagRECT>();
        private Dictionary<uint, int[]> m_dictFaceBeauty = new Dictionary<uint, int[]>();
        private List<AV_MARQUEEINFO> m_listMarquee = new List<AV_MARQUEEINFO>();
        private AV_CB_SETTING m_objSbeCallback;
        private uint m_unPipeID;
        private uint m_unSbeDataRate;
        private int m_bWaveMute;
        private int m_bStopRender;
        private string m_strTsRecordFile;
        private AVMSBE_TSFILE_INFO m_objTsRecordInfo;
        private DateTime m_dtTsRecordStart;
        private bool m_bTsRecording;
        private GCHandle m_hMixer;

        public AVMSBE_TSFILE_INFO TsRecordInfo { get { return m_objTsRecordInfo; } }
        public string TsRecordFile { get { return m_strTsRecordFile; } }

        #region ISinkGraph

        public void CreateGraph(int nGraphMode, AVGraphParam GraphParam)
        {
            CreateGraphState((uint)nGraphMode, GraphParam);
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
            m_bTsRecording = false;
            m_dictMergeVideo.Clear();
            m_listMergeAudio.Clear();
        }

        public void SetNotifyWnd(long lhwnd, int lMsg)
        {
            m_lhwndNotify = lhwnd;
            m_nNotifyMsg = lMsg;
        }

        public void Initialize(AVDeviceInfo DeviceInfo, out AVER_DEVICE_CAP pdwHWInfo)
        {
            InitDevice(DeviceInfo);
            pdwHWInfo = (AVER_DEVICE_CAP)m_objDevice.unHWInfo;
        }

        public void UnInitialize()
        {
            if (m_hMixer.IsAllocated)
            {
                m_hMixer.Free();
            }
            UnInitDevice();
        }

        public void GetShareMemInfo(out string pbstrMemName, out string pbstrMutexName)
        {
            CheckGraph();
            pbstrMemName = string.Format("SbeMemory_{0}", m_objGraphParam.nPipeId);
            pbstrMutexName = string.Format("SbeMutex_{0}", m_objGraphParam.nPipeId);
        }

        public void GetSbeBackingFileInfo(out AVSbeBackingInfo pBackingInfo)
        {
            CheckGraph();
            TIMESHIFT_PARAM tsParam = m_objGraphParam.tsParam;
            uint unElapsed = (uint)CurrentPosition();
            uint unKept = Math.Min(unElapsed, tsParam.dwFileCount * tsParam.dwFileDuration);
            pBackingInfo.dwSeconds = unKept;
            pBackingInfo.dwMax = tsParam.dwFileDuration > 0 ? unElapsed / tsParam.dwFileDuration : 0;
            pBackingInfo.dwMin = pBackingInfo.dwMax + 1 > tsParam.dwFileCount ? pBackingInfo.dwMax + 1 - tsParam.dwFileCount : 0;
        }

        public void StartSbeTsRecord(string bstrFileName, AVMSBE_TSFILE_INFO tsFileInfo)
        {
            CheckGraph();
            m_strTsRecordFile = bstrFileName;
            m_objTsRecordInfo = tsFileInfo;
            m_dtTsRecordStart = DateTime.Now;
            m_bTsRecording = true;
        }

        public void StopSbeTsRecord(AVMSBE_TSFILE_INFO tsFileInfo)
        {
            m_objTsRecordInfo.llStopTime = tsFileInfo.llStopTime;
            m_bTsRecording = false;
        }

        public void IsRecording(out int pbRecording)
        {
            pbRecording = Convert.ToInt32(m_bTsRecording || IsRecording());
        }

        public void SetSbeSinkCallback(AV_CB_SETTING cbSetting)
        {
            m_objSbeCallback = cbSetting;
        }

        public void GetSbeRecordProgress(out uint pdwProgress)
        {
            // the part of the requested range copied, one second of range per second
            long llRange = m_objTsRecordInfo.llStopTime - m_objTsRecordInfo.llStartTime;
            if (!m_bTsRecording || llRange <= 0)
            {
                pdwProgress = string.IsNullOrEmpty(m_strTsRecordFile) ? 0u : 100u;
                return;
            }
            long llDone = (DateTime.Now - m_dtTsRecordStart).Ticks;
            pdwProgress = (uint)Math.Min(100, llDone * 100 / llRange);
        }

        public void IsLiveStreaming(out int pbStreaming)
        {
            pbStreaming = Convert.ToInt32(m_eState == GRAPH_STATE.RUNNING && IsStreaming());
        }

        public void IsSinkGraphReady(out int pbReady)
        {
            pbReady = Convert.ToInt32(IsGraphBuilt);
        }

        public void GetAVerSBEReceiveDataInfo(out AVSbeReceiveDataInfo pSbeDataInfo)
        {
            AVSbeBackingInfo objBacking;
            GetSbeBackingFileInfo(out objBacking);
            pSbeDataInfo.dwStart = objBacking.dwMin;
            pSbeDataInfo.dwEnd = objBacking.dwMax;
            pSbeDataInfo.llDataLength = (long)(CurrentPosition() * m_objGraphParam.tsParam.nVideo_RcAverageBitrate * 1000 / 8);
        }

        public void IsDesktopAudioUsed(out int pbDtaUsed)
        {
            CheckGraph();
            pbDtaUsed = Convert.ToInt32(m_objGraphParam.tsParam.bIsDesktopAudio != 0
                || m_objGraphParam.dtParam.AudioFormat.dwCaptureMode != (uint)AVM_DTACAP_OUTPUTSETTING_MODE.AVM_DTAC_MODE_NO);
        }

        public void SetParentWindow(long lhwnd, int lVisible, int lWindowStyle)
        {
            m_lhwndParent = lhwnd;
        }

        public void SetMergeVideoInfo(AV_VIDEO_STREAM VideoInfo)
        {
            // the mixer is part of the built graph
            CheckGraph();
            m_dictMergeVideo[VideoInfo.dwStreamID] = VideoInfo;
        }

        public void GetMergeVideoInfo(ref AV_VIDEO_STREAM pVideoInfo)
        {
            AV_VIDEO_STREAM objInfo;
            if (!m_dictMergeVideo.TryGetValue(pVideoInfo.dwStreamID, out objInfo))
            {
                throw new COMException("no such stream", unchecked((int)0x80070057));
            }
            pVideoInfo = objInfo;
        }

        public void SetVideoRect(AV_RECT rcVideo)
        {
            m_rcVideo = rcVideo;
        }

        public void MergeImageSample(AV_VIDEO_STREAM ImageInfo)
        {
            CheckGraph();
            m_dictMergeVideo[ImageInfo.dwStreamID] = ImageInfo;
        }

        public void MergeVideoSample(AV_VIDEO_STREAM VideoInfo, long lRawData)
        {
            CheckGraph();
            m_dictMergeVideo[VideoInfo.dwStreamID] = VideoInfo;
        }

        public void OpenWebcamOutputProp(long lhwnd)
        {
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void OpenWebcamFilterProp(long lhwnd)
        {
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void SetMergeAudioInfo(AV_AUDIO_DATA AudioData, int bFixAudioPtsJump)
        {
            UpdateMergeAudio(AudioData, true);
        }

        public void RemoveMergeAudioInfo(AV_AUDIO_DATA AudioData)
        {
            UpdateMergeAudio(AudioData, false);
        }

        public void MergeAudioSample(AV_AUDIO_STREAM AudioInfo)
        {
            if (!m_listMergeAudio.Any(a => a.guidSocket == AudioInfo.guidSocket))
            {
                throw new COMException("audio not merged", unchecked((int)0x80070057));
            }
        }

        public void SetVideoStreamPriority(uint dwStreamID, uint dwPriorityID, int bImage)
        {
            m_dictStreamPriority[dwStreamID] = dwPriorityID;
        }

        public void GetVideoStreamPriority(uint dwStreamID, out uint dwPriorityID)
        {
            if (!m_dictStreamPriority.TryGetValue(dwStreamID, out dwPriorityID))
            {
                throw new COMException("no such stream", unchecked((int)0x80070057));
            }
        }

        public void SetVideoProcessorCallback(AV_CB_SETTING cbSetting)
        {
            m_objVideoCallback = cbSetting;
        }

        public void StartVideoSampleEvent()
        {
            m_bVideoSampleEvent = true;
        }

        public void StopVideoSampleEvent()
        {
            m_bVideoSampleEvent = false;
        }

        public void GetPipAudioMixrInstance(out long pInstance)
        {
            pInstance = MixerInstance();
        }

        public void GetPipVideoMixrInstance(out long pInstance)
        {
            pInstance = MixerInstance();
        }

        public void GetTransportInfo(uint nStreamGraphID, uint nSenderID, out STREAM_TRANSPORT_INFO_AP TransportInfo)
        {
            TransportInfo = this.TransportInfo((uint)AVGraphMode.GRAPH_STREAM, nStreamGraphID, nSenderID.ToString());
        }

        public void MergeTextMarquee(AV_MARQUEEINFO MarqueeInfo, int bDeleteFont)
        {
            m_listMarquee.Add(MarqueeInfo);
        }

        public void GetTextFontSize(long hFont, string bstrText, out uint dwWidth, out uint dwHeight)
        {
            // hFont points to the LOGFONT of the marquee font (lphFont); the text as GDI measures it in that font,
            // the height taken as the font's size in pixels
            if (hFont == 0)
            {
                throw new COMException("no font", unchecked((int)0x80070057));
            }
            LOGFONT objLogFont = Marshal.PtrToStructure<LOGFONT>(new IntPtr(hFont));
            FontStyle eStyle = (objLogFont.lfWeight >= 700 ? FontStyle.Bold : FontStyle.Regular) | (objLogFont.lfItalic != 0 ? FontStyle.Italic : FontStyle.Regular)
                | (objLogFont.lfUnderline != 0 ? FontStyle.Underline : FontStyle.Regular) | (objLogFont.lfStrikeOut != 0 ? FontStyle.Strikeout : FontStyle.Regular);
            using (Font objFont = new Font(objLogFont.lfFaceName, Math.Max(1, Math.Abs(objLogFont.lfHeight)), eStyle, GraphicsUnit.Pixel))
            {
                Size szText = TextRenderer.MeasureText(bstrText ?? string.Empty, objFont, Size.Empty, TextFormatFlags.NoPadding);
                dwWidth = (uint)szText.Width;
                dwHeight = (uint)szText.Height;
            }
        }

        public void ChangeRecordingParam(REC_PARAM recParam)
        {
            ChangeRecordParam(recParam);
        }

        public void CreateSubGraphRecord(uint unGraphMode, AVGraphParam GraphParam)
        {
            AddSubGraph(unGraphMode, GraphParam);
        }

        public void CloseSubGraphRecord(uint nGraphStreamID, uint unGraphMode)
        {
            CloseSubGraph(nGraphStreamID, unGraphMode);
        }

        public void GetSbeSourceGraphInstance(out long plSbeSourceGraph)
        {
            plSbeSourceGraph = 0;
        }

        public void GetCallbackFrameRate(out float pfFps)
        {
            uint unWidth, unHeight, unFps;
            GraphVideoFormat(out unWidth, out unHeight, out unFps);
            pfFps = (m_eState == GRAPH_STATE.RUNNING && m_bVideoSampleEvent) ? unFps : 0;
        }

        public void SetChromaKeyParamByAVerVMR(uint unStreamId, int bIsEnable, uint dwTransparency, uint dwKeyColor, uint dwColorOffset)
        {
            m_dictChromaKey[unStreamId] = new int[] { bIsEnable, (int)dwTransparency, (int)dwKeyColor, (int)dwColorOffset };
        }

        public void SetMirrorStatusByAVerVMR(uint unStreamId, AV_RECT rcVideoPos, AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            m_dictMirror[unStreamId] = eStatus;
        }

        public void GetFtlTransportInfo(uint nStreamGraphID, out STREAM_TRANSPORT_INFO_AP TransportInfo)
        {
            TransportInfo = this.TransportInfo((uint)AVGraphMode.GRAPH_FTL_STREAM, nStreamGraphID, null);
        }

        public void IsFrameDropDuringRecord(uint nGraphId, out int pbFpsDrop)
        {
            CheckGraph();
            pbFpsDrop = 0;
        }

        public void IsDiskBufferFullWhenRecording(out int pbBufferFull)
        {
            CheckGraph();
            pbBufferFull = 0;
        }

        public void ReRunSubAudioPreviewGraph()
        {
            CheckGraph();
        }

        public void StopVideoRenderPresent(int bStop)
        {
            m_bStopRender = bStop;
        }

        public void SetChromaKeyParamByAVerVMR12(uint unStreamId, int bIsEnable, uint dwTransparency, uint dwKeyColor, uint dwColorOffset, uint dwSmoothRange, uint dwColorSpill)
        {
            m_dictChromaKey[unStreamId] = new int[] { bIsEnable, (int)dwTransparency, (int)dwKeyColor, (int)dwColorOffset, (int)dwSmoothRange, (int)dwColorSpill };
        }

        public void SetCropVideoRectByAVerVMR12(uint unStreamId, tagRECT rect, int nWidth, int nHeight)
        {
            m_dictCrop[unStreamId] = rect;
        }

        public void SetFaceBeautyParamByAVerVMR12(uint unStreamId, int bIsEnable, uint dwMode, uint dwLevel)
        {
            m_dictFaceBeauty[unStreamId] = new int[] { bIsEnable, (int)dwMode, (int)dwLevel };
        }

        public void GetErrorAudioDevice(out AV_AUDIO_DATA AudioData, out int bHasErrorDevice)
        {
            // a merged audio whose device is not in the device list is an error device
            CheckDevice();
            List<CStandInDevice> listDevice = CStandInDevice.ReadDevices();
            AudioData = m_listMergeAudio.FirstOrDefault(a => a.byDeviceName != null
                && !listDevice.Any(d => d.strDeviceName == System.Text.Encoding.Default.GetString(a.byDeviceName).Trim('\0')));
            bHasErrorDevice = Convert.ToInt32(AudioData.byDeviceName != null);
        }

        #endregion

        #region ISinkManager

        public void SetSinkManagerParam(uint dwParamType, AVSinkManagerParam SinkParam)
        {
            CheckDevice();
            m_dictSinkParam[dwParamType] = SinkParam;
        }

        public void GetSinkManagerParam(uint dwParamType, ref AVSinkManagerParam pSinkParam)
        {
            CheckDevice();
            AVSinkManagerParam objSet;
            bool bSet = m_dictSinkParam.TryGetValue(dwParamType, out objSet);
            switch ((AVER_SINK_PARAM)dwParamType)
            {
                case AVER_SINK_PARAM.AVSNM_VDO_SRC:
                    pSinkParam.nVideoSource = objSet.nVideoSource;
                    break;
                case AVER_SINK_PARAM.AVSNM_ADO_SRC:
                    pSinkParam.nAudioSource = objSet.nAudioSource;
                    break;
                case AVER_SINK_PARAM.AVSNM_ADO_VOL:
                    pSinkParam.lAudioVol = bSet ? objSet.lAudioVol : AUDIO_VOLUME_MAX;
                    break;
                case AVER_SINK_PARAM.AVSNM_HW_COLOR_RANGE:
                    pSinkParam.ulHWColorRange = objSet.ulHWColorRange;
                    break;
                case AVER_SINK_PARAM.AVSNM_COLOR_VER:
                    pSinkParam.ulColorVer = objSet.ulColorVer;
                    break;
                case AVER_SINK_PARAM.AVSNM_VDO_BR_RANGE:
                    pSinkParam.videoBRateRange.lMinBitRate = 1000;
                    pSinkParam.videoBRateRange.lMaxBitRate = m_objDevice.MaxVideoBitRate();
                    break;
                case AVER_SINK_PARAM.AVSNM_ADO_BR_RANGE:
                    pSinkParam.audioBRateRange.lMinBitRate = 64;
                    pSinkParam.audioBRateRange.lMaxBitRate = m_objDevice.MaxAudioBitRate();
                    break;
                case AVER_SINK_PARAM.AVSNM_COLOR_CTRL:
                    pSinkParam.colorCtrl = objSet.colorCtrl;
                    break;
                case AVER_SINK_PARAM.AVSNM_STABILIZE:
                    pSinkParam.lStabilize = objSet.lStabilize;
                    break;
                case AVER_SINK_PARAM.AVSNM_HW_ADO:
                    pSinkParam.hwAudioInfo.lMin = 0;
                    pSinkParam.hwAudioInfo.lMax = AUDIO_VOLUME_MAX;
                    pSinkParam.hwAudioInfo.lRange = AUDIO_VOLUME_MAX;
                    break;
                case AVER_SINK_PARAM.AVSNM_VDO_INFO:
                    {
                        uint unWidth, unHeight, unFps;
                        GraphVideoFormat(out unWidth, out unHeight, out unFps);
                        pSinkParam.VideoInfo = m_objDevice.VideoInfo();
                        pSinkParam.VideoInfo.lWidth = (int)unWidth;
                        pSinkParam.VideoInfo.lHeight = (int)unHeight;
                        pSinkParam.VideoInfo.lFrameRate = (int)unFps;
                    }
                    break;
                case AVER_SINK_PARAM.AVSNM_PRE_VDO_INFO:
                case AVER_SINK_PARAM.AVSNM_ORG_VDO_INFO:
                    pSinkParam.VideoInfo = m_objDevice.VideoInfo();
                    break;
                case AVER_SINK_PARAM.AVSNM_ADO_INFO:
                case AVER_SINK_PARAM.AVSNM_PRE_ADO_INFO:
                    pSinkParam.AudioInfo = m_objDevice.AudioInfo();
                    break;
                case AVER_SINK_PARAM.AVSNM_FPS:
                    {
                        var listFps = FrameRates(pSinkParam.FpsRange.ulWidth, pSinkParam.FpsRange.ulHeight).DefaultIfEmpty(0);
                        pSinkParam.FpsRange.ulMaxFps = (uint)listFps.Max();
                        pSinkParam.FpsRange.ulMinFps = (uint)listFps.Min();
                    }
                    break;
                case AVER_SINK_PARAM.AVSNM_RESOLUTION:
                    pSinkParam.llResolution = m_objDevice.SupportResolutionMask();
                    break;
                case AVER_SINK_PARAM.AVSNM_RECORD_FORMAT:
                    pSinkParam.dwRecordForamt = (uint)AVER_VIDEO_FORMAT.FORMAT_YUY2;
                    break;
                case AVER_SINK_PARAM.AVSNM_AVAILABLE_HW_ENCODER:
                    pSinkParam.dwAvailableHwEncoder = 0;
                    break;
                case AVER_SINK_PARAM.AVSNM_AVAILABLE_HW_ENCODE_CODEC:
                    pSinkParam.AvailableHwEncodeCodec.dwAvailableHwEncodeCodec = 0;
                    break;
                default:
                    throw new COMException("not supported", E_NOTIMPL);
            }
        }

        public void QuerySinkFuncSupported(uint dwParamType, out int pbSupport)
        {
            CheckDevice();
            switch ((AVER_SINK_PARAM)dwParamType)
            {
                case AVER_SINK_PARAM.AVSNM_DEV_RUNNING:
                    pbSupport = Convert.ToInt32(m_eState == GRAPH_STATE.RUNNING);
                    break;
                case AVER_SINK_PARAM.AVSNM_SCALER:
                case AVER_SINK_PARAM.AVSNM_PRE_SCALER:
                    pbSupport = Convert.ToInt32(m_objGraphParam.prevParam.SourcePrevParam.bEnableScaler != 0);
                    break;
                case AVER_SINK_PARAM.AVSNM_DESKTOP_AUDIO_EXIST:
                    pbSupport = Convert.ToInt32(m_objDevice.unSampleRate > 0);
                    break;
                default:
                    pbSupport = Convert.ToInt32(m_objDevice.Supports(typeof(AVER_SINK_PARAM), dwParamType));
                    break;
            }
        }

        public void SetPipeSinkID(uint unPipeID)
        {
            m_unPipeID = unPipeID;
        }

        public void GetPipeSinkID(out uint punPipeID)
        {
            punPipeID = m_unPipeID;
        }

        public void SetSbeDataRate(uint dwDataRate)
        {
            m_unSbeDataRate = dwDataRate;
        }

        public void GetSbeRemainingTime(out uint pdwRemainingTime)
        {
            // seconds of free disk at the data rate set (bits per second); the caller reads an int
            CheckGraph();
            string strFolder = m_objGraphParam.tsParam.bstrBackingFolder;
            ulong unFree = 0, unTotal = 0, unTotalFree = 0;
            InfoTracker.CPlusHelp.GetDiskFreeSpaceEx(string.IsNullOrEmpty(strFolder) ? "." : strFolder, ref unFree, ref unTotal, ref unTotalFree);
            pdwRemainingTime = m_unSbeDataRate > 0 ? (uint)Math.Min(int.MaxValue, unFree * 8 / m_unSbeDataRate) : int.MaxValue;
        }

        public void SetWaveMute(int bMute)
        {
            m_bWaveMute = bMute;
        }

        public void GetWaveMute(out int pbMute)
        {
            pbMute = m_bWaveMute;
        }

        public void CaptureImage(string bstrFileName)
        {
            // an image is a frame of video: the stand-in writes none
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void GetCapImageSize(out uint punSize)
        {
            // one frame of the graph (a timeshift graph: the size it buffers) in the record format it answers (YUY2)
            uint unWidth, unHeight, unFps;
            CheckGraph();
            GraphVideoFormat(out unWidth, out unHeight, out unFps);
            TIMESHIFT_PARAM tsParam = m_objGraphParam.tsParam;
            punSize = (tsParam.nVideo_Width > 0 ? tsParam.nVideo_Width * tsParam.nVideo_Height : unWidth * unHeight) * 2;
        }

        public void CapSingleImageBuffer(long lpImgBuffer)
        {
            // the stand-in writes no video: a black frame (Y 16, U and V 128)
            uint unSize;
            GetCapImageSize(out unSize);
            byte[] arrFrame = new byte[unSize];
            for (int i = 0; i < arrFrame.Length; i++)
            {
                arrFrame[i] = (byte)(i % 2 == 0 ? 16 : 128);
            }
            Marshal.Copy(arrFrame, 0, new IntPtr(lpImgBuffer), arrFrame.Length);
        }

        public void GetCapSourceListLen(out uint punLength)
        {
            punLength = (uint)DesktopEntries("Source").Count;
        }

        public void GetCapSourceByIndex(uint unIndex, out AVM_DTVCAP_PRCSINFO pProcessInfo)
        {
            string[] arrField = DesktopEntry("Source", unIndex);
            pProcessInfo = new AVM_DTVCAP_PRCSINFO();
            pProcessInfo.dwVersion = 1;
            pProcessInfo.bstrName = arrField[1];
            pProcessInfo.dwProcessId = uint.Parse(arrField[2]);
            pProcessInfo.dwProcessType = uint.Parse(arrField[3]);
            pProcessInfo.lpWindow = long.Parse(arrField[4]);
            pProcessInfo.dwWidth = uint.Parse(arrField[5]);
            pProcessInfo.dwHeight = uint.Parse(arrField[6]);
        }

        public void GetMicListLen(out uint punLength)
        {
            punLength = (uint)DesktopEntries("Mic").Count;
        }

        public void GetMicByIndex(uint unIndex, out AVM_DTACAP_DEVICEINFO pDeviceInfo)
        {
            pDeviceInfo = AudioDeviceInfo(DesktopEntry("Mic", unIndex));
        }

        public void GetSpeakerListLen(out uint punLength)
        {
            punLength = (uint)DesktopEntries("Speaker").Count;
        }

        public void GetSpeakerByIndex(uint unIndex, out AVM_DTACAP_DEVICEINFO pDeviceInfo)
        {
            pDeviceInfo = AudioDeviceInfo(DesktopEntry("Speaker", unIndex));
        }

        #endregion

        // the lines of one kind (Source, Mic, Speaker) of the desktop settings file, split into their fields
        private static List<string[]> DesktopEntries(string strKind)
        {
            return File.ReadAllLines(CStandInDevice.SettingsFilePath(ENV_DESKTOP_FILE, DEFAULT_DESKTOP_FILE)).Select(s => s.Split('|').Select(f => f.Trim()).ToArray()).Where(arr => arr[0] == strKind).ToList();
        }

        private static string[] DesktopEntry(string strKind, uint unIndex)
        {
            List<string[]> listEntry = DesktopEntries(strKind);
            if (unIndex >= listEntry.Count)
            {
                throw new COMException("no such entry", E_INVALIDARG);
            }
            return listEntry[(int)unIndex];
        }

        private static AVM_DTACAP_DEVICEINFO AudioDeviceInfo(string[] arrField)
        {
            AVM_DTACAP_DEVICEINFO objInfo = new AVM_DTACAP_DEVICEINFO();
            objInfo.dwVersion = 1;
            objInfo.bstrName = arrField[1];
            objInfo.bstrWasapiId = arrField[2];
            objInfo.guidDirectsoundId = new Guid(arrField[3]);
            return objInfo;
        }

        private long MixerInstance()
        {
            CheckGraph();
            if (!m_hMixer.IsAllocated)
            {
                m_hMixer = GCHandle.Alloc(this, GCHandleType.Weak);
            }
            return GCHandle.ToIntPtr(m_hMixer).ToInt64();
        }
    }

    // the LOGFONTW of Win32
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LOGFONT
    {
        public int lfHeight;
        public int lfWidth;
        public int lfEscapement;
        public int lfOrientation;
        public int lfWeight;
        public byte lfItalic;
        public byte lfUnderline;
        public byte lfStrikeOut;
        public byte lfCharSet;
        public byte lfOutPrecision;
        public byte lfClipPrecision;
        public byte lfQuality;
        public byte lfPitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string lfFaceName;
    }
}
