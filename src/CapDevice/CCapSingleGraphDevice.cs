/*
 * Drives one capture device, or a video file opened as a device, through a graph controller object
 * that InitGraphInterfaceCtrl creates; most methods forward to it and return false or a default
 * while it is null. ChangeState swaps state objects (blank, preview, stream preview, record,
 * stream, live editing). It then posts GRAPH_READY, refreshes the cached video and audio formats,
 * and sets PIP merge, LEDs and status timers. For file playback, SetPlaybackParam and
 * SetLastSavingTime configure the range, ResetPlaybackAction runs after each state change, and
 * CheckPlaybackState is polled to handle pauses and the end of the range. Toggling smart cam,
 * chroma key or face beauty drops the graph to blank and rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Collections.Concurrent;
using System.Windows;

using InfoTracker;
using GraphManagerLib;

using Controllayer.CapDevice;
using Controllayer.CapDevice.State;
using Controllayer.ComInterop;
using Controllayer.GraphManagerParam;
using Controllayer.StateParam;
using Controllayer.REGISTRY;
using CONSTANCES = Controllayer.REGISTRY.CONSTANCES;
using Controllayer.REGISTRY.STRUCTURE;

namespace Controllayer.CapDevice
{
    /// <summary>
    /// Holds the per-device switches for smart cam, chroma key and face beauty, the audio format
    /// cached after state changes, and the file-playback settings. Device operations go through
    /// m_objSingleCtrl, which InitGraphInterfaceCtrl creates; while it is null, most methods return
    /// false or a default value.
    /// </summary>
    class CCapSingleGraphDevice : CCapDevice
    {
        /// <summary> 是否開啟Smart Cam參數 </summary>
        private bool m_bEnableSmartCam = false;

        /// <summary> 是否開啟ChromaKey參數 </summary>
        private bool m_bEnableChromaKey = false;
        /// <summary>
        /// Last face-beauty enable value applied. SetFaceBeautyParam compares the request against
        /// it to choose between a plain parameter update, a no-op and a full blank-and-rebuild, and
        /// it updates this field only on that last path.
        /// </summary>
        private bool m_bEnableBeautyFilter = false;

        /// <summary> 是否強制開啟ChromaKey參數 </summary>
        private bool m_bForceEnableChromaKey = false;

        /// <summary> ChromaKey 透明化相似程度 </summary>
        private uint m_unChromakey = 0;

        /// <summary> ChromaKey 相似度平滑程度 </summary>
        private uint m_unChromakeyOffSet = 0;

        /// <summary> ChromaKey 殘邊清理強度 </summary>
        private uint m_unChromakeySmooth = 0;
        /// <summary> 顏色殘邊清除 </summary>
        private uint m_unChromakeySpill = 0;

        /// <summary> 目前的輸入是否為Dolby音源 </summary>
        private bool m_bIsCurrentDolbyAudio = false;

        /// <summary> 紀錄目前已偵測到的Audio In裝置 </summary>
        private uint m_unAudioInDetected = 0;

        /// <summary> 作為AsyncCallback的參數內容。</summary>
        private uint m_unAudioSamplerate = 0;
        /// <summary>
        /// Channel count and bit depth are filled together with the sample rate by
        /// GetAudioSampleRate, at the end of ChangeState and in RefreshAudioInfo.
        /// IsAudioSamplerateChange compares fresh readings against the cached rate, and against the
        /// cached channel count when the source is Dolby.
        /// </summary>
        private uint m_unAudioChannels = 0;
        private uint m_unAudioBits = 0;

        private bool m_bRecordMp3 = false;

        /// <summary>
        /// While this is true and the current state is PREVIEW_STATE, ChangeState returns false at
        /// once without touching the graph, whatever state is requested; a request for the current
        /// state still returns true before this check.
        /// </summary>
        protected bool m_bSkipRebuildGraph = false;

        /// <summary>
        /// Set by ChangeState when a playback device in PIP mode is kept out of the PIP merge. The
        /// next ResetPlaybackAction that runs while IsUpdateLastTime is false re-enables the merge,
        /// resets the mirror status and clears this flag.
        /// </summary>
        private bool m_bResetCallback = false;

        public uint unChromakey { get { return m_unChromakey; } set { m_unChromakey = value; } }
        public uint unChromakeySmooth { get { return m_unChromakeySmooth; } set { m_unChromakeySmooth = value; } }
        public uint unChromakeySpill { get { return m_unChromakeySpill; } set { m_unChromakeySpill = value; } }
        public uint unChromakeyOffSet { get { return m_unChromakeyOffSet; } set { m_unChromakeyOffSet = value; } }
        public bool bEnableChromaKey { get { return m_bEnableChromaKey;} set { m_bEnableChromaKey = value;} }
        public bool bForceEnableChromaKey { get { return m_bForceEnableChromaKey;} set { m_bForceEnableChromaKey = value;} }
        public bool bEnableSmartCam { get { return m_bEnableSmartCam; } set { m_bEnableSmartCam = value; } }

        /// <summary>
        /// These properties expose the audio format cached by ChangeState and RefreshAudioInfo.
        /// Writing them changes only the cache, so writing AudioSamplerate or AudioChannels alters
        /// what IsAudioSamplerateChange compares against.
        /// </summary>
        public bool IsCurrentDolbyAudio { get { return m_bIsCurrentDolbyAudio;} set {m_bIsCurrentDolbyAudio =value;} }
        public uint AudioSamplerate { get { return m_unAudioSamplerate;} set {m_unAudioSamplerate = value;}}
        public uint AudioChannels { get { return m_unAudioChannels; } set { m_unAudioChannels = value; } }
        public uint AudioBits { get { return m_unAudioBits; } set { m_unAudioBits = value; } }
        public bool bRecordMp3 { get { return m_bRecordMp3; } set { m_bRecordMp3 = value; } }
        #region 檔案播放
        /// <summary>
        /// RUN, PAUSE or STOP as tracked for file playback by SetPlaybackAction,
        /// ResetPlaybackAction and CheckPlaybackState. It mirrors the commands this class has sent
        /// and is never read back from the graph.
        /// </summary>
        public DeviceAction PlaybackAction { set { m_ePlaybackAction = value; }  get { return m_ePlaybackAction; } }
        /// <summary>
        /// Source video format captured by GetOriginalVideoInfo at the end of every ChangeState to
        /// a non-blank state. IsResolutionChange compares a fresh reading against it but does not
        /// update it.
        /// </summary>
        private VIDEO_INFO m_infoVideo = new VIDEO_INFO();
        /// <summary>
        /// Position last re-applied during a long pause. CheckPlaybackState seeks again only when
        /// the position has moved away from it, unless the source is a PIP video.
        /// </summary>
        private double dPrePos = 0;
        /// <summary>
        /// Counts consecutive CheckPlaybackState polls spent paused or stopped. It rises from 0 to
        /// 6 over the first six polls, so the seventh and later polls take the long-pause branch.
        /// Any poll in RUN resets it to 0.
        /// </summary>
        private int nPauseTimeCounter = 0;
        private DeviceAction m_ePlaybackAction = DeviceAction.RUN;
        private TimeSpan m_tsStartTime = new TimeSpan();
        private TimeSpan m_tsEndTime = new TimeSpan();
        /// <summary>
        /// What CheckPlaybackState does when playback reaches EndTime. STOP_END parks 10 ms before
        /// the end and pauses, STOP_START seeks back to StartTime and pauses, and REPLAY seeks back
        /// to StartTime and keeps running. Numbering starts at 1, so SetPlaybackParam maps an
        /// incoming 0 to REPLAY.
        /// </summary>
        private enum PLAYBACK_END_STREAM
        {
            STOP_END = 1,
            STOP_START,
            REPLAY
        }
        private PLAYBACK_END_STREAM m_ePlaybackMode = PLAYBACK_END_STREAM.STOP_END;
        /// <summary>
        /// AutoPlay and PlayFromStart steer ResetPlaybackAction. With AutoPlay it runs the graph,
        /// from StartTime when PlayFromStart is set; without AutoPlay it seeks to LastSavingTime
        /// and pauses.
        /// </summary>
        private bool m_bAutoPlay = true;
        private bool m_bPlayFromStart = false;
        private bool m_bUnMuteOnlyStreaming = false;
        /// <summary>
        /// False means the next ResetPlaybackAction must still seek to LastSavingTime. It turns
        /// true once such a seek succeeds, and SetLastSavingTime resets it to false, so a failed
        /// seek is retried on every later call.
        /// </summary>
        private bool bIsUpdateLastTime = false;
        /// <summary>
        /// Last volume that SetWaveEffectVol applied successfully; CheckVideoVol pushes it to the
        /// wave filter again.
        /// </summary>
        private int m_nPlaybackAudioVol = 0;

        /// <summary>
        /// Resume position for playback. It starts at -1 s until SetLastSavingTime supplies one,
        /// and ResetPlaybackAction seeks to it.
        /// </summary>
        private TimeSpan m_tsLastSavingTime = TimeSpan.FromSeconds(-1);

        /// <summary>
        /// -1 means no saved pause position. Pausing through SetPlaybackAction stores the current
        /// position here, SetMediaPosition refreshes it after every seek while it is set, and
        /// resuming seeks back to it and clears it. Example: pause at 42.5 s, then seek to 10 s;
        /// the field now holds the reported 10 s, so resuming plays from 10 s.
        /// </summary>
        private double m_dTmpCurrentTime = -1;

        /// <summary>
        /// Polled for playback devices; it does nothing when the position and duration can't be
        /// read. While paused or stopped, it waits out a few polls and then keeps seeking again, to
        /// just before the end or to the current position when that has moved. While running, it
        /// normalizes negative StartTime and EndTime and applies PlaybackMode once the position
        /// reaches the end of the range.
        /// </summary>
        public void CheckPlaybackState(bool bPipVideo, bool bTranscode)
        {
            double dCurPos = 0;
            double dEndTime = 0;
            if (!GetMediaPosition(ref dCurPos, ref dEndTime))
            {
                return;
            }

            switch (PlaybackAction)
            {
                case DeviceAction.STOP:
                case DeviceAction.PAUSE:
                    if (nPauseTimeCounter > 5)
                    {
                        //如果Pause太久，直接跳到End，再跳回去
                        if (dCurPos >= EndTime.TotalSeconds)
                        {
                            SetMediaPosition(System.Convert.ToDouble(m_tsEndTime.TotalSeconds) - 0.010);
                        }
                        else if ((!bTranscode)&&((dPrePos != dCurPos) || bPipVideo))
                        {
                            dPrePos = dCurPos;
                            SetMediaPosition(dCurPos);
                        }
                    }
                    else
                    {
                        nPauseTimeCounter++;
                    }
                    break;
                case DeviceAction.RUN:
                default:
                    // Leaving the paused state resets the counter, so a later pause again waits
                    // six polls before the long-pause handling starts.
                    nPauseTimeCounter = 0;
                    // A negative StartTime becomes 0, and a negative EndTime becomes the duration
                    // just reported, so callers can pass -1 s to mean the whole file. Example:
                    // EndTime -1 s with a 95 s file gives an EndTime of 95 s.
                    if (StartTime.TotalSeconds < 0)
                    {
                        StartTime = TimeSpan.FromSeconds(0);
                    }
                    if (EndTime.TotalSeconds < 0)
                    {
                        EndTime = TimeSpan.FromSeconds(dEndTime);
                    }

                    // REPLAY loops one second early. With EndTime 30 s, a poll at 29.2 s already
                    // satisfies 29.2 >= 29 and seeks back to StartTime without pausing. The other
                    // modes wait until the position reaches EndTime itself.
                    if ((dCurPos >= EndTime.TotalSeconds -1) && PLAYBACK_END_STREAM.REPLAY == PlaybackMode)
                    {
                        SetMediaPosition((double)StartTime.TotalSeconds);
                    }                   
                    else if(dCurPos >= EndTime.TotalSeconds)
                    {
                            switch (PlaybackMode)
                            {
                            case PLAYBACK_END_STREAM.STOP_END:
                                // STOP_END parks just before the end, pauses the graph and marks
                                // the action as PAUSE. Later polls therefore run the pause branch
                                // instead of entering this one again.
                                SetMediaPosition(System.Convert.ToDouble(EndTime.TotalSeconds) - 0.010);
                                m_objSingleCtrl.PauseGraph();
                                PlaybackAction = DeviceAction.PAUSE;
                                break;

                            case PLAYBACK_END_STREAM.STOP_START:
                                // STOP_START rewinds to StartTime and pauses, leaving playback
                                // ready to start over from the beginning of the range.
                                SetMediaPosition((double)StartTime.TotalSeconds);
                                m_objSingleCtrl.PauseGraph();
                                PlaybackAction = DeviceAction.PAUSE;
                                break;

                            case PLAYBACK_END_STREAM.REPLAY:
                                CControllayer.Singleton.RemovePipMergeAudioInfo(DisplayName);

                                m_objSingleCtrl.StopGraph();
                                SetMediaPosition((double)StartTime.TotalSeconds);
                                long m_nSubGraphID = 0;
                                m_objSingleCtrl.RunGraph(ref m_nSubGraphID);
                                CControllayer.Singleton.ReAddPipMergeAudioInfo(DisplayName);
                                break;
                            }
                    }

                    break;
            }
        }

        /// <summary>
        /// Re-applies the stored PlaybackAudioVol through the wave filter. Nothing is attempted
        /// before the controller exists.
        /// </summary>
        public void CheckVideoVol()
        {
            if (m_objSingleCtrl == null) return;

            SetWaveEffectVol(PlaybackAudioVol);
        }

        /// <summary>
        /// StartTime and EndTime default to zero and are set by SetPlaybackParam.
        /// CheckPlaybackState replaces negative values, and SetMediaPosition clamps every seek
        /// against EndTime.
        /// </summary>
        private TimeSpan StartTime
        {
            set { m_tsStartTime = value; }
            get { return m_tsStartTime; }
        }

        private TimeSpan EndTime
        {
            set { m_tsEndTime = value; }
            get { return m_tsEndTime; }
        }

        private PLAYBACK_END_STREAM PlaybackMode
        {
            set { m_ePlaybackMode = value; }
            get { return m_ePlaybackMode; }
        }

        private bool AutoPlay
        {
            set { m_bAutoPlay = value; }
            get { return m_bAutoPlay; }
        }

        private bool PlayFromStart
        {
            set { m_bPlayFromStart = value; }
            get { return m_bPlayFromStart; }
        }
        private bool UnMuteOnlyStreaming
        {
            set { m_bUnMuteOnlyStreaming = value; }
            get { return m_bUnMuteOnlyStreaming; }
        }

        private bool IsUpdateLastTime
        {
            set { bIsUpdateLastTime = value; }
            get { return bIsUpdateLastTime; }
        }

        private TimeSpan LastSavingTime
        {
            set { m_tsLastSavingTime = value; }
            get { return m_tsLastSavingTime; }
        }

        public int PlaybackAudioVol
        {
            set { m_nPlaybackAudioVol = value; }
            get { return m_nPlaybackAudioVol; }
        }

        /// <summary>
        /// Set by the constructor when the device name carries
        /// ControllayerConstance.VIDEO_FILE_SPLIT. While it is false, SetLastSavingTime,
        /// SetPlaybackParam, SetPlaybackAction and ResetPlaybackAction return false, and
        /// ChangeState does not call ResetPlaybackAction.
        /// </summary>
        public bool bIsVideoPlayback = false;

        #endregion 檔案播放

        /// <summary>
        /// Splits the device name on VIDEO_FILE_SPLIT. With more than one part, the name is cut to
        /// the part before the first separator and the device is flagged as file playback.
        /// StringSplitOptions.None keeps empty parts, so a name that begins with the separator
        /// still counts as playback and ends up as an empty device name. The adjusted info is
        /// stored as m_objDeviceInfo.
        /// </summary>
        public CCapSingleGraphDevice(AVER_DEVICE_INFO info)
        {
            string[] arrayDeviceName = info.strDeviceName.Split(new string[] { ControllayerConstance.VIDEO_FILE_SPLIT }, StringSplitOptions.None);
            if (arrayDeviceName.Count() > 1)
            {
                info.strDeviceName = arrayDeviceName[0];//1050213_video_playback 要把type 拿掉
                bIsVideoPlayback = true;
            }

            CAVerDebug.Log("+");
            m_objDeviceInfo = info;
            CAVerDebug.Log("-");
        }

        public override string ClassName()
        {
            return "CCapDevice_Single";
        }

        /// <summary>
        /// Creates the controller on a new thread and joins it, so the caller blocks until creation
        /// ends and reads the result through the captured bRet. A thread created this way runs in
        /// the multithreaded COM apartment unless told otherwise, so CoCreateInstance does not run
        /// on the caller's thread. Returns false when CoCreateInstance fails.
        /// </summary>
        protected override bool InitGraphInterfaceCtrl()
        {
            bool bRet = false;

            Thread tInit = new Thread(new ParameterizedThreadStart(
                o =>
                {
                    // A rebuild replaces the previous controller reference with a fresh object
                    // built below.
                    if (m_objSingleCtrl != null)
                    {
                        m_objSingleCtrl = null;
                    }

                    string realDisplayName = DisplayName;
                    // DisplayName may carry a suffix after a fixed separator literal. Only the
                    // part before it is passed to the controller; DeviceName, PnpID and
                    // IsAudioCapDevice are passed unchanged.
                    string[] arrayDeviceName = DisplayName.Split(new string[] { "_%DorteRoRECWebCamID%_" }, StringSplitOptions.None);
                    if(arrayDeviceName.Count()>1)//type只在 pnp init前被設定，所以initgraph時還無法再多加defname
                    {
                        realDisplayName = arrayDeviceName[0];//1050213_video_playback 要把type 拿掉
                    }
                    m_objSingleCtrl = new CSingleMaster(DeviceName, realDisplayName, PnpID, IsAudioCapDevice);
                    // On failure the thread body returns here, so bRet stays false, HWInfo is not
                    // copied, and the new controller object remains in m_objSingleCtrl.
                    bRet = m_objSingleCtrl.CoCreateInstance();
                    if (!bRet)
                    {
                        CAVerDebug.Log("CoCreateInstance for CSingleMaster is Fail.");
                        return;
                    }
                    m_objDeviceInfo.unHWInfo = m_objSingleCtrl.HWInfo;
                }
            ));
            tInit.Start();
            tInit.Join();

            return bRet;
        }

        /// <summary>
        /// Releases the current state object after detaching it from PIP audio. Outside PIP mode
        /// the shared PIP audio callback is switched off; in PIP mode this device is unregistered
        /// from the PIP merge. Returns false when there is no state object. ChangeState re-attaches
        /// the callback or merge after a successful move to a preview state.
        /// </summary>
        protected override bool UninitState()
        {
            bool isSuccess = false;
            CAVerDebug.Log("[TraceXXX] +");
            if (m_objState != null)
            {
                if (!m_bIsPIPMode)
                {
                    CControllayer.Singleton.SetPIPAudioCallback(false);
                }
                else
                {
                    CAVerDebug.Log("[TestDev] UninitState + Device = {0}", DeviceName);
                    //自已的pipaudiomixr反註冊
                    CControllayer.Singleton.EnableToMergePIPDevice(DisplayName, false);
                    CAVerDebug.Log("[TestDev] UninitState - Device = {0}", DeviceName);
                }
                CAVerDebug.Log("[TraceXXX] + UninitState");
                isSuccess = m_objState.UninitState();
                CAVerDebug.Log("[TraceXXX] - UninitState");
            }

            CAVerDebug.Log("[TraceXXX] -");
            return isSuccess;
        }

        public bool SkipRebuildGraph { get { return m_bSkipRebuildGraph; } set { m_bSkipRebuildGraph = value; } }//SetDoRePreviewWhenUnplugged, don't rebuildGraph

        /// <summary>
        /// Moves the device to eState. A request for the current state returns true at once;
        /// otherwise the previous state is noted, EnableUvcPooling(false) is called, and the
        /// matching case tears down or reuses the state object. Afterwards, success posts
        /// GRAPH_READY. Non-blank targets refresh the slave info and cached formats, and preview
        /// targets re-attach PIP audio. LEDs and network timers follow the target state, and
        /// playback devices are repositioned.
        /// </summary>
        public override bool ChangeState(DeviceState eState,
            object objGraphParam = null, Boolean _bSetLEDStatus = true)
        {
            CAVerDebug.Log("[TestDev] ChangeState + Device = {0}", DeviceName);
            bool isSuccess = false;

            // A same-state request returns true before anything else, so it posts no GRAPH_READY
            // and changes no LEDs or timers.
            if (m_objState != null && m_objState.State == eState)
            {
                return true;
            }

            // NULL_STATE stands for no state object yet.
            DeviceState ePreState = DeviceState.NULL_STATE;
            if (m_objState != null)
            {
                ePreState = m_objState.State;
            }

            // When SkipRebuildGraph is set and the device is previewing, the request is refused
            // with false and nothing is torn down.
            if (DeviceState.PREVIEW_STATE == ePreState && SkipRebuildGraph)
            {
                return isSuccess;
            }

            // UVC polling is switched off while the graph changes and switched back on after the
            // switch statement.
            CControllayer.Singleton.EnableUvcPooling(false);

            switch (eState)
            {
                // Blank first steps down from recording or live-edit-live to preview, and from
                // streaming to stream preview, through nested ChangeState calls. Each nested call
                // does its own GRAPH_READY, LED and timer updates, so recording and streaming are
                // left through their normal paths before the teardown.
                case DeviceState.BLANK_STATE:
                    if (m_objState != null)
                    {
                        if (   (m_objState.State == DeviceState.RECORD_STATE)
                            || (m_objState.State == DeviceState.LIVE_EDITING_LIVE_STATE))
                        {
                            ChangeState(DeviceState.PREVIEW_STATE);
                        }
                    }

                    // This check reads m_objState again, which the nested call above may have
                    // replaced.
                    if (m_objState != null
                        && m_objState.State == DeviceState.STREAM_STATE)
                    {
                        ChangeState(DeviceState.STREAM_PREVIEW_STATE);
                    }
                    // Both graph-check timers are disposed and nulled before the state objects
                    // change.
                    if (m_timerCheckGraph != null)
                    {
                        m_timerCheckGraph.Dispose();
                        m_timerCheckGraph = null;
                    }

                    if (m_timerCheckSbeGraph != null)
                    {
                        m_timerCheckSbeGraph.Dispose();
                        m_timerCheckSbeGraph = null;
                    }

                    // This is this class's UninitState, so the PIP audio callback or merge
                    // registration is dropped before the new blank state object is initialized.
                    UninitState();
                    m_objState = new CDStateBlank(m_objDeviceInfo, m_objSingleCtrl);
                    if (m_objState != null)
                    {
                        long unOccupiedErrCode = 0;
                        isSuccess = m_objState.InitState(objGraphParam, m_unPipeID, ref unOccupiedErrCode);
                        if (!isSuccess)
                        {
                            // On failure, the error code reported by InitState is kept in
                            // lOccupiedErrorCode for the caller.
                            lOccupiedErrorCode = unOccupiedErrCode;
                        }
                    }
                    break;
                case DeviceState.PREVIEW_STATE:
                    CAVerDebug.Log("[TraceXXX] + PREVIEW_STATE");
                    // From stream preview, the same preview object is reused and only
                    // StreamPreviewMode is switched off, so no graph is rebuilt. The cast requires
                    // the current state object to be a CDStatePreview.
                    if (Controllayer.DeviceState.STREAM_PREVIEW_STATE == ePreState)
                    {
                        CDStatePreview pObj = (CDStatePreview)m_objState;
                        pObj.StreamPreviewMode = false;

                        isSuccess = true;
                    }
                    else
                        if (Controllayer.DeviceState.BLANK_STATE == ePreState)
                        {
                            CAVerDebug.Log("[TraceXXX] + UninitState();");
                            // Here the state object's own UninitState is called, not this class's,
                            // so the PIP audio detach done by UninitState is not part of this
                            // path.
                            m_objState.UninitState();
                            CAVerDebug.Log("[TraceXXX] - UninitState();");

                            // A fresh preview state gets the PIP mode chosen in SetPreviewParam
                            // and native pointers to the PIP video and audio delegates before
                            // InitState builds the graph.
                            m_objState = new CDStatePreview(m_objDeviceInfo, m_objSingleCtrl);
                            if (m_objState != null)
                            {
                                CDStatePreview pObj = (CDStatePreview)m_objState;
                                pObj.PIPMode = m_bIsPIPMode;
                                // Marshal.GetFunctionPointerForDelegate does not keep the delegate
                                // alive. delegatePIPVideoCallback and delegatePIPAudioCallback
                                // must therefore stay referenced for as long as native code may
                                // call these pointers.
                                pObj.PIPVideoCallback = Marshal.GetFunctionPointerForDelegate<PIPVideoCallback>(delegatePIPVideoCallback);
                                pObj.PIPAudioCallback = Marshal.GetFunctionPointerForDelegate<PIPAudioCallback>(delegatePIPAudioCallback);
                                CAVerDebug.Log("[TraceXXX] + InitState");
                                long unOccupiedErrCode = 0;
                                isSuccess = m_objState.InitState(objGraphParam, m_unPipeID, ref unOccupiedErrCode);
                                if (!isSuccess)
                                {
                                    lOccupiedErrorCode = unOccupiedErrCode;
                                }
                                CAVerDebug.Log("[TraceXXX] - InitState");

                            }
                        }
                        else
                        {
                            // From any other previous state, the current object is uninitialized
                            // and replaced by a preview object with stream preview off. InitState
                            // is not called on this path, so isSuccess is the result of
                            // UninitState.
                            CAVerDebug.Log("[TraceXXX] + UninitState");
                            isSuccess = m_objState.UninitState();
                            CAVerDebug.Log("[TraceXXX] - UninitState");

                            m_objState = new CDStatePreview(m_objDeviceInfo, m_objSingleCtrl);
                            if (m_objState != null)
                            {
                                CDStatePreview pObj = (CDStatePreview)m_objState;
                                pObj.StreamPreviewMode = false;
                            }
                        }


                    // One preview object serves both preview and stream preview, so the State
                    // value is set explicitly after success.
                    if (isSuccess)
                    {
                        m_objState.State = DeviceState.PREVIEW_STATE;
                    }

                    CAVerDebug.Log("[TraceXXX] - PREVIEW_STATE");
                    break;

                case DeviceState.RECORD_STATE:

                    if (Controllayer.DeviceState.RECORD_STATE == ePreState)
                    {
                        isSuccess = true;
                    }
                    else
                    {
                        // A new record state object is created and initialized in place of the
                        // current one; the previous object's UninitState is not called here.
                        m_objState = new CDStateRecord(m_objDeviceInfo, m_objSingleCtrl);
                        if (m_objState != null)
                        {
                            long unOccupiedErrCode = 0;
                            isSuccess = m_objState.InitState(objGraphParam, m_unPipeID, ref unOccupiedErrCode);
                            if (!isSuccess)
                            {
                                lOccupiedErrorCode = unOccupiedErrCode;
                            }
                        }
                        if (isSuccess)
                        {
                            m_objState.State = DeviceState.RECORD_STATE;
                        }
                    }
                    break;

                case DeviceState.STREAM_STATE:

                    if (Controllayer.DeviceState.STREAM_STATE == ePreState)
                    {
                        isSuccess = true;
                    }
                    else
                    {
                        // Streaming follows the same pattern as recording: a new CDStateStream
                        // replaces the current object, and State is set only when InitState
                        // succeeds.
                        m_objState = new CDStateStream(m_objDeviceInfo, m_objSingleCtrl);
                        if (m_objState != null)
                        {
                            long unOccupiedErrCode = 0;
                            isSuccess = m_objState.InitState(objGraphParam, m_unPipeID, ref unOccupiedErrCode);
                            if (!isSuccess)
                            {
                                lOccupiedErrorCode = unOccupiedErrCode;
                            }
                        }
                        if (isSuccess)
                        {
                            m_objState.State = DeviceState.STREAM_STATE;
                        }
                    }
                    break;
                case DeviceState.STREAM_PREVIEW_STATE:
                    CAVerDebug.Log("[TraceXXX] + STREAM_PREVIEW_STATE");
                    // From preview, the existing preview object is reused with StreamPreviewMode
                    // switched on, so no graph is rebuilt.
                    if (Controllayer.DeviceState.PREVIEW_STATE == ePreState)
                    {
                        CDStatePreview pObj = (CDStatePreview)m_objState;
                        pObj.StreamPreviewMode = true;

                        isSuccess = true;
                    }
                    else
                        if (ePreState == Controllayer.DeviceState.BLANK_STATE)
                        {
                            CAVerDebug.Log("[TraceXXX] + UninitState();");
                            // Unlike the matching preview path, this one goes through this class's
                            // UninitState, which also detaches PIP audio before the blank object
                            // is released.
                            UninitState();
                            CAVerDebug.Log("[TraceXXX] - UninitState();");
                            m_objState = new CDStatePreview(m_objDeviceInfo, m_objSingleCtrl);
                            if (m_objState != null)
                            {
                                CDStatePreview pObj = (CDStatePreview)m_objState;
                                pObj.StreamPreviewMode = true;
                                pObj.PIPMode = m_bIsPIPMode;
                                pObj.PIPVideoCallback = Marshal.GetFunctionPointerForDelegate<PIPVideoCallback>(delegatePIPVideoCallback);
                                pObj.PIPAudioCallback = Marshal.GetFunctionPointerForDelegate<PIPAudioCallback>(delegatePIPAudioCallback);
                                CAVerDebug.Log("[TraceXXX] + InitState");
                                long unOccupiedErrCode = 0;
                                isSuccess = m_objState.InitState(objGraphParam, m_unPipeID, ref unOccupiedErrCode);
                                CAVerDebug.Log("[TraceXXX] - InitState");
                            }
                        }
                        else
                        {
                            // From any other state, the encoder count used for uninitializing
                            // comes from the CPREVIEW_STATE_PARAM, or is 0 when no parameter is
                            // given. The new preview object is not initialized on this path.
                            CPREVIEW_STATE_PARAM stateParam = objGraphParam as CPREVIEW_STATE_PARAM;
                            CAVerDebug.Log("[TraceXXX] + UninitState");

                            if (objGraphParam != null)
                            {
                                isSuccess = m_objState.UninitState(stateParam.nMultiStreamEncoderCount);
                            }
                            else
                            {
                                isSuccess = m_objState.UninitState(0);
                            }
                            CAVerDebug.Log("[TraceXXX] - UninitState");
                            m_objState = new CDStatePreview(m_objDeviceInfo, m_objSingleCtrl);
                            if (m_objState != null)
                            {
                                CDStatePreview pObj = (CDStatePreview)m_objState;
                                pObj.StreamPreviewMode = true;

                            }
                        }

                    if (isSuccess)
                    {
                        m_objState.State = DeviceState.STREAM_PREVIEW_STATE;
                    }

                    CAVerDebug.Log("[TraceXXX] - PREVIEW_STATE");
                    break;
                case DeviceState.LIVE_EDITING_STATE:
                    // If the current object is already a live-editing state, it is reused. Coming
                    // from export, the timeshift action is changed with objGraphParam read as a
                    // boolean; coming from live-edit-live, LiveState is cleared; from any other
                    // state the switch simply succeeds. Otherwise a new live-editing state is
                    // created and initialized.
                    if (m_objState.GetType() == typeof(CDStateLiveEditing))
                    {
                        CDStateLiveEditing pObj = (CDStateLiveEditing)m_objState;
                        if (ePreState == DeviceState.LIVE_EDITING_LIVE_STATE)
                        {
                            pObj.LiveState = false;
                        }
                        else if (ePreState == DeviceState.LIVE_EDITING_EXPORT_STATE)       
                        {
                            // Convert.ToBoolean returns false for a null objGraphParam, so leaving
                            // out the parameter passes false as the last argument.
                            isSuccess = pObj.ChangeActionToTimeShiftRecordorStopRecord(0, -1, -1, 0, Convert.ToBoolean(objGraphParam));
                        }
                        else
                        {
                            isSuccess = true;
                        }
                    }
                    else
                    {
                        m_objState = new CDStateLiveEditing(m_objDeviceInfo, m_objSingleCtrl);
                        if (m_objState != null)
                        {
                            long unOccupiedErrCode = 0;
                            isSuccess = m_objState.InitState(objGraphParam, m_unPipeID, ref unOccupiedErrCode);
                            if (!isSuccess)
                            {
                                lOccupiedErrorCode = unOccupiedErrCode;
                            }
                        }
                    }
                    if (isSuccess)
                    {
                        m_objState.State = DeviceState.LIVE_EDITING_STATE;

                        CDStateLiveEditing pObj = (CDStateLiveEditing)m_objState;

                         // After every successful switch into live editing, the live-editing state
                         // hands its source control back into m_objSrcCtrl.
                         pObj.GetSourceControl(ref m_objSrcCtrl);
                    }
                    break;
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    // Export starts only from live editing or live-edit-live; from any other state
                    // isSuccess stays false. objGraphParam must be a LIVE_EDIT_PARAM and the state
                    // profile a CTIMESHIFT_STATE_PARAM, because both are cast directly and the
                    // profile receives the output path and file name.
                    if (ePreState == DeviceState.LIVE_EDITING_STATE  || ePreState == DeviceState.LIVE_EDITING_LIVE_STATE)
                    {
                        CDStateLiveEditing pObj = (CDStateLiveEditing)m_objState;
                        long lStartTime = 0;
                        long lStopTime = -1;
                        LIVE_EDIT_PARAM param = (LIVE_EDIT_PARAM)objGraphParam;
                        IntPtr hWnd = param.pCallBackWnd;
                        pObj.bIsExportMP4 = param.bIsMP4;
                        ((CTIMESHIFT_STATE_PARAM)pObj.Profile).strFilePath = param.strPath;
                        ((CTIMESHIFT_STATE_PARAM)pObj.Profile).strFileName = param.strFileName;

                        // A stop time of zero or less means exporting from the current position
                        // with no fixed end: lStartTime comes from GetCurrentPosition and
                        // lStopTime stays -1. Otherwise the given range is used unchanged, e.g.
                        // start 10000 and stop 50000 pass straight through.
                        if (param.lStopTime <= 0)
                        {
                            isSuccess = GetCurrentPosition(ref lStartTime);
                            if (!isSuccess)
                            {
                                CAVerDebug.Log("[GetCurrentPosition] return Fail.");
                            }
                        }
                        else
                        {
                            lStartTime = param.lStartTime;
                            lStopTime = param.lStopTime;
                            hWnd = param.pCallBackWnd;
                        }
                        // For MP4 export, the export list is handed to the state object before the
                        // action starts.
                        if (param.bIsMP4)
                        {
                            pObj.ExportListToPtr(param.listExport);
                        }
                        isSuccess = pObj.ChangeActionToTimeShiftRecordorStopRecord(param.nCommandMode, lStartTime, lStopTime, hWnd.ToInt32());
                    }
                    if (isSuccess)
                    {
                        m_objState.State = DeviceState.LIVE_EDITING_EXPORT_STATE;
                    }
                    break;
                case DeviceState.LIVE_EDITING_LIVE_STATE:
                    // If already in live editing, LiveState is set and playback is moved to the
                    // position equal to the duration from GetDuration. A failed duration or
                    // position read returns straight away, skipping event posting and every later
                    // step of this method.
                    if (m_objState.GetType() == typeof(CDStateLiveEditing))
                    {
                        CDStateLiveEditing pObj = (CDStateLiveEditing)m_objState;
                        if (pObj != null)
                        {
                            pObj.LiveState = true;
                            long lEndTime = 0;
                            isSuccess = GetDuration(ref lEndTime);

                            if (!isSuccess)
                            {
                                CAVerDebug.Log("GetDuration is Fail.");
                                return isSuccess;
                            }

                            long lCurrentPos = 0;
                            isSuccess = GetCurrentPosition(ref lCurrentPos);
                            if (!isSuccess)
                            {
                                CAVerDebug.Log("GetCurrentPosition is Fail.");
                                return isSuccess;
                            }
                            // Being at the end already is only logged; the seek is issued anyway.
                            if (lCurrentPos == lEndTime)
                            {
                                CAVerDebug.Log("CurrentPos == Duration");
                            }
                            isSuccess = SetCurrentPosition(lEndTime, false);
                            if (!isSuccess)
                            {
                                CAVerDebug.Log("SetCurrentPosition is Fail.");
                            }
                        }
                    }
                    else
                    {
                        // From blank, preview is entered first through a nested ChangeState. A new
                        // live-editing state with LiveState on is then created and initialized;
                        // from other states the new object is created directly.
                        if (ePreState == DeviceState.BLANK_STATE)
                        {
                            ChangeState(DeviceState.PREVIEW_STATE);
                        }
                        m_objState = new CDStateLiveEditing(m_objDeviceInfo, m_objSingleCtrl);
                        if (m_objState != null)
                        {
                            CDStateLiveEditing pObj = (CDStateLiveEditing)m_objState;
                            pObj.LiveState = true;
                            long unOccupiedErrCode = 0;
                            isSuccess = m_objState.InitState(objGraphParam, m_unPipeID, ref unOccupiedErrCode);
                        }
                    }

                    if (isSuccess)
                    {
                        m_objState.State = DeviceState.LIVE_EDITING_LIVE_STATE;

                        CDStateLiveEditing pObj = (CDStateLiveEditing)m_objState;

                        pObj.GetSourceControl(ref m_objSrcCtrl);
                    }
                    break;
            }


            // On success, the previous state is stored in m_ePreState. GRAPH_READY carries the
            // display name, the state now reported by DeviceState, and that previous state.
            if (isSuccess)
            {
                m_ePreState = ePreState;
                STATE_PARAM stParam = new STATE_PARAM();

                stParam.strDisplayName = this.DisplayName;
                stParam.eNowState = this.DeviceState;
                stParam.ePreState = m_ePreState;

                CAVerDebug.Log("[TraceXXX] [PostEvent][GRAPH_READY] to UI +");

                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_READY, stParam);

                CAVerDebug.Log("[TraceXXX] [PostEvent][GRAPH_READY] to UI , DeviceState = {0}", this.DeviceState.GetDescription());
            }

            CControllayer.Singleton.EnableUvcPooling(true);

            // For every non-blank target, even after a failure, slave info is posted (in PIP mode
            // only). m_infoVideo and the cached audio format are also refreshed, and the later
            // resolution and sample-rate checks compare against them.
            if (DeviceState.BLANK_STATE != eState)
            {
                PostSlaveInfo(isSuccess);

                GetOriginalVideoInfo(ref m_infoVideo);
                GetAudioSampleRate(ref m_unAudioSamplerate, ref m_unAudioChannels, ref m_unAudioBits, ref m_bIsCurrentDolbyAudio);
            }

            if (isSuccess)
            {
                // After a successful move to preview or stream preview, PIP audio is re-attached,
                // mirroring UninitState. Outside PIP mode the shared callback is switched back on.
                // In PIP mode the stream ID is set and the device joins the PIP merge; playback
                // devices stay out instead and set m_bResetCallback, so ResetPlaybackAction joins
                // them later.
                if ((Controllayer.DeviceState.PREVIEW_STATE == eState || Controllayer.DeviceState.STREAM_PREVIEW_STATE == eState)
                    )
                {
                    if (!m_bIsPIPMode)
                    {
                        CControllayer.Singleton.SetPIPAudioCallback(true);
                    }
                    else
                    {
                        CAVerDebug.Log("[TraceXXX] + SetMergePIPInfo");

                        m_objSingleCtrl.SetVideoStreamID(PIPInfo.unStreamID);
                        if (bIsVideoPlayback)//播影片不繞pip，不然會被自己裝進去
                        {
                            m_bResetCallback = true;
                            CControllayer.Singleton.EnableToMergePIPDevice(DisplayName, false);
                        }
                        else CControllayer.Singleton.EnableToMergePIPDevice(DisplayName, true);

                        CAVerDebug.Log("[TraceXXX] - SetMergePIPInfo");
                    }
                }
            }

            if (_bSetLEDStatus)
            {
                // LEDs are set from the requested state and the result, unless the caller opts out
                // with _bSetLEDStatus false.
                SetDeviceLEDStatusByDeviceState(eState, isSuccess);
            }

            // Network and multi-stream status timers run only in the two streaming states. They
            // are stopped for any other target, and also after a failed switch.
            if (Controllayer.DeviceState.STREAM_PREVIEW_STATE == eState
                || Controllayer.DeviceState.STREAM_STATE == eState)
            {
                FiredNetStatusTimer(true);
                FiredMultiStreamStatusTimer(true, objGraphParam);
            }
            else
            {
                FiredNetStatusTimer(false);
                FiredMultiStreamStatusTimer(false);
            }
            if (bIsVideoPlayback)
            {
                // Playback devices are repositioned and started or paused after every ChangeState
                // that gets this far, including a switch to blank.
                ResetPlaybackAction();
            }
            CAVerDebug.Log("[TestDev] ChangeState - Device = {0}", DeviceName);
            return isSuccess;
        }


        /// <summary>
        /// Outside PIP mode, the base rules apply. In PIP mode with the STREAM_PREVIEW bit set in
        /// nGraphInfo, the base rules are evaluated against the shared PIP device state instead of
        /// eState; without that bit, a fixed ready status is returned.
        /// </summary>
        protected override AVLED_STATUS CheckLEDStatus(uint nGraphInfo, DeviceState eState, FreeSpaceStte eFreeSpaceState)
        {
            if (!m_bIsPIPMode)
            {
                return base.CheckLEDStatus(nGraphInfo, eState, eFreeSpaceState);
            }
            else
            {
                // Bit test: any nonzero result of the AND with the STREAM_PREVIEW flag converts to
                // true.
                bool bIsStreamPreview = Convert.ToBoolean(nGraphInfo & (uint)CSingleMaster.LED_STATE.STREAM_PREVIEW); ;
                if (bIsStreamPreview)
                {
                    return base.CheckLEDStatus(nGraphInfo, CControllayer.Singleton.GetPIPDeviceState(), eFreeSpaceState);
                }
                else
                {
                    return AVLED_STATUS.AVLED_STATUS_AP_READY;
                }
            }
        }

        public void SetVideoStreamId(uint unStreamId)
        {
            if (m_objSingleCtrl != null)
            {
                m_objSingleCtrl.SetVideoStreamID(unStreamId);
            }
        }
        /// <summary>
        /// In PIP mode only, reports this device through SLAVE_INFO. On success the payload is a
        /// dictionary mapping DisplayName to a VIDEO_INFO holding width and height; on failure it
        /// maps DisplayName to the number 1, so the payload type differs between the two cases.
        /// </summary>
        void PostSlaveInfo(bool bSuccess)
        {
            if(m_objSingleCtrl == null || m_bIsPIPMode == false)
            {
                return;
            }

            if (bSuccess)
            {
                VIDEO_INFO vInfo = new VIDEO_INFO();
                m_objSingleCtrl.GetResolution(ref vInfo.lWidth, ref vInfo.lHeight);
                CAVerDebug.Log("GetResolution: DeviceName = {0}, Width = {1}, Height = {2}", m_objDeviceInfo.strDeviceName, vInfo.lWidth, vInfo.lHeight);
                Dictionary<string, VIDEO_INFO> videoInfoHash = new Dictionary<string, VIDEO_INFO>();
                videoInfoHash.Add(DisplayName, vInfo);
                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.SLAVE_INFO, videoInfoHash);
            }
            else
            {
                Dictionary<string, uint> failTag = new Dictionary<string, uint>();
                failTag.Add(DisplayName, 1);
                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.SLAVE_INFO, failTag);
            }
        }

        /// <summary>
        /// A detected line-in input overrides the request and keeps audio running, because bStop is
        /// forced to false. If the query fails or nothing is detected, the caller's bStop is passed
        /// on to the base unchanged.
        /// </summary>
        protected override void StopAudioManual(bool bStop)
        {
            if (m_objSingleCtrl != null)
            {
                bool bIsAudioInDetected = false;
                bool bRet = m_objSingleCtrl.IsAudioInDetected(
                    AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_LINEIN, ref bIsAudioInDetected);

                if (bRet)
                {
                    if (bIsAudioInDetected)
                    {
                        bStop = false;
                    }
                }
            }

            base.StopAudioManual(bStop);
        }

        /// <summary>
        /// Builds the preview state parameter from the UI parameters. The path, EVR settings, one
        /// scaler flag and the PIP mode are always copied. Without a user profile that is all, and
        /// the result is true. A blank resolution string returns false. Otherwise the resolution,
        /// bitrates, frame rate, bit depth, audio input and remaining flags are added.
        /// </summary>
        public override bool SetPreviewParam(PREVIEW_PARAM objPreviewParam,
            out CPREVIEW_STATE_PARAM objPrevewStateParam)
        {
            objPrevewStateParam = new CPREVIEW_STATE_PARAM();

            // From VideoSourceSettingCtrl
            objPrevewStateParam.objPrevParam.SourcePrevParam.bEnableScaler = objPreviewParam.nMasterFPS;
            objPrevewStateParam.objPrevParam.bstrFilePath = objPreviewParam.strPath;
            objPrevewStateParam.objEvrParam = objPreviewParam.objEvrParam;
            // Side effect: this call decides m_bIsPIPMode, which ChangeState, UninitState,
            // CheckLEDStatus, IsSignalLock and PostSlaveInfo read later.
            m_bIsPIPMode = objPreviewParam.bIsPIPMode;

            // From PreView Profile
            CREG_USER_PROFILE objUserProfile = objPreviewParam.objUserProfile;
            if (objUserProfile == null)
            {
                return true;
            }

            if (String.IsNullOrWhiteSpace(objUserProfile.strResolution))
            {
                CAVerDebug.Log("Resolution is [PROFILE_RESOLUTION_NOTSET || PROFILE_RESOLUTION_UNKNOW]");
                return false;
            }

            // The resolution must have the form WidthxHeight with a lowercase x; for example
            // 1920x1080 gives 1920 and 1080. Without an x, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException. Non-numeric parts make Convert.ToInt32 throw
            // FormatException.
            string strResolution = objUserProfile.strResolution;
            int nSymbol = strResolution.IndexOf("x");
            int nWidth = Convert.ToInt32(strResolution.Substring(0, nSymbol));
            int nHeight = Convert.ToInt32(strResolution.Substring(nSymbol + 1, strResolution.Length - nSymbol - 1));

            objPrevewStateParam.objPrevParam.SourcePrevParam.lWidth = nWidth;
            objPrevewStateParam.objPrevParam.SourcePrevParam.lHeight = nHeight;
            objPrevewStateParam.objPrevParam.SourcePrevParam.dwVideoBitRate = (uint)objUserProfile.nVideoBitrate;
            objPrevewStateParam.objPrevParam.SourcePrevParam.dwAudioBitRate = (uint)objUserProfile.nAudioBitrate;
            objPrevewStateParam.objPrevParam.SourcePrevParam.lFrameRate = objUserProfile.nFPS;
            objPrevewStateParam.objPrevParam.SourcePrevParam.lBitDepth = objUserProfile.nBitDepth;

            // The audio input device is overridden only when the profile names one.
            if (!String.IsNullOrEmpty(objUserProfile.strAudioCapInput))
            {
                objPrevewStateParam.objPrevParam.bstrInputAudioDevice = objUserProfile.strAudioCapInput;
            }
            // Booleans are stored as 1 or 0 through Convert.ToInt32; the video-only flag goes into
            // bAudioAlreadyBuild.
            objPrevewStateParam.objPrevParam.SourcePrevParam.bAudioAlreadyBuild = Convert.ToInt32(objPreviewParam.bIsVideoOnly);
            objPrevewStateParam.nMultiStreamEncoderCount = objPreviewParam.nStreamProfileCount;
            objPrevewStateParam.objPrevParam.bSpeedTestMode = Convert.ToInt32(objPreviewParam.bIsSpeedTest);
            objPrevewStateParam.objPrevParam.SourcePrevParam.lAudioSampleRate = objPreviewParam.nAudioSampleRate;
            objPrevewStateParam.objPrevParam.bEnableHdrPreview = Convert.ToInt32(objPreviewParam.bIsHdrPreview);

            return true;
        }

        #region Interface

        /// <summary>
        /// Creates or closes the controller's video sample event; returns false when there is no
        /// controller.
        /// </summary>
        public override bool SetVideoCallback(bool bEnable)
        {
            bool bRet = false;
            CAVerDebug.Log("[TraceXXX] +");
            if (m_objSingleCtrl != null)
            {
                if (bEnable)
                {
                    CAVerDebug.Log("[TraceXXX] + m_objSingleCtrl.CreateVideoSampleEvent()");
                    bRet = m_objSingleCtrl.CreateVideoSampleEvent();
                    CAVerDebug.Log("[TraceXXX] - m_objSingleCtrl.CreateVideoSampleEvent()");
                }
                else
                {
                    CAVerDebug.Log("[TraceXXX] + m_objSingleCtrl.CloseVideoSampleEvent()");
                    bRet = m_objSingleCtrl.CloseVideoSampleEvent();
                    CAVerDebug.Log("[TraceXXX] - m_objSingleCtrl.CloseVideoSampleEvent()");
                }
            }
            CAVerDebug.Log("[TraceXXX] -");
            return bRet;
        }

        public override bool SetAudioCallback(bool bEnable)
        {
            bool bRet = false;
            if (m_objSingleCtrl != null)
            {
                if (bEnable)
                {
                    bRet = m_objSingleCtrl.CreateAudioSampleEvent();
                }
                else
                {
                    bRet = m_objSingleCtrl.CloseAudioSampleEvent();
                }
            }

            return bRet;
        }

        public override bool GetMergeAudioInfo(ref AV_AUDIO_DATA objAudioData)
        {
            bool bRet = false;
            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.GetMergeAudioInfo(ref objAudioData);
            }

            return bRet;
        }

        public bool OpenPropertyPageForCommonDev(IntPtr pHandle)
        {
            bool isSuccess = false;
            if (m_objSingleCtrl != null)
            {
                isSuccess = m_objSingleCtrl.OpenPropertyPageForCommonDev(
                        AVER_PROPERTY_PAGE_TYPE.PROPERTY_CAPTURE, pHandle);
            }
            return isSuccess;
        }

        /// <summary>
        /// Asks the controller about graph IDs 0 through nMaxGraphID - 1 and stops at the first one
        /// that dropped frames, reporting that through _bIsDrop. With nMaxGraphID of 0 or less,
        /// nothing is queried and _bIsDrop stays false.
        /// </summary>
        public override bool CheckMultiStreamFrameState(int nMaxGraphID, out bool _bIsDrop)
        {
            bool bRet = false;
            CAVerDebug.Log("+ DeviceAction={0}");
            _bIsDrop = false;
            if (m_objSingleCtrl != null)
            {
                for (int i = 0; i < nMaxGraphID; i++)
                {
                    bool bIsDrop = false;
                    m_objSingleCtrl.IsFrameDropDuringRecord(i, out bIsDrop);
                    if (bIsDrop)
                    {
                        _bIsDrop = true;
                        break;
                    }
                }
            }
            CAVerDebug.Log("-");
            return bRet;
        }

        /// <summary>
        /// The capture page opens directly. Any other type opens the pin page in a fixed order:
        /// stop the state's action, leave the PIP merge, open the page, rejoin the merge, merge the
        /// PIP device, and run again. Each failed step returns early and leaves the device at the
        /// stage it reached, e.g. stopped and out of the merge if the page fails to open.
        /// </summary>
        public override bool OpenPropertyPage(AVER_PROPERTY_PAGE_TYPE ePageType, IntPtr pHandle)
        {
            bool isSuccess = false;
            if (m_objSingleCtrl != null)
            {
                if (AVER_PROPERTY_PAGE_TYPE.PROPERTY_CAPTURE == ePageType)
                {
                    isSuccess = m_objSingleCtrl.OpenPropertyPage(AVER_PROPERTY_PAGE_TYPE.PROPERTY_CAPTURE, pHandle);
                }
                else
                {
                    // This local variable shadows the field; the field is updated only when the
                    // final RUN fails.
                    long lOccupiedErrorCode = 0;
                    m_objState.ChangeAction(DeviceAction.STOP, ref lOccupiedErrorCode);

                    //自已的pipaudiomixr反註冊
                    isSuccess = CControllayer.Singleton.EnableToMergePIPDevice(DisplayName, false);
                    if (!isSuccess)
                    {
                        CAVerDebug.Log("EnableToMergePIPDevice(false) Failed!");
                        return isSuccess;
                    }

                    // PROPERTY_PIN is opened here for every page type other than capture, whatever
                    // exact value ePageType holds.
                    isSuccess = m_objSingleCtrl.OpenPropertyPage(AVER_PROPERTY_PAGE_TYPE.PROPERTY_PIN, pHandle);
                    if (!isSuccess)
                    {
                        CAVerDebug.Log("OpenPropertyPage Failed!");
                        return isSuccess;
                    }

                    //自已的pipaudiomixr註冊
                    isSuccess = CControllayer.Singleton.EnableToMergePIPDevice(DisplayName, true);
                    if (!isSuccess)
                    {
                        CAVerDebug.Log("EnableToMergePIPDevice(true) Failed!");
                        return isSuccess;
                    }

                    isSuccess = CControllayer.Singleton.MergePIPDevice(PIPInfo, true);
                    isSuccess = m_objState.ChangeAction(DeviceAction.RUN, ref lOccupiedErrorCode);
                    if (!isSuccess)
                    {
                        this.lOccupiedErrorCode = lOccupiedErrorCode;
                        CAVerDebug.Log("MergePIPDevice(true) Failed!");
                        return isSuccess;
                    }
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns UNKNOWN_FAILED without a controller. Re-enabling while already enabled only
        /// updates the parameters. Any other call applies the setting, switches chroma key off if
        /// it is on, drops to blank and rebuilds the graph. It then records the new flag, even when
        /// the controller reported an error.
        /// </summary>
        public override DDD_ERROR_CODE SetSmartCamParam(bool bEnable, uint unStreamID,
            DDD_BKREMOVE_QUALITY eQuality, DDD_BKREMOVE_ALGORITHM eMode, int nSmoothLevel, bool bAutoDetect = true)
        {
            DDD_ERROR_CODE eRet = DDD_ERROR_CODE.UNKNOWN_FAILED;

            if (m_objSingleCtrl == null)
            {
                return eRet;
            }

            // Only a repeated enable takes this fast path; a repeated disable still goes through
            // the full rebuild.
            if (bEnable && bEnable == m_bEnableSmartCam)
            {
                return m_objSingleCtrl.SetSmartCamParam(bEnable, eQuality, eMode, nSmoothLevel, bAutoDetect);
            }

            eRet = m_objSingleCtrl.SetSmartCamParam(bEnable, eQuality, eMode, nSmoothLevel, bAutoDetect);

            if (eRet != DDD_ERROR_CODE.COMPLETE_NO_ERROR)
            {
                CAVerDebug.Log("SetSmartCamParam Failed!, Error: {0}", eRet);
            }

            //Bugid66703
            if (m_bEnableChromaKey)
            {
                // SetChromaKeyParam treats a transparency of 1 as disable. m_bEnableSmartCam
                // changes only at the end, so the nested call still sees the old flag. When
                // enabling from off, that flag is false, so SetChromaKeyParam does not call back
                // into this method.
                bool bSuccess = SetChromaKeyParam(unStreamID, 1, 0, 0);

                if (!bSuccess)
                {
                    CAVerDebug.Log("SetChromaKeyParam Failed!");
                }
            }

            if (m_objState != null)
            {
                if (m_objState.State != 0 || DeviceState.BLANK_STATE != m_objState.State)
                {
                    // After the setting changes, the graph is taken to blank and rebuilt through
                    // ReBuildGraph.
                    ChangeState(DeviceState.BLANK_STATE);
                    ReBuildGraph();
                }
            }

            m_bEnableSmartCam = bEnable;

            return eRet;
        }

        /// <summary>
        /// The enable flag comes from unTransparency: 1 disables chroma key and any other value
        /// enables it, e.g. 0 or 50. Re-enabling while enabled only forwards the values. Otherwise
        /// the setting is applied, smart cam is switched off if on, the graph is taken to blank and
        /// rebuilt, and the new flag is recorded.
        /// </summary>
        public override bool SetChromaKeyParam(uint unStreamID, uint unTransparency,
            uint unKeyColor, uint unOffset, uint unSmoothRange = 20, uint unSpill = 10)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }

            bool bIsEnable = (unTransparency == 1 ? false : true);

            if (bIsEnable && bIsEnable == m_bEnableChromaKey)
            {
                return m_objSingleCtrl.SetChromaKeyParam(bIsEnable, unStreamID, unTransparency, unKeyColor, unOffset);
            }

            bRet = m_objSingleCtrl.SetChromaKeyParam(bIsEnable, unStreamID, unTransparency, unKeyColor, unOffset);

            if (!bRet)
            {
                CAVerDebug.Log("SetChromaKeyParam Failed!");
            }

            //Bugid66703
            if (m_bEnableSmartCam)
            {
                // Whenever chroma key changes while smart cam is on, smart cam is switched off
                // with neutral quality, algorithm and smoothing values, so the two features are
                // not left active together.
                DDD_ERROR_CODE eRet = SetSmartCamParam(false, unStreamID,
                    DDD_BKREMOVE_QUALITY.QUALITY_NORMAL, DDD_BKREMOVE_ALGORITHM.ALGORITHM_NORMAL, 0, false);

                if (eRet != DDD_ERROR_CODE.COMPLETE_NO_ERROR)
                {
                    CAVerDebug.Log("SetSmartCamParam Failed!");
                }
            }

            if (m_objState != null)
            {
                if (m_objState.State != 0 || DeviceState.BLANK_STATE != m_objState.State)
                {
                    ChangeState(DeviceState.BLANK_STATE);
                    ReBuildGraph();
                }
            }
            m_bEnableChromaKey = bIsEnable;

            return bRet;
        }

        // IPreviewWindow
        public override bool SetVideoRect(AV_RECT rc)
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.SetVideoRect(rc);

                if (!bRet)
                {
                    CAVerDebug.Log("SetVideoRect is Fail.");
                }
            }
            return bRet;
        }
        // IPreviewWindow
        public override bool SetParentWindow(IntPtr pWindowHwnd, AV_RECT rc)
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                if (pWindowHwnd != IntPtr.Zero)
                {
                    bRet = m_objSingleCtrl.SetParentWindow(pWindowHwnd.ToInt32());

                    if (!bRet)
                    {
                        CAVerDebug.Log("SetParentWindow is Fail.");
                    }
                }

                bRet = m_objSingleCtrl.SetVideoRect(rc);

                if (!bRet)
                {
                    CAVerDebug.Log("SetVideoRect is Fail.");
                }
            }
            return bRet;
        }
        /// <summary>
        /// Reparents the video window to pWndHandle without setting a rectangle.
        /// </summary>
        public override bool SetWindowHandle(IntPtr pWndHandle)
        {
            CAVerDebug.Log("+ Handle={0}", pWndHandle);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                int nHandle = pWndHandle.ToInt32();

                bRet = m_objSingleCtrl.SetParentWindow(nHandle);
            }
            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool SetVideoInput(Controllayer.GraphManagerParam.AV_VIDEO_SOURCE nVideoInput)
        {
            CAVerDebug.Log("+ INPUT_SOURCE={0}", nVideoInput);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                // Device settings use one AVSingleDeviceParam per call: the property ID selects
                // the setting, and only the matching field is filled. The getters below follow the
                // same shape and leave their ref outputs untouched when the read fails.
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.nVideoSource = (int)nVideoInput;
                CAVerDebug.Log("[TraceXXX] +++++++++++++++++++++++++++++++++0");
                bRet = m_objSingleCtrl.SetSingleDeviceParam((uint)DeviceProperty.PROPERTY_VIDEO_SOURCE, objParam);
                CAVerDebug.Log("[TraceXXX] ---------------------------------0");
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool SetAudioInput(AV_AUDIO_SOURCE eAudioInput)
        {
            CAVerDebug.Log("+ AUDIO_INPUT_SOURCE={0}", eAudioInput);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.nAudioSource = (int)eAudioInput;
                bRet = m_objSingleCtrl.SetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_AUDIO_SOURCE, objParam);

            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool SetAudioVolume(int nValue)
        {
            CAVerDebug.Log("+ Value={0}", nValue);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.lAudioVol = nValue;

                bRet = m_objSingleCtrl.SetSingleDeviceParam((uint)DeviceProperty.PROPERTY_AUDIO_VOLUME, objParam);
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// COLOR_UNDEF_RANGE asks for an automatic choice. The device feature
        /// AUTO_COLOR_RANGE_BY_DEVICE gives COLOR_AUTO_RANGE; otherwise an HDMI source reporting
        /// full-range RGB gives COLOR_FULL_RANGE, and anything else gives COLOR_LIMIT_RANGE. Auto
        /// mode also sets IsAutoColorRange and stores the HDMI color info as
        /// PreviousSourceColorInfo; an explicit range clears IsAutoColorRange.
        /// </summary>
        public override bool SetColorRange(AV_COLOR_RANGE eRange)
        {
            CAVerDebug.Log("+ COLOR_RANGE={0}", eRange);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                if (AV_COLOR_RANGE.COLOR_UNDEF_RANGE == eRange)
                {
                    bool bAutoColorRangeByDevice = CControllayer.Singleton.FeatureParser.GetDeviceInfo<bool>(
                        DisplayName, CDeviceFeatureParser.DeviceFeature.AUTO_COLOR_RANGE_BY_DEVICE);

                    // The HDMI color info is read even when the device feature decides the range,
                    // so PreviousSourceColorInfo is refreshed on every auto-mode call.
                    AVER_HDMI_COLOR_INFO hdmiColor = m_objSingleCtrl.GetHdmiColorInfo();
                    CAVerDebug.Log("AVER_HDMI_COLOR_INFO = {0}", hdmiColor); 

                    if (bAutoColorRangeByDevice)
                    {
                        eRange = AV_COLOR_RANGE.COLOR_AUTO_RANGE;                        
                    }
                    else if (AVER_HDMI_COLOR_INFO.AVER_HDMI_COLOR_RGB_FULL == hdmiColor)
                    {
                        eRange = AV_COLOR_RANGE.COLOR_FULL_RANGE;
                        CAVerDebug.Log("change COLOR_RANGE = {0}", eRange);
                    }
                    else
                    {
                        eRange = AV_COLOR_RANGE.COLOR_LIMIT_RANGE;
                        CAVerDebug.Log("change COLOR_RANGE = {0}", eRange);
                    }
                    IsAutoColorRange = true;
                    PreviousSourceColorInfo = Convert.ToInt32(hdmiColor);
                }
                else
                {
                    IsAutoColorRange = false;
                }               

                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.ulHWColorRange = (int)eRange;

                bRet = m_objSingleCtrl.SetSingleDeviceParam((uint)DeviceProperty.PROPERTY_COLOR_RANGE, objParam);
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool SetColorCtrlValues(AV_COLOR_CTRL ColorCtrl)
        {
            CAVerDebug.Log("+ AV_COLOR_CTRL={0}", ColorCtrl);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.colorCtrl = ColorCtrl;

                bRet = m_objSingleCtrl.SetSingleDeviceParam((uint)DeviceProperty.PROPERTY_COLOR_CONTROL, objParam);
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool SetStabilizerValue(AV_STABILIZE eValue)
        {
            CAVerDebug.Log("+ Value={0}", eValue);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.lStabilize = (int)eValue;

                bRet = m_objSingleCtrl.SetSingleDeviceParam((uint)DeviceProperty.PROPERTY_STABILIZER, objParam);
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// unVol is the source share of a 0 to 100 split: 70 gives source 70 and external 30. The
        /// external share is computed in unsigned arithmetic, so a value above 100 wraps around
        /// instead of going negative. The ratio is written for output type 1 and then type 0. Only
        /// the second result is returned; a failure of the first is just logged.
        /// </summary>
        public override bool SetAudioMixerBalance(uint unVol)
        {
            bool bRet = false;
            CAVerDebug.Log("+");
            if (m_objSingleCtrl != null)
            {
                AVER_AUDIO_MIXER_DATA objParam = new AVER_AUDIO_MIXER_DATA();
                objParam.dwSourceVol = unVol;
                objParam.dwExternalVol = 100 - unVol;
                objParam.dwOutputType = 1;//tx mix

                bRet = m_objSingleCtrl.SetAudioMixRatio(objParam);
                if (!bRet) CAVerDebug.Log("SetAudioMixRatio(TX) failed.");
                objParam.dwOutputType = 0;//pc mix
                bRet = m_objSingleCtrl.SetAudioMixRatio(objParam);
                if (!bRet) CAVerDebug.Log("SetAudioMixRatio(PC) failed.");
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool SetAudioMixerExternalSource(AVER_AUDIOMIX_EXTERNAL_SOURCE unSource)
        {
            bool bRet = false;
            CAVerDebug.Log("+");
            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.SetExternalAudioSource((uint)unSource);
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// The incoming value is logged first. On success the ref parameter is replaced by the
        /// controller's value; on failure it keeps what the caller passed.
        /// </summary>
        public override bool GetVideoInput(ref AV_VIDEO_SOURCE eVideoInput)
        {
            CAVerDebug.Log("+ INPUT_SOURCE={0}", eVideoInput);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam((uint)DeviceProperty.PROPERTY_VIDEO_SOURCE, ref objParam);

                if (bRet)
                {
                    eVideoInput = (AV_VIDEO_SOURCE)objParam.nVideoSource;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool GetAudioInput(ref AV_AUDIO_SOURCE eAudioInput)
        {
            CAVerDebug.Log("+ AUDIO_INPUT_SOURCE={0}", eAudioInput);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam((uint)DeviceProperty.PROPERTY_AUDIO_SOURCE, ref objParam);

                if (bRet)
                {
                    eAudioInput = (AV_AUDIO_SOURCE)objParam.nAudioSource;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool GetAudioVolume(ref int nAudioVolume)
        {
            CAVerDebug.Log("+ nAudioVolume={0}", nAudioVolume);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam((uint)DeviceProperty.PROPERTY_AUDIO_VOLUME, ref objParam);

                if (bRet)
                {
                    nAudioVolume = objParam.lAudioVol;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Max, min and range are copied out of hwAudioInfo only when the read succeeds.
        /// </summary>
        public override bool GetAudioVolumeRange(ref HW_ADO AudioVolRange)
        {
            CAVerDebug.Log("+ AV_HW_ADO={0}", AudioVolRange);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_AUDIO_VOLUME_RANGE, ref objParam);

                if (bRet)
                {
                    AudioVolRange.lMax = objParam.hwAudioInfo.lMax;
                    AudioVolRange.lMin = objParam.hwAudioInfo.lMin;
                    AudioVolRange.lRange = objParam.hwAudioInfo.lRange;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool GetColorRange(ref AV_COLOR_RANGE eRange)
        {
            CAVerDebug.Log("+ COLOR_RANGE={0}", eRange);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_COLOR_RANGE, ref objParam);

                if (bRet)
                {
                    eRange = (AV_COLOR_RANGE)objParam.ulHWColorRange;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// The requested control is placed in colorCtrl.lProperty before the read so the query
        /// names which color control to report. All seven fields are copied back on success.
        /// </summary>
        public override bool GetColorCtrlValues(VideoColorCtrl eProperty, ref COLOR_CTRL ColorCtrl)
        {
            CAVerDebug.Log("+ AV_COLOR_CTRL={0}", ColorCtrl);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.colorCtrl.lProperty = (int)eProperty;
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_COLOR_CONTROL, ref objParam);

                if (bRet)
                {
                    ColorCtrl.lDefault = objParam.colorCtrl.lDefault;
                    ColorCtrl.lFlags = objParam.colorCtrl.lFlags;
                    ColorCtrl.lMax = objParam.colorCtrl.lMax;
                    ColorCtrl.lMin = objParam.colorCtrl.lMin;
                    ColorCtrl.lProperty = objParam.colorCtrl.lProperty;
                    ColorCtrl.lSteppingDelta = objParam.colorCtrl.lSteppingDelta;
                    ColorCtrl.lValue = objParam.colorCtrl.lValue;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Reads PROPERTY_ORIGINAL_VIDEOINFO, as opposed to the current (PROPERTY_VIDEOINFO) and
        /// previous (PROPERTY_PRV_VIDEOINFO) readings below. ChangeState, IsResolutionChange and
        /// CheckAudioInDevice use this reading.
        /// </summary>
        public override bool GetOriginalVideoInfo(ref VIDEO_INFO videoInfo)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", videoInfo);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                CAVerDebug.Log("GetOriginalVideoInfo: DisplayName ={0}",  DisplayName);

                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_ORIGINAL_VIDEOINFO, ref objParam);

                if (bRet)
                {
                    videoInfo.bProgressive = objParam.VideoInfo.bProgressive;
                    videoInfo.lFrameRate = objParam.VideoInfo.lFrameRate;
                    videoInfo.lHeight = objParam.VideoInfo.lHeight;
                    videoInfo.lSignalStatus = objParam.VideoInfo.lSignalStatus;
                    videoInfo.lWidth = objParam.VideoInfo.lWidth;
                    videoInfo.nColorInfo = objParam.VideoInfo.nColorInfo;
                    videoInfo.bHdr = objParam.VideoInfo.bHdr;
                    videoInfo.bVrr = objParam.VideoInfo.bVrr;
                }
                // The log line is written even after a failed read and then shows the caller's
                // values. The scan letter is p when bProgressive is positive and i otherwise.
                CAVerDebug.Log("GetOriginalVideoInfo = ({0},{1}), frame rate={2}{3}, signalStatus={4}",
                    videoInfo.lWidth, videoInfo.lHeight, videoInfo.lFrameRate,
                    videoInfo.bProgressive > 0 ? "p" : "i", videoInfo.lSignalStatus);
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool GetVideoInfo(ref VIDEO_INFO videoInfo)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", videoInfo);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_VIDEOINFO, ref objParam);

                if (bRet)
                {
                    videoInfo.bProgressive = objParam.VideoInfo.bProgressive;
                    videoInfo.lFrameRate = objParam.VideoInfo.lFrameRate;
                    videoInfo.lHeight = objParam.VideoInfo.lHeight;
                    videoInfo.lSignalStatus = objParam.VideoInfo.lSignalStatus;
                    videoInfo.lWidth = objParam.VideoInfo.lWidth;
                    videoInfo.nColorInfo = objParam.VideoInfo.nColorInfo;
                    videoInfo.bHdr = objParam.VideoInfo.bHdr;
                    videoInfo.bVrr = objParam.VideoInfo.bVrr;
                }

                CAVerDebug.Log("VideoInfo = ({0},{1}), frame rate={2}{3}, signalStatus={4}",
                    videoInfo.lWidth, videoInfo.lHeight, videoInfo.lFrameRate,
                    videoInfo.bProgressive > 0 ? "p" : "i", videoInfo.lSignalStatus);
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool GetPreviousVideoInfo(ref VIDEO_INFO videoInfo)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", videoInfo);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_PRV_VIDEOINFO, ref objParam);

                if (bRet)
                {
                    videoInfo.bProgressive = objParam.VideoInfo.bProgressive;
                    videoInfo.lFrameRate = objParam.VideoInfo.lFrameRate;
                    videoInfo.lHeight = objParam.VideoInfo.lHeight;
                    videoInfo.lSignalStatus = objParam.VideoInfo.lSignalStatus;
                    videoInfo.lWidth = objParam.VideoInfo.lWidth;
                    videoInfo.nColorInfo = objParam.VideoInfo.nColorInfo;
                    videoInfo.bHdr = objParam.VideoInfo.bHdr;
                    videoInfo.bVrr = objParam.VideoInfo.bVrr;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Without a controller, this returns true and leaves bIsSupport as given. nSupport starts
        /// at 1, so bIsSupport ends up true unless the controller writes 0 into it.
        /// </summary>
        public override bool GetIsAc3DecodeSupport(ref bool bIsSupport)
        {
            CAVerDebug.Log("+ GetIsAc3DecodeSupport");
            if (m_objSingleCtrl == null)
            {
                return true;
            }

            int nSupport = 1;
            bool bRet = m_objSingleCtrl.CheckIsAc3DecodeSupport(ref nSupport);
            bIsSupport = Convert.ToBoolean(nSupport);
            return bRet;
        }

        /// <summary>
        /// Fills rate, channels, bits and the Dolby flag from one PROPERTY_AUDIO_SAMPLERATE read.
        /// ChangeState and RefreshAudioInfo pass the cached fields, so the cache is refreshed in
        /// place and keeps its old values on failure.
        /// </summary>
        public override bool GetAudioSampleRate(ref uint unAudioSampleRate, ref uint unAudioChannels, ref uint unAudioBits, ref bool bIsDolbyAudio)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", unAudioSampleRate);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam((uint)DeviceProperty.PROPERTY_AUDIO_SAMPLERATE, ref objParam);
                if (bRet)
                {
                    unAudioSampleRate = objParam.AudioInfo.ulSampleRate;
                    unAudioChannels = objParam.AudioInfo.ulChannels;
                    unAudioBits = objParam.AudioInfo.ulBits;
                    bIsDolbyAudio = Convert.ToBoolean(objParam.AudioInfo.bIsDolby);
                    CAVerDebug.Log(" test : unAudioSampleRate = {0}", unAudioSampleRate);
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Performs the same read as the overload above, writing the results into an AUDIO_INFO.
        /// </summary>
        public override bool GetAudioSampleRate(ref AUDIO_INFO audioInfo)
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_AUDIO_SAMPLERATE, ref objParam);
                if (bRet)
                {
                    audioInfo.nSampleRate = objParam.AudioInfo.ulSampleRate;
                    audioInfo.nChannels = objParam.AudioInfo.ulChannels;
                    audioInfo.nBits = objParam.AudioInfo.ulBits;
                    audioInfo.bIsDolbyAudio = Convert.ToBoolean(objParam.AudioInfo.bIsDolby);
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetSupportEncoderCodec(CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder, ref UInt32 unCodec)
        {
            CAVerDebug.Log("+ GetSupportEncoderCodec");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                // The encoder type is converted through UInt32 to int to fit the parameter field.
                objParam.AvailableHwEncodeCodec.nEncoder = (int)(UInt32)eEncoder;

                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_AVAILABLE_HW_ENCODE_CODEC, ref objParam);
                if (bRet)
                {
                    unCodec = objParam.AvailableHwEncodeCodec.dwAvailableHwEncodeCodec;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetSupportEncodeBitDepth(CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder,
            CONSTANCES.GARVIDEX_ENCODE_CODEC_TYPE eCodec, ref UInt32 unBitDepth)
        {
            CAVerDebug.Log("+ GetSupportEncodeBitDepth");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.AvailableHwEncodeProperty.nEncoder = (int)(UInt32)eEncoder;
                objParam.AvailableHwEncodeProperty.nCodecType = (int)(UInt32)eCodec;
                // The bit depth, maximum resolution and profile queries share
                // PROPERTY_AVAILABLE_HW_ENCODE_PROPERTY. nPropertyFlag selects which answer the
                // controller fills, and each method reads only that field.
                objParam.AvailableHwEncodeProperty.nPropertyFlag
                    = AV_HW_ENCODE_PROPERTY_FLAG.ENCODE_BIT_DEPTH;

                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (UInt32)DeviceProperty.PROPERTY_AVAILABLE_HW_ENCODE_PROPERTY, ref objParam);
                if (bRet)
                {
                    unBitDepth = objParam.AvailableHwEncodeProperty.dwAvailableBitDepth;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetSupportMaxEncodeResolution(CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder,
            CONSTANCES.GARVIDEX_ENCODE_CODEC_TYPE eCodec, ref int nWidht, ref int nHeight)
        {
            CAVerDebug.Log("+ GetSupportMaxEncodeResolution");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.AvailableHwEncodeProperty.nEncoder = (int)(UInt32)eEncoder;
                objParam.AvailableHwEncodeProperty.nCodecType = (int)(UInt32)eCodec;
                objParam.AvailableHwEncodeProperty.nPropertyFlag
                    = AV_HW_ENCODE_PROPERTY_FLAG.ENCODE_MAX_RESOLUTION;
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (UInt32)DeviceProperty.PROPERTY_AVAILABLE_HW_ENCODE_PROPERTY, ref objParam);
                if (bRet)
                {
                    nWidht = (int)objParam.AvailableHwEncodeProperty.dwMaxWidth;
                    nHeight = (int)objParam.AvailableHwEncodeProperty.dwMaxHeight;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetSupportEncodeProfile(CONSTANCES.GARVIDEX_ENCODE_TYPE eEncoder,
            CONSTANCES.GARVIDEX_ENCODE_CODEC_TYPE eCodec, ref UInt32 unPrfoile)
        {
            CAVerDebug.Log("+ GetSupportEncodeProfile");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.AvailableHwEncodeProperty.nEncoder = (int)(UInt32)eEncoder;
                objParam.AvailableHwEncodeProperty.nCodecType = (int)(UInt32)eCodec;
                objParam.AvailableHwEncodeProperty.nPropertyFlag
                    = AV_HW_ENCODE_PROPERTY_FLAG.ENCODE_PROFILE;
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (UInt32)DeviceProperty.PROPERTY_AVAILABLE_HW_ENCODE_PROPERTY, ref objParam);
                if (bRet)
                {
                    unPrfoile = objParam.AvailableHwEncodeProperty.dwAvailableProfile;
                }
            }
            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Reads the format the controller keeps as the previous one
        /// (PROPERTY_PRV_AUDIO_SAMPLERATE); IsAudioDolbyChange compares it with the current
        /// reading.
        /// </summary>
        public override bool GetPreviousAudioSampleRate(ref uint unAudioSampleRate, ref uint unAudioChannel, ref uint unAudioBits, ref bool bDolbyAudio)
        {
            CAVerDebug.Log("+ AV_VIDEO_INFO={0}", unAudioSampleRate);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_PRV_AUDIO_SAMPLERATE, ref objParam);
                if (bRet)
                {
                    unAudioSampleRate = objParam.AudioInfo.ulSampleRate;
                    unAudioChannel = objParam.AudioInfo.ulChannels;
                    unAudioBits = objParam.AudioInfo.ulBits;
                    bDolbyAudio = Convert.ToBoolean(objParam.AudioInfo.bIsDolby);
                    CAVerDebug.Log("test : get unAudioSampleRate ={0} ", unAudioSampleRate);
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetSupportVideoBitRate(ref VIDEO_BR_RANGE objVideoBitrateRange)
        {
            CAVerDebug.Log("+ AV_VIDEO_BR_RANGE={0}", objVideoBitrateRange);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_VIDEO_BITRATE_RANGE, ref objParam);
                objVideoBitrateRange.lMaxBitRate = objParam.videoBRateRange.lMaxBitRate;
                objVideoBitrateRange.lMinBitRate = objParam.videoBRateRange.lMinBitRate;
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetSupportAudioBitRate(ref AUDIO_BR_RANGE AudioBitrateRange)
        {
            CAVerDebug.Log("+ AV_AUDIO_BR_RANGE={0}", AudioBitrateRange);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_AUDIO_BITRATE_RANGE, ref objParam);
                if (bRet)
                {
                    AudioBitrateRange.lMaxBitRate = objParam.audioBRateRange.lMaxBitRate;
                    AudioBitrateRange.lMinBitRate = objParam.audioBRateRange.lMinBitRate;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// The supported resolutions come back packed into the single 64-bit llResolution value,
        /// which is returned as is.
        /// </summary>
        public override bool GetSupportResolution(ref long lResolutionInfo)
        {
            CAVerDebug.Log("+ GetSupportResolution");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam((uint)DeviceProperty.PROPERTY_RESOLUTION, ref objParam);
                if (bRet)
                {
                    lResolutionInfo = objParam.llResolution;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public bool GetDefSupportFrameRateByRange(ref FPS_RANGE objFrameRateRange)
        {
            CAVerDebug.Log("+ Resolution={0}x{1}", objFrameRateRange.ulWidth, objFrameRateRange.ulHeight);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                UInt32 unMaxFPS = 0;
                UInt32 unMinFPS = 0;
                bRet = m_objSingleCtrl.GetDefSupportFrameRateByRange(objFrameRateRange.ulWidth, objFrameRateRange.ulHeight,
                    ref unMaxFPS, ref unMinFPS);
                if (bRet)
                {
                    objFrameRateRange.ulMaxFps = unMaxFPS;
                    objFrameRateRange.ulMinFps = unMinFPS;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// When the device feature SUPPORT_VIDEO_FORMAT is 0, this falls back to
        /// GetSupportResolutionAndFps. Otherwise it selects that format, lists the profile
        /// resolutions, drops zero sizes and duplicates, sorts them and sets bDefResolution to
        /// true. A zero count or any exception also falls back, leaving bDefResolution unchanged.
        /// Without a controller, an empty list comes back and bDefResolution is true.
        /// </summary>
        public override List<sResolutionFps> GetProfileSupportResolutionAndFps(ref bool bDefResolution)
        {
            var FmtRes = CControllayer.Singleton.FeatureParser.GetDeviceInfo<uint>(DisplayName,
                CDeviceFeatureParser.DeviceFeature.SUPPORT_VIDEO_FORMAT);
            if(FmtRes <=0)
                return GetSupportResolutionAndFps();
            try
            {
                var ArrRet = new List<sResolutionFps>();

                var ListRet = new List<sResolutionFps>();
                if (m_objSingleCtrl != null)
                {
                    m_objSingleCtrl.SetDefFmtForResolutionFps(FmtRes);
                    uint iCnt = m_objSingleCtrl.GetProfileSupportResolutionCount();
                    if (iCnt > 0)
                    {
                        // Old -->Base Fps
                        for (uint i = 0; i < iCnt; i++)
                        {
                            UInt32 uWidth = 0;
                            UInt32 uHeight = 0;
                            if (m_objSingleCtrl.GetProfileSupportResolution(i, ref uWidth, ref uHeight))
                            {
                                if (uWidth > 0 && uHeight > 0)
                                {
                                    // Resolution 
                                    sResolutionFps Resolution = new sResolutionFps()
                                    {
                                        unWidth = uWidth,
                                        unHeight = uHeight
                                    };
                                    // Duplicates are filtered with a linear search, so a size
                                    // reported twice appears once.
                                    if (ListRet.Exists(x => x.unHeight == Resolution.unHeight &&
                                                            x.unWidth == Resolution.unWidth) == false)
                                    {
                                        ListRet.Add(Resolution);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        return GetSupportResolutionAndFps();
                    }
                }

                // New Version -->Base H Res.
                ArrRet = ListRet.OrderBy(x => x.unWidth).ThenBy(c => c.unHeight).ToList();
                bDefResolution = true;
                return ArrRet;
            }
            catch (Exception)
            {
                // Other Error ,Return Origin
                return GetSupportResolutionAndFps();

            }
        }

        /// <summary>
        /// Runs the same enumeration as above over the device's own resolution list. Zero sizes and
        /// duplicates are dropped and the result is sorted by width, then height. No controller or
        /// a zero count gives an empty list.
        /// </summary>
        public override List<sResolutionFps> GetSupportResolutionAndFps()
        {
            var ListRet = new List<sResolutionFps>();
            var ArrRet = new List<sResolutionFps>();
            if (m_objSingleCtrl != null)
            {
                uint iCnt = m_objSingleCtrl.GetSupportResolutionCount();
                if (iCnt > 0)
                {
                    // Old -->Base Fps
                    for (uint i = 0; i < iCnt; i++)
                    {
                        UInt32 uWidth = 0;
                        UInt32 uHeight = 0;
                        if (m_objSingleCtrl.GetSupportResolution(i, ref uWidth, ref uHeight))
                        {
                            if (uWidth > 0 && uHeight > 0)
                            {
                                // Resolution 
                                sResolutionFps Resolution = new sResolutionFps()
                                {
                                    unWidth = uWidth,
                                    unHeight = uHeight
                                };
                                if (ListRet.Exists(x => x.unHeight == Resolution.unHeight &&
                                                        x.unWidth == Resolution.unWidth) == false)
                                {
                                    ListRet.Add(Resolution);
                                }
                            }
                        }
                    }
                }
            }
            // New Version -->Base H Res.
            ArrRet = ListRet.OrderBy(x => x.unWidth).ThenBy(c => c.unHeight).ToList();
            return ArrRet;
        }

        /// <summary>
        /// The controller reports the size first. The array is allocated and filled only when that
        /// size is nonzero; otherwise it stays as passed and the result is false.
        /// </summary>
        public override bool GetSupportResolution(ref byte[] arrayResolution)
        {
            CAVerDebug.Log("+ GetSupportResolution(byte[])");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                UInt32 unArraySize = m_objSingleCtrl.GetSupportResolutionSize();
                if (unArraySize > 0)
                {
                    arrayResolution = new byte[unArraySize];
                    bRet = m_objSingleCtrl.GetSupportResolution(arrayResolution);
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetSupportRecordFormat(ref UInt32 unRecordFormatInfo)
        {
            CAVerDebug.Log("+ GetSupportRecordFormat");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam((uint)DeviceProperty.PROPERTY_RECORD_FORMAT, ref objParam);
                if (bRet)
                {
                    unRecordFormatInfo = objParam.dwRecordForamt;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetSupportHwEncode(ref UInt32 unHwEncode)
        {
            CAVerDebug.Log("+ GetSupportHwEncode");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam((uint)DeviceProperty.PROPERTY_AVALIABLE_HW_ENCODER, ref objParam);
                if (bRet)
                {
                    unHwEncode = objParam.dwAvailableHwEncoder;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// FPS_RANGE is both input and output. Width, height and the current min and max go in, and
        /// all four fields are overwritten with the controller's answer on success.
        /// </summary>
        public override bool GetSupportFrameRate(ref FPS_RANGE objFrameRateRange)
        {
            CAVerDebug.Log("+ AV_FPS_RANGE={0}", objFrameRateRange);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                objParam.FpsRange.ulHeight = objFrameRateRange.ulHeight;
                objParam.FpsRange.ulMaxFps = objFrameRateRange.ulMaxFps;
                objParam.FpsRange.ulMinFps = objFrameRateRange.ulMinFps;
                objParam.FpsRange.ulWidth = objFrameRateRange.ulWidth;
                bRet = m_objSingleCtrl.GetSingleDeviceParam((uint)DeviceProperty.PROPERTY_FPS, ref objParam);

                if (bRet)
                {
                    objFrameRateRange.ulHeight = objParam.FpsRange.ulHeight;
                    objFrameRateRange.ulMaxFps = objParam.FpsRange.ulMaxFps;
                    objFrameRateRange.ulMinFps = objParam.FpsRange.ulMinFps;
                    objFrameRateRange.ulWidth = objParam.FpsRange.ulWidth;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// The size comes first, then a buffer of exactly that size is filled for the given width
        /// and height. A zero size leaves the array as passed and returns false.
        /// </summary>
        public override bool GetSupportFrameRate(UInt32 nWidth, UInt32 nHeight, ref byte[] arrayFrameRate)
        {
            CAVerDebug.Log("+ Resolution={0}x{1}", nWidth, nHeight);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                UInt32 unArraySize = m_objSingleCtrl.GetSupportFrameRateSize(nWidth, nHeight);
                if (unArraySize > 0)
                {
                    arrayFrameRate = new byte[unArraySize];
                    bRet = m_objSingleCtrl.GetSupportFrameRate(nWidth, nHeight, arrayFrameRate);
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        public override bool GetProfileSupportFrameRate(UInt32 nWidth, UInt32 nHeight, ref byte[] arrayFrameRate)
        {
            CAVerDebug.Log("+ Resolution={0}x{1}", nWidth, nHeight);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                UInt32 unArraySize = m_objSingleCtrl.GetProfileSupportFrameRateSize(nWidth, nHeight);
                if (unArraySize > 0)
                {
                    // Profile frame rates get a buffer twice the size the controller reports,
                    // unlike GetSupportFrameRate, which allocates exactly that size.
                    arrayFrameRate = new byte[unArraySize * 2];
                    bRet = m_objSingleCtrl.GetProfileSupportFrameRate(nWidth, nHeight, arrayFrameRate);
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Uses the same controller call as GetDefSupportFrameRateByRange: width and height go in,
        /// and the max and min fps come out.
        /// </summary>
        public override bool GetProfileSupportFrameRate(ref FPS_RANGE objFrameRateRange)
        {
            CAVerDebug.Log("+ AV_FPS_RANGE={0}", objFrameRateRange);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                uint _currentMaxFps = 0;
                uint _currentMinFps = 0;

                bRet = m_objSingleCtrl.GetDefSupportFrameRateByRange(objFrameRateRange.ulWidth, objFrameRateRange.ulHeight,
                    ref _currentMaxFps, ref _currentMinFps);
                if (bRet)
                {
                    objFrameRateRange.ulMaxFps = _currentMaxFps;
                    objFrameRateRange.ulMinFps = _currentMinFps;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);

            return bRet;
        }

        /// <summary>
        /// Reads the ratio for output type 0 only, the same type SetAudioMixerBalance writes last,
        /// and returns its source share.
        /// </summary>
        public override bool GetAudioMixerBalance(ref uint unVol)
        {
            bool bRet = false;
            CAVerDebug.Log("+");
            if (m_objSingleCtrl != null)
            {
                AVER_AUDIO_MIXER_DATA objParam = new AVER_AUDIO_MIXER_DATA();
                objParam.dwOutputType = 0;
                bRet = m_objSingleCtrl.GetAudioMixRatio(ref objParam);
                if(bRet == true)
                {
                    unVol = objParam.dwSourceVol;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// The current value goes in as the starting value of the ref and comes back converted to
        /// the enum on success.
        /// </summary>
        public override bool GetAudioMixerExternalSource(ref AVER_AUDIOMIX_EXTERNAL_SOURCE eExternalSource)
        {
            bool bRet = false;
            CAVerDebug.Log("+");
            if (m_objSingleCtrl != null)
            {
                UInt32 unExternalSource = (uint)eExternalSource;
                bRet = m_objSingleCtrl.GetExternalAudioSource(ref unExternalSource);
                if(bRet == true)
                {
                    eExternalSource = (AVER_AUDIOMIX_EXTERNAL_SOURCE)unExternalSource;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool GetFWVersion(ref int nVersion)
        {
            CAVerDebug.Log("+");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                bRet = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_FIRMWAREVERSION, ref objParam);
                if (bRet)
                {
                    nVersion = objParam.nFWVersion;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public bool GetFWVersion(ref string strVersion)
        {
            CAVerDebug.Log("+");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.GetUVCFirmwareVersion(ref strVersion);
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Outside PIP mode, the signal always counts as locked. In PIP mode, a successful read of
        /// the current video info decides: a nonzero lSignalStatus means locked and zero means not
        /// locked. A failed read or a missing controller gives false.
        /// </summary>
        public override bool IsSignalLock()
        {
            CAVerDebug.Log("IsSignalLock");
            if (true != m_bIsPIPMode)
            {
                return true;
            }
            bool isLocked = false;
            if (m_objSingleCtrl != null)
            {
                AVSingleDeviceParam objParam = new AVSingleDeviceParam();
                isLocked = m_objSingleCtrl.GetSingleDeviceParam(
                    (uint)DeviceProperty.PROPERTY_VIDEOINFO, ref objParam);
                if (isLocked)
                {
                    if (0 != objParam.VideoInfo.lSignalStatus)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            CAVerDebug.Log("- return={0}", isLocked);
            return isLocked;
        }

        /// <summary>
        /// Always reports false; no device query is made.
        /// </summary>
        public override bool GetCopyProtection()
        {
            CAVerDebug.Log("+");
            bool bRet = false;

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Running state and scaler state both use QueryDeviceSupported with different query IDs.
        /// The boolean answer arrives through the ref parameter, and the return value is the query
        /// call's own result.
        /// </summary>
        public override bool IsDeviceRunning(ref bool bIsRunning)
        {
            CAVerDebug.Log("+ bIsRunning={0}", bIsRunning);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.QueryDeviceSupported(
                    (uint)DeviceProperty.QUERY_DEVICE_RUNNNIG, ref bIsRunning);
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool IsScalerEnable(ref bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.QueryDeviceSupported(
                    (uint)DeviceProperty.QUERY_SCALER_ENABLE, ref bEnable);
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool IsPreviousScalerEnable(ref bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.QueryDeviceSupported(
                    (uint)DeviceProperty.QUERY_PREV_SCALER_ENABLE, ref bEnable);
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }


        #endregion Interface

        #region Wave Analyze Interface

        /// <summary>
        /// Wave and filter settings use an AVSingleFilterParam with SetSingleFilterParam and
        /// GetSingleFilterParam, keyed by filter property, in the same shape as the device
        /// parameters; booleans are passed as 1 or 0.
        /// </summary>
        public override bool SetWaveAnalyzeState(bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleFilterParam objParam = new AVSingleFilterParam();
                objParam.bWaveAnalyze = Convert.ToInt32(bEnable);
                bRet = m_objSingleCtrl.SetSingleFilterParam(
                    (uint)VEFilterProperty.PROPERTY_WAVE_ANALYZE, objParam);
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        public override bool SetWaveEffectMute(bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleFilterParam objParam = new AVSingleFilterParam();
                objParam.bMute = Convert.ToInt32(bEnable);
                bRet = m_objSingleCtrl.SetSingleFilterParam(
                    (uint)VEFilterProperty.PROPERTY_WAVE_MUTE, objParam);
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Only a successful write is remembered in PlaybackAudioVol, which CheckVideoVol
        /// re-applies later.
        /// </summary>
        public override bool SetWaveEffectVol(int nVol)
        {
            CAVerDebug.Log("+ SetWaveEffectVol={0}", nVol);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleFilterParam objParam = new AVSingleFilterParam();
                objParam.nWaveVol = Convert.ToInt32(nVol);
                bRet = m_objSingleCtrl.SetSingleFilterParam(
                    (uint)VEFilterProperty.PROPERTY_WAVE_VOLUME, objParam);
            }

            if (bRet)
            {
                PlaybackAudioVol = nVol;
            }


            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }


        /// <summary>
        /// The mute state comes back as an int; any nonzero value means muted.
        /// </summary>
        public override bool GetAudioIsMute(ref bool bIsMute)
        {
            CAVerDebug.Log("+ bIsMute={0}", bIsMute);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleFilterParam objParam = new AVSingleFilterParam();
                bRet = m_objSingleCtrl.GetSingleFilterParam(
                    (uint)VEFilterProperty.PROPERTY_WAVE_MUTE, ref objParam);

                if (bRet)
                {
                    bIsMute = Convert.ToBoolean(objParam.bMute);
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Aspect ratio goes through PROPERTY_FILTER with only bAspectRatio filled.
        /// </summary>
        public override bool SetAspectRatio(bool bEnable)
        {
            CAVerDebug.Log("+ bEnable={0}", bEnable);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleFilterParam objParam = new AVSingleFilterParam();
                objParam.bAspectRatio = Convert.ToInt32(bEnable);
                bRet = m_objSingleCtrl.SetSingleFilterParam(
                    (uint)VEFilterProperty.PROPERTY_FILTER, objParam);
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Reads the current wave sample strength from the filter; nSampleStrength is left
        /// unchanged when the read fails.
        /// </summary>
        public override bool GetWaveSampleStrength(ref int nSampleStrength)
        {
            CAVerDebug.Log("+");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                AVSingleFilterParam objParam = new AVSingleFilterParam();
                bRet = m_objSingleCtrl.GetSingleFilterParam(
                    (uint)VEFilterProperty.PROPERTY_WAVE_SAMPLE_STRENGTH, ref objParam);
                if (bRet)
                {
                    nSampleStrength = objParam.nSampleStrength;
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// Saves a still image to strPath through the controller; returns false without a
        /// controller.
        /// </summary>
        public override bool CaptureImagePath(string strPath)
        {
            CAVerDebug.Log("+ strPath={0}", strPath);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.CaptureImage(strPath);
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        #endregion Wave Analyze Interface

        #region NetStream Interface

        /// <summary>
        /// FTL mode switches to the controller's FTL-specific transport query; GraphId and SenderId
        /// are passed through to either call.
        /// </summary>
        protected override bool GetTransportInfo(ref STREAM_TRANSPORT_INFO_AP objTransportInfo,
            bool bIsFtlMode = false, uint GraphId = 0, uint SenderId = 0)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            if (!bIsFtlMode)
            {
                return m_objSingleCtrl.GetTransportInfo(ref objTransportInfo, GraphId, SenderId);
            }
            else
            {
                return m_objSingleCtrl.GetTransportInfoFtl(ref objTransportInfo, GraphId, SenderId);
            }
        }

        #endregion

        #region 檔案播放

        public bool GetMediaPosition(ref double dCurPos, ref double dDuration)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            return m_objSingleCtrl.GetMediaPosition(ref dCurPos, ref dDuration); ;
        }

        /// <summary>
        /// Requests at or past EndTime are pulled back to one second before it. With EndTime 60 s,
        /// a request for 60 s or 75 s becomes 59 s, while 59.99 s is kept. Returns false without a
        /// controller.
        /// </summary>
        public bool SetMediaPosition(double dCurPos)
        {
            if (dCurPos >= EndTime.TotalSeconds)
            {
                dCurPos = System.Convert.ToDouble(EndTime.TotalSeconds) - 1;
            }

            if (m_objSingleCtrl != null)
            {
                bool bRet = m_objSingleCtrl.SetMediaPosition(dCurPos);
                // While a pause position is held, it is refreshed from the graph after the seek,
                // so a later resume starts from where the seek landed.
                if (m_dTmpCurrentTime != -1)
                {
                    double dduration = 0;
                    GetMediaPosition(ref m_dTmpCurrentTime, ref dduration);
                }
                return bRet;
            }

            return false;
        }

        /// <summary>
        /// Stores the resume position for playback devices and clears IsUpdateLastTime, so the next
        /// ResetPlaybackAction seeks there; returns false for other devices.
        /// </summary>
        public bool SetLastSavingTime(TimeSpan tsLastSavingTime)
        {
            if (false == bIsVideoPlayback)
            {
                return false;
            }

            LastSavingTime = tsLastSavingTime;

            IsUpdateLastTime = false;
            return true;
        }

        /// <summary>
        /// Playback devices only. nPlaybackMode is cast straight to the enum: 0 becomes REPLAY, 1
        /// to 3 map to their modes, and any other value is stored as is. Such a value matches no
        /// case in CheckPlaybackState, so reaching EndTime then triggers nothing.
        /// </summary>
        public bool SetPlaybackParam(TimeSpan tsStart, TimeSpan tsEnd, int nPlaybackMode, bool bAutoPlay,
            bool bPlayFromStart, bool bUnMuteOnlyStreaming)
        {
            if (false == bIsVideoPlayback)
            {
                return false;
            }

            StartTime = tsStart;
            EndTime = tsEnd;
            PlaybackMode = (PLAYBACK_END_STREAM)nPlaybackMode;
            if (PlaybackMode == 0)
            {
                PlaybackMode = PLAYBACK_END_STREAM.REPLAY;
            }
            AutoPlay = bAutoPlay;
            PlayFromStart = bPlayFromStart;
            UnMuteOnlyStreaming = bUnMuteOnlyStreaming;

            return true;
        }

        /// <summary>
        /// Always returns true. The volume is cast to uint, so a negative value wraps around, e.g.
        /// -1 becomes 4294967295.
        /// </summary>
        public bool SetAudioCallbackVol(int nAudioVol)
        {
            if (m_objSingleCtrl!=null)
            {
                m_objSingleCtrl.SetAudioCallbackVol((uint)nAudioVol);
            }

            return true;
        }
        /// <summary>
        /// With bAction true the call toggles. When not running, it resumes, first seeking to the
        /// position saved at pause unless a transcode is about to start; when running, it saves the
        /// position and pauses. With bAction false it stops: the saved position is dropped, and
        /// playback rewinds to StartTime and pauses. Returns false only for non-playback devices.
        /// </summary>
        public bool SetPlaybackAction(bool bAction, bool bNeedCallback = true,bool bReadyTranscode = false)
        {
            if (false == bIsVideoPlayback)
            {
                return false;
            }

            if (bAction == true)
            {
                if (PlaybackAction != DeviceAction.RUN)//目前暫停中時，click pause 
                {
                    long nSubGraphID = 0;

                    // When a transcode is ready, the held pause position is neither sought nor
                    // cleared before the graph runs.
                    if (m_dTmpCurrentTime != -1)
                    {
                        if (false == bReadyTranscode)//轉檔要從0開始播放
                        {
                            SetMediaPosition(m_dTmpCurrentTime);
                            m_dTmpCurrentTime = -1;
                        }

                        m_objSingleCtrl.RunGraph(ref nSubGraphID);
                    }
                    else
                    {
                        m_objSingleCtrl.RunGraph(ref nSubGraphID);
                    }
                    PlaybackAction = DeviceAction.RUN;
                }
                else//目前播放中時，click pause 
                {
                    double dduration = 0;
                    // Pausing saves the current position first; SetMediaPosition keeps it
                    // refreshed, and the next resume seeks back there.
                    GetMediaPosition(ref m_dTmpCurrentTime, ref dduration);

                    m_objSingleCtrl.PauseGraph();
                    PlaybackAction = DeviceAction.PAUSE;
                }
            }
            else //click stop, reset to beginning
            {
                m_dTmpCurrentTime = -1;
                SetMediaPosition((double)StartTime.TotalSeconds);
                m_objSingleCtrl.PauseGraph();
                PlaybackAction = DeviceAction.PAUSE;

                if (bReadyTranscode)
                {
                    SetMediaPosition((double)StartTime.TotalSeconds);
                }
            }

            return true;
        }
        public DeviceAction GetPlaybackAction()
        {
            return PlaybackAction;
        }

        /// <summary>
        /// Runs after every ChangeState on playback devices. Until a seek to LastSavingTime
        /// succeeds, each call tries it again, and rejoins the PIP merge and resets mirroring if
        /// ChangeState left the device out. Then AutoPlay starts the graph, from StartTime when
        /// PlayFromStart is set; otherwise the graph is paused at LastSavingTime.
        /// </summary>
        public bool ResetPlaybackAction()
        {
            if (false == bIsVideoPlayback)
            {
                return false;
            }

            if (!IsUpdateLastTime)//第一次進來要定位到 這支影片離開時的播放時間
            {
                if (SetMediaPosition((double)LastSavingTime.TotalSeconds))
                {
                    IsUpdateLastTime = true;
                }

                if (m_bResetCallback)
                {
                    CControllayer.Singleton.EnableToMergePIPDevice(DisplayName, true);

                    CControllayer.Singleton.ResetMirrorStatusByAVerVMR(DisplayName);

                    m_bResetCallback = false;
                }

            }

            if (AutoPlay == true)
            {
                if (PlayFromStart == true)
                {
                    SetMediaPosition((double)StartTime.TotalSeconds);
                }

                PlaybackAction = DeviceAction.RUN;

                long nSubGraphID = 0;
                m_objSingleCtrl.RunGraph(ref nSubGraphID);
            }
            else
            {
                SetMediaPosition((double)LastSavingTime.TotalSeconds);
                m_objSingleCtrl.PauseGraph();
                PlaybackAction = DeviceAction.PAUSE;
            }
            return true;
        }

        #endregion 檔案播放


        #region PIP Mode Command
        public override bool SetMirrorCommand(AVER_MIRROR_COMMAND eCommand)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            return m_objSingleCtrl.SetMirrorCommand(eCommand);
        }

        public override bool SetMirrorStatus(AVER_VIDEO_MIRROR_STATUS eStatus)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            return m_objSingleCtrl.SetMirrorStatus(eStatus);
        }

        /// <summary>
        /// Without a controller, false is returned and the out value is set to a fixed default, so
        /// the out parameter is always assigned.
        /// </summary>
        public override bool GetDefaultLedStatus(out AVER_DEFAULT_LED_STATUS eLedStatus, AVER_LED_SETTING_TYPE type)
        {
            eLedStatus = AVER_DEFAULT_LED_STATUS.AVER_DEFAULT_RAINBOW_FLASH_1x_PERIOD;
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.GetDefaultLedStatus(out eLedStatus, type);
            }
            return bRet;
        }

        public override bool SetDefaultLedStatus(AVER_DEFAULT_LED_STATUS eLedStatus, AVER_LED_SETTING_TYPE type)
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.SetDefaultLedStatus(eLedStatus, type);
            }
            return bRet;
        }

        public override bool SetApLoadLedStatus(AVER_DEFAULT_LED_STATUS eLedStatus, AVER_LED_SETTING_TYPE type)
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.SetApLoadLedStatus(eLedStatus, type);
            }
            return bRet;
        }
        public override bool SetPtzParameter(int nZoomLevel, int nHorizontalLevel, int nVerticalLevel)
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.SetPtzParameter(nZoomLevel, nHorizontalLevel, nVerticalLevel);
            }
            return bRet;
        }
        /// <summary>
        /// The numeric level is cast directly to the bitrate level enum; GetDeviceBitrate converts
        /// it back the same way.
        /// </summary>
        public bool SetDeviceBitrate(uint unBitrate)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            return m_objSingleCtrl.SetDeviceVideoBitrate((AV_VIDEO_BITRATE_LEVEL)unBitrate);
        }

        /// <summary>
        /// level starts at VIDEO_BITRATE_LEVEL_HIGH, but unBitrate is written only when the read
        /// succeeds.
        /// </summary>
        public bool GetDeviceBitrate(ref uint unBitrate)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            AV_VIDEO_BITRATE_LEVEL level = AV_VIDEO_BITRATE_LEVEL.VIDEO_BITRATE_LEVEL_HIGH;
            bool bRet = m_objSingleCtrl.GetDeviceVideoBitrate(ref level);

            if (bRet == true)
            {
                unBitrate = (uint)level;
            }

            return bRet;
        }

        /// <summary>
        /// Scans every AV_AUDIO_DEVICE value. HDMI counts as present when the original video info
        /// reports a locked signal; other types are checked through IsAudioInDetected. Each
        /// detected type's value is OR-ed into the caller's mask, so the caller should pass 0. A
        /// failed query returns false with the cached mask. Returns true only when the new mask
        /// differs from the cached one, which it then replaces.
        /// </summary>
        public override bool CheckAudioInDevice(ref uint unAudioInDetected)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            bool bRet = false;
            foreach (AV_AUDIO_DEVICE devType in Enum.GetValues(typeof(AV_AUDIO_DEVICE)))
            {
                bool bIsAudioInDetected = false;
                if (AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_HDMI == devType)
                {
                    VIDEO_INFO vInfo = new VIDEO_INFO();
                    bRet = GetOriginalVideoInfo(ref vInfo);

                    // An HDMI source counts as having audio whenever its video signal is locked; a
                    // failed video read stops the whole scan, like any other failed query.
                    if (bRet && vInfo.lSignalStatus == (int)VideoSignalStatus.AVER_SIGNAL_LOCKED)
                    {
                        bIsAudioInDetected = true;
                    }
                }
                else
                {
                    bRet = m_objSingleCtrl.IsAudioInDetected(devType, ref bIsAudioInDetected);
                }

                if (!bRet)
                {
                    unAudioInDetected = m_unAudioInDetected;
                    return false;
                }

                if (bIsAudioInDetected)
                {
                    unAudioInDetected |= (uint)devType;
                }
            }

            if (m_unAudioInDetected != unAudioInDetected)
            {
                m_unAudioInDetected = unAudioInDetected;

                return true;
            }

            return false;
        }

        public bool SetDeviceAudioVol(uint unType, uint unVol)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            return m_objSingleCtrl.SetDeviceAudioVol((AV_AUDIO_DEVICE)unType, unVol);
        }

        public bool GetDeviceAudioVol(uint unType, ref uint unVol)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            return m_objSingleCtrl.GetDeviceAudioVol((AV_AUDIO_DEVICE)unType, ref unVol);
        }

        public bool SetUVCStandAloneCount(uint unCount)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            return m_objSingleCtrl.SetUVCStandAloneCount(unCount);
        }

        public bool GetUVCStandAloneCount(ref uint unCount)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            return m_objSingleCtrl.GetUVCStandAloneCount(ref unCount);
        }

        /// <summary>
        /// The level is copied out only on success; on failure the method returns false and leaves
        /// level unchanged. GetHwTemperature below works the same way.
        /// </summary>
        public bool GetMacroVisionLevel(ref uint level)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            uint g_level = 0;
            bool bRet = m_objSingleCtrl.GetMacroVisionLevel(ref g_level);

            if (bRet == true)
            {
                level = g_level;
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool GetHwTemperature(ref int nTemperature)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            int g_Temperature = 0;
            bool bRet = m_objSingleCtrl.GetHwTemperature(ref g_Temperature);

            if (bRet == true)
            {
                nTemperature = g_Temperature;
            }
            else
            {
                return false;
            }

            return true;
        }

        public bool GetColorDepth(ref uint nColorDepth)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            bool bRet = m_objSingleCtrl.GetColorDepth(ref nColorDepth);

            if (!bRet)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// unType selects one device type, or AV_AUDIO_DEVICE_ALL for all of them. Each type whose
        /// range read succeeds is added as type mapped to (min, max); the controller call takes max
        /// before min, but the pair stores min first. With a controller present, this returns true
        /// even when no read succeeds and the dictionary is empty.
        /// </summary>
        public bool GetDeviceAudioVolRange(uint unType, ref object objVolRange)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            Dictionary<uint, KeyValuePair<uint, uint>> objInfo = new Dictionary<uint, KeyValuePair<uint, uint>> {  };
            foreach (AV_AUDIO_DEVICE devType in Enum.GetValues(typeof(AV_AUDIO_DEVICE)))
            {
                if ((uint)devType == unType || (uint)AV_AUDIO_DEVICE.AV_AUDIO_DEVICE_ALL == unType)
                {
                    uint unMin = 0;
                    uint unMax = 0;

                    bool bRet = m_objSingleCtrl.GetDeviceAudioVolRange(devType, ref unMax, ref unMin);
                    if (bRet == true)
                    {
                        KeyValuePair<uint, uint> objVal = new KeyValuePair<uint, uint>(unMin, unMax);
                        objInfo.Add((uint)devType, objVal);
                    }
                }
            }

            objVolRange = objInfo;

            return true;
        }


        public bool SetHDCP(bool bEnable)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            return m_objSingleCtrl.SetHDCPMode(bEnable);
        }

        public bool GetHDCP(ref bool bEnable)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            return m_objSingleCtrl.GetHDCPMode(ref bEnable);
        }

        public override bool ChangeRecordingParam(REC_PARAM param)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            return m_objSingleCtrl.ChangeRecordingParam(param);
        }

        /// <summary>
        /// Works only while streaming. It closes the stream backup sub-graph (index argument 1),
        /// then calls ChangeRecordPath with an empty string.
        /// </summary>
        public override bool StopStreamBackUp()
        {
            if(m_objState.State != DeviceState.STREAM_STATE || m_objSingleCtrl == null)
            {
                return false;
            }

            bool bRet = m_objSingleCtrl.CloseSubGraphRecord((int)AVER_GRAPH_TYPE.AV_STREAM_BUP, 1);
            ChangeRecordPath("");

            return bRet;
        }

        #endregion

        /// <summary>
        /// Compares a fresh original-format reading with m_infoVideo on width, height, scan type,
        /// frame rate, color info and HDR; a reading that IsVideoInfoCanUse rejects counts as no
        /// change. On a change, a PREVIEW_PARAM profile without a scaler, or with bAutoModify set,
        /// takes the new resolution and frame rate. m_infoVideo is left for ChangeState to refresh.
        /// </summary>
        protected override bool IsResolutionChange()
        {
            VIDEO_INFO vInfo = new VIDEO_INFO();
            bool bRet = GetOriginalVideoInfo(ref vInfo);
            if (!bRet)
            {
                CAVerDebug.Log("GetVideoInfo is Fail.");
            }
            if (!IsVideoInfoCanUse(vInfo))
            {
                return false;
            }
            if (vInfo.lWidth != m_infoVideo.lWidth || vInfo.lHeight != m_infoVideo.lHeight
                 || vInfo.bProgressive != m_infoVideo.bProgressive || vInfo.lFrameRate != m_infoVideo.lFrameRate||vInfo.nColorInfo != m_infoVideo.nColorInfo || vInfo.bHdr != m_infoVideo.bHdr)
            {
                int iReduceFpsWithInterlace = CControllayer.Singleton.FeatureParser.GetDeviceInfo<int>(
                    DisplayName, CDeviceFeatureParser.DeviceFeature.REDUCE_FPS_WITH_INTERLACE);
                // 是 ReduceFPS 就狀態改成正確的值 (?)
                // 不然就看 Receive.cpp, 雖然 VideoReader 是正確值, SampleReader Fps 再除 2.
                if (1 == iReduceFpsWithInterlace && (0 == vInfo.bProgressive))
                {
                    // Halving happens after the comparison, so it affects only the profile update:
                    // 59 fps gives ceil(29.5) = 30, and 60 fps gives 30.
                    vInfo.lFrameRate = Convert.ToInt32(Math.Ceiling(vInfo.lFrameRate / 2.0));
                }

                CAVerDebug.Log("ResolutionChange");
                if (m_objProfile is PREVIEW_PARAM)
                {
                    PREVIEW_PARAM objPrevParam = (PREVIEW_PARAM)m_objProfile;
                    // Interlace 時需要做 Condition "&& objPrevParam.bAutoModify == true".
                    if ((false == objPrevParam.bHasScaler) || (true == objPrevParam.bAutoModify))
                    {
                        // The profile resolution is written back in the same WidthxHeight form
                        // that SetPreviewParam parses.
                        objPrevParam.objUserProfile.strResolution = string.Format("{0}x{1}", vInfo.lWidth, vInfo.lHeight);
                        objPrevParam.objUserProfile.nFPS = vInfo.lFrameRate;
                    }
                    m_objProfile = objPrevParam;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The controller reports HDR as an int, and nonzero becomes true; pbHdrSrc is set from it
        /// even when the call reports failure.
        /// </summary>
        public override bool IsHdrSource(ref bool pbHdrSrc)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            int p = 0;
            bool bRet = m_objSingleCtrl.IsHdrSource(ref p);
            pbHdrSrc = Convert.ToBoolean(p);
            return bRet;
        }


        /// <summary>
        /// Re-registers this device's merge audio with the current sample rate. It reads the merge
        /// audio info, removes it, refreshes the cached format, adds it back with the new rate,
        /// then notifies the controller layer. A failed read, remove or add returns false at once.
        /// </summary>
        protected override bool RefreshAudioInfo()
        {
            bool bRet = false;
            AV_AUDIO_DATA audioInfo = new AV_AUDIO_DATA();
            bRet = GetMergeAudioInfo(ref audioInfo); // step 1.
            if (false == bRet)
            {
                CAVerDebug.Log("[TraceXXX] - GetMergeAudioInfo fail");
                return bRet;
            }
            int iFixAudioPtsJump = CControllayer.Singleton.FeatureParser.GetDeviceInfo<int>(
               DisplayName, CDeviceFeatureParser.DeviceFeature.FIX_AUDIO_PTS_JUMP);
            bool bFixAudioPtsJump = Convert.ToBoolean(iFixAudioPtsJump);
            // PTS jump fixing is forced off for playback devices, whose display name carries
            // VIDEO_FILE_SPLIT.
            if (DisplayName.Contains(ControllayerConstance.VIDEO_FILE_SPLIT))
            {
                bFixAudioPtsJump = false;
            }
            bRet = SetMergeAudioInfo(audioInfo, false, bFixAudioPtsJump); // step 2.
            if (false == bRet)
            {
                CAVerDebug.Log("[TraceXXX] - SetMergeAudioInfo false fail");
                return bRet;
            }
            // step 3. Speciy somewhere Profile Set "bAudioAlreadyBuild" "true", this is not Sample Rate situation.
            // Else Do "ChangeState(Controllayer.DeviceState.BLANK_STATE);" "ChangeState(Controllayer.DeviceState.PREVIEW_STATE);".
            bRet = GetAudioSampleRate(ref m_unAudioSamplerate, ref m_unAudioChannels, ref m_unAudioBits, ref m_bIsCurrentDolbyAudio);
            audioInfo.dwSamplingRate = m_unAudioSamplerate;

            bRet = SetMergeAudioInfo(audioInfo, true, bFixAudioPtsJump); // step 4.
            if (false == bRet)
            {
                CAVerDebug.Log("[TraceXXX] - SetMergeAudioInfo true fail");
                return bRet;
            }

            CControllayer.Singleton.RefreshMergeAudioInfo(DisplayName, m_unAudioSamplerate);

            return bRet;
        }

        /// <summary>
        /// A zero sample rate, including one left by a failed read, counts as no change. Otherwise
        /// a change means a different rate or, for a Dolby source, a different channel count.
        /// Cached 48000 Hz and now 44100 Hz is a change; Dolby at 48000 Hz going from 2 to 6
        /// channels is a change too; a non-Dolby channel change is not.
        /// </summary>
        protected override bool IsAudioSamplerateChange()
        {
            uint unAudioSampleRate = 0;
            uint unAudioChannels = 0;
            uint unAudioBits = 0;
            bool bIsDolbyAudio = false;
            bool bRet = GetAudioSampleRate(ref unAudioSampleRate, ref unAudioChannels, ref unAudioBits, ref bIsDolbyAudio);
            if (!bRet)
            {
                CAVerDebug.Log("GetAudioSampleRate is Fail.");
            }

            if (unAudioSampleRate <= 0)
            {
                return false;
            }

            if (unAudioSampleRate != m_unAudioSamplerate
                  || (bIsDolbyAudio && unAudioChannels != m_unAudioChannels))
            {
                CAVerDebug.Log("AudioSamplerateChange");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the current Dolby flag with the previous one reported by the controller, not
        /// with the cached field. Failed reads are only logged, and their Dolby value stays false
        /// for the comparison.
        /// </summary>
        protected override bool IsAudioDolbyChange()
        {
            uint unAudioSampleRate = 0;
            uint unAudioChannels = 0;
            uint unAudioBits = 0;
            bool bIsDolbyAudio = false;
            bool bRet = GetAudioSampleRate(ref unAudioSampleRate, ref unAudioChannels, ref unAudioBits, ref bIsDolbyAudio);
            if (!bRet)
            {
                CAVerDebug.Log("GetAudioSampleRate is Fail.");
            }

            uint unAudioSampleRatePre = 0;
            uint unAudioChannelsPre = 0;
            uint unAudioBitsPre = 0;
            bool bIsDolbyAudioPre = false;
            bRet = GetPreviousAudioSampleRate(ref unAudioSampleRatePre, ref unAudioChannelsPre,
                 ref unAudioBitsPre, ref bIsDolbyAudioPre);
            if (!bRet)
            {
                CAVerDebug.Log("GetPreviousAudioSampleRate is Fail.");
            }

            if (bIsDolbyAudio != bIsDolbyAudioPre)
            {
                CAVerDebug.Log("IsAudioDolbyChange");
                return true;
            }

            return false;
        }

        /// <summary>
        /// The video format calls forward to the controller. GetProfileSupportResolutionAndFps sets
        /// the default format separately, through SetDefFmtForResolutionFps.
        /// </summary>
        public bool GetSupportVideoFormat(ref UInt32 nFormat)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            return m_objSingleCtrl.GetSupportVideoFormat(ref nFormat);
        }
        public bool SetVideoFormat(UInt32 nFormat)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            return m_objSingleCtrl.SetVideoFormat(nFormat);
        }
        public bool GetVideoFormat(ref UInt32 nFormat)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            return m_objSingleCtrl.GetVideoFormat(ref nFormat);
        }
        public bool SetPtsBufferStatus(bool bEnableBuffer)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }
            return m_objSingleCtrl.SetPtsBufferStatus(bEnableBuffer);
        }

        /// <summary>
        /// Get Device video overlay info
        /// </summary>
        public override bool GetMergeVideoInfo(ref uint nPixelFormat, ref uint nColorSpace,
                                        ref uint nWidth, ref uint nHeight, ref uint nStride
                                        , ref int bUpdown, ref uint nMaxMetadataLuminance)
        {
            // Success means only that a controller exists and the call did not throw. The same
            // holds for the overlay, mixer-output and audio-delay setters below.
            bool bRet = false;
            try
            {
                if (m_objSingleCtrl != null)
                {
                    m_objSingleCtrl.GetVideoMergeInfo(ref nPixelFormat, ref nColorSpace, ref nWidth, ref nHeight, ref nStride, ref bUpdown,ref nMaxMetadataLuminance);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Set ovlmixr to new surface, adapt from LT
        /// </summary>
        public override bool SetNewVideoOverlayInfo(long lNewWidth, long lNewHeight)
        {
            bool bRet = false;
            try
            {
                if (m_objSingleCtrl != null)
                {
                    m_objSingleCtrl.SetNewVideoOverlayInfo(lNewWidth, lNewHeight);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Output the image that is rendered from video capture graph, for desktop mixer
        /// </summary>
        public bool EnableOutputToDesktopMixer(bool bEnable)
        {
            bool bRet = false;
            try
            {
                if (m_objSingleCtrl != null)
                {
                    m_objSingleCtrl.EnableOutputToDesktopMixer(bEnable);
                    bRet = true;
                }

            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRet;
        }


        /// <summary>
        /// Output the image that is rendered from video capture graph, for record mixer
        /// </summary>
        public bool EnableOutputToRecordMixer(bool bEnable)
        {
            bool bRet = false;
            try
            {
                if (m_objSingleCtrl != null)
                {
                    m_objSingleCtrl.EnableOutputToRecordMixer(bEnable);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Set Device Audio Delay Time for sheild sound
        /// </summary>
        public bool SetAudioDelayTime(uint nDelayTime)
        {
            bool bRet = false;
            try
            {
                if (m_objSingleCtrl != null)
                {
                    m_objSingleCtrl.SetAudioDelayTime(nDelayTime);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: " + ex);
            }
            return bRet;
        }



        /// <summary>
        /// The MP3 path is the given file name without its extension, plus an underscore,
        /// DeviceName and .mp3. For example, rec\show.mp4 on device Cam becomes rec\show_Cam.mp3.
        /// StopSubGraphMp3Record closes the MP3 sub-graph by its graph type with argument 1.
        /// </summary>
        public bool StartSubGraphMp3Record(string strFileName, uint nAudio_BitRate, uint nAudio_Channel)
        {
            bool isSuccess = false;
            string strOutFilePath = System.IO.Path.ChangeExtension(strFileName, null) + "_" + DeviceName + ".mp3";

            AVGraphParam objParam = new AVGraphParam();
            objParam.recParam.bstrFileName = strOutFilePath;
            objParam.recParam.mp3.nAudio_BitRate = nAudio_BitRate;
            objParam.recParam.mp3.nAudio_Channel = nAudio_Channel;
            long nSubGraphID = 0;
            isSuccess = m_objSingleCtrl.CreateSubGraphRecord((int)global::GraphManagerLib.AVER_GRAPH_TYPE.AV_MP3_RECORD, objParam, ref nSubGraphID);

            return isSuccess;
        }

        public bool StopSubGraphMp3Record()
        {
            bool isSuccess = false;
            isSuccess = m_objSingleCtrl.CloseSubGraphRecord((int)global::GraphManagerLib.AVER_GRAPH_TYPE.AV_MP3_RECORD, 1);

            return isSuccess;
        }

        /// <summary>
        /// Re-enabling while enabled only forwards the mode and level; disabling while disabled
        /// returns true without a call. A real toggle applies the setting, takes the graph to blank
        /// and rebuilds it, and records the new flag even if the controller call failed.
        /// </summary>
        public bool SetFaceBeautyParam(bool bEnable, uint nMode, uint nLevel)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }
            CAVerDebug.Log("SetFaceBeautyParam: Enable={0}, Mode = {1}, Level={2}", bEnable, nMode, nLevel);

            if (bEnable && bEnable == m_bEnableBeautyFilter)
            {                
                 bRet = m_objSingleCtrl.SetFaceBeautyParam(bEnable, nMode, nLevel);
            }
            else
            {
                if (!bEnable && bEnable == m_bEnableBeautyFilter)
                    return true;
                bRet = m_objSingleCtrl.SetFaceBeautyParam(bEnable, nMode, nLevel);

                if (!bRet)
                {
                    CAVerDebug.Log("SetFaceBeautyParam Failed!");
                }

                if (m_objState != null)
                {
                    if (m_objState.State != 0 || DeviceState.BLANK_STATE != m_objState.State)
                    {
                        ChangeState(DeviceState.BLANK_STATE);
                        ReBuildGraph();
                    }
                }
                m_bEnableBeautyFilter = bEnable;
            }
            return bRet;
        }

        public override bool GetPipAudioMixrInstance(ref IntPtr nPipInstance)
        {
            bool bRet = false;
            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.GetPipAudioMixrInstance(ref nPipInstance);
            }
            return bRet;
        }

        public bool SetPipAudioMixrInstance(IntPtr nPipGraphInstance)
        {
            bool bRet = false;
            try
            {
                if (m_objSingleCtrl != null)
                {
                   
                    m_objSingleCtrl.SetPipAudioMixrInstance(nPipGraphInstance);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("+:[SetPipAudioMixrInstance]:{0}", ex);
            }
            return bRet;
        }

        #region AudioList

        public override bool GetErrorAudioDevice(ref AV_AUDIO_DATA AudioInfo, ref bool bHasErrorDev)
        {
            CAVerDebug.Log("+");
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.GetErrorAudioDeviceInfo(ref AudioInfo, ref bHasErrorDev);
                
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        /// <summary>
        /// bMerge true adds the merge audio with the PTS jump option; false removes it and ignores
        /// that option. RefreshAudioInfo uses both, one after the other.
        /// </summary>
        public override bool SetMergeAudioInfo(AV_AUDIO_DATA AudioInfo, bool bMerge, bool bFixAudioPtsJump)
        {
            CAVerDebug.Log("+, bMerge = {0}", bMerge);
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                if (bMerge)
                {
                    bRet = m_objSingleCtrl.SetMergeAudioInfo(AudioInfo, bFixAudioPtsJump);
                }
                else
                {
                    bRet = m_objSingleCtrl.RemoveMergeAudioInfo(AudioInfo);
                }
            }

            CAVerDebug.Log("- return={0}", bRet);
            return bRet;
        }

        #endregion
        #region Callback

        // 是否有「具備」CallbackDeviceCommon 的 OEM Device
        public override bool GetCallbackTemperature(ref int nTemperature)
        {
            // Makes the same controller call as GetHwTemperature, but passes the caller's variable
            // straight through instead of copying via a local.
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            bool bRet = m_objSingleCtrl.GetHwTemperature(ref nTemperature);

            if (!bRet)
            {
                return false;
            }

            return true;
        }
        public override bool GetCallbackFrameRate(ref float fFps)
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.GetCallbackFrameRate(ref fFps);
            }

            return bRet;
        }

        #endregion Callback

        // 判斷是否有 individual Audio
        public override bool HasIndividualAudio()
        {
            // True only when the crossbar query succeeds and reports no crossbar support; a failed
            // query gives false. bIsPtzAvailable below computes the same value.
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bool bCrossBarSupport = false;
                bRet = m_objSingleCtrl.IsFunctionSupport(AVER_FUNCTION_SUPPORT.FUNCTION_CROSSBAR, ref bCrossBarSupport);

                if (bRet)
                {
                    bRet = !bCrossBarSupport;
                }
            }

            return bRet;
        }

        // 判斷 Device 是否支援 Ptz, 用 CrossBar 判斷
        public override bool bIsPtzAvailable()
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bool bCrossBarSupport = false;
                bRet = m_objSingleCtrl.IsFunctionSupport(AVER_FUNCTION_SUPPORT.FUNCTION_CROSSBAR, ref bCrossBarSupport);

                if (bRet)
                {
                    bRet = !bCrossBarSupport;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Asks the controller to refresh its parameters; nothing happens without one.
        /// </summary>
        public override void RefreshParameter()
        {
            CAVerDebug.Log("RefreshParameter +");

            if (m_objSingleCtrl != null)
            {
                m_objSingleCtrl.RefreshParameters();
            }

            CAVerDebug.Log("RefreshParameter -");
        }

        public uint GetCurrentDeviceLatency()
        {
            if (null != m_objSingleCtrl)
            {
                return m_objSingleCtrl.GetCurrentDeviceLatency();
            }

            return 0;
        }

        /// <summary>
        /// nLatency is only logged and forwarded; returns false without a controller.
        /// </summary>
        public bool SetSyncDelayTime(uint nLatency)
        {
            CAVerDebug.Log("SetSyncDelayTime, value = {0}", nLatency);
            if (null != m_objSingleCtrl)
            {
                return m_objSingleCtrl.SetSyncDelayTime(nLatency);
            }

            return false;
        }

        public bool SetEnableDxvaMode(bool bEnable)
        {
            bool bRet = false;
            if (m_objSingleCtrl != null)
            {
                bRet = m_objSingleCtrl.SetEnableDxvaMode(bEnable);
            }
            return bRet;
        }

        /// <summary>
        /// The buffer-full flag is copied out only when the query succeeds.
        /// </summary>
        public override bool IsDiskBufferFullWhenRecording(ref bool bIsBufferFull)
        {
            bool bRet = false;

            if (m_objSingleCtrl != null)
            {
                bool bIsFull = false;
                bRet = m_objSingleCtrl.IsDiskBufferFullWhenRecording(out bIsFull);
                if (bRet == true)
                {
                    bIsBufferFull = bIsFull;
                }
            }

            return bRet;
        }

        public bool GetWebcamHostPath(ref string strHost)
        {
            if (m_objSingleCtrl == null)
            {
                return false;
            }

            return m_objSingleCtrl.GetWebcamHostPath(ref strHost);
        }

        /// <summary>
        /// Without a controller, RGB limited range is returned as the default.
        /// </summary>
        public AVER_HDMI_COLOR_INFO GetHdmiColorInfo()
        {
            AVER_HDMI_COLOR_INFO hdmiColor = AVER_HDMI_COLOR_INFO.AVER_HDMI_COLOR_RGB_LIMIT;
            if (m_objSingleCtrl == null)
            {
                return hdmiColor;
            }
            return m_objSingleCtrl.GetHdmiColorInfo();
        }

        public bool ChangeAudioCaptureGraphAudioDevice(string strAudioDevice)
        {
            bool bRet = false;
            if (m_objSingleCtrl == null)
            {
                return bRet;
            }
            return m_objSingleCtrl.ChangeAudioCaptureGraphAudioDevice(strAudioDevice);
        }
        public override bool ReRunSubAudioPreviewGraph()
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }

            return m_objSingleCtrl.ReRunSubAudioPreviewGraph();
        }

        public override bool StopVideoRenderPresent(bool bStop)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }

            return m_objSingleCtrl.StopVideoRenderPresent(bStop);
        }

        /// <summary>
        /// There are two luminance pairs: SetHdrToSdrMaxLuminance with GetHdrToSdrMaxLuminance, and
        /// the Device-prefixed pair. Each forwards to the controller call of the same name and
        /// returns false without a controller.
        /// </summary>
        public bool SetHdrToSdrMaxLuminance(uint nLuminance)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }

            return m_objSingleCtrl.SetHdrToSdrMaxLuminance(nLuminance);
        }

        public bool GetHdrToSdrMaxLuminance(ref uint nLuminance)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }

            return m_objSingleCtrl.GetHdrToSdrMaxLuminance(ref nLuminance);
        }

        public bool SetDeviceHdrToSdrMaxLuminance(uint nLuminance)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }

            return m_objSingleCtrl.SetDeviceHdrToSdrMaxLuminance(nLuminance);
        }

        public bool GetDeviceHdrToSdrMaxLuminance(ref uint nLuminance)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            } 

            return m_objSingleCtrl.GetDeviceHdrToSdrMaxLuminance(ref nLuminance);
        }

        public bool GetDeviceGraphParameter(ref uint unWidth, ref uint unHeight, ref uint unFps)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }

            return m_objSingleCtrl.GetDeviceGraphParameter(ref unWidth, ref unHeight, ref unFps);
        }

        /// <summary>
        /// The LED color and speed calls catch and log any exception, then report false.
        /// </summary>
        public bool SetLedColorSpeed(int nRed, int nGreen, int nBlue, int nSpeed)
        {
            bool bRet = false;

            try
            {
                if (m_objSingleCtrl != null)
                {
                    bRet = m_objSingleCtrl.SetLedColorSpeed(nRed, nGreen, nBlue, nSpeed);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[SetLedColorSpeed]:{0}", ex);
            }

            return bRet;
        }

        public bool GetLedColorSpeed(ref int nRed, ref int nGreen, ref int nBlue, ref int nSpeed)
        {
            bool bRet = false;

            try
            {
                if (m_objSingleCtrl != null)
                {
                    bRet = m_objSingleCtrl.GetLedColorSpeed(ref nRed, ref nGreen, ref nBlue, ref nSpeed);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[GetLedColorSpeed]:{0}", ex);
            }

            return bRet;
        }

        public bool SetApDriverLoadLedColorSpeed(int nApRed, int nApGreen, int nApBlue, int nApSpeed, int nDriverRed, int nDriverGreen, int nDriverBlue, int nDriverSpeed)
        {
            bool bRet = false;

            try
            {
                if (m_objSingleCtrl != null)
                {
                    bRet = m_objSingleCtrl.SetApDriverLoadLedColorSpeed(nApRed, nApGreen, nApBlue, nApSpeed, nDriverRed, nDriverGreen, nDriverBlue, nDriverSpeed);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[SetApDriverLoadLedColorSpeed]:{0}", ex);
            }

            return bRet;
        }

        public bool GetApDriverLoadLedColorSpeed(ref int nApRed, ref int nApGreen, ref int nApBlue, ref int nApSpeed, ref int nDriverRed, ref int nDriverGreen, ref int nDriverBlue, ref int nDriverSpeed)
        {
            bool bRet = false;

            try
            {
                if (m_objSingleCtrl != null)
                {
                    bRet = m_objSingleCtrl.GetApDriverLoadLedColorSpeed(ref nApRed, ref nApGreen, ref nApBlue, ref nApSpeed, ref nDriverRed, ref nDriverGreen, ref nDriverBlue, ref nDriverSpeed);
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("[GetApDriverLoadLedColorSpeed]:{0}", ex);
            }

            return bRet;
        }

        /// <summary>
        /// These feature getters and setters return false without a controller; otherwise they
        /// return the controller's result.
        /// </summary>
        public bool GetEnable4kp144(ref bool bIsEnable)
        {
            bool bRet = false;
            if (m_objSingleCtrl == null)
            {
                return bRet;
            }
            return m_objSingleCtrl.GetEnable4kp144(ref bIsEnable);
        }

        public bool SetEnable4kp144(bool bIsEnable)
        {
            bool bRet = false;
            if (m_objSingleCtrl == null)
            {
                return bRet;
            }
            return m_objSingleCtrl.SetEnable4kp144(bIsEnable);
        }

        public bool GetDeviceLinkMode(ref bool bLinkMode)
        {
            bool bRet = false;
            if (m_objSingleCtrl == null)
            {
                return bRet;
            }
            return m_objSingleCtrl.GetDeviceLinkMode(ref bLinkMode);
        }

        public bool SetDeviceLinkMode(bool bLinkMode)
        {
            bool bRet = false;
            if (m_objSingleCtrl == null)
            {
                return bRet;
            }
            return m_objSingleCtrl.SetDeviceLinkMode(bLinkMode);
        }

        public bool GetIsDeviceSupportVRR(ref bool bSupport)
        {
            bool bRet = false;

            if (m_objSingleCtrl == null)
            {
                return bRet;
            }

            return m_objSingleCtrl.GetIsDeviceSupportVRR(ref bSupport);
        }
    }
}
