/*
 * Declares four COM interfaces that let managed code call native graph components: a sink graph, a
 * source graph, a single-device graph control and a sink manager. The code holds no logic or
 * state; it only fixes names, signatures and how each argument is marshaled. Each interface is
 * marked ComImport with a fixed Guid, and TypeIdentifier makes the runtime treat it as equivalent
 * to an identically identified interface in another assembly. No InterfaceType is given, so each
 * defaults to dual: early-bound calls go through vtable slots in declaration order, and late-bound
 * calls go through the DispId values. Every method returns void, so a failing HRESULT surfaces as
 * an exception rather than a return code.
 */
namespace GraphManagerLib
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid must equal the native interface ID exactly, because casting a COM object to this
    /// type queries for that ID and throws InvalidCastException if it is not found. Members must
    /// keep their current order. In a dual interface each one maps to the next vtable slot after
    /// IDispatch, so inserting, removing or reordering a method shifts every later call onto the
    /// wrong native function.
    /// </summary>
    [ComImport()]
    [Guid("F69BA691-1F4B-4DDA-BCDA-CA23CCC51646")]
    [TypeIdentifier]
    public interface ISinkGraph
    {

        [DispId(1)]
        void CreateGraph([In()] int nGraphMode, [In()] AVGraphParam GraphParam);

        [DispId(2)]
        void RunGraph();

        [DispId(3)]
        void StopGraph();

        [DispId(4)]
        void CloseGraph();

        /// <summary>
        /// The window handle is declared as a 64-bit long rather than IntPtr, so callers convert
        /// the handle themselves. It crosses as a plain number, and the marshaler neither validates
        /// it nor keeps the window alive.
        /// </summary>
        [DispId(6)]
        void SetNotifyWnd([In()] long lhwnd, [In()] int lMsg);

        /// <summary>
        /// pdwHWInfo is an out struct, so whatever the caller's variable held before is overwritten
        /// by what the native side writes. Its contents only mean something if the call returns
        /// without throwing.
        /// </summary>
        [DispId(7)]
        void Initialize([In()] AVDeviceInfo DeviceInfo, out AVER_DEVICE_CAP pdwHWInfo);

        [DispId(8)]
        void UnInitialize();

        /// <summary>
        /// Both names come back as BSTRs. The interop marshaler converts each one to a managed
        /// string and frees the native BSTR, so the caller is left owning no native memory.
        /// </summary>
        [DispId(10)]
        void GetShareMemInfo([MarshalAs(UnmanagedType.BStr)] out string pbstrMemName, [MarshalAs(UnmanagedType.BStr)] out string pbstrMutexName);

        [DispId(12)]
        void GetSbeBackingFileInfo(out AVSbeBackingInfo pBackingInfo);

        [DispId(13)]
        void StartSbeTsRecord([In()] [MarshalAs(UnmanagedType.BStr)] string bstrFileName, [In()] AVMSBE_TSFILE_INFO tsFileInfo);

        [DispId(14)]
        void StopSbeTsRecord([In()] AVMSBE_TSFILE_INFO tsFileInfo);

        /// <summary>
        /// Flags like this one come back as 32-bit ints rather than bool, so callers should test
        /// for nonzero rather than for a particular value.
        /// </summary>
        [DispId(15)]
        void IsRecording(out int pbRecording);

        [DispId(16)]
        void SetSbeSinkCallback([In()] AV_CB_SETTING cbSetting);

        [DispId(17)]
        void GetSbeRecordProgress(out uint pdwProgress);

        [DispId(18)]
        void IsLiveStreaming(out int pbStreaming);

        [DispId(20)]
        void IsSinkGraphReady(out int pbReady);

        [DispId(21)]
        void GetAVerSBEReceiveDataInfo(out AVSbeReceiveDataInfo pSbeDataInfo);

        [DispId(24)]
        void IsDesktopAudioUsed(out int pbDtaUsed);

        [DispId(25)]
        void SetParentWindow([In()] long lhwnd, [In()] int lVisible, [In()] int lWindowStyle);

        [DispId(26)]
        void SetMergeVideoInfo([In()] AV_VIDEO_STREAM VideoInfo);

        /// <summary>
        /// Because the parameter is ref with In and Out, the caller's struct is marshaled to the
        /// native side and the result is copied back over the caller's variable. Fields the callee
        /// leaves alone keep the values the caller put in.
        /// </summary>
        [DispId(27)]
        void GetMergeVideoInfo([In()] [Out()] ref AV_VIDEO_STREAM pVideoInfo);

        [DispId(28)]
        void SetVideoRect([In()] AV_RECT rcVideo);

        [DispId(29)]
        void MergeImageSample([In()] AV_VIDEO_STREAM ImageInfo);

        /// <summary>
        /// lRawData is an ordinary long, so the marshaler does not pin or copy anything it may
        /// refer to. If it carries an address, the memory behind it has to stay valid and fixed for
        /// the length of the call.
        /// </summary>
        [DispId(30)]
        void MergeVideoSample([In()] AV_VIDEO_STREAM VideoInfo, [In()] long lRawData);

        [DispId(31)]
        void OpenWebcamOutputProp([In()] long lhwnd);

        [DispId(32)]
        void OpenWebcamFilterProp([In()] long lhwnd);

        [DispId(33)]
        void SetMergeAudioInfo([In()] AV_AUDIO_DATA AudioData, [In()] int bFixAudioPtsJump);

        [DispId(34)]
        void RemoveMergeAudioInfo([In()] AV_AUDIO_DATA AudioData);

        [DispId(35)]
        void MergeAudioSample([In()] AV_AUDIO_STREAM AudioInfo);

        [DispId(36)]
        void SetVideoStreamPriority([In()] uint dwStreamID, [In()] uint dwPriorityID, [In()] int bImage);

        [DispId(37)]
        void GetVideoStreamPriority([In()] uint dwStreamID, out uint dwPriorityID);

        /// <summary>
        /// This parameter has no In attribute, unlike its neighbours. A by-value struct already
        /// defaults to In, so it marshals the same way.
        /// </summary>
        [DispId(39)]
        void SetVideoProcessorCallback(AV_CB_SETTING cbSetting);

        [DispId(40)]
        void StartVideoSampleEvent();

        [DispId(41)]
        void StopVideoSampleEvent();

        /// <summary>
        /// The instance comes back as a raw 64-bit number, not an object reference. The runtime
        /// therefore does no AddRef or Release for it, and holding the value keeps nothing alive.
        /// </summary>
        [DispId(42)]
        void GetPipAudioMixrInstance(out long pInstance);

        [DispId(43)]
        void GetPipVideoMixrInstance(out long pInstance);

        [DispId(44)]
        void GetTransportInfo([In()] uint nStreamGraphID, [In()] uint nSenderID, out STREAM_TRANSPORT_INFO_AP TransportInfo);

        [DispId(45)]
        void MergeTextMarquee([In()] AV_MARQUEEINFO MarqueeInfo, [In()] int bDeleteFont);

        /// <summary>
        /// The text is turned into a BSTR for the call and freed by the marshaler afterwards. The
        /// measured width and height come back as two separate out values, and hFont crosses as a
        /// plain long.
        /// </summary>
        [DispId(46)]
        void GetTextFontSize([In()] long hFont, [In(), MarshalAs(UnmanagedType.BStr)] string bstrText, out uint dwWidth, out uint dwHeight);

        [DispId(47)]
        void ChangeRecordingParam([In()] REC_PARAM recParam);

        [DispId(48)]
        void CreateSubGraphRecord([In()] uint unGraphMode, [In()] AVGraphParam GraphParam);

        [DispId(49)]
        void CloseSubGraphRecord([In()] uint nGraphStreamID, [In()] uint unGraphMode);

        /// <summary>
        /// The long returned here has the same type as the parameter of
        /// ISourceGraph.SetSbeSourceGraphInstance. Like the other instance getters, it is a bare
        /// number with no reference counting.
        /// </summary>
        [DispId(50)]
        void GetSbeSourceGraphInstance(out long plSbeSourceGraph);

        [DispId(51)]
        void GetCallbackFrameRate(out float pfFps);

        [DispId(52)]
        void SetChromaKeyParamByAVerVMR([In()] uint unStreamId, [In()] int bIsEnable, [In()] uint dwTransparency, [In()] uint dwKeyColor, [In()] uint dwColorOffset);

        [DispId(53)]
        void SetMirrorStatusByAVerVMR([In()] uint unStreamId, [In()] AV_RECT rcVideoPos, [In()] AVER_VIDEO_MIRROR_STATUS eStatus);

        [DispId(54)]
        void GetFtlTransportInfo([In()] uint nStreamGraphID, out STREAM_TRANSPORT_INFO_AP TransportInfo);

        [DispId(55)]
        void IsFrameDropDuringRecord([In()] uint nGraphId, out int pbFpsDrop);

        [DispId(56)]
        void IsDiskBufferFullWhenRecording(out int pbBufferFull);

        [DispId(57)]
        void ReRunSubAudioPreviewGraph();

        [DispId(58)]
        void StopVideoRenderPresent([In()] int bStop);

        /// <summary>
        /// Takes the five values of SetChromaKeyParamByAVerVMR plus two more. As a separate member
        /// with its own slot and DispId, each can be called without affecting the other's binding.
        /// </summary>
        [DispId(59)]
        void SetChromaKeyParamByAVerVMR12([In()] uint unStreamId, [In()] int bIsEnable, [In()] uint dwTransparency, [In()] uint dwKeyColor, [In()] uint dwColorOffset, [In()] uint dwSmoothRange, [In()] uint dwColorSpill);

        [DispId(60)]
        void SetCropVideoRectByAVerVMR12([In()] uint unStreamId, [In()] tagRECT rect, [In()] int nWidth, [In()] int nHeight);

        [DispId(61)]
        void SetFaceBeautyParamByAVerVMR12([In()] uint unStreamId, [In()] int bIsEnable, [In()] uint dwMode, [In()] uint dwLevel);

        [DispId(62)]
        void GetErrorAudioDevice(out AV_AUDIO_DATA AudioData, out int bHasErrorDevice);
    }

    /// <summary>
    /// The same Guid and slot-order rules as ISinkGraph apply here. CreateGraph takes SOURCE_PARAM
    /// instead of AVGraphParam, and Initialize takes a plain uint instead of a device-info struct,
    /// so a source graph is set up with different argument shapes from the sink graph.
    /// </summary>
    [ComImport()]
    [Guid("577C79F9-FC2A-4FFE-8250-23AB4AA37BEE")]
    [TypeIdentifier]
    public interface ISourceGraph
    {

        [DispId(1)]
        void CreateGraph([In()] int nGraphMode, [In()] SOURCE_PARAM SourceParam);

        [DispId(2)]
        void RunGraph();

        [DispId(3)]
        void StopGraph();

        [DispId(4)]
        void CloseGraph();

        /// <summary>
        /// Three out ints carry an event code and two parameters. The caller passes bMp4Recording
        /// as an int flag rather than a bool.
        /// </summary>
        [DispId(5)]
        void GetGraphEvent([In()] int bMp4Recording, out int plEventcode, out int plParam1, out int plParam2);

        [DispId(6)]
        void SetNotifyWnd([In()] long lhwnd, [In()] int lMsg);

        [DispId(7)]
        void Initialize([In()] uint dwHWInfo);

        [DispId(8)]
        void UnInitialize();

        [DispId(10)]
        void SetParentWindow([In()] long lhwnd, [In()] int lVisible, [In()] int lWindowStyle);

        [DispId(12)]
        void SetVideoRect([In()] AV_RECT rcVideo);

        [DispId(14)]
        void CancelCompleteEventHandle([In()] int bIsMpeg4Record);

        [DispId(15)]
        void IsMp4Recording(out int pbRecording);

        [DispId(16)]
        void GetSbeRecordProgress(out uint pdwProgress);

        [DispId(17)]
        void StartSbeMp4Record([In()] [MarshalAs(UnmanagedType.BStr)] string bstrDeviceName, [In()] SBE_MP4REC_PARAM mp4RecInfo, [In()] long lhwnd, [In()] int lMsg);

        [DispId(18)]
        void StopSbeMp4Record([In()] long llStopTime, [In()] int bStopNow, [In()] int bTimeShiftRecord);

        [DispId(19)]
        void CloseSbeMp4RecordGraph([In()] int bTimeShiftRecord);

        /// <summary>
        /// Mixes string kinds. The device name goes across as a BSTR, while the memory and mutex
        /// names go as null-terminated UTF-16 LPWStr pointers. Each is prepared for the call and
        /// released by the marshaler afterwards, so the native side must copy any string it keeps.
        /// </summary>
        [DispId(20)]
        void SbePreviewSnapGraph([In()] [MarshalAs(UnmanagedType.BStr)] string bstrDeviceName, [In()] [MarshalAs(UnmanagedType.LPWStr)] string lpMemoryName, [In()] [MarshalAs(UnmanagedType.LPWStr)] string lpMutexName, [In()] uint ulColorFormula, [In()] long llPos);

        [DispId(21)]
        void ClosePreviewSnapGraph();

        [DispId(22)]
        void SetSnapParentWindow([In()] long lhwnd, [In()] int lVisible, [In()] int lWindowStyle);

        [DispId(23)]
        void SetSnapVideoRect([In()] AV_RECT rcVideo);

        /// <summary>
        /// As with the other ref In/Out structs, the caller's file info is sent in and then
        /// overwritten with what the native side returns.
        /// </summary>
        [DispId(24)]
        void GetSbeFilePosInfo([In()] [Out()] ref AVMSBE_TSFILE_INFO pFileInfo);

        [DispId(25)]
        void StartAudioCaptureGraph([In()] [MarshalAs(UnmanagedType.LPWStr)] string lpAudioCaptureDevice);

        [DispId(26)]
        void StopAudioCaptureGraph();

        [DispId(27)]
        void GetSampleStrength([In()] int nCount, out int npFrequency);

        [DispId(28)]
        void StartRecordMp3([In()] [MarshalAs(UnmanagedType.LPWStr)] string lpAudioCaptureDevice, [In()] [MarshalAs(UnmanagedType.LPWStr)] string lpFileName, [In()] REC_MP3Param recMp3);

        [DispId(29)]
        void StopRecordMp3([In()] [MarshalAs(UnmanagedType.LPWStr)] string lpAudioCaptureDevice);

        [DispId(30)]
        void InsertSBEMp4RecordNode([In()] SBE_CUTOFF_POSITION_NODE RecordNode);

        [DispId(31)]
        void SetSbeSourceGraphInstance([In()] long lSbeSourceGraph);
    }

    /// <summary>
    /// Combines in one interface the initialize, create, run and close steps that ISinkGraph also
    /// declares, adding a GRAPH_TYPE argument to Initialize and a PauseGraph step. The same
    /// vtable-order and Guid rules apply.
    /// </summary>
    [ComImport()]
    [Guid("2C805E30-9C9A-4FBC-9FD2-926E59E1CA88")]
    [TypeIdentifier]
    public interface ISingleGraphControl
    {

        [DispId(1)]
        void Initialize([In()] AVDeviceInfo DeviceInfo, [In()] GRAPH_TYPE nGraphType, out AVER_DEVICE_CAP pdwHWInfo);

        [DispId(2)]
        void UnInitialize();

        [DispId(3)]
        void CreateGraph([In()] uint unGraphMode, [In()] AVGraphParam GraphParam);

        [DispId(4)]
        void RunGraph();

        [DispId(5)]
        void StopGraph();

        [DispId(6)]
        void PauseGraph();

        [DispId(7)]
        void CloseGraph();

        [DispId(10)]
        void EVRRepaintVideo();

        [DispId(11)]
        void SetVideoStreamID([In()] uint dwVideoStreamID);

        /// <summary>
        /// Reports a DDD_ERROR_CODE through an out parameter in addition to the HRESULT. A caller
        /// therefore has two results to check: an exception for a failing HRESULT, and the returned
        /// code when the call completes.
        /// </summary>
        [DispId(12)]
        void SetDDDParam([In()] int bIsEnable, [In()] int bAutoActivate, [In()] DDD_BKREMOVE_QUALITY eQuality, [In()] DDD_BKREMOVE_ALGORITHM eAlgorithm, [In()] int nEdgeSmoothLevel, out DDD_ERROR_CODE pErrorCode);

        [DispId(13)]
        void SetChromakeyParam([In()] int bIsEnable, [In()] uint dwTransparency, [In()] uint dwKeyColor, [In()] uint dwColorOffset);

        [DispId(14)]
        void GetDuration(out double pdDuration);

        [DispId(15)]
        void GetCurrentPos(out double pdCurPos);

        [DispId(16)]
        void SetCurrentPos([In()] double dCurPos);

        [DispId(17)]
        void SetAudioCallbackVol([In()] uint dwAudioVol);

        [DispId(18)]
        void SetMirrorCommand([In()] AVER_MIRROR_COMMAND eCommand);

        [DispId(19)]
        void SetMirrorStatus([In()] AVER_VIDEO_MIRROR_STATUS eStatus);

        [DispId(20)]
        void ClipVideoImage([In()] tagRECT rect, [In()] AVER_VIDEO_MIRROR_STATUS eStatus);

        /// <summary>
        /// Declared ref with In and Out, so the caller must pass an initialized struct, which is
        /// sent in and then replaced by the native result.
        /// </summary>
        [DispId(21)]
        void GetGC510SerialNumber([In()] [Out()] ref AVER_UVC_DEVICE_INFO plbstrSerialNumber);

        [DispId(22)]
        void SetBitrateLevel([In()] AV_VIDEO_BITRATE_LEVEL eBitrateLevel);

        [DispId(23)]
        void GetBitrateLevel(out AV_VIDEO_BITRATE_LEVEL peBitrateLevel);

        [DispId(24)]
        void GetUVCFWVersion(out AVER_UVC_DEVICE_INFO pDeviceInfo);

        [DispId(26)]
        void ChangeRecordingParam([In()] REC_PARAM recParam);

        [DispId(27)]
        void SetHDCPMode([In()] int bEnable);

        [DispId(28)]
        void GetHDCPMode(out int bEnable);

        [DispId(31)]
        void CreateSubGraphRecord([In()] uint unGraphMode, [In()] AVGraphParam GraphParam);

        [DispId(32)]
        void CloseSubGraphRecord([In()] uint nGraphStreamID, [In()] uint unGraphMode);

        [DispId(33)]
        void GetVideoMergeInfo(out uint pnPixelFormat, out uint pnColorSpace, out uint pnWidth, out uint pnHeight, out uint pnStride, out int pbUpdown, out uint pnMaxMetadataLuminance);

        [DispId(34)]
        void GetSbeSourceGraphInstance(out long plSbeSourceGraph);

        [DispId(35)]
        void EnableOutputToDesktopMixer([In()] int bEnable);

        [DispId(36)]
        void EnableOutputToRecordMixer([In()] int bEnable);

        [DispId(37)]
        void SetAudioDelayTime([In()] uint nDelayTime);

        [DispId(38)]
        void SetFaceBeautyParam([In()] int bIsEnable, [In()] uint dwMode, [In()] uint nLevel);

        [DispId(39)]
        void GetDeviceFrameRate(out float pfFps);

        [DispId(40)]
        void GetAudioMixrInstance(out long pInstance);

        /// <summary>
        /// bFixAudioPtsJump has no In attribute, but a by-value int already marshals as input only,
        /// so behaviour matches the ISinkGraph version.
        /// </summary>
        [DispId(41)]
        void SetMergeAudioInfo([In()] AV_AUDIO_DATA AudioData, int bFixAudioPtsJump);

        [DispId(42)]
        void RemoveMergeAudioInfo([In()] AV_AUDIO_DATA AudioData);

        [DispId(43)]
        void GetCallbackFrameRate(out float pfFps);

        [DispId(44)]
        void GetSupportResolutionSize(out uint punSize);

        /// <summary>
        /// Only an address-sized number is passed, and the signature carries no length. The
        /// marshaler neither allocates nor checks a buffer, so the caller supplies memory of
        /// adequate size and keeps it fixed during the call.
        /// </summary>
        [DispId(45)]
        void GetSupportResolution([In()] long lpResolution);

        [DispId(46)]
        void GetSupportFrameRateSize([In()] uint nWidth, [In()] uint nHeight, out uint punSize);

        [DispId(47)]
        void GetSupportFrameRate([In()] uint nWidth, [In()] uint nHeight, [In()] long lpFrameRate);

        [DispId(48)]
        void RefreshParameters();

        [DispId(49)]
        void SetNewVideoOverlayInfo([In()] int lNewWidth, [In()] int lNewHeight);

        /// <summary>
        /// The count and by-index pair returns width and height as out values one entry at a time,
        /// so no caller-supplied buffer is involved.
        /// </summary>
        [DispId(50)]
        void GetSupportResolutionCount(out uint punCount);

        [DispId(51)]
        void GetSupportResolutionByIndex([In()] uint nIndex, out uint pdwWidth, out uint pdwHeight);

        [DispId(52)]
        void SetPtsBufferStatus([In()] int bOpenBuffer);

        [DispId(53)]
        void GetCurrentDeviceLatency(out uint pnLatency);

        [DispId(54)]
        void SetSyncDelayTime([In()] uint nDelayTime);

        [DispId(55)]
        void EnableDxvaMode([In()] int bEnable);

        [DispId(56)]
        void IsFrameDropDuringRecord([In()] uint nGraphId, out int pbFpsDrop);

        [DispId(57)]
        void IsHdrSource(out int pbHdrSrc);

        [DispId(58)]
        void IsDiskBufferFullWhenRecording(out int pbBufferFull);

        [DispId(59)]
        void ChangeAudioDevice([In()] [MarshalAs(UnmanagedType.LPWStr)] string lpAudioCaptureDevice);

        [DispId(60)]
        void ReRunSubAudioPreviewGraph();

        [DispId(61)]
        void SetClipVideoDuration([In()] double dStartPos, [In()] double dEndPos);

        [DispId(62)]
        void GetCutVideoExportStatus(out int pbExport, out double pdCurPos);

        [DispId(63)]
        void StopVideoRenderPresent([In()] int bStop);

        [DispId(64)]
        void SetHdrToSdrMaxLuminance([In()] uint nMaxLuminance);

        [DispId(65)]
        void GetHdrToSdrMaxLuminance(out uint pnMaxLuminance);

        [DispId(66)]
        void SetDeviceHdrToSdrMaxLuminance([In()] uint nMaxLuminance);

        [DispId(67)]
        void GetDeviceHdrToSdrMaxLuminance(out uint pnMaxLuminance);

        [DispId(68)]
        void GetDeviceGraphParameter(out uint pnWidth, out uint pnHeight, out uint pnFps);

        /// <summary>
        /// AudioData is ref In/Out here, whereas ISinkGraph.GetErrorAudioDevice declares it out
        /// only. With ref, the caller must initialize it, and its contents reach the native side
        /// before being overwritten.
        /// </summary>
        [DispId(69)]
        void GetErrorAudioDevice([In()] [Out()] ref AV_AUDIO_DATA AudioData, out int bHasErrorDevice);

        [DispId(70)]
        void CheckIsAc3DecodeSupport(out int pbSupport);
    }

    /// <summary>
    /// The Get and Set methods move the same AVSinkManagerParam struct, chosen by dwParamType. Get
    /// uses ref In/Out, so the caller's struct is sent in and then replaced by the result. Several
    /// lists are exposed as a Len method returning a uint and a ByIndex method taking a uint index
    /// and returning one struct per call.
    /// </summary>
    [ComImport()]
    [Guid("581F0532-4165-495D-85A3-37B96E44ED97")]
    [TypeIdentifier]
    public interface ISinkManager
    {

        [DispId(1)]
        void SetSinkManagerParam([In()] uint dwParamType, [In()] AVSinkManagerParam SinkParam);

        [DispId(2)]
        void GetSinkManagerParam([In()] uint dwParamType, [In()] [Out()] ref AVSinkManagerParam pSinkParam);

        [DispId(3)]
        void QuerySinkFuncSupported([In()] uint dwParamType, out int pbSupport);

        [DispId(7)]
        void SetPipeSinkID([In()] uint unPipeID);

        [DispId(8)]
        void GetPipeSinkID(out uint punPipeID);

        [DispId(11)]
        void SetSbeDataRate([In()] uint dwDataRate);

        [DispId(12)]
        void GetSbeRemainingTime(out uint pdwRemainingTime);

        [DispId(13)]
        void SetWaveMute([In()] int bMute);

        [DispId(14)]
        void GetWaveMute(out int pbMute);

        /// <summary>
        /// The file name is marshaled as a BSTR that the marshaler frees after the call, so the
        /// native side must copy it if it keeps it.
        /// </summary>
        [DispId(15)]
        void CaptureImage([In()] [MarshalAs(UnmanagedType.BStr)] string bstrFileName);

        [DispId(16)]
        void GetCapImageSize(out uint punSize);

        /// <summary>
        /// The buffer is a bare long, so nothing here pins it or checks its size. The memory must
        /// stay valid and large enough for whatever the native side writes.
        /// </summary>
        [DispId(17)]
        void CapSingleImageBuffer([In()] long lpImgBuffer);

        [DispId(18)]
        void GetCapSourceListLen(out uint punLength);

        [DispId(19)]
        void GetCapSourceByIndex([In()] uint unIndex, out AVM_DTVCAP_PRCSINFO pProcessInfo);

        [DispId(20)]
        void GetMicListLen(out uint punLength);

        [DispId(21)]
        void GetMicByIndex([In()] uint unIndex, out AVM_DTACAP_DEVICEINFO pDeviceInfo);

        [DispId(22)]
        void GetSpeakerListLen(out uint punLength);

        [DispId(23)]
        void GetSpeakerByIndex([In()] uint unIndex, out AVM_DTACAP_DEVICEINFO pDeviceInfo);
    }
}
