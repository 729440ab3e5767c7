/*
 * Base for a capture device in the control layer. It holds the device info and the current
 * device-state object, creates the sink and source graph masters, and on each UI refresh gathers
 * signal, frame rate, temperature, audio-in, network, copy protection and disk space into a set of
 * bit flags that it posts as events. InitDevice must run first: it creates the graph masters on a
 * worker thread and then enters BLANK_STATE, while UnInitDevice tears down timers, state and
 * masters. SendInfoUpdateUI drives each refresh through CheckSignalLock, the Refresh and Detect
 * helpers, CheckCopp, CheckPath and GetDiskFreeSpace. It can fall back to preview, or stop or
 * resume recording, streaming and timeshift work, when copy protection triggers or disk space runs
 * low or recovers. LED output goes through SetDeviceLEDStatus, which remembers the last accepted
 * status so that signal and warning updates cannot replace a shown failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Controllayer.ComInterop;
using Controllayer.GraphManagerParam;
using Controllayer.REGISTRY.STRUCTURE;
using Controllayer.REGISTRY.CONSTANCES;
using Controllayer.StateParam;
using Controllayer.CapDevice.State;
using Controllayer.CoppParam;
using Microsoft.Win32;
using InfoTracker;
using System.Net.NetworkInformation;


namespace Controllayer.CapDevice
{
    /// <summary>
    /// Class CCapDevice
    /// </summary>
    abstract partial class CCapDevice
    {
        #region Protected members
        /// <summary>
        /// Backing store for the read-only device properties below, such as names, PnP ID and
        /// capability flags; unHWInfo is filled in by InitGraphInterfaceCtrl from the sink master.
        /// </summary>
        protected AVER_DEVICE_INFO m_objDeviceInfo = new AVER_DEVICE_INFO();
        /// <summary>
        /// Current state object. It stays null until InitDevice enters BLANK_STATE. DeviceAction,
        /// DeviceState, IsRingBuffer and CheckCopp fall back to defaults while it is null, but
        /// CheckPath and SendInfoUpdateUI read it directly, so they need InitDevice to have
        /// succeeded first.
        /// </summary>
        protected CDeviceState m_objState;

        protected DeviceState m_ePreState = DeviceState.BLANK_STATE;

        protected bool m_bNetWorkUp = true;

        protected bool m_bIsPauseCheckGraph = false;
        /// <summary>
        /// UnInitDevice disposes these two check timers and sets them to null; the network and
        /// multi-stream timers are stopped there through FiredNetStatusTimer and
        /// FiredMultiStreamStatusTimer instead.
        /// </summary>
        protected Timer m_timerCheckGraph = null;
        protected Timer m_timerCheckSbeGraph = null;
        protected Timer m_timerCheckStreamStatus = null;
        protected Timer m_timerCheckNetWorkUp = null;
        protected Timer m_timerCheckMultiStreamState = null;
        protected bool m_bIsCreateSampleMicGraph = false;

        /// <summary>
        /// Holds the active profile. updateBitRate handles PREVIEW_PARAM, STREAM_PARAM and
        /// RECORD_PARAM, and CheckPath casts it to STREAM_PARAM whenever the state is STREAM_STATE,
        /// so in that state it must hold a STREAM_PARAM.
        /// </summary>
        protected object m_objProfile = null;

        protected bool m_bPreDeviceStateIsStreamState = false;

        protected object m_objlocker = new object();

        protected AutoResetEvent m_autoEvent = new AutoResetEvent(false);

        /// <summary>
        /// Records whether COPP was initialised and whether its session was started, so CheckCopp
        /// performs each step only until it succeeds once.
        /// </summary>
        protected COPP_PARAM m_objCoppParam = new COPP_PARAM();

        protected GraphManagerLib.CSharpCOPPCrlData m_objCOPPCtrlParam;

        /// <summary>
        /// Nonzero result code from ChangeAction that CheckPath may store; it is read and written
        /// through lOccupiedErrorCode.
        /// </summary>
        protected long m_lOccupiedErrorCode = 0;

        protected bool m_bIsAutoColorRange = true;

        protected uint m_unPipeID = 0;
        protected CAudioCtrlManager m_objAudioCtrlManager = null;

        /// <summary>
        /// Created by InitGraphInterfaceCtrl. UnInitDevice uninitialises the sink and single
        /// masters.
        /// </summary>
        protected CSinkMaster m_objSinkCtrl;
        protected CSourceMaster m_objSrcCtrl;
        protected CSingleMaster m_objSingleCtrl;

        /// <summary>
        /// Preview parameters handed to StartPreviewMode whenever CheckPath or SendInfoUpdateUI
        /// drops back to preview.
        /// </summary>
        protected PREVIEW_PARAM m_PreviewParam;
        #endregion

        #region Protected For Timeshift

        /// <summary>
        /// When true, SendInfoUpdateUI pushes only the no-signal LED status; when false, it maps
        /// every refresh result to an LED status.
        /// </summary>
        protected bool m_bIsPIPMode = true;

        #endregion


        #region Protected For LiveEditing

        protected bool m_bIsLive = true;

        protected int m_nPreviousSourceColorInfo = -1;

        #endregion

        #region PIP

        protected PIP_SLAVE_INFO m_objPIPInfo = new PIP_SLAVE_INFO() ;

        protected IntPtr m_pEVRWndhandle = IntPtr.Zero;
        protected IntPtr m_pSrcWndHandle = IntPtr.Zero;

        #endregion

        #region Private members
        private bool m_bCanRunCheckTimer = true;
        private Timer m_timerRebuildGraph = null;

        /// <summary>
        /// Last LED status that LEDManager accepted. New requests are compared against it to skip
        /// repeats and to keep record, stream and live-editing failures on display.
        /// </summary>
        private AVLED_STATUS m_eOldLEDStatus = AVLED_STATUS.AVLED_STATUS_POWER_ON;

        private bool m_bIsFtlMode = false;
        #endregion

        #region Public members

        /// <summary>
        /// Sets nVideoBitrate on the objUserProfile of whichever of the three profile types
        /// m_objProfile holds. A null profile or any other type is left alone, and any exception is
        /// swallowed, so the caller never sees a failure.
        /// </summary>
        public void updateBitRate(int nVideoBitRate)
        {
            try
            {
                if (null == m_objProfile)
                {
                    return;
                }

                if (m_objProfile is PREVIEW_PARAM)
                {
                    PREVIEW_PARAM PARAM = (PREVIEW_PARAM)m_objProfile;
                    if (PARAM.objUserProfile.nVideoBitrate != nVideoBitRate)
                    {
                        PARAM.objUserProfile.nVideoBitrate = nVideoBitRate;
                    }
                }
                else if (m_objProfile is STREAM_PARAM)
                {
                    STREAM_PARAM PARAM = (STREAM_PARAM)m_objProfile;
                    if (PARAM.objUserProfile.nVideoBitrate != nVideoBitRate)
                    {
                        PARAM.objUserProfile.nVideoBitrate = nVideoBitRate;
                    }
                }
                else if (m_objProfile is RECORD_PARAM)
                {
                    RECORD_PARAM PARAM = (RECORD_PARAM)m_objProfile;
                    if (PARAM.objUserProfile.nVideoBitrate != nVideoBitRate)
                    {
                        PARAM.objUserProfile.nVideoBitrate = nVideoBitRate;
                    }
                }
            }
            catch
            {
                return;
            }
            return;
        }

        public long lOccupiedErrorCode
        {
            get { return m_lOccupiedErrorCode; }
            set { m_lOccupiedErrorCode = value; }
        }
        public bool IsPIPMode { get { return m_bIsPIPMode; } }
        public bool IsLive { get { return m_bIsLive; } }

        public string DeviceName
        {
            get
            {
                return m_objDeviceInfo.strDeviceName;
            }
        }
        public string DisplayName
        {
            get
            {
                return m_objDeviceInfo.strDisplayName;
            }
        }
        public string DriverName
        {
            get
            {
                return m_objDeviceInfo.strDriverName;
            }
        }
        public bool bIsInListWebcam
        {
            get
            {
                return m_objDeviceInfo.bIsInListWebcam;
            }
        }
        public bool bNotSupportSingle
        {
            get
            {
                return m_objDeviceInfo.bNotSupportSingle;
            }
        }
        public string PnpID
        {
            get
            {
                return m_objDeviceInfo.strPnpID;
            }
        }
        public UInt32 HWInfo
        {
            get
            {
                return m_objDeviceInfo.unHWInfo;
            }
        }
        public bool IsScreenCapture
        {
            get
            {
                return m_objDeviceInfo.bIsScreenCapture; 
            }
        }
        public bool IsAVerCapDevice
        {
            get
            {
                return m_objDeviceInfo.bIsAVerCapDevice;
            }
        }
        public bool IsAudioCapDevice
        {
            get
            {
                return m_objDeviceInfo.bIsAudioCapDevice;
            }
        }

        /// <summary>
        /// Without a state object the device reports STOP here and NULL_STATE below.
        /// </summary>
        public DeviceAction DeviceAction
        {
            get
            {
                if (m_objState != null)
                {
                    return m_objState.GetAction;
                }

                return DeviceAction.STOP;
            }
        }
        public DeviceState DeviceState
        {
            get
            {
                if (m_objState != null)
                {
                    return m_objState.State;
                }

                return DeviceState.NULL_STATE;
            }
        }
        public bool IsRingBuffer
        {
            get
            {
                if (m_objState != null)
                {
                    // For the two live-editing states the state object must be a
                    // CDStateLiveEditing for the cast to succeed; every other state, or no state
                    // at all, reports no ring buffer.
                    if (m_objState.State == DeviceState.LIVE_EDITING_STATE ||
                       m_objState.State == DeviceState.LIVE_EDITING_LIVE_STATE)
                    {
                            CDStateLiveEditing objLiveEditingDVR = (CDStateLiveEditing)m_objState;
                            return objLiveEditingDVR.RingBuffer;
                    }
                }

                return false;
            }
        }

        public bool IsAutoColorRange
        {
            get { return m_bIsAutoColorRange; }
            set { m_bIsAutoColorRange = value; }
        }

        public int PreviousSourceColorInfo
        {
            get { return m_nPreviousSourceColorInfo; }
            set { m_nPreviousSourceColorInfo = value; }
        }

        public PIP_SLAVE_INFO PIPInfo
        {
            get { return m_objPIPInfo; }
            set { m_objPIPInfo = value; }
        }
        public IntPtr EVRWindow
        {
            get { return m_pEVRWndhandle; }
        }
        public IntPtr SrcWindow
        {
            get { return m_pSrcWndHandle; }
        }

        public UInt32 PipeID
        {
            get { return m_unPipeID; }
            set { m_unPipeID = value; }
        }

        public CAudioCtrlManager AudioCtrlManager
        {
            // Write-only: the manager is stored for use by the device and cannot be read back
            // through this property.
            set { m_objAudioCtrlManager = value; }

        }

        public CSinkMaster PipeSinkGraph
        {
            get { return m_objSinkCtrl; }
        }
        public CSourceMaster PipeSourceGraph
        {
            get { return m_objSrcCtrl; }
        }
        public CSingleMaster PipeSingleGraph
        {
            get { return m_objSingleCtrl; }
        }

        /// <summary>
        /// Mirrors whether StopAudioManual last switched merged audio off. Setting it directly
        /// changes the value StopAudioManual compares against, so a later call with the same value
        /// does nothing.
        /// </summary>
        public bool IsStopAudioManual
        {
            get { return m_bStopAudioManual; }
            set { m_bStopAudioManual = value;}
        }

        protected bool m_bStopAudioManual = false;

        #endregion

        #region Public operations

        /// <summary>
        /// Base name; derived classes override it to return their own class name.
        /// </summary>
        public virtual string ClassName()
        {
            return "CCapDevice";
        }

        #region Constructor/Destructor

        /// <summary>
        /// Only logs entry and exit. Graph masters and state are set up later by InitDevice.
        /// </summary>
        public CCapDevice()
        {
            CAVerDebug.Log("+");
            CAVerDebug.Log("-");
        }

        #endregion

        #region Init/UnInit for events
        /// <summary>
        /// Initialised lazily by SetDeviceLEDStatus, once the control layer reports a nonempty
        /// UnID.
        /// </summary>
        protected LEDManager m_objLEDMgr = new LEDManager();

        /// <summary>
        /// These instance fields keep one delegate object for each static callback referenced for
        /// as long as the device object lives.
        /// </summary>
        public PIPVideoCallback delegatePIPVideoCallback = new PIPVideoCallback(AVerPIPVideoCallback);

        public PIPAudioCallback delegatePIPAudioCallback = new PIPAudioCallback(AVerPIPAudioCallback);

        /// <summary>
        /// Static, so it needs no device instance. It forwards a PIP video frame, tagged with the
        /// source display name, to the control layer singleton for merging and returns that call's
        /// result.
        /// </summary>
        public static bool AVerPIPVideoCallback(string strDisplayName, GraphManagerLib.AV_VIDEO_STREAM objVideoInfo, IntPtr pData)
        {
            return CControllayer.Singleton.MergePIPVideo(strDisplayName, objVideoInfo, pData);
        }

        /// <summary>
        /// Audio counterpart of the video callback; it passes the stream info and display name to
        /// MergePIPAudio.
        /// </summary>
        public static bool AVerPIPAudioCallback(string strDisplayName, GraphManagerLib.AV_AUDIO_STREAM objAudioInfo)
        {
            return CControllayer.Singleton.MergePIPAudio(strDisplayName, objAudioInfo);
        }

        /// <summary>
        /// Graph masters must exist before the first state change, so their creation comes first
        /// and a failure stops here.
        /// </summary>
        public virtual bool InitDevice()
        {
            CAVerDebug.Log("+");

            bool bRet = false;

            bRet = InitGraphInterfaceCtrl();
            if (bRet == false)
            {
                CAVerDebug.Log("InitGraphInterfaceCtrl is fail.");
                return bRet;
            }

            // A repeated call keeps the existing state, so only the masters are recreated; the
            // result is then the master creation result alone.
            if (null == m_objState)
            {
                bRet = ChangeState(DeviceState.BLANK_STATE, null);
            }

            CAVerDebug.Log("- return={0}",bRet);

            return bRet;
        }

		/// <summary>
		/// Teardown runs in this order: check timers, network and multi-stream timers, the state
		/// object, then the sink and single masters. The return value is UninitState's result, and
		/// master uninitialise failures are only logged. An exception thrown before UninitState is
		/// logged and leaves the result false.
		/// </summary>
		public virtual bool UnInitDevice()
		{
            bool bRet = false;
			try
            {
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

                FiredNetStatusTimer(false);

                FiredMultiStreamStatusTimer(false, null);

                bRet = UninitState();

                if (m_objSinkCtrl != null)
                {
                    if (!m_objSinkCtrl.UnInitialize())
                    {
                        CAVerDebug.Log("SinkGraphCtrl UnInitialize is Fail.");
                    }
                }

                if (m_objSingleCtrl != null)
                {
                    if (!m_objSingleCtrl.UnInitialize())
                    {
                        CAVerDebug.Log("SinkGraphCtrl UnInitialize is Fail.");
                    }
                }
            }
			catch (System.Exception ex)
			{
                CAVerDebug.Log("exception", ex.Message);
			}

            CAVerDebug.Log("- return={0}",bRet);

			return bRet;
		}

        /// <summary>
        /// Creates both masters on a new thread and blocks on Join, so the caller sees the lambda's
        /// outcome through the captured bRet. The sink comes first because CSourceMaster is built
        /// from the HWInfo the sink reports. If the sink fails, the method returns false and the
        /// source master keeps whatever value it had before.
        /// </summary>
        protected virtual bool InitGraphInterfaceCtrl()
        {
            bool bRet = false;
            
            Thread thr = new Thread(new ParameterizedThreadStart((object o) =>
              {
                  //[Sink Graphmaster]
                  if (m_objSinkCtrl != null)
                  {
                      m_objSinkCtrl = null;
                  }

                  m_objSinkCtrl = new CSinkMaster(DeviceName, DisplayName, PnpID);
                  bRet = m_objSinkCtrl.CoCreateInstance();
                  if (bRet == false)
                  {
                      CAVerDebug.Log("CoCreateInstance for SinkGraph is Fail.");

                      return;
                  }

                  // Copied here so that the HWInfo property, read on the next step, returns the
                  // sink's value.
                  m_objDeviceInfo.unHWInfo = m_objSinkCtrl.HWInfo;

                  //[Source GraphMaster]
                  if (m_objSrcCtrl != null)
                  {
                      m_objSrcCtrl = null;
                  }

                  m_objSrcCtrl = new CSourceMaster(HWInfo);
                  bRet = m_objSrcCtrl.CoCreateInstance();
                  if (bRet == false)
                  {
                      CAVerDebug.Log("CoCreateInstance for SourceGraph is Fail.");
                      return;
                  }

                  return;
              }));

            thr.Start();
            thr.Join();

            return bRet;
        }
        #endregion

        #endregion

        /// <summary>
        /// Check whether the video information holds a usable size and frame rate.
        /// </summary>
        protected bool IsVideoInfoCanUse(VIDEO_INFO objVideoInfo)
        {
            // Any width, height or frame rate of zero or below fails; for example, 1920x1080 at 0
            // fps returns false.
            bool bRet = true;
            if (0 >= objVideoInfo.lWidth || 0 >= objVideoInfo.lHeight || 0 >= objVideoInfo.lFrameRate)
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Decide to rebuild graph or not.
        /// </summary>        
        /// <returns></returns>
        private bool IsRebuildGraph()
        {
            // Failed reads are only logged. The structures and counters they should fill keep
            // their default values and are still compared below.
            bool bRet = false;
            VIDEO_INFO objVideoInfo = new VIDEO_INFO();
            VIDEO_INFO objPreviousVideoInfo = new VIDEO_INFO();
            uint unAudioSampleRate = 0;
            uint unPreviousAudioSampleRate = 0;

            uint unAudioChannel = 0;
            uint unPreviousAudioChannel = 0;

            uint unAudioBit = 0;
            uint unPreviousAudioBit = 0;

            bool bIsDolby = false;
            bool bIsAudioDisable = false;

            //Video
            bRet = GetVideoInfo(ref objVideoInfo);
            if (bRet == false)
            {
                CAVerDebug.Log("GetVideoInfo is Fail.");
            }

            bRet = GetPreviousVideoInfo(ref objPreviousVideoInfo);
            if (bRet == false)
            {
                CAVerDebug.Log("GetPreviousVideoInfo is Fail.");
            }

            //Audio
            bRet = GetAudioSampleRate(ref unAudioSampleRate, ref unAudioChannel, ref unAudioBit, ref bIsDolby);
            if (bRet == false)
            {
                CAVerDebug.Log("GetAudioSampleRate is Fail.");
            }

            bRet = GetPreviousAudioSampleRate(ref unPreviousAudioSampleRate, ref unPreviousAudioChannel, ref unPreviousAudioBit, ref bIsAudioDisable);
            if (bRet == false)
            {
                CAVerDebug.Log("GetPreviousAudioSampleRate is Fail.");
            }

            //Check
            if (objVideoInfo.lWidth<0 || objVideoInfo.lHeight<0)
            {
                CAVerDebug.Log("VideoWidth or VideoHeight is Fail. VideoWidth = {0} , VideoHeight = {1}",objVideoInfo.lWidth, objVideoInfo.lHeight);
            }

            CAVerDebug.Log("Video_Width = {0} , Video_Height = {1} , Video_Progressive = {2} , Video_FrameRate = {3} , Video_SignalStatus = {4} , Video_ColorInfo = {5} , Video_AudioSampleRate = {6}, bHdr = {7}",
                objVideoInfo.lWidth.ToString(),
                objVideoInfo.lHeight.ToString(),
                objVideoInfo.bProgressive.ToString(),
                objVideoInfo.lFrameRate.ToString(),
                objVideoInfo.lSignalStatus.ToString(),
                objVideoInfo.nColorInfo.ToString(),
                unAudioSampleRate.ToString(),
                objVideoInfo.bHdr.ToString());

            CAVerDebug.Log("PreviousVideo_Width = {0} , PreviousVideo_Height = {1} , PreviousVideo_Progressive = {2} , PreviousVideo_FrameRate = {3} , PreviousVideo_SignalStatus = {4} , PreviousVideo_ColorInfo = {5} , PreviousVideo_AudioSampleRate = {6}, PreviousHdr = {7}",
                objPreviousVideoInfo.lWidth.ToString(),
                objPreviousVideoInfo.lHeight.ToString(),
                objPreviousVideoInfo.bProgressive.ToString(),
                objPreviousVideoInfo.lFrameRate.ToString(),
                objPreviousVideoInfo.lSignalStatus.ToString(),
                objPreviousVideoInfo.nColorInfo.ToString(),
                unPreviousAudioSampleRate.ToString(),
                objPreviousVideoInfo.bHdr.ToString());


            // An unusable current format returns false at once, so in that case even an audio rate
            // change cannot trigger a rebuild.
            if (IsVideoInfoCanUse(objVideoInfo) == false)
            {
                return false;
            }

            // A difference in size, scan type, frame rate, colour info, HDR or VRR counts as a
            // format change and posts SOURCE_INFO_CHANGE.
            if (objVideoInfo.lWidth != objPreviousVideoInfo.lWidth ||
                objVideoInfo.lHeight != objPreviousVideoInfo.lHeight ||
                objVideoInfo.bProgressive != objPreviousVideoInfo.bProgressive ||
                objVideoInfo.lFrameRate != objPreviousVideoInfo.lFrameRate ||
                objVideoInfo.nColorInfo != objPreviousVideoInfo.nColorInfo ||
                objVideoInfo.bHdr != objPreviousVideoInfo.bHdr||
                objVideoInfo.bVrr != objPreviousVideoInfo.bVrr)
            {
                CAVerDebug.Log("{0}, {1}, {2}, {3}, {4}, {5}",
                    (objVideoInfo.lWidth != objPreviousVideoInfo.lWidth),
                    (objVideoInfo.lHeight != objPreviousVideoInfo.lHeight),
                    (objVideoInfo.bProgressive != objPreviousVideoInfo.bProgressive),
                    (objVideoInfo.lFrameRate != objPreviousVideoInfo.lFrameRate),
                    (objVideoInfo.nColorInfo != objPreviousVideoInfo.nColorInfo),
                    (objVideoInfo.bHdr != objPreviousVideoInfo.bHdr));
                bRet = true;

                /* Source Info */
                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.SOURCE_INFO_CHANGE, null);
            }
            else
            {
                bRet = false;
            }

            // On devices whose features include a scaler, a video change alone never rebuilds,
            // although SOURCE_INFO_CHANGE has already been posted above.
            bool bHasScaler = CControllayer.Singleton.FeatureParser.GetDeviceInfo<bool>(DisplayName, CDeviceFeatureParser.DeviceFeature.HAS_SCALER);
            if (bHasScaler)
            {
                if (bRet)
                {
                    bRet = false;
                }
            }

            // A known, nonzero audio rate that differs from the previous one forces a rebuild
            // regardless of the scaler, for example 48000 after 44100. A rate of 0 is treated as
            // unknown and ignored.
            if (unAudioSampleRate > 0)
            {
                if (unAudioSampleRate != unPreviousAudioSampleRate)
                {
                    bRet = true;
                }
            }

            CAVerDebug.Log("+ bRet=>{0}",bRet);

            return bRet;
        }

        /// <summary>
        /// The base versions report no change; derived devices override them.
        /// </summary>
        protected virtual bool IsResolutionChange()
        {
            return false;
        }

        protected virtual bool IsAudioSamplerateChange()
        {
            return false;
        }

        protected virtual bool IsAudioDolbyChange()
        {
            return false;
        }

        /// <summary>
        /// Computes total and free space in MB for the volume of strPath and estimates the seconds
        /// left at the profile's data rate. It returns false when the disk query fails or when the
        /// profile yields no rate. When the SBE remaining-time query runs, its result becomes the
        /// return value.
        /// </summary>
        protected bool GetDiskFreeSpace(ref int nRemianSec,ref ulong unTotalMB, ref ulong unFreeMB, String strPath, CREG_USER_PROFILE objProfile, uint unBufferTime = 0)
        {
            bool bRet = false;
            ulong freeBytesAvailable = 0;
            ulong totalNumberOfBytes = 0;
            ulong totalNumberOfFreeBytes = 0;
            String driveLetter = strPath;
            try
            {
                // Reduces the path to its root so the query targets the volume. If
                // GetDirectoryRoot throws or returns empty, strPath is used unchanged.
                driveLetter = System.IO.Directory.GetDirectoryRoot(strPath);
                if (String.IsNullOrEmpty(driveLetter))
                {
                    driveLetter = strPath;
                }
            }
            catch (Exception exp)
            {
                CAVerDebug.Log(exp.Message);
            }

            bRet = CPlusHelp.GetDiskFreeSpaceEx(driveLetter, ref freeBytesAvailable, ref totalNumberOfBytes, ref totalNumberOfFreeBytes);
            if (bRet == false)
            {
                CAVerDebug.Log("GetDiskFreeSpaceEx is fail.");
                return bRet;
            }

            // Dividing bytes twice by DISK_BASE yields MB.
            unTotalMB = totalNumberOfBytes / ControllayerConstance.DISK_BASE / ControllayerConstance.DISK_BASE;
            unFreeMB = totalNumberOfFreeBytes / ControllayerConstance.DISK_BASE / ControllayerConstance.DISK_BASE;

            //Re-calculate remain free space time by profile.
            int nReaminTime = 0;
            float fByreOfSecFileSizeMB = 0;

            if (objProfile != null)
            {
                GARVIDEX_PROFILE_RECORD_FORMAT eFormat = objProfile.eFormat;
                if (eFormat == GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_TS
                    || eFormat == GARVIDEX_PROFILE_RECORD_FORMAT.PROFILE_RECORD_FORMAT_H264)
                {
                    int nVideoBit = objProfile.nVideoBitrate;
                    int nAudioBit = objProfile.nAudioBitrate;
                    // For TS and H.264 the per-second size is the summed bitrates divided by 8
                    // with integer division; for example, 8000 + 192 = 8192 gives 1024.
                    fByreOfSecFileSizeMB = (nVideoBit + nAudioBit) / (8) * 1f;
                }
                else
                {
                    // Other formats use the raw frame size. "1920x1080" splits at the "x" at index
                    // 4 into 1920 and 1080, giving 1920*1080*16 * 30 fps / DISK_BASE / 8. A
                    // resolution string without "x" makes Substring throw.
                    int nFrameRate = objProfile.nFPS;
                    String strResolution = objProfile.strResolution;
                    Int32 nIndex = strResolution.IndexOf("x");
                    uint unWidth = Convert.ToUInt32(strResolution.Substring(0, nIndex));
                    uint unHeight = Convert.ToUInt32(strResolution.Substring(nIndex + 1, strResolution.Length - nIndex - 1));
                    fByreOfSecFileSizeMB = (long)(unWidth * unHeight * 16) * nFrameRate / (float)ControllayerConstance.DISK_BASE / 8;
                }
            }
            if (fByreOfSecFileSizeMB > 0)
            {
                // 500 MB is held back, so with less than 500 MB free the estimate becomes
                // negative, which CheckPath treats as out of space. For example, 1500 MB free at a
                // rate of 1024 gives 1000*DISK_BASE/1024 seconds.
                nReaminTime = (int)(((long)unFreeMB-500)*ControllayerConstance.DISK_BASE / (fByreOfSecFileSizeMB));
            }
            int nBufferTime = 0;
            bool bCalcBuffertime = false;
            // For SBE graphs, unless a live-editing state reports a ring buffer, the SBE remaining
            // time replaces the disk-based estimate. This happens only when the estimate is at
            // least 600 seconds and the query succeeds.
            if (IsUseSbeGraph())
            {
                bool bRingBuffer = false;
                if (m_objState is CDStateLiveEditing)
                {
                    CDStateLiveEditing objInfo = (CDStateLiveEditing)m_objState;
                    bRingBuffer = objInfo.RingBuffer;
                }
                if (!bRingBuffer && nReaminTime >= 600)
                {
                    bRet = GetSbeRemainingTime(ref nBufferTime);
                    if (!bRet)
                    {
                        CAVerDebug.Log("GetSbeRemainingTime is fail.");
                    }
                    else
                    {
                        bCalcBuffertime = true;
                    }
                }
            }
             

            if (fByreOfSecFileSizeMB > 0)
            {
                if (bCalcBuffertime)
                {
                    nReaminTime = nBufferTime;
                }

                CAVerDebug.Log("Remain Time = {0}",nReaminTime.ToString());
                nRemianSec = nReaminTime;
            }
            else
            {
                CAVerDebug.Log("TSSDK doesn't support Timeshift settings is {0}", GetProfileString(objProfile));
                bRet = false;
            }
            
            return bRet;
        }

        /// <summary>
        /// Returns the text "null" for a missing profile so the log line can still be formatted.
        /// </summary>
        protected string GetProfileString(CREG_USER_PROFILE objProfile)
        {
            if (objProfile == null)
            {
                return "null";
            }

            return String.Format("Format = {0}, Resolution = {1}, FPS = {2}, VideoBitrate = {3}, AudioBitrate = {4}, AudioChannel = {5}",
                objProfile.eFormat, objProfile.strResolution, objProfile.nFPS, objProfile.nVideoBitrate, objProfile.nAudioBitrate, objProfile.nAudioChannel);
        }

        /// <summary>
        /// Acts only on a change. Stopping turns merged audio info and its callback off for this
        /// display name, resuming turns them back on, and the flag records the last request.
        /// </summary>
        protected virtual void StopAudioManual(bool bStop)
        {
            if (m_bStopAudioManual != bStop)
            {
                CAVerDebug.Log("StopAudioManual = {0}",bStop);
                CControllayer.Singleton.SetMergeAudioInfoAndCallback(DisplayName, (!bStop));

                m_bStopAudioManual = bStop;
            }
        }

        #region COPP

        // COPP of the source graph the device state has: initialised once, its session started once
        protected virtual ENUM_CHECK_COPP_ERR_CODE CheckCopp()
        {
            // A missing state or source master counts as COPP_OK, so devices without a source
            // graph never raise the COPP flag.
            CSourceMaster objSrcCtrl = (m_objState != null) ? m_objState.PipeSourceCtrl : null;
            if (objSrcCtrl == null)
            {
                return ENUM_CHECK_COPP_ERR_CODE.COPP_OK;
            }

            // A failed step leaves its flag false, so the next refresh tries it again; a step that
            // has succeeded is not repeated.
            if (!m_objCoppParam.bIsCoppInitialized)
            {
                m_objCoppParam.bIsCoppInitialized = objSrcCtrl.InitializeCopp();
                if (!m_objCoppParam.bIsCoppInitialized)
                {
                    return ENUM_CHECK_COPP_ERR_CODE.COPP_INITIALIZE_FAILED;
                }
            }

            if (!m_objCoppParam.bIsCoppSessionStarted)
            {
                m_objCoppParam.bIsCoppSessionStarted = objSrcCtrl.StartCoppSession();
                if (!m_objCoppParam.bIsCoppSessionStarted)
                {
                    return ENUM_CHECK_COPP_ERR_CODE.COPP_SESSION_FAILED;
                }
            }

            return ENUM_CHECK_COPP_ERR_CODE.COPP_OK;
        }

        /// <summary>
        /// The base handler logs and returns false, which SendInfoUpdateUI takes as unhandled: it
        /// sets the COPP bit and falls back to preview. An override that returns true suppresses
        /// both.
        /// </summary>
        protected virtual bool OnCheckCoppFailed(ENUM_CHECK_COPP_ERR_CODE eErrCode)
        {
            CAVerDebug.Log("CheckCopp failed, ErrCode = {0}", eErrCode);
            return false;
        }

        #endregion COPP

        #region LED

        /// <summary>
        /// Returns true without calling LEDManager when the requested status is already shown.
        /// </summary>
        protected bool SetDeviceLEDStatus(AVLED_STATUS eStatus, bool bIsSignalStatus = false, bool bIsWarningStatus = false)
        {
            if (bIsSignalStatus || bIsWarningStatus)
            {
                // a failure stays on the LED until the device state changes
                if (m_eOldLEDStatus == AVLED_STATUS.AVLED_ERROR_FAILED_RECORD ||
                    m_eOldLEDStatus == AVLED_STATUS.AVLED_ERROR_FAILED_STREAM ||
                    m_eOldLEDStatus == AVLED_STATUS.AVLED_ERROR_FAILED_LIVE_EDITING)
                {
                    return false;
                }
            }

            if (m_eOldLEDStatus == eStatus)
            {
                return true;
            }

            // The LED manager is initialised on first use, and only after a nonempty UnID exists.
            string strUnID = CControllayer.Singleton.UnID();
            if (!m_objLEDMgr.IsInitCompleted() && !string.IsNullOrEmpty(strUnID))
            {
                m_objLEDMgr.init(DisplayName, strUnID);
            }

            bool bRet = m_objLEDMgr.SetLEDStatus(eStatus);
            if (bRet)
            {
                // The status is stored only on success, so a failed write is retried on the next
                // call, even with the same status.
                m_eOldLEDStatus = eStatus;
            }

            CAVerDebug.Log("DisplayName = {0}, LEDStatus = {1}, return = {2}", DisplayName, eStatus, bRet);
            return bRet;
        }

        /// <summary>
        /// Maps a state and its success to an LED status. Record states give START_RECORD or
        /// FAILED_RECORD, stream gives START_STREAM or FAILED_STREAM, export gives
        /// EXPORT_LIVE_EDITING or FAILED_LIVE_EDITING, the two live-editing states give AP_READY or
        /// FAILED_LIVE_EDITING, and any other state gives AP_READY. For example, STREAM_STATE with
        /// bResult false gives FAILED_STREAM.
        /// </summary>
        protected bool SetDeviceLEDStatusByDeviceState(DeviceState eState, bool bResult = true, bool bIsSignalStatus = false, bool bIsWarningStatus = false)
        {
            AVLED_STATUS eStatus = AVLED_STATUS.AVLED_STATUS_AP_READY;
            switch (eState)
            {
                case DeviceState.RECORD_STATE:
                case DeviceState.TIMESHIFT_RECORD_STATE:
                case DeviceState.TIMESHIFT_LIVE_RECORD_STATE:
                    eStatus = bResult ? AVLED_STATUS.AVLED_STATUS_START_RECORD : AVLED_STATUS.AVLED_ERROR_FAILED_RECORD;
                    break;
                case DeviceState.STREAM_STATE:
                    eStatus = bResult ? AVLED_STATUS.AVLED_STATUS_START_STREAM : AVLED_STATUS.AVLED_ERROR_FAILED_STREAM;
                    break;
                case DeviceState.LIVE_EDITING_EXPORT_STATE:
                    eStatus = bResult ? AVLED_STATUS.AVLED_STATUS_EXPORT_LIVE_EDITING : AVLED_STATUS.AVLED_ERROR_FAILED_LIVE_EDITING;
                    break;
                case DeviceState.LIVE_EDITING_STATE:
                case DeviceState.LIVE_EDITING_LIVE_STATE:
                    eStatus = bResult ? AVLED_STATUS.AVLED_STATUS_AP_READY : AVLED_STATUS.AVLED_ERROR_FAILED_LIVE_EDITING;
                    break;
                default:
                    break;
            }

            return SetDeviceLEDStatus(eStatus, bIsSignalStatus, bIsWarningStatus);
        }

        #endregion LED

        //-----------------------------------gui-------------------------------------------
        /// <summary>
        /// update ui info
        /// </summary>
        protected virtual void SendInfoUpdateUI(String strFilePath, CREG_USER_PROFILE objRegProFile)
        {
            // Each condition sets 1 << its CALLBACK_BIT_FLAG value, and the finished set is posted
            // as GRAPH_INFO for this display name at the end. The helpers called along the way
            // post their own events.
            uint unCallbackBitFlag = 0;

            if (m_timerRebuildGraph != null)
            {
                unCallbackBitFlag = (unCallbackBitFlag | (1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_IS_EXIT_RECORD));
            }

            // CheckSignalLock supplies the format-change and no-signal bits and also posts
            // SIGNAL_INFO.
            unCallbackBitFlag = CheckSignalLock();

            RefreshRealTimeFPS();

            RefreshTemperature();

            DetectAudioIn();

            bool bConnectStatus = IsNetWorkUp();

            if (bConnectStatus == false)
            {
                unCallbackBitFlag = (unCallbackBitFlag | (1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_IS_NOT_NETWORK));
            }

            bool bHDCPResult = false, bCOPPResult = false;

            // A COPP failure that OnCheckCoppFailed does not handle sets the COPP bit and later
            // forces preview.
            ENUM_CHECK_COPP_ERR_CODE bRet = CheckCopp();
            if (ENUM_CHECK_COPP_ERR_CODE.COPP_OK != bRet && !OnCheckCoppFailed(bRet))
            {
                bCOPPResult = true;

                unCallbackBitFlag = unCallbackBitFlag | (1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_COPP);
            }

            // Copy protection reported by the source sets the HDCP bit and also forces preview.
            if (GetCopyProtection())
            {
                unCallbackBitFlag |= 1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_HDCP;
                bHDCPResult = true;
            }
            CAVerDebug.Log("GetCopyProtection = {0}", bHDCPResult.ToString());

            int nFreeSpaceSecTime = 0;

            // CheckPath adds path and space bits and reports the remaining seconds through
            // nFreeSpaceSecTime. That value stays 0 when the path is missing or the space query
            // fails, which then counts as no space below.
            unCallbackBitFlag |= CheckPath(strFilePath, objRegProFile, ref nFreeSpaceSecTime);

            // Both checks can fire in one pass, in which case StartPreviewMode runs twice with the
            // same parameters.
            if (bHDCPResult)
            {
                CAVerDebug.Log("bHDCPResult+");
                StartPreviewMode(m_PreviewParam);
                CAVerDebug.Log("bHDCPResult-");
            }

            if (bCOPPResult)
            {
                CAVerDebug.Log("bCOPPResult+");
                StartPreviewMode(m_PreviewParam);
                CAVerDebug.Log("bCOPPResult-");
            }


            // 0 seconds means no space, 1 to 900 means running out, and more than 900 means
            // enough; for example, 600 seconds gives IS_RUNNING_OUT_STATE.
            FreeSpaceStte eFreeState = FreeSpaceStte.NULL_STATE;
            if (nFreeSpaceSecTime <= 900 && nFreeSpaceSecTime >= 0)
            {
                if (nFreeSpaceSecTime == 0)
                {
                    eFreeState = FreeSpaceStte.NO_SPACE_STATE;
                }
                else
                {
                    eFreeState = FreeSpaceStte.IS_RUNNING_OUT_STATE;
                }
            }
            else
            {
                eFreeState = FreeSpaceStte.ENOUGH_SPACE_STATE;
            }

            // CheckLEDStatus reduces the bits, current state and space level to a single LED
            // status.
            AVLED_STATUS eLEDStatus = CheckLEDStatus(unCallbackBitFlag, m_objState.State, eFreeState);

            //This is for UI page0 = Error:No Signal
            if (m_bIsPIPMode)
            {
                if (AVLED_STATUS.AVLED_ERROR_NO_SIGNAL == eLEDStatus)
                {
                    SetDeviceLEDStatus(AVLED_STATUS.AVLED_ERROR_NO_SIGNAL, true, false);
                }
            }
            else
            {
                // HDCP, no driver, no memory card and live-editing failure leave the LED unchanged
                // here. Space and network statuses go out as warnings and no signal as a signal
                // status, so none of them replaces a shown record, stream or live-editing failure.
                // AP_READY restores the state-based status in the same guarded way.
                switch (eLEDStatus)
                {
                    case AVLED_STATUS.AVLED_ERROR_HDCP:
                        break;
                    case AVLED_STATUS.AVLED_ERROR_NO_DRIVER:
                        break;
                    case AVLED_STATUS.AVLED_ERROR_NO_MEMCARD:
                        break;
                    case AVLED_STATUS.AVLED_ERROR_FAILED_LIVE_EDITING:
                        break;
                    case AVLED_STATUS.AVLED_ERROR_NO_SPACE:
                    case AVLED_STATUS.AVLED_WARNING_NO_SPACE:
                    case AVLED_STATUS.AVLED_ERROR_NO_NETWORK:
                        SetDeviceLEDStatus(eLEDStatus, false, true);
                        break;
                    case AVLED_STATUS.AVLED_ERROR_FAILED_RECORD:
                    case AVLED_STATUS.AVLED_ERROR_FAILED_STREAM:
                        SetDeviceLEDStatus(eLEDStatus, false);
                        break;
                    case AVLED_STATUS.AVLED_ERROR_NO_SIGNAL:
                        SetDeviceLEDStatus(eLEDStatus, true);
                        break;
                    case AVLED_STATUS.AVLED_STATUS_AP_READY:
                        SetDeviceLEDStatusByDeviceState(m_objState.State, true, true, false);
                        break;
                    default:
                        break;
                }
            }

            Dictionary<string, uint> dicData = new Dictionary<string, uint>();
            dicData.Add(DisplayName, unCallbackBitFlag);
            CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.GRAPH_INFO, dicData);
        }

		/// <summary>
        /// Check signal lock.
		/// </summary>
        /// <returns></returns>
		protected virtual uint CheckSignalLock()
		{
            // Returns 0 and posts nothing if the original video info cannot be read.
            uint unCallbackBitFlag = 0;
			VIDEO_INFO objVideoInfo = new VIDEO_INFO();
			AUDIO_INFO objAudioInfo = new AUDIO_INFO();

            bool bRet = GetOriginalVideoInfo(ref objVideoInfo);
			if (bRet == false)
			{
				CAVerDebug.Log("GetOriginalVideoInfo is fail.");

                return 0;
			}

			// Format change and no signal each set their bit and mute merged audio; any other
			// status unmutes it, and StopAudioManual ignores repeated requests.
			if (objVideoInfo.lSignalStatus == (int)ControllayerConstance.CONST_SIGNAL_STATUS.FORMAT_CHANGE)
            {
                unCallbackBitFlag = unCallbackBitFlag | (1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_FORMAT_CHANGE);

                StopAudioManual(true);
            }
			else if (objVideoInfo.lSignalStatus == (int)ControllayerConstance.CONST_SIGNAL_STATUS.NO_SIGNAL)
            {
                unCallbackBitFlag = unCallbackBitFlag | (1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_NO_SIGNAL);
                StopAudioManual(true);
            }
            else
            {
                StopAudioManual(false);

            }

            //for audio format info
            try
            {
                // Failures and exceptions here are ignored, so the posted audio part holds
                // whatever GetAudioSampleRate left in it, or its defaults.
                bRet = GetAudioSampleRate(ref objAudioInfo);
            }
            catch
            {
            }

            Dictionary<string, INPUTE_INFO> dicData_INPUTE_INFO = new Dictionary<string, INPUTE_INFO>();
            INPUTE_INFO objInputInfo = new INPUTE_INFO();
            objInputInfo.videoInfo = objVideoInfo;
            objInputInfo.audioInfo = objAudioInfo;
            dicData_INPUTE_INFO.Add(DisplayName, objInputInfo);

            // SIGNAL_INFO carries the video and audio info keyed by display name and is posted
            // even when the audio read failed.
            CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.SIGNAL_INFO, dicData_INPUTE_INFO);

            return unCallbackBitFlag;
		}

        /// <summary>
        /// The base class has no temperature source, so RefreshTemperature posts nothing unless a
        /// derived class overrides this.
        /// </summary>
        public virtual bool GetCallbackTemperature(ref int nTemperature)
        {
            return false;
        }

        /// <summary>
        /// Reads the frame rate from the sink master; returns false when no sink master exists.
        /// </summary>
        public virtual bool GetCallbackFrameRate(ref float fFps)
        {
            bool bRet = false;
            if (m_objSinkCtrl != null)
            {
                bRet = m_objSinkCtrl.GetCallbackFrameRate(ref fFps);
            }
            return bRet;
        }

		/// <summary>
        /// Refresh temperature information.
		/// </summary>
		protected virtual void RefreshTemperature()
		{
			int nTemperature = 0;

            bool bRet = GetCallbackTemperature(ref nTemperature);
            if (bRet == false)
			{
                CAVerDebug.Log("GetCallbackTemperature failed.");

				return;
			}

            Dictionary<string, int> dicData = new Dictionary<string, int>();
            dicData.Add(DisplayName, nTemperature);

            CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.HW_TEMPERATURE, dicData);
		}

		/// <summary>
        /// Refresh real time frame rate information.
		/// </summary>
		protected virtual void RefreshRealTimeFPS()
		{
			float fFPS = 0;

			bool bRet = GetCallbackFrameRate(ref fFPS);
			if (bRet == false)
			{
				CAVerDebug.Log("GetCallbackFrameRate failed.");
			}

            // Only a rate that was read successfully and is not negative is posted as
            // REALTIME_FPS.
            if (bRet)
            {
                try
                {
                    float fFPS_Result = (float)Convert.ToDouble(fFPS);


                    if (fFPS_Result < 0) return;

                    CAVerDebug.Log("[TestFps2] fps={0} device = {1}", fFPS, DeviceName);
                    Dictionary<string, float> dicData = new Dictionary<string, float>();
                    dicData.Add(DisplayName, fFPS);

                    CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.REALTIME_FPS, dicData);
                }
                catch (Exception)
                {
                }
            }
		}

        /// <summary>
        /// Refresh audio device information.
        /// </summary>
        protected virtual void DetectAudioIn()
        {
            UInt32 unAudioResult = 0;

            // A failed check is only logged; REFRESH_AUDIO_IN is still posted, then with a result
            // of 0.
            bool bRet = CheckAudioInDevice(ref unAudioResult);
            if (bRet == false)
            {
                CAVerDebug.Log("CheckAudioInDevice failed.");
            }

            Dictionary<string, uint> dicData = new Dictionary<string, uint>();
            dicData.Add(DisplayName, unAudioResult);

            CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.REFRESH_AUDIO_IN, dicData);
        }

        /// <summary>
        /// SDD platform to check the remaining free space and do something in different state.
        /// </summary>
        /// <returns></returns>
        protected virtual uint CheckPath(String strFilePath, CREG_USER_PROFILE objRegProFile,ref int nFreeSpaceSecTime)
        {
            // Returns path and space bits and reports the remaining seconds, clamped at 0, through
            // nFreeSpaceSecTime. Depending on the state it may also switch to preview, stop a
            // stream backup, end a timeshift recording, or resume paused live-editing and
            // timeshift graphs.
            bool bRet = false;
            uint unCallbackBitFlag = 0;

            //Check directory exist or not.
            if (!Directory.Exists(strFilePath))
            {
                // A missing folder ends recording, or a stream that is dumping to file, by
                // switching to preview. The STREAM_PARAM cast runs only in STREAM_STATE because of
                // the && short-circuit. No RECORD_INFO is posted in this branch.
                if (m_objState.State == DeviceState.RECORD_STATE ||
                   (m_objState.State == DeviceState.STREAM_STATE && ((STREAM_PARAM)m_objProfile).bIsDump))
                {
                    bRet = StartPreviewMode(m_PreviewParam);
                    if (!bRet)
                    {
                        CAVerDebug.Log("StartPreviewMode is fail.");
                    }
                }
                unCallbackBitFlag |= 1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_NO_TARGET_PATH;
            }
            else
            {
                int nFreeSpaceSec = 0;
                ulong unTotalSizeMB = 0;
                ulong unFreeSizeMB = 0;

                // A failed space query returns no bits and leaves nFreeSpaceSecTime unchanged.
                bRet = GetDiskFreeSpace(ref nFreeSpaceSec, ref unTotalSizeMB, ref unFreeSizeMB, strFilePath, objRegProFile); //Return true: can get remain free space.
                if (bRet == false)
                {
                    CAVerDebug.Log("GetDiskFreeSpace is fail.");
                    return 0;
                }

                // The estimate is negative when less than 500 MB is free; it is clamped to 0 and
                // the exit-record bit is set. Record drops to preview, stream stops its backup,
                // timeshift recording is ended, and export posts NO_ENOUGH_SPACE.
                if (nFreeSpaceSec < 0) //<<<<<<If lack of free disk space.>>>>>>>>>
                {
                    nFreeSpaceSec = 0;
                    unCallbackBitFlag |= 1 << (int)CALLBACK_BIT_FLAG.BIT_FLAG_IS_EXIT_RECORD;

                    if (m_objState.State == DeviceState.RECORD_STATE)
                    {
                        bRet = StartPreviewMode(m_PreviewParam);
                        if (!bRet)
                        {
                            CAVerDebug.Log("StartPreviewMode is fail.");
                        }
                    }
                    else if (m_objState.State == DeviceState.STREAM_STATE)
                    {
                        bRet = StopStreamBackUp();
                        if (!bRet)
                        {
                            CAVerDebug.Log("StopStreamBackUp is fail.");
                        }
                    }
                    else if (m_objState.State == DeviceState.TIMESHIFT_RECORD_STATE)
                    {
                        bRet = ((CDStateTimeshift)m_objState).ChangeActionToTimeShiftRecordorStopRecord(-1, -1, 0);
                        if (!bRet)
                        {
                            CAVerDebug.Log("ChangeActionToTimeShiftRecordorStopRecord is fail.");
                        }
                    }
                    else if (m_objState.State == DeviceState.LIVE_EDITING_EXPORT_STATE)
                    {
                        CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.NO_ENOUGH_SPACE, null);
                    }
                }
                else if (unFreeSizeMB >= 500)
                {
                    if (m_objState.State == DeviceState.LIVE_EDITING_STATE
                        || m_objState.State == DeviceState.LIVE_EDITING_LIVE_STATE
                        || m_objState.State == DeviceState.LIVE_EDITING_EXPORT_STATE)
                    {
                        if (m_objState.GetAction == DeviceAction.PAUSE)
                        {
                            long lResult = 0;
                            m_objState.ChangeAction(DeviceAction.RUN, ref lResult);
                            if (!bRet && lResult != 0)
                            {
                                lOccupiedErrorCode = lResult;
                            }
                        }
                    }
                    else if (m_objState.State == DeviceState.TIMESHIFT_STATE
                            || m_objState.State == DeviceState.TIMESHIFT_LIVE_STATE
                            || m_objState.State == DeviceState.TIMESHIFT_RECORD_STATE
                            || m_objState.State == DeviceState.TIMESHIFT_LIVE_RECORD_STATE)
                    {
                        if (m_objState.GetAction == DeviceAction.PAUSE)
                        {
                            long lResult = 0;
                            m_objState.ChangeAction(DeviceAction.RUN, ref lResult);
                            if (!bRet && lResult != 0)
                            {
                                lOccupiedErrorCode = lResult;
                            }
                        }
                    }
                }
                // The ratio of free to total space; for example, 250000 MB free of 1000000 MB
                // gives 0.25. It is posted together with the remaining seconds as RECORD_INFO.
                double dPresentUsed = (double)unFreeSizeMB / (double)unTotalSizeMB;


                KeyValuePair<int, double> dataInfo = new KeyValuePair<int, double>(nFreeSpaceSec, dPresentUsed);

                Dictionary<string, KeyValuePair<int, double>> dicData = new Dictionary<string, KeyValuePair<int, double>>();
                dicData.Add(DisplayName, dataInfo);

                CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.RECORD_INFO, dicData);

                nFreeSpaceSecTime = nFreeSpaceSec;
            }
            return unCallbackBitFlag;
        }
    }
}
