// Stand-in for the maker's COM graph server (not available here): the single-graph control of one device.
// It keeps what the calls set (graph, state, sub-graphs, device and filter parameters) and answers from it and
// from the device list; it writes no video.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GraphManagerLib;
using Controllayer.GraphManagerParam;

namespace GraphServer
{
    public class SingleControl : CStandInGraph, GraphManagerLib.SingleControl, ISingleDeviceControl, ISingleFilterControl
    {
        private const uint AUDIO_VOLUME_MAX = 100;
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        private GRAPH_TYPE m_eGraphType;
        private Dictionary<uint, AVSingleDeviceParam> m_dictDeviceParam = new Dictionary<uint, AVSingleDeviceParam>();
        private Dictionary<int, AV_COLOR_CTRL> m_dictColorCtrl = new Dictionary<int, AV_COLOR_CTRL>();
        private Dictionary<uint, AVSingleFilterParam> m_dictFilterParam = new Dictionary<uint, AVSingleFilterParam>();
        private Dictionary<uint, AVER_AUDIO_MIXER_DATA> m_dictMixer = new Dictionary<uint, AVER_AUDIO_MIXER_DATA>();
        private Dictionary<AV_AUDIO_DEVICE, uint> m_dictAudioVol = new Dictionary<AV_AUDIO_DEVICE, uint>();
        private Dictionary<AVER_LED_SETTING_TYPE, AVER_DEFAULT_LED_STATUS> m_dictLed = new Dictionary<AVER_LED_SETTING_TYPE, AVER_DEFAULT_LED_STATUS>();
        private int[] m_arrLedColorSpeed = new int[4];
        private int[] m_arrApDriverLedColorSpeed = new int[8];
        private uint m_unExternalAudio;
        private uint m_unUVCStandAloneCount;
        private SOURCE_VIDEO_FORMAT m_eVideoFormat;
        private SOURCE_VIDEO_FORMAT m_eDefVideoFormat;
        private int m_bRelink;
        private int m_bEnable4kp144;
        private int[] m_arrPtz = new int[3];
        private AVER_VIDEO_MIRROR_STATUS m_eMirrorStatus;
        private AVER_MIRROR_COMMAND m_eMirrorCommand;
        private tagRECT m_rcClip;
        private AV_VIDEO_BITRATE_LEVEL m_eBitrateLevel;
        private int m_bHDCP;
        private uint m_unVideoStreamID;
        private int[] m_arrChromakey = new int[4];
        private int[] m_arrFaceBeauty = new int[3];
        private uint m_unAudioCallbackVol;
        private int m_bOutputToDesktopMixer;
        private int m_bOutputToRecordMixer;
        private uint m_unAudioDelayTime;
        private uint m_unSyncDelayTime;
        private int m_bPtsBuffer;
        private int m_bDxva;
        private int m_bStopRender;
        private uint m_unHdrToSdrMaxLuminance;
        private uint m_unDeviceHdrToSdrMaxLuminance;
        private double m_dClipStart;
        private double m_dClipEnd;
        private int m_nOverlayWidth;
        private int m_nOverlayHeight;
        private string m_strAudioCaptureDevice;
        private GCHandle m_hGraph;
        private Guid m_guidAudioSocket = Guid.NewGuid();

        #region ISingleGraphControl

        public void Initialize(AVDeviceInfo DeviceInfo, GRAPH_TYPE nGraphType, out AVER_DEVICE_CAP pdwHWInfo)
        {
            InitDevice(DeviceInfo);
            m_eGraphType = nGraphType;
            pdwHWInfo = (AVER_DEVICE_CAP)m_objDevice.unHWInfo;
        }

        public void UnInitialize()
        {
            if (m_hGraph.IsAllocated)
            {
                m_hGraph.Free();
            }
            UnInitDevice();
        }

        public void CreateGraph(uint unGraphMode, AVGraphParam GraphParam)
        {
            CreateGraphState(unGraphMode, GraphParam);
        }

        public void RunGraph()
        {
            RunGraphState();
        }

        public void StopGraph()
        {
            StopGraphState(GRAPH_STATE.STOPPED);
        }

        public void PauseGraph()
        {
            StopGraphState(GRAPH_STATE.PAUSED);
        }

        public void CloseGraph()
        {
            CloseGraphState();
        }

        public void EVRRepaintVideo()
        {
            CheckGraph();
        }

        public void SetVideoStreamID(uint dwVideoStreamID)
        {
            m_unVideoStreamID = dwVideoStreamID;
        }

