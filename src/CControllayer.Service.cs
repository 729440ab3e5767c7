/*
 * Holds the service-level state of the CControllayer singleton: the capture device list, the audio
 * control and mixer managers, the service callback handler and flags read from the registry.
 * InitService initializes the callback handler, runs its connection on a background thread, waits
 * briefly for a port and then detects devices through UpdateDeviceList. Init creates the audio
 * manager, initializes every listed device and reads the processor flags. RefreshDeviceList adds
 * or removes single devices by display name, and GetActiveDevice and GetPIPMainDevice look them
 * up. A timer callback compares the audio-input list with the last snapshot and posts MIC_INFO on
 * change, and UnInit tears devices, timer, mic graph and managers down.
 */
using Controllayer.CapDevice;
using Controllayer.ComInterop;
using Controllayer.DeviceFactory;
using Controllayer.StreamPlug;
using Controllayer.USER_COLLECT_API;
using Controllayer.USER_COLLECT_API.CybeRa;
using InfoTracker;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WaveLib;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Controllayer.DTV_LIB;
using System.Management;
namespace Controllayer
{
    public sealed partial class CControllayer
    {
        #region Param
        private String m_strActiveDisplayName = null;

        /// <summary>
        /// Shared device list, filled by UpdateDeviceList and changed by RefreshDeviceList; lookups
        /// skip null entries and match on DisplayName.
        /// </summary>
        private List<CCapDevice> m_listDevice = new List<CCapDevice>();

        /// <summary>
        /// Created lazily in Init and handed to each device before InitDevice, so devices
        /// initialized before Init runs get no audio manager from here.
        /// </summary>
        private CAudioCtrlManager m_pAudioCtrlManager;
        private CAudioMixerCtrl m_AudioMixerCtrl = new CAudioMixerCtrl(WaveLib.AudioMixer.MixerType.Recording);
        private string m_strActiveMicphone = string.Empty;
        
        private CSourceMaster m_iMicphoneSampleGraph;
        /// <summary>
        /// Background thread started in InitService that runs CreateConnection; UnInit checks
        /// whether it is still alive.
        /// </summary>
        private Thread m_tdCreateConnection = null;

        private RECentralServiceManager m_objServiceCallBackHandler = new RECentralServiceManager();

        private RECentralStreamManager m_objStreamManager = new RECentralStreamManager();


        private CDeviceFeatureParser m_objFeatureParser = new CDeviceFeatureParser();
        public Ga4Library Ga4Controller = new Ga4Library();
        public USER_COLLECT_API.CybeRa.UserReportApi oUserReportApi = new USER_COLLECT_API.CybeRa.UserReportApi();

        public RECentralStreamManager StreamManager{ get { return m_objStreamManager; }}
        public CDeviceFeatureParser FeatureParser { get { return m_objFeatureParser; } }
        /// <summary>
        /// Serializes TimerCallback_Check_Mic so two timer ticks never compare and replace
        /// m_listExternAudio at the same time.
        /// </summary>
        private object m_objLocker = new object();
        protected System.Threading.Timer m_timerCheckMic;
        /// <summary>
        /// Last known audio-input device list; seeded by Init and replaced only when the timer sees
        /// a different sequence.
        /// </summary>
        protected List<string> m_listExternAudio = new List<string>();
        /// <summary>
        /// Both processor flags default to false here but are set by Init from the registry, where
        /// a missing value means enabled.
        /// </summary>
        private bool bEnableAudioProcessor = false;
        private bool bEnableVideoProcessor = false;


        private DtvUserControll m_DtvControll = new DtvUserControll();
        public DtvUserControll DtvControll
        {
            get
            {
                return m_DtvControll;
            }
            set
            {
                m_DtvControll = value;
            }
        }

        public bool bAlreadyGetHW = false;
        public uint unSupportHwEncode = 0;
        public Dictionary<string, uint> dicHwEncodeSupport = new Dictionary<string, uint>();
        public object oEncoderLock = new object();
        public bool ChangeApModeIng = false;

        private List<CCardSupport> CardSupportList = new List<CCardSupport>();
        private List<CQualitySupport> QualitySupportList = new List<CQualitySupport>();


        private object m_lockList = new object();