        public void SetDDDParam(int bIsEnable, int bAutoActivate, DDD_BKREMOVE_QUALITY eQuality, DDD_BKREMOVE_ALGORITHM eAlgorithm, int nEdgeSmoothLevel, out DDD_ERROR_CODE pErrorCode)
        {
            // background removal needs the maker's engine
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void SetChromakeyParam(int bIsEnable, uint dwTransparency, uint dwKeyColor, uint dwColorOffset)
        {
            m_arrChromakey = new int[] { bIsEnable, (int)dwTransparency, (int)dwKeyColor, (int)dwColorOffset };
        }

        public void GetDuration(out double pdDuration)
        {
            CheckGraph();
            pdDuration = m_dClipEnd > m_dClipStart ? m_dClipEnd - m_dClipStart : m_objDevice.dLength;
        }

        public void GetCurrentPos(out double pdCurPos)
        {
            CheckGraph();
            pdCurPos = CurrentPosition();
        }

        public void SetCurrentPos(double dCurPos)
        {
            CheckGraph();
            SetPosition(dCurPos);
        }

        public void SetAudioCallbackVol(uint dwAudioVol)
        {
            m_unAudioCallbackVol = dwAudioVol;
        }

        public void SetMirrorCommand(AVER_MIRROR_COMMAND eCommand)
        {
            m_eMirrorCommand = eCommand;
        }

        public void SetMirrorStatus(AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            m_eMirrorStatus = eStatus;
        }

        public void ClipVideoImage(tagRECT rect, AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            m_rcClip = rect;
            m_eMirrorStatus = eStatus;
        }

        public void GetGC510SerialNumber(ref AVER_UVC_DEVICE_INFO plbstrSerialNumber)
        {
            CheckDevice();
            plbstrSerialNumber.bySerialNum = ToBytes(m_objDevice.strPnpID.Split('\\').Last(), 32);
        }

        public void SetBitrateLevel(AV_VIDEO_BITRATE_LEVEL eBitrateLevel)
        {
            m_eBitrateLevel = eBitrateLevel;
        }

        public void GetBitrateLevel(out AV_VIDEO_BITRATE_LEVEL peBitrateLevel)
        {
            peBitrateLevel = m_eBitrateLevel;
        }

        public void GetUVCFWVersion(out AVER_UVC_DEVICE_INFO pDeviceInfo)
        {
            CheckDevice();
            pDeviceInfo = new AVER_UVC_DEVICE_INFO();
            string[] arrVersion = m_objDevice.strFWVersion.Split(';');
            pDeviceInfo.bstrDisplayName = m_objDevice.strDisplayName;
            pDeviceInfo.byFWVersion = ToBytes(arrVersion.Length > 1 ? arrVersion[1] : string.Empty, 32);
            pDeviceInfo.byPackageFWVersion = ToBytes(arrVersion[0], 32);
        }

        public void ChangeRecordingParam(REC_PARAM recParam)
        {
            ChangeRecordParam(recParam);
        }

        public void SetHDCPMode(int bEnable)
        {
            m_bHDCP = bEnable;
        }

        public void GetHDCPMode(out int bEnable)
        {
            bEnable = m_bHDCP;
        }

        public void CreateSubGraphRecord(uint unGraphMode, AVGraphParam GraphParam)
        {
            AddSubGraph(unGraphMode, GraphParam);
        }

        public void CloseSubGraphRecord(uint nGraphStreamID, uint unGraphMode)
        {
            CloseSubGraph(nGraphStreamID, unGraphMode);
        }

        public void GetVideoMergeInfo(out uint pnPixelFormat, out uint pnColorSpace, out uint pnWidth, out uint pnHeight, out uint pnStride, out int pbUpdown, out uint pnMaxMetadataLuminance)
        {
            uint unFps;
            GraphVideoFormat(out pnWidth, out pnHeight, out unFps);
            pnPixelFormat = (uint)AVER_VIDEO_FORMAT.FORMAT_YUY2;
            pnColorSpace = 0;
            pnStride = pnWidth * 2;
            pbUpdown = 0;
            pnMaxMetadataLuminance = m_unHdrToSdrMaxLuminance;
        }

        public void GetSbeSourceGraphInstance(out long plSbeSourceGraph)
        {
            // a sink+source graph holds the SBE source: a source control joins it through this instance
            CheckGraph();
            if (m_unGraphMode != (uint)AVGraphMode.GRAPH_SBE_SINK_SOURCE)
            {
                throw new COMException("no SBE source in this graph", unchecked((int)0x80004005));
            }
            if (!m_hGraph.IsAllocated)
            {
                m_hGraph = GCHandle.Alloc(this, GCHandleType.Weak);
            }
            plSbeSourceGraph = GCHandle.ToIntPtr(m_hGraph).ToInt64();
        }

        public void EnableOutputToDesktopMixer(int bEnable)
        {
            m_bOutputToDesktopMixer = bEnable;
        }

        public void EnableOutputToRecordMixer(int bEnable)
        {
            m_bOutputToRecordMixer = bEnable;
        }

        public void SetAudioDelayTime(uint nDelayTime)
        {
            m_unAudioDelayTime = nDelayTime;
        }

        public void SetFaceBeautyParam(int bIsEnable, uint dwMode, uint nLevel)
        {
            m_arrFaceBeauty = new int[] { bIsEnable, (int)dwMode, (int)nLevel };
        }

        public void GetDeviceFrameRate(out float pfFps)
        {
            CheckDevice();
            pfFps = m_objDevice.nFrameRate;
        }

        public void GetAudioMixrInstance(out long pInstance)
        {
            pInstance = 0;
        }

        public void SetMergeAudioInfo(AV_AUDIO_DATA AudioData, int bFixAudioPtsJump)
        {
            UpdateMergeAudio(AudioData, true);
        }

        public void RemoveMergeAudioInfo(AV_AUDIO_DATA AudioData)
        {
            UpdateMergeAudio(AudioData, false);
        }

        public void GetCallbackFrameRate(out float pfFps)
        {
            uint unWidth, unHeight, unFps;
            GraphVideoFormat(out unWidth, out unHeight, out unFps);
            pfFps = (m_eState == GRAPH_STATE.RUNNING && m_bVideoSampleEvent) ? unFps : 0;
        }

        public void GetSupportResolutionSize(out uint punSize)
        {
            CheckDevice();
            punSize = (uint)(Resolutions().Count() * 2 * sizeof(int));
        }

        public void GetSupportResolution(long lpResolution)
        {
            CheckDevice();
            WriteInts(lpResolution, Resolutions().SelectMany(r => r));
        }

        public void GetSupportFrameRateSize(uint nWidth, uint nHeight, out uint punSize)
        {
            CheckDevice();
            punSize = (uint)(FrameRates(nWidth, nHeight).Count() * sizeof(int));
        }

        public void GetSupportFrameRate(uint nWidth, uint nHeight, long lpFrameRate)
        {
            CheckDevice();
            WriteInts(lpFrameRate, FrameRates(nWidth, nHeight));
        }

        public void RefreshParameters()
        {
            CheckDevice();
            m_objDevice = CStandInDevice.Find(m_objDevice.strDisplayName, m_objDevice.strDeviceName);
        }

        public void SetNewVideoOverlayInfo(int lNewWidth, int lNewHeight)
        {
            m_nOverlayWidth = lNewWidth;
            m_nOverlayHeight = lNewHeight;
        }

        public void GetSupportResolutionCount(out uint punCount)
        {
            CheckDevice();
            punCount = (uint)Resolutions().Count();
        }

        public void GetSupportResolutionByIndex(uint nIndex, out uint pdwWidth, out uint pdwHeight)
        {
            CheckDevice();
            int[] arrRes = Resolutions().ElementAt((int)nIndex);
            pdwWidth = (uint)arrRes[0];
            pdwHeight = (uint)arrRes[1];
        }

        public void SetPtsBufferStatus(int bOpenBuffer)
        {
            m_bPtsBuffer = bOpenBuffer;
        }

        public void GetCurrentDeviceLatency(out uint pnLatency)
        {
            // one frame of the device's rate, in ms
            CheckDevice();
            pnLatency = m_objDevice.nFrameRate > 0 ? (uint)(1000 / m_objDevice.nFrameRate) : 0;
        }

        public void SetSyncDelayTime(uint nDelayTime)
        {
            m_unSyncDelayTime = nDelayTime;
        }

        public void EnableDxvaMode(int bEnable)
        {
            m_bDxva = bEnable;
        }

        public void IsFrameDropDuringRecord(uint nGraphId, out int pbFpsDrop)
        {
            CheckGraph();
            pbFpsDrop = 0;
        }

        public void IsHdrSource(out int pbHdrSrc)
        {
            CheckDevice();
            pbHdrSrc = m_objDevice.VideoInfo().bHdr;
        }

        public void IsDiskBufferFullWhenRecording(out int pbBufferFull)
        {
            CheckGraph();
            pbBufferFull = 0;
        }

        public void ChangeAudioDevice(string lpAudioCaptureDevice)
        {
            m_strAudioCaptureDevice = lpAudioCaptureDevice;
        }

        public void ReRunSubAudioPreviewGraph()
        {
            CheckGraph();
        }

        public void SetClipVideoDuration(double dStartPos, double dEndPos)
        {
            m_dClipStart = dStartPos;
            m_dClipEnd = dEndPos;
        }

        public void GetCutVideoExportStatus(out int pbExport, out double pdCurPos)
        {
            pdCurPos = CurrentPosition();
            pbExport = Convert.ToInt32(m_eState == GRAPH_STATE.RUNNING && pdCurPos < m_dClipEnd);
        }

        public void StopVideoRenderPresent(int bStop)
        {
            m_bStopRender = bStop;
        }

        public void SetHdrToSdrMaxLuminance(uint nMaxLuminance)
        {
            m_unHdrToSdrMaxLuminance = nMaxLuminance;
        }

        public void GetHdrToSdrMaxLuminance(out uint pnMaxLuminance)
        {
            pnMaxLuminance = m_unHdrToSdrMaxLuminance;
        }

        public void SetDeviceHdrToSdrMaxLuminance(uint nMaxLuminance)
        {
            m_unDeviceHdrToSdrMaxLuminance = nMaxLuminance;
        }

        public void GetDeviceHdrToSdrMaxLuminance(out uint pnMaxLuminance)
        {
            pnMaxLuminance = m_unDeviceHdrToSdrMaxLuminance;
        }

        public void GetDeviceGraphParameter(out uint pnWidth, out uint pnHeight, out uint pnFps)
        {
            CheckGraph();
            GraphVideoFormat(out pnWidth, out pnHeight, out pnFps);
        }

        public void GetErrorAudioDevice(ref AV_AUDIO_DATA AudioData, out int bHasErrorDevice)
        {
            // an audio capture device that is not an online wave-in device is an error device
            CheckDevice();
            bHasErrorDevice = Convert.ToInt32(!string.IsNullOrEmpty(m_strAudioCaptureDevice)
                && !WaveLib.AudioMixer.Mixer.ReadWaveInNames().Contains(m_strAudioCaptureDevice));
            if (bHasErrorDevice != 0)
            {
                AudioData.byDeviceName = ToBytes(m_strAudioCaptureDevice, 260);
            }
        }

        public void CheckIsAc3DecodeSupport(out int pbSupport)
        {
            CheckDevice();
            pbSupport = Convert.ToInt32(m_objDevice.Supports("AC3"));
        }

        #endregion

        #region ISingleDeviceControl

        public void SetSingleDeviceParam(uint dwParamType, AVSingleDeviceParam DeviceParam)
        {
            CheckDevice();
            if (dwParamType == (uint)DeviceProperty.PROPERTY_COLOR_CONTROL)
            {
                AV_COLOR_CTRL objCtrl = ColorCtrl(DeviceParam.colorCtrl.lProperty);
                objCtrl.lValue = Math.Max(objCtrl.lMin, Math.Min(objCtrl.lMax, DeviceParam.colorCtrl.lValue));
                objCtrl.lFlags = DeviceParam.colorCtrl.lFlags;
                m_dictColorCtrl[objCtrl.lProperty] = objCtrl;
                return;
            }
            m_dictDeviceParam[dwParamType] = DeviceParam;
        }

        public void GetSingleDeviceParam(uint dwParamType, ref AVSingleDeviceParam pDeviceParam)
        {
            CheckDevice();
            AVSingleDeviceParam objSet;
            bool bSet = m_dictDeviceParam.TryGetValue(dwParamType, out objSet);
            switch ((DeviceProperty)dwParamType)
            {
                case DeviceProperty.PROPERTY_VIDEO_SOURCE:
                    pDeviceParam.nVideoSource = objSet.nVideoSource;
                    break;
                case DeviceProperty.PROPERTY_AUDIO_SOURCE:
                    pDeviceParam.nAudioSource = objSet.nAudioSource;
                    break;
                case DeviceProperty.PROPERTY_AUDIO_VOLUME:
                    pDeviceParam.lAudioVol = bSet ? objSet.lAudioVol : (int)AUDIO_VOLUME_MAX;
                    break;
                case DeviceProperty.PROPERTY_AUDIO_VOLUME_RANGE:
                    pDeviceParam.hwAudioInfo.lMin = 0;
                    pDeviceParam.hwAudioInfo.lMax = (int)AUDIO_VOLUME_MAX;
                    pDeviceParam.hwAudioInfo.lRange = (int)AUDIO_VOLUME_MAX;
                    break;
                case DeviceProperty.PROPERTY_COLOR_RANGE:
                    pDeviceParam.ulHWColorRange = objSet.ulHWColorRange;
                    break;
                case DeviceProperty.PROPERTY_COLOR_CONTROL:
                    pDeviceParam.colorCtrl = ColorCtrl(pDeviceParam.colorCtrl.lProperty);
                    break;
                case DeviceProperty.PROPERTY_STABILIZER:
                    pDeviceParam.lStabilize = objSet.lStabilize;
                    break;
                case DeviceProperty.PROPERTY_ORIGINAL_VIDEOINFO:
                case DeviceProperty.PROPERTY_PRV_VIDEOINFO:
                    pDeviceParam.VideoInfo = m_objDevice.VideoInfo();
                    break;
                case DeviceProperty.PROPERTY_VIDEOINFO:
                    {
                        uint unWidth, unHeight, unFps;
                        GraphVideoFormat(out unWidth, out unHeight, out unFps);
                        pDeviceParam.VideoInfo = m_objDevice.VideoInfo();
                        pDeviceParam.VideoInfo.lWidth = (int)unWidth;
                        pDeviceParam.VideoInfo.lHeight = (int)unHeight;
                        pDeviceParam.VideoInfo.lFrameRate = (int)unFps;
                    }
                    break;
                case DeviceProperty.PROPERTY_AUDIO_SAMPLERATE:
                case DeviceProperty.PROPERTY_PRV_AUDIO_SAMPLERATE:
                    pDeviceParam.AudioInfo = m_objDevice.AudioInfo();
                    break;
                case DeviceProperty.PROPERTY_FIRMWAREVERSION:
                    // the package version, a byte per number: 1.0.2.7 is 0x01000207
                    pDeviceParam.nFWVersion = m_objDevice.strFWVersion.Split(';')[0].Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
                        .Aggregate(0, (nVersion, strNumber) => (nVersion << 8) | byte.Parse(strNumber));
                    break;
                case DeviceProperty.PROPERTY_VIDEO_BITRATE_RANGE:
                    pDeviceParam.videoBRateRange.lMinBitRate = 1000;
                    pDeviceParam.videoBRateRange.lMaxBitRate = m_objDevice.MaxVideoBitRate();
                    break;
                case DeviceProperty.PROPERTY_AUDIO_BITRATE_RANGE:
                    pDeviceParam.audioBRateRange.lMinBitRate = 64;
                    pDeviceParam.audioBRateRange.lMaxBitRate = m_objDevice.MaxAudioBitRate();
                    break;
                case DeviceProperty.PROPERTY_FPS:
                    {
                        var listFps = FrameRates(pDeviceParam.FpsRange.ulWidth, pDeviceParam.FpsRange.ulHeight).DefaultIfEmpty(0);
                        pDeviceParam.FpsRange.ulMaxFps = (uint)listFps.Max();
                        pDeviceParam.FpsRange.ulMinFps = (uint)listFps.Min();
                    }
                    break;
                case DeviceProperty.PROPERTY_RESOLUTION:
                    pDeviceParam.llResolution = m_objDevice.SupportResolutionMask();
                    break;
                case DeviceProperty.PROPERTY_RECORD_FORMAT:
                    pDeviceParam.dwRecordForamt = (uint)AVER_VIDEO_FORMAT.FORMAT_YUY2;
                    break;
                case DeviceProperty.PROPERTY_AVALIABLE_HW_ENCODER:
                    pDeviceParam.dwAvailableHwEncoder = 0;
                    break;
                case DeviceProperty.PROPERTY_AVAILABLE_HW_ENCODE_CODEC:
                    pDeviceParam.AvailableHwEncodeCodec.dwAvailableHwEncodeCodec = 0;
                    break;
                case DeviceProperty.PROPERTY_AVAILABLE_HW_ENCODE_PROPERTY:
                    pDeviceParam.AvailableHwEncodeProperty.dwAvailableBitDepth = 0;
                    pDeviceParam.AvailableHwEncodeProperty.dwAvailableProfile = 0;
                    pDeviceParam.AvailableHwEncodeProperty.dwMaxWidth = 0;
                    pDeviceParam.AvailableHwEncodeProperty.dwMaxHeight = 0;
                    break;
                default:
                    throw new COMException("not supported", E_NOTIMPL);
            }
        }

        public void QueryDeviceSupported(uint dwParamType, out int pbSupport)
        {
            CheckDevice();
            switch ((DeviceProperty)dwParamType)
            {
                case DeviceProperty.QUERY_DEVICE_RUNNNIG:
                    pbSupport = Convert.ToInt32(m_eState == GRAPH_STATE.RUNNING);
                    break;
                case DeviceProperty.QUERY_SCALER_ENABLE:
                case DeviceProperty.QUERY_PREV_SCALER_ENABLE:
                    pbSupport = Convert.ToInt32(m_objGraphParam.prevParam.SourcePrevParam.bEnableScaler != 0);
                    break;
                default:
                    pbSupport = Convert.ToInt32(m_objDevice.Supports(typeof(DeviceProperty), dwParamType));
                    break;
            }
        }

        public void OpenPropertyPage(AVER_PROPERTY_PAGE_TYPE ePageType, long lhwnd)
        {
            // a property page is a window of the device driver
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void SetExternalAudioSource(uint dwAudioType)
        {
            m_unExternalAudio = dwAudioType;
        }

        public void GetAudioMixRatio(ref AVER_AUDIO_MIXER_DATA AudioMixerData)
        {
            AVER_AUDIO_MIXER_DATA objData;
            if (!m_dictMixer.TryGetValue(AudioMixerData.dwOutputType, out objData))
            {
                objData.dwOutputType = AudioMixerData.dwOutputType;
                objData.dwSourceVol = AUDIO_VOLUME_MAX;
            }
            AudioMixerData = objData;
        }

        public void SetAudioMixRatio(AVER_AUDIO_MIXER_DATA AudioMixerData)
        {
            m_dictMixer[AudioMixerData.dwOutputType] = AudioMixerData;
        }

        public void GetExternalAudioSource(out uint dwAudioType)
        {
            dwAudioType = m_unExternalAudio;
        }

        public void IsAudioInDetected(AV_AUDIO_DEVICE eAudioDevice, out int pbIsDetected)
        {
            CheckDevice();
            pbIsDetected = Convert.ToInt32(m_objDevice.unSampleRate > 0
                && ((AV_AUDIO_DEVICE_CAP(eAudioDevice) & m_objDevice.unHWInfo) != 0));
        }

        public void SetDeviceAudioVol(AV_AUDIO_DEVICE eAudioDevice, uint dwVol)
        {
            m_dictAudioVol[eAudioDevice] = Math.Min(dwVol, AUDIO_VOLUME_MAX);
        }

        public void GetDeviceAudioVol(AV_AUDIO_DEVICE eAudioDevice, out uint pdwVol)
        {
            if (!m_dictAudioVol.TryGetValue(eAudioDevice, out pdwVol))
            {
                pdwVol = AUDIO_VOLUME_MAX;
            }
        }

        public void GetDeviceAudioVolRange(AV_AUDIO_DEVICE eAudioDevice, out uint pdwMax, out uint pdwMin)
        {
            pdwMax = AUDIO_VOLUME_MAX;
            pdwMin = 0;
        }

        public void GetUVCStandAloneCount(out uint pnCount)
        {
            pnCount = m_unUVCStandAloneCount;
        }

        public void SetUVCStandAloneCount(uint nCount)
        {
            m_unUVCStandAloneCount = nCount;
        }

        public void GetSupportVideoFormat(out uint pnSupportFormat)
        {
            pnSupportFormat = (uint)AVER_VIDEO_FORMAT.FORMAT_YUY2;
        }

        public void SetVideoFormat(SOURCE_VIDEO_FORMAT nSourceFormat)
        {
            m_eVideoFormat = nSourceFormat;
        }

        public void OpenPropertyPageForCommonDev(AVER_PROPERTY_PAGE_TYPE ePageType, long lhwnd)
        {
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void IsFunctionSupport(AVER_FUNCTION_SUPPORT eFuncType, out int bSupport)
        {
            // a crossbar selects between several video inputs
            CheckDevice();
            uint unInputs = m_objDevice.unHWInfo & (uint)(AVER_DEVICE_CAP.AVerHWCap_HDMI | AVER_DEVICE_CAP.AVerHWCap_COMPONENT | AVER_DEVICE_CAP.AVerHWCap_VGA);
            bSupport = Convert.ToInt32(eFuncType == AVER_FUNCTION_SUPPORT.FUNCTION_CROSSBAR && (unInputs & (unInputs - 1)) != 0);
        }

        public void SetPtzParameters(int nPanVal, int nTiltVal, int nZoomVal)
        {
            m_arrPtz = new int[] { nPanVal, nTiltVal, nZoomVal };
        }

        public void GetHwTemperature(out int nTemperature)
        {
            CheckDevice();
            if (!m_objDevice.nTemperature.HasValue)
            {
                throw new COMException("the device has no temperature sensor", E_NOTIMPL);
            }
            nTemperature = m_objDevice.nTemperature.Value;
        }

        public void GetVideoFormat(out SOURCE_VIDEO_FORMAT pnSourceFormat)
        {
            pnSourceFormat = m_eVideoFormat;
        }

        public void GetColorDepth(out uint dwDepth)
        {
            CheckDevice();
            dwDepth = 8;
        }

        public void SetDefaultLedStatus(AVER_DEFAULT_LED_STATUS nStatus, AVER_LED_SETTING_TYPE eType)
        {
            m_dictLed[eType] = nStatus;
        }

        public void GetDefaultLedStatus(out AVER_DEFAULT_LED_STATUS pnStatus, AVER_LED_SETTING_TYPE eType)
        {
            m_dictLed.TryGetValue(eType, out pnStatus);
        }

        public void SetDefFmtForResolutionFps(SOURCE_VIDEO_FORMAT dwFormat)
        {
            m_eDefVideoFormat = dwFormat;
        }

        public void GetDefSupportFrameRateSize(uint nWidth, uint nHeight, out uint punSize)
        {
            // the caller allocates twice this size
            CheckDevice();
            punSize = (uint)(FrameRates(nWidth, nHeight).Count() * sizeof(int) / 2);
        }

        public void GetDefSupportFrameRate(uint nWidth, uint nHeight, long lpFrameRate)
        {
            CheckDevice();
            WriteInts(lpFrameRate, FrameRates(nWidth, nHeight));
        }

        public void GetDefSupportResolutionCount(out uint punCount)
        {
            GetSupportResolutionCount(out punCount);
        }

        public void GetDefSupportResolutionByIndex(uint nIndex, out uint pdwWidth, out uint pdwHeight)
        {
            GetSupportResolutionByIndex(nIndex, out pdwWidth, out pdwHeight);
        }

        public void GetDefSupportFrameRateRange(uint nWidth, uint nHeight, out uint pulMaxFps, out uint pulMinFps)
        {
            CheckDevice();
            var listFps = FrameRates(nWidth, nHeight).DefaultIfEmpty(0);
            pulMaxFps = (uint)listFps.Max();
            pulMinFps = (uint)listFps.Min();
        }

        public void SetApLoadLedStatus(AVER_DEFAULT_LED_STATUS nStatus, AVER_LED_SETTING_TYPE eType)
        {
            m_dictLed[eType] = nStatus;
        }

        public void GetHdmiColorInfo(out AVER_HDMI_COLOR_INFO pnColorInfo)
        {
            CheckDevice();
            pnColorInfo = AVER_HDMI_COLOR_INFO.AVER_HDMI_COLOR_RGB_LIMIT;
        }

        public void GetMacroVisionLevel(out uint pulLevel)
        {
            CheckDevice();
            pulLevel = 0;
        }

        public void SetLedColorSpeed(int nRed, int nGreen, int nBlue, int nSpeed)
        {
            CheckFunction("LED");
            m_arrLedColorSpeed = new int[] { nRed, nGreen, nBlue, nSpeed };
        }

        public void GetLedColorSpeed(out int pnRed, out int pnGreen, out int pnBlue, out int pnSpeed)
        {
            CheckFunction("LED");
            pnRed = m_arrLedColorSpeed[0];
            pnGreen = m_arrLedColorSpeed[1];
            pnBlue = m_arrLedColorSpeed[2];
            pnSpeed = m_arrLedColorSpeed[3];
        }

        public void SetApDriverLoadLedColorSpeed(int nApRed, int nApGreen, int nApBlue, int nApSpeed, int nDriverRed, int nDriverGreen, int nDriverBlue, int nDriverSpeed)
        {
            CheckFunction("LED");
            m_arrApDriverLedColorSpeed = new int[] { nApRed, nApGreen, nApBlue, nApSpeed, nDriverRed, nDriverGreen, nDriverBlue, nDriverSpeed };
        }

        public void GetApDriverLoadLedColorSpeed(out int pnApRed, out int pnApGreen, out int pnApBlue, out int pnApSpeed, out int pnDriverRed, out int pnDriverGreen, out int pnDriverBlue, out int pnDriverSpeed)
        {
            CheckFunction("LED");
            int[] arrColorSpeed = m_arrApDriverLedColorSpeed;
            pnApRed = arrColorSpeed[0];
            pnApGreen = arrColorSpeed[1];
            pnApBlue = arrColorSpeed[2];
            pnApSpeed = arrColorSpeed[3];
            pnDriverRed = arrColorSpeed[4];
            pnDriverGreen = arrColorSpeed[5];
            pnDriverBlue = arrColorSpeed[6];
            pnDriverSpeed = arrColorSpeed[7];
        }

        public void GetDeviceHostPath(out string pbDevHsotPath)
        {
            CheckDevice();
            pbDevHsotPath = m_objDevice.strPnpID;
        }

        public void SetDeviceRelinkMode(int bIsRelink)
        {
            m_bRelink = bIsRelink;
        }

        public void GetDeviceRelinkMode(out int bIsRelink)
        {
            bIsRelink = m_bRelink;
        }

        public void GetIsDeviceSupportVRR(out int bIsSupport)
        {
            CheckDevice();
            bIsSupport = m_objDevice.VideoInfo().bVrr;
        }

        public void SetEnable4kp144(int bIsEnable)
        {
            m_bEnable4kp144 = bIsEnable;
        }

        public void GetEnable4kp144(out int bIsEnable)
        {
            bIsEnable = m_bEnable4kp144;
        }

        #endregion

        #region ISingleFilterControl

        public void SetSingleFilterParam(uint dwParamType, AVSingleFilterParam FilterParam)
        {
            CheckDevice();
            m_dictFilterParam[dwParamType] = FilterParam;
        }

        public void GetSingleFilterParam(uint dwParamType, ref AVSingleFilterParam pFilterParam)
        {
            CheckDevice();
            AVSingleFilterParam objSet;
            m_dictFilterParam.TryGetValue(dwParamType, out objSet);
            switch ((VEFilterProperty)dwParamType)
            {
                case VEFilterProperty.PROPERTY_WAVE_MUTE:
                    pFilterParam.bMute = objSet.bMute;
                    break;
                case VEFilterProperty.PROPERTY_WAVE_VOLUME:
                    pFilterParam.nWaveVol = objSet.nWaveVol;
                    break;
                case VEFilterProperty.PROPERTY_WAVE_ANALYZE:
                    pFilterParam.bWaveAnalyze = objSet.bWaveAnalyze;
                    break;
                case VEFilterProperty.PROPERTY_FILTER:
                    pFilterParam.bAspectRatio = objSet.bAspectRatio;
                    break;
                case VEFilterProperty.PROPERTY_WAVE_SAMPLE_STRENGTH:
                    // no audio samples pass through the stand-in
                    pFilterParam.nSampleStrength = 0;
                    break;
                default:
                    throw new COMException("not supported", E_NOTIMPL);
            }
        }

        public void QueryFilterSupported(uint dwParamType, out int pbSupport)
        {
            CheckDevice();
            pbSupport = Convert.ToInt32(m_objDevice.Supports(typeof(VEFilterProperty), dwParamType));
        }

        public void CaptureImage(string bstrFileName)
        {
            // an image is a frame of video: the stand-in writes none
            throw new COMException("not supported by the stand-in device", E_NOTIMPL);
        }

        public void SetVideoProcessorCallback(AV_CB_SETTING cbSetting)
        {
            m_objVideoCallback = cbSetting;
        }

        public void SetAudioProcessorCallback(AV_CB_SETTING cbSetting)
        {
            m_objAudioCallback = cbSetting;
        }

        public void StartVideoSampleEvent()
        {
            m_bVideoSampleEvent = true;
        }

        public void StartAudioSampleEvent()
        {
            m_bAudioSampleEvent = true;
        }

        public void StopVideoSampleEvent()
        {
            m_bVideoSampleEvent = false;
        }

        public void StopAudioSampleEvent()
        {
            m_bAudioSampleEvent = false;
        }

        public void GetMixVideoStream(ref AV_VIDEO_STREAM pVideoInfo)
        {
            CheckDevice();
            pVideoInfo.dwStreamID = m_unVideoStreamID;
            pVideoInfo.bstrDisplayName = m_objDevice.strDisplayName;
        }

        public void GetMixAudioStream(ref AV_AUDIO_DATA pAudioInfo)
        {
            // the socket of this graph's audio in a mixer
            CheckDevice();
            pAudioInfo = DeviceAudioData();
            pAudioInfo.guidSocket = m_guidAudioSocket;
        }

        public void SetParentWindow(long lhwnd, int lVisible)
        {
            m_lhwndParent = lhwnd;
        }

        public void SetVideoRect(AV_RECT rcVideo)
        {
            m_rcVideo = rcVideo;
        }

        public void GetTransportInfo(uint nStreamGraphID, uint nSenderID, out STREAM_TRANSPORT_INFO_AP pTransportInfo)
        {
            pTransportInfo = TransportInfo((uint)AVGraphMode.GRAPH_STREAM, nStreamGraphID, nSenderID.ToString());
        }

        public void GetSourceResolution(out int plWidth, out int plHeight)
        {
            CheckDevice();
            plWidth = m_objDevice.nWidth;
            plHeight = m_objDevice.nHeight;
        }

        public void GetFtlTransportInfo(uint nStreamGraphID, out STREAM_TRANSPORT_INFO_AP pTransportInfo)
        {
            pTransportInfo = TransportInfo((uint)AVGraphMode.GRAPH_FTL_STREAM, nStreamGraphID, null);
        }

        #endregion

        private IEnumerable<int[]> Resolutions()
        {
            return m_objDevice.listResolution.GroupBy(r => r[0] * 100000 + r[1]).Select(g => new int[] { g.First()[0], g.First()[1] });
        }

        private AV_COLOR_CTRL ColorCtrl(int lProperty)
        {
            AV_COLOR_CTRL objCtrl;
            if (!m_dictColorCtrl.TryGetValue(lProperty, out objCtrl))
            {
                objCtrl.lProperty = lProperty;
                objCtrl.lMin = 0;
                objCtrl.lMax = 255;
                objCtrl.lSteppingDelta = 1;
                objCtrl.lDefault = 128;
                objCtrl.lValue = objCtrl.lDefault;
            }
            return objCtrl;
        }

        private void CheckFunction(string strFunction)
        {
            CheckDevice();
            if (!m_objDevice.Supports(strFunction))
            {
                throw new COMException("not supported by the stand-in device", E_NOTIMPL);
            }
        }

        private static uint AV_AUDIO_DEVICE_CAP(AV_AUDIO_DEVICE eAudioDevice)
        {
            uint unCap = 0;
            if ((eAudioDevice & AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_HDMI) != 0)
            {
                unCap |= (uint)AVER_DEVICE_CAP.AVerHWCap_HDMI;
            }
            if ((eAudioDevice & AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_LINEIN) != 0)
            {
                unCap |= (uint)AVER_DEVICE_CAP.AVerHWCap_AudioIn;
            }
            return unCap;
        }

        private static byte[] ToBytes(string strValue, int nSize)
        {
            byte[] arrValue = new byte[nSize];
            byte[] arrText = System.Text.Encoding.Default.GetBytes(strValue ?? string.Empty);
            Array.Copy(arrText, arrValue, Math.Min(arrText.Length, nSize - 1));
            return arrValue;
        }
    }
}