        string m_strCurSingleDisplayName = null;
        public String CurSingleDisplayName 
        { 
            set 
            { 
                m_strCurSingleDisplayName = value; 
            } 
            get 
            { 
                return m_strCurSingleDisplayName; 
            } 
        }
        public bool bForceLiveEditRebuild;
        #endregion

        #region PIP
        
        private bool m_bStopReceivePIPCallback = false;
        private List<PIP_SLAVE_INFO> m_listMergeInfo = null;
        private int nMasterFrameRate = 0;

        #endregion

        #region DTA
        private bool m_bIsDTAOpen = false;
        private bool m_bStopMergeWeb_Dtv = true;
        private bool m_bIsPauseCheckMicTimer = false;
        #endregion

        private Guid tmpGUID = Guid.Empty;
        #region IService
        public string ClassName()
        {
            return "CControllayer";
        }
        private object testLock = new object();


        public void StartService()
        {
                // Initializes a separate local manager with test names; it is not stored, so it
                // does not affect m_objServiceCallBackHandler.
                RECentralServiceManager RECentralMgr = new RECentralServiceManager();
                RECentralMgr.Init("testConnection", "testConnection");
        }

        public String UnID()
        {
            // Returns an empty string instead of throwing when the handler is null.
            if (m_objServiceCallBackHandler != null)
            {
                return m_objServiceCallBackHandler.UnID;
            }
            else
            {
                return System.String.Empty;
            }
        }

        private bool UnInit()
        {
            // Stops PIP callbacks first so no callback arrives while devices are being released
            // below.
            SetPIPCallbackStopState(true);
            bool bResult = true;
            try
            {
                foreach (CCapDevice CapDev in m_listDevice)
                {
                    // bResult is overwritten for each device, so after the loop it reflects only
                    // the last device; a later mic graph stop overwrites it again.
                    if (CapDev != null)
                        bResult = CapDev.UnInitDevice();
                    if (!bResult)
                    {
                        CAVerDebug.Log("Device UnInit False.");
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("exception : {0}", ex.Message);
            }

            if (m_timerCheckMic != null)
            {
                m_timerCheckMic.Dispose();
                m_timerCheckMic = null;
            }
			 
            if (m_iMicphoneSampleGraph != null)
            {
                bResult = m_iMicphoneSampleGraph.StopAudioCaptureGraph();

                if (!bResult)
                {
                    CAVerDebug.Log("Release Micphone Sample Graph is Fail.");
                }
            }
            if (m_objServiceCallBackHandler != null)
                m_objServiceCallBackHandler.UnInit();

            if (m_pAudioCtrlManager != null)
                m_pAudioCtrlManager.UnInit();
            if (m_AudioMixerCtrl != null)
                m_AudioMixerCtrl.Uninit();
            // When the connection thread started in InitService is still running, the whole WPF
            // application is asked to shut down.
            if (m_tdCreateConnection.IsAlive)
            {
                System.Windows.Application.Current.Shutdown();
            }
            return bResult;
        }

        

        public bool IsListInAudioMixer(string strAudioDevName)
        {
            bool bFind = true;
            // Matching uses lowercase substrings, so any name containing one of these fragments,
            // in any case, yields false; every other name yields true.
            if (strAudioDevName.ToLower().Contains("live gamer portable 2") ||
                strAudioDevName.ToLower().Contains("live gamer mini") ||
                strAudioDevName.ToLower().Contains("live gamer hd 2") ||
                strAudioDevName.ToLower().Contains("extremecap uac") ||
                strAudioDevName.ToLower().Contains("extremecap sdi uac") ||
                strAudioDevName.ToLower().Contains("live streamer cap 4k") ||
                strAudioDevName.ToLower().Contains("live gamer ultra") ||
                strAudioDevName.ToLower().Contains("live gamer extreme 3")
                )
            {
                bFind = false;
            }
            return bFind;
        }

        public void UpdateDeviceList()
        {
            if (m_listDevice == null)
            {
                m_listDevice = new List<CCapDevice>();
            }

            if (m_listDevice != null)
            {
                m_listDevice.Clear();
            }

            CDeviceFactory deviceFactory = new CDeviceFactory();
            if (deviceFactory == null)
            {
                CAVerDebug.Log("Init CDeviceFactory is false.");
            }

            // Fills the freshly cleared list with detected devices; the flag argument is passed as
            // zero.
            deviceFactory.DetectDevices(ref m_listDevice, 0u);

            foreach (CCapDevice CapDev in m_listDevice)
            {
                // Each InitDevice runs in its own try, so one failing device does not stop the
                // rest from being initialized.
                try
                {
                    //只初始化部分屬性，確保輸入類型改變時可以重算現在與過去的device是否相同
                    CapDev.InitDevice();
                }
                catch (Exception ex)
                {
                    CAVerDebug.Log("exception : {0}", ex.Message);
                }
            }
        }

        public bool RefreshDeviceList(AVER_DEVICE_INFO objDeviceInfo, bool bAdd)
        {
            CAVerDebug.Log("+ DisplayName = {0}, bAdd = {1}", objDeviceInfo.strDisplayName, bAdd);
            bool bResult = false;

            if (m_listDevice == null)
            {
                m_listDevice = new List<CCapDevice>();
            }

            // The first device whose DisplayName matches exactly is used for both the add and the
            // remove branches.
            CCapDevice objDevice = m_listDevice.Find(x => x != null && x.DisplayName == objDeviceInfo.strDisplayName);
            if (!bAdd)
            {
                if (objDevice != null)
                {
                    try
                    {
                        // A throw from UnInitDevice is logged and the device is still removed from
                        // the list, so removal always succeeds once the name is found.
                        objDevice.UnInitDevice();
                    }
                    catch (Exception ex)
                    {
                        CAVerDebug.Log("exception : {0}", ex.Message);
                    }
                    m_listDevice.Remove(objDevice);
                    bResult = true;
                }
            }
            else if (objDevice != null)
            {
                // A device already listed under this name counts as success and is not created or
                // initialized again.
                bResult = true;
            }
            else
            {
                // The device class is chosen from strDeviceName: screen capture gets a virtual
                // device, the PIP base a PIP device, anything else a single-graph device.
                if (objDeviceInfo.strDeviceName == ControllayerConstance.SCREEN_CAPTURE)
                {
                    objDevice = new CCapVirtualDevice(objDeviceInfo);
                }
                else if (objDeviceInfo.strDeviceName == ControllayerConstance.PIP_BASE_CAPTURE)
                {
                    objDevice = new CCapPIPDevice(objDeviceInfo);
                }
                else
                {
                    objDevice = new CCapSingleGraphDevice(objDeviceInfo);
                }

                try
                {
                    objDevice.AudioCtrlManager = m_pAudioCtrlManager;
                    bResult = objDevice.InitDevice();
                    if (!bResult)
                    {
                        CAVerDebug.Log("InitDevice is Fail.");
                    }
                    objDevice.PipeID = CPlusHelp.timeGetTime();
                }
                catch (Exception ex)
                {
                    CAVerDebug.Log("exception : {0}", ex.Message);
                }
                // The new device is added even if InitDevice failed or threw; the return value is
                // the only sign of that failure.
                m_listDevice.Add(objDevice);
            }

            CAVerDebug.Log("- return = {0}", bResult);
            return bResult;
        }

        internal bool GetActiveDevice(string strDisplayName, out CCapDevice objDevice, bool bIsScreenCapture = false)
        {
            objDevice = null;
            if (m_listDevice == null)
            {
                return false;
            }

            foreach (CCapDevice objItem in m_listDevice)
            {
                if (objItem == null)
                {
                    continue;
                }

                // For screen capture strDisplayName is ignored and the first CCapVirtualDevice
                // wins; the exact type comparison means subclasses are not matched.
                if (bIsScreenCapture)
                {
                    if (objItem.GetType() == typeof(CCapVirtualDevice))
                    {
                        objDevice = objItem;
                        break;
                    }
                }
                else if (objItem.DisplayName == strDisplayName)
                {
                    objDevice = objItem;
                    break;
                }
            }

            return objDevice != null;
        }

        internal bool GetPIPMainDevice(out CCapDevice objDevice)
        {
            objDevice = null;
            if (m_listDevice == null)
            {
                return false;
            }

            // Exact type match, so only a device whose runtime type is CCapPIPDevice is returned,
            // and only the first one.
            objDevice = m_listDevice.Find(x => x != null && x.GetType() == typeof(CCapPIPDevice));
            return objDevice != null;
        }

        public DeviceState GetPIPDeviceState()
        {
            CCapDevice objDevice = null;
            if (!GetPIPMainDevice(out objDevice))
            {
                return DeviceState.NO_DEVICE;
            }

            return objDevice.DeviceState;
        }

        public void TimerCallback_Check_Mic(Object State)
        {
            // This unlocked check lets an overlapping tick return at once instead of queuing on
            // the lock while a check is running.
            if (m_bIsPauseCheckMicTimer)
                return;
            lock (m_objLocker)
            {
                try
                {
                    m_bIsPauseCheckMicTimer = true;

                    List<string> listExternAudio = new List<string>();
                    if (m_pAudioCtrlManager != null && m_pAudioCtrlManager.GetAudioInDevice(ref listExternAudio))
                    {
                        // SequenceEqual is order-sensitive, so the same devices in a different
                        // order also count as a change and are reported.
                        if (!listExternAudio.SequenceEqual(m_listExternAudio))
                        {
                            CAVerDebug.Log("Mic list changed, count = {0}", listExternAudio.Count);
                            m_listExternAudio = listExternAudio;
                            // Subscribers get a copy, so changes they make do not alter the stored
                            // snapshot.
                            CGraphEventManager.Singleton.PostEvent(CTRL_EVENT_ID.MIC_INFO, new List<string>(listExternAudio));
                        }
                    }
                }
                catch (Exception ex)
                {
                    CAVerDebug.Log("exception : {0}", ex.Message);
                }
                // Reset after the try/catch so an exception during the check does not leave later
                // ticks skipped forever.
                m_bIsPauseCheckMicTimer = false;
            }
        }


        public bool InitService()
        {
            CAVerDebug.Log("+");

            bool bResult = false;

            // A failed Init is only logged; the connection thread and device detection still run,
            // and the failure is what InitService returns.
            bResult = m_objServiceCallBackHandler.Init("RECentral", "RECentral");
            if (!bResult)
            {
                CAVerDebug.Log("ServiceCallBackHandler [Init] is false.");
            }

            m_tdCreateConnection = new Thread(() =>
            {
                m_objServiceCallBackHandler.CreateConnection();
            });
            m_tdCreateConnection.IsBackground = true;
            m_tdCreateConnection.Start();
            // Polls up to 100 times with 20 ms sleeps, about 2 seconds at most, for the handler to
            // report a port; it continues even if none appears.
            for (int i = 0; i < 100; i++)
            {
                if (m_objServiceCallBackHandler.port > 0)
                    break;
                System.Threading.Thread.Sleep(20);
            }
            m_objServiceCallBackHandler.FinishCreatingCommunication();

            // Check All Previous Device
            UpdateDeviceList();

            return bResult;
        }

        public bool Init()
        {
            bool bResult = false;

            // The audio manager is created only on the first call, so calling Init again reuses it
            // and skips the mic snapshot.
            if (m_pAudioCtrlManager == null)
            {
                m_pAudioCtrlManager = new CAudioCtrlManager();
                bResult = m_pAudioCtrlManager.Init();
                if (!bResult)
                {
                    CAVerDebug.Log("[AudioCtrlManager][Init] is false.");
                }
                else
                {
                    List<string> listExternAudio = new List<string>();
                    bResult = m_pAudioCtrlManager.GetAudioInDevice(ref listExternAudio, false);
                    if (!bResult)
                    {
                        CAVerDebug.Log("[AudioCtrlManager][GetAudioInDevice] is false.");
                    }
                    else
                    {
                        // Seeding the snapshot here means the mic timer reports only later
                        // changes, not the devices present at startup.
                        m_listExternAudio = listExternAudio;
                    }
                }
            }

            if (m_AudioMixerCtrl == null)
            {
                m_AudioMixerCtrl = new CAudioMixerCtrl(WaveLib.AudioMixer.MixerType.Recording);
            }

            uint unPipeIDIdx = 0;


            foreach (CCapDevice CapDev in m_listDevice)
            {
                try
                {
                    CapDev.AudioCtrlManager = m_pAudioCtrlManager;
  
                    bResult = CapDev.InitDevice();
                    if (!bResult)
                    {
                        CAVerDebug.Log("InitDevice is Fail.");
                    }
                    else
                    {
                        // Devices that initialize successfully get consecutive IDs from one time
                        // base, e.g. a time value of 5000 gives 5000, 5001 and 5002 to three
                        // devices; a failed device does not use up an index.
                        CapDev.PipeID = CPlusHelp.timeGetTime() + unPipeIDIdx;
                        CAVerDebug.Log("Displayname = {0} , PipeID = {1}", CapDev.DisplayName, CapDev.PipeID.ToString());

                        unPipeIDIdx++;
                    }
                }
                catch (Exception ex)
                {
                    CAVerDebug.Log("exception : {0}", ex.Message);
                }

            }

            var VideoProcessor = Read<int?>("EnableVideoProcessor");
            // Only a stored value of 0 disables the processor; a missing value (null) or any
            // nonzero value enables it, e.g. 2 gives true.
            if (VideoProcessor == 0 && VideoProcessor != null)
                bEnableVideoProcessor = false;
            else
                bEnableVideoProcessor = true;

            var AudioProcessor = Read<int?>("EnableAudioProcessor");
            if (AudioProcessor == 0 && AudioProcessor != null)
                bEnableAudioProcessor = false;
            else
                bEnableAudioProcessor = true;

            CAVerDebug.Log("- return={0}", bResult);

            // bResult holds the last device's InitDevice result, or the audio manager result when
            // there are no devices.
            return bResult;
        }

        public bool EnableUvcPooling(bool bEnable)
        {
            bool bResult = false;
            try
            {
                if (m_objServiceCallBackHandler != null)
                {
                    // Exceptions from the handler are swallowed, so callers see false both for a
                    // refused request and for a failure.
                    bResult = m_objServiceCallBackHandler.EnableUvcPooling(bEnable);
                }
            }
            catch (Exception)
            {
            }
            return bResult;
        }

        public static T Read<T>(string keyName)
        {
            return Read<T>(string.Empty, keyName);
        }

        public static T Read<T>(string extPath, string keyName)
        {
            try
            {
                // extPath is appended under the application's key in HKEY_CURRENT_USER; the
                // one-argument overload reads from that base key itself.
                string path = $"SOFTWARE\\DorteRo\\RECentral 3\\{extPath}";
                var key = Microsoft.Win32.Registry.CurrentUser;
                var extKey = key.OpenSubKey(path);
                object ret = default(T);

                if (extKey != null)
                {
                    // default(T) is non-null only for value types, so this branch runs only when T
                    // is bool; the stored value is converted, e.g. a DWORD 1 becomes true and a
                    // missing value becomes false.
                    if(ret != null && typeof(bool) == ret.GetType()){
                        ret = Convert.ToBoolean(extKey.GetValue(keyName));
                    }else{
                        ret = extKey.GetValue(keyName);
                    }

                    extKey.Close();
                }

                // For other types the raw value is cast; a stored type that does not fit T throws
                // InvalidCastException, which is logged, and default(T) is returned.
                return ret == null ? default(T) : (T)ret;
            }
            catch (Exception ex)
            {
                CAVerDebug.Log(ex);
            }

            return default(T);
        }
        static volatile CControllayer m_objInstance;
        static object m_objInstanceLock = new object();

        public static CControllayer Singleton
        {
            get
            {
                // Double-checked locking: the volatile read skips the lock once the instance
                // exists, and the second check inside the lock keeps two threads from both
                // creating one.
                if (m_objInstance == null)
                {
                    bool gotLock = false;
                    try
                    {
                        // Passing gotLock by ref lets the finally block release the monitor only
                        // if it was actually acquired.
                        Monitor.Enter(m_objInstanceLock, ref gotLock);

                        if (m_objInstance == null)
                        {
                            m_objInstance = new CControllayer();
                        }
                    }
                    finally
                    {
                        if (gotLock)
                        {
                            Monitor.Exit(m_objInstanceLock);
                        }
                    }
                }
                return m_objInstance;
            }
        }
        private ManagementObjectSearcher m_objvideVideoController;
        public CControllayer()
        {
            CAVerDebug.Log("+");
            CAVerDebug.Log("-");
        }

        private string strOSVersion = "";

        #endregion IService
    }
}
